using Bentley.GeometryNET;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Persistence;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Represents a wrapper for the OpenRoads object of the type CurvePrimitive from OpenRoads.
    /// </summary>
    public interface IOpenRoadsCurve
    {
        /// <summary>
        /// Creates a new NDAPI_Curve object given a ICurveVectorProxy and with identity transform.
        /// </summary>
        /// <param name="curve">CurveVectorProxy used constructor the NDAPI_Curve object</param>
        /// <returns>new NDAPI_Curve given a ICurveVectorProxy</returns>
        NDAPI_Curve CreateCurve(ICurveVectorProxy curve);

        /// <summary>
        /// Creates a new NDAPI_Curve object given a ICurveVectorProxy and a IDTransform3dProxy.
        /// </summary>
        /// <param name="curve">CurveVectorProxy used constructor the NDAPI_Curve object</param>
        /// <param name="transform">IDTransform3dProxy used constructor the NDAPI_Curve object</param>
        /// <returns>new NDAPI_Curve given a ICurveVectorProxy</returns>
        NDAPI_Curve CreateCurve(ICurveVectorProxy curve, IDTransform3dProxy transform);
    }
}
