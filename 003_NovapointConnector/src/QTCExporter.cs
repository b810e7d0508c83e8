/*
 * Exports the selected Tekla model objects as features into a Novapoint task. PerformExport drives
 * the run: it caches the model's user-property catalog, sorts the selection into parts, bolt
 * groups, reinforcement and control points, and opens custom parts and details into their children
 * while remembering each child's selected component. It then converts geometry relative to the
 * base point, builds attribute lists and creates the features in the task. The sorted lists, the
 * converted results and the child-to-component map are instance state reset at the start of each
 * run, so the steps must run in that order. Three bindable flags choose triangulated geometry,
 * color attributes and whether a conversion-rule session is used.
 */
using System;
using Exception = System.Exception;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using NovapointConnector.Class_Feature;
using NovapointConnector.Class_Feature.ExportClasses;
using Novapoint.Service.TaskConnector;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Datatype;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using static Cyvovo.Novapoint.Service.TaskType;
using TeklaBeam = Tekla.Structures.Model.Beam;
using TeklaModel = Tekla.Structures.Model.Model;
using TeklaObject = Tekla.Structures.Model.ModelObject;
using Vector3d = Tekla.Structures.Geometry3d.Vector;

namespace NovapointConnector
{
    /// <summary>
    /// Holds the selection and conversion state for one export and raises PropertyChanged for the
    /// three option flags so bindings can follow them.
    /// </summary>
    public class QTCExporter : INotifyPropertyChanged
    {
        public List<string> CurrentSelectionGUIDs { get; set; } = new List<string>();
        /// <summary>
        /// The objects to export; nothing in this class fills it, so the caller must set it before
        /// PerformExport.
        /// </summary>
        public List<TeklaObject> CurrentSelectionObjects { get; set; } = new List<TeklaObject>();
        public TeklaModel TeklaModel = new TeklaModel();
        public TreeViewContainer_Attributes TreeView_Attributes { get; set; } = new TreeViewContainer_Attributes();
        /// <summary>
        /// Conversion results, filled by ConvertSelectedParts and read by
        /// ExportSelectedTeklaObjects; each solid keeps its source object so attributes can be read
        /// from it later.
        /// </summary>
        public List<ConvertedBoundedSolid> ConvertedSolids = new List<ConvertedBoundedSolid>();
        public List<IMyRebarClass> ConvertedRebars = new List<IMyRebarClass>();
        public List<QuadriPoint> ConvertedPoints = new List<QuadriPoint>();
        public List<TeklaObject> ValidSelectedRebarObjects = new List<TeklaObject>();
        /// <summary>
        /// Copy of the model's user-property catalog, refilled on each export and passed to
        /// attribute extraction so UDA values can be formatted by their catalog type.
        /// </summary>
        public List<UserPropertyItem> CurrentModelUserProperties = new List<UserPropertyItem>();
        /// <summary>
        /// Maps every object found inside a selected custom part or detail to that selected
        /// top-level object, not its direct parent, so nested components share one key; used for
        /// COMPONENTGUID and to read attributes once per component.
        /// </summary>
        private Dictionary<TeklaObject, TeklaObject> ParentChildMap = new Dictionary<TeklaObject, TeklaObject>();
        readonly List<Part> SelectedParts = new List<Part>();
        readonly List<BoltGroup> SelectedBoltGroups = new List<BoltGroup>();

        /// <summary>
        /// Number of solids converted successfully in the last run; reset at the start of
        /// ConvertSelectedParts.
        /// </summary>
        public int SucceedCount;
        public int foundParts;
        /// <summary>
        /// Message for the caller after PerformExport; it can hold a warning even when the export
        /// returns true.
        /// </summary>
        public string ErrorMessage = "";
        private bool _showConversionRules;
        private bool _useColors;
        private bool _useTriangulation;

        /// <summary>
        /// Each setter raises PropertyChanged with the property name, even when the value is
        /// unchanged.
        /// </summary>
        public bool UseColors {
            get { return _useColors; }
            set { _useColors = value; OnPropertyChanged("UseColors"); }
        }
        public bool ShowConversionRules {
            get { return _showConversionRules; }
            set { _showConversionRules = value; OnPropertyChanged("ShowConversionRules"); }
        }
        public bool UseTriangulation {
            get { return _useTriangulation; }
            set { _useTriangulation = value; OnPropertyChanged("UseTriangulation"); }
        }

