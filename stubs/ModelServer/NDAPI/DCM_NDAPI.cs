// Stand-in for the model server's client library: the low-level task and object-id calls (tasks named by base64 ids).
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service;
using Novapoint.Service.TaskConnector;

namespace Cyvovo.Novapoint.NDAPI
{
    public class DCM_NDAPI
    {
        [Flags]
        public enum TaskCategories
        {
            None = 0,
            TC_FOLDER = 1,
            TC_ALIGNMENT = 2,
            TC_FEATURE_MODELING = 4,
            TC_GENERAL_DESIGN = 8,
            TC_TARGET_DESIGN = 16,
            TOOLS = 32,
            PlanningAndDesigning = TC_FOLDER | TC_ALIGNMENT | TC_FEATURE_MODELING | TC_GENERAL_DESIGN | TC_TARGET_DESIGN,
        }

        public enum TaskSubType
        {
            None,
        }

        private const int NotFound = (int)ErrorCode.TASK_NOT_FOUND;

        public static DCM_NDAPI Instance { get; } = new DCM_NDAPI();

        public static string EncodeBase64GUID(string guid) => Convert.ToBase64String(new Guid(guid).ToByteArray());

        private static Guid Decode(string taskId) => new Guid(Convert.FromBase64String(taskId));

        public int GetTasks(TaskCategories categories, out TaskType root, bool reservedOnly)
        {
            root = ToTaskType(TaskConnectionManager.GetTasks(categories, reservedOnly));
            return 0;
        }

        public int GetTaskResultObjectIDs(string taskId, out List<string> objectIds)
        {
            objectIds = Server.Read(s => s.Find(Decode(taskId))?.Results.Select(id => id.ToString()).ToList());
            return objectIds == null ? NotFound : 0;
        }

        // Only the RESULT query holds object ids: they are added to it, or taken out when remove is set.
        public int UpdateTaskQueryObjectIDs(string taskId, string query, List<string> objectIds, bool remove) => Server.Write(s =>
        {
            TaskRecord task = s.Find(Decode(taskId));
            if (task == null)
                return NotFound;
            if (query != "RESULT")
                return (int)ErrorCode.QUADRI_ERROR;
            List<int> ids = objectIds.Select(int.Parse).Where(s.Features.ContainsKey).ToList();
            if (remove)
                task.Results.RemoveAll(ids.Contains);
            else
                task.Results.AddRange(ids.Where(id => !task.Results.Contains(id)));
            return 0;
        });

        // Predecessors are the tasks a task selects as input; successors the tasks that select it.
        public int GetTaskXcessors(string taskId, bool predecessors, TaskCategories categories, List<string> xcessors) => Server.Read(s =>
        {
            TaskRecord task = s.Find(Decode(taskId));
            if (task == null)
                return NotFound;
            IEnumerable<TaskRecord> found = predecessors ? task.Inputs.Select(s.Find).Where(t => t != null) : s.Successors(task);
            xcessors.AddRange(found.Where(t => ServerState.InCategories(t, categories)).Select(t => t.Guid.ToString()));
            return 0;
        });

        public int GetTaskNameByID(string taskId, ref string name, ref TaskSubType subType)
        {
            string found = Server.Read(s => s.Find(Decode(taskId))?.Name);
            if (found == null)
                return NotFound;
            name = found;
            return 0;
        }

        // The task that holds the object in its result, the one made last when several do; the task
        // is left as it is (ID 0) when none does.
        public int GetTaskWithObjectIdAsResult(int objectId, ref TaskType task)
        {
            TaskRecord owner = Server.Read(s => s.Tasks.LastOrDefault(t => t.Results.Contains(objectId)));
            if (owner == null)
                return NotFound;
            task.ID = owner.Id;
            task.GUID = owner.Guid;
            return 0;
        }

        private static TaskType ToTaskType(Task task)
        {
            var type = new TaskType(TaskType.TaskType_Type.ED_TASK) { ID = task.ID, GUID = task.GUID };
            type.ChildTaskTypes.AddRange(task.ChildTasks.Select(ToTaskType));
            return type;
        }
    }
}
