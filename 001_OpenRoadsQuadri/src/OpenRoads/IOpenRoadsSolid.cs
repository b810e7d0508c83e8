using OpenRoadsQuadri.OpenRoads.Proxies;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Represents a wrapper for the OpenRoads object of the type Solid from OpenRoads.
    /// </summary>
    public interface IOpenRoadsSolid
    {
        /// <summary>
        /// Creates a new NDAPI_Solid objet from a given ISolidPrimitiveProxy with identity transform.
        /// </summary>
        /// <param name="solidPrimitive">ISolidPrimitiveProxy used to create the NDAPI_Solid object</param>
        /// <returns>new NDAPI_Solid given a ISolidPrimitiveProxy with identity transform.</returns>
        NDAPI_Solid CreateSolid(ISolidPrimitiveProxy solidPrimitive);

        /// <summary>
        /// Creates a new NDAPI_Solid objet from a given ISolidPrimitiveProxy and a IDTransform3dProxy.
        /// </summary>
        /// <param name="solidPrimitive">ISolidPrimitiveProxy used to create the NDAPI_Solid object</param>
        /// <param name="transform">IDTransform3dProxy used to create the NDAPI_Solid object</param>
        /// <returns>new NDAPI_Solid given a ISolidPrimitiveProxy and a IDTransform3dProxy</returns>
        NDAPI_Solid CreateSolid(ISolidPrimitiveProxy solidPrimitive, IDTransform3dProxy transform);
    }
}
