/*
 * Links an OpenRoads design session to one selected Quadri task: user commands pick which elements
 * to send, export them to the task, import task data into the active model, clear the task or copy
 * its attached documents to disk. Before sending, receiving or picking, each command refreshes the
 * unit conversion factors and confirms the selected task still exists, possibly recreating it.
 * Shared state is the selected task, a lazily built table of exportable elements, the live
 * selection handler and the open pick and summary forms. Host events and settings changes reset
 * this state by nulling the table or closing forms. Picking and sending must build the table
 * before the remembered selection is loaded, because loading hands that table to the selection
 * handler.
 */
using Autofac;
using Bentley.CifNET.Formatting;
using Bentley.MstnPlatformNET;
using Novapoint.Service.TaskConnector;
using OpenRoadsQuadri.Elements;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.Logging;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.Persistence;
using OpenRoadsQuadri.Properties;
using OpenRoadsQuadri.Quadri;
using OpenRoadsQuadri.UI;
using OpenRoadsQuadri.UI.Models;
using OpenRoadsQuadri.UI.Tree;
using OpenRoadsQuadri.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Trimble.Quadri.ConnectorCommon.Logging;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;
using UnitSystem = Bentley.CifNET.Formatting.UnitSystem;
using Session = Novapoint.Service.TaskConnector.Session;

namespace OpenRoadsQuadri
{
    /// <summary>
    /// Forms, the export table and the selected task live on this instance, so one instance must
    /// serve every command for a session for that state to carry over.
    /// </summary>
    internal class QuadriConnector
    {
        private readonly IWindowsUtilities _windowsUtilities;
        /// <summary>
        /// Used to resolve forms and progress objects with typed constructor arguments, so each
        /// command gets a fresh form built around its current model.
        /// </summary>
        private readonly ILifetimeScope _container;
        /// <summary>
        /// Shared conversion object; SetupConversionsForCurrentProject writes new factors into it
        /// before each pick, send or receive.
        /// </summary>
        private readonly Conversion _conversion;
        private readonly ILogger _logger;
        private readonly IOpenRoadsCommunication _openRoadsCommunication;
        private readonly IQuadriCommunication _quadriCommunication;
        private readonly IQuadriVersionProvider _quadriVersion;
        private readonly ISettingsHandler _settingsHandler;
        private readonly IMessageBox _messageBox;
        /// <summary>
        /// The live selection; HandleCancelSelection replaces it wholesale with the snapshot below.
        /// </summary>
        internal ISelectionHandler _selectionHandler;
        /// <summary>
        /// Clone taken when the pick form opens, used to roll back the selection if the pick is
        /// cancelled.
        /// </summary>
        internal ISelectionHandler _selectionHandlerBeforePick;

        /// <summary>
        /// Cached export table; null means it must be rebuilt by CollectFeatureInfoToExportTable.
        /// Element changes, reference detach, a change of ExportActiveModelOnly and unloading all
        /// set it to null.
        /// </summary>
        private ExportedElements _exportedElements;
        /// <summary>
        /// Loaded once in the constructor and replaced only when the settings dialog is accepted.
        /// </summary>
        private QuadriConnectorSettings _settings;
        /// <summary>
        /// Kept so a second pick command brings the existing form forward instead of opening
        /// another; closed and nulled whenever its data becomes stale.
        /// </summary>
        private IPickObjectsForm _pickObjectsForm;
        private ISummaryForm _summaryForm;

        public QuadriConnector(
            ILogger logger,
            IQuadriCommunication quadriCommunication,
            IOpenRoadsCommunication openRoadsCommunication,
            IQuadriVersionProvider quadriVersion,
            Conversion conversion,
            ISelectionHandler selectionHandler,
            ISettingsHandler settingsHandler,
            IWindowsUtilities windowsUtilities,
            ILifetimeScope container,
            IMessageBox messageBox)
        {
            _logger = logger;
            _quadriCommunication = quadriCommunication;
            _openRoadsCommunication = openRoadsCommunication;
            _quadriVersion = quadriVersion;
            _conversion = conversion;
            _selectionHandler = selectionHandler;
            _settingsHandler = settingsHandler;
            _windowsUtilities = windowsUtilities;
            _container = container;
            _messageBox = messageBox;
            // Settings are read once here; later edits go through ShowSettings, which also saves
            // them.
            _settings = settingsHandler.Load();
            _logger.Log(GetVersion(), LogEntryType.Info, null);
        }

        /// <summary>
        /// True while the conversion rule editor thread runs; set before the thread starts and
        /// reset by that thread on success and on failure, each time followed by a UI refresh.
        /// </summary>
        public bool ConversionRuleThreadRunning { get; set; }
        public IQuadriTask SelectedTask { get; internal set; }
        /// <summary>
        /// Gates TransferAttachments; only EnableTransferAttachments sets it to true.
        /// </summary>
        public bool TransferAttachmentsEnabled { get; set; }

