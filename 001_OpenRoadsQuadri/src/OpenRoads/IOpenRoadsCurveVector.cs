using OpenRoadsQuadri.OpenRoads.Proxies;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Represents a wrapper for the OpenRoads object of the type CurveVector from OpenRoads.
    /// </summary>
    public interface IOpenRoadsCurveVector
    {
        /// <summary>
        /// Creates a new NDAPI_BoundedSurface object given a ICurveVectorProxy and IDTransform3dProxy.
        /// </summary>
        /// <param name="curveVector">CurveVectorProxy used constructor the NDAPI_Curve object</param>
        /// <param name="transform">IDTransform3dProxy used constructor the NDAPI_Curve object</param>
        /// <returns>new NDAPI_BoundedSurface given a ICurveVectorProxy and IDTransform3dProxy</returns>
        NDAPI_BoundedSurface ProcessParityRegionCurveVector(ICurveVectorProxy curveVector, IDTransform3dProxy transform);
    }
}
