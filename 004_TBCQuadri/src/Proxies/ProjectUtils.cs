/*
 * Reads the file name and the project name from a host project.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Interfaces.Client;

[ExcludeFromCodeCoverage]
internal class ProjectUtils : IProjectUtils
{
    public string GetFileName(IProject project)
    {
        // The cast is direct, so an IProject that is not the host Project type throws
        // InvalidCastException rather than returning null; GetProjectName works the same way.
        Project tbcProject = (Project)project;
        string fileName = tbcProject.FileName;
        return fileName;
    }

    public string GetProjectName(IProject project)
    {
        Project tbcProject = (Project)project;
        string projectName = tbcProject.ProjectName;
        return projectName;
    }
}