        public void ClearData()
        {
            // May replace or drop SelectedTask, so the warning below names the task as it is after
            // this check.
            if (!EnsureTaskCurrent()) return;

            // Only Cancel aborts; any other result of the dialog goes on to delete.
            if (_messageBox.Show(string.Format(ORDResources.TaskClearWarning, SelectedTask.Name), "Quadri", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                return;

            // If ClearTask throws, the exception leaves this method and the confirmation message
            // is not shown.
            ClearTask();
            _messageBox.Show(ORDResources.TaskCleared);
        }

        /// <summary>
        /// Deletes the task's data, then every child task with its file, then the children of the
        /// matching alignment task; a failing child deletion stops the remaining steps.
        /// </summary>
        private void ClearTask()
        {
            // Delete current task...
            SelectedTask.Delete(Task.DeleteMode.DeleteData);
            // Clear child tasks, but keep own reference if existing
            foreach (IQuadriTask task in SelectedTask.ChildTasks)
            {
                // The child list can contain the task itself; skipping it keeps the selected
                // task's file, since the step above deleted only its data.
                if (task.ID != SelectedTask.ID)
                {
                    task.Delete(Task.DeleteMode.DeleteDataAndFile);
                }
            }
            // Delete alignments task...
            IQuadriTask alignmentTasks = _quadriCommunication.GetAlignmentTasks(false);
            // The alignment children are deleted only when the lookup finds a task with the same
            // ID as the selected one; a null result or other ID skips this block.
            IQuadriTask alignmentTask = _quadriCommunication.FindSubTaskInTask(alignmentTasks, SelectedTask);
            if (alignmentTask != null && alignmentTask.ID == SelectedTask.ID)
            {
                foreach (IQuadriTask childtask in alignmentTask.ChildTasks)
                {
                    try
                    {
                       // Each child is deleted on its own; the first failure ends the loop and the
                       // exception leaves ClearTask.
                       childtask.Delete(Task.DeleteMode.DeleteDataAndFile);
                    }
                    catch (Novapoint.Service.TaskConnector.Exception e)
                    {
                        // For this one error code the exception is rethrown with the names of the
                        // child's successor tasks; any other code is rethrown unchanged.
                        if ((int)e.Code == -21)
                        {
                            string taskWithSuccessors = string.Empty;
                            List<string> successors = new List<string>();
                            // The NDAPI calls take task IDs in Base64-encoded form, so each GUID
                            // is encoded before use.
                            string taskIdEncoded = DCM_NDAPI.EncodeBase64GUID(childtask.GUID.ToString());
                            int status = DCM_NDAPI.Instance.GetTaskXcessors(taskIdEncoded, false, DCM_NDAPI.TaskCategories.None, successors);
                            // Successor names are gathered only when the lookup returns 0; for any
                            // other status the message is formatted with an empty name list.
                            if (status == 0)
                            {
                                List<string> names = new List<string>();
                                // Get name for each successor task
                                foreach (string successorID in successors)
                                {
                                    string successorIDEncoded = DCM_NDAPI.EncodeBase64GUID(successorID);
                                    string successorName = "";
                                    DCM_NDAPI.TaskSubType taskSubType = DCM_NDAPI.TaskSubType.None;
                                    // The return value is not checked; each successor adds
                                    // whatever name the call leaves in successorName, which starts
                                    // out empty.
                                    DCM_NDAPI.Instance.GetTaskNameByID(successorIDEncoded, ref successorName, ref taskSubType);
                                    names.Add(successorName);
                                }
                                // For example, successors named "A" and "B" give "A, B" in the
                                // message.
                                taskWithSuccessors = string.Join(", ", names);
                            }
                            // The original exception is kept as the inner exception so its code
                            // and stack remain available to the caller.
                            throw new System.Exception(string.Format(ORDResources.TaskWithSuccessors, taskWithSuccessors), e);
                        }
                        else
                        {
                            throw e;
                        }
                    }
                }
            }
        }

        public void EnableTransferAttachments()
        {
            TransferAttachmentsEnabled = true;
            // Refreshes the UI so the key-in and button reflect the new enabled state.
            _openRoadsCommunication.UpdateUI();
            _logger.Log("TransferAttachments Key In and Button enabled.", LogEntryType.Info, null);
        }

        public void PickObjects()
        {
            // An open form that can be brought forward is reused; this returns before any
            // conversion setup or task check.
            if (_pickObjectsForm?.CanBringToFront() == true) return;

            // Conversion factors must be current before the export table is collected below.
            SetupConversionsForCurrentProject();

            if (!EnsureTaskCurrent()) return;

            // A new form is built around the current settings, and the handlers are attached to
            // this instance only.
            _pickObjectsForm = _container.Resolve<IPickObjectsForm>(TypedParameter.From(_settings));
            _pickObjectsForm.SaveSelection += HandleRememberSelectionSave;
            _pickObjectsForm.CancelSelection += HandleCancelSelection;
            _pickObjectsForm.LeafNodeItemChecked += HandleLeafExportItemChecked;

            // Must run before HandleRememberSelectionLoad, which passes _exportedElements to
            // UpdateActiveModel; a null table there would mean no current elements.
            CollectFeatureInfoToExportTable();
            HandleRememberSelectionLoad();
            // The snapshot is taken after the remembered selection is loaded, so cancelling
            // returns to the state as it was when the form opened.
            _selectionHandlerBeforePick = (ISelectionHandler)_selectionHandler.Clone();

            // The tree reads from the snapshot, while checkbox changes go to _selectionHandler
            // through HandleLeafExportItemChecked.
            _pickObjectsForm.BuildTree(new ExportElementTreeAdapter(_exportedElements, _selectionHandlerBeforePick));
            _pickObjectsForm.Show();
            _pickObjectsForm.Activate();
        }

        public void ReceiveData()
        {
            // A unit mismatch shows a dialog; the user can still go on if it returns true.
            if (!UnitValidation()) return;

            SetupConversionsForCurrentProject();

            if (!EnsureTaskCurrent()) return;

            // Import writes into the active model, so a read-only model is refused before any
            // progress or summary form opens.
            if (_openRoadsCommunication.ActiveModelReadOnly)
            {
                _messageBox.Show(ORDResources.ActiveModelReadOnly, ORDResources.DataError, System.Windows.MessageBoxButton.OK);
                return;
            }

            // Any summary from an earlier run is closed so only the result of this run is shown.
            _summaryForm?.EnsureClosed();
            _summaryForm = null;

            // Cancellable run; the token source lets the progress form stop the import, which
            // surfaces as OperationCanceledException below.
            ProgressModel progressModel = new ProgressModel
            {
                Cancellable = true,
                Title = "Receive from Quadri",
                TokenSource = new System.Threading.CancellationTokenSource()
            };

            // The progress object receives a factory for its own form plus the model, and is
            // disposed when the block ends, on both success and failure.
            using (IProgress progress = _container.Resolve<IProgress>(
                TypedParameter.From<Func<ProgressModel, IProgressForm>>(model => _container.Resolve<IProgressForm>(TypedParameter.From(model))),
                TypedParameter.From(progressModel)))
            {
                try
                {
                    // Exceptions other than cancellation are not caught here and leave
                    // ReceiveData.
                    List<SummaryData> summaryResults = Import(SelectedTask, progress);
                    SummaryModel summaryModel = new SummaryModel()
                    {
                        Export = false,
                        Results = summaryResults
                    };
                    _summaryForm = _container.Resolve<ISummaryForm>(TypedParameter.From(summaryModel));
                    _summaryForm.Show();
                    _summaryForm.Activate();

                    // Zooming runs only after a successful import and after the summary is shown.
                    OpenRoadsUtilities.ZoomExtent();
                }
                catch (OperationCanceledException)
                {
                    _logger.Log("User canceled import operation.", LogEntryType.Info, null);
                }
            }
        }

        /// <summary>
        /// Must be called with the add-in so host events can reset the cached state; nothing in
        /// this class removes these handlers.
        /// </summary>
        public void RegisterEventHandlers(IORDQuadri ordQuadriAddIn)
        {
            ordQuadriAddIn.NewDesignFileEvent += HandleORDNewDesignFile;
            ordQuadriAddIn.ModelChangedEvent += HandleORDModelChanged;
            ordQuadriAddIn.UnloadedEvent += HandleORDQuadriUnloaded;
            ordQuadriAddIn.ElementChangedEvent += HandleORDElementChanged;
        }

        /// <summary>
        /// Metric matches Metric with any foot type; English needs Quadri English with the
        /// international foot; US_Survey needs Quadri English with the US survey foot. For example,
        /// OpenRoads English against Quadri English with US survey feet returns false, and any
        /// other OpenRoads unit system returns false.
        /// </summary>
        private bool IsSameUnit(UnitSystem ordUnit, UnitSystemQuadri quadriUnit)
        {
            if (UnitSystem.Metric == ordUnit)
            {
                if (Cyvovo.Novapoint.Service.UnitSystem.Metric == quadriUnit.UnitSystem)
                {
                    return true;
                }
            }
            else if (UnitSystem.English == ordUnit)
            {
                if (Cyvovo.Novapoint.Service.UnitSystem.English == quadriUnit.UnitSystem && FootType.International == quadriUnit.FootType)
                {
                    return true;
                }
            }
            else if (UnitSystem.US_Survey == ordUnit && Cyvovo.Novapoint.Service.UnitSystem.English == quadriUnit.UnitSystem && FootType.USSurvey == quadriUnit.FootType)
            {
                return true;
            }
            return false;
        }

        private bool UnitValidation()
        {
            UnitSystem ordUnit = FormatSettingsConstants.GetUnitSystem();
            // Reads the unit system of the current Quadri connection into unit.
            TaskConnectionManager.GetUnitSystem(out UnitSystemQuadri unit);
            if (IsSameUnit(ordUnit, unit))
            {
                return true;
            }
            UnitValidationForm unitValidationForm = new UnitValidationForm(ordUnit, unit);
            // A null dialog result counts as false, so closing the dialog cancels the command.
            return unitValidationForm.ShowDialog().GetValueOrDefault();
        }

        public void SendData()
        {
            if (!UnitValidation()) return;

            SetupConversionsForCurrentProject();

            if (!EnsureTaskCurrent()) return;

            // A reserved or undefined-reservation task asks for confirmation; Cancel stops the
            // send before anything is cleared.
            if (!CheckForReservedTask(SelectedTask)) return;

            _summaryForm?.EnsureClosed();
            _summaryForm = null;

            // Builds the table and loads the remembered selection, so the emptiness check below
            // sees selections matched to the current model.
            CollectFeatureInfoToExportTable();
            HandleRememberSelectionLoad();

            if (!_selectionHandler.HasElementsToExport())
            {
                _messageBox.Show(ORDResources.NoDataToExport, ORDResources.DataError, System.Windows.MessageBoxButton.OK);
                return;
            }

            // Sending always clears the task before exporting, so the export replaces the task's
            // contents rather than adding to them. This runs after the empty-selection check, so a
            // send with nothing selected leaves the task untouched.
            ClearTask();

            ProgressModel progressModel = new ProgressModel
            {
                Cancellable = true,
                Title = "Send to Quadri",
                TokenSource = new System.Threading.CancellationTokenSource()
            };
            using (IProgress progress = _container.Resolve<IProgress>(
                TypedParameter.From<Func<ProgressModel, IProgressForm>>(model => _container.Resolve<IProgressForm>(TypedParameter.From(model))),
                TypedParameter.From(progressModel)))
            {
                try
                {
                    // Export collects export data again with its own call, separate from the
                    // cached table built above.
                    List<SummaryData> summaryResults = Export(SelectedTask, progress);
                    SummaryModel summaryModel = new SummaryModel()
                    {
                        Export = true,
                        Results = summaryResults
                    };
                    _summaryForm = _container.Resolve<ISummaryForm>(TypedParameter.From(summaryModel));
                    _summaryForm.Show();
                    _summaryForm.Activate();
                }
                catch (OperationCanceledException)
                {
                    _logger.Log("User canceled export operation.", LogEntryType.Info, null);
                }
            }
        }

        public void ShowAbout()
        {
            var aboutModel = new AboutModel()
            {
                Title = GetAssemblyTitle(),
                Version = GetVersion()
            };
            // Modal; the About form blocks until closed.
            _container.Resolve<IAboutForm>(TypedParameter.From(aboutModel))
                .ShowDialog();
        }

        public void ShowCreateTask()
        {
            // The root folder tree is both shown in the form and used as the parent when the task
            // is created.
            IQuadriTask root = _quadriCommunication.GetTaskFolders(false);

            var createTaskModel = new CreateTaskModel
            {
                Name = Path.GetFileName(_openRoadsCommunication.ActiveFileName),
                TaskPath = "/"
            };

            ICreateTaskForm createTaskForm = _container.Resolve<ICreateTaskForm>(
                TypedParameter.From(root),
                TypedParameter.From(createTaskModel));

            if (createTaskForm.ShowDialog().GetValueOrDefault())
            {
                createTaskModel = createTaskForm.Model;

                IQuadriTask newTask = _quadriCommunication.CreateGeneralDesignTask(createTaskModel.Name, createTaskModel.TaskPath, root);
                // A null result is read as a name clash and reported as an existing task;
                // SelectedTask stays unchanged.
                if (newTask == null)
                {
                    _logger.Log(string.Format(ORDResources.TaskAlreadyExists, createTaskModel.Name), LogEntryType.Info, null);
                    _messageBox.Show(string.Format(ORDResources.TaskAlreadyExists, createTaskModel.Name), ORDResources.DataError, System.Windows.MessageBoxButton.OK);
                    return;
                }

                // A new task starts with an empty selection, and the UI is refreshed to show it.
                SelectedTask = newTask;
                _selectionHandler.Clear();
                _openRoadsCommunication.UpdateUI();
            }
        }

        public void ShowSelectTask()
        {
            IQuadriTask existingTasks = _quadriCommunication.GetGeneralDesignTasks(false);

            var selectTaskModel = new SelectTaskModel
            {
                SelectedTask = SelectedTask
            };
            ISelectTaskForm selectTaskForm = _container.Resolve<ISelectTaskForm>(
                TypedParameter.From(existingTasks),
                TypedParameter.From(selectTaskModel));

            if (selectTaskForm.ShowDialog().GetValueOrDefault())
            {
                IQuadriTask selectedTask = selectTaskForm.SelectedTask;
                // Cancelling the reservation warning keeps the previous task selected.
                if (!CheckForReservedTask(selectedTask)) return;
                // Picking the same task again keeps the open forms and the selection; only a
                // different task resets them.
                if (!selectedTask.Equals(SelectedTask))
                {
                    _pickObjectsForm?.EnsureClosed();
                    _pickObjectsForm = null;

                    _summaryForm?.EnsureClosed();
                    _summaryForm = null;

                    SelectedTask = selectedTask;
                    _selectionHandler.Clear();
                    _openRoadsCommunication.UpdateUI();
                }
            }
        }

        public void ShowSettings()
        {
            // Only a change to this setting drops the pick form and the cached table; other
            // setting changes keep both.
            bool previousExportActiveModelOnly = _settings.ExportActiveModelOnly;

            ISettingsForm settingsForm = _container.Resolve<ISettingsForm>(TypedParameter.From(_settings));

            if (settingsForm.ShowDialog().GetValueOrDefault())
            {
                // The accepted settings replace the current object and are saved at once, so they
                // persist even if no further command runs.
                _settings = settingsForm.Settings;
                _settingsHandler.Save(_settings);

                if (_settings.ExportActiveModelOnly != previousExportActiveModelOnly)
                {
                    _pickObjectsForm?.EnsureClosed();
                    _pickObjectsForm = null;

                    _exportedElements = null;
                }
            }
        }

        public void TransferAttachments()
        {
            // Disabled by default; refuses with a warning until EnableTransferAttachments has run.
            if (!TransferAttachmentsEnabled)
            {
                _logger.Log("Transfer Attachments is not enabled", LogEntryType.Warning, null);
                _messageBox.Show(ORDResources.UtilityDisabled, ORDResources.UtilityError, System.Windows.MessageBoxButton.OK);
                return;
            }
            if (!EnsureTaskCurrent())
                return;

            // Each pair is a document name and its bytes.
            List<KeyValuePair<string, byte[]>> attachments = SelectedTask.Documents;
            string activeFileName = _openRoadsCommunication.ActiveFileName;
            // For example, an active file C:\proj\road.dgn gives the folder
            // C:\proj\road_Quadri_Attachments.
            string attachmentsPath = Path.Combine(Path.GetDirectoryName(activeFileName), Path.GetFileNameWithoutExtension(activeFileName) + "_Quadri_Attachments");
            if (!Directory.Exists(attachmentsPath))
            {
                _logger.Log("HandleTransferAttachments attempting to create directory: " + attachmentsPath, LogEntryType.Info, null);
                Directory.CreateDirectory(attachmentsPath);
                _logger.Log("HandleTransferAttachments created directory: " + attachmentsPath, LogEntryType.Info, null);
            }
            _logger.Log("Transferring Quadri attachments...", LogEntryType.Info, null);
            int transferredCount = 0;
            foreach (KeyValuePair<string, byte[]> attachment in attachments)
            {
                string attachmentKey = attachment.Key;
                byte[] attachmentValue = attachment.Value;
                string targetPath = Path.Combine(attachmentsPath, attachmentKey);
                // Document names can contain separators or "..", so each target is checked to stay
                // under the attachments folder.
                if (!IsInsideFolder(attachmentsPath, targetPath))
                {
                    _logger.Log("Attachment skipped, name points outside the attachments folder: " + attachmentKey, LogEntryType.Warning, null);
                    continue;
                }
                // A file with the same name already in the folder is overwritten.
                File.WriteAllBytes(targetPath, attachmentValue);
                transferredCount++;
            }
            // The count leaves out skipped documents, so it can be lower than the number of
            // documents.
            _logger.Log(transferredCount.ToString() + " attachments transferred to " + attachmentsPath, LogEntryType.Info, null);
        }

        /// <summary>
        /// Both paths are made absolute first, so ".." segments are resolved before comparing.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            // Appending one separator stops a sibling with the same prefix from matching: for
            // folder C:\p\a, the path C:\p\ab\x.txt is rejected, and C:\p\a\..\x.txt resolves to
            // C:\p\x.txt and is rejected too.
            string folderFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string pathFull = Path.GetFullPath(path);
            // Case is ignored, so C:\P\A\x.txt counts as inside C:\p\a.
            return pathFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
        }

        private bool CheckForReservedTask(IQuadriTask task)
        {
            // A null task passes; an undefined or locked reservation asks for confirmation, and
            // only Cancel returns false.
            if (task != null && (task.IsTaskReservationStatusUndefined() || task.IsTaskReservationStatusLocked()))
                if (_messageBox.Show(ORDResources.TaskReservedWarning, "Quadri", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                    return false;

            return true;
        }

        private void CollectFeatureInfoToExportTable()
        {
            // The table is built only when missing; callers reuse it until an event or settings
            // change sets it to null.
            if (_exportedElements == null)
            {
                _logger.Log("Collecting feature information to export table...", LogEntryType.Info, null);

                // Not cancellable, so the table is always either fully built or not built.
                ProgressModel progressModel = new ProgressModel
                {
                    Cancellable = false,
                    Title = "Preparing Data",
                    TokenSource = new System.Threading.CancellationTokenSource()
                };
                using (IProgress progress = _container.Resolve<IProgress>(
                    TypedParameter.From<Func<ProgressModel, IProgressForm>>(model => _container.Resolve<IProgressForm>(TypedParameter.From(model))),
                    TypedParameter.From(progressModel)))
                {
                    // TickCount is in milliseconds, so the difference divided by 1000 is logged in
                    // seconds, for example 2500 ms as 2.5.
                    long searchStart = Environment.TickCount;

                    // The first argument is false here and true in Export, so the two calls ask
                    // for different collections of data.
                    ExportedData exportData = _openRoadsCommunication.GetExportData(false, _settings, progress, _selectionHandler);

                    UInt32 featureCount = (UInt32)exportData.FeaturesInfo.Count;
                    _exportedElements = new ExportedElements(exportData);

                    double timeDiff = (Environment.TickCount - searchStart) / 1000.0;
                    _logger.Log("Time: " + timeDiff.ToString(), LogEntryType.Info, null);

                    Dictionary<string, UInt32> statistics = new Dictionary<string, UInt32>();
                    statistics.Add("Features", featureCount);
                    statistics.Add("Alignments", 0);

                    // For 12 features the log reads "Export table filled Features: 12 Alignments:
                    // 0".
                    string statisticsLog = "Export table filled";
                    foreach (KeyValuePair<string, UInt32> pair in statistics)
                    {
                        statisticsLog += string.Format(" {0}: {1}", pair.Key, pair.Value);
                    }
                    _logger.Log(statisticsLog, LogEntryType.Info, null);
                }
            }
        }

        /// <summary>
        /// Decides from the settings field, not the parameter: with the editor enabled the session
        /// is ended later on a new thread; otherwise it ends at once and alignment results are
        /// removed from the parent task.
        /// </summary>
        private void EndExportSession(IQuadriSession session, IQuadriTask task, bool lauchConversionRuleEditor)
        {
            if (_settings.LaunchConversionRuleEditor)
            {
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    EndThreadExportSession(session, task);
                });
                // The flag and UI refresh happen before the thread starts, so the UI shows the
                // running state from the start.
                ConversionRuleThreadRunning = true;
                _openRoadsCommunication.UpdateUI();
                _windowsUtilities.BringQuadriToFront(_logger);
                thread.Start();
            }
            else
            {
                // Ending the session comes before removing alignment results, the same order the
                // thread path uses.
                session.EndSession();
                _quadriCommunication.RemoveAlignmentTaskResultsFromParentTaskResults(task);
            }
        }

        private void EndThreadExportSession(IQuadriSession session, IQuadriTask task)
        {
            // This runs off the calling thread, so an exception here is not caught by the catch in
            // Export and is handled here instead.
            try
            {
                session.ShowConversionRuleEditor();
                session.EndSession();

                _quadriCommunication.RemoveAlignmentTaskResultsFromParentTaskResults(task);

                // On failure this flag is reset in the catch below.
                ConversionRuleThreadRunning = false;
                _openRoadsCommunication.ImmediateUpdateUI();
            }
            catch (System.Exception e)
            {
                // The session is aborted rather than ended, and the user sees a generic error
                // while details go to the log.
                session.Abort();
                _logger.Log("Exception in Export: " + e.Message, LogEntryType.Warning, e);
                _messageBox.Show(ORDResources.UnknownError);
                ConversionRuleThreadRunning = false;
                _openRoadsCommunication.ImmediateUpdateUI();
            }
        }

        /// <summary>
        /// Returns true with SelectedTask refreshed, or, when the task has vanished, offers to
        /// recreate it with the same name and folder and returns whether that worked.
        /// </summary>
        private bool EnsureTaskCurrent()
        {
            if (SelectedTask == null)
            {
                _messageBox.Show(ORDResources.NoTaskSelected);
                return false;
            }

            // A null result is read as the task no longer existing in Quadri.
            IQuadriTask updatedTask = _quadriCommunication.UpdateTask(SelectedTask);

            if (updatedTask == null)
            {
                if (_messageBox.Show(
                    string.Format(ORDResources.TaskDeleted, SelectedTask.Name),
                    "Quadri",
                    System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                {
                    // Cancelling drops the task selection completely; the next command asks the
                    // user to select a task.
                    SelectedTask = null;
                    return false;
                }

                IQuadriTask root = _quadriCommunication.GetTaskFolders(false);
                // Keeps the parent folder of the task path, for example "/Roads/Design/Road1"
                // gives "/Roads/Design", and "/Road1" gives an empty string.
                string path = SelectedTask.Path.Substring(0, SelectedTask.Path.LastIndexOf('/'));
                // If recreation fails, SelectedTask becomes null and this method returns false.
                SelectedTask = _quadriCommunication.CreateGeneralDesignTask(SelectedTask.Name, path, root);

                // A recreated task starts with an empty selection.
                _selectionHandler.Clear();
                _openRoadsCommunication.UpdateUI();

                return SelectedTask != null;
            }

            // The refreshed object replaces the old one, so later calls see the task's current
            // state.
            SelectedTask = updatedTask;
            return true;
        }

        private List<SummaryData> Export(IQuadriTask task, IProgress progress)
        {
            // Reset the progress to idle before collecting data.
            progress.Update(new ProgressStatus("Idle", ProgressStep.Idle));
            DateTime startTime = DateTime.Now;

            _logger.Log("Processing data for export...", LogEntryType.Info, null);

            ExportedData exportData = _openRoadsCommunication.GetExportData(true, _settings, progress, _selectionHandler);
            _logger.Log(string.Format("Found {0} alignments and ", exportData.Alignments.Count())
                + string.Format("{0} feature sets to export.", exportData.Features.Count()), LogEntryType.None, null);

            _logger.Log("Exporting data...", LogEntryType.Info, null);
            // A new session wraps each export, so no session state is shared between sends.
            IQuadriSession session = new QuadriSession(new Session());
            try
            {
                // The session starts before DgnExport, and EndExportSession runs only if the
                // export did not throw.
                session.StartSession(task);
                // The lifecycle flag is true only when the settings state is Proposed.
                _quadriCommunication.DgnExport(task, exportData, _settings.State == QuadriConnectorSettings.LifeCycleState.Proposed, progress, session);
                EndExportSession(session, task, _settings.LaunchConversionRuleEditor);
            }
            catch (System.Exception e)
            {
                // The session is aborted and the exception is rethrown, so SendData shows no
                // summary; only cancellation is caught there.
                session.Abort();
                _logger.Log("Exception in Export: " + e.Message, LogEntryType.Warning, e);
                _messageBox.Show(ORDResources.UnknownError);
                throw;
            }

            // When the editor thread is used, the summary is built and returned while that thread
            // may still be running.
            List<SummaryData> summaryResults = exportData.ToSummary();
            ReportSummary("Export", summaryResults);

            TimeSpan totalTime = DateTime.Now - startTime;
            _logger.Log(string.Format("Export took {0} seconds", totalTime.TotalSeconds), LogEntryType.Info, null);

            return summaryResults;
        }

        internal void HandleCancelSelection(object sender, EventArgs e)
        {
            // Rolls back selections in the active file and model to the snapshot, then makes the
            // snapshot the live handler; a later pick clones again.
            _selectionHandlerBeforePick.RevertPickObjectSelections(_openRoadsCommunication.ActiveFileName, _openRoadsCommunication.ActiveModel.GetModelId().ToString());
            _selectionHandler = _selectionHandlerBeforePick;
        }

        private void HandleLeafExportItemChecked(string elementID, bool checkState)
        {
            // Each checkbox change goes straight to the live handler, keyed by element ID.
            _selectionHandler.SetSelected(elementID, checkState);
        }

        private void HandleORDElementChanged(AddIn sender, AddIn.ElementChangedEventArgs eventargs)
        {
            // Any element change drops the table, so the next pick or send rebuilds it.
            _exportedElements = null;
        }

        private void HandleORDModelChanged(AddIn sender, AddIn.ModelChangedEventArgs eventArgs)
        {
            // Only a reference detach invalidates the pick form and table; other model changes are
            // ignored.
            if (eventArgs.Change != AddIn.ModelChangedEventArgs.ChangeType.AfterReferenceDetach)
                return;

            _pickObjectsForm?.EnsureClosed();
            _pickObjectsForm = null;

            _exportedElements = null;
        }

        private void HandleORDNewDesignFile(AddIn sender, AddIn.NewDesignFileEventArgs eventArgs)
        {
            // Before a new design file everything is reset; after it, a new process session ID is
            // issued and the UI refreshed.
            if (eventArgs.WhenCode == AddIn.NewDesignFileEventArgs.When.Before)
            {
                Unload();
            }
            else if (eventArgs.WhenCode == AddIn.NewDesignFileEventArgs.When.After)
            {
                JsonLayout.RenewProcessSessionId();
                _openRoadsCommunication.UpdateUI();
            }
        }

        private void HandleORDQuadriUnloaded(AddIn sender, AddIn.UnloadedEventArgs eventArgs)
        {
            Unload();
        }

        private void HandleRememberSelectionLoad()
        {
            // The remembered selection is loaded once per handler and only with a task, while the
            // active model update runs on every call.
            if (!_selectionHandler.IsLoaded && SelectedTask != null)
                _selectionHandler.Load(SelectedTask);
            _selectionHandler.UpdateActiveModel(_openRoadsCommunication.ActiveFileName, _openRoadsCommunication.ActiveModel.GetModelId().ToString(), _exportedElements);
        }

        internal void HandleRememberSelectionSave(object sender, System.EventArgs e)
        {
            // Without a selected task there is nowhere to store the selection, so nothing is
            // saved.
            if (SelectedTask != null)
                _selectionHandler.Save(SelectedTask);
        }

        private List<SummaryData> Import(IQuadriTask task, IProgress progress)
        {
            _logger.Log("Retrieving import data...", LogEntryType.Info, null);
            progress.Update(new ProgressStatus("Getting Model...", ProgressStep.Preparations));

            // The import runs inside a transaction that is disposed when the block ends, including
            // on cancellation.
            using (ITransaction transaction = _openRoadsCommunication.StartTransaction())
            {
                // The active model's 3D flag is passed so the import can match the model's
                // dimension.
                List<SummaryData> summaryResults = _quadriCommunication
                    .ImportUsingNDAPI(task, progress, _openRoadsCommunication.ActiveModel.Is3d, transaction, _settings)
                    .ToSummary();
                ReportSummary("Import", summaryResults);
                return summaryResults;
            }
        }

        private void ReportSummary(string operation, IReadOnlyCollection<SummaryData> summaryResults)
        {
            // "Processed" counts only Added results; for 10 results with 7 Added and 2 Skipped the
            // log reads "Processed 7, Skipped 2 out of 10".
            int count = summaryResults.Count;
            int nrOfAdded = summaryResults.Count(result => result.Status == EntityProcessedStatus.Added);
            int nrOfSkipped = summaryResults.Count(result => result.Status == EntityProcessedStatus.Skipped);

            _logger.Log(string.Format("{0} finished. Processed {1}, Skipped {2} out of {3} alignments and features.", operation, nrOfAdded, nrOfSkipped, count), LogEntryType.Info, null);
        }

        /// <summary>
        /// Both factors are stored as reciprocals. For example, 1000 UOR per meter gives 0.001 for
        /// uorToMeter. The log labels the value uorToMeter as UOR_TO_METER.
        /// </summary>
        private void SetupConversionsForCurrentProject()
        {
            // A zero factor gives infinity rather than an exception, since this is double
            // division.
            double uorToMeter = 1 / _openRoadsCommunication.ActiveModelInfo.UorPerMeter;
            // For master units in feet, MasterUnitsToMeter 0.3048 gives meterToMaster of about
            // 3.2808.
            double meterToMaster = 1 / _openRoadsCommunication.MasterUnitsToMeter;
            double masterToMeter = _openRoadsCommunication.MasterUnitsToMeter;

            string logInfo = string.Format("MASTER_TO_METER {0} UOR_TO_METER {1}", masterToMeter, uorToMeter);
            _logger.Log(logInfo, LogEntryType.None, null);

            // All three factors are written together, so later conversions use one consistent set.
            _conversion.SetValues(uorToMeter, meterToMaster, masterToMeter);
        }

        /// <summary>
        /// Returns the connector to its initial state: no forms, no task, no table and an empty
        /// selection.
        /// </summary>
        private void Unload()
        {
            _pickObjectsForm?.EnsureClosed();
            _pickObjectsForm = null;

            _summaryForm?.EnsureClosed();
            _summaryForm = null;

            SelectedTask = null;
            _exportedElements = null;

            _selectionHandler.Clear();
            _openRoadsCommunication.UpdateUI();
        }

        private string GetAssemblyTitle()
        {
            // The title attribute is used when present and not empty.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (attributes.Length > 0)
            {
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                if (titleAttribute.Title != "")
                    return titleAttribute.Title;
            }
            // Otherwise the assembly file name without extension is used, for example "Connector"
            // from ".../Connector.dll".
            return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
        }

        private string GetVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Version 2.5.1234.7 gives "Quadri Connector 2.5 (Build 1234)" followed by the
            // provider's version; the revision is not shown.
            return string.Format("Quadri Connector {0}.{1} (Build {2})",
                version.Major,
                version.Minor,
                version.Build)
                + " " + _quadriVersion.Version();
        }
    }
}
