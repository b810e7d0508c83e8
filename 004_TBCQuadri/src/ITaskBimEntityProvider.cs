/*
 * Declares a lookup of a task's BIM entity by task name, and a way to clear it.
 */
namespace TBCQuadri;

using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;

public interface ITaskBimEntityProvider
{
    IBIMEntity? GetTaskBIMEntity(IProject project, string taskname);

    void ClearTaskBIMEntity();
}
