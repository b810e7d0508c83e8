/*
 * Gets the host level container for a project and wraps it in a LevelContainerProxy.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Corridor;
using Trimble.Vce.Interfaces.Client;

[ExcludeFromCodeCoverage]
internal class LevelContainerProvider : ILevelContainerProvider
{
    public ILevelContainerProxy? ProvideLevelContainer(IProject proj)
    {
        // Returns null when the project is not the host Project type, or when the host gives no
        // container, so callers must handle null.
        if (proj is not Project project)
        {
            return null;
        }

        LevelContainer container = Trimble.Vce.Corridor.LevelContainer.ProvideLevelContainer(project);
        if (container == null)
        {
            return null;
        }

        return new LevelContainerProxy(container);
    }
}
