/*
 * Handles plain MicroStation elements during export: one call captures an element's geometry into
 * ExportedData under EC property settings, the other builds its ExportEntityInformation,
 * optionally evaluating EC expressions.
 */
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IMicroStationCommunication
    {
        void CaptureGeometry(ExportedData exportedData, IElementProxy element, ECPropertySettings ecPropertySettings);
        ExportEntityInformation ProcessMicroStationElement(ExportedData data, IElementProxy element, bool evaluateECExpressions);
    }
}
