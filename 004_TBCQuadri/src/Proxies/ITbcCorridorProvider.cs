/*
 * Creates a corridor proxy in the given project.
 */
namespace TBCQuadri.Proxies
{
    public interface ITbcCorridorProvider
    {
        ITbcCorridorProxy CreateCorridor(Trimble.Vce.Interfaces.Client.IProject project);        
    }
}
