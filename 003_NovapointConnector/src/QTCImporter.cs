/*
 * Brings features from a Quadri task into an open Tekla Structures model as parts, solids, points
 * and chainage graphics. GetAndSortTaskFeaturesFromTask reads the task's features under three
 * clipping modes and merges in their converted attributes. It returns the alignments separately
 * from the prioritized other features, and it refills PartAttributes from the catalog.
 * GetFeaturesFromTreeView then sorts the checked tree items by geometry type into the Selected
 * lists. ImportFeatures works through those lists in a fixed order, collecting every converted
 * object in InstantiatedFeatures and every error text in internalErrorMessage. Only
 * ButtonType.IMPORT inserts anything into the model; other button types only convert.
 */
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Novapoint.Service.TaskConnector;
using NovapointConnector.Class_Feature;
using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Point = Tekla.Structures.Geometry3d.Point;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using static Cyvovo.Novapoint.NDAPI.DCM_NDAPI;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Color = Tekla.Structures.Model.UI.Color;

namespace NovapointConnector
{
    /// <summary>
    /// Holds selection and import state between the tree view and the Tekla model. PropertyChanged
    /// is raised only for CheckedConversionRules.
    /// </summary>
    public class QTCImporter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public List<Feature> SelectedFeatures { get; set; } = new List<Feature>();
        public List<QuadriFeature> SelectedSurfaceFeatures { get; set; } = new List<QuadriFeature>();
        public List<QuadriFeature> SelectedAlignments { get; set; } = new List<QuadriFeature>();
        public List<QuadriFeature> SelectedLineFeatures { get; set; } = new List<QuadriFeature>();
        public List<QuadriFeature> SelectedPointFeatures { get; set; } = new List<QuadriFeature>();
        public List<QuadriFeature> SelectedSolidGeometry { get; set; } = new List<QuadriFeature>();
        public List<QuadriFeature>  SelectedMultiPoint { get; set; } = new List<QuadriFeature>();
      
        /// <summary>
        /// Every checked feature from the tree view, before it is split by type. Types with no
        /// typed list stay here only.
        /// </summary>
        public List<QuadriFeature> AllSelectedFeatures { get; set; } = new List<QuadriFeature>();
        /// <summary>
        /// Default is null. No method of this class reads or writes it.
        /// </summary>
        public Task CurrentSelectedTask { get; set; } = null;


        /// <summary>
        /// Rebuilt on each ImportAlignments call, even when no alignments are selected, so it only
        /// holds the latest run.
        /// </summary>
        public List<QuadriAlignment> InstantiatedAlignments { get; set; } = new List<QuadriAlignment>();
        public List<QuadriLine> InstantiatedLines { get; set; } = new List<QuadriLine>();
        /// <summary>
        /// Cleared at the start of ImportFeatures. Each import step then appends the objects it
        /// converted, including objects that later fail to graph.
        /// </summary>
        public List<QuadriImportedFeature> InstantiatedFeatures { get; set; } = new List<QuadriImportedFeature>();
        /// <summary>
        /// Maps catalog user property names to their labels, for properties that apply to parts. It
        /// is filled by GetAndSortTaskFeaturesFromTask and passed to every GraphSolid and
        /// GraphLineItem call, so it is empty until that method has run.
        /// </summary>
        public Dictionary<string, string> PartAttributes = new Dictionary<string, string>();




        private bool _checkedConversionRules = false;
        /// <summary>
        /// Set only in the constructor. If the unit system lookup throws, it keeps its default
        /// value.
        /// </summary>
        private readonly UnitSystemQuadri UnitSystem;
        public bool CheckedConversionRules { get => _checkedConversionRules; set { _checkedConversionRules = value; OnPropertyChanged(nameof(CheckedConversionRules)); } }
        /// <summary>
        /// Import methods append to this text, and ImportFeatures resets it to empty at the start
        /// of each run.
        /// </summary>
        public string internalErrorMessage { get { return _errorMessage; } set { _errorMessage = value; } }

        private string _errorMessage = "";

