// Stand-in for the model server: its state, kept as one JSON file in the folder named by MODEL_SERVER_DIR; a feature it stores gets a SOURCE_FEATURE_GUID and, without one, an OBJ_TYPE_NAME after its geometry kind.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Newtonsoft.Json;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;

namespace Novapoint.Service.TaskConnector
{
    internal enum TaskKind
    {
        Folder,
        GeneralDesign,
        AlignmentDesign,
        Collection,
    }

    internal class TaskRecord
    {
        public long Id;
        public Guid Guid;
        public long ParentId;
        public string Name;
        public TaskKind Kind;
        public ReservationStatus Status;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
        // The RESULT query: ids of the features the task holds as its result.
        public List<int> Results = new List<int>();
        // The input query: the tasks whose results this task selects (a collection's selection).
        public List<Guid> Inputs = new List<Guid>();
        public Alignment Alignment;
        public List<KeyValuePair<string, byte[]>> Documents = new List<KeyValuePair<string, byte[]>>();
        public string MainProjectFile;
        public List<string> MiscProjectFiles = new List<string>();
    }

    internal class Template
    {
        public string Folder;
        public string Name;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
    }

    internal class ServerState
    {
        public const string TagProperty = "EXTERNAL_SYSTEM_TAG";

        public long NextTaskId = 1;
        public int NextFeatureId = 1;
        public List<TaskRecord> Tasks = new List<TaskRecord>();
        public Dictionary<int, Feature> Features = new Dictionary<int, Feature>();
        public List<Template> Templates = new List<Template>();
        public UnitSystem UnitSystem = UnitSystem.Metric;
        public FootType FootType = FootType.International;
        public string ApplicationVersion = "22.0.34652.0";
        public string ConnectorVersion = "22.0.34652.0";

        private static readonly TaskRecord Root = new TaskRecord { Name = "", Kind = TaskKind.Folder };

        public TaskRecord Find(Guid guid) => Tasks.FirstOrDefault(t => t.Guid == guid);

        public TaskRecord Get(Guid guid) => Find(guid) ?? throw new Exception(ErrorCode.TASK_NOT_FOUND, $"Task {guid} does not exist.");

        public TaskRecord Add(string name, TaskKind kind, long parentId)
        {
            if (parentId != 0 && Tasks.All(t => t.Id != parentId))
                throw new Exception(ErrorCode.TASK_NOT_FOUND, $"Task {parentId} does not exist.");
            var record = new TaskRecord { Id = NextTaskId++, Guid = Guid.NewGuid(), ParentId = parentId, Name = name, Kind = kind, Status = ReservationStatus.Reserved };
            Tasks.Add(record);
            return record;
        }

        public static void CheckWritable(TaskRecord task)
        {
            if (task.Status != ReservationStatus.Reserved)
                throw new Exception(ErrorCode.TASK_IS_READONLY, $"Task '{task.Name}' is not reserved.");
        }

        // The server keeps its own copy, adding a GUID of its own and, when the sender named no type, one
        // after the geometry kind as 004 names such a feature ("NDAPI_Point" is "Point"); a sender's values stay.
        public int AddFeature(TaskRecord task, Feature feature)
        {
            feature.Id = NextFeatureId++;
            var added = new[] { ("OBJ_TYPE_NAME", feature.Geometry?.GetType().Name.Replace("NDAPI_", "")), ("SOURCE_FEATURE_GUID", Guid.NewGuid().ToString()) };
            Features[feature.Id] = new Feature
            {
                Id = feature.Id,
                Geometry = feature.Geometry,
                Attributes = feature.Attributes.Concat(added.Where(a => a.Item2 != null && !feature.Attributes.Exists(x => x.Key == a.Item1))
                    .Select(a => new KeyValuePair<string, string>(a.Item1, a.Item2))).ToList(),
            };
            task.Results.Add(feature.Id);
            return feature.Id;
        }

        public void RemoveFeatures(IEnumerable<int> ids)
        {
            foreach (int id in ids.ToList())
            {
                foreach (TaskRecord t in Tasks)
                    t.Results.Remove(id);
                Features.Remove(id);
            }
        }

