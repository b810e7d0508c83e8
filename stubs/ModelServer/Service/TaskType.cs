// Stand-in for the model server's client library: a task as the low-level task calls describe it.
using System;
using System.Collections.Generic;

namespace Cyvovo.Novapoint.Service
{
    public class TaskType
    {
        public enum TaskType_Type
        {
            ED_TASK,
        }

        // Released and not reserved are one state: nobody holds the task.
        public enum ReservationStatus
        {
            Reserved = 0,
            UnReserved = 1, NotReserved = 1, Released = 1,
            ReservedByOther = 2,
            Planned = 3,
            DoesNotExist = 4,
        }

        public TaskType(TaskType_Type type)
        {
            Type = type;
        }

        public TaskType_Type Type { get; }
        public long ID { get; set; }
        public Guid GUID { get; set; }
        public List<TaskType> ChildTaskTypes { get; } = new List<TaskType>();
    }
}
