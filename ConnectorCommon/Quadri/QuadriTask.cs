using System;
using System.Collections.Generic;
using System.Linq;
using Novapoint.Service.TaskConnector;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;

namespace Trimble.Quadri.ConnectorCommon.Quadri
{
    /// <summary>
    /// Wraps a server task with the path it was reached by; its child tasks carry their own
    /// paths below it.
    /// </summary>
    public class QuadriTask : IQuadriTask
    {
        private List<IQuadriTask> _childTasks;

        /// <param name="task">The server task.</param>
        /// <param name="path">The task's own path: "/" for the root, "/Road/Design" below it.</param>
        public QuadriTask(Task task, string path)
        {
            BackingTask = task;
            Path = path;
        }

        public Task BackingTask { get; }
        public string Path { get; }
        public string Name => BackingTask.Name;
        public long ID => BackingTask.ID;
        public Guid GUID => BackingTask.GUID;

        /// <summary>
        /// Wrapped once, on first use: "/" with child "Road" gives "/Road", "/Road" gives
        /// "/Road/Design".
        /// </summary>
        public List<IQuadriTask> ChildTasks => _childTasks ?? (_childTasks = BackingTask.ChildTasks
            .Select(child => (IQuadriTask)new QuadriTask(child, Path.TrimEnd('/') + "/" + child.Name))
            .ToList());

        public CalculationBasisQuery CalculationBasisQuery => BackingTask.CalculationBasisQuery;
        public List<KeyValuePair<string, byte[]>> Documents => BackingTask.Documents;

        public string MainProjectFile
        {
            get => BackingTask.MainProjectFile;
            set => BackingTask.MainProjectFile = value;
        }

        public IList<string> MiscProjectFiles => BackingTask.MiscProjectFiles;

        public void CreateFeature(Session session, Feature feature)
        {
            BackingTask.CreateFeature(session, feature);
        }

        public void Delete(Task.DeleteMode deleteMode)
        {
            BackingTask.Delete(deleteMode);
        }

        public Alignment GetAlignment()
        {
            return BackingTask.GetAlignment();
        }

        /// <summary>
        /// The input features clipped to the task's polygon.
        /// </summary>
        public FeatureSet GetClippedFeaturesFromInputQuery()
        {
            return BackingTask.GetClippedFeaturesFromInputQuery(Task.ClippingMode.POLYGON);
        }

        /// <summary>
        /// True for a design task, which holds features; folders and other tools are not.
        /// </summary>
        public bool IsTaskTypeComposite()
        {
            return BackingTask.TaskType == Task.TypeOfTask.Composite;
        }

        /// <summary>
        /// Someone else holds the task, so it cannot be written.
        /// </summary>
        public bool IsTaskReservationStatusLocked()
        {
            return BackingTask.Status == ReservationStatus.ReservedByOther;
        }

        /// <summary>
        /// Nobody holds the task (not reserved, released, only planned or gone), so it cannot be
        /// written until it is reserved.
        /// </summary>
        public bool IsTaskReservationStatusUndefined()
        {
            return BackingTask.Status != ReservationStatus.Reserved && !IsTaskReservationStatusLocked();
        }

        public bool Equals(IQuadriTask other)
        {
            return other != null && GUID == other.GUID;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IQuadriTask);
        }

        public override int GetHashCode()
        {
            return GUID.GetHashCode();
        }
    }
}
