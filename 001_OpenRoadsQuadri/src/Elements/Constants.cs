/*
 * Holds fixed display headings for the export tree and default flags; ExportedElements names its
 * groups with these headings and passes IsOtherElementSelected as the isMutualExclusive argument
 * of both of its other-element groups.
 */
namespace OpenRoadsQuadri.Elements
{
    public class Constants
    {
        /// <summary>
        /// Top-level headings under which the export tree is split.
        /// </summary>
        public const string FeaturizedElements = "Featurized Elements";
        public const string NonFeaturizedElements = "Non-Featurized Elements (group by Level)";
        public const string OtherElements = "Other Elements";
        public const string Alignments = "Alignments";
        public const string TerrainModels = "Terrain Models";
        public const string Corridors = "Corridors";
        public const string Linears = "Linears";
        public const string NonLinears = "Non Linears";
        public const string Invisible = "Invisible";
        public const string MicroStationElements = "MicroStation Elements";
        public const string SurfaceTemplates = "Surface Templates";
        public const bool IsFeaturizedElementSelected = true;
        public const bool IsNonFeaturizedElementSelected = false;
        public const bool IsOtherElementSelected = false;
    }
}
