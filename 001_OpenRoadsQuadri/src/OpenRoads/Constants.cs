/*
 * Shared string names for the OpenRoads side; kept separate from the export-tree headings in
 * OpenRoadsQuadri.Elements.Constants, which uses the same class name.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    internal static class Constants
    {
        public const string Quadri = "Quadri";
        public const string EnableSendAndReceive = "EnableSendAndReceive";
        public const string ConversionRuleThreadRunning = "ConversionRuleThreadRunning";
        public const string ShowTransferAttachments = "ShowTransferAttachments";
        public const string SymbolProvider = "QuadriSymbolProvider";
    }
}
