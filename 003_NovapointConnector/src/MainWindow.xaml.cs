/*
 * Connects an open Novapoint model with an open Tekla model through the view model VM. The
 * constructor checks both connections and then loads the attribute template, the tagged design
 * tasks, the attribute tree and the base points. Each button handler runs one operation. The
 * selected design task is held in VM.QTCImport.CurrentSelectedTask and set by the task combo box
 * handler; export and loading or saving properties refuse to run without it. In every handler that
 * calls StartWork(true), each early return first calls StartWork(false), either directly or
 * through CheckVMBasePoint. Operations that change the Tekla model end with CommitChanges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NovapointConnector.Class_Feature;
using NovapointConnector.Class_UI;

namespace NovapointConnector
{
    public partial class MainWindow
    {
        /// <summary>
        /// Replaced on every call to FillComboboxTaskList. CmbBox_TasksWithTag_SelectionChanged
        /// reads the selected item through its ComboboxRef.
        /// </summary>
        private TaskComboBox _myTaskComboBox;
        /// <summary>
        /// Setup runs in a fixed order: connection checks, template import, design tasks, attribute
        /// tree, then base points. A failure in the task or attribute step is shown in a message
        /// box, and setup goes on with the next step.
        /// </summary>
        public MainWindow()
        {
            // The version number check flag is switched off before any Novapoint call, including
            // the unit system read by the view model that InitializeComponent creates and the
            // connection probe below.
            Novapoint.Service.TaskConnector.TaskConnectionManager.VersionNumberCheckFlag(false);
            InitializeComponent();
            // This handle is only used to probe the connection here. Each handler creates its own
            // Model instance.
            var teklaModelPreConnector = new Tekla.Structures.Model.Model();

            // When either model is missing the window closes once it is loaded (a window closed in
            // its constructor can't be shown). The later setup steps depend on both connections,
            // so they never run in that case.
            if (GetNovapointConnectionStatus() == false)
            {
                Loaded += (s, e) => Close();
                return;
            }
            if (teklaModelPreConnector.GetConnectionStatus() == false)
            {
                MessageBox.Show(Application.Current.MainWindow, "Could not find a open Tekla Structures Model");
                Loaded += (s, e) => Close();
                return;
            }

            // Tekla and Programmatic defined UDAs are loading in CID from file.

            var errorMessage = OperationsFiles.ImportTemplate();
            // An empty string from ImportTemplate means nothing went wrong. Any other text is
            // shown as a warning and setup continues.
            if (errorMessage != "") { 
                MessageBox.Show(Application.Current.MainWindow, errorMessage, "WARNING", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Populate design tasks

            try
            {
                // SetModelDesignTasks fills VM.TasksWithTag, which the combo box is built from.
                // The empty Guid passed next stands for no previously selected task.
                VM.SetModelDesignTasks();
                FillComboboxTaskList(new Guid(), VM.TasksWithTag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, $"Failed to get general design tasks.\n\n" + ex.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Populate UDA checklist

            string attributeErrorMessage = "";
            // The out message is declared outside the try so the catch can add whatever
            // SetAttributeTree wrote into it. It stays empty if nothing was written before the
            // exception.
            try
            {
                VM.SetAttributeTree(out attributeErrorMessage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, $"Failed to load system attributes from file.\n\n" + ex.Message + "\n\nInner exception: " + attributeErrorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);

            }

            // GetBasePoints must return at least one entry, or the [0] index below throws. The
            // first entry becomes the default. If that entry is the placeholder named " - please
            // select a basepoint - ", CheckVMBasePoint blocks export, import, modify and chainage
            // until another is chosen.
            VM.Basepoints = BasepointCombobox.GetBasePoints(new Tekla.Structures.Model.Model());
            VM.SelectedBasepoint = VM.Basepoints[0];

        }
        /// <summary>
        /// Populate Combobox, with task label and design task GUID, from all tagged (pre-determined tag name) tasks in Novapoint Model
        /// </summary>
        private void FillComboboxTaskList(Guid inputGuid, Novapoint.Service.TaskConnector.Task taskTree)
        {
            // The items are cleared and a new TaskComboBox wrapper is built around the same
            // control, so the previous wrapper and its items are dropped on every refill.
            cmbBox_TasksWithTag.Items.Clear();
            _myTaskComboBox = new TaskComboBox(cmbBox_TasksWithTag);
            _myTaskComboBox.FillComboBox(taskTree);
            // A synchronous Invoke at Background priority returns only after the dispatcher has
            // processed the pending higher-priority work, such as layout and rendering. This lets
            // the refilled list appear before the method goes on.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UpdateLayout(); }));
            int count = 0;
            foreach (TaskWTag_CmbBoxItem item in _myTaskComboBox.ComboboxRef.Items)
            {

                if (item.TaskwTag.NTCTask.GUID == inputGuid)
                {
                    break;
                }
                count++;
            }
            // No task is selected after a refill, so the user has to pick a task again. The
            // selection-changed handler returns early when the selected item is null.
            _myTaskComboBox.ComboboxRef.SelectedIndex = -1;


        }
        /// <summary>
        /// Single switch for the busy state. Passing true disables the UI through LockUI, starts
        /// the spinner and sets the wait cursor. Passing false reverses all three; setting
        /// OverrideCursor to null restores each control's own cursor.
        /// </summary>
        private void StartWork(bool input)
        {
            LockUI(input);
            VM.Spinner.StartSpinner(input);
            if (input)
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                Mouse.OverrideCursor = null;
            }

        }
        private void LockUI(bool performLock)
        {
            // VM.UiEnabled is always set to the inverse of performLock.
            if (performLock)
            {
                VM.UiEnabled = false;
            }
            else
            {
                VM.UiEnabled = true;
            }

        }
        /// <summary>
        /// Verify if Novapoint model open, return bool
        /// </summary>
        private bool GetNovapointConnectionStatus()
        {
            // Looks up a freshly generated random GUID. The result is ignored, and any answer,
            // found or not, counts as connected. Only an exception from the call is taken to mean
            // no model is open. The message box is shown here, so the constructor only needs to
            // close the window.
            try
            {
                var _ = Novapoint.Service.TaskConnector.TaskConnectionManager.GetTaskByGUID(Guid.NewGuid());
                return true;
            }
            catch
            {
                MessageBox.Show(Application.Current.MainWindow, "Could not find a open Quadri Model.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
        }
        // Event Handles

        /// <summary>
        /// Exports Tekla objects, as Novapoint base (Quad connector) objects. 
        /// </summary>
        private async void Btn_ExportTeklaObjects_Click(object sender, RoutedEventArgs e)
        {
            // This handle is only used at the end, to commit the export's changes in one step.
            var TeklaModel = new Tekla.Structures.Model.Model();
            StartWork(true);
            // The task check runs first, so without a task no connection or base point message
            // appears.
            if (VM.QTCImport.CurrentSelectedTask == null)
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "Please select a Quadri Design Task.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            VM.StatusString = "Exporting Tekla Structures objects";

            if (VM.QTCImport.CheckConnection() == false)
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "Could not find a open Tekla Structures Model.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // CheckVMBasePoint ends the busy state and clears the status itself, so a plain return
            // is enough here.
            if (CheckVMBasePoint() == false) { return; }
            // A false result means the current Tekla selection can't be used. The message explains
            // why, and the status text set above is cleared before returning.
            if (!VM.GetTeklaObjectSelection(out string errorMessage))
            {
                StartWork(false);
                VM.StatusString = "";
                MessageBox.Show(Application.Current.MainWindow, "ERROR: " + errorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Both UnReserved and DoesNotExist block the export. Any other reservation status lets
            // it through.
            if (VM.QTCImport.CurrentSelectedTask.Status == Cyvovo.Novapoint.Service.TaskType.ReservationStatus.UnReserved || VM.QTCImport.CurrentSelectedTask.Status == Cyvovo.Novapoint.Service.TaskType.ReservationStatus.DoesNotExist)
            {
                MessageBox.Show(Application.Current.MainWindow, "ERROR: The selected Quadri Design Task is not reserved. Unable to perform export.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                StartWork(false);
                VM.StatusString = "";
                return;
            }

            bool ExportResult = false;
            // Progress<string> is created on the UI thread and captures its context. Reports that
            // PerformExport makes from the worker task therefore update txtBlock_status on the UI
            // thread.
            var progress = new Progress<string>(s => txtBlock_status.Text = s);
            // PerformExport runs on a dedicated long-running task. Its bool result is stored into
            // ExportResult inside the lambda, and the await ensures it is set before the check
            // below.
            await Task.Factory.StartNew(() => ExportResult = VM.QTCExport.PerformExport(VM.QTCImport.CurrentSelectedTask, VM.SelectedBasepoint, progress), TaskCreationOptions.LongRunning);
            if (!ExportResult)
            {
                StartWork(false);
                VM.StatusString = "";
                MessageBox.Show(Application.Current.MainWindow, "ERROR: " + VM.QTCExport.ErrorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A successful export can still leave a non-empty ErrorMessage. It is shown as a
            // warning, and the export is still committed afterwards.
            if (VM.QTCExport.ErrorMessage != "")
            {
                MessageBox.Show(Application.Current.MainWindow, "WARNING: " + VM.QTCExport.ErrorMessage, "WARNING", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            txtBlock_status.Text = "";
            // The commit happens only after a successful export, and only once any warning box has
            // been closed.
            TeklaModel.CommitChanges("Quadri Connector - Export");
            StartWork(false);

            // The completion text stays for three seconds on a background task that sleeps and
            // then clears it. The handler returns without waiting for that task.
            new TaskFactory().StartNew(() => { VM.StatusString = "Export complete."; Thread.Sleep(3000); VM.StatusString = ""; });
            return;
        }
        /// <summary>
        /// Reload design tasks, and update the view.
        /// </summary>
        private async void Btn_UpdateTasks_Click(object sender, RoutedEventArgs e)
        {
            StartWork(true);
            VM.StatusString = "Getting Quadri Design Tasks..";

            // Lets the status text render before the long-running reload starts.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UpdateLayout(); }));

            try
            {
                // An exception thrown by SetModelDesignTasks on the worker task is rethrown at
                // this await and handled by the catch below.
                await Task.Factory.StartNew(VM.SetModelDesignTasks, TaskCreationOptions.LongRunning);

            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, $"Failed to get general design tasks.\n\n" + ex.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                VM.StatusString = "";
                StartWork(false);
                return;
            }
            // The current selection's GUID is passed to FillComboboxTaskList. An empty Guid stands
            // for no selection.
            var inputGuid = new Guid();
            var selectedItem = cmbBox_TasksWithTag.SelectedItem as TaskWTag_CmbBoxItem;
            if (selectedItem != null) { inputGuid = selectedItem.TaskwTag.NTCTask.GUID; }
            FillComboboxTaskList(inputGuid, VM.TasksWithTag);

            // Feature selections and imported features belong to the previous task list, so they
            // are cleared once the list is rebuilt.
            VM.QTCImport.ClearAllSelectedLists();
            VM.ImportedFeatures.Clear();
            VM.StatusString = "";

            StartWork(false);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { UpdateLayout(); }));
        }
        private bool CheckVMBasePoint()
        {
            // Only the placeholder name is rejected, compared without regard to case but otherwise
            // exactly, spaces and dashes included. On failure this method shows the error, ends
            // the busy state and clears the status, so callers only need to return.
            if (VM.SelectedBasepoint.Name.Equals(" - please select a basepoint - ", StringComparison.OrdinalIgnoreCase))
            {

                MessageBox.Show(Application.Current.MainWindow, "ERROR: No valid basepoint selected.\n\nSelect or create a basepoint to ensure correct placement of objects when importing and exporting.", "Status", MessageBoxButton.OK, MessageBoxImage.Error);
                StartWork(false);
                VM.StatusString = "";
                return false;
            }
            return true;
        }
        private async void Btn_ImportFeatures_Click(object sender, RoutedEventArgs e)
        {
            var TeklaModel = new Tekla.Structures.Model.Model();
            StartWork(true);
            // The chord height is read as raw text and passed to ImportFeatures unparsed. Only the
            // chainage handler converts it to a number.
            var chordHeight = txtBox_ChordHeight.Text;
            VM.StatusString = "Importing Quadri features..";
            if(CheckVMBasePoint() == false) { return; }

            // The features are read from VM.ImportedFeatures on a worker task, and ImportCheck
            // below validates the result.
            await Task.Factory.StartNew(() => VM.QTCImport.GetFeaturesFromTreeView(VM.ImportedFeatures), TaskCreationOptions.LongRunning);

            var errorMessage = VM.QTCImport.ImportCheck(); // check that things are still valid then run import function - in VM.
            if (errorMessage != "")
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, errorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Status reports from the import are posted back to the UI thread through Progress and
            // shown in VM.StatusString.
            var progress = new Progress<string>(s => VM.StatusString = s);
            await Task.Factory.StartNew(() => VM.QTCImport.ImportFeatures(chordHeight, ButtonType.IMPORT, VM.SelectedBasepoint, progress), TaskCreationOptions.LongRunning);
            // What was inserted is committed before any warning is shown, so the features that
            // imported are kept even when others were skipped.
            TeklaModel.CommitChanges("Quadri Connector - Import");
            // A non-empty internalErrorMessage after the commit ends the handler with a warning
            // instead of the completion message.
            if (VM.QTCImport.internalErrorMessage != "")
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "WARNING: " + VM.QTCImport.internalErrorMessage, "WARNING", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            StartWork(false);
            VM.StatusString = "";

            new TaskFactory().StartNew(() => { VM.StatusString = "Import complete."; Thread.Sleep(3000); VM.StatusString = ""; });
            return;
        }

        /// <summary>
        ///  Draws chainage text object on alignments
        /// </summary>
        private async void Btn_DisplayChainage_Click(object sender, RoutedEventArgs e)
        {
            // Chainage needs a live Tekla connection, a real base point and a numeric arrow
            // height, checked in that order.
            var TeklaModel = new Tekla.Structures.Model.Model();
            StartWork(true);
            VM.StatusString = "Displaying chainage..";
            if (TeklaModel.GetConnectionStatus() == false)
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "Could not find a open Tekla Structures Model", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                VM.StatusString = "";
                return;
            }

            if (CheckVMBasePoint() == false) { return; }
            // Empty or blank input gets its own message before the number parse is tried.
            if (string.IsNullOrWhiteSpace(txtBox_ChordHeight.Text))
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "Invalid arrow height input.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                VM.StatusString = "";
                return;
            }
            // Parsing uses the invariant culture, so the decimal separator is '.'. For example,
            // "2.5" gives 2.5; NumberStyles.Number also allows a leading sign and surrounding
            // spaces.
            if (!double.TryParse(txtBox_ChordHeight.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out double chordHeight))
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "Arrow height must be a number.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                VM.StatusString = "";
                return;
            }
            // The tree view items are pushed to the back end first. The alignments are then taken
            // from QTCImport.SelectedAlignments.
            VM.SetBackEndTreeViewItems();
            VM.QTCImport.InstantiateAlignmentFeatures(VM.QTCImport.SelectedAlignments, chordHeight, VM.SelectedBasepoint, out string errorMessage);

            // Zero instantiated alignments ends the handler with a warning, and nothing is drawn
            // or committed.
            if (VM.QTCImport.InstantiatedAlignments.Count == 0)
            {
                StartWork(false);
                VM.StatusString = "";
                MessageBox.Show(Application.Current.MainWindow, "No valid alignment features selected.", "Status", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Drawing runs on a worker task. The commit follows only after it finishes.
            await Task.Factory.StartNew(() => VM.QTCImport.DrawChainageNumberByTreeView(), TaskCreationOptions.LongRunning);
            StartWork(false);
            VM.StatusString = "";
            TeklaModel.CommitChanges("Quadri Connector - Display chainage");
            return;
        }
        private async void CmbBox_TasksWithTag_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StartWork(true);
            // Selected items that aren't TaskWTag_CmbBoxItem, including an empty selection, become
            // null and end the handler.
            var selectedItem = _myTaskComboBox.ComboboxRef.SelectedItem as TaskWTag_CmbBoxItem;
            if (selectedItem == null) { StartWork(false); return; }
            // The task becomes current whether it is reserved or not. The export handler therefore
            // keeps its own reservation check, and an unreserved task only gets a warning and an
            // emptied feature tree.
            if (selectedItem.TaskwTag.IsReserved)
            {
                VM.QTCImport.CurrentSelectedTask = selectedItem.TaskwTag.NTCTask;
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "The selected Quadri Design Task is not reserved. Unable to import features from Quadri", "WARNING", MessageBoxButton.OK, MessageBoxImage.Warning);
                VM.QTCImport.CurrentSelectedTask = selectedItem.TaskwTag.NTCTask;
                VM.ImportedFeatures.Clear();
                StartWork(false);
                return;
            }


            // The feature tree for the reserved task is built on a worker task. It is assigned to
            // VM.ImportedFeatures on the UI thread once the await resumes.
            var tmpTreeView = await Task.Factory.StartNew(() => VM.SetTreeViewModelItems(VM.QTCImport.CurrentSelectedTask), TaskCreationOptions.LongRunning);
            // The old collection is emptied before the reference is replaced, so anything still
            // holding the old collection sees it empty.
            VM.ImportedFeatures.Clear();
            VM.ImportedFeatures = tmpTreeView;
            StartWork(false);
        }

        /// <summary>
        /// Re-imports the selected features in MODIFY mode, then matches each feature id to Breps
        /// in the model by shape name. Features with no Brep are drawn fresh. The others get a new
        /// catalog shape, their Brep attributes refreshed and their Brep profile pointed at that
        /// shape. Steps run in order: collect ids, scan Breps, delete old catalog shapes, insert or
        /// draw, relink Breps, commit.
        /// </summary>
        private async void Btn_ModifyLineItems_Click(object sender, RoutedEventArgs e)
        {
            StartWork(true);
            VM.StatusString = "Modifying from selected features..";
            if (CheckVMBasePoint() == false) { return; }
            VM.SetBackEndTreeViewItems();
            string errorMessage = VM.QTCImport.ImportCheck();
            if (errorMessage != "")
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, errorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var chordHeight = txtBox_ChordHeight.Text;
            var progress = new Progress<string>(s => VM.StatusString = s);
            await Task.Factory.StartNew(() => VM.QTCImport.ImportFeatures(chordHeight, ButtonType.MODIFY, VM.SelectedBasepoint, progress), // to keep usecase simple, modify buttons import and modify from scratch
                TaskCreationOptions.LongRunning);
            var model = new Tekla.Structures.Model.Model();
            // Holds the distinct feature ids of the instantiated features; an id shared by several
            // instantiated features is stored once.
            var featureIds = new List<int>();
            foreach (var feature in VM.QTCImport.InstantiatedFeatures)
            {
                if (!featureIds.Contains(feature.TS_Feature.NTCFeature.Id))
                    featureIds.Add(feature.TS_Feature.NTCFeature.Id);
            }
            // A shape name QTC_task_feature or QTC_task_feature(n) names the feature with that id.
            bool NamesFeature(string shapeName, int id) => shapeName != null && ShapeNameHandler.DeconstructShapeName(shapeName, out _, out string featureId, out _) && featureId == id.ToString();
            // Every Brep in the model is scanned, not only those from the selected features.
            var quadriBreps = model.GetModelObjectSelector().GetAllObjectsWithType(Tekla.Structures.Model.ModelObject.ModelObjectEnum.BREP);
            // A list of pairs is used instead of a dictionary because one feature id can have
            // several Breps.
            var featureBreps = new List<KeyValuePair<int, Tekla.Structures.Model.Brep>>();

            var profileFeatureIds = new List<int>();
            while (quadriBreps.MoveNext())
            {
                var item = quadriBreps.Current as Tekla.Structures.Model.Brep;
                // A Brep belongs to a feature when its profile is a shape name of that feature.
                // The same test is used again for catalog shape names below.
                foreach (var featureId in featureIds)
                {
                    if (NamesFeature(item.Profile?.ProfileString, featureId))
                    {
                        featureBreps.Add(new KeyValuePair<int, Tekla.Structures.Model.Brep>(featureId, item));
                    }
                }

                if (item.Profile != null && item.Profile.ProfileString != null)
                {
                    var profile_string_delimited = item.Profile.ProfileString.Split(new[] { '_', '(', ')' });
                    // Profile strings are split on '_', '(' and ')', and the third piece is taken
                    // as a Quadri feature id when it parses as an integer. Features whose id never
                    // shows up this way end up in featureIdsWithoutBrep and are drawn fresh below.
                    if (profile_string_delimited.Length > 2 && int.TryParse(profile_string_delimited[2], out var profileFeatureId))
                    {
                        profileFeatureIds.Add(profileFeatureId);
                    }
                }
            }
            // The list is sorted so BinarySearch works, and a negative result means the id is
            // absent. For example, feature ids {3, 7} with profile ids {7} leave 3 in
            // featureIdsWithoutBrep.
            profileFeatureIds.Sort();
            var featureIdsWithoutBrep = new List<int>();
            foreach (var quadriId in featureIds)
            {
                var r = profileFeatureIds.BinarySearch(quadriId);
                if (r <= -1) { featureIdsWithoutBrep.Add(quadriId); }
            }
            //delete shapeitems with specific name from the list (from Tekla Catalog)

            var shapeItems = new Tekla.Structures.Catalogs.CatalogHandler();
            var shapeEnumerator_del = shapeItems.GetShapeItems();
            var selectedShapes_del = new List<Tekla.Structures.Catalogs.ShapeItem>();
            // Matching catalog shapes are gathered first and deleted only after the enumeration
            // ends, so the catalog isn't changed while it is being enumerated.
            while (shapeEnumerator_del.MoveNext())
            {
                var item = shapeEnumerator_del.Current;

                foreach (var featureId in featureIds)
                {
                    if (NamesFeature(item.Name, featureId))
                    {
                        selectedShapes_del.Add(item);
                    }
                }
            }
            foreach (var item in selectedShapes_del)
            {
                item.Delete();
            }
            // Collects the ids of features whose draw or insert threw. The loop goes on with the
            // next feature.
            var malformedFeatures = new List<int>();

            foreach (var feature in VM.QTCImport.InstantiatedFeatures)
            {
                try
                {
                    // Features without a Brep are drawn according to their QuadriType. Alignments
                    // and lines are drawn as line items; extrusions, bounded solids and surfaces
                    // as solids; points and multipoints as inserted points. A surface also draws
                    // its nested bounded solid when it has one.
                    if (featureIdsWithoutBrep.Contains(feature.TS_Feature.NTCFeature.Id))
                    {

                        var tempString = ""; // needed for graph feature method signatures 
                        if (feature.TS_Feature.QuadriType == QuadriType.ALIGNMENT)
                        {
                            if (feature is QuadriAlignment alignment) alignment.GraphLineItem(VM.QTCImport.PartAttributes, null, out tempString);
                        }
                        if (feature.TS_Feature.QuadriType == QuadriType.LINE)
                        {
                            if (feature is QuadriLine line) line.GraphLineItem(VM.QTCImport.PartAttributes, null, out tempString);
                        }
                        if (feature.TS_Feature.QuadriType == QuadriType.EXTRUSION)
                        {
                            if (feature is QuadriExtrusion extrusion) extrusion.GraphSolid(VM.QTCImport.PartAttributes, out tempString);
                        }
                        if (feature.TS_Feature.QuadriType == QuadriType.BOUNDEDSOLID)
                        {
                            if (feature is QuadriBoundedSolid boundedSolid) boundedSolid.GraphSolid(VM.QTCImport.PartAttributes, out tempString);
                        }
                        if (feature.TS_Feature.QuadriType == QuadriType.SURFACE)
                        {
                            var surface = feature as QuadriSurface;
                            if (surface != null)
                            {
                                surface.GraphSolid(VM.QTCImport.PartAttributes, out tempString);
                                if (surface.NestedBoundedSolid != null)
                                    surface.NestedBoundedSolid.GraphSolid(VM.QTCImport.PartAttributes, out tempString);
                            }
                        }
                        if (feature.TS_Feature.QuadriType == QuadriType.POINT)
                        {
                            if (feature is QuadriPoint point) point.InsertQuadriPoint();
                        }
                        if (feature.TS_Feature.QuadriType == QuadriType.MULTIPOINT)
                        {
                            if (feature is QuadriMultiPoint multiPoint)
                            {
                                foreach (var point in multiPoint.QuadriPointList)
                                {
                                    point.InsertQuadriPoint();
                                }
                            }
                        }
                    }
                    else
                    {
                        // A feature that already has a Brep gets a new catalog shape item. Then
                        // only the first Brep found for its id gets the feature's attributes and
                        // is modified.
                        feature.TeklaItem.InsertShapeItem();
                        // FirstOrDefault over KeyValuePair structs returns a pair with a null
                        // Value when nothing matches, and the check below catches that case.
                        var match = featureBreps.FirstOrDefault(pair => pair.Key == feature.TS_Feature.NTCFeature.Id);
                        if (match.Value != null)
                        {
                            var brep = match.Value;
                            feature.SetBrepAttributes(VM.QTCImport.PartAttributes, feature.TS_Feature.AttributesAsDict, ref brep);
                            brep.Modify();
                        }
                    }
                }
                catch
                {
                    malformedFeatures.Add(feature.TS_Feature.NTCFeature.Id);
                }
            }

            // The catalog is enumerated again to pick up the shapes just inserted. Each Brep whose
            // feature id matches a shape name takes that name as its profile, which links it to
            // the new shape.
            var shapeEnumerator_rename = shapeItems.GetShapeItems();
            var selectedShapes_rename = new List<KeyValuePair<int, Tekla.Structures.Model.Brep>>();
            while (shapeEnumerator_rename.MoveNext())
            {
                var item = shapeEnumerator_rename.Current;
                foreach (var featureBrep in featureBreps)
                {
                    if (NamesFeature(item.Name, featureBrep.Key))
                    {
                        featureBrep.Value.Profile.ProfileString = item.Name;
                        featureBrep.Value.Modify();
                        selectedShapes_rename.Add(featureBrep);
                    }
                }
            }
            // For lines and alignments only, the Tekla item is pointed at the relinked Brep, and
            // its dynamic string properties and UDAs are written again. Other feature types keep
            // what SetBrepAttributes set.
            foreach (var item in selectedShapes_rename)
            {
                foreach (var lineObj in VM.QTCImport.InstantiatedLines)
                {
                    if (item.Key == lineObj.TS_Feature.NTCFeature.Id)
                    {
                        lineObj.TeklaItem.InternalBrep = item.Value;
                        BC_Interoperability.SetDynamicStringProperty(lineObj);
                        BC_Interoperability.SetUDA(lineObj);
                        lineObj.TeklaItem.InternalBrep.Modify();
                    }
                }
                foreach (var alignment in VM.QTCImport.InstantiatedAlignments)
                {
                    if (item.Key == alignment.TS_Feature.NTCFeature.Id)
                    {
                        alignment.TeklaItem.InternalBrep = item.Value;
                        BC_Interoperability.SetDynamicStringProperty(alignment);
                        BC_Interoperability.SetUDA(alignment);
                        alignment.TeklaItem.InternalBrep.Modify();
                    }
                }
            }
            // All deletions, inserts and modifications from this handler are committed together.
            model.CommitChanges("Quadri Connector - Modify");
            StartWork(false);
            VM.StatusString = "";
        }
        private void chkBox_selectAll_Click(object sender, RoutedEventArgs e)
        {
            // Each top-level item of treeView1 must be a TrvItem_ImportedFeature. Any other type
            // makes the as-cast null and the assignment throw.
            foreach (var item in treeView1.Items)
            {
                (item as TrvItem_ImportedFeature).IsChecked = true;
            }
        }
        private void btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            VM.SelectAll();
        }
        private void btn_deselectAll_Click(object sender, RoutedEventArgs e)
        {
            VM.DeselectAll();
        }
        private void btn_help_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The help page is opened through the shell's default handler. Any failure to
                // start it is shown as an error message.
                System.Diagnostics.Process.Start("http://help.example/doku.php?id=en:np:base:connectors:tekla_structures:start");
            }
            catch
            {
                MessageBox.Show(Application.Current.MainWindow, "Unable to open link.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void cmbBox_basepoints_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private void cmbBox_basepoints_OnDropdownOpened(object sender, EventArgs e)
        {
        }
        private void cmbBox_basepoints_OnDropdownClosed(object sender, EventArgs e)
        {
        }

        private async void btn_LoadProperties_Click(object sender, RoutedEventArgs e)
        {
            StartWork(true);
            if (VM.QTCImport.CurrentSelectedTask == null)
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "Please select a Quadri Design Task.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // All attributes are unticked on a worker task first, so the loaded file alone decides
            // which ones end up selected.
            await new TaskFactory().StartNew(() => VM.SelectAllAttributes(false));
            var errorMessage = "";
            try
            {
                // The out message is declared before the try so the catch can include whatever
                // LoadContentAttributesFromFile wrote into it.
                VM.LoadContentAttributesFromFile(out errorMessage);

            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, $"Failed to load selection from model folder.\n\nExepxtion: " + ex.Message + "\n\nInternal error: " + errorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                StartWork(false);
                return;
            }

            StartWork(false);
            new TaskFactory().StartNew(() => { VM.StatusString = "Attributes loaded."; Thread.Sleep(3000); VM.StatusString = ""; });
            return;
        }
        /// <summary>
        /// Runs synchronously on the UI thread, with StartWork still bracketing it. Like loading,
        /// it requires a selected design task.
        /// </summary>
        private void btn_SaveProperties_Click(object sender, RoutedEventArgs e)
        {
            StartWork(true);
            if (VM.QTCImport.CurrentSelectedTask == null)
            {
                StartWork(false);
                MessageBox.Show(Application.Current.MainWindow, "Please select a Quadri Design Task.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var errorMessage = "";
            try
            {
                VM.SaveAttributesToFile(out errorMessage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, $"Failed to save selection to model folder.\n\nException: " + ex.Message + "\n\nInternal error: " + errorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Warning);
                StartWork(false);
                return;
            }

            StartWork(false);
            // The confirmation is shown for three seconds on a background task and then cleared.
            new TaskFactory().StartNew(() => { VM.StatusString = "Attribute settings saved to Model folder."; Thread.Sleep(3000); VM.StatusString = ""; });
            return;
        }
        private void btn_selectAll_attributes_Click(object sender, RoutedEventArgs e)
        {
            VM.SelectAllAttributes(true);
        }
        private void btn_deselectAll_attributes_Click(object sender, RoutedEventArgs e)
        {
            VM.SelectAllAttributes(false);
        }

        /// <summary>
        /// This handler doesn't enter the busy state. It loads attributes from the selected Tekla
        /// objects only when reading the selection succeeds.
        /// </summary>
        private void Btn_GetUDAFromSelected_Click(object sender, RoutedEventArgs e)
        {
            if (!VM.GetTeklaObjectSelection(out string errorMessage))
            {
                MessageBox.Show(Application.Current.MainWindow, "ERROR: " + errorMessage, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            VM.PerformLoadFromSelectedObjects();
        }
    }
}
