namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Core.Components;

/// <summary>
/// Makes the host corridors that the corridor proxies wrap.
/// </summary>
[ExcludeFromCodeCoverage]
internal class TbcCorridorProvider : ITbcCorridorProvider
{
    /// <summary>
    /// Adds a new, empty corridor to the project.
    /// </summary>
    public ITbcCorridorProxy CreateCorridor(Trimble.Vce.Interfaces.Client.IProject project)
    {
        return new TbcCorridorProxy(((Project)project).Add(new Trimble.Vce.Corridor.Corridor()));
    }
}
