using System.Collections.Generic;
using Bentley.GeometryNET;
using OpenRoadsQuadri.Entities;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Persistence;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Represents a wrapper for the OpenRoads object of the type Surface from OpenRoads.
    /// </summary>
    public interface IOpenRoadsSurface
    {
        /// <summary>
        /// Converts a OpenRoads.Mesh object to a ExportFeature object.
        /// </summary>
        /// <param name="attributes">Dictionary of key/value sent to the ImportedData when constructing a ImportedFeature</param>
        /// <param name="meshElement">IMeshHeaderElementProxy object to be converted to a ExportFeature</param>
        /// <param name="ecPropertySettings">ECPropertySettings being used as a reference</param>
        /// <returns>New ExportFeature from a OpenRoads.Mesh</returns>
        ExportFeature ConvertMeshToFeature(Dictionary<string, string> attributes, IMeshHeaderElementProxy meshElement, ECPropertySettings ecPropertySettings);

        /// <summary>
        /// Converts a OpenRoads.CorridorSurface object to a ExportFeature object.
        /// </summary>
        /// <param name="attributesSimple">Dictionary of key/value sent to the ImportedData when constructing a ImportedFeature</param>
        /// <param name="surface">ICorridorSurfaceProxy object to be converted to a ExportFeature</param>
        /// <param name="corridorName">String with the name of the corridor where the surface parameter belongs to</param>
        /// <param name="corridorAlignment">IAlignmentProxy of the corridor where the surface parameter belongs to</param>
        /// <param name="exportEntityInfo">Information about the Entities being exported</param>
        /// <param name="ecPropertySettings">ECPropertySettings being used</param>
        /// <returns>New ExportFeature from a OpenRoads.CorridorSurface</returns>
        ExportFeature ConvertCorridorSurfaceToFeature(Dictionary<string, string> attributesSimple, ICorridorSurfaceProxy surface, string corridorName, IAlignmentProxy corridorAlignment, ExportEntityInformation exportEntityInfo, ECPropertySettings ecPropertySettings);

        /// <summary>
        /// Converts a IPolyfaceHeaderProxy object to a NDAPI_TinSurface object
        /// </summary>
        /// <param name="polyface">IPolyfaceHeaderProxy object to be converted</param>
        /// <returns>NDAPI_TinSurface equivalent of a IPolyfaceHeaderProxy object</returns>
        NDAPI_TinSurface ConvertToTinSurface(IPolyfaceHeaderProxy polyface);

        /// <summary>
        /// Converts a PolyfaceHeaderProxy object to a NDAPI_BoundedSolid
        /// </summary>
        /// <param name="polyface">IPolyfaceHeaderProxy object to be converted</param>
        /// <returns>NDAPI_BoundedSolid equivalent of a IPolyfaceHeaderProxy object</returns>
        NDAPI_BoundedSolid ConvertToSolid(IPolyfaceHeaderProxy polyface);

        /// <summary>
        /// Converts a IMeshProxy object to a NDAPI_TinSurface object
        /// </summary>
        /// <param name="mesh">IMeshProxy object to be converted</param>
        /// <returns>NDAPI_TinSurface equivalent of a IMeshProxy object</returns>
        NDAPI_TinSurface ConvertToTinSurface(IMeshProxy mesh);

        /// <summary>
        /// Converts a IMeshProxy used on a DTM to a NDAPI_TinSurface object
        /// </summary>
        /// <param name="mesh">IMeshProxy object to be converted</param>
        /// <returns>NDAPI_TinSurface object</returns>
        NDAPI_TinSurface ConvertDtmElementToTinSurface(IMeshProxy mesh);
        
        /// <summary>
        /// Resets the debug name counter
        /// </summary>
        void ResetDebugNameCounter();

        /// <summary>
        /// Creates the boundary of a TIN from a list of points
        /// </summary>
        /// <param name="list">A list of IDPoint3dProxy used to construct the NDAPI_BoundedSurface object</param>
        /// <returns>NDAPI_BoundedSurface</returns>
        NDAPI_BoundedSurface GetTinBoundary (List<IDPoint3dProxy> list);

        /// <summary>
        /// Calculates if a ICorridorSurfaceProxy has volume
        /// </summary>
        /// <param name="surface">ICorridorSurfaceProxy being validated</param>
        /// <returns>True if the given ICorridorSurfaceProxy has volume</returns>
        bool HasVolume(ICorridorSurfaceProxy surface);

        /// <summary>
        /// Converts a IMicroStationBSplineSurfaceProxy object to a NDAPI_NurbsSurface
        /// </summary>
        /// <param name="bSplineSurface">IMicroStationBSplineSurfaceProxy object to be converted</param>
        /// <returns>NDAPI_NurbsSurface new object created from the IMicroStationBSplineSurfaceProxy</returns>
        NDAPI_NurbsSurface CreateNurbsSurface(IMicroStationBSplineSurfaceProxy bSplineSurface);
    }
}
