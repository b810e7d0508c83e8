/*
 * Holds the fixed strings and numbers the add-in shares: a task template name, attribute names
 * written to or read from features, utility network field names, type names for imported geometry
 * kinds, and keys for BIM entity data. All values are compile-time constants. C# copies them into
 * every place that uses them, so changing a value changes every key built from it. Some values
 * repeat under different names, so a lookup by value alone cannot tell which constant produced it.
 */
namespace TBCQuadri
{
  internal class Constants
  {
    /// <summary>
    /// Name of the task template; it is matched as text, so its exact spelling matters.
    /// </summary>
    internal const string TbcTaskTemplate = "Default Trimble Business Center";
    internal const string importFromQuadriText = "ImportFromQuadri";
    internal const int unnecessaryId = 0;
    /// <summary>
    /// Sentinel elevation for an undefined Z. As a const double it compares exactly, so an equality
    /// check matches only the value -999999 and not nearby results of arithmetic.
    /// </summary>
    internal const double QuadriUndefinedZValue = -999999;

    /// <summary>
    /// Attribute names used on features; their exact spelling and case form the key, for example
    /// "Material layer" with a lower-case l.
    /// </summary>
    internal const string QuadriProperties = "Quadri Properties";
    internal const string TBCTypeAttribute = "TBC Type";
    internal const string AuthoringApplicationAttribute = "Authoring Application";
    internal const string NameAttribute = "Name";
    internal const string LayerAttribute = "Layer";
    internal const string ColorAttribute = "Color";
    internal const string FeatureCodeAttribute = "Feature Code";
    internal const string FeatureDefinitionCodeAttribute = "Feature Definition Code";
    internal const string FeatureDefinitionNameAttribute = "Feature Definition Name";
    internal const string ClassificationAttribute = "Classification";
    internal const string MaterialAttribute = "Material";
    internal const string MaterialLayerAttribute = "Material layer";
    internal const string SurfaceTypeAttribute = "Surface Type";
    internal const string ToleranceAttribute = "Tolerance";
    /// <summary>
    /// Unlike most neighbouring names, this value is all upper case, so a case-sensitive comparison
    /// will not match "FeaturePhase".
    /// </summary>
    internal const string FeaturePhaseAttribute = "FEATUREPHASE";
    internal const string ExternalIDAttribute = "ExternalID";
    internal const string ProducedByTBC = "Produced by Trimble Business Center";    
    internal const string SurfaceNameAttribute = "Surface Name";
    internal const string DefaultFxlCategory = "Quadri";
    /// <summary>
    /// These two GUID attribute names differ in text and case, so they are separate keys and one
    /// cannot stand in for the other.
    /// </summary>
    internal const string FeatureGuidAttribute = "SOURCE_FEATURE_GUID";
    internal const string ReferentFeatureGuidAttribute = "featureGUID";
    internal const string ReferentStartExtentAttribute = "start extent";
    internal const string ReferentStartStationAttribute = "start station";
    /// <summary>
    /// Station keys written in camel case without spaces, unlike the spaced lower-case "start
    /// station" and "start extent" just above.
    /// </summary>
    internal const string ReferentStationAheadAttribute = "StationAhead";
    internal const string ReferentStationBackAttribute = "StationBack";
    internal const string ReferentIncreasingAttribute = "Increasing";

    /// <summary>
    /// Field names for utility networks, runs, nodes and pipes. UtilityName, UtilityMaterial and
    /// UtilityColor have the same values as NameAttribute, MaterialAttribute and ColorAttribute, so
    /// these pairs produce identical keys.
    /// </summary>
    internal const string UtilityNetworkName = "Network name";
    internal const string UtilityRunName = "Run name";
    internal const string UtilityStation = "Station";
    internal const string UtilityName = "Name";
    internal const string UtilityNodeSerialNo = "Node serial no";
    internal const string UtilityDescription = "Description";
    internal const string UtilityExisting = "Existing";
    internal const string UtilityPipeShapeType = "Pipe shape type";
    internal const string UtilityNodesType = "Node type";
    internal const string UtilitySiteImprovement = "Site improvement";
    internal const string UtilityType = "Utility type";
    internal const string UtilityDiameter = "Diameter";
    internal const string UtilityDiameterA = "Diameter A";
    internal const string UtilityDiameterB = "Diameter B";
    internal const string UtilityDiameterC = "Diameter C";
    internal const string UtilityDiameterD = "Diameter D";
    internal const string UtilityThickness = "Thickness";
    internal const string UtilityHeight = "Height";
    internal const string UtilityWidth = "Width";
    internal const string UtilityLength = "Length";
    internal const string UtilityMaterial = "Material";
    internal const string UtilityClass = "Class";
    internal const string UtilityColor = "Color";
    internal const string UtilityUnitCost = "Unit cost";
    internal const string UtilityUnitWeight = "Unit weight";
    internal const string UtilityUnitLength = "Unit length";
    internal const string UtilityStartNode = "Start node";
    internal const string UtilityStartNodeSerialNo = "Start node serial no";
    internal const string UtilityStartElevationType = "Start elevation type";
    internal const string UtilityStartElevation = "Start elevation";
    internal const string UtilityStartEndType = "Start end type";
    internal const string UtilityStartOffset = "Start offset";
    internal const string UtilityEndNode = "End node";
    internal const string UtilityEndNodeSerialNo = "End node serial no";
    internal const string UtilityEndElevationType = "End elevation type";
    internal const string UtilityEndElevation = "End elevation";
    internal const string UtilityEndEndType = "End end type";
    internal const string UtilityEndOffset = "End offset";
    internal const string UtilityEasting = "Easting";
    internal const string UtilityNorthing = "Northing";
    internal const string UtilityOrientation = "Orientation";
    internal const string UtilityRimElevation = "Rim elevation";
    internal const string UtilityInvertElevation = "Invert elevation";
    internal const string UtilityCenterlineElevation = "Centerline elevation";

    /// <summary>
    /// Type names for imported geometry kinds, one constant per kind, all sharing the same prefix.
    /// </summary>
    internal const string ImportPolyline = "NDAPI_Polyline";
    internal const string ImportTinSurface = "NDAPI_TinSurface";
    internal const string ImportMultiGeometry = "NDAPI_MultiGeometry";
    internal const string ImportBoundedSolid = "NDAPI_BoundedSolid";
    internal const string ImportExtrusionSolid = "NDAPI_ExtrusionSolid";
    internal const string ImportBoundedSurface = "NDAPI_BoundedSurface";
    internal const string ImportDesignCurve = "NDAPI_DesignCurve";
    internal const string ImportExtendedDesignCurve = "NDAPI_ExtendedDesignCurve";
    internal const string ImportLineString = "NDAPI_LineString";
    internal const string ImportCircle = "NDAPI_Circle";
    internal const string ImportArc3P = "NDAPI_Arc3P";
    internal const string ImportPoint = "NDAPI_Point";

    #region BIM info
    public const string BIMEntityGuid = "BIM_GUID";
    public const string BIMEntityName = "BIM_Name";
    public const string BIMEntityDescription = "BIM_Description";
    public const string BIMParentGuid = "BIM_ParentGUID";
    public const string BIMParentName = "BIM_ParentName";
    public const string BIMChildrenCount = "BIM_ChildrenCount";
    #endregion

  }
}
