/*
 * Wraps a host corridor level, exposing only its name and serial number, both read straight from
 * the backing level.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Corridor;

[ExcludeFromCodeCoverage]
internal class LevelProxy(Level backingLevel) : ILevelProxy
{
    public Trimble.Vce.Corridor.Level BackingLevel { get; } = backingLevel;

    public string Name => BackingLevel.Name;

    public uint SerialNumber => BackingLevel.SerialNumber;
}
