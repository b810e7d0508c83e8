using OpenRoadsQuadri.OpenRoads.Proxies;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Represents a wrapper for the OpenRoads object of the type Point from OpenRoads.
    /// </summary>
    public interface IOpenRoadsPoint
    {
        /// <summary>
        /// Validates whether a given ICurveVectorProxy is a Point OpenRoads object
        /// </summary>
        /// <param name="curve">CurveVectorProxy being validated</param>
        /// <returns>True if the given ICurveVectorProxy is a Point OpenRoads object</returns>
        bool IsPoint(ICurveVectorProxy curve);
        /// <summary>
        /// Creates a new NDAPI_Point object from a given ICurveVectorProxy.
        /// </summary>
        /// <param name="curve">ICurveVectorProxy used to construct the NDAPI_Point</param>
        /// <returns>New NDAPI_Point given a ICurveVectorProxy</returns>
        NDAPI_Point CreatePoint(ICurveVectorProxy curve);
    }
}
