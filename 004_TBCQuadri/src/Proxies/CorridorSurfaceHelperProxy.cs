/*
 * Unwraps the project and corridor proxies to their concrete types for the library's corridor
 * surface helper; any other implementation of either interface throws InvalidCastException.
 */
using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Corridor;
using Trimble.Vce.Interfaces.Client;

namespace TBCQuadri.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class CorridorSurfaceHelperProxy : ICorridorSurfaceHelperProxy
    {
        public void CreateCorridorSurface(IProject project, ITbcCorridorProxy corridor)
        {
            var realCorridor = ((TbcCorridorProxy)corridor).BackingCorridor;

            CorridorSurfaceHelper.CreateCorridorSurface((Trimble.Vce.Core.Components.Project)project, realCorridor);
        }
    }
}
