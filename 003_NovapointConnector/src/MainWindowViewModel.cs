/*
 * Backs the main window of a connector between Novapoint design tasks and a Tekla Structures
 * model, and raises PropertyChanged for each bindable property it exposes. The import path runs
 * through SetTreeViewModelItems. It asks QTCImport for a task's features, matches alignment
 * features again against the alignment tasks of QTCImport.CurrentSelectedTask, and builds a
 * three-level tree of object type, QuadriType group and feature. The export path starts with
 * GetTeklaObjectSelection, which fills QTCExport.CurrentSelectionObjects; the
 * user-defined-attribute readers work on that list, so the selection must be fetched first. Saving
 * and loading attributes both key on QTCImport.CurrentSelectedTask.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.Windows;
using Cyvovo.Novapoint.Service.Geometry;
using TaskConnector = Novapoint.Service.TaskConnector;
using Tekla.Structures.Model;
using System.Linq;

namespace NovapointConnector
{
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        #region QTConnector import stuff


        /// <summary>
        /// Import back end. Alignment matching and attribute file save and load all read its
        /// CurrentSelectedTask, so that task is state shared by both paths.
        /// </summary>
        public QTCImporter QTCImport { get; set; }
        /// <summary>
        /// Export back end. GetTeklaObjectSelection fills its CurrentSelectionObjects list, and
        /// GetUDAsFromSelectedModelObjects reads it.
        /// </summary>
        public QTCExporter QTCExport { get; set; }
        public string StatusString
        {
            get
            {             
                return _statusString;
            }
            set
            {
                _statusString = value;
                OnPropertyChanged("StatusString");
            }
        }
        public WorkSpinner Spinner
        {
            get
            {
                return _spinner;
            }
            set
            {
                _spinner = value;
                OnPropertyChanged("Spinner");
            }
        }
        public ObservableCollection<TrvItem_ImportedFeature> ImportedFeatures
        {
            get
            {
                return _importedFeatures;
            }
            set
            {
                _importedFeatures = value;
                OnPropertyChanged("ImportedFeatures");
            }
        }
        public ObservableCollection<TrvItem_Attribute> GlobalUDAs
        {
            get
            {
                return _globalUDAs;
            }
            set
            {
                _globalUDAs = value;
                OnPropertyChanged("GlobalUDAs");
            }
        }
        /// <summary>
        /// Starts as an empty collection, so SelectAll and DeselectAll can iterate before any task
        /// has been loaded.
        /// </summary>
        private ObservableCollection<TrvItem_ImportedFeature> _importedFeatures = new ObservableCollection<TrvItem_ImportedFeature>();
        private ObservableCollection<TrvItem_Attribute> _treeViewAttributes = new ObservableCollection<TrvItem_Attribute>();
        private ObservableCollection<TrvItem_Attribute> _globalUDAs = new ObservableCollection<TrvItem_Attribute>();

        #endregion
        #region Backend

        private Novapoint.Service.TaskConnector.Task _taskWithTag;
        public Novapoint.Service.TaskConnector.Task TasksWithTag
        {
            get
            {
                return _taskWithTag;
            }
            set
            {
                _taskWithTag = value;
                OnPropertyChanged("TasksWithTag");
            }
        }
        private Tekla.Structures.Model.BasePoint _selectedBasepoint;
        public Tekla.Structures.Model.BasePoint SelectedBasepoint
        {
            get
            {
                return _selectedBasepoint;
            }
            set
            {
                _selectedBasepoint = value;
                OnPropertyChanged("SelectedBasepoint");
            }
        }
        private ObservableCollection<BasePoint> _basepoints;
        public ObservableCollection<BasePoint> Basepoints
        {
            get
            {
                return _basepoints;
            }
            set
            {
                _basepoints = value;
                OnPropertyChanged("Basepoints");
            }
        }
        private string _mainWindowTitle = "Quadri Connector 2.4";
        public string MainWindowTitle
        {
            get
            {
                return _mainWindowTitle;
            }
            set
            {
                _mainWindowTitle = value;
                OnPropertyChanged("MainWindowTitle");
            }
        }
        private string _statusString = "";
        /// <summary>
        /// Created here, so a binding to Spinner does not see null before a caller replaces it.
        /// </summary>
        private WorkSpinner _spinner = new WorkSpinner();
        private bool _uiEnabled = true;
        public bool UiEnabled
        {
            get
            {
                return _uiEnabled;
            }
            set
            {
                _uiEnabled = value;
                OnPropertyChanged("UiEnabled");
            }
        }



        #endregion





        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nothing is raised when no handler is subscribed. The string passed must match the
        /// property name exactly for WPF bindings to refresh.
        /// </summary>
        void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Both back ends are created here, so QTCImport and QTCExport are non-null from
        /// construction until a caller replaces them.
        /// </summary>
        public MainWindowViewModel()
        {
            QTCImport = new QTCImporter();
            QTCExport = new QTCExporter();
        }

        /// <summary>
        /// Builds the import tree for one task. Example: features of object type name Road with two
        /// different QuadriType values, plus one Bridge feature, give two roots, Bridge then Road.
        /// Road holds two group nodes, each holding its features. The status text is set while the
        /// method works and is cleared on success or when an ERROR entry stops it.
        /// </summary>
        public ObservableCollection<TrvItem_ImportedFeature> SetTreeViewModelItems(TaskConnector.Task inputSelectedTask)
        {

            List<TrvItem_ImportedFeature> outputList = new List<TrvItem_ImportedFeature>();
            List<string> parentNames = new List<string>();
            StatusString = "Getting task content. Please wait..";
            // Item1 feeds the alignment matching below and Item2 is added as-is; errorlist
            // collects messages from the read.
            var allQuadriFeatures = QTCImport.GetAndSortTaskFeaturesFromTask(inputSelectedTask, out List<string> errorlist);
            // The method stops with a message only when both lists are empty; an empty alignment
            // list on its own is fine.
            if (allQuadriFeatures.Item1.Count == 0 && allQuadriFeatures.Item2.Count == 0)
            {
                StatusString = "No valid features found in selected Design Task.";
                return new ObservableCollection<TrvItem_ImportedFeature>();
            }

            if (errorlist.Count != 0)
            {
                
                foreach (string s in errorlist)
                {
                    // An entry is fatal only when the text before its first colon is exactly
                    // ERROR, as in "ERROR: no access". Any other entry is ignored and the tree is
                    // built anyway.
                    if (s.Split(':')[0] == "ERROR")
                    {
                        StatusString = "";
                        return new ObservableCollection<TrvItem_ImportedFeature>();
                    }
                }
                
            }
            List<QuadriFeature> tempListOfQuadriFeatures = new List<QuadriFeature>();

            // Alignments are matched against QTCImport.CurrentSelectedTask, not inputSelectedTask.
            // When that task is null or has no alignments, no alignment features enter the tree.
            // Matched alignments come before all other features in the working list.
            foreach (QuadriFeature feature in GetMatchingAlignmentFromCurrentTask(QTCImport.CurrentSelectedTask, allQuadriFeatures.Item1))
            {
                tempListOfQuadriFeatures.Add(feature);
            }
            foreach (QuadriFeature feature in allQuadriFeatures.Item2)
            {
                tempListOfQuadriFeatures.Add(feature);
            }
            List<TrvItem_ImportedFeature> allModelTreeViewItems = new List<TrvItem_ImportedFeature>();
            Dictionary<string, Dictionary<QuadriType, TrvItem_ImportedFeature>> addedTopParents = new Dictionary<string, Dictionary<QuadriType, TrvItem_ImportedFeature>>();

            foreach (var feature in tempListOfQuadriFeatures)
            {
                // Each feature is stamped with the task it was read from before its tree item is
                // built.
                feature.ParentDesignTask = inputSelectedTask;
                TrvItem_ImportedFeature currentTreeItem = new TrvItem_ImportedFeature(feature, QTCImport.GetUnitSystem());
                currentTreeItem.NodeName = currentTreeItem.NodeName;
                allModelTreeViewItems.Add(currentTreeItem);
                string objectTypeName = currentTreeItem.InternalQuadriFeature.AttributesAsDict["OBJ_TYPE_NAME"];
                QuadriType TempQuadriType = currentTreeItem.InternalQuadriFeature.QuadriType;
                // The first feature of each object type name seeds a checked root node named after
                // that type, and later features of the same name reuse it. addedTopParents maps
                // each type name to its group nodes, keyed by QuadriType.
                if (!parentNames.Contains(objectTypeName))
                {
                    //add top parent
                    TrvItem_ImportedFeature topParent = new TrvItem_ImportedFeature(feature, QTCImport.GetUnitSystem()) { IsTopParent = true, NodeName = objectTypeName,IsChecked = true };
                    // add top parent to list
                    outputList.Add(topParent);
                    parentNames.Add(objectTypeName);
                    // add top parent to dict
                    addedTopParents[objectTypeName] = new Dictionary<QuadriType, TrvItem_ImportedFeature>();
                }
                // In the same way, each root gets one checked group node per QuadriType, named by
                // the enum's ToString. It is created the first time that type appears and linked
                // both ways to its root.
                if (!addedTopParents[objectTypeName].ContainsKey(TempQuadriType))
                {
                    // add parent with new type
                    TrvItem_ImportedFeature groupNode = new TrvItem_ImportedFeature(feature, QTCImport.GetUnitSystem()) { IsTopParent = false, NodeName = TempQuadriType.ToString(), IsChecked = true };
                    addedTopParents[objectTypeName][TempQuadriType] = groupNode;


                    // find the top parent to attach to
                    groupNode._parent = outputList.Find(x => x.NodeName == objectTypeName);
                    groupNode._parent.Children.Add(groupNode);


                }
                // add feature to parent
                currentTreeItem._parent = addedTopParents[objectTypeName][TempQuadriType];
                addedTopParents[objectTypeName][TempQuadriType].Children.Add(currentTreeItem);
            }
            // sort all items alphabetically
            // sort top parents
            foreach (var item in outputList)
            {
                // Children are sorted within each root first. The roots are then ordered by
                // NodeName, so Bridge comes before Road.
                item.SortChildren();
            }
            outputList = outputList.OrderBy(o => o.NodeName).ToList();
            // The sorted roots are copied into a new ObservableCollection, the collection type
            // held by ImportedFeatures.
            ObservableCollection<TrvItem_ImportedFeature> output = new ObservableCollection<TrvItem_ImportedFeature>();
            foreach(var item in outputList)
            {
                output.Add(item);
            }
            StatusString = "";
            return output;
        }
        /// <summary>
        /// Returns an empty list when no task is given or the task has no alignments, so the
        /// caller's loop adds nothing. Otherwise it hands off to
        /// MatchCalcBasisAlignTasksAndAlignmentFeatures.
        /// </summary>
        private List<QuadriFeature> GetMatchingAlignmentFromCurrentTask(TaskConnector.Task currentSelectedDesignTask, List<QuadriFeature> inputQuadriAlignmentFeatures)
        {
            Novapoint.Service.TaskConnector.Task task;
            if (currentSelectedDesignTask != null)
            {
                task = currentSelectedDesignTask;
            }
            else
            {
                return new List<QuadriFeature>();
            }

            List<TaskConnector.Alignment> allAlignments = QTCImport.GetAllAlignmentsInTask(task);
            if (allAlignments.Count == 0)
            {
                return new List<QuadriFeature>();
            }
            return MatchCalcBasisAlignTasksAndAlignmentFeatures(inputQuadriAlignmentFeatures, allAlignments, currentSelectedDesignTask);
        }

        // There are 2 types of alignment, "Alignments" (features), and "calc basis/parent tasks" which are found under tasks.
        // This function checks ALL alignments (calc basis tasks) and finds the features ("Alignments") inside those, matching them to the selected alignment features.
        private List<QuadriFeature> MatchCalcBasisAlignTasksAndAlignmentFeatures(List<QuadriFeature> inputAlignmentFeatures, List<TaskConnector.Alignment> embeddedAlignmentTasks, TaskConnector.Task currentSelectedTaskInput)
        {
            List<QuadriFeature> outputList = new List<QuadriFeature>();
            // Each input feature is compared with the result features of every alignment task, so
            // result features are fetched once per feature-task pair. The break ends only the
            // inner search, so a feature found in two alignment tasks gives two entries, each tied
            // to its own task.
            foreach (QuadriFeature currentInputFeature in inputAlignmentFeatures)
            {
                foreach (TaskConnector.Alignment currentEmbeddedAlignmentTask in embeddedAlignmentTasks)
                {
                    TaskConnector.FeatureSet tempAllResFeatures = new TaskConnector.FeatureSet();
                    // The alignment task is looked up by GUID on each pass. Its result features
                    // replace the empty default set only when the fetch succeeds.
                    Novapoint.Service.TaskConnector.Task taskAlig = TaskConnector.TaskConnectionManager.GetTaskByGUID(currentEmbeddedAlignmentTask.TaskGUID);
                    try
                    {
                        tempAllResFeatures = taskAlig.GetResultFeatures();
                    }
                    catch (Exception E)
                    {
                        // this is a guard to make sure that an optional task does not break the entire retrieval of all matching tasks
                        System.Console.WriteLine("Failed to get result features from " + taskAlig.Name + ". Exception message: " + E.Message + "\n");
                    }

                    foreach (var resultFeature in tempAllResFeatures)
                    {
                        // find the matching feature from the tasks and add
                        if (resultFeature.Id == currentInputFeature.NTCFeature.Id)
                        {
                            // alignment found
                            QuadriFeature tempInputAlignmentFeature = new QuadriFeature(QuadriType.ALIGNMENT, currentSelectedTaskInput, currentInputFeature.NTCFeature, Novapoint.Service.TaskConnector.Task.ClippingMode.NO_CLIPPING, currentEmbeddedAlignmentTask);

                            // The new feature keeps the input's NTCFeature but is typed ALIGNMENT,
                            // bound to the selected task, unclipped, and tied to the alignment
                            // task that contains it.
                            outputList.Add(tempInputAlignmentFeature);
                            break;
                        }
                    }
                }

            }
            return outputList;
        }
        /// <summary>
        /// Matches the same way as MatchCalcBasisAlignTasksAndAlignmentFeatures but has no
        /// try/catch, so an exception from GetResultFeatures leaves this method and nothing is
        /// returned.
        /// </summary>
        private List<QuadriFeature> GetSelectedAlignments(List<QuadriFeature> inputFeatures, Novapoint.Service.TaskConnector.Task inputTask, List<Novapoint.Service.TaskConnector.Alignment> embeddedAlignmentTasks)
        {
            List<QuadriFeature> trvItemList = new List<QuadriFeature>();
            foreach (QuadriFeature currentInputFeature in inputFeatures)
            {
                foreach (TaskConnector.Alignment currentEmbeddedAlignmentTask in embeddedAlignmentTasks)
                {
                    Novapoint.Service.TaskConnector.Task taskAlig = TaskConnector.TaskConnectionManager.GetTaskByGUID(currentEmbeddedAlignmentTask.TaskGUID);
                    // get features in calcbasis
                    var tempPolyFeatures = taskAlig.GetResultFeatures();
                    foreach (var resultFeature in tempPolyFeatures)
                    {
                        // find the matching feature from the tasks and add
                        if (resultFeature.Id == currentInputFeature.NTCFeature.Id)
                        {
                            // alignment found
                            QuadriFeature tempInputAlignmentFeature = new QuadriFeature(QuadriType.ALIGNMENT, inputTask, currentInputFeature.NTCFeature, Novapoint.Service.TaskConnector.Task.ClippingMode.NO_CLIPPING, currentEmbeddedAlignmentTask);

                            trvItemList.Add(tempInputAlignmentFeature);
                            break;
                        }
                    }

                }
            }
            return trvItemList;
        }

        #region Export part



        /// <summary>
        /// Needs GetTeklaObjectSelection to have filled the selection first; the merged attributes
        /// are then passed to the export attribute tree.
        /// </summary>
        public void PerformLoadFromSelectedObjects()
        {


            List<MyUdaAttribute> tempAttrExtr = GetUDAsFromSelectedModelObjects();
            QTCExport.TreeView_Attributes.AddUserDefinedAttributes(tempAttrExtr);
        }

        /// <summary>
        /// Reads double, string and integer user properties from each selected object and merges
        /// them by name, with the first object in selection order winning. If A has COMMENT=a and B
        /// has COMMENT=b, the result carries a. The output lists all floats, then all strings, then
        /// all integers, each value as text and marked FROM_MODEL and UDA. With no objects selected
        /// the list is empty.
        /// </summary>
        public List<MyUdaAttribute> GetUDAsFromSelectedModelObjects()
        {
            List<MyUdaAttribute> output = new List<MyUdaAttribute>();
            Dictionary<string, double> tempDoubleUDA = new Dictionary<string, double>();
            Dictionary<string, string> tempStringUDA = new Dictionary<string, string>();
            Dictionary<string, int> tempIntegerUDA = new Dictionary<string, int>();
            List<System.Collections.Generic.KeyValuePair<string, string>> listOfAttribTypesAndKeys = new List<KeyValuePair<string, string>>();

            List<Hashtable> listOfDoublehashes = new List<Hashtable>();
            List<Hashtable> listOfStringhashes = new List<Hashtable>();
            List<Hashtable> listOfIntegerhashes = new List<Hashtable>();
            Hashtable tempDoubleHash = new Hashtable();
            Hashtable tempStringHash = new Hashtable();
            Hashtable tempIntegerHash = new Hashtable();

            // Get all UDA hashes from all selected model objects
            QTCExport.CurrentSelectionObjects.ForEach(e =>
            {
                // A new Hashtable per object keeps each object's values apart until the merge
                // below.
                tempDoubleHash = new Hashtable();
                e.GetDoubleUserProperties(ref tempDoubleHash);
                listOfDoublehashes.Add(tempDoubleHash);

                tempStringHash = new Hashtable();
                e.GetStringUserProperties(ref tempStringHash);
                listOfStringhashes.Add(tempStringHash);

                tempIntegerHash = new Hashtable();
                e.GetIntegerUserProperties(ref tempIntegerHash);
                listOfIntegerhashes.Add(tempIntegerHash);
            });


            // Merge to 1 dict
            foreach (Hashtable hash in listOfDoublehashes)
            {
                foreach (string key in hash.Keys)
                {

                    // ContainsKey keeps the first value seen for a name. A name present in more
                    // than one of the three type tables appears once per type.
                    if (!tempDoubleUDA.ContainsKey(key.ToString()))
                    {
                        tempDoubleUDA.Add(key.ToString(), (double)hash[key.ToString()]);
                    }

                }
            }
            foreach (Hashtable hash in listOfStringhashes)
            {
                foreach (string key in hash.Keys)
                {

                    if (!tempStringUDA.ContainsKey(key.ToString()))
                    {
                        tempStringUDA.Add(key.ToString(), (string)hash[key.ToString()]);
                    }

                }
            }
            foreach (Hashtable hash in listOfIntegerhashes)
            {
                foreach (string key in hash.Keys)
                {

                    if (!tempIntegerUDA.ContainsKey(key.ToString()))
                    {
                        tempIntegerUDA.Add(key.ToString(), (int)hash[key.ToString()]);
                    }

                }
            }




            // Convert to attributes
            List<TrvItem_Attribute> tempUDAAttrList = new List<TrvItem_Attribute>();
            foreach (var udaDouble in tempDoubleUDA)
            {
                // double.ToString uses the current culture, so the decimal separator in the value
                // text depends on the machine's settings.
                MyUdaAttribute tempUDAAttr = new MyUdaAttribute(udaDouble.Key, udaDouble.Value.ToString(), SupportedAttributeTarget.FROM_MODEL.ToString(), AttributeLegacy.UDA.ToString(), AttributeDataType.FLOAT.ToString());
                output.Add(tempUDAAttr);
            }
            foreach (var udaString in tempStringUDA)
            {
                MyUdaAttribute tempUDAAttr = new MyUdaAttribute(udaString.Key, udaString.Value.ToString(), SupportedAttributeTarget.FROM_MODEL.ToString(), AttributeLegacy.UDA.ToString(), AttributeDataType.CHARACTER.ToString());

                output.Add(tempUDAAttr);
            }
            foreach (var udaIntegar in tempIntegerUDA)
            {
                MyUdaAttribute tempUDAAttr = new MyUdaAttribute(udaIntegar.Key, udaIntegar.Value.ToString(), SupportedAttributeTarget.FROM_MODEL.ToString(), AttributeLegacy.UDA.ToString(), AttributeDataType.INTEGER.ToString());

                output.Add(tempUDAAttr);
            }
            return output;
        }



        /// <summary>
        /// Clears the previous selection first, so a failed call leaves
        /// QTCExport.CurrentSelectionObjects empty. Returns false with a message when nothing is
        /// selected or the enumerator's Current cannot be read.
        /// </summary>
        public bool GetTeklaObjectSelection(out string errorMsg)
        {
            QTCExport.CurrentSelectionObjects.Clear();
            errorMsg = "";
            Tekla.Structures.Model.UI.ModelObjectSelector selector = new Tekla.Structures.Model.UI.ModelObjectSelector();

            ModelObjectEnumerator currentSelection = selector.GetSelectedObjects();
            if (currentSelection.GetSize() == 0)
            {
                errorMsg = "Nothing selected in Tekla Model";
                return false;
            }
            try
            {
                // Current is read once, only as a probe; any exception marks the selection as
                // invalid.
                var tempPart = currentSelection.Current;
            }
            catch
            {
                errorMsg = "Invalid Selection";
                return false;
            }
            // Reset rewinds the enumerator so the loop below starts from the first selected
            // object.
            currentSelection.Reset();


            // The GUID list is replaced by an empty list and is not filled here.
            QTCExport.CurrentSelectionGUIDs = new List<string>();
            while (currentSelection.MoveNext())
            {
                QTCExport.CurrentSelectionObjects.Add(currentSelection.Current);
            }

            return true;
        }

        public void SaveAttributesToFile(out string error)
        {
            error = "";
            // Only the checked bottom-level attributes are passed, together with the whole tree
            // content and the current task.
            List<IAttribute> items = QTCExport.TreeView_Attributes.GetAllSelectedBottomAttributes();
            OperationsAttributes.SaveContentAttributesInFile(QTCExport.TreeView_Attributes.Content, items, QTCImport.CurrentSelectedTask, out error);
        }

        public bool LoadContentAttributesFromFile(out string errorOut)
        {
            errorOut = "";

            // The loaded configuration is imported into the tree even when errorOut carries a
            // message, and true is returned either way, so callers must read errorOut to detect a
            // problem.
            TaskAttributeConfiguration tempConfig = OperationsFiles.AttemptLoadSavedAttributesFromFile(QTCImport.CurrentSelectedTask, out errorOut);
            QTCExport.TreeView_Attributes.ImportTaskAttributeConfiguration(tempConfig);

            return true;
        }

        public bool SetAttributeTree(out string error)
        {
            error = "";
            // Any exception while building the global attribute tree becomes false. Otherwise
            // error holds whatever SetGlobalAttributesInTree wrote.
            try
            {
                QTCExport.SetGlobalAttributesInTree(out error);
            }
            catch
            { return false; }
            return true;
        }
        #endregion

        #region Commands
        public void SelectAllAttributes(bool input)
        {
            // Sets only the top-level Content items; whether their children follow depends on
            // IsChecked in the item type.
            foreach (var item in QTCExport.TreeView_Attributes.Content)
            {
                item.IsChecked = input;
            }
        }

        public void SelectAll()
        {
            // Changes only the root level of ImportedFeatures; DeselectAll below does the same
            // with false.
            foreach (var checkBox in ImportedFeatures)
            {
                checkBox.IsChecked = true;
            }
        }

        public void DeselectAll()
        {
            foreach (var checkBox in ImportedFeatures)
            {
                checkBox.IsChecked = false;
            }
        }

        public void SetBackEndTreeViewItems()
        {
            // Passes the current tree, with its check states, to the import back end.
            QTCImport.GetFeaturesFromTreeView(this.ImportedFeatures);
        }
        public void SetModelDesignTasks()
        {
            // Replaces TasksWithTag with the design tasks carrying the
            // DESIGN_TASK_TEKLA_STRUCTURES tag, which raises PropertyChanged for it.
            TasksWithTag = TaskConnector.TaskConnectionManager.GetGeneralDesignTasks("DESIGN_TASK_TEKLA_STRUCTURES", false);
        }

        #endregion
    }
}
