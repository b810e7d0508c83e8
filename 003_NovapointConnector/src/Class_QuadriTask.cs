/*
 * Wraps Novapoint tasks for display in selection controls. QuadriTask captures a task and its tool
 * type and builds a display key from them. TaskWTag classifies the task's reservation status once,
 * when it is constructed, and derives the label, colour and weight strings that bindings read.
 * TaskWTag_CmbBoxItem holds a TaskWTag and raises a change notification when it is replaced
 * through the property.
 */
using System;
using Novapoint.Service.TaskConnector;

namespace NovapointConnector
{
    // Used in TaskSelectionWindow to decide what type of icon to draw and if task should be activated for selection
    public class QuadriTask
    {
        public Task NTCTask { get; private set; }

        public string TOOLTYPE { get; private set; }

        /// <summary>
        /// Every instance starts as TASK through this initializer, and nothing here changes it.
        /// </summary>
        public QuadriType QuadriType = NovapointConnector.QuadriType.TASK;

        public QuadriTask(Task inputTask)
        {
            NTCTask = inputTask;
            TOOLTYPE = inputTask.ToolType;
        }

        public override string ToString()
        {
           
            // With tool type "Road" and name "A" this gives "TASK_ROAD//A". A null ToolType
            // captured at construction makes ToUpper throw here.
            return "TASK_" + TOOLTYPE.ToUpper() + "//" + NTCTask.Name;
        }

    }





    public class TaskWTag
    {
        public Task NTCTask { get; set; }
        public string InternalPath { get; set; }
        public bool IsReserved = true;

        public TaskWTag(Task inputTask)
        {
            NTCTask = inputTask;

            // The status is read only once, so later status changes are not reflected. Released
            // and Planned count as not reserved, and every other status counts as reserved. The
            // non-short-circuit | gives the same result as || here because both operands are plain
            // comparisons.
            if (inputTask.Status == Cyvovo.Novapoint.Service.TaskType.ReservationStatus.Released | inputTask.Status == Cyvovo.Novapoint.Service.TaskType.ReservationStatus.Planned)
            {
                IsReserved = false;
                return;
            }

            IsReserved = true;

        }

        public string TaskName
        {
            get
            {
                return NTCTask.Name;
            }
        }

        public string IsReserved_string
        {
            get
            {
                if (IsReserved)
                    return "Reserved";
                else return "";
            }
        }

        public string FontColor
        {
            get
            {
                // ARGB hex strings: opaque black for reserved tasks and grey for the rest.
                if (IsReserved)
                    return "#FF000000";
                else
                    return "#FFA2A2A2";
            }
        }
        public string FontWeight
        {
            get
            {

                if (IsReserved)
                    return "Bold";
                else
                    return "Normal";
            }
        }
    }

    public class TaskWTag_CmbBoxItem : PropertyChangedImplemented
    {
        /// <summary>
        /// Assigning this public field directly raises no notification; only the TaskwTag setter
        /// does.
        /// </summary>
        public TaskWTag _taskwTag;

        public TaskWTag_CmbBoxItem(TaskWTag inputTask)
        {
            this._taskwTag = inputTask;
        }


        public TaskWTag TaskwTag
        {
            get { return _taskwTag; }
            set
            {
                this._taskwTag = value;
                RaisePropertyChanged("TaskwTag");
            }
        }
    }
}
