/*
 * Import result that wraps a plain DGN element.
 */
using Bentley.DgnPlatformNET.Elements;
namespace OpenRoadsQuadri.Entities.Import
{
    internal class ImportElement : ImportObject
    {
        public Element Element { get; set; }
    }
}
