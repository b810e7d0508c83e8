/*
 * Fills a WPF ComboBox with leaf tasks from a Novapoint task tree. FillComboBox collects leaves
 * tagged for Tekla Structures, keyed by GUID and stored with their folder path. It then sorts them
 * by name, wraps and splits them by reservation, and appends reserved items before unreserved ones
 * to both the control and AllTasks. Nothing is cleared first, so calling FillComboBox again
 * appends to the existing items.
 */
using System.Collections.Generic;
using Novapoint.Service.TaskConnector;
using System.Linq;
using System;
using System.Windows.Controls;

namespace NovapointConnector
{
    public class TaskComboBox
    {
        public List<TaskWTag_CmbBoxItem> AllTasks = new List<TaskWTag_CmbBoxItem>();

        private readonly List<TaskWTag_CmbBoxItem> ReservedTasks = new List<TaskWTag_CmbBoxItem>();
        private readonly List<TaskWTag_CmbBoxItem> UnreservedTasks = new List<TaskWTag_CmbBoxItem>();
        public ComboBox ComboboxRef;

        public TaskComboBox(ComboBox comboboxControl)
        {
            this.ComboboxRef = comboboxControl;
        }


        public void FillComboBox(Task tasks)
        {
            // Get all task in flat format
            Dictionary<string, KeyValuePair<string, Task>> TaskPath_Dict = new Dictionary<string, KeyValuePair<string, Task>>();
            // This path is shared by ref across the recursion and always ends with "/" when it is
            // not empty.
            string inputLeafPath = "";
            InnerGetLeafTasks(tasks, ref TaskPath_Dict, ref inputLeafPath);
            // List.Sort is not stable, so tasks with equal names may appear in either order.
            List<KeyValuePair<string, KeyValuePair<string, Task>>> LeafList = TaskPath_Dict.ToList();
            //Sort alphabetically
            LeafList.Sort((pair1, pair2) => pair1.Value.Value.Name.CompareTo(pair2.Value.Value.Name));
            //Split in to two lists and create new wrapper class
            SplitSortedTaskListByReservation(LeafList);
            //Sequentially fill dropbox
            InsertIntoCombobox(ReservedTasks, UnreservedTasks);
        }

        private void InnerGetLeafTasks(Task taskTree, ref Dictionary<string, KeyValuePair<string, Task>> leafTasks, ref string inputLeafPath)
        {
            // Packup everythin in to a flat list here aswell
            if (leafTasks == null)
                return;


            // The root task itself is never collected; only its descendants are considered.
            foreach (Task subTask in taskTree.ChildTasks)
            {
                // If it's a leaf
                if (subTask.ChildTasks.Count == 0)
                {
                    string NovaTag = subTask.GetProperty("EXTERNAL_SYSTEM_TAG");

                    // Only leaves with exactly this tag are kept. Intermediate tasks are walked
                    // whatever their tag.
                    if (NovaTag != "DESIGN_TASK_TEKLA_STRUCTURES")
                    {
                        continue;
                    }

                    //Avoid collecting multiple instances of leaf tasks due to tree splits in NPT GUI
                    if (!leafTasks.ContainsKey(Convert.ToString(subTask.GUID)))
                        leafTasks.Add(Convert.ToString(subTask.GUID), new KeyValuePair<string, Task> (inputLeafPath, subTask));
                }
                else
                {
                    // The path gains "Name/" before recursing and is trimmed back afterwards. For
                    // example, "A/" becomes "A/B/", and after the call Remove(6 - 1 - 1) restores
                    // "A/".
                    inputLeafPath += subTask.Name + "/";
                    InnerGetLeafTasks(subTask, ref leafTasks, ref inputLeafPath);
                    int position = inputLeafPath.Length - subTask.Name.Length - 1;
                    inputLeafPath = inputLeafPath.Remove(position);
                    continue;

                }
            }
        }

        /// <summary>
        /// The input arrives sorted, so each of the two groups keeps name order.
        /// </summary>
        private void SplitSortedTaskListByReservation(List<KeyValuePair<string, KeyValuePair<string, Task>>> InputTasksList)
        {
            foreach (KeyValuePair<string, KeyValuePair<string, Task>> namedTask in InputTasksList)
            {

                TaskWTag _taskWTag = new TaskWTag(namedTask.Value.Value);
                TaskWTag_CmbBoxItem _cmBoxItem = new TaskWTag_CmbBoxItem(_taskWTag);
                // The folder path, such as "A/B/", or "" for leaves that sit directly under the
                // root.
                _taskWTag.InternalPath = namedTask.Value.Key;

                if (_cmBoxItem.TaskwTag.IsReserved)
                {
                    this.ReservedTasks.Add(_cmBoxItem);
                    continue;
                }
                this.UnreservedTasks.Add(_cmBoxItem);
            }

        }


        private void InsertIntoCombobox(List<TaskWTag_CmbBoxItem> _inputReservedTasks, List<TaskWTag_CmbBoxItem> _inputUnreservedTasks)

        {
            //Fill combobox with reservations but
            foreach (TaskWTag_CmbBoxItem reservedItem in _inputReservedTasks)
            {
                this.AllTasks.Add(reservedItem);
                this.ComboboxRef.Items.Add(reservedItem);
            }
            //Add unreserved
            foreach (TaskWTag_CmbBoxItem availableItem in _inputUnreservedTasks)
            {
                this.AllTasks.Add(availableItem);
                this.ComboboxRef.Items.Add(availableItem);
            }

        }

    }
}
