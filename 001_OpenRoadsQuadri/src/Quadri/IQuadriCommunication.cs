using OpenRoadsQuadri.Entities.Import;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.Quadri;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;

namespace OpenRoadsQuadri.Quadri
{
    /// <summary>
    /// Represents the communication with the data store.
    /// </summary>
    internal interface IQuadriCommunication
    {
        /// <summary>
        /// Exports the design data to a task
        /// </summary>
        /// <param name="ordTask">The task</param>
        /// <param name="dgnData">The data being exported</param>
        /// <param name="isFeaturePhaseProposed">Whether the feature phase is proposed</param>
        /// <param name="progress">The progress</param>
        /// <param name="session">The session</param>
        void DgnExport(IQuadriTask ordTask, Entities.Export.ExportedData dgnData, bool isFeaturePhaseProposed, IProgress progress, IQuadriSession session);

        /// <summary>
        /// Disables the version number check
        /// </summary>
        void DisableVersionNumberCheck();

        /// <summary>
        /// Creates a general design task
        /// </summary>
        /// <param name="taskName">The task name</param>
        /// <param name="parentTaskPath">The parent task path</param>
        /// <param name="taskFolders">The task folders</param>
        /// <returns>The created task</returns>
        IQuadriTask CreateGeneralDesignTask(string taskName, string parentTaskPath, IQuadriTask taskFolders);

        /// <summary>
        /// Gets a general design task
        /// </summary>
        /// <param name="reservedTaskOnly">Whether only reserved tasks are returned</param>
        /// <returns>The general design tasks</returns>
        IQuadriTask GetGeneralDesignTasks(bool reservedTaskOnly);
        
        /// <summary>
        /// Gets a alignment task
        /// </summary>
        /// <param name="reservedTaskOnly">Whether only reserved tasks are returned</param>
        /// <returns>The alignment tasks</returns>
        IQuadriTask GetAlignmentTasks(bool reservedTaskOnly);

        /// <summary>
        /// Finds a sub task in a task
        /// </summary>
        /// <param name="task">The task</param>
        /// <param name="subtask">The sub task</param>
        /// <returns>The found task</returns>
        IQuadriTask FindSubTaskInTask(IQuadriTask task, IQuadriTask subtask);

        /// <summary>
        /// Gets task folders
        /// </summary>
        /// <param name="reservedTaskOnly">Whether only reserved tasks are returned</param>
        /// <returns>The task folders</returns>
        IQuadriTask GetTaskFolders(bool reservedTaskOnly);

        /// <summary>
        /// Import using NDAPI
        /// </summary>
        /// <param name="generalDesignTask">The general design task</param>
        /// <param name="progress">The progress</param>
        /// <param name="isActiveModel3d">Whether the active model is 3d</param>
        /// <param name="connection">The transaction</param>
        /// <param name="settings">The connector settings</param>
        /// <returns>The imported data</returns>
        ImportedData ImportUsingNDAPI(IQuadriTask generalDesignTask, IProgress progress, bool isActiveModel3d, ITransaction connection, OpenRoadsQuadri.Quadri.QuadriConnectorSettings settings);

        /// <summary>
        /// Removes the alignment task results from the parent task results
        /// </summary>
        /// <param name="ordTask">The task</param>
        void RemoveAlignmentTaskResultsFromParentTaskResults(IQuadriTask ordTask);

        /// <summary>
        /// Updates a task
        /// </summary>
        /// <param name="task">The task</param>
        /// <returns>The updated task</returns>
        IQuadriTask UpdateTask(IQuadriTask task);
    }
}