        public QTCImporter()
        {
            try
            {
                // Any exception from the connector is swallowed, so the constructor never fails
                // because Quadri is unavailable.
                TaskConnectionManager.GetUnitSystem(out UnitSystem);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Leaves SelectedFeatures untouched; only the typed lists and AllSelectedFeatures are
        /// emptied.
        /// </summary>
        public void ClearAllSelectedLists()
        {
            SelectedSurfaceFeatures.Clear();
            SelectedAlignments.Clear();
            SelectedLineFeatures.Clear();
            SelectedPointFeatures.Clear();
            SelectedSolidGeometry.Clear();
            SelectedMultiPoint.Clear();
            AllSelectedFeatures.Clear();
        }

        public UnitSystemQuadri GetUnitSystem()
        {
            return UnitSystem;
        }

        /// <summary>
        /// Searches the task tree depth first for a child whose Name equals inputAlignmentName
        /// exactly. A match at one level returns from that level only, so the outer loops go on
        /// through later siblings and a later match overwrites outAlignTask. If nothing matches,
        /// outAlignTask keeps the value the caller passed in.
        /// </summary>
        public void GetLeafTaskByName(Task inputTaskTree, string inputAlignmentName, ref QuadriAlignmentTask outAlignTask)
        {
            foreach (Task childTask in inputTaskTree.ChildTasks)
            {
                if (childTask.Name == inputAlignmentName)
                {
                    var alignTask = new QuadriAlignmentTask();
                    alignTask.AlignTask = childTask;
                    outAlignTask = alignTask;
                    return;
                }

                // The recursion runs for every non-matching child, so leaf tasks at any depth are
                // reached.
                GetLeafTaskByName(childTask, inputAlignmentName, ref outAlignTask);
            }
        }

        /// <summary>
        /// Converts only LINE features and silently skips the other types. A line whose constructor
        /// reports a warning is left out of the result, and its warning is appended to err as one
        /// WARNING line. err stays empty when every line converts.
        /// </summary>
        public List<QuadriLine> InstantiateQuadriLineGeometries(List<QuadriFeature> inputfeatureList, BasePoint inputBasepoint, out string err)
        {
            err = "";
            List<QuadriLine> lineFeat = new List<QuadriLine>();
            foreach (var feature in inputfeatureList)
            {

                if (feature.QuadriType == QuadriType.LINE)
                {
                    QuadriLine convLine = new QuadriLine(feature, inputBasepoint);
                    // LineWarning is compared through ToString(), so an empty builder or an empty
                    // string both count as no warning.
                    if (convLine.LineWarning.ToString() != "")
                    {
                        string errline = $"WARNING: {convLine.LineWarning.ToString()}\n";
                        err += errline;
                    }
                    else lineFeat.Add(convLine);
                }
            }

            return lineFeat;
        }

        /// <summary>
        /// Rebuilds all Selected lists from the tree's check boxes. It must run before
        /// ImportFeatures, which reads only these lists.
        /// </summary>
        public void GetFeaturesFromTreeView(System.Collections.ObjectModel.ObservableCollection<TrvItem_ImportedFeature> inputTreeView)
        {
            var allSelectedFeatures = new List<TreeViewItem>();

            // Clearing first means unchecking an item and calling again removes it from the
            // import.
            ClearAllSelectedLists();

            // Only the third level (root, group, feature) is inspected. A null IsChecked counts as
            // unchecked, so partly checked group items are never taken themselves.
            foreach (TrvItem_ImportedFeature item in inputTreeView)
            foreach (TreeViewItem groupItem in item.Children)
            foreach (TreeViewItem featureItem in groupItem.Children)
                if (featureItem.IsChecked.GetValueOrDefault())
                    allSelectedFeatures.Add(featureItem);


            // Top parent items are skipped. Every other checked item is cast to
            // TrvItem_ImportedFeature to reach its QuadriFeature.
            foreach (TreeViewItem validFeature in allSelectedFeatures)
                if (validFeature != null)
                    if (!validFeature.IsTopParent)
                        AllSelectedFeatures.Add(((TrvItem_ImportedFeature)validFeature).InternalQuadriFeature);


            // Distributes by geometry type. A type not listed in the switch stays only in
            // AllSelectedFeatures and is never imported.
            foreach (var feat in AllSelectedFeatures)
                if (feat != null)
                    switch (feat.QuadriType)
                    {
                        // Bounded solids and extrusions share one list.
                        // InstantiateAndGraphSolidGeometry tells them apart again by QuadriType.
                        case QuadriType.BOUNDEDSOLID:
                            SelectedSolidGeometry.Add(feat);
                            break;
                        case QuadriType.EXTRUSION:
                            SelectedSolidGeometry.Add(feat);
                            break;
                        case QuadriType.LINE:
                            SelectedLineFeatures.Add(feat);
                            break;
                        case QuadriType.SURFACE:
                            SelectedSurfaceFeatures.Add(feat);
                            break;
                        case QuadriType.ALIGNMENT:
                            SelectedAlignments.Add(feat);
                            break;
                        case QuadriType.POINT:
                            SelectedPointFeatures.Add(feat);
                            break;
                        case QuadriType.MULTIPOINT:
                            SelectedMultiPoint.Add(feat);
                            break;
                    }
        }

        /// <summary>
        /// Returns an empty string when import may proceed, or the first problem found. Selection
        /// is checked before the model connection, so an empty selection is reported even without
        /// Tekla.
        /// </summary>
        public string ImportCheck()
        {
            var errM = "";
            // Depends on GetFeaturesFromTreeView having filled AllSelectedFeatures.
            if (AllSelectedFeatures.Count == 0)
            {
                errM = "No features selected";
                return errM;
            }


            var model = new Model();
            // A new Model handle only reports whether Tekla Structures has a model open; it holds
            // no state of its own here.
            if (!model.GetConnectionStatus())
            {
                errM = "Could not find a open Tekla Structures Model.";
                return errM;
            }

            return errM;
        }

        /// <summary>
        /// Same connection test as ImportCheck, without the selection check.
        /// </summary>
        public bool CheckConnection()
        {
            return new Model().GetConnectionStatus();
        }

        /// <summary>
        /// Reads the task three times with different clipping modes. The unclipped read supplies
        /// alignments as Item1. The result-clipped and solid-clipped reads feed the
        /// FeaturePrioritizer, whose output is Item2. Any query failure or an empty unclipped read
        /// returns two empty lists with the reason in err. err can also hold empty strings, one per
        /// multi-geometry processed.
        /// </summary>
        public Tuple<List<QuadriFeature>, List<QuadriFeature>> GetAndSortTaskFeaturesFromTask(Task inputCurrentTask, out List<string> err)
        {
            err = new List<string>();

            List<QuadriFeature> validDesignCurveFeatures = new List<QuadriFeature>();


            var allDesignCurveFeatures = new List<Feature>();
            var allOutputFeatures = new List<Feature>();
            var allModifiedOutputFeatures = new List<Feature>();
            var allSolidFeatures = new List<Feature>();
            var allModifiedSolidFeatures = new List<Feature>();
            var allFeatures = new List<Feature>();
            var allFeaturesList = new List<QuadriFeature>();
            var prioritizerList = new List<QuadriFeature>();

            // Returned on every early exit, so callers always get two non-null lists.
            var tupleOut = new Tuple<List<QuadriFeature>, List<QuadriFeature>>(new List<QuadriFeature>(),
                new List<QuadriFeature>());

            try
            {
                // NoClipping gives the full features. Alignments are taken from this read only.
                allOutputFeatures = inputCurrentTask.GetClippedFeaturesFromInputQuery(Task.ClippingMode.NoClipping);
                // Copies in attributes from the query's converted result features. With a null
                // query result nothing is added, which the check below reports.
                MergeFeatureAttributes(allOutputFeatures, inputCurrentTask, allFeatures);
            }
            catch (Exception e)
            {
                err.Add("ERROR: Failed to get features from task. \nException: " + e.Message);
                return tupleOut;
            }

            // Only the unclipped read stops the method when it is empty. Empty clipped reads just
            // contribute nothing.
            if (allFeatures == null || allFeatures.Count == 0)
            {
                err.Add("ERROR: Could not find any features in Quadri task.");
                return tupleOut;
            }

            // Features whose geometry is not a non-empty multi-geometry are skipped without a
            // message.
            foreach (var feature in allFeatures)
            {
                var geo = feature.Geometry as NDAPI_MultiGeometry;
                if (geo == null) continue;
                if (geo.Geometries.Count == 0) continue;
                // Alignments go into validDesignCurveFeatures; every other unpacked part goes into
                // prioritizerList.
                ProcessMultiGeometry(geo, feature, inputCurrentTask, Task.ClippingMode.NoClipping, prioritizerList,
                    validDesignCurveFeatures, err);
            }

            try
            {
                // ResultFeaturesClipping yields the clipped result features, collected in
                // allModifiedSolidFeatures.
                allModifiedOutputFeatures =
                    inputCurrentTask.GetClippedFeaturesFromInputQuery(Task.ClippingMode.ResultFeaturesClipping);
                MergeFeatureAttributes(allModifiedOutputFeatures, inputCurrentTask, allModifiedSolidFeatures);
            }
            catch (Exception e)
            {
                err.Add("ERROR: Ran into unexpected problem. \nException: " + e.Message);
                return tupleOut;
            }

            try
            {
                // SolidClipping results land in allDesignCurveFeatures, which below are read only
                // for polylines.
                allSolidFeatures = inputCurrentTask.GetClippedFeaturesFromInputQuery(Task.ClippingMode.SolidClipping);
                MergeFeatureAttributes(allSolidFeatures, inputCurrentTask, allDesignCurveFeatures);
            }
            catch (Exception e)
            {
                err.Add("ERROR: Ran into a unexpected problem. \nException: " + e.Message);
                return tupleOut;
            }

            // Only the first geometry of each feature is checked. A feature whose first part is
            // not a polyline adds nothing, even if later parts are.
            if (allDesignCurveFeatures != null)
                foreach (var feature in allDesignCurveFeatures)
                {
                    var geo = feature.Geometry as NDAPI_MultiGeometry;
                    if (geo == null || geo.Geometries.Count == 0) continue;
                    // Wrapped as LINE with SolidClipping mode so the prioritizer can tell it apart
                    // from the result-clipped lines of the same feature.
                    var poliLine = geo[0] as NDAPI_Polyline;
                    if (poliLine == null) continue;
                    var convertedFeature = new QuadriFeature(QuadriType.LINE, inputCurrentTask, feature, poliLine,
                        Task.ClippingMode.SolidClipping);
                    prioritizerList.Add(convertedFeature);
                }

            if (allModifiedSolidFeatures != null)
            {
                foreach (var feature in allModifiedSolidFeatures)
                {
                    var geo = feature.Geometry as NDAPI_MultiGeometry;
                    if (geo == null) continue;
                    if (geo.Geometries.Count == 0) continue;

                    var surface = geo[0] as NDAPI_TinSurface;
                    var line = geo[0] as NDAPI_Polyline;

                    // A TIN surface becomes SURFACE and a polyline becomes LINE. Anything else is
                    // unpacked as a multi-geometry; the alignments it yields were already taken
                    // from the unclipped features, so they are not added twice.
                    if (surface != null)
                    {
                        var convertedFeature = new QuadriFeature(QuadriType.SURFACE, inputCurrentTask, feature, surface,
                            Task.ClippingMode.ResultFeaturesClipping);
                        prioritizerList.Add(convertedFeature);
                    }
                    else if (line != null)
                    {
                        var convFeat = new QuadriFeature(QuadriType.LINE, inputCurrentTask, feature, line,
                            Task.ClippingMode.ResultFeaturesClipping);
                        prioritizerList.Add(convFeat);
                    }
                    else
                    {
                        ProcessMultiGeometry(geo, feature, inputCurrentTask, Task.ClippingMode.ResultFeaturesClipping,
                            prioritizerList, new List<QuadriFeature>(), err);
                    }
                }

                // The prioritizer receives the solid-clipped lines, the result-clipped parts and
                // the non-alignment parts of the unclipped read together, and decides which ones
                // survive as FinalOutputFeatures.
                var featuresToGeneralize = new FeaturePrioritizer(prioritizerList);

                foreach (var quadriFeature in featuresToGeneralize.FinalOutputFeatures)
                    allFeaturesList.Add(quadriFeature);
            }

            // PartAttributes is rebuilt on every call. If the catalog is not connected, it stays
            // empty and graphing gets no attribute names.
            PartAttributes.Clear();
            var catal = new CatalogHandler();
            var objectTypeList = new List<CatalogObjectTypeEnum>();
            // A separate CatalogHandler connection. Its failure only leaves PartAttributes empty
            // and does not affect the returned features.
            if (catal.GetConnectionStatus())
            {
                UserPropertyItemEnumerator allResults = catal.GetUserPropertyItems();
                while (allResults.MoveNext())
                {
                    allResults.Current.GetObjectTypes(ref objectTypeList);
                    // Only user properties that list PART among their object types are kept.
                    // Dictionary.Add throws if two such properties share a Name.
                    if (objectTypeList.Contains(CatalogObjectTypeEnum.PART))
                        PartAttributes.Add(allResults.Current.Name, allResults.Current.GetLabel());
                }
            }

            // Item1 holds the alignments from the unclipped read; Item2 holds the prioritized
            // surfaces, lines and other geometry.
            return new Tuple<List<QuadriFeature>, List<QuadriFeature>>(validDesignCurveFeatures, allFeaturesList);
        }


        
        /// <summary>
        /// Runs the import in a fixed order over the Selected lists. Each step adds to
        /// InstantiatedFeatures and internalErrorMessage instead of stopping the whole run, so a
        /// failure in one type does not block the rest. inputProgress must be non-null because
        /// every step reports to it.
        /// </summary>
        public void ImportFeatures(string chordHeight, ButtonType inputButtonType,
            BasePoint inputBasepoint, IProgress<string> inputProgress)
        {
            internalErrorMessage = "";
            // Collected once before any step runs, so breps created during this import are not in
            // the list the later steps graph against.
            List<Brep> allBreps = GetAllBrepsInModel();
            // Reset so the result lists only this run's conversions.
            InstantiatedFeatures.Clear();

            // Lines first, otherwise other features will be graphed onto native line alignments

            ImportLines(allBreps, inputButtonType, inputBasepoint, inputProgress);
            ImportAlignments(allBreps, chordHeight, inputButtonType, inputBasepoint, inputProgress);
            ImportSolids(inputBasepoint, inputButtonType, inputProgress);
            // Points and multipoints report no per-item progress, so this one message covers both.
            inputProgress.Report($"Importing coordinates..");
            ImportPointFeatures(inputBasepoint, inputButtonType);
            ImportMultiPointFeatures(inputBasepoint, inputButtonType);
            inputProgress.Report("");
            // Surfaces - expected biggest features, do last so as not to graph on other features
            ImportSurfaceFeatures(allBreps, inputButtonType, inputBasepoint, inputProgress);
        }

        // ------------------SURFACE IMPORT------------------
        public void ImportSurfaceFeatures(List<Brep> inputBrepList, ButtonType buttonType, BasePoint inputBasepoint,
            IProgress<string> inputProgress)
        {
            // Nothing happens, not even a progress message, when no surfaces are selected. Errors
            // from inserting surfaces are appended to internalErrorMessage.
            if (SelectedSurfaceFeatures.Count != 0)
            {
                inputProgress.Report($"Importing terrain..");
                var validationError = "";
                if (validationError != "")
                {
                    internalErrorMessage += validationError;
                    inputProgress.Report("");
                    return;
                }
                CreateAndInsertSurfaceFeatures(SelectedSurfaceFeatures, inputBrepList, inputBasepoint, buttonType,
                    inputProgress, out validationError);
                if (validationError != "")
                {
                    internalErrorMessage += validationError;
                    inputProgress.Report("");
                    return;
                }
            }
        }

        /// <summary>
        /// Converts each feature to a QuadriSurface placed relative to inputBasepoint. Surfaces
        /// that fail to instantiate are skipped and only their warning is kept. errorMsg stays
        /// empty unless at least one warning or graphing error occurred.
        /// </summary>
        public void CreateAndInsertSurfaceFeatures(List<QuadriFeature> inputFeatures, List<Brep> inputBreps, BasePoint inputBasepoint, ButtonType buttonType, IProgress<string> progress, out string errorMsg)
        {
            errorMsg = "";

            List<QuadriSurface> surfaceFeatureList = new List<QuadriSurface>();

            progress.Report("Importing surface geometry..");
            var stringBuilder = new StringBuilder();
            var errorMessagesSurface = new StringBuilder();
            errorMessagesSurface.Append("");
            int surfaceI = 0;
            foreach (var feature in inputFeatures)
            {
                surfaceI += 1;
                progress.Report($"Importing surface {surfaceI} of {inputFeatures.Count}");

                var surfaceFeature = new QuadriSurface(feature);
                // A false result with an empty internalWarning skips the surface with no message
                // at all.
                if (!surfaceFeature.InstansiateTeklaSurfaceItem(inputBasepoint))
                {
                    if (surfaceFeature.internalWarning != "")
                        errorMessagesSurface.Append(surfaceFeature.internalWarning);
                    continue;
                }

                InstantiatedFeatures.Add(surfaceFeature);

                // Only IMPORT graphs into the model. Otherwise the surface is only converted and
                // listed in InstantiatedFeatures.
                if (buttonType == ButtonType.IMPORT)
                {
                    surfaceFeature.GraphSolid(PartAttributes, out var solidErr);
                    // A surface may carry a nested bounded solid, which is graphed as its own
                    // solid right after the surface and with the same part attributes.
                    if (surfaceFeature.NestedBoundedSolid != null)
                    {
                        surfaceFeature.NestedBoundedSolid.GraphSolid(PartAttributes, out var nestedSolidErr);
                        if (nestedSolidErr != "")
                            errorMessagesSurface.Append(nestedSolidErr);
                    }

                    if (solidErr != "")
                        errorMessagesSurface.Append(solidErr);
                }
            }

            // The two builders end up with the same text; errorMsg is left empty when nothing was
            // collected.
            if (errorMessagesSurface.ToString() != "")
            {
                stringBuilder.Append(errorMessagesSurface.ToString());
                errorMsg = stringBuilder.ToString();
            }

            progress.Report("");
        }

        // ------------------ ALIGNMENT IMPORT ------------------
        public void ImportAlignments(List<Brep> inputBrepList, string inputArrowHeight, ButtonType inputButtonType,
            BasePoint inputBasepoint, IProgress<string> inputProgress)
        {
            // InstantiatedAlignments is reset before the early return, so with no selected
            // alignments it is empty after the call. The chord height text is validated only when
            // alignments exist.
            var model = new Model();
            InstantiatedAlignments = new List<QuadriAlignment>();
            if (SelectedAlignments.Count == 0) return;

            inputProgress.Report("Importing alignments..");
            // Blank or whitespace input stops the alignment step with a message. Other feature
            // types still import.
            if (string.IsNullOrWhiteSpace(inputArrowHeight))
            {
                internalErrorMessage += "Invalid Arrow height input.";
                inputProgress.Report("");
                return;
            }

            // The chord height is first parsed with the invariant culture ("0.05"). If that fails,
            // it is retried with the current culture's number format, so "0,05" is accepted where
            // the comma is the decimal separator.
            if (!double.TryParse(inputArrowHeight, NumberStyles.Number, CultureInfo.InvariantCulture,
                    out var parsedChordHeight))
            {
                inputArrowHeight.Replace('.', ',');

                if (!double.TryParse(inputArrowHeight, out parsedChordHeight))
                {
                    internalErrorMessage += "Arrow height must be a number.";
                    inputProgress.Report("");
                    return;
                }
            }

            // Every selected alignment is converted and added to InstantiatedFeatures, whatever
            // the button type.
            InstantiateAlignmentFeatures(SelectedAlignments, parsedChordHeight, inputBasepoint, out var errMsg);

            // Only IMPORT draws chainage graphics and graphs the alignments; other button types
            // stop after conversion.
            if (inputButtonType == ButtonType.IMPORT)
            {
                var allerrors = new StringBuilder();
                allerrors.Append("");
                int alignI = 0;
                foreach (var alignment in InstantiatedAlignments)
                {
                    alignI += 1;
                    inputProgress.Report($"Importing alignment {alignI} of {InstantiatedAlignments.Count}");
                    // Chainage ticks are drawn as temporary graphics from the alignment's
                    // chainage/point pairs, in metric mode and without the millimetre factor.
                    DisplayChainageValuesByInterpolation(alignment.ChainagePointPairList, true);
                    // Committed before graphing each alignment, so earlier model changes are
                    // flushed before the next part is inserted.
                    model.CommitChanges();
                    alignment.GraphLineItem(PartAttributes, inputBrepList, out var errGraphAlign);
                    if (errGraphAlign != "") allerrors.Append(errGraphAlign);
                }

                if (allerrors.ToString() != "") internalErrorMessage += allerrors.ToString();
            }
        }

        /// <summary>
        /// Builds a QuadriAlignment for each feature, stores the chord height on it and computes
        /// its geometry relative to the base point. InstantiatedAlignments is replaced by the new
        /// list, while InstantiatedFeatures is appended to.
        /// </summary>
        public void InstantiateAlignmentFeatures(List<QuadriFeature> inputList, double inputChordHeight,
            BasePoint inputBasepoint, out string errMsg)
        {
            errMsg = "";
            List<QuadriAlignment> outputList = new List<QuadriAlignment>();

            foreach (var feature in inputList)
            {
                var quadriAlign = new QuadriAlignment(feature);
                quadriAlign.ChordHeight = inputChordHeight;
                quadriAlign.SetAlignmentGeometry(inputChordHeight, inputBasepoint);
                quadriAlign.InstantiateAlignment();
                outputList.Add(quadriAlign);
            }

            InstantiatedAlignments = outputList;

            InstantiatedFeatures.AddRange(InstantiatedAlignments.Cast<QuadriImportedFeature>().ToList());
        }
  
        /// <summary>
        /// Draws chainage marks along a polyline given as (chainage, point) pairs. Each segment is
        /// stepped at every whole chainage value, and each value gets a tick sized by its
        /// divisibility, plus large text labels at the first and last chainage. Returns true in
        /// every case; nothing is drawn when fewer than two whole values fall inside the polyline.
        /// </summary>
        private bool DisplayChainageValuesByInterpolation(
            List<KeyValuePair<double, Point>> inputAlignGeomIn, bool metric,
            bool fromModel = false)
        {
            var SMmeasureFactor = 1.0;
            var SM2TeklaFactor = 1.0;
            var imperial = false;
            var tSModel = new Model();
            var drawer = new GraphicsDrawer();
            // Chainage read from a model brep is scaled by 0.001, for example 12400 becomes 12.4.
            // The factor is applied only when metric is true.
            if (fromModel) SMmeasureFactor = 0.001;
            // Copying lets the imperial scaling below rewrite entries without changing the
            // caller's list.
            var inputAlignGeom = new List<KeyValuePair<double, Point>>(inputAlignGeomIn);
            // The XS_IMPERIAL advanced option decides whether chainage and coordinates are scaled
            // by 3.28084 before stepping.
            TeklaStructuresSettings.GetAdvancedOption("XS_IMPERIAL", ref imperial);

            // Points scaled here are divided back by the same factor before drawing, so positions
            // stay in model coordinates while the chainage keys stay scaled.
            if (imperial)
            {
                SM2TeklaFactor = 3.28084;
                for (var i = 0; i < inputAlignGeom.Count; i++)
                {
                    var chainage = inputAlignGeom[i].Key * SM2TeklaFactor;
                    var location = new Point
                    {
                        X = inputAlignGeom[i].Value.X * SM2TeklaFactor,
                        Y = inputAlignGeom[i].Value.Y * SM2TeklaFactor,
                        Z = inputAlignGeom[i].Value.Z * SM2TeklaFactor
                    };
                    inputAlignGeom[i] = new KeyValuePair<double, Point>(chainage, location);
                }
            }


            // Holds one entry per whole chainage value with its interpolated position, in segment
            // order.
            var interpolateChainage = new List<KeyValuePair<int, Point>>();

            // Each pair of neighbouring input points is one segment, so n points give n-1
            // segments.
            for (var p = 0; p < inputAlignGeom.Count - 1; p++)
            {
                var startPair = inputAlignGeom[p];
                var endPair = inputAlignGeom[p + 1];
                if (metric)
                {
                    startPair = new KeyValuePair<double, Point>(startPair.Key * SMmeasureFactor, startPair.Value);
                    endPair = new KeyValuePair<double, Point>(endPair.Key * SMmeasureFactor, endPair.Value);
                }

                var startPoint = startPair.Value;
                var endPoint = endPair.Value;

                // The fractional part of the chainage. For a start of 12.4 it is about 0.4,
                // meaning the first whole value, 13, lies 0.6 further on.
                var remainder = startPair.Key % 1;

                var endRemain = endPair.Key % 1;

                double firstMeasure = 0;

                int startInt = 0;
                int endInt = 0;


                // A start that already sits on a whole value is marked at the segment start
                // itself.
                if (remainder == 0)
                {
                    startInt = Convert.ToInt32(startPair.Key);
                    firstMeasure = 0;
                }
                else
                {
                    // Rounds up to the next whole value: 12.4 + 0.6 = 13, and firstMeasure = 0.6
                    // is the chainage gap to it.
                    startInt = Convert.ToInt32(startPair.Key + (1 - remainder));
                    firstMeasure = 1 - remainder;
                }

                // The last whole value not beyond the segment end: 15.7 gives 15, and 15.0 stays
                // 15.
                if (endRemain == 0)
                    endInt = Convert.ToInt32(endPair.Key);
                else
                    endInt = Convert.ToInt32(endPair.Key - endRemain);


                // The count of whole values in the segment, ends included: start 12.4 and end 15.7
                // give 13, 14 and 15, so 15 - 13 + 1 = 3.
                var totalMeasurePoints = endInt - startInt + 1;
                var seg = new LineSegment(startPoint, endPoint);
                var dirVector = new Vector();
                // The returned vector replaces the empty Vector created above.
                dirVector = seg.GetDirectionVector();

                var dirFour = new Point
                {
                    X = dirVector.X, Y = dirVector.Y, Z = dirVector.Z
                };

                // The step along the segment is scaled by the inverse of the direction's XY
                // length. For a unit direction vector, its horizontal part then spans 1000 model
                // units per chainage unit, so the spacing follows horizontal distance on sloped
                // segments. The first step covers firstMeasure of one unit in the same way.
                var intervalDist = 1000 / Math.Sqrt(dirFour.X * dirFour.X + dirFour.Y * dirFour.Y);
                var firstStepDist = (firstMeasure * 1000) / Math.Sqrt(dirFour.X * dirFour.X + dirFour.Y * dirFour.Y);

                // Without metric the 1000 factor is dropped, so one chainage unit equals one model
                // unit horizontally.
                if (!metric)
                {
                    intervalDist = 1 / Math.Sqrt(dirFour.X * dirFour.X + dirFour.Y * dirFour.Y);
                    firstStepDist = firstMeasure / Math.Sqrt(dirFour.X * dirFour.X + dirFour.Y * dirFour.Y);
                }


                var addMeasure = 1;
                var isFirst = true;

                // Running whole-value chainage, advanced by one for each point after the first.
                int startInterpolate = startInt;

                var measureStart = new Point();
                var measureOffset = new Point();

                for (int i = 0; i < totalMeasurePoints; i++)

                {
                    // The first point lies firstStepDist from the segment start. Each later point
                    // lies one intervalDist beyond the previous one, so the marks are chained
                    // rather than measured from the start.
                    if (isFirst)
                    {
                        isFirst = false;
                        measureStart = new Point(startPoint.X, startPoint.Y, startPoint.Z);
                        // With firstMeasure 0, the first mark coincides with the segment start.
                        measureOffset = measureStart + (Point)(dirVector * firstStepDist);


                        interpolateChainage.Add(new KeyValuePair<int, Point>(startInt, measureOffset));
                    }
                    else
                    {
                        // Keys go up by one per step, so for 13, 14 and 15 the last key equals
                        // endInt.
                        startInterpolate = startInterpolate + addMeasure;

                        measureOffset = measureStart + (Point)(dirVector * intervalDist);


                        interpolateChainage.Add(new KeyValuePair<int, Point>(startInterpolate,
                            measureOffset));
                    }

                    measureStart = measureOffset;
                }
            }

            // In metric mode, every 10th whole value gets a large tick with its number, every 5th
            // a medium tick and every other one a small tick.
            var largeTickInterval = 10;
            var mediumTickInterval = 5;
            var smallTickInterval = 1;
            // In non-metric or imperial mode the intervals become 50, 25 and 5. Whole values that
            // are not multiples of 5 then match no tick size and are not drawn.
            if (!metric | imperial)
            {
                largeTickInterval = 50;
                mediumTickInterval = 25;
                smallTickInterval = 5;
            }


            var firstChain = 0.0;
            var lastChain = 0.0;
            var firstPnt = new Point();
            var lastPnt = new Point();
            // Only the first and last chainage and positions are read here; the interpolated marks
            // come from interpolateChainage below.
            if (inputAlignGeom.Count > 0)
            {
                firstChain = inputAlignGeom[0].Key;
                firstPnt = new Point(inputAlignGeom[0].Value.X / SM2TeklaFactor,
                    inputAlignGeom[0].Value.Y / SM2TeklaFactor, inputAlignGeom[0].Value.Z / SM2TeklaFactor);
                lastChain = inputAlignGeom[inputAlignGeom.Count - 1].Key;
                lastPnt = new Point(inputAlignGeom[inputAlignGeom.Count - 1].Value.X / SM2TeklaFactor,
                    inputAlignGeom[inputAlignGeom.Count - 1].Value.Y / SM2TeklaFactor,
                    inputAlignGeom[inputAlignGeom.Count - 1].Value.Z / SM2TeklaFactor);
            }

            // Each pass draws the mark at entry j. The last entry is drawn only through the
            // special end handling at j == Count - 2.
            for (var j = 0; j < interpolateChainage.Count - 1; j++)

            {
                var startPairInt = interpolateChainage[j];
                var endPairInt = interpolateChainage[j + 1];


                // Undoes the imperial scaling of the position; the key keeps its scaled value.
                var startPointInt = new Point(startPairInt.Value.X / SM2TeklaFactor,
                    startPairInt.Value.Y / SM2TeklaFactor, startPairInt.Value.Z / SM2TeklaFactor);
                var endPointInt = new Point(endPairInt.Value.X / SM2TeklaFactor, endPairInt.Value.Y / SM2TeklaFactor,
                    endPairInt.Value.Z / SM2TeklaFactor);

                var hasLabel = false;

                // The whole chainage value decides the tick size below.
                var currentNum = startPairInt.Key;
                // The first pass always draws the start chainage as a huge label with three
                // decimals, for example "12.400". If the polyline's start and end chainage differ
                // by less than 1, the tick for entry 0 is skipped to avoid crowding.
                if (j == 0)
                {
                    new ChainageVisualize(firstPnt, metric, ChainageVisualize.DrawerSize.HUGE, 0,
                        firstChain.ToString("F3")).DrawChainageGraphic();
                    if (Math.Abs(Math.Abs(firstChain) - Math.Abs(lastChain)) < 1) continue;
                }
                else if (j == interpolateChainage.Count - 2)
                {
                    // At the second-to-last pair, the end chainage gets a huge label only when it
                    // lies beyond the current whole value. The ticks are skipped when the end is
                    // within 1 of the last whole value.
                    if (currentNum < lastChain)
                    {
                        new ChainageVisualize(lastPnt, metric, ChainageVisualize.DrawerSize.HUGE, 0,
                            lastChain.ToString("F3")).DrawChainageGraphic();
                        if (Math.Abs(Math.Abs(lastChain) - Math.Abs(endPairInt.Key)) < 1) continue;
                    }
                }


                // Worked example in metric mode: 20 % 10 == 0 gives a large tick labelled 20, 15
                // gives a medium tick and 17 a small one.
                if (currentNum % largeTickInterval == 0)
                {
                    new ChainageVisualize(startPointInt, metric, ChainageVisualize.DrawerSize.LARGE, currentNum,
                        null).DrawChainageGraphic();
                    if (j == interpolateChainage.Count - 2)
                        new ChainageVisualize(endPointInt, metric, ChainageVisualize.DrawerSize.SMALL, 0, null)
                            .DrawChainageGraphic();
                    hasLabel = true;
                }
                else if (currentNum % mediumTickInterval == 0 && !hasLabel)
                {
                    new ChainageVisualize(startPointInt, metric, ChainageVisualize.DrawerSize.MEDIUM, 0, null)
                        .DrawChainageGraphic();
                    if (j == interpolateChainage.Count - 2)
                        new ChainageVisualize(endPointInt, metric, ChainageVisualize.DrawerSize.SMALL, 0, null)
                            .DrawChainageGraphic();
                    hasLabel = true;
                }
                else if (currentNum % smallTickInterval == 0 && !hasLabel)
                {
                    // On the final pair the end mark is sized by the next value. For example,
                    // currentNum 19 gives a large tick labelled 20 at the end point, and 14 gives
                    // a medium one.
                    new ChainageVisualize(startPointInt, metric, ChainageVisualize.DrawerSize.SMALL, 0, null)
                        .DrawChainageGraphic();
                    if (j == interpolateChainage.Count - 2)
                    {
                        if ((currentNum + 1) % largeTickInterval == 0)
                            new ChainageVisualize(endPointInt, metric, ChainageVisualize.DrawerSize.LARGE, currentNum + 1,
                                null).DrawChainageGraphic();
                        else if ((currentNum + 1) % mediumTickInterval == 0)
                            new ChainageVisualize(endPointInt, metric, ChainageVisualize.DrawerSize.MEDIUM, 0, null)
                                .DrawChainageGraphic();
                        else
                            new ChainageVisualize(endPointInt, metric, ChainageVisualize.DrawerSize.SMALL, 0, null)
                                .DrawChainageGraphic();
                    }

                    hasLabel = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a red (RGB 1, 0, 0) solid graphic line rising height units straight up in Z from
        /// inputStart. It is only returned; the caller must draw it.
        /// </summary>
        public GraphicPolyLine CreateGraphicPolyLine(Point inputStart, int height, int thickness)
        {
            Point pointB = new Point(inputStart.X, inputStart.Y, inputStart.Z + height);

            PolyLine PolyLineAxis = new PolyLine(new Point[] { inputStart, pointB });
            Color PolyColor = new Tekla.Structures.Model.UI.Color(1, 0, 0);
            GraphicPolyLine GraphPol = new GraphicPolyLine
            {
                Color = PolyColor,
                Type = GraphicPolyLine.LineType.Solid,
                Width = thickness,
                PolyLine = PolyLineAxis
            };

            return GraphPol;
        }

        /// <summary>
        /// Redraws chainage for the alignments of the latest ImportAlignments run. It draws nothing
        /// before one has run.
        /// </summary>
        public void DrawChainageNumberByTreeView()
        {
            foreach (var alignment in InstantiatedAlignments)
                DisplayChainageValuesByInterpolation(alignment.ChainagePointPairList, true);
        }

        /// <summary>
        /// Asks the user to pick one object. If it is a brep carrying the alignment properties,
        /// chainage is drawn from its stored geometry, with model chainage scaled by 0.001. Returns
        /// false only when an exception occurs; a non-brep or non-alignment pick still returns true
        /// with nothing drawn.
        /// </summary>
        public bool DrawChainageNumbersByModelPicking()
        {
            var model = new Model();
            var p = new Picker();

            try
            {
                // A pick of any other object type gives null through the as-cast and draws
                // nothing.
                var pickedAlignBrep =
                    p.PickObject(Picker.PickObjectEnum.PICK_ONE_OBJECT, "Pick alignment.") as Brep;
                if (pickedAlignBrep != null)
                {
                    // The name output is read but not used for drawing.
                    var testNativeAlignment =
                        TestNativeAlignmentBrep(pickedAlignBrep, out var dynStringOut, out var alignNameOut);
                    if (testNativeAlignment)
                    {
                        var allAlignGeom = ConvertStringToAlignGeom(dynStringOut);
                        DisplayChainageValuesByInterpolation(allAlignGeom, true, true);
                    }
                }
            }
            catch (Exception ex)
            {

                // Any failure during picking or drawing is reduced to a false result, with no
                // message.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only if the brep has the BC_AlignmentName user property and a
        /// BC_AlignmentGeom dynamic string that contains the POINTCHAINAGE_LIST marker. Both
        /// outputs are set to empty before the checks.
        /// </summary>
        private bool TestNativeAlignmentBrep(Brep inputBRep, out string dynamicStringOut, out string alignmentNameOut)
        {
            dynamicStringOut = "";
            alignmentNameOut = "";
            var alignmentName = "";
            // The checks run in order and stop at the first one that fails, so alignmentNameOut
            // may be set even when the result is false.
            if (!inputBRep.GetUserProperty("BC_AlignmentName", ref alignmentName)) return false;
            alignmentNameOut = alignmentName;
            if (!inputBRep.GetDynamicStringProperty("BC_AlignmentGeom", ref dynamicStringOut)) return false;
            if (!dynamicStringOut.Contains("POINTCHAINAGE_LIST")) return false;

            return true;
        }

        /// <summary>
        /// Parses the stored alignment string. The text after the first ';' holds comma-separated
        /// groups of X, Y, Z and chainage. For example "H;1,2,3,10,4,5,6,20," gives two pairs: (10,
        /// point 1,2,3) and (20, point 4,5,6).
        /// </summary>
        private List<KeyValuePair<double, Point>> ConvertStringToAlignGeom(string inputDynamicString)
        {
            // Only section 1 is read; any text after a second ';' is ignored.
            var allSections = inputDynamicString.Split(';');
            var allValues = allSections[1].Split(',');

            var allPoints = new List<Point>();
            var allChainageVals = new List<double>();
            var outList = new List<KeyValuePair<double, Point>>();

            for (var i = 0; i < allValues.Length - 1; i += 4)
            {
                var pointi = new Point(Convert.ToDouble(allValues[i]), Convert.ToDouble(allValues[i + 1]),
                    Convert.ToDouble(allValues[i + 2]));
                outList.Add(new KeyValuePair<double, Point>(Convert.ToDouble(allValues[i + 3]), pointi));
            }

            return outList;
        }

        // ------------------LINE IMPORT------------------
        public void ImportLines(List<Brep> inputBrepList, ButtonType inputType, BasePoint inputBasepoint,
            IProgress<string> inputProgress)

        {
            // Reset even when no lines are selected, so InstantiatedLines only holds the latest
            // run.
            InstantiatedLines = new List<QuadriLine>();
            if (SelectedLineFeatures.Count == 0) return;
            if (inputType == ButtonType.IMPORT) inputProgress.Report("Importing lines..");
            // Lines that produced a warning are excluded here, and their warnings reach
            // internalErrorMessage below.
            InstantiatedLines = InstantiateQuadriLineGeometries(SelectedLineFeatures, inputBasepoint,
                out var errM);
            InstantiatedFeatures.AddRange(InstantiatedLines.Cast<QuadriImportedFeature>().ToList());

            internalErrorMessage += errM;
            var model = new Model();
            // Only IMPORT graphs the lines. Graphing errors from all lines are collected, and none
            // of them stop the loop.
            if (inputType == ButtonType.IMPORT)
            {
                var errorMessagesLines = "";
                int lineI = 0;
                foreach (var quadriLine in InstantiatedLines)
                {
                    lineI += 1;
                    inputProgress.Report($"Importing line {lineI} of {InstantiatedLines.Count}");
                    // The brep list lets the line graphing relate new parts to existing breps; it
                    // was collected before this import started.
                    quadriLine.GraphLineItem(PartAttributes, inputBrepList, out var errOut);
                    if (errOut != "") errorMessagesLines += errOut;
                }

                if (errorMessagesLines != "")
                {
                    internalErrorMessage += errorMessagesLines;
                    inputProgress.Report("");
                    return;
                }
            }
        }

        // ------------------ SOLIDS IMPORT ------------------
        private void ImportSolids(BasePoint inputBasepoint, ButtonType buttonType, IProgress<string> inputProgress)
        {
            // Skipped entirely when no solids are selected; any conversion or graphing message is
            // appended to internalErrorMessage.
            if (SelectedSolidGeometry.Count != 0)
            {
                inputProgress.Report("Importing solid geometry..");

                InstantiateAndGraphSolidGeometry(SelectedSolidGeometry, inputBasepoint, buttonType, inputProgress,
                    out var errorMsg);
                if (errorMsg != "")
                {
                    internalErrorMessage += errorMsg;
                    inputProgress.Report("");
                    return;
                }
            }
        }

        /// <summary>
        /// Converts each solid by its type relative to the base point and, on IMPORT, graphs it
        /// with PartAttributes. Warnings and graphing errors are collected into errorMsg, which
        /// stays empty when none occurred. Features of any other type are ignored.
        /// </summary>
        private void InstantiateAndGraphSolidGeometry(List<QuadriFeature> inputFeatures, BasePoint inputBasepoint,
            ButtonType buttonType, IProgress<string> progress, out string errorMsg)
        {
            errorMsg = "";
            var model = new Model();
            var groupedData = inputFeatures;

            var stringBuilder = new StringBuilder();
            var errorMessagesSolid = new StringBuilder();
            errorMessagesSolid.Append("");
            string errorMessagesAll = "";

            int solidI = 0;

            // Progress reports count every feature in the list, including ones that are later
            // skipped.
            foreach (var quadriFeature in groupedData)
            {
                solidI += 1;
                progress.Report($"Converting solid {solidI} of {groupedData.Count}");
                switch (quadriFeature.QuadriType)
                {
                    // A bounded solid with a warning is kept out of InstantiatedFeatures, but is
                    // still graphed if IsValid is true.
                    case QuadriType.BOUNDEDSOLID:
                        var boundedSolidFeature = new QuadriBoundedSolid(quadriFeature, inputBasepoint);
                        if (boundedSolidFeature.internalWarning != "")
                        { 
                            errorMessagesAll += boundedSolidFeature.internalWarning + "\n"; 
                        }
                        else
                        { InstantiatedFeatures.Add(boundedSolidFeature); }

                        // Invalid bounded solids are neither graphed nor reported beyond their
                        // warning.
                        if (boundedSolidFeature.IsValid)
                        {
                            if (buttonType == ButtonType.IMPORT)
                            {
                                boundedSolidFeature.GraphSolid(PartAttributes, out var OutErrMes);
                                if (OutErrMes != "")
                                {
                                    errorMessagesAll += OutErrMes + "\n\n";
                                }
                            }
                            continue;
                        }
                        else
                        { continue; }
                    // An extrusion with a warning is skipped completely: it is not listed and not
                    // graphed.
                    case QuadriType.EXTRUSION:
                        var extrusionFeature = new QuadriExtrusion(quadriFeature, inputBasepoint);
                        if (extrusionFeature.internalWarning != "")
                        { 
                            errorMessagesAll += extrusionFeature.internalWarning + "\n\n"; 
                            continue; 
                        }
                        else
                            InstantiatedFeatures.Add(extrusionFeature);
                        // Errors are separated by a blank line, so several messages stay readable
                        // in one text.
                        if (buttonType == ButtonType.IMPORT)
                        {
                            extrusionFeature.GraphSolid(PartAttributes, out var OutErrMes);
                            if (OutErrMes != "")
                            {
                                errorMessagesAll += OutErrMes + "\n\n";
                            }
                        }
                        continue;
                }
            }

            // errorMsg is set only when at least one message was collected.
            if (errorMessagesAll != "")
                errorMessagesSolid.Append(errorMessagesAll);

            if (errorMessagesSolid.ToString() != "")
            {
                stringBuilder.Append(errorMessagesSolid.ToString());
                errorMsg = stringBuilder.ToString();
            }

            progress.Report("");
        }

        // ------------------ POINTS FEATURES ------------------

        public void ImportPointFeatures(BasePoint inputBasepoint, ButtonType buttonType)
        {
            // Every selected point is converted and listed, regardless of the button type. Only
            // IMPORT inserts the points into the model, each through its own InsertQuadriPoint
            // call.
            var InstPointList = new List<QuadriPoint>();

            foreach (var feature in SelectedPointFeatures)
            {
                var instPoint = new QuadriPoint(feature);
                instPoint.SetConvertedTeklaPoint(inputBasepoint);
                InstPointList.Add(instPoint);
                InstantiatedFeatures.Add(instPoint);
            }

            // The Model instance is not used further; the points insert themselves.
            if (buttonType == ButtonType.IMPORT)
            {
                var model = new Model();
                foreach (var inputPoint in InstPointList)
                    inputPoint.InsertQuadriPoint();
            }
        }

        /// <summary>
        /// Each multipoint feature is converted as a whole and listed once in InstantiatedFeatures.
        /// On IMPORT, every point in its QuadriPointList is inserted separately.
        /// </summary>
        public void ImportMultiPointFeatures(BasePoint inputBasepoint, ButtonType buttonType)
        {
            var InstMultiPointList = new List<QuadriMultiPoint>();

            foreach (var feature in SelectedMultiPoint)
            {
                var instMultiPoint = new QuadriMultiPoint(feature, inputBasepoint);
                InstMultiPointList.Add(instMultiPoint);
                InstantiatedFeatures.Add(instMultiPoint);
            }

            if (buttonType == ButtonType.IMPORT)
            {
                var model = new Model();
                foreach (var mulItem in InstMultiPointList)
                foreach (var inputPoint in mulItem.QuadriPointList)
                    inputPoint.InsertQuadriPoint();
            }
        }

        /// <summary>
        /// Gathers the alignments reachable from the tasks selected in this task's calculation
        /// basis, following collection tasks down to alignment design tasks.
        /// </summary>
        public List<Alignment> GetAllAlignmentsInTask(Task inputTask)
        {
            var outputList = new List<Alignment>();
            // The starting tasks are those selected in the input task's calculation basis query.
            var allTopTasks = inputTask.CalculationBasisQuery.SelectedTasks;
            // Collection tasks are looked up in the TOOLS task tree, because the selected entries
            // are matched to them by GUID below.
            var taskRoot = TaskConnectionManager.GetTasks(TaskCategories.TOOLS, false);
            var fileCollection = new List<Task>();
            // The application version decides whether collections are followed at all; the DLL
            // version is not used.
            TaskConnectionManager.VersionNumber(out var appVersion, out var dllVersion);

          

            // Only childless Collection tasks are gathered into fileCollection.
            GetCollectionLeafTasks(taskRoot.ChildTasks, fileCollection);
            GetAlignmentFromCollection(allTopTasks, fileCollection, appVersion, ref outputList);

            return outputList;
        }

        /// <summary>
        /// Adds the alignment of each AlignmentDesign task and recurses into the selection of each
        /// matching Collection task. The found alignments accumulate in outputList in traversal
        /// order.
        /// </summary>
        private void GetAlignmentFromCollection(List<Task> inputAllTopTasks, List<Task> allCollections,
            Version inputQuadriVersion, ref List<Alignment> outputList)
        {
            foreach (var topTask in inputAllTopTasks)
            {
                // ToolType is compared as an exact string.
                if (topTask.ToolType == "AlignmentDesign")
                {
                    try
                    {
                        outputList.Add(topTask.GetAlignment());
                        continue;
                    }
                    catch (Exception e)
                    {
                        // A failing alignment is only logged to the console and left out of the
                        // result.
                        Console.WriteLine("Failed to get alignment from task " + topTask.Name + ", with exception message: " + e.Message + "\n\n");
                        continue;
                    }
                   
                }

                // Collections are followed only when the application build number is at least
                // 30588. With older builds their alignments are not returned.
                if (topTask.ToolType == "Collection" && inputQuadriVersion.Build >= 30588)
                    foreach (var collection in allCollections)
                        if (topTask.GUID == collection.GUID)
                        {
                            // A GUID match that is not a CollectionTask is skipped.
                            var converted = collection as CollectionTask;
                            if (converted != null)
                            {
                                var selectedTasks = converted.SelectionQuery.SelectedTasks;
                                GetAlignmentFromCollection(selectedTasks, allCollections, inputQuadriVersion,
                                    ref outputList);
                            }
                        }
            }
        }

        //Merges feature attributes from calcbasisqueries ConverterFeatures. 
        private void MergeFeatureAttributes(List<Feature> inputFeatures, Task inputCurrentTask,
            List<Feature> allFeaturesList)
        {
            // A null input adds nothing to allFeaturesList. For the unclipped read this leads to
            // the "Could not find any features" error in the caller.
            if (inputFeatures == null) return;  //Return if output is null

            // Null-conditional access: a missing task or query leaves the features without extra
            // attributes instead of throwing.
            FeatureSet localOutputFeatures = inputCurrentTask?.CalculationBasisQuery?.ConvertedResultFeatures;

            for (int ifeat = 0; ifeat < inputFeatures.Count; ifeat++)
            {      
            int index;

            if (localOutputFeatures != null)
            {
            //Checks for feature id in the input task, if not -1: merges localOutPut and input feature dictionaries.
            index = ((List<Feature>)localOutputFeatures).FindIndex(e => e.Id == inputFeatures[ifeat].Id);
                    
                    // A feature with no counterpart in the converted results keeps only its own
                    // attributes.
                    if(index > -1) 
                    {
                        // Only attributes whose Key the input feature lacks are copied, so the
                        // feature's own values win on key clashes. The input Feature objects are
                        // changed in place.
                        inputFeatures[ifeat].Attributes.AddRange(((List<Feature>)localOutputFeatures)[index].Attributes.FindAll(e => !inputFeatures[ifeat].Attributes.Exists(a => a.Key == e.Key)));
                    }
            }
                // Every input feature is passed on, merged or not, in input order.
                allFeaturesList.Add(inputFeatures[ifeat]);
            }
        }

        /// <summary>
        /// Collects only Collection tasks without children. A Collection task that has children is
        /// searched below but not collected itself.
        /// </summary>
        private void GetCollectionLeafTasks(List<Task> inputList, List<Task> outputList)
        {
            // Any task with children is searched recursively, whatever its ToolType.
            foreach (var item in inputList)
                if (item.ChildTasks.Count != 0) GetCollectionLeafTasks(item.ChildTasks, outputList);
                else if (item.ToolType == "Collection")
                    outputList.Add(item);
        }

        /// <summary>
        /// Lists every brep in the open model. It is used so new lines, alignments and surfaces can
        /// be graphed against existing parts.
        /// </summary>
        public List<Brep> GetAllBrepsInModel()
        {
            var model = new Model();
            var allBreps = new List<Brep>();

            var modelItemSelector = model.GetModelObjectSelector()
                .GetAllObjectsWithType(ModelObject.ModelObjectEnum.BREP);
            // Also returns brep instances, not only the brep definitions.
            modelItemSelector.SelectInstances = true;

            while (modelItemSelector.MoveNext())
            {
                var thisBrep = modelItemSelector.Current as Brep;

                allBreps.Add(thisBrep);
            }

            return allBreps;
        }

        /// <summary>
        /// Unpacks one multi-geometry into QuadriFeatures and splits them: alignments go to
        /// validDesignCurveFeatures and all other parts to validOutputFeatures.
        /// </summary>
        private void ProcessMultiGeometry(NDAPI_MultiGeometry multiGeom, Feature noClipFeature, Task inputCurrentTask,
            Task.ClippingMode clippingMode,
            List<QuadriFeature> validOutputFeatures, List<QuadriFeature> validDesignCurveFeatures, List<string> err)
        {
            var outFeat = new List<QuadriFeature>();
            var errorLogs = new StringBuilder();
            // Both the feature list and the error log are filled through ref by the unpacker.
            QuadriMultiGeometry.UnpackMultiGeometry(multiGeom, noClipFeature, inputCurrentTask, clippingMode, ref outFeat,
                ref errorLogs);
            // The two filters are complements, so each unpacked feature lands in exactly one of
            // the lists.
            var allDesignCurveFeatures = outFeat.Where(e => e.QuadriType == QuadriType.ALIGNMENT).ToList();
            var allOutFeatures = outFeat.Where(e => !(e.QuadriType == QuadriType.ALIGNMENT)).ToList();

            validOutputFeatures.AddRange(allOutFeatures);
            validDesignCurveFeatures.AddRange(allDesignCurveFeatures);

            // One entry is added per call, and it is empty when unpacking logged nothing.
            err.Add(errorLogs.ToString());
        }


        /// <summary>
        /// Raises PropertyChanged with the given name when there are subscribers.
        /// </summary>
        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
