namespace TBCQuadri;

using System;
using TBCQuadri.Proxies;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Novapoint.Service.TaskConnector;

/// <summary>
/// Task management and entity export against Quadri.
/// </summary>
public interface IQuadriInterface
{
    //#### GENERAL TASK FUNCTIONS ####

    IQuadriTask? GetGeneralDesignTasks(bool reservedTaskOnly);

    /// <summary>
    /// Gets a task comprised of the project's task folders.
    /// </summary>
    /// <param name="reservedTaskOnly">Get only the reserved tasks.</param>
    IQuadriTask? GetTaskFolders(bool reservedTaskOnly);

    /// <summary>
    /// Create a new task with a specified folder
    /// </summary>
    /// <param name="taskName">New task name</param>
    /// <param name="parentTaskPath">Path to folder where the task should be created</param>
    /// <param name="taskFolders">Project's task folders</param>
    /// <returns>Quadri Task containing the folder in which the new task should be created.</returns>
    IQuadriTask? CreateGeneralDesignTask(string taskName, string parentTaskPath, IQuadriTask? taskFolders);

    /// <summary>
    /// Transfer data to a task
    /// </summary>
    /// <param name="session">Quadri Session</param>
    /// <param name="generalDesignTaskGUID">Task GUID</param>
    /// <param name="proj">Project</param>
    /// <param name="snap">Snapin</param>
    /// <param name="featurename">Final name of exported feature</param>
    /// <param name="createAlignmentsWithNetworkConnection">flag to create alignment with network connection or not</param>
    /// <param name="featurePhase">Predefined phase string for feature export</param>
    /// <param name="quadriErrorCode">Error code from Quadri</param>
    /// <param name="error">Error message</param>
    /// <returns>The processing status of the exported entity</returns>
    EntityProcessedStatus ExportToQuadriType(IQuadriSession session, Guid generalDesignTaskGUID, IProject proj, ISnapIn snap, string featurename, bool createAlignmentsWithNetworkConnection, string featurePhase, out Novapoint.Service.TaskConnector.ErrorCode quadriErrorCode, out string error);

}
