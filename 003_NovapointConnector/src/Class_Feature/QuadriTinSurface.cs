/*
 * Keeps a TIN surface together with its vertices, converted to Tekla model coordinates through the
 * given base point; the converted list is taken whole from PointConverter in the constructor.
 */
using System.Collections.Generic;

using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;

using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector.Class_Feature
{
    public class QuadriTinSurface
    {
        public NDAPI_TinSurface InternalTinSurface { get; private set; }
        public List<Point> ConvertedSurfaceVertices = new List<Point>();

        public QuadriTinSurface(NDAPI_TinSurface inputSurface, BasePoint inputBasepoint) 
        {
            this.ConvertedSurfaceVertices.Clear();
            this.ConvertedSurfaceVertices = new List<Point>();
            this.InternalTinSurface = inputSurface;
            this.ConvertedSurfaceVertices = PointConverter.ConvertCoordinateToTeklaModel(inputSurface.Vertexes, inputBasepoint);
        }
    }
}
