/*
 * Builds a corridor surface in a project from a corridor proxy.
 */
namespace TBCQuadri.Proxies
{
    public interface ICorridorSurfaceHelperProxy
    {
        void CreateCorridorSurface(Trimble.Vce.Interfaces.Client.IProject project, ITbcCorridorProxy corridor);
    }
}
