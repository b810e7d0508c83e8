/*
 * Reads a project's file name and project name as strings.
 */
namespace TBCQuadri.Proxies
{
    public interface IProjectUtils
    {
        string GetFileName(Trimble.Vce.Interfaces.Client.IProject project);
        string GetProjectName(Trimble.Vce.Interfaces.Client.IProject project);
    }
}