        public IEnumerable<TaskRecord> Subtree(TaskRecord task) =>
            new[] { task }.Concat(Tasks.Where(t => t.ParentId == task.Id).SelectMany(Subtree));

        public IEnumerable<TaskRecord> Successors(TaskRecord task) => Tasks.Where(t => t.Inputs.Contains(task.Guid));

        // A task's results; a collection has the results of the tasks it selects.
        public IEnumerable<Feature> Results(TaskRecord task, HashSet<Guid> seen)
        {
            if (!seen.Add(task.Guid))
                return Enumerable.Empty<Feature>();
            if (task.Kind == TaskKind.Collection)
                return task.Inputs.Select(Find).Where(t => t != null).SelectMany(t => Results(t, seen)).ToList();
            return task.Results.Where(Features.ContainsKey).Select(id => Features[id]).ToList();
        }

        // The results of the selected tasks, each as the server converts it for the receiving task:
        // its geometry inside a multi geometry.
        public FeatureSet ConvertedInputFeatures(TaskRecord task)
        {
            var set = new FeatureSet();
            var seen = new HashSet<Guid> { task.Guid };
            foreach (Feature f in task.Inputs.Select(Find).Where(t => t != null).SelectMany(t => Results(t, seen)))
            {
                if (set.Exists(x => x.Id == f.Id))
                    continue;
                if (!(f.Geometry is NDAPI_MultiGeometry))
                    f.Geometry = new NDAPI_MultiGeometry { Geometries = { f.Geometry } };
                set.Add(f);
            }
            return set;
        }

        public static bool InCategories(TaskRecord task, DCM_NDAPI.TaskCategories categories)
        {
            if (categories == DCM_NDAPI.TaskCategories.None)
                return true;
            switch (task.Kind)
            {
                case TaskKind.Folder: return categories.HasFlag(DCM_NDAPI.TaskCategories.TC_FOLDER);
                case TaskKind.GeneralDesign: return categories.HasFlag(DCM_NDAPI.TaskCategories.TC_GENERAL_DESIGN);
                case TaskKind.AlignmentDesign: return categories.HasFlag(DCM_NDAPI.TaskCategories.TC_ALIGNMENT);
                default: return categories.HasFlag(DCM_NDAPI.TaskCategories.TOOLS);
            }
        }

        // The tree below the root with the tasks that match and the folders and tasks that lead to them.
        public Task Tree(Func<TaskRecord, bool> match) => Build(Root, match, true);

        public Task Build(TaskRecord record, Func<TaskRecord, bool> match, bool keep = false)
        {
            Task task = record.Kind == TaskKind.Collection ? new CollectionTask(record) : new Task(record);
            foreach (TaskRecord child in Tasks.Where(t => t.ParentId == record.Id))
            {
                Task built = Build(child, match);
                if (built != null)
                    task.ChildTasks.Add(built);
            }
            return keep || match(record) || task.ChildTasks.Count > 0 ? task : null;
        }
    }

    internal static class Server
    {
        private static readonly object Gate = new object();
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented,
        };

        internal static bool CheckVersions = true;

        public static T Read<T>(Func<ServerState, T> read)
        {
            lock (Gate)
                return read(Load(out _));
        }

        public static T Write<T>(Func<ServerState, T> change)
        {
            lock (Gate)
            {
                ServerState state = Load(out string path);
                T result = change(state);
                File.WriteAllText(path, JsonConvert.SerializeObject(state, Settings));
                return result;
            }
        }

        public static void Write(Action<ServerState> change) => Write<object>(s => { change(s); return null; });

        private static ServerState Load(out string path)
        {
            string dir = Environment.GetEnvironmentVariable("MODEL_SERVER_DIR");
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                throw new Exception(ErrorCode.AGENT_NOT_RUNNING, "The model server is not running.");
            path = Path.Combine(dir, "model.json");
            ServerState state = File.Exists(path) ? JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(path), Settings) : new ServerState();
            if (CheckVersions && new Version(state.ApplicationVersion).Major != new Version(state.ConnectorVersion).Major)
                throw new Exception(ErrorCode.ErrorVersionNumberCheckQuadri, "The task connector does not match the model server's version.");
            return state;
        }
    }
}
