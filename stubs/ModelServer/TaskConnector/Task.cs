// Stand-in for the model server's client library: a task of the server's task tree, its queries and folders.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;

namespace Novapoint.Service.TaskConnector
{
    public class Task
    {
        // The stand-in keeps no clipping boundary for a task, so every mode returns the whole input.
        public enum ClippingMode
        {
            NO_CLIPPING = 0, NoClipping = 0,
            REF_LINK = 1, ResultFeaturesClipping = 1,
            POLYGON = 2, SolidClipping = 2,
        }

        // Clearing a task's data is one mode; removing the task with its data and files the other.
        public enum DeleteMode
        {
            DeleteData = 0, DeleteAllObjects = 0, Features = 0,
            DeleteDataAndFile = 1, DeleteAllTask = 1,
        }

        public enum TypeOfTask
        {
            Folder,
            Composite,
            Simple,
        }

        internal Task(TaskRecord record)
        {
            Name = record.Name;
            GUID = record.Guid;
            ID = record.Id;
            TaskType = record.Kind == TaskKind.Folder ? TypeOfTask.Folder : record.Kind == TaskKind.GeneralDesign ? TypeOfTask.Composite : TypeOfTask.Simple;
            ToolType = record.Kind == TaskKind.Folder ? null : record.Kind.ToString();
            Status = record.Status;
        }

        public string Name { get; }
        public Guid GUID { get; }
        public long ID { get; }
        public TypeOfTask TaskType { get; }
        public string ToolType { get; }
        public ReservationStatus Status { get; }
        public List<Task> ChildTasks { get; } = new List<Task>();
        public CalculationBasisQuery CalculationBasisQuery => new CalculationBasisQuery(GUID);
        public List<KeyValuePair<string, byte[]>> Documents => Server.Read(s => s.Get(GUID).Documents);

        public string MainProjectFile
        {
            get => Server.Read(s => s.Get(GUID).MainProjectFile);
            set => Server.Write(s => { s.Get(GUID).MainProjectFile = value; });
        }

        public IList<string> MiscProjectFiles => new ProjectFiles(GUID, Server.Read(s => s.Get(GUID).MiscProjectFiles));

        public string GetProperty(string name) => Server.Read(s =>
        {
            TaskRecord task = s.Get(GUID);
            return name == "Name" ? task.Name : task.Properties.TryGetValue(name, out string value) ? value : null;
        });

        public void SetProperty(string name, string value) => Server.Write(s =>
        {
            TaskRecord task = s.Get(GUID);
            if (name == "Name")
                task.Name = value;
            else
                task.Properties[name] = value;
        });

        public FeatureSet GetClippedFeaturesFromInputQuery(ClippingMode mode) => Server.Read(s => s.ConvertedInputFeatures(s.Get(GUID)));

        public FeatureSet GetResultFeatures() => Server.Read(s =>
        {
            var set = new FeatureSet();
            set.AddRange(s.Results(s.Get(GUID), new HashSet<Guid>()));
            return set;
        });

        // Null for a task that holds no alignment.
        public Alignment GetAlignment() => Server.Read(s =>
        {
            TaskRecord task = s.Get(GUID);
            if (task.Alignment != null)
                task.Alignment.TaskGUID = task.Guid;
            return task.Alignment;
        });

        public void CreateFeature(Session session, Feature feature)
        {
            if (session == null || !session.Started)
                throw new Exception(ErrorCode.QUADRI_ERROR, "No session is started.");
            session.Created.Add(Server.Write(s =>
            {
                TaskRecord task = s.Get(GUID);
                ServerState.CheckWritable(task);
                return s.AddFeature(task, feature);
            }));
        }

        public void CreateMultiFeatures(List<Feature> features) => Server.Write(s =>
        {
            TaskRecord task = s.Get(GUID);
            ServerState.CheckWritable(task);
            features.ForEach(f => s.AddFeature(task, f));
        });

        /// <summary>
        /// Deleting the data empties the task's result. Deleting the task removes it with its child
        /// tasks, their results and files; a task that another task selects as input cannot go.
        /// </summary>
        public void Delete(DeleteMode mode) => Server.Write(s =>
        {
            TaskRecord task = s.Get(GUID);
            ServerState.CheckWritable(task);
            if (mode == DeleteMode.DeleteData)
            {
                s.RemoveFeatures(task.Results.Where(id => s.Tasks.Count(t => t.Results.Contains(id)) == 1));
                task.Results.Clear();
                return;
            }
            List<TaskRecord> doomed = s.Subtree(task).ToList();
            if (doomed.SelectMany(s.Successors).Any(t => !doomed.Contains(t)))
                throw new Exception(ErrorCode.TaskHasSuccessors, $"Task '{task.Name}' has successors.");
            List<int> ids = doomed.SelectMany(t => t.Results).ToList();
            s.Tasks.RemoveAll(doomed.Contains);
            s.RemoveFeatures(ids.Where(id => !s.Tasks.Any(t => t.Results.Contains(id))));
        });

        private class ProjectFiles : Collection<string>
        {
            private readonly Guid _task;

            public ProjectFiles(Guid task, List<string> files) : base(files)
            {
                _task = task;
            }

            protected override void InsertItem(int index, string item)
            {
                base.InsertItem(index, item);
                Save();
            }

            protected override void SetItem(int index, string item)
            {
                base.SetItem(index, item);
                Save();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                Save();
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                Save();
            }

            private void Save() => Server.Write(s => { s.Get(_task).MiscProjectFiles = this.ToList(); });
        }
    }

    public class CollectionTask : Task
    {
        internal CollectionTask(TaskRecord record) : base(record)
        {
        }

        public SelectionQuery SelectionQuery => new SelectionQuery(GUID);
    }

    public class SelectionQuery
    {
        internal SelectionQuery(Guid task)
        {
            TaskGuid = task;
        }

        internal Guid TaskGuid { get; }

        public List<Task> SelectedTasks => Server.Read(s =>
            s.Get(TaskGuid).Inputs.Select(s.Find).Where(t => t != null).Select(t => s.Build(t, _ => true)).ToList());
    }

    public class CalculationBasisQuery : SelectionQuery
    {
        internal CalculationBasisQuery(Guid task) : base(task)
        {
        }

        public FeatureSet ConvertedResultFeatures => Server.Read(s => s.ConvertedInputFeatures(s.Get(TaskGuid)));
    }

    // A folder of the task tree as the create calls take it.
    public class TaskFolder
    {
        internal TaskFolder(int id, string name)
        {
            Id = id;
            Name = name;
        }

        internal int Id { get; }
        internal string Name { get; }
    }

    public class Session
    {
        internal bool Started { get; private set; }
        internal List<int> Created { get; } = new List<int>();

        public void StartSession(Task task) => Server.Read(s =>
        {
            ServerState.CheckWritable(s.Get(task.GUID));
            Created.Clear();
            return Started = true;
        });

        public void EndSession() => Server.Read(s =>
        {
            Created.Clear();
            return Started = false;
        });

        // Takes back the features made in the session.
        public void Abort()
        {
            Server.Write(s => s.RemoveFeatures(Created));
            Created.Clear();
            Started = false;
        }

        // The server's rule editor is a window of its own; the stand-in has no window to show.
        public void ShowConversionRuleEditor() => Server.Read(s =>
        {
            if (!Started)
                throw new Exception(ErrorCode.QUADRI_ERROR, "No session is started.");
            return true;
        });
    }
}
