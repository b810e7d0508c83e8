/*
 * Wraps a host level container and exposes its levels as LevelProxy objects.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;
using Trimble.Vce.Corridor;

[ExcludeFromCodeCoverage]
internal class LevelContainerProxy(Trimble.Vce.Corridor.LevelContainer backingContainer) : ILevelContainerProxy
{
    public Trimble.Vce.Corridor.LevelContainer BackingContainer { get; } = backingContainer;

    /// <summary>
    /// The sequence is built lazily, so each enumeration creates fresh LevelProxy wrappers and two
    /// passes return different wrapper instances.
    /// </summary>
    public IEnumerable<ILevelProxy> Levels => ((IEnumerable<Level>)BackingContainer).Select(level => new LevelProxy(level));
}
