/*
 * Links linear entities to corridors: it returns the corridor alignment and, through out
 * parameters with a bool result, the design stage and corridor name; it also adds corridors to and
 * clears an alignment cache.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IOpenRoadsCorridor
    {
        IAlignmentProxy GetCorridorAlignment(ILinearEntity3dProxy linearEntity3d);
        bool GetCorridorInfo(ILinearEntity3dProxy linearEntity3d, out string corridorDesignStage, out string corridorName);
        void ClearCorridorAlignmentCache();
        void AddCorridorAlignment(string corridorDesignStage, ICorridorProxy corridor);
    }
}
