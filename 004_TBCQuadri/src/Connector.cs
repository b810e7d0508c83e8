/*
 * Moves data between the open TBC project and Quadri general design tasks, and keeps the task
 * selection and settings the ribbon commands share in static properties. Pulling goes in four
 * steps: PullFromQuadri reads features from each task in PulledTasks, offers conflicting ones for
 * review, groups the chosen ones by pulled task name and hands each group to PullItemsFromQuadri
 * inside one project transaction. Pushing goes the other way: PushToQuadri opens a Quadri session
 * on SelectedTask, exports the selected snaps one by one through ProcessExports, then may attach
 * VCE/VCL files. Both long runs drive a ProgressDialog and call YieldToUIThread often so the
 * dialog repaints and its cancel token can be checked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autofac;
using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Logging;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;
using Trimble.Sdk;
using Trimble.Sdk.UI;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data.VCL;
using Trimble.Vce.Graphics;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Core;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Interfaces.Transactions;
using Trimble.Vce.Quadri;
using TBCQuadri.Proxies;
using TBCQuadri.SelectQuadriFeaturesDialog;
using TBCQuadri.Utilities;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Exception = System.Exception;

namespace TBCQuadri
{
    /// <summary>
    /// Ribbon-facing connector; its instance members use the injected services, while the task
    /// selection, pulled tasks and export options are static, so every Connector instance and every
    /// command reads the same values.
    /// </summary>
    internal class Connector: IConnector
    {
        /// <summary>
        /// Injected services, assigned once in the constructor and never replaced; the client
        /// support object supplies message boxes, the global selection, input settings and the
        /// command host for the settings window.
        /// </summary>
        private readonly IClientSupport _clientSupport;
        private readonly ILogger _logger;
        private readonly IQuadriVersion _quadriVersion;
        private readonly ITbcInterface _tbcCommunication;
        private readonly IQuadriInterface _quadriCommunication;
        private readonly QuadriSummaryFormHelper _summaryForm;
        private readonly IProjectUtils _projectUtils;
        private readonly ITaskBimEntityProvider _taskBimEntityProvider;
        /// <summary>
        /// Built in the constructor and kept for the connector's lifetime, so its
        /// FeatureDefinitionMode chosen in the task dialog carries over from one pull to the next.
        /// </summary>
        private readonly MultiGeometryImporter _multiGeometryImporter;

        /// <summary>
        /// Passed to ExportToQuadriType for each snap; the attribute ties the value to the named
        /// common-settings key, and it starts as true.
        /// </summary>
        [RememberThisSetting("QD_CreateAlignmentsWithNetworkConnection", WhereToRemember.CommonSettings)]
        public static bool CreateAlignmentsWithNetworkConnection { get; set; } = true;

        /// <summary>
        /// When true, PushToQuadri opens the conversion rule editor before ending the session; set
        /// only from the settings window.
        /// </summary>
        public static bool LaunchConversionRuleEditor { get; set; }
        /// <summary>
        /// Lifecycle code sent with each export: "1" means Proposed and "2" means Existing, as the
        /// settings radio buttons map them; the constructor resets it to "1".
        /// </summary>
        public static string ProposedOrExisting { get; set; }
        /// <summary>
        /// SaveAsVce and SaveAsVcl choose which files HandleFileSaving writes and attaches to the
        /// selected task after a push.
        /// </summary>
        public static bool SaveAsVce { get; set; }
        public static bool SaveAsVcl { get; set; }

        /// <summary>
        /// Backing field for SelectedTask; write through the property so the change event fires.
        /// </summary>
        private static IQuadriTask? s_selectedTask;

        /// <summary>
        /// Raised when SelectedTask is set, so the commands that need a task can update their
        /// enablement.
        /// </summary>
        public static event EventHandler SelectedTaskChanged;

        /// <summary>
        /// Target task for pushing and clearing; null until a task is created or chosen.
        /// </summary>
        public static IQuadriTask? SelectedTask
        {
            get => s_selectedTask;
            set
            {
                s_selectedTask = value;
                // Fires on every assignment, even when the same task is set again, and always with
                // a null sender because the event is static.
                SelectedTaskChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tasks read by PullFromQuadri; replaced by SelectTasksToPull when its dialog is
        /// confirmed, and by SelectTask when a different task is picked.
        /// </summary>
        public static List<IQuadriTask>? PulledTasks { get; set; }

        /// <summary>
        /// The KeyFilter attribute makes Autofac inject the logger registered under the "Quadri"
        /// key; the raw data container and surface provider are not kept here and only reach the
        /// importer.
        /// </summary>
        public Connector(IQuadriVersion quadriVersion, ITbcInterface tbcCommunication,
            IQuadriInterface quadriCommunication,
            [KeyFilter("Quadri")] ILogger logger, IClientSupport clientSupport, QuadriSummaryFormHelper summaryForm,
            IRawDataContainerProxy rawDataContainer, IProjectUtils projectUtils,
            ITbcSurfaceProvider tbcSurfaceProvider, ITaskBimEntityProvider taskBimEntityProvider)
        {
            _quadriVersion = quadriVersion;
            _tbcCommunication = tbcCommunication;
            _quadriCommunication = quadriCommunication;
            _logger = logger;
            _clientSupport = clientSupport;
            _summaryForm = summaryForm;
            _projectUtils = projectUtils;
            _taskBimEntityProvider = taskBimEntityProvider;

            // Every new Connector puts the shared lifecycle setting back to Proposed, whatever an
            // earlier instance had stored.
            ProposedOrExisting = "1";

            // One importer shares this connector's logger, TBC interface and summary form, so
            // import failures and successes land in the same summary the connector clears and
            // shows.
            _multiGeometryImporter = new MultiGeometryImporter(
                _logger,
                _tbcCommunication,
                tbcSurfaceProvider,
                _summaryForm,
                rawDataContainer
            );
        }


        /// <summary>
        /// Joins names with ", " and stops with ", ..." once the next name would pass maxLength; an
        /// empty list gives an empty string, and the first name is always kept even when it alone
        /// is longer than maxLength.
        /// </summary>
        public static string JoinNames(List<string> names, int maxLength)
        {
            if (names.Count == 0)
                return string.Empty;

            var result = names[0];

            for (var i = 1; i < names.Count; i++)
            {
                // For a name that is not the last one, 7 characters are held back so there is
                // still room for its ", " and a following ", ...". Example with "A", "BB", "CCC"
                // and maxLength 8: 1 + 2 + 7 = 10 > 8, giving "A, ...". With maxLength 20: "A, BB"
                // (5), then for the last name 5 + 3 + 2 = 10 fits, giving "A, BB, CCC".
                if (result.Length + names[i].Length + (i + 1 == names.Count ? 2 : 7) > maxLength) // 7= ", ...; 2 = ", "
                {
                    result += ", ...";
                    break;
                }

                result += ", " + names[i];
            }

            return result;
        }

        /// <summary>
        /// Collects the names of PulledTasks in list order and shortens them with JoinNames; gives
        /// an empty string when there are no pulled tasks.
        /// </summary>
        public static string GetNamesOfPulledTasks(int maxLength)
        {
            var allNames = new List<string>();
            if (PulledTasks != null)
            {
                foreach (var task in PulledTasks)
                {
                    allNames.Add(task.Name);
                }
            }

            return JoinNames(allNames, maxLength);
        }

        /// <summary>
        /// Deletes everything in Quadri that belongs to the selected task, after the user confirms;
        /// with no task selected it only shows a message.
        /// </summary>
        public void ClearTask()
        {
            if (SelectedTask == null)
            {
                _clientSupport.MessageBoxService.ShowInformation("No task selected.");
                return;
            }

            var confirm =
                _clientSupport.MessageBoxService.ShowWarningOkCancel(
                    "Are you sure you want to delete all items in Quadri from task \"" + SelectedTask.Name + "\"");
            // Cancel or No leaves Quadri untouched.
            if (confirm == MessageBoxServiceResult.CancelOrNo)
                return;

            // First removes the objects of the task itself; the loop below then removes the child
            // tasks that hold imported objects.
            SelectedTask.Delete(Task.DeleteMode.DeleteAllObjects);

            //all objects that were imported have the same GUID as the parent task (for the original parent task in Quadri).
            //removing the child tasks is preferred, so that is why this is needed.
            foreach (var child in TaskConnectionManager.GetTaskByGUID(SelectedTask.GUID, true).ChildTasks) //need to use TaskconnectionManager to bypass the cached child tasks of Quadri.Quadri tasks
            {
                if (child.ID != SelectedTask.ID)//deleting the parent task too crashes Quadri
                {
                    child.Delete(Task.DeleteMode.DeleteAllTask);
                }
            }

            _clientSupport.MessageBoxService.ShowInformation(
                "All items in Quadri from the task \"" + SelectedTask.Name + "\" have been cleared");
        }

        /// <summary>
        /// Opens the create-task form, proposing the project's file name as the task name and "/"
        /// as its folder; if the dialog is cancelled nothing changes.
        /// </summary>
        public void CreateTask(IUiCommand command)
        {
            var project = _clientSupport.InputSettings.AssumedProject;
            var tasks = _quadriCommunication.GetTaskFolders(false);
            var model = new CreateTaskModel
            {
                Name = Path.GetFileName(_projectUtils.GetFileName(project)),
                TaskPath = "/"
            };
            var form = new CreateTaskForm(new WindowsUtilities(), tasks, new QuadriVersionProvider(), model);
            if (form.ShowDialog() ?? false)
            {
                model = form.Model;
                // The folder list fetched before the dialog is passed back in; a null result is
                // read as a name clash and reported both to the log and in an error box.
                var newTask = _quadriCommunication.CreateGeneralDesignTask(model.Name, model.TaskPath, tasks);
                if (newTask == null)
                {
                    _logger.Log(LogLevel.Information, string.Format(QuadriStringTable.TaskAlreadyExists, model.Name));
                    _clientSupport.MessageBoxService.ShowError(string.Format(QuadriStringTable.TaskAlreadyExists, model.Name), QuadriStringTable.DataError);
                    return;
                }
                // Setting the property raises SelectedTaskChanged so the task-dependent commands
                // refresh their enablement.
                SelectedTask = newTask;
            }
        }

        /// <summary>
        ///  Open a box where the user can search for a general design task to pull from
        /// </summary>
        /// <returns></returns>
        public bool SelectTasksToPull()
        {
            // Builds the tree from all general design tasks, then ticks the tasks that were pulled
            // last time by matching GUIDs; pulled tasks no longer in the tree are simply left out.
            var root = TreeViewNode.BuildTree(_quadriCommunication.GetGeneralDesignTasks(false));
            if (PulledTasks is { Count: > 0 })
            {
                //check any previously pulled tasks
                var taskGuidToNodeMap = root.GetTaskGuidToNodeDictionary();
                foreach (var task in PulledTasks)
                {
                    if (taskGuidToNodeMap.TryGetValue(task.GUID, out var node))
                    {
                        node.IsChecked = true;
                    }
                }
            }

            // The importer's current feature definition mode goes into the dialog and the dialog's
            // value is written back on OK, so the choice persists between pulls.
            var dialog = new SelectQuadriTasksDialog.SelectQuadriTasksDialog(root) { FeatureDefinitionMode = _multiGeometryImporter.FeatureDefinitionMode };
            if (dialog.ShowDialog() != true)
                return false;

            // On OK the checked tasks replace PulledTasks entirely; on cancel false is returned
            // and the previous list and mode stay as they were.
            PulledTasks = dialog.RootNode.GetCheckedTasks();
            _multiGeometryImporter.FeatureDefinitionMode = dialog.FeatureDefinitionMode;

            return true;
        }

        /// <summary>
        /// Imports features from every pulled task into the project. The catalog layers are pulled
        /// first, then the user picks tasks; features are read per task, conflicts are offered for
        /// review, and the chosen items are imported in one transaction that is committed only
        /// after all groups finish. Progress runs 0–5 for setup, 5–40 for reading tasks, 40 for the
        /// conflict check, 50–90 for importing, then 90, 95 and 100.
        /// </summary>
        public async void PullFromQuadri(IProject project, bool getIllustrationObjects)
        {
            // perform FXL first to pull catalog layers, these will be set in layer mapping
            FxlAndFeatureDefinitionHelper.Fxl(_logger, project);

            // starting task selection, so there has to be a selected quadri task before continuing
            if (!SelectTasksToPull())
                return;

            // Without a dialog the token stays CancellationToken.None, so none of the cancellation
            // checks below can stop the run.
            ProgressDialog? progressDialog = null;
            var cancellationToken = CancellationToken.None;

            try
            {
                // Create progress dialog
                progressDialog = CreateProgressDialogViaClientSupport();

                if (progressDialog != null)
                {
                    cancellationToken = progressDialog.CancellationToken;
                }
                else
                {
                    // Fallback if we can't create the dialog at all
                    _logger.LogWarning("Could not create progress dialog - continuing without progress indication");
                }

                // Each progress update is followed by YieldToUIThread so the dialog repaints while
                // this method still holds the UI thread.
                progressDialog?.UpdateProgress(0, "Starting data import...");
                YieldToUIThread();

                var importResult = new ImportResult();
                // Snapshot of what the project already holds before anything is imported: source
                // feature GUID to entity serials, plus the set of task GUIDs. These old serials
                // are what the duplicate removal deletes later.
                var (existingFeatureGuids, taskGuids) = GetExistingQuadriObjectGuids(project); //if there are duplicates, take only one of them
                var newFeatureGuids = new HashSet<string>();

                if (cancellationToken.IsCancellationRequested)
                    return; // transaction will be automatically rolled back

                // Start transaction for creating snaps
                project.TransactionManager.AddBeginMark(CommandGranularity.CommandLevel, "Receive From Quadri", "ImportFromQuadri", "ImportFromQuadri");
                project.TransactionManager.AddBeginMark(CommandGranularity.CommandSubStepLevel, "Start command substep");

                // Everything up to Commit runs inside this transaction; leaving the block by
                // return or exception without reaching Commit discards the imported snaps.
                using (var failGuard = project.TransactionManager.StartTransaction())
                {
                    var hasConflicts = false;
                    var entries = new List<QuadriFeatureListItem>();

                    // Get selected tasks, loop over them
                    var totalTasks = PulledTasks.Count;
                    var currentTaskIndex = 0;

                    foreach (var selectedTask in PulledTasks)
                    {
                        currentTaskIndex++;
                        // Each task gets an equal slice of the range 5–40, in integer arithmetic.
                        // With 3 tasks: task 1 runs 5 to 5 + 35/3 = 16, task 2 runs 16 to 5 + 70/3
                        // = 28, task 3 runs 28 to 40. With zero pulled tasks the loop body never
                        // runs, so there is no division by zero.
                        var taskProgressStart = 5 + ((currentTaskIndex - 1) * 35 / totalTasks);
                        var taskProgressEnd = 5 + (currentTaskIndex * 35 / totalTasks);

                        MultiGeometryImporter.CurrentTask = selectedTask;

                        progressDialog?.UpdateProgress(taskProgressStart, "Loading features from Quadri...", selectedTask.Name);
                        YieldToUIThread(); // Allow UI to update before heavy work

                        if (cancellationToken.IsCancellationRequested)
                            return;

                        // Get feature set in background thread (this can be slow for large datasets)
                        FeatureSet? featureSet = null;
                        // Reading features runs on the thread pool; the clipped set from the
                        // task's input query is preferred and the calculation basis query's
                        // converted features are the fallback when it is null or reading it
                        // failed.
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            featureSet = GetClippedFeatureSet(selectedTask) ?? selectedTask.CalculationBasisQuery.ConvertedResultFeatures;
                        });

                        // Back to UI thread for processing
                        await EnsureUIThread();

                        // Within a task, progress moves in proportion to the feature index, e.g.
                        // start 5, end 16, 10 features: feature 5 gives 5 + 11 * 5 / 10 = 10.
                        var featureCount = featureSet!.Count;
                        for (var featureIndex = 0; featureIndex < featureCount; featureIndex++)
                        {
                            if (cancellationToken.IsCancellationRequested)
                                return;

                            var feature = featureSet[featureIndex];
                            var taskProgress = taskProgressStart + ((taskProgressEnd - taskProgressStart) * featureIndex / featureCount);
                            progressDialog?.UpdateProgress(taskProgress, $"Processing feature {featureIndex + 1} of {featureCount}");

                            // Yield every 5 features to keep UI responsive
                            if (featureIndex % 5 == 0)
                            {
                                YieldToUIThread();
                                if (cancellationToken.IsCancellationRequested)
                                    return;
                            }

                            var sourceFeatureGuid = QuadriObjectUtilities.GetSourceFeatureGuid(feature);
                            // newFeatureGuids keeps the same source feature from being listed
                            // twice across the pulled tasks; features without a source GUID are
                            // never filtered out by this check.
                            if (string.IsNullOrEmpty(sourceFeatureGuid) || !newFeatureGuids.Contains(sourceFeatureGuid))
                            {
                                var skipGeometryTypeCheck = false;
                                //only consider objects which have a feature id (do not look at OBJ_PARENT_ID because that is 0 in some cases even though the object may belong to a task)
                                if (feature.Id != 0)
                                {
                                    // Looks up the task that owns the feature; a non-zero ID means
                                    // the feature sits inside a task that carries an alignment,
                                    // which is imported as a whole rather than as raw geometry.
                                    var task = new TaskType(TaskType.TaskType_Type.ED_TASK);
                                    DCM_NDAPI.Instance.GetTaskWithObjectIdAsResult(feature.Id, ref task); //this only returns ED_TASK for some reason
                                    if (task.ID != 0) //exists if feature is a child in a parent object
                                    {
                                        var pulledTask = TaskConnectionManager.GetTaskByGUID(task.GUID);
                                        try
                                        {
                                            var alignment = pulledTask.GetAlignment();
                                            if (alignment != null)
                                            {
                                                // A feature counts as a conflict when the project
                                                // already holds snaps for its source GUID; an
                                                // alignment counts as one too when its task GUID was
                                                // already recorded in the project.
                                                var exists = sourceFeatureGuid != null && existingFeatureGuids.ContainsKey(sourceFeatureGuid);
                                                var alreadyPulled = taskGuids.Contains(pulledTask.GUID);
                                                entries.Add(new QuadriFeatureListItem
                                                {
                                                    PulledTask = selectedTask,
                                                    Feature = feature,
                                                    Task = pulledTask,
                                                    Alignment = alignment,
                                                    TaskName = pulledTask.Name,
                                                    FeatureName = QuadriObjectUtilities.GetFeatureName(feature),
                                                    Change = exists ? "Replace existing" : "Add new"
                                                });
                                                newFeatureGuids.Add(sourceFeatureGuid);
                                                hasConflicts |= exists || alreadyPulled;
                                                // Marks the feature as handled so the raw geometry
                                                // branch below does not list it a second time.
                                                skipGeometryTypeCheck = true;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            _logger.LogWarning(e, "Error encountered while getting alignments");
                                            _multiGeometryImporter.ImportFailure(feature, null, importResult.FailedFeatures, EntityProcessedStatus.ProcessingError);
                                        }
                                    }
                                }

                                if (!skipGeometryTypeCheck)
                                // The geometry is the SAME as when you open the task in quadri surface editor.
                                //  need to reject features without geometry since you get dialog popup requesting export of quadri intrnal memory as COGO like they work when you edit a task. Feature does not have geometry e.x. OBJ_TYPE-EXPL
                                {
                                    // Only features whose geometry is a multi geometry with a
                                    // non-null first member are listed; features that fail this
                                    // test are dropped without a failure entry.
                                    var multiGeo = feature.Geometry as NDAPI_MultiGeometry;
                                    if (multiGeo != null && multiGeo.Geometries.FirstOrDefault() != null)
                                    {
                                        var exists = sourceFeatureGuid != null && existingFeatureGuids.ContainsKey(sourceFeatureGuid);
                                        entries.Add(new QuadriFeatureListItem
                                        {
                                            PulledTask = selectedTask,
                                            Feature = feature,
                                            FeatureName = QuadriObjectUtilities.GetFeatureName(feature),
                                            Change = exists ? "Replace existing" : "Add new"
                                        });
                                        newFeatureGuids.Add(sourceFeatureGuid);
                                        hasConflicts |= exists;
                                    }
                                }
                            }
                        }

                        YieldToUIThread(); // Yield after processing each task
                        if (cancellationToken.IsCancellationRequested)
                            return;
                    }

                    // Conflicts?
                    progressDialog?.UpdateProgress(40, "Checking for conflicts...");
                    YieldToUIThread(); // Show the conflict check message

                    // The review dialog is shown only when some entry would replace existing data
                    // or re-pull a task; otherwise the entries go on unreviewed.
                    if (hasConflicts)
                    {
                        // Hide progress dialog while showing conflict dialog
                        progressDialog?.Hide();

                        // Hiding the progress dialog keeps it from covering the modal review;
                        // closing the review with anything but OK returns before Commit, so
                        // nothing is kept.
                        var dialog = new SelectQuadriObjectsDialog(entries);
                        var dialogResult = dialog.ShowDialog();

                        // Show progress dialog again after dialog closes
                        progressDialog?.Show();

                        if (dialogResult != true)
                            return; // transaction will be automatically rolled back
                    }

                    // Keeps only entries with Selected set and groups them by the name of the task
                    // they were pulled from; tasks that share a name fall into one group. numItems
                    // is the count of kept entries.
                    var numItems = 0;
                    var geometryLayers = new Dictionary<string, List<QuadriFeatureListItem>>();
                    foreach (var item in entries)
                    {
                        if (item.Selected)
                        {
                            var taskName = item.PulledTask.Name;
                            if (geometryLayers.TryGetValue(taskName, out var list))
                                list.Add(item);
                            else
                                geometryLayers.Add(taskName, new List<QuadriFeatureListItem> { item });
                            numItems++;
                        }
                    }

                    // The summary is emptied before the first group so it shows only this pull's
                    // results.
                    _summaryForm.Clear();
                    YieldToUIThread(); // Allow UI to refresh after clearing summary form

                    var numCompletedItems = 0;
                    var completedTasks = 0;
                    foreach (var taskObjectsPair in geometryLayers)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            return; // transaction will be automatically rolled back

                        completedTasks++;
                        // Groups share the range 50–90 equally; with 2 groups the first runs 50 to
                        // 70 and the second 70 to 90.
                        var tasksProgress = 50 + ((completedTasks - 1) * 40 / geometryLayers.Count);
                        var tasksProgressEnd = 50 + (completedTasks * 40 / geometryLayers.Count);
                        progressDialog?.UpdateProgress(tasksProgress, $"Importing from task: {taskObjectsPair.Key}", taskObjectsPair.Key);

                        // Each group gets its own raw data block and its own layer assignment
                        // inside PullItemsFromQuadri; numCompletedItems adds up the items passed
                        // so far.
                        PullItemsFromQuadri(project, taskObjectsPair.Key, taskObjectsPair.Value, existingFeatureGuids, (numCompletedItems, numItems), importResult,
                            progressDialog, cancellationToken, tasksProgress, tasksProgressEnd);
                        numCompletedItems += taskObjectsPair.Value.Count;

                        YieldToUIThread(); // Yield after each task's items are imported
                        if (cancellationToken.IsCancellationRequested)
                            return;
                    }

                    progressDialog?.UpdateProgress(90, "Finalizing import...");
                    YieldToUIThread();

                    // The log is written before Commit, so the counts cover the whole pull.
                    CreateImportLog(importResult);
                    failGuard.Commit();
                }

                // End transaction for creating snaps
                project.TransactionManager.AddEndMark(CommandGranularity.CommandSubStepLevel);
                project.TransactionManager.AddEndMark(CommandGranularity.CommandLevel, "ImportFromQuadri", "Import From Quadri Complete");

                // Final UI updates
                progressDialog?.UpdateProgress(95, "Completing import...");
                YieldToUIThread();

                _clientSupport.InputSettings.LaunchHelperCommand("ZoomExtents");

                // Complete the progress dialog
                progressDialog?.UpdateProgress(100, "Import completed successfully!");

                // Close dialog after a brief moment
                System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });

                // The summary is shown only after the transaction is committed and the end marks
                // are added.
                _summaryForm.ShowSummaryForm(false);
            }
            catch (Exception ex)
            {
                // A cancelled run and a failed one differ only in the message shown; both close
                // the dialog after two seconds and the exception is logged and rethrown.
                if (progressDialog != null)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        progressDialog.UpdateProgress(0, "Operation cancelled successfully!");
                        System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });
                    }
                    else
                    {
                        progressDialog.UpdateProgress(0, "Import failed!");
                        System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });
                    }
                }
                _logger.LogError(ex, "Error during PullFromQuadri");
                throw;
            }
            finally
            {
                // Show cancellation message if cancelled
                if (progressDialog != null && cancellationToken.IsCancellationRequested)
                {
                    // Reached on both normal and exceptional exit, so a cancelled run that
                    // returned early still shows its message and closes the dialog.
                    progressDialog.UpdateProgress(0, "Operation cancelled successfully!");
                    System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });
                }
                // Runs on every exit path, so task BIM entity state gathered during the pull does
                // not carry over to the next command.
                _taskBimEntityProvider.ClearTaskBIMEntity();
            }
        }

        /// <summary>
        /// Creates a progress dialog, trying several dispatchers to ensure proper window placement.
        /// </summary>
        private ProgressDialog? CreateProgressDialogViaClientSupport()
        {
            // Tries, in order, to create the dialog on the current thread, then through
            // Application.Current's dispatcher, then through the dispatcher of a newly created
            // control, then through Dispatcher.CurrentDispatcher. Only a thread-related
            // InvalidOperationException from the first attempt moves on to the others; any other
            // exception from the first attempt or from the Application.Current path ends in the
            // outer catch and gives null.
            ProgressDialog? dialog = null;

            try
            {
                // First, try to create the dialog directly - it might work
                try
                {
                    // Show, Focus and Activate put the dialog in front at once; the deferred
                    // Render-priority call forces a layout pass so the first message is painted
                    // before the long work starts.
                    dialog = new ProgressDialog();
                    dialog.Show();
                    dialog.Focus();
                    dialog.Activate();

                    dialog.UpdateProgress(0, "Starting data import...");

                    dialog.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dialog.UpdateLayout();
                        dialog.InvalidateVisual();
                    }), DispatcherPriority.Render);

                    return dialog;
                }
                catch (InvalidOperationException ex) when (ex.Message.Contains("thread"))
                {
                    // Expected if we're on wrong thread, try other approaches
                    _logger.LogWarning("Direct progress dialog creation failed, trying fallback approaches");
                }

                // Application.Current is null when the host has no WPF Application object, in
                // which case this path is skipped.
                if (Application.Current?.Dispatcher != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dialog = new ProgressDialog();
                        dialog.Show();
                        dialog.Focus();
                        dialog.Activate();
                        dialog.UpdateProgress(0, "Starting data import...");
                    });

                    return dialog;
                }

                // Next fallback: try to find any existing WPF dispatcher
                try
                {
                    // A WPF control is bound to the dispatcher of the thread that creates it, so
                    // this control gives access to that thread's dispatcher.
                    var button = new Button();
                    if (button.Dispatcher.CheckAccess())
                    {
                        dialog = new ProgressDialog();
                        dialog.Show();
                        dialog.Focus();
                        dialog.Activate();
                        dialog.UpdateProgress(0, "Starting data import...");
                        return dialog;
                    }

                    button.Dispatcher.Invoke(() =>
                    {
                        dialog = new ProgressDialog();
                        dialog.Show();
                        dialog.Focus();
                        dialog.Activate();
                        dialog.UpdateProgress(0, "Starting data import...");
                    });
                    return dialog;
                }
                catch
                {
                    // This approach failed
                }

                // Try WPF dispatcher through current context
                try
                {
                    // Dispatcher.CurrentDispatcher gives the dispatcher of the calling thread,
                    // creating one if that thread has none yet.
                    var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    if (dispatcher != null)
                    {
                        dispatcher.Invoke(() =>
                        {
                            dialog = new ProgressDialog();
                            dialog.Show();
                            dialog.Focus();
                            dialog.Activate();
                            dialog.UpdateProgress(0, "Starting data import...");
                        });
                        return dialog;
                    }
                }
                catch
                {
                    // All approaches failed
                }

                // Every path failed; the callers then run without progress and without
                // cancellation.
                _logger.LogWarning("Could not create progress dialog - all threading approaches failed");
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error creating progress dialog via ClientSupport context");
                return null;
            }
        }


        /// <summary>
        /// Imports one group of selected items that share a pulled task name. Alignments are
        /// imported straight away, one at a time; all other features become GeometryItems, grouped
        /// both by layer name and by geometry type. Layers are assigned, the multi geometries are
        /// imported in one call, older snaps for the same features are removed, and the raw data
        /// block is closed with the new snap serials. progressInfo is taken but not read here.
        /// </summary>
        private void PullItemsFromQuadri(IProject project, string taskName, List<QuadriFeatureListItem> items,
            Dictionary<string, List<uint>> existingFeatureGuids,
            (int CompletedItems, int TotalNumberOfItems) progressInfo,
            ImportResult importResult,
            ProgressDialog? progressDialog = null,
            CancellationToken cancellationToken = default,
            int progressStart = 0, int progressEnd = 100)
        {
            // The import cache comes from the shared container; corridors made from alignments are
            // recorded in it and it is handed to the multi-geometry import.
            var importCache = QuadriDependencies.Container.Resolve<ImportCache>();
            // Keyed by the text after the last '.' of the geometry's ToString(); this is the
            // grouping ImportMultiGeo receives.
            var geometryLayers = new Dictionary<string, List<GeometryItem>>(); //group by geometry type
            var affectedSnaps = new List<ISnapIn>();
            // Keyed by the feature's layer name. It holds the same GeometryItem objects as
            // geometryLayers, so layer serials AssignLayers sets here are seen by ImportMultiGeo
            // through the other dictionary.
            var groupedByUiName = new Dictionary<string, List<GeometryItem>>(); //group by UI name

            var completedItems = 0;
            // Opens the raw data block that CompleteRawDataBlock closes at the end; a cancel
            // before that point returns with the block still open.
            _multiGeometryImporter.BeginRawDataBlock(project, taskName);

            if (cancellationToken.IsCancellationRequested)
                return;

            foreach (var item in items)
            {
                if (cancellationToken.IsCancellationRequested)
                    return;
                var feature = item.Feature;
                var progress = progressStart + ((progressEnd - progressStart) * completedItems / items.Count);
                progressDialog?.UpdateProgress(progress, $"Processing item {completedItems + 1} of {items.Count}");

                var sqTask = item.Task;
                var sqAlignment = item.Alignment;
                // Items with an alignment came from the task lookup in PullFromQuadri; every other
                // item is treated as raw geometry.
                if (sqAlignment != null)
                {
                    // Station equations for this alignment come from referent features in the same
                    // group that point to its source GUID.
                    var referents = GetReferentFeaturesForStationEquations(importResult, items, feature);
                    GetProperties(project, feature, out var layerSerial, out var color, out var tbcType);

                    // Import alignment with referents for station equations (if any)
                    var snap = _tbcCommunication.ImportAlignment(project, sqTask.GUID, sqAlignment, layerSerial,
                        color, tbcType, referents, _logger);
                    // A null snap means the alignment import produced nothing; the feature is then
                    // neither counted as imported nor recorded as a failure here.
                    if (snap != null)
                    {
                        affectedSnaps.Add(snap);
                        importResult.ImportedFeatures.Add(feature);
                        // Only a ProfileView result is treated as a corridor: it is reported to
                        // the summary and stored in the import cache under the task GUID.
                        if (snap is Trimble.Vce.Alignment.ProfileView corridor)
                        {
                            _summaryForm.AddImportSuccess(corridor.Name, feature);
                            importCache.Corridors.AddCorridor(project, sqTask.GUID, corridor, feature);
                        }

                        // Remove any duplicates
                        RemoveSnapsForFeature(project, existingFeatureGuids, feature);

                        //save the quadri info for this alignment
                        MultiGeometryImporter.CreateQuadriInfo(project, snap, feature, sqTask);
                    }
                }
                else
                {
                    // Skip referents here, they are used by station equations
                    try
                    {
                        // Referents are consumed by the alignment branch through
                        // GetReferentFeaturesForStationEquations, so they are not imported as
                        // geometry of their own.
                        if (QuadriObjectUtilities.GetQuadriType(feature) == "Referent" ||
                            QuadriObjectUtilities.GetQuadriType(feature) == "IfcReferent")
                            continue;

                        // Get Innermost Geometry
                        var geometry = GetLastMultiGeoParent((NDAPI_MultiGeometry)feature.Geometry).Geometries
                            .FirstOrDefault();
                        // An innermost multi geometry with no members is recorded as a failure
                        // instead of being imported.
                        if (geometry != null)
                        {
                            // Add
                            var featureProperties = QuadriFeatureProperties.GetProperties(feature);
                            var geometryItem = new GeometryItem(feature, geometry, featureProperties.Name, 0,
                                featureProperties.Classification, featureProperties.FeatureCode,
                                featureProperties.Color);
                            // Grouped by layer name so AssignLayers can create or find one layer
                            // per name.
                            if (!groupedByUiName.TryGetValue(featureProperties.LayerName, out var uiNameList)) // add by ui name
                            {
                                uiNameList = new List<GeometryItem>();
                                groupedByUiName.Add(featureProperties.LayerName, uiNameList);
                            }

                            uiNameList.Add(geometryItem);

                            // The same GeometryItem object is added to both dictionaries; nothing
                            // is copied.
                            var tbcType = geometry.ToString().Split('.').Last();
                            if (geometryLayers.TryGetValue(tbcType, out var list)) // add by Quadri type
                                list.Add(geometryItem);
                            else
                                geometryLayers.Add(tbcType, new List<GeometryItem> { geometryItem });
                        }
                        else
                        {
                            // ImportFailure adds the feature to importResult.FailedFeatures, which
                            // later decides whether the old snaps for it are removed.
                            _multiGeometryImporter.ImportFailure(feature, null, importResult.FailedFeatures,
                                EntityProcessedStatus.Failure);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogWarning(e, "Error encountered while adding to geometry item list");
                        _multiGeometryImporter.ImportFailure(feature, null, importResult.FailedFeatures,
                            EntityProcessedStatus.ProcessingError);
                    }
                }

                completedItems++;

                if (completedItems % 5 == 0) // Yield every 5 items
                {
                    YieldToUIThread();
                    if (cancellationToken.IsCancellationRequested)
                        return;
                }
            }

            YieldToUIThread(); // Yield before layer assignment
            if (cancellationToken.IsCancellationRequested)
                return;

            // import multigeometries
            AssignLayers(project, groupedByUiName);

            // AssignLayers above must run before ImportMultiGeo so the items already carry their
            // layer serials.
            YieldToUIThread(); // Yield before heavy geometry import
            if (cancellationToken.IsCancellationRequested)
                return;

            // A HashSet lists each feature once, even when it appears in more than one geometry
            // group.
            var importedFeatures = new HashSet<Feature>();
            foreach (var list in geometryLayers.Values)
            {
                foreach (var item in list)
                {
                    importedFeatures.Add(item.Feature);
                }
            }

            if (cancellationToken.IsCancellationRequested)
                return;

            // All geometry types in the group are imported together; failures, unsupported
            // geometries and unsupported type names are added to the shared ImportResult.
            _multiGeometryImporter.ImportMultiGeo(importCache, project, geometryLayers, affectedSnaps, importResult.FailedFeatures,
                importResult.UnsupportedGeometries, importResult.UnsupportedTypes, cancellationToken); // Pass layers, not individual items

            YieldToUIThread(); // Yield after geometry import

            if (cancellationToken.IsCancellationRequested)
                return;

            // Each feature sent to the import is counted as imported, failed ones included; old
            // snaps are removed only when the feature is not in FailedFeatures.
            foreach (var feature in importedFeatures)
            {
                importResult.ImportedFeatures.Add(feature);

                // Remove any duplicates
                if (!importResult.FailedFeatures.Contains(feature)) //otherwise all snaps that were imported were removed
                {
                    RemoveSnapsForFeature(project, existingFeatureGuids, feature);
                }
            }

            // Only the snaps listed here count as imported in the import log; for this group they
            // are the alignment snaps plus whatever ImportMultiGeo added to affectedSnaps.
            importResult.ImportedSnaps.AddRange(affectedSnaps); //summary for the snaps people cares about
            try
            {
                // An exception while closing the raw data block is only logged, so the objects
                // already imported stay in the transaction.
                _multiGeometryImporter.CompleteRawDataBlock(affectedSnaps.Select(snap => snap.SerialNumber));
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Error encountered while creating Imported Files node");
            }
        }

        /// <summary>
        /// Finds referents in the same group whose referenced GUIDs include the linear element's
        /// source GUID, compared case-insensitively; valid ones are returned, invalid ones are
        /// logged and recorded as failures. A linear element without a source GUID gets an empty
        /// list.
        /// </summary>
        private List<QuadriObjectUtilities.ReferentData> GetReferentFeaturesForStationEquations(
            ImportResult importResult,
            List<QuadriFeatureListItem> items,
            Feature linearElement)
        {
            var linearElementGuid = QuadriObjectUtilities.GetSourceFeatureGuid(linearElement);
            var referents = new List<QuadriObjectUtilities.ReferentData>();
            foreach (var item in items)
            {
                var feature = item.Feature;
                if (QuadriObjectUtilities.GetQuadriType(feature) == "Referent"
                    || QuadriObjectUtilities.GetQuadriType(feature) == "IfcReferent") //IfcReferent is the IFC-version of Referent objects
                {
                    foreach (var referentGuid in QuadriObjectUtilities.GetReferentFeatureGUIDs(feature))
                    {
                        // A referent may list several GUIDs; each GUID that matches adds the
                        // referent once more.
                        if (linearElementGuid != null && linearElementGuid.ToString()
                            .Equals(referentGuid, StringComparison.OrdinalIgnoreCase))
                        {
                            var referent = new QuadriObjectUtilities.ReferentData(feature);
                            // IsValid decides whether the referent carries the station equation
                            // parameters; an invalid one is left out of the list and does not stop
                            // the alignment import.
                            if (referent.IsValid())
                            {
                                referents.Add(referent);
                            }
                            else
                            {
                                _logger.LogError("Referent parameters for station equation are missing. Check that the feature catalog is FC1.38 or 2.03 or newer in Quadri Model and also in conversion Templates");
                                _logger.LogError("Referent could not be imported. Referent: " + referent);
                                _multiGeometryImporter.ImportFailure(feature, null, importResult.FailedFeatures,
                                    EntityProcessedStatus.ProcessingError);
                            }
                        }
                    }
                }
            }

            return referents;
        }

        /// <summary>
        /// For each layer name: finds the TBC layer, creates it when missing unless every item in
        /// the group is a TIN, and writes the layer serial into every item of the group.
        /// </summary>
        private void AssignLayers(IProject project, Dictionary<string, List<GeometryItem>> geometryLayers)
        {
            foreach (var lname in geometryLayers.Keys)
            {
                var tbcLayer = TbcInterface.GetLayer(project, lname);
                var geometryItems = geometryLayers[lname];

                // TIN-only groups never get a new layer; TINs are placed without one.
                if (tbcLayer == null && !AreAllTins(geometryItems)) // Layer doesn't exist?
                {
                    // Create layer
                    tbcLayer = TbcInterface.CreateLayer(project, lname);

                    // Any color?
                    var color = GetCommonColor(geometryLayers[lname]);
                    // A new layer takes the most common explicit colour of its items; an existing
                    // layer keeps its own colour.
                    if (color != Color.Empty)
                        tbcLayer.DefaultColor = color;
                }

                // When the layer is still null the items keep the serial they were built with.
                if (tbcLayer != null) // Will be null with TINS
                {
                    foreach (var item in geometryLayers[lname])
                    {
                        item.LayerSerial = tbcLayer.SerialNumber;
                    }
                }
            }
        }

        /// <summary>
        /// True when every item's top-level multi geometry has a TIN surface as its first member;
        /// an empty list also gives true. Only the first member of the outer multi geometry is
        /// checked.
        /// </summary>
        private bool AreAllTins(List<GeometryItem> geometryItems)
        {
            foreach (var i in geometryItems)
            {
                if (i.Feature.Geometry is NDAPI_MultiGeometry geo && geo.Geometries.Count > 0 &&
                    geo.Geometries[0] is NDAPI_TinSurface)
                    continue;

                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns the colour used most often among the items, ignoring empty colours and the
        /// ByLayer colour; gives Color.Empty when no item has an explicit colour.
        /// </summary>
        private Color GetCommonColor(List<GeometryItem> geometryItems)
        {
            var colorCount = new Dictionary<Color, int>();

            // Count colors
            foreach (var item in geometryItems)
            {
                if (item.Color != Color.Empty &&
                    item.Color != ByLayer.Color) //QuadriFeatureProperties.GetProperties() always returns a color, so check for ByLayer too
                {
                    if (colorCount.TryGetValue(item.Color, out var count))
                        colorCount[item.Color] = count + 1;
                    else
                        colorCount.Add(item.Color, 1);
                }
            }

            if (colorCount.Count == 0)
                return Color.Empty;

            // Find common color
            var maxCount = colorCount.Values.Max();
            // With a tie the first tied colour in dictionary enumeration order wins; e.g. red,
            // red, blue gives red.
            var commonColors = colorCount.Where(kvp => kvp.Value == maxCount).Select(kvp => kvp.Key).ToList();
            if (commonColors.Count > 0)
                return commonColors[0];

            return Color.Empty;
        }

        /// <summary>
        /// Removes the entities recorded before the pull for the feature's source GUID; a feature
        /// without a GUID, or with no recorded entities, removes nothing.
        /// </summary>
        private void RemoveSnapsForFeature(IProject project, Dictionary<string, List<uint>> guidToSerialNoMap,
            Feature feature)
        {
            var sourceFeatureGuid = QuadriObjectUtilities.GetSourceFeatureGuid(feature);
            if (sourceFeatureGuid != null && guidToSerialNoMap.TryGetValue(sourceFeatureGuid,
                    out var existingSerialNos))
            {
                // Ensure UI thread
                var dispatcher = Dispatcher.CurrentDispatcher;
                // Removal is done through the current thread's dispatcher, either directly or by
                // Invoke.
                if (dispatcher.CheckAccess())
                {
                    RemoveSnapsInternal(project, existingSerialNos);
                }
                else
                {
                    dispatcher.Invoke(() => RemoveSnapsInternal(project, existingSerialNos));
                }
            }
        }

        /// <summary>
        /// Removes each serial from the member management of its entity; serials that no longer
        /// resolve to an entity are skipped.
        /// </summary>
        private void RemoveSnapsInternal(IProject project, List<uint> existingSerialNos)
        {
            foreach (var serialNo in existingSerialNos)
            {
                try
                {
                    var entity = project.Concordance.Lookup(serialNo);
                    if (entity != null)
                    {
                        // Entities without member management are left in place.
                        ISnapInHelpers.GetMemberManagement(entity, out var mm);
                        if (mm != null)
                        {
                            mm.Remove(serialNo);
                        }
                    }
                }
                catch (InvalidOperationException ex) when (ex.Message.Contains("RPC_E_SYS_CALL_FAILED"))
                {
                    // COM context disconnected - skip this removal
                    _logger.LogWarning($"COM context disconnected for serial {serialNo}, skipping removal");
                }
                catch (COMException comEx)
                {
                    // COM-related errors - log but continue
                    _logger.LogWarning($"COM exception removing serial {serialNo}: {comEx.Message}");
                }
            }
        }

        /// <summary>
        /// Checks that a task was chosen, has a non-empty GUID and can still be found in Quadri,
        /// showing a message and returning false otherwise.
        /// </summary>
        private bool IsGeneralDesignTaskAvailable(IQuadriTask? task)
        {
            if (task == null || task.GUID.Equals(Guid.Empty))
            {
                _clientSupport.MessageBoxService.ShowInformation(QuadriStringTable.QC_Error_SelectTask);
                return false;
            }

            try
            {
                // The lookup and the GUID read sit inside the try, so any exception from either is
                // reported as a task that was not found.
                var taskInQuadri = TaskConnectionManager.GetTaskByGUID(SelectedTask.GUID);
                var guid = taskInQuadri.GUID;
            }
            catch
            {
                _clientSupport.MessageBoxService.ShowInformation(QuadriStringTable.QC_Error_SelectedTaskNotFound);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the first member down while it is itself a multi geometry and returns the
        /// deepest one whose first member is not; e.g. Multi[Multi[TinSurface]] gives the inner
        /// Multi. An empty multi geometry returns itself.
        /// </summary>
        protected NDAPI_MultiGeometry GetLastMultiGeoParent(NDAPI_MultiGeometry multigeo)
        {
            if (multigeo.Geometries.FirstOrDefault() is NDAPI_MultiGeometry parent)
                return GetLastMultiGeoParent(parent);

            return multigeo;
        }

        /// <summary>
        /// Sends the selected snaps to SelectedTask through one Quadri session, then logs, shows
        /// the summary and may attach VCE/VCL files. Progress: 0 at start, 5 while collecting,
        /// 10–55 while converting, 60 while finishing, 95/97 for file saving and 100 at the end.
        /// </summary>
        public async void PushToQuadri(IProject project)
        {
            // Check for pushing task
            if (!IsGeneralDesignTaskAvailable(SelectedTask)) return;

            var errorList = new List<string>();
            var list = new List<ISnapIn>();
            var exported = new List<ISnapIn>();

            _summaryForm.Clear();

            // Get selected snaps
            var serials = new List<uint>();
            // Only selected members that expose a serial number take part; others are ignored.
            foreach (var member in _clientSupport.GlobalSelection.SelectedMembers)
            {
                if (member is IUnique u)
                    serials.Add(u.SerialNumber);
            }

            // With nothing selected no dialog is created and no session is started.
            if (!serials.Any())
            {
                _clientSupport.MessageBoxService.ShowInformation(QuadriStringTable.QC_Error_NothingIsSelected);
                return;
            }

            ProgressDialog? progressDialog = null;
            var cancellationToken = CancellationToken.None;

            try
            {
                // Create progress dialog
                progressDialog = CreateProgressDialogViaClientSupport();
                if (progressDialog != null)
                {
                    progressDialog.Title = "Sending data to Quadri";
                    progressDialog.SetOperationTitle("Sending data to Quadri", "Sending Data to Quadri"); // Set the operation title for the progress dialog layout
                    // Without a dialog the token stays None, so the cancellation branch below is
                    // reached only when a dialog exists.
                    cancellationToken = progressDialog.CancellationToken;
                }
                else
                {
                    // Fallback if we can't create the dialog at all
                    _logger.LogWarning("Could not create progress dialog - continuing without progress indication");
                }

                progressDialog?.UpdateProgress(0, "Starting data export...", SelectedTask.Name);

                // The session must be started before ProcessExports and ended or aborted
                // afterwards; a cancel aborts it instead of ending it.
                var session = new QuadriSession(new Session());
                session.StartSession(SelectedTask);

                progressDialog?.UpdateProgress(5, "Processing selected objects...");
                // Traverse and convert
                var snapData = new List<(ISnapIn snap, string name)>();
                foreach (var serial in serials)
                {
                    var snap = project.Concordance.Lookup(serial);
                    if (snap != null)
                    {
                        list.Add(snap);
                        // Pre-fetch name data on UI thread to avoid threading issues
                        var name = "Default name";
                        if (snap is IName iName)
                        {
                            name = iName.Name;
                        }

                        snapData.Add((snap, name));
                    }
                }

                // Single export phase - just export with alignment network connections
                progressDialog?.UpdateProgress(10, "Converting objects to Quadri format...");

                // Use the modular export method with cancellation support
                ProcessExports(session, project, snapData, exported, errorList, progressDialog, cancellationToken);

                // Reached only with a dialog, since the token can only be cancelled through it, so
                // the dialog is not null when updated here.
                if (cancellationToken.IsCancellationRequested)
                {
                    // Clean up session on cancellation
                    session.Abort();
                    progressDialog.UpdateProgress(0, "Export cancelled successfully!");
                    System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });
                    return;
                }

                progressDialog?.UpdateProgress(60, "Finalizing export...");

                // time1 is taken before the conversion rule editor opens, so the logged sending
                // time includes the time that editor is open.
                var time1 = Environment.TickCount;
                if (LaunchConversionRuleEditor)
                    session.ShowConversionRuleEditor();

                // Move EndSession to thread pool to prevent UI blocking during session cleanup
                await System.Threading.Tasks.Task.Run(() => session.EndSession());

                // Return to UI thread after async operation
                await EnsureUIThread();

                // Environment.TickCount gives milliseconds; AddTimeToLogWindow turns the
                // difference into minutes and seconds.
                var time2 = Environment.TickCount;
                AddTimeToLogWindow(time1, time2, "Sending time");

                // Logs exported against attempted snaps and then each collected error message.
                CreateExportLog(list, exported, errorList);

                _summaryForm.ShowSummaryForm(true);

                // Handle file saving (VCE/VCL)
                HandleFileSaving(project, list, progressDialog, cancellationToken);

                progressDialog?.UpdateProgress(100, "Export completed successfully!");
                System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });

                QuadriWindowFocus.BringQuadriToFront();
            }
            catch (Exception ex)
            {
                if (progressDialog != null)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        progressDialog.UpdateProgress(0, "Export cancelled successfully!");
                        System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });
                    }
                    else
                    {
                        progressDialog.UpdateProgress(0, "Export failed!");
                        System.Threading.Tasks.Task.Delay(2000).ContinueWith(_ => { progressDialog?.SafeClose(); });
                    }
                }

                _logger.LogError(ex, "Error during PushToQuadri");
                throw;
            }
        }


        /// <summary>
        /// Process exports for snaps to Quadri
        /// </summary>
        private void ProcessExports(QuadriSession session, IProject project,
            List<(ISnapIn snap, string name)> snapData, List<ISnapIn> exported, List<string> errorList,
            ProgressDialog? progressDialog, CancellationToken cancellationToken)
        {
            // Exports each snap and records the outcome in the summary and the lists; one failing
            // snap does not stop the others.
            var totalSnaps = snapData.Count;
            for (var i = 0; i < totalSnaps; i++)
            {
                YieldToUIThread(); // Allow UI to update
                if (cancellationToken.IsCancellationRequested)
                    return; // Exit export processing on cancellation

                var (snap, name) = snapData[i];
                // Conversion takes the range 10–55; with 3 snaps the steps are 10, 25 and 40.
                var progress = 10 + ((i * 45) / totalSnaps);
                progressDialog?.UpdateProgress(progress, $"Converting {name} ({i + 1} of {totalSnaps})");
                YieldToUIThread(); // Let UI update with the current file name
                try
                {
                    // Export with or without alignment network connections based on checkbox
                    var result = _quadriCommunication.ExportToQuadriType(
                        session,
                        SelectedTask.GUID,
                        project,
                        snap,
                        name,
                        CreateAlignmentsWithNetworkConnection,
                        ProposedOrExisting,
                        out _,
                        out var errorString);

                    // Only DataExported counts as success; any other status becomes a failure
                    // entry with that status, and its error string is kept when one is given.
                    if (result == EntityProcessedStatus.DataExported)
                    {
                        exported.Add(snap);
                        _summaryForm.AddExportSuccess(name, snap.GetType().Name);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(errorString))
                        {
                            errorList.Add(errorString);
                        }

                        _summaryForm.AddExportFailure(name, result, snap.GetType().Name);
                    }
                }
                catch (OperationCanceledException)
                {
                    // User cancelled - break out of the loop cleanly
                    break;
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged and recorded as a ProcessingError failure, then
                    // the loop moves on to the next snap.
                    _logger.LogError(ex, "Error exporting " + name);
                    errorList.Add("Error exporting " + name + ": " + ex.Message);
                    _summaryForm.AddExportFailure(name, EntityProcessedStatus.ProcessingError, snap.GetType().Name);
                }
            }
        }

        /// <summary>
        /// Handle VCE and VCL file saving
        /// </summary>
        private void HandleFileSaving(IProject project, List<ISnapIn> list, ProgressDialog? progressDialog, CancellationToken cancellationToken)
        {
            // Writes the files the settings ask for and records them on the selected task; errors
            // are only logged, so a failed save does not fail the push that already finished.
            try
            {
                if (SaveAsVce)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return; // Exit saving on cancellation

                    progressDialog?.UpdateProgress(95, "Saving VCE file...");
                    var fileName = Path.GetFileName(_projectUtils.GetProjectName(project));
                    // The saved VCE path becomes the task's main project file.
                    var vceFilePath = TbcInterface.SaveAsVce2(project, fileName);
                    SelectedTask.MainProjectFile = vceFilePath;
                }

                if (SaveAsVcl)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return; // Exit saving on cancellation

                    progressDialog?.UpdateProgress(97, "Saving VCL file...");
                    // Exports all looked-up snaps, not only those exported successfully, into a
                    // VCL file in the temp folder.
                    var inputData = new ExportInputData(new ListAsICollectionOfEntities(new List<ISnapIn>(list)));
                    var vclFileName = Path.GetFileNameWithoutExtension(_projectUtils.GetProjectName(project));
                    // E.g. a project named "Road.vce" gives "Road_ExportedData.vcl".
                    vclFileName += "_ExportedData.vcl";
                    string tempPath = Path.GetTempPath();
                    if (tempPath == null)
                    {
                        throw new InvalidOperationException("The environment variable 'TEMP' is undefined!");
                    }

                    var vclFilePath = Path.Combine(tempPath, vclFileName);
                    inputData.FileName = vclFilePath;
                    var vclExporter = new VclExporter();
                    vclExporter.Export(project, inputData, vclFilePath);
                    // The task's misc files are cleared first, so only the latest VCL stays
                    // attached.
                    SelectedTask.MiscProjectFiles.Clear();
                    SelectedTask.MiscProjectFiles.Add(vclFilePath);
                }
            }
            catch (OperationCanceledException)
            {
                // User cancelled - exit gracefully
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error encountered while saving files");
            }
        }

        /// <summary>
        /// Opens a dialog for the user to select a task and reservation status. This dialog is called from the task ribbon in Quadri.
        /// </summary>
        /// <param name="command">The UI Command from Quadri</param>
        public void SelectTask(IUiCommand command)
        {
            // Lists all general design tasks with the current one preselected; cancelling the form
            // changes nothing.
            var tasks = _quadriCommunication.GetGeneralDesignTasks(false);
            var model = new SelectTaskModel { SelectedTask = SelectedTask };
            var form = new SelectTaskForm(new WindowsUtilities(), tasks, model);
            if (form.ShowDialog() ?? false)
            {
                var selected = form.SelectedTask;
                // A reserved task needs the user's OK before it is used.
                if (!CheckForReservedTask(selected))
                    return;

                // Choosing the task already selected leaves both SelectedTask and PulledTasks as
                // they are.
                if (!selected.Equals(SelectedTask))
                {
                    SelectedTask = selected;
                    // A new selection also makes that task the only one to pull.
                    PulledTasks = new List<IQuadriTask> { SelectedTask };
                }
            }
        }

        public void ShowAbout()
        {
            // Stays 0.0 when the file version of this assembly cannot be read; the error is logged
            // and the message is still shown.
            Version v = new Version();
            try
            {
                FileVersionInfo thisAssemblyFileVersion =
                    FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                v = new Version(thisAssemblyFileVersion.FileMajorPart, thisAssemblyFileVersion.FileMinorPart,
                    thisAssemblyFileVersion.FileBuildPart, thisAssemblyFileVersion.FilePrivatePart);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error encountered while getting connector version");
            }

            // The third version value is not used.
            _quadriVersion.VersionNumbers(out var quadriVersion, out var quadriApiVersion, out _);

            _clientSupport.MessageBoxService.ShowInformation(
                $"Quadri Main Version {quadriVersion}\nQuadri API Version {quadriApiVersion}\nInstalled Quadri Connector Version {v} ");
        }

        public void ShowSettings(IUiCommand command)
        {
            // Filled by the window's create callbacks and read in the OK callback; any left null
            // counts as unchecked.
            ICheckBoxAdapter? chkLaunchConversionRuleEditor = null;
            ICheckBoxAdapter? chkAttachAsVcl = null;
            ICheckBoxAdapter? chkAttachAsVce = null;
            IRadioButtonAdapter? lifecycleProposed = null;

            // Builds a 300 by 300 window with three check boxes and two radio buttons in one
            // "lifecycle" group, each starting from the current static value.
            _clientSupport.CommandHost.CreateAndShowInputWindow(
                command,
                300,
                300,
                iwService => iwService.CreateStackLayout(
                    CuiOrientation.Vertical,
                    service => service.CreateCheckBox("Launch Conversion Rule Editor", box =>
                    {
                        chkLaunchConversionRuleEditor = box;
                        chkLaunchConversionRuleEditor.IsChecked = LaunchConversionRuleEditor;
                    }),
                    service => service.CreateCheckBox("Attach as VCL", box =>
                    {
                        chkAttachAsVcl = box;
                        chkAttachAsVcl.IsChecked = SaveAsVcl;
                    }),
                    service => service.CreateCheckBox("Attach as VCE", box =>
                    {
                        chkAttachAsVce = box;
                        chkAttachAsVce.IsChecked = SaveAsVce;
                    }),
                    service => service.CreateRadioButton("lifecycle", "Proposed", adapter =>
                    {
                        lifecycleProposed = adapter;
                        // "1" starts Proposed checked and "2" starts Existing checked; any other
                        // value leaves both unchecked.
                        if (ProposedOrExisting == "1")
                            adapter.IsChecked = true;
                    }),
                    service => service.CreateRadioButton("lifecycle", "Existing", adapter =>
                    {
                        if (ProposedOrExisting == "2")
                            adapter.IsChecked = true;
                    })),
                () =>
                {
                    // The OK callback copies the check boxes into the static settings and returns
                    // true.
                    LaunchConversionRuleEditor = chkLaunchConversionRuleEditor?.IsChecked.GetValueOrDefault() ?? false;
                    SaveAsVcl = chkAttachAsVcl?.IsChecked.GetValueOrDefault() ?? false;
                    SaveAsVce = chkAttachAsVce?.IsChecked.GetValueOrDefault() ?? false;
                    // Only the Proposed button is kept, so anything other than Proposed checked,
                    // including no choice at all, is stored as "2" (Existing).
                    ProposedOrExisting = lifecycleProposed?.IsChecked == true ? "1" : "2";
                    return true;
                },
                true);
        }

        /// <summary>
        /// Asks for confirmation when the task's reservation status is undefined or locked; a null
        /// task or any other status passes straight through as true.
        /// </summary>
        private bool CheckForReservedTask(IQuadriTask? task)
        {
            if (task != null && (task.IsTaskReservationStatusUndefined() || task.IsTaskReservationStatusLocked()))
            {
                if (_clientSupport.MessageBoxService.ShowQuestionOkCancel(QuadriStringTable.TaskReservedWarning,
                        "Quadri") == MessageBoxServiceResult.CancelOrNo)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the task's features clipped by its input query; returns null when there are none or
        /// when reading them throws, the exception being logged, so the caller falls back to its
        /// other feature set.
        /// </summary>
        private Novapoint.Service.TaskConnector.FeatureSet? GetClippedFeatureSet(IQuadriTask task)
        {
            Novapoint.Service.TaskConnector.FeatureSet? featureSet = null;
            try
            {
                featureSet = task.GetClippedFeaturesFromInputQuery();
                if (featureSet != null)
                {
                    _logger.LogInformation($"Retrieved clipped features.");
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, exception.Message);
            }

            return featureSet;
        }

        /// <summary>
        /// Reads the QuadriInfo records of the project and gives a map from feature GUID to entity
        /// serials, plus the set of task GUIDs. Records with an empty GUID or serial 0 are left out
        /// of the map, but their task GUID is still added to the set.
        /// </summary>
        internal static (Dictionary<string, List<uint>>, HashSet<Guid>) GetExistingQuadriObjectGuids(IProject project)
        {
            var guidListMap = new Dictionary<string, List<uint>>();
            var taskGuids = new HashSet<Guid>();
            var quadriInfos = QuadriInfo.GetQuadriInfos((Trimble.Vce.Core.Components.Project)project);
            if (quadriInfos != null)
            {
                foreach (var quadriInfo in quadriInfos)
                {
                    // One feature GUID can map to several serials, so all of them are removed when
                    // that feature is pulled again.
                    if (!string.IsNullOrEmpty(quadriInfo.FeatureGuid) && quadriInfo.EntitySerialNumber != 0)
                    {
                        if (guidListMap.TryGetValue(quadriInfo.FeatureGuid, out var serialNumbers))
                        {
                            serialNumbers.Add(quadriInfo.EntitySerialNumber);
                        }
                        else
                        {
                            guidListMap.Add(quadriInfo.FeatureGuid, new List<uint>() { quadriInfo.EntitySerialNumber });
                        }
                    }

                    taskGuids.Add(quadriInfo.TaskGuid);
                }
            }

            return (guidListMap, taskGuids);
        }

        /// <summary>
        /// Logs a duration given in milliseconds. E.g. 125500 ms gives 125.5 s, 2 minutes and 5.5
        /// s, logged as "2 min 5.50 sec"; 42300 ms gives "42.30 seconds".
        /// </summary>
        private void AddTimeToLogWindow(long time1, long time2, string description)
        {
            // The remainder keeps the fraction of a second, which the F2 format rounds to two
            // places.
            var diff = (time2 - time1) / 1000.0;
            var minutes = (int)(diff / 60.0);
            var seconds = diff % 60;

            // Convert decimals to string using specified formats
            var minString = minutes.ToString("F0", CultureInfo.InvariantCulture);
            var secString = seconds.ToString("F2", CultureInfo.InvariantCulture);

            if (minutes > 0)
                _logger.LogInformation(description + ": " + minString + " min " + secString + " sec\n");
            else
                _logger.LogInformation(description + ": " + secString + " seconds\n");
        }

        /// <summary>
        /// Logs the imported-snap count against attempted features, then one warning per failed
        /// feature with its best name and its geometry types, then the unsupported types.
        /// </summary>
        private void CreateImportLog(ImportResult importResult)
        {
            var imported = importResult.ImportedSnaps.Count;
            // Attempted is imported features plus failed features; a feature can appear in both
            // lists, since every feature sent to the multi-geometry import is added to
            // ImportedFeatures.
            var attempted = importResult.ImportedFeatures.Count + importResult.FailedFeatures.Count;

            _logger.LogInformation($"{imported} / {attempted} {QuadriStringTable.QC_ObjectsImported}");

            if (importResult.FailedFeatures.Count > 0)
            {
                foreach (var feature in importResult.FailedFeatures)
                {
                    // Name order: OBJ_NAME, overridden by Name when present, then FEATURETYPE if
                    // still unknown, then the value of the first attribute.
                    var attributeName = QuadriStringTable.QC_Unknown;
                    var geometryName = "";

                    //determine feature name
                    var attributeValue = feature.Attributes.Find(x => x.Key == "OBJ_NAME");
                    if (attributeValue.Value != null)
                    {
                        attributeName = attributeValue.Value;
                    }

                    //civil3d
                    attributeValue = feature.Attributes.Find(x => x.Key == "Name");
                    if (attributeValue.Value != null)
                    {
                        attributeName = attributeValue.Value;
                    }

                    // The check compares against the placeholder text, so it holds only when
                    // neither OBJ_NAME nor Name supplied a value.
                    if (attributeName.Equals(QuadriStringTable.QC_Unknown)) //try to find a featuretype, e.g. OBJ_NAME is not set for a TIN.
                    {
                        attributeValue = feature.Attributes.Find(x => x.Key == "FEATURETYPE");
                        if (attributeValue.Value != null)
                        {
                            attributeName = attributeValue.Value;
                        }
                    }

                    //try whatever value if the other two did not work
                    if (attributeName.Equals(QuadriStringTable.QC_Unknown) && (feature.Attributes.Count > 0))
                    {
                        // Used only when the name is still the placeholder and the feature has at
                        // least one attribute.
                        attributeName = feature.Attributes[0].Value;
                    }

                    // Determine geometry name
                    var multiGeo = feature.Geometry as NDAPI_MultiGeometry;
                    if (multiGeo != null)
                    {
                        // The types are read from the innermost multi geometry, the same level the
                        // import takes geometry from.
                        multiGeo = GetLastMultiGeoParent(multiGeo);
                        if (multiGeo.Geometries.Count == 0)
                        {
                            geometryName = QuadriStringTable.QC_NoGeometry + ". Problem with conversion file?";
                        }
                        else if (multiGeo.Geometries.Count == 1)
                        {
                            geometryName = multiGeo.Geometries[0].GetType().ToString();
                            const string apiString = "Cyvovo.Novapoint.Service.Geometry.NDAPI_";
                            if (geometryName.StartsWith(apiString))
                            {
                                geometryName = geometryName.Substring(apiString.Length);
                            }
                        }
                        else if (multiGeo.Geometries.Count > 1)
                        {
                            foreach (var g in multiGeo.Geometries)
                            {
                                var geo = g.GetType().ToString();
                                const string apiString = "Cyvovo.Novapoint.Service.Geometry.NDAPI_";
                                if (geo.StartsWith(apiString))
                                {
                                    geo = geo.Substring(apiString.Length);
                                }

                                // Several types are joined with '+', a trailing one included, e.g.
                                // "TinSurface+TinSurface+".
                                geometryName += geo + "+";
                            }
                        }
                    }

                    _logger.LogWarning(QuadriStringTable.QC_FailedToImport + " " + attributeName + " (" + geometryName +
                                    ")");
                }
            }

            // The type names are logged only when at least one unsupported geometry was recorded.
            if (importResult.UnsupportedGeometries.Count > 0)
            {
                foreach (var geometryType in importResult.UnsupportedTypes)
                {
                    _logger.LogWarning(QuadriStringTable.QC_UnsupportedTypes + " " + geometryType);
                }
            }
        }

        /// <summary>
        /// Logs the exported count against the number of snaps looked up, then each error message
        /// as a warning.
        /// </summary>
        private void CreateExportLog(List<ISnapIn> list, List<ISnapIn> exported, List<string> errors)
        {
            var exportedNumber = exported.Count;
            var total = list.Count;

            _logger.LogInformation($"{exportedNumber} / {total} {QuadriStringTable.QC_ObjectsExported}");

            foreach (var error in errors)
            {
                _logger.LogWarning(error);
            }
        }

        #region Helper Methods

        /// <summary>
        /// Runs nested dispatcher loops on the calling thread so queued work, such as progress
        /// repaints and the cancel click, is handled before the caller continues. Other queued UI
        /// work can run inside this call too, and every exception is swallowed.
        /// </summary>
        private void YieldToUIThread()
        {
            // Force UI thread to process pending messages
            // This prevents "not responding" by allowing the progress dialog to update
            try
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                if (dispatcher != null)
                {
                    // PushFrame with a low priority to force message processing
                    var frame = new DispatcherFrame();
                    // The first frame ends when an Input-priority item runs, so queued work of
                    // higher priority, rendering included, is done first.
                    dispatcher.BeginInvoke(DispatcherPriority.Input, new DispatcherOperationCallback(arg =>
                    {
                        ((DispatcherFrame)arg).Continue = false;
                        return null;
                    }), frame);
                    Dispatcher.PushFrame(frame);

                    // Also process background priority messages
                    var doEventsFrame = new DispatcherFrame();
                    // The second frame ends at Background priority, which is lower, so pending
                    // lower-priority work is processed as well.
                    dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(arg =>
                    {
                        ((DispatcherFrame)arg).Continue = false;
                        return null;
                    }), doEventsFrame);
                    Dispatcher.PushFrame(doEventsFrame);
                }
            }
            catch (Exception)
            {
                // Ignore UI update issues - don't let them break the import
            }
        }

        #endregion

        /// <summary>
        /// Resolves the layer, colour and TBC type for an alignment feature; the layer serial is 0
        /// when the feature has no layer name or a TIN has no existing layer.
        /// </summary>
        private void GetProperties(IProject project, Feature feature, out uint layerSerial, out Color color, out string tbcType)
        {
            var properties = QuadriFeatureProperties.GetProperties(feature);

            Layer layer = null;
            if (!string.IsNullOrEmpty(properties.LayerName))
            {
                // Only an existing layer is used when the first member is a TIN surface; every
                // other geometry gets its layer created when missing.
                if (feature.Geometry is NDAPI_MultiGeometry geoms && geoms.Geometries.Count > 0 &&
                    geoms.Geometries[0] is NDAPI_TinSurface)
                // Do not create a layer for TINS
                {
                    layer = TbcInterface.GetLayer(project, properties.LayerName);
                }
                else
                {
                    layer = TbcInterface.GetOrCreateLayer(project, properties.LayerName);
                }
            }

            // The colour and TBC type are passed on from the feature properties unchanged.
            layerSerial = layer?.SerialNumber ?? 0;
            color = properties.Color;
            tbcType = properties.TbcType;
        }

        /// <summary>
        /// Ensures we're on the UI thread for safe TBC operations.
        /// Particularly important after PushFrame calls which can disrupt thread context.
        /// </summary>
        private async System.Threading.Tasks.Task EnsureUIThread()
        {
            // Returns at once when the current dispatcher grants access; otherwise it posts a
            // callback to that dispatcher and awaits it before continuing.
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher.CheckAccess())
            {
                // Already on UI thread
                return;
            }

            // Force return to UI thread
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            // The TaskCompletionSource completes when the posted callback runs, so the await
            // resumes only after the dispatcher has processed it.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => tcs.SetResult(true)));
            await tcs.Task;
        }

        /// <summary>
        /// Results of one pull, filled across all groups and read by CreateImportLog;
        /// FailedFeatures is also what decides whether old snaps for a feature are removed.
        /// </summary>
        private class ImportResult
        {
            public List<Cyvovo.Novapoint.Service.Geometry.Geometry> UnsupportedGeometries { get; } = new List<Cyvovo.Novapoint.Service.Geometry.Geometry>();
            public List<string> UnsupportedTypes { get; } = new List<string>();
            public List<Feature> FailedFeatures { get; } = new List<Feature>();
            public FeatureSet ImportedFeatures { get; } = new FeatureSet();
            public List<ISnapIn> ImportedSnaps { get; } = new List<ISnapIn>();
        }

        /// <summary>
        /// Carries the snaps and output path into VclExporter; FileName is set to the same path
        /// that is passed to Export.
        /// </summary>
        private class ExportInputData : IExportInputData
        {
            public ExportInputData(ICollectionOfEntities entitiesToExport)
            {
                Selection = entitiesToExport;
            }

            public ICollectionOfEntities Selection { get; }
            public string FileName { get; set; }
        }
    }
}