        /// <summary>
        /// Performs the export of the current selection of model objects.
        /// </summary>
        public bool PerformExport(Task currentTaskInput, BasePoint inputBasepoint, IProgress<string> progress) {
            // Per-run lists are reset here; ConvertedPoints must be cleared before
            // SetSelectionLists because that method adds selected control points before conversion
            // starts.
            ErrorMessage = "";
            SelectedParts.Clear();
            SelectedBoltGroups.Clear();
            ConvertedPoints.Clear();
            ValidSelectedRebarObjects.Clear();
            ParentChildMap.Clear();

            //Save current user properties in the model for reference.
            try {
                // The catalog is copied into a list because the enumerator can only be walked once
                // and the items are needed for every exported object.
                var enumerator = new CatalogHandler().GetUserPropertyItems();
                CurrentModelUserProperties.Clear();
                while (enumerator.MoveNext()) {
                    CurrentModelUserProperties.Add(enumerator.Current);
                }
            } catch {
                // This warning is appended, but a later failure in SetSelectionLists or in the
                // export assigns ErrorMessage and replaces it.
                ErrorMessage += "Failed to retrieve to UDA reference catalog from the model database. This may cause certain UDAs to be exported with the wrong format.\n";
            }

            //Convert all geometry
            if (!SetSelectionLists(inputBasepoint, out string error)) {
                ErrorMessage = error;
                return false;
            }

            // A false result here leaves ErrorMessage as it was, with no message of its own.
            if (!ConvertSelectedParts(inputBasepoint, UseTriangulation, progress)) {
                return false; //no objects were converted
            }
            // Only the leaf attributes checked in the tree are exported; their target and data
            // types decide which objects receive them.
            List<IAttribute> validGlobalAttributes = TreeView_Attributes.GetAllSelectedBottomAttributes();
            //Perform the different exports
            if (!ExportSelectedTeklaObjects(currentTaskInput, validGlobalAttributes, progress, out error)) {
                ErrorMessage = error;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets all lists before export. If unable to find any valid model objects, the method returns false.
        /// </summary>
        private bool SetSelectionLists(BasePoint inputBasepoint, out string error) {
            // Sorts each selected object by type. Parts are tested first; custom parts and details
            // are opened into their children; control points are converted at once; the listed
            // reinforcement types are kept for conversion; bolt groups are kept only when their
            // Bolt flag is set. Any other type is skipped without a message.
            error = "";
            foreach (TeklaObject modelObject in CurrentSelectionObjects) {
                if (modelObject is Part part) {
                    SelectedParts.Add(part);
                }
                else if (modelObject is CustomPart || modelObject is Detail) {
                    SplitToPieces(modelObject, modelObject, inputBasepoint);
                }
                else if (modelObject is ControlPoint point) {
                    ConvertedPoints.Add(new QuadriPoint(point, inputBasepoint));
                }
                else if (modelObject is RebarGroup || modelObject is RebarMesh || modelObject is SingleRebar || modelObject is RebarSet || modelObject is CircleRebarGroup || modelObject is RebarStrand || modelObject is CurvedRebarGroup) {
                    ValidSelectedRebarObjects.Add(modelObject);
                }
                else if (modelObject is BoltGroup boltGroup) {
                    if (boltGroup.Bolt) {
                        SelectedBoltGroups.Add(boltGroup);
                    }
                }

            }
            // A selection holding only, say, a weld and a bolt group whose Bolt flag is false
            // leaves all four lists empty, so the sum is 0 and the export stops here.
            if (ConvertedPoints.Count + SelectedParts.Count + SelectedBoltGroups.Count + ValidSelectedRebarObjects.Count == 0) {
                error = "No valid model objects selected. Nothing exported to the Quadri Model.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks a component's children recursively while passing the object the user selected as
        /// masterParent, so every nested child maps to that same object. Control points inside
        /// components are not collected here.
        /// </summary>
        private void SplitToPieces(TeklaObject masterParent, TeklaObject modelObject, BasePoint inputBasepoint) {
            foreach (TeklaObject child in modelObject.GetChildren()) {
                // Dictionary.Add needs each child to be mapped once; a child met a second time
                // raises an ArgumentException.
                ParentChildMap.Add(child, masterParent);
                if (child is Part part) {
                    SelectedParts.Add(part);
                }
                else if (child is RebarGroup || child is RebarMesh || child is SingleRebar || child is RebarSet || child is RebarStrand || child is CurvedRebarGroup || child is CircleRebarGroup) {
                    ValidSelectedRebarObjects.Add(child);
                }
                else if (child is CustomPart || child is Detail) {
                    SplitToPieces(masterParent, child, inputBasepoint);
                }
                else if (child is BoltGroup boltGroup) {
                    if (boltGroup.Bolt) {
                        SelectedBoltGroups.Add(boltGroup);
                    }
                }
            }
        }
        /// <summary>
        /// Converts the selected parts, bolt groups and reinforcement objects to export geometry.
        /// Beams tagged as points are converted to points.
        /// </summary>
        private bool ConvertSelectedParts(BasePoint inputBasepoint, bool useTriangulation, IProgress<string> progress) {
            ConvertedSolids.Clear();
            ConvertedRebars.Clear();
            // Progress runs over parts, bolt groups and reinforcement; e.g. 3 parts, 1 bolt group
            // and 2 rebars give steps 1 to 6. A beam turned into a point still uses its step.
            int step = 1;
            int maxSteps = SelectedParts.Count + SelectedBoltGroups.Count + ValidSelectedRebarObjects.Count;
            List<TeklaBeam> convertedBeamsAsPoints = new List<TeklaBeam>();
            SucceedCount = 0;

            //Convert parts
            foreach (Part part in SelectedParts) {
                progress.Report($"Converting Tekla geometry {step} of {maxSteps}");
                step++;
                if (part != null) {
                    string attributeValue = "";
                    // GetUserProperty returns false when the tag is not set on the part, and the
                    // part is then converted as a solid.
                    if (part.GetUserProperty(CommonStrings.QTC_TAG_NAME, ref attributeValue)) {
                        // Only beams are turned into points; any other part with the same tag
                        // value still goes on to become a solid.
                        if (attributeValue == QuadriType.POINT.ToString() && part is TeklaBeam beam) {
                            convertedBeamsAsPoints.Add(beam);
                            continue;
                        }
                    }
                    // AddToConvertedSolids ignores a null solid, so a part without geometry only
                    // counts toward the progress steps.
                    Solid solid = part.GetSolid();
                    AddToConvertedSolids(solid, useTriangulation, inputBasepoint, part);
                }
            }

            //Convert bolts
            foreach (BoltGroup boltGroup in SelectedBoltGroups) {
                progress.Report($"Converting Tekla geometry {step} of {maxSteps}");
                step++;
                if (boltGroup != null) {
                    Solid solid = boltGroup.GetSolid(true);
                    AddToConvertedSolids(solid, useTriangulation, inputBasepoint, boltGroup);
                }
            }
            //convert beams assigned with points
            foreach (TeklaBeam beam in convertedBeamsAsPoints) {
                // Points from tagged beams are added after those collected from the selection, and
                // they are not counted in SucceedCount.
                QuadriPoint qtcPoint = new QuadriPoint(beam, inputBasepoint);
                ConvertedPoints.Add(qtcPoint);
            }

            foreach (TeklaObject rebar in ValidSelectedRebarObjects) {
                progress.Report($"Converting Tekla geometry {step} of {maxSteps}");
                step++;
                // The type checks are separate ifs rather than else-ifs; an object matching none
                // of them adds nothing but has still used a progress step.
                if (rebar is SingleRebar SingleRebar) {
                    MySingleRebar MyRebarObject = new MySingleRebar(SingleRebar);
                    MyRebarObject.ConvertMyRebar(inputBasepoint);
                    ConvertedRebars.Add(MyRebarObject);
                }
                if (rebar is RebarMesh rebarMesh) {
                    MyRebarMesh MyRebarObject = new MyRebarMesh(rebarMesh);
                    MyRebarObject.ConvertMyRebar(inputBasepoint);
                    ConvertedRebars.Add(MyRebarObject);
                }
                if (rebar is RebarGroup rebarGroup) {
                    MyRebarGroup MyRebarObject = new MyRebarGroup(rebarGroup);
                    MyRebarObject.ConvertMyRebar(inputBasepoint);
                    ConvertedRebars.Add(MyRebarObject);
                }
                if (rebar is RebarSet rebarSet) {
                    // A rebar set is replaced by its single-rebar members, each converted on its
                    // own; members of any other reinforcement type are skipped.
                    ModelObjectEnumerator enumerator = rebarSet.GetReinforcements();
                    List<SingleRebar> reinforcementsSubsetOfRebarSet = new List<SingleRebar>();
                    while (enumerator.MoveNext()) {
                        if (enumerator.Current is SingleRebar reinforcement) {
                            reinforcementsSubsetOfRebarSet.Add(reinforcement);
                        }
                    }
                    foreach (SingleRebar reinforcement in reinforcementsSubsetOfRebarSet) {
                        MySingleRebar MyRebarObject = new MySingleRebar(reinforcement);
                        MyRebarObject.ConvertMyRebar(inputBasepoint);
                        ConvertedRebars.Add(MyRebarObject);
                    }
                }

                if (rebar is CircleRebarGroup circleRebarGroup) {
                    MyCircleRebarGroup MyRebarObject = new MyCircleRebarGroup(circleRebarGroup);
                    MyRebarObject.ConvertMyRebar(inputBasepoint);
                    ConvertedRebars.Add(MyRebarObject);
                }

                if (rebar is CurvedRebarGroup curvedRebarGroup) {
                    MyCurvedRebarGroup MyRebarObject = new MyCurvedRebarGroup(curvedRebarGroup);
                    MyRebarObject.ConvertMyRebar(inputBasepoint);
                    ConvertedRebars.Add(MyRebarObject);
                }

                if (rebar is RebarStrand rebarStrand) {
                    MyRebarStrand MyRebarObject = new MyRebarStrand(rebarStrand);
                    MyRebarObject.ConvertMyRebar(inputBasepoint);
                    ConvertedRebars.Add(MyRebarObject);
                }
            }
            // True is returned once the loops finish, even when no solid could be converted.
            return true;
        }
        /// <summary>
        /// Returns a new, empty collection on each call.
        /// </summary>
        public ObservableCollection<TrvItem_Attribute> SetUDAsInTree() {
            ObservableCollection<TrvItem_Attribute> userDefinedAttributeItems = new ObservableCollection<TrvItem_Attribute>();
            return userDefinedAttributeItems;
        }
        /// <summary>
        /// Builds the PART, BOLT and REBAR categories of the attribute tree from the global
        /// attribute file and checks the default items. Call it once per tree, because each call
        /// adds three more categories.
        /// </summary>
        public void SetGlobalAttributesInTree(out string error) {
            error = "";
            ObservableCollection<TrvItem_Attribute> globalAttributeItems = new ObservableCollection<TrvItem_Attribute>();
            TeklaModel model = new TeklaModel();
            model.GetInfo();
            List<string> globalAttributesAsFileFormat = new List<string>();
            string innerExMessage = ""; 
            try {
                // If loading throws, error is set and the method goes on with the empty list, so
                // the three categories are still added but hold no attributes.
                globalAttributesAsFileFormat = OperationsFiles.LoadGlobalContentAttributesAsList(out innerExMessage);
            }
            catch (Exception ex) {
                error = $"{ex.Message}\n\nInner exception: {innerExMessage}";
            }

            List<MyGlobalAttribute> allExternalAttributes = OperationsAttributes.InstantiateAttributesFromFile(globalAttributesAsFileFormat);
            List<string> partAttributeNames = OperationsAttributes.GetAttributes(globalAttributesAsFileFormat, SupportedAttributeTarget.PART.ToString());
            List<string> boltAttributeNames = OperationsAttributes.GetAttributes(globalAttributesAsFileFormat, SupportedAttributeTarget.BOLT.ToString());
            List<string> rebarAttributeNames = OperationsAttributes.GetAttributes(globalAttributesAsFileFormat, SupportedAttributeTarget.REBAR.ToString());

            List<IAttribute> partAttributes = new List<IAttribute>();
            // Attributes are matched by name for each target; if two definitions share a name
            // listed under PART, both are added to the PART category.
            foreach (string name in partAttributeNames) partAttributes.AddRange(allExternalAttributes.Where(atr => name == atr.Name).ToList());
            List<IAttribute> boltAttributes = new List<IAttribute>();
            foreach (string name in boltAttributeNames) boltAttributes.AddRange(allExternalAttributes.Where(atr => name == atr.Name).ToList());
            List<IAttribute> rebarAttributes = new List<IAttribute>();
            foreach (string name in rebarAttributeNames) rebarAttributes.AddRange(allExternalAttributes.Where(atr => name == atr.Name).ToList());
            //Create trvItem for each GlobalAttribute and add to global list
            TrvItem_Attribute systemAttributesPartCategory;
            TrvItem_Attribute systemAttributesBoltCategory;
            TrvItem_Attribute systemAttributesRebarCategory;

            //Part categories
            systemAttributesPartCategory = new TrvItem_Attribute(SupportedAttributeTarget.PART.ToString(), partAttributes, TreeView_Attributes.SystemAttributeParent, SupportedAttributeTarget.PART.ToString());
            // Marked as top parents so each category acts as the root of its group under the
            // system attribute parent.
            systemAttributesPartCategory.IsTopParent = true;
            //Bolt categories
            systemAttributesBoltCategory = new TrvItem_Attribute(SupportedAttributeTarget.BOLT.ToString(), boltAttributes, TreeView_Attributes.SystemAttributeParent, SupportedAttributeTarget.BOLT.ToString());
            systemAttributesBoltCategory.IsTopParent = true;
            //Rebar categories
            systemAttributesRebarCategory = new TrvItem_Attribute(SupportedAttributeTarget.REBAR.ToString(), rebarAttributes, TreeView_Attributes.SystemAttributeParent, SupportedAttributeTarget.REBAR.ToString());
            systemAttributesRebarCategory.IsTopParent = true;

            TreeView_Attributes.AddSystemCategory(systemAttributesPartCategory);
            TreeView_Attributes.AddSystemCategory(systemAttributesBoltCategory);
            TreeView_Attributes.AddSystemCategory(systemAttributesRebarCategory);
            // Runs after all three categories are added so the default checks can reach items in
            // any of them.
            TreeView_Attributes.CheckDefaultItems();
        }
        /// <summary>
        /// Deletes the task's existing features, builds one feature list from solids, rebars and
        /// points with their attributes, and creates them in the task. If ShowConversionRules is
        /// set, features go through a session one by one and the rule editor opens afterwards.
        /// Returns false with a message when the task is locked or deletion or creation throws.
        /// </summary>
        private bool ExportSelectedTeklaObjects(Task inputTask, List<IAttribute> inputGlobalAttributes, IProgress<string> progress, out string error) {
            error = "";

            List<IAttribute> validRebarGlobalAttributes = new List<IAttribute>();
            List<IAttribute> validPartGlobalAttributes = new List<IAttribute>();
            List<IAttribute> validBoltGlobalAttributes = new List<IAttribute>();
            List<IAttribute> validUDAsForExport = new List<IAttribute>();
            // With no checked attributes every list stays empty, and objects get only
            // COMPONENTGUID and COLOR. UDAs are collected across all targets by their variable
            // type, apart from the target split.
            if (inputGlobalAttributes.Count != 0) {
                validRebarGlobalAttributes = inputGlobalAttributes.Where(e => e.TargetType == SupportedAttributeTarget.REBAR.ToString()).ToList();
                validPartGlobalAttributes = inputGlobalAttributes.Where(e => e.TargetType == SupportedAttributeTarget.PART.ToString()).ToList();
                validBoltGlobalAttributes = inputGlobalAttributes.Where(e => e.TargetType == SupportedAttributeTarget.BOLT.ToString()).ToList();
                validUDAsForExport = inputGlobalAttributes.Where(e => e.VariableType == AttributeLegacy.UDA.ToString()).ToList();
            }

            // Each attribute group is split by data type (float, integer, character), giving
            // twelve lists in all, so extraction can read every value with the matching Tekla
            // call.
            ArrayList validGlobalUDADoubles = OperationsAttributes.GetAttributesOfType(validUDAsForExport, AttributeDataType.FLOAT);
            ArrayList validGlobalUDAints = OperationsAttributes.GetAttributesOfType(validUDAsForExport, AttributeDataType.INTEGER);
            ArrayList validGlobalUDAstrings = OperationsAttributes.GetAttributesOfType(validUDAsForExport, AttributeDataType.CHARACTER);
            ArrayList validBoltGlobalAttributesDoubles = OperationsAttributes.GetAttributesOfType(validBoltGlobalAttributes, AttributeDataType.FLOAT);
            ArrayList validBoltGlobalAttributesInts = OperationsAttributes.GetAttributesOfType(validBoltGlobalAttributes, AttributeDataType.INTEGER);
            ArrayList validBoltGlobalAttributesStrings = OperationsAttributes.GetAttributesOfType(validBoltGlobalAttributes, AttributeDataType.CHARACTER);
            ArrayList validPartGlobalAttributesDoubles = OperationsAttributes.GetAttributesOfType(validPartGlobalAttributes, AttributeDataType.FLOAT);
            ArrayList validPartGlobalAttributesInts = OperationsAttributes.GetAttributesOfType(validPartGlobalAttributes, AttributeDataType.INTEGER);
            ArrayList validPartGlobalAttributesStrings = OperationsAttributes.GetAttributesOfType(validPartGlobalAttributes, AttributeDataType.CHARACTER);
            ArrayList validRebarGlobalAttributesDoubles = OperationsAttributes.GetAttributesOfType(validRebarGlobalAttributes, AttributeDataType.FLOAT);
            ArrayList validRebarGlobalAttributesInts = OperationsAttributes.GetAttributesOfType(validRebarGlobalAttributes, AttributeDataType.INTEGER);
            ArrayList validRebarGlobalAttributesStrings = OperationsAttributes.GetAttributesOfType(validRebarGlobalAttributes, AttributeDataType.CHARACTER);
            //convert
            string report = "";

            //First: Delete current task features
            report = "Deleting current task features..";
            progress.Report(report);
            try {
                // Deletion goes ahead only when the reservation status is neither ReservedByOther
                // nor NotReserved; either of those is reported as a locked task.
                if (inputTask.Status != ReservationStatus.ReservedByOther && inputTask.Status != ReservationStatus.NotReserved) {
                    // The old features are removed before any new ones are built, so a later
                    // failure leaves the task without features.
                    inputTask.Delete(Task.DeleteMode.Features);
                }
                else {
                    error = $"Task \"{inputTask.Name}\" is locked. Unable to perform export.";
                    return false;
                }
            }
            catch (Exception ex) {
                error = $"Error when attempting to delete task content: {ex.Message}";
                return false;
            }

            //Second: perform export
            report = "Processing attributes..";
            progress.Report(report);
            List<Feature> featuresToCreate = new List<Feature>();

            
            // Shared by solids and rebars so that only the first object of each component gets
            // that component's full attribute set.
            List<TeklaObject> attributesCheckedForComponent = new List<TeklaObject>();
            //First the converted solids. The attributes are extracted from the teklaObject here and applied. 
            foreach (ConvertedBoundedSolid convertedSolid in ConvertedSolids) {
                // Bolt solids take the BOLT attribute lists and every other solid takes the PART
                // lists; the UDA lists are the same for both.
                if (convertedSolid.TeklaObject is BoltGroup) {
                    var validAttributes = GetValidAttributes(attributesCheckedForComponent, convertedSolid.TeklaObject, validGlobalUDADoubles, validGlobalUDAints, validGlobalUDAstrings, validBoltGlobalAttributesDoubles, validBoltGlobalAttributesInts, validBoltGlobalAttributesStrings, validBoltGlobalAttributes, validUDAsForExport);
                    featuresToCreate.Add(GeometryHandler.CreateNTCFeature(convertedSolid, validAttributes));
                }
                else {
                    var validAttributes = GetValidAttributes(attributesCheckedForComponent, convertedSolid.TeklaObject, validGlobalUDADoubles, validGlobalUDAints, validGlobalUDAstrings, validPartGlobalAttributesDoubles, validPartGlobalAttributesInts, validPartGlobalAttributesStrings, validPartGlobalAttributes, validUDAsForExport);
                    featuresToCreate.Add(GeometryHandler.CreateNTCFeature(convertedSolid, validAttributes));
                }
            }

            //Then the converted rebars
            foreach (IMyRebarClass rebar in ConvertedRebars) {
                //There might only be one geometry in ConvertedGeometry if the rebar is not a rebarset. But if we find that the modelObject is a rebarset, it means we need 
                //to iterate through the rebar set to get the actual geometries.
                if (rebar.GetRebar() is RebarSet rebarSet) {
                    //get the child rebars
                    ModelObjectEnumerator enumerator = rebarSet.GetChildren();
                    // For a rebar set, attributes are looked up for each child, and each child
                    // gets features built from the same ConvertedGeometry of the set.
                    List <TeklaObject> rebars = new List<TeklaObject>();
                    while (enumerator.MoveNext()) {
                        rebars.Add(enumerator.Current);
                    }
                    foreach (TeklaObject rebarObject in rebars) {
                        var validAttributes = GetValidAttributes(attributesCheckedForComponent, rebarObject, validGlobalUDADoubles, validGlobalUDAints, validGlobalUDAstrings, validRebarGlobalAttributesDoubles, validRebarGlobalAttributesInts, validRebarGlobalAttributesStrings, validRebarGlobalAttributes, validUDAsForExport);
                        featuresToCreate.AddRange(GeometryHandler.CreateNTCFeatureFromRebar(rebar.ConvertedGeometry, validAttributes));
                    }
                }
                else {
                    var validAttributes = GetValidAttributes(attributesCheckedForComponent, rebar.GetRebar(), validGlobalUDADoubles, validGlobalUDAints, validGlobalUDAstrings, validRebarGlobalAttributesDoubles, validRebarGlobalAttributesInts, validRebarGlobalAttributesStrings, validRebarGlobalAttributes, validUDAsForExport);
                    featuresToCreate.AddRange(GeometryHandler.CreateNTCFeatureFromRebar(rebar.ConvertedGeometry, validAttributes));
                }
            }
            //Then converted points
            foreach (QuadriPoint qtcPoint in ConvertedPoints) {
                // A point without a mapped component leaves parent null, and AddComponentGUID then
                // adds nothing.
                ParentChildMap.TryGetValue(qtcPoint.ControlPoint, out TeklaObject parent);
                Feature pointFeature = GeometryHandler.CreateNTCFeatureFromPoint(qtcPoint);
                AddComponentGUID(pointFeature.Attributes, parent);
                featuresToCreate.Add(pointFeature);
            }

            //Only if enabled: Start a session for each feature export. Enables user to set rules for each export, but is slow.
            Session session = null;
            // With a session each feature is created on its own through the session; without it
            // features are sent in batches, which is faster.
            if (ShowConversionRules) {
                session = new Session();
                session.StartSession(inputTask);
            }

            report = "Performing export..";
            progress.Report(report);
            try {
                int unitCount = 0;
                int totalExported = 0;
                // For 450 features in batch mode, batches of 200, 200 and 50 are sent, reporting
                // 200/450, 400/450 and 450/450.
                int maxFeatures = featuresToCreate.Count;
                List<Feature> featuresChunk = new List<Feature>();
                foreach (Feature currentFeature in featuresToCreate) {
                    if (session != null) {
                            inputTask.CreateFeature(session, currentFeature);
                            unitCount++;
                            // In session mode progress is reported every 200 features, and the
                            // last partial group gets no report of its own.
                            if (unitCount == 200) {
                                totalExported += unitCount;
                                report = $"{totalExported}/{maxFeatures} Feature(s) exported to Quadri. Please wait..";
                                progress.Report(report);
                                unitCount = 0;
                        }
                    }
                    else {
                        // When the batch already holds 199, the current feature is added to make
                        // 200 and the full batch is sent at once, then a new list is started.
                        if (featuresChunk.Count == 199) {
                            featuresChunk.Add(currentFeature);
                            unitCount++;
                            totalExported += unitCount;
                            inputTask.CreateMultiFeatures(featuresChunk);
                            featuresChunk = new List<Feature>();
                            unitCount = 0;
                            report = $"{totalExported}/{maxFeatures} Feature(s) exported to Quadri. Please wait..";
                            progress.Report(report);
                        }
                        else {
                            featuresChunk.Add(currentFeature);
                            unitCount++;
                        }
                    }
                }
                // Sends the remaining partial batch; in session mode the list stays empty, so this
                // is skipped.
                if (featuresChunk.Count != 0) {
                    totalExported += unitCount;
                    inputTask.CreateMultiFeatures(featuresChunk);
                    report = $"{totalExported}/{maxFeatures} Feature(s) exported to Quadri. Please wait..";
                    progress.Report(report);
                }
            }
            catch (Exception ex) {
                // Features created before the failure stay in the task; the session is ended if
                // one was started, and false is returned either way.
                error = $"Unexpected error when creating task features. \nException: {ex.Message}";
                try {
                    if (session != null) {
                        session.EndSession();
                    }
                }
                catch {
                    return false;
                }
                return false;
            }

            try {
                if (ShowConversionRules) {
                    // The editor is opened only after every feature has been created in the
                    // session.
                    session.ShowConversionRuleEditor();
                }
            }
            catch (Exception ex) {
                if (ShowConversionRules && session == null) {
                    error = $"Session object is null when attempting to show the Conversion rule editor. \nException message: {ex.Message}";
                    return false;
                }
                // After an editor failure the session is ended; if that succeeds, the method goes
                // on and still returns true.
                try {
                    if (session != null) {
                        session.EndSession();
                    }
                }
                catch (Exception exc) {
                    error = $"ERROR: Unexpected error when ending session after attempting to show the Conversion rule editor. \nException message: {exc.Message}";
                    return false;
                }
            }

            // Any failure when ending the session is ignored, and true is returned either way.
            try {
                if (session != null) {
                    session.EndSession();
                }
            }
            catch {
                return true;
            }
            return true;
        }
        /// <summary>
        /// Returns the attribute pairs for one object. The first object of a component gets the
        /// attributes read from the component itself, and later members of the same component get
        /// an empty list; objects outside components always get their own attributes. COMPONENTGUID
        /// and COLOR are then added in both cases.
        /// </summary>
        private List<KeyValuePair<string, string>> GetValidAttributes(List<TeklaObject> attributesAddedForComponent, TeklaObject modelObject, ArrayList udaDoubles, ArrayList udaInts, ArrayList udaStrings, ArrayList partDoubles, ArrayList partInts, ArrayList partStrings, List<IAttribute> targetTypePart, List<IAttribute> targetTypeUDA) {
            bool notPreviouslyChecked = true;
            // TryGetValue leaves parent null for objects that were selected directly.
            ParentChildMap.TryGetValue(modelObject, out TeklaObject parent);
            if (parent != null) {
                // e.g. a detail with three plates: the first plate records the detail and receives
                // its attributes, the other two receive only COMPONENTGUID and COLOR.
                if (attributesAddedForComponent.Contains(parent)) {
                    notPreviouslyChecked = false;
                }
                else {
                    attributesAddedForComponent.Add(parent);
                    notPreviouslyChecked = true;
                }
            }
            // Attributes are read from the component when there is one, so all its pieces are
            // described by one set of values.
            List<KeyValuePair<string, string>> validGlobalAttributes = notPreviouslyChecked ? GetModelObjectAttributes.GetAllGlobalAttributes(partDoubles, partInts, partStrings, udaDoubles, udaInts, udaStrings, targetTypePart, targetTypeUDA, parent ?? modelObject, CurrentModelUserProperties) : new List<KeyValuePair<string, string>>();

            //For these model objects, there is no information to extract from the Tekla model.
            //We only add the default attributes based on their additional type.
            if (notPreviouslyChecked && parent != null) {
                if (parent is CustomPart) {
                    // VIPSSURFACENAME takes the component's name, with "?" when the name is null.
                    validGlobalAttributes.Add(new KeyValuePair<string, string>("VIPSSURFACENAME", ((CustomPart)parent).Name ?? "?"));
                }
                else if (parent is Detail) {
                    validGlobalAttributes.Add(new KeyValuePair<string, string>("VIPSSURFACENAME", ((Detail)parent).Name ?? "?"));
                }
                else {
                    KeyValuePair<string, string> nameAsValidAttribute = validGlobalAttributes.FirstOrDefault(a => a.Key.Equals("Name", StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrEmpty(nameAsValidAttribute.Value)) {
                        validGlobalAttributes.Add(new KeyValuePair<string, string>("VIPSSURFACENAME", nameAsValidAttribute.Value));
                    }
                }
            }
            //Get the name attribute pair for bolt groups.
            else if (notPreviouslyChecked && modelObject is BoltGroup) {
                // A bolt group outside a component gets VIPSSURFACENAME only when its own Name
                // attribute was exported and is not empty; the key is matched without regard to
                // case.
                KeyValuePair<string, string> nameAsValidAttribute = validGlobalAttributes.FirstOrDefault(a => a.Key.Equals("Name", StringComparison.OrdinalIgnoreCase));

                if (!string.IsNullOrEmpty(nameAsValidAttribute.Value)) {
                    validGlobalAttributes.Add(new KeyValuePair<string, string>("VIPSSURFACENAME", nameAsValidAttribute.Value));
                }
                
            }
            // Added after the branches above, so even component members with an otherwise empty
            // list still carry the component GUID and their color.
            AddComponentGUID(validGlobalAttributes, parent);
            // The color comes from the object itself, not its component, so pieces of one
            // component can differ.
            AddColor(modelObject, validGlobalAttributes);
            return validGlobalAttributes;
        }
        /// <summary>
        /// Adds the object's color in the model view as a COLOR attribute.
        /// </summary>
        private void AddColor(TeklaObject modelObject, List<KeyValuePair<string, string>> validGlobalAttributes) {
            //If no coloring should be applied, just return.
            if (!UseColors) return;

            int RedIntValue;
            int GreenIntValue;
            int BlueIntValue;
            int AlphaIntValue;
            int QuadriColor;
            Color NTCColor = new Color();
            // When no representation color is returned, no COLOR pair is added.
            if (ModelObjectVisualization.GetRepresentation(modelObject, ref NTCColor)) {
                // Each channel is scaled from 0 to 1 up to 0 to 255, cut off at the decimal point
                // and clamped to that range.
                RedIntValue = (int)(NTCColor.Red * 255);
                if (RedIntValue < 0) {
                    RedIntValue = 0;
                }
                if (RedIntValue > 255) {
                    RedIntValue = 255;
                }
                GreenIntValue = (int)(NTCColor.Green * 255);
                if (GreenIntValue < 0) {
                    GreenIntValue = 0;
                }
                if (GreenIntValue > 255) {
                    GreenIntValue = 255;
                }
                BlueIntValue = (int)(NTCColor.Blue * 255);
                if (BlueIntValue < 0) {
                    BlueIntValue = 0;
                }
                if (BlueIntValue > 255) {
                    BlueIntValue = 255;
                }
                AlphaIntValue = (int)(NTCColor.Transparency * 255);
                if (AlphaIntValue < 0) {
                    AlphaIntValue = 0;
                }
                if (AlphaIntValue > 255) {
                    AlphaIntValue = 255;
                }
                // Packs the channels as alpha, red, green, blue; e.g. red 1.0, green 0.5, blue 0,
                // transparency 0 gives 0, 255, 127, 0, which is 16744192. An alpha of 128 or more
                // sets the sign bit, so the string is negative.
                QuadriColor = (AlphaIntValue << 24) | (RedIntValue << 16) | (GreenIntValue << 8) | BlueIntValue;
                validGlobalAttributes.Add(new KeyValuePair<string, string>("COLOR", QuadriColor.ToString()));
            }


        }
        private void AddComponentGUID(List<KeyValuePair<string, string>> validAttributes, TeklaObject parent) {
            // Does nothing for a null list or for objects without a component.
            if (validAttributes == null) return;

            if (parent != null && parent.Identifier != null) {
                validAttributes.Add(new KeyValuePair<string, string>("COMPONENTGUID", parent.Identifier.GUID.ToString()));
            }
        }
        private void AddToConvertedSolids(Solid solid, bool useTriangulation, BasePoint inputBasepoint, TeklaObject modelObject) {
            // A null solid is skipped without counting it in SucceedCount.
            if (solid == null) return;

            Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSolid convertedBoundedSolid = new Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSolid();
            Cyvovo.Novapoint.Service.Geometry.NDAPI_TinSurface convertedTinSurface = new Cyvovo.Novapoint.Service.Geometry.NDAPI_TinSurface();
            List<Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface> convertedBounderSurfaces = new List<Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface>();

            bool successfulConversion = false;
            // Triangulation gives one TIN surface as the boundary; otherwise the solid's faces
            // become a list of bounded surfaces.
            if (useTriangulation) {
                successfulConversion = GeometryHandler.GetSolidBoundaryAsTinSurfaces(solid, inputBasepoint, out convertedTinSurface);
            }
            else {
                successfulConversion = GeometryHandler.GetSolidBoundaryAsBoundedSurfaces(solid, inputBasepoint, out convertedBounderSurfaces);
            }

            if (successfulConversion) {
                // In triangulated mode the surface list is still empty, so this adds nothing and
                // only the TIN surface is added below.
                convertedBounderSurfaces.ForEach(e => convertedBoundedSolid.AddBoundary(e));
                if (useTriangulation) {
                    convertedBoundedSolid.AddBoundary(convertedTinSurface);
                    ConvertedBoundedSolid convBoundedSolid = new ConvertedBoundedSolid(modelObject, convertedBoundedSolid);
                    ConvertedSolids.Add(convBoundedSolid);
                }
                else {
                    ConvertedBoundedSolid convBoundedSolid = new ConvertedBoundedSolid(modelObject, convertedBoundedSolid);
                    ConvertedSolids.Add(convBoundedSolid);
                }
                // Counted only when the boundary conversion reports success; failed solids are
                // dropped without a message.
                SucceedCount++;
            }
        }

        private void OnPropertyChanged(string prop) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
