/*
 * Converts element graphics into Geometry objects. Process takes a whole element, each Process
 * method takes one kind of graphic and returns a bool, and the Announce methods set the transform
 * in effect. Results accumulate in Geometries, and UnsupportedGeometryFound flags graphics that
 * could not be converted.
 */
using System.Collections.Generic;
using OpenRoadsQuadri.OpenRoads.Proxies;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    public interface IGeometryConversionProcessor
    {
        IEnumerable<Geometry> Geometries { get; }
        bool UnsupportedGeometryFound { get; }

        void Process(IElementProxy element);

        void AnnounceTransform(IDTransform3dProxy transform);
        void AnnounceIdentityTransform();

        bool ProcessCurveVector(ICurveVectorProxy curves, bool isFilled);
        bool ProcessSolidPrimitive(ISolidPrimitiveProxy primitive);
        bool ProcessCurvePrimitive(ICurvePrimitiveProxy curve, bool isClosed, bool isFilled);
        bool ProcessSurface(IMicroStationBSplineSurfaceProxy surface);
        bool ProcessFacets(IPolyfaceHeaderProxy meshData, bool filled);
    }
}
