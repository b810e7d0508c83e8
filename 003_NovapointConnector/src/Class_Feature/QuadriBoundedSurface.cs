using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Point = Tekla.Structures.Geometry3d.Point;
using Tekla.Structures.Model;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace NovapointConnector.Class_Feature
{
    /// <summary>
    /// Holds one bounded surface either as a triangle mesh (vertices plus indexes) or, when
    /// triangulation throws, as cleaned outer and inner rings in model coordinates.
    /// </summary>
    public class QuadriBoundedSurface
    {
        /// <summary>
        /// This string will be set only if the triangulization fails.
        /// </summary>
        public string internalError { get; set; } = "";

        public NDAPI_BoundedSurface InternalBoundedSurface { get; private set; }
        public List<Point> ConvertedOuterRing = new List<Point>();
        public List<List<Point>> ConvertedInnerRings = new List<List<Point>>();
        /// <summary>
        /// Stays null when triangulation fails, so callers must check it before use; the ring lists
        /// are then the result.
        /// </summary>
        public List<Point> ConvertedVertices;
        public List<int> IndexesOfConvertedVertices;

        public QuadriBoundedSurface(NDAPI_BoundedSurface inputSurface, BasePoint inputBasepoint)
        {
            //The outerring should be the first object in the list, that was at least the
            //case at the quadri interface. Let´s clear the list elements just to be safe.
            ConvertedOuterRing.Clear();

            //Is the triangulation successful?
            Boolean successful = false;

            InternalBoundedSurface = inputSurface;


            TriangleSet teklaTriangles = new TriangleSet();

            //Perform the traingulation!
            try
            {
                // Any exception here switches to the ring fallback; its message is kept in
                // internalError.
                teklaTriangles = GeometryHelper.Triangulate(inputSurface);
                successful = true;
            }
            catch (Exception e)
            {
                internalError = e.Message;
                successful = false;
            }
            
            if(successful)
            {
                //The triangulation was successful.
                ConvertedVertices = new List<Point>();
                IndexesOfConvertedVertices = new List<int>();

                //Convert the coordinate points into Tekla Structures space.
                foreach (var point in teklaTriangles.Vertices)
                {
                    ConvertedVertices.Add(PointConverter.ConvertCoordinateToTeklaModel(point, inputBasepoint));
                }

                //Do the same for the index of these points.
                foreach (var index in teklaTriangles.Indexes)
                {
                    // Each index points into ConvertedVertices, whose order matches the triangle
                    // set's vertices, so both lists must be filled in the same order.
                    IndexesOfConvertedVertices.Add((int)index);
                }
            }
            else
            {
                //The triangulation failed, lets add the vertices and rings manually
                //Add the outer ring
                if (inputSurface.OuterRing is NDAPI_Polyline)
                {
                    // Only polyline outer rings are converted; any other type leaves
                    // ConvertedOuterRing empty and appends a message to internalError.
                    ConvertedOuterRing = PointConverter.ConvertCoordinateToTeklaModel(((NDAPI_Polyline)inputSurface.OuterRing).Vertices, inputBasepoint);
                    VertecesPreprocessing(ref ConvertedOuterRing);
                }
                else
                    internalError += "BoundedSurface outerring type not supported.";

                //Add the inner rings
                foreach (var ring in InternalBoundedSurface.InnerRings)
                {
                    // Inner rings of any other type are skipped without a message.
                    if (ring is NDAPI_Polyline)
                    {
                        List<Point> ringList = PointConverter.ConvertCoordinateToTeklaModel(((NDAPI_Polyline)ring).Vertices, inputBasepoint);
                        VertecesPreprocessing(ref ringList);
                        ConvertedInnerRings.Add(ringList);
                    }
                }
            }
        }
        /// <summary>
        /// Drops every repeated point, not only consecutive ones, keeping the first occurrence, so
        /// a ring that returns to its start loses its closing point. For example A,B,B,C,A becomes
        /// A,B,C.
        /// </summary>
        private void VertecesPreprocessing(ref List<Point> inputList)
        {
            //Vulcan is bad at polygons including equal consequtive points.
            //Let´s remove points that are equal.
            List<Point> outputList = new List<Point>();

            foreach (var point in inputList)
            {
                // Contains uses Point equality, so this is a linear scan per point and quadratic
                // in the ring length.
                if (!outputList.Contains(point))
                    outputList.Add(new Point(point));
            }
            inputList = outputList;
        }
    }
}
