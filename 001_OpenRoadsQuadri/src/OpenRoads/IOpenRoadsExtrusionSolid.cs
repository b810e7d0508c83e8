using OpenRoadsQuadri.OpenRoads.Proxies;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Represents a wrapper for the OpenRoads object of the type ExtrusionSolid from OpenRoads.
    /// </summary>
    public interface IOpenRoadsExtrusionSolid
    {
        /// <summary>
        /// Creates a new NDAPI_ExtrusionSolid given a baseCurve and extrusionVector.
        /// </summary>
        /// <param name="baseCurve">The base curve</param>
        /// <param name="extrusionVector">The vector defining the extrusion</param>
        /// <returns>new NDAPI_ExtrusionSolid given a ICurveVectorProxy and IDVector3dProxy</returns>
        NDAPI_ExtrusionSolid CreateExtrusionSolidFromEndCurves(ICurveVectorProxy baseCurve, IDVector3dProxy extrusionVector);
    }
}
