using System;
using System.Collections.Generic;
using Novapoint.Service.TaskConnector;

namespace Trimble.Quadri.ConnectorCommon.Quadri
{
    /// <summary>
    /// A task of the model server together with its path in the task tree ("/" for the root,
    /// "/Road/Design" for a task Design in folder Road). Two tasks are equal when they are the
    /// same server task.
    /// </summary>
    public interface IQuadriTask : IEquatable<IQuadriTask>
    {
        string Name { get; }
        long ID { get; }
        Guid GUID { get; }
        string Path { get; }
        List<IQuadriTask> ChildTasks { get; }
        CalculationBasisQuery CalculationBasisQuery { get; }
        List<KeyValuePair<string, byte[]>> Documents { get; }
        string MainProjectFile { get; set; }
        IList<string> MiscProjectFiles { get; }

        void CreateFeature(Session session, Feature feature);

        void Delete(Task.DeleteMode deleteMode);

        Alignment GetAlignment();

        FeatureSet GetClippedFeaturesFromInputQuery();

        bool IsTaskTypeComposite();

        bool IsTaskReservationStatusLocked();

        bool IsTaskReservationStatusUndefined();
    }
}
