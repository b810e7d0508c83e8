/*
 * Holds the mesh data for a faceted solid: a vertex array, an array of outer face loops given as
 * vertex indexes, and a map from face index to inner loops. Each GenerateFacetedBrepInput overload
 * fills the vertex and outer-loop arrays from one feature kind. It does so by grouping flat
 * triangle index lists, by building a triangular-section strip along a polyline, or by indexing a
 * bounded surface's outer and inner rings. Append merges a second instance into this one by
 * shifting its indexes past the current vertices. The generators assign the arrays, so both
 * instances need a generator run before Append can merge them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NovapointConnector
{
    public class FacetedBrepInput
    {
       
       /// <summary>
       /// Defines the indexes of outerloop for every non-inner face.
       /// </summary>
        public int[][] fBrepOuterloops { get; private set; }
        /// <summary>
        /// Defines the indexes of innerloop for every inner face.
        /// The key is the index of face of the object.
        /// The value is the indexes of that face.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, int[][]> fBrepInnerLoop = new System.Collections.Generic.Dictionary<int, int[][]>();
        /// <summary>
        /// Contains all the vertices of the object.
        /// </summary>
        public Tekla.Structures.Geometry3d.Vector[] fBrepVerticesTotal { get; private set; }
        
        /// <summary>
        /// The empty constructor leaves both arrays null, so Append on a fresh instance returns
        /// false until one of the generators has run.
        /// </summary>
        public FacetedBrepInput()
        {
        
            
        }
        /// <summary>
        /// Unit test for first two parameters (fBrepOuterloop, fBrepVerticesTotal)
        /// </summary>
        /// <param name="input">Returned fBrepOuterloop</param>
        private void CompareInnerAndOuter(FacetedBrepInput input)
        {
            for (int i = 0; i < input.fBrepOuterloops.Length; i++)
            {
                for (int j = 0; j < input.fBrepOuterloops[i].Length; j++)
                {
                    //stop here to check all the converted turtle to triangles.
                }
            }

            int length = this.fBrepInnerLoop.Count;
            var test = new Dictionary<int, int[][]>();
           
            for (int i = 0; i < input.fBrepInnerLoop.Count; i++)
            {
                 var actual = input.fBrepInnerLoop[i];
                    foreach (var cell in actual)
                    {
                        //stop to see each inner bound
                    }
                // Applies the same key shift as Append: input key i maps to i plus this instance's
                // face count.
                int newindex = i + fBrepOuterloops.Length;
                test.Add(newindex, actual);
            }
        }

        /// <summary>
        /// Append input FBrepInput to current instance. Used in quadriAlignment where separate lines are defined as a single element.
        /// </summary>
        /// <param name="fBRepInput"></param>
        public void Append(FacetedBrepInput fBRepInput, out bool result)
        {
            result = true;
            // A missing vertex or outer-loop array on either side makes the merge return false
            // with nothing changed; the inner-loop maps are not part of this check.
            if (this.fBrepVerticesTotal == null || this.fBrepOuterloops == null || fBRepInput.fBrepVerticesTotal == null || fBRepInput.fBrepOuterloops ==null)
            {
                result = false;        
                return;
            }

            // Captured before any vertex is appended, and every incoming index is shifted by it.
            // Example: with 6 vertices here, an incoming face {0,1,4,3} becomes {6,7,10,9}.
            var prependPointLength = this.fBrepVerticesTotal.Length;
            for (int faceCounter = 0; faceCounter < fBRepInput.fBrepOuterloops.Length; faceCounter++)
            {
                for (int counter = 0; counter < fBRepInput.fBrepOuterloops[faceCounter].Length; counter++)
                {
                    // The shift is written into the incoming instance's own arrays, so after
                    // Append that instance's loops no longer index its own vertices.
                    fBRepInput.fBrepOuterloops[faceCounter][counter] += prependPointLength;
                }
            }
            var length = this.fBrepInnerLoop.Count;
            var prependInnerLoop = new Dictionary<int, int[][]>();
            // Reads keys 0 to Count-1 by position, so the incoming map must use exactly those keys
            // or the lookup throws KeyNotFoundException.
            for (int i = 0; i < fBRepInput.fBrepInnerLoop.Count; i++)
            {
                var current = fBRepInput.fBrepInnerLoop[i];
                foreach (var cell in current)
                {
                    for (int j = 0; j < cell.Length; j++)
                    {
                        cell[j] += prependPointLength;
                    }
                }
                // Uses this instance's face count from before the incoming faces are appended,
                // which is the index the incoming face i receives.
                int newIndex = i + fBrepOuterloops.Length;
                prependInnerLoop.Add(newIndex, current);
            }
            // Vertices are appended in their original order, so incoming vertex k lands at
            // prependPointLength plus k, matching the shift above.
            for (var counter = 0; counter < fBRepInput.fBrepVerticesTotal.Length; counter++)
            {
                this.fBrepVerticesTotal = this.fBrepVerticesTotal.Append(fBRepInput.fBrepVerticesTotal[counter]).ToArray();
            }
            // Incoming faces follow the existing ones, so incoming face i ends up at the old face
            // count plus i, the same number used for the shifted inner-loop keys.
            for(int counter = 0;counter < fBRepInput.fBrepOuterloops.Length; counter++)
            {
                this.fBrepOuterloops = this.fBrepOuterloops.Append(fBRepInput.fBrepOuterloops[counter]).ToArray();
            }
            for (int i = 0; i < prependInnerLoop.Count; i++)
            {
                // Dictionary.Add throws ArgumentException if this instance already has an inner
                // loop under a shifted key.
                this.fBrepInnerLoop.Add(prependInnerLoop.ElementAt(i).Key, prependInnerLoop.ElementAt(i).Value);
            }
        }

        /// <summary>
        /// Generates faceted brep input for quadriLines.
        /// </summary>
        /// <param name="inputLine"></param>
        public void GenerateFacetedBrepInput(QuadriLine inputLine)
        { 
            // Lines and alignments both become a triangular-section strip hung below their
            // converted vertices.
            List<Tekla.Structures.Geometry3d.Vector> poly = ConvertTeklaPointsToTeklaVector(inputLine.ConvertedLineVertices);
            this.GeneratePolyLineTriangleBrepInput(poly);
        }
        /// <summary>
        /// Generates faceted brep input for quadriAlignments.
        /// </summary>
        /// <param name="inputAlignment"></param>
        public void GenerateFacetedBrepInput(QuadriAlignment inputAlignment)
        {
            List<Tekla.Structures.Geometry3d.Vector> poly = ConvertTeklaPointsToTeklaVector(inputAlignment.ConvertedLineVertices);
            this.GeneratePolyLineTriangleBrepInput(poly);
        }

        public void GenerateFacetedBrepInput(QuadriSurface inputSurface)
        { 
            this.GenerateSurfaceFacetedBREPInput(inputSurface.QuadriTinSurface);
        }

        public void GenerateFacetedBrepInput(Class_Feature.QuadriTinSurface inputSurface)
        {
            this.GenerateSurfaceFacetedBREPInput(inputSurface);
        }
        public void GenerateFacetedBrepInput(Class_Feature.QuadriBoundedSurface inputSurface)
        {
            // With a precomputed vertex list and flat triangle index list, these are used as
            // triangles with reversed winding; otherwise the outer and inner rings become one
            // polygon face with holes.
            if (inputSurface.IndexesOfConvertedVertices != null && inputSurface.ConvertedVertices != null)
            {
                this.fBrepVerticesTotal = this.ConvertTeklaIPointToTeklaVector(inputSurface.ConvertedVertices);
                this.fBrepOuterloops = GenerateTriangleIndexes(inputSurface.IndexesOfConvertedVertices);
            }
            else
            {
                this.GenerateSurfaceFacetedBREPInput(inputSurface);
            }
        }
        public void GenerateFacetedBrepInput(Class_Feature.QuadriExtrusion inputESolid)
        {
            // Only the defining surface is meshed here, as reversed triangles; no extrusion depth
            // is applied in this method.
            this.fBrepVerticesTotal = this.ConvertTeklaIPointToTeklaVector(inputESolid.DefiningSurfaceVertices);
            this.fBrepOuterloops = GenerateTriangleIndexes(inputESolid.DefiningSurfaceIndexes);
        }

        /// <summary>
        /// Creates a new Vector per point in input order; an empty list gives an empty result.
        /// </summary>
        private List<Tekla.Structures.Geometry3d.Vector> ConvertTeklaPointsToTeklaVector(List<Tekla.Structures.Geometry3d.Point> inputPointList)
        {
            List<Tekla.Structures.Geometry3d.Vector> vectorList = new List<Tekla.Structures.Geometry3d.Vector>();
            foreach (var point in inputPointList)
            {
                Tekla.Structures.Geometry3d.Vector convertedVector = new Tekla.Structures.Geometry3d.Vector(
                    new Tekla.Structures.Geometry3d.Vector()
                    {
                        X = point.X,
                        Y = point.Y,
                        Z = point.Z
                    });
                vectorList.Add(convertedVector);
            }

            return vectorList;
        }

        /// <summary>
        /// Faces come straight from the TIN's flat index list, three entries per triangle, kept in
        /// their given winding.
        /// </summary>
        private int[][] GenerateFBrepOuterLoops(Cyvovo.Novapoint.Service.Geometry.NDAPI_TinSurface inputTinSurface)
        {

            //create list of faces

            return this.CreateTriangluatedListFromIndexes(inputTinSurface.Indexes);
        }

        private int[][] CreateTriangluatedListFromIndexes(List<uint> inputList)
        {
            // Sized by integer division, so one or two trailing indexes that do not complete a
            // triangle are read but never stored. Example: [0,1,2,2,1,3] gives {0,1,2} and
            // {2,1,3}.
            int[][] trinagulatedInpuList = new int[inputList.Count / 3][];
            int[] splittedLine = new int[3];
            int counter = 0;
            int splitCounter = 0;
            int triangulatedCounter = 0;
            foreach (var line in inputList)
            {
                int newLineInt = 0;
                // Convert.ToInt32 throws OverflowException for a uint above int.MaxValue.
                newLineInt = Convert.ToInt32(line);
                // The third index closes the triangle; a fresh array is then started so stored
                // faces do not share storage.
                if (splitCounter == 2)
                {
                    splittedLine[splitCounter] = newLineInt;
                    trinagulatedInpuList[triangulatedCounter] = splittedLine;
                    triangulatedCounter++;
                    splittedLine = new int[3];
                    splitCounter = 0;
                }
                else
                {
                    splittedLine[splitCounter] = newLineInt;
                    splitCounter++;
                }
                counter++;
            }
            return trinagulatedInpuList;
        }

        private int[][] GenerateTriangleIndexes(List<int> inputIntList)
        {
            List<int[]> faceList = new List<int[]>();
            // Expects a multiple of three entries; each triple is stored reversed, which flips its
            // winding. Example: [0,1,2,2,1,3] gives {2,1,0} and {3,1,2}.
            for (int counter = 0; counter < inputIntList.Count - 1; counter += 3)
            {
                int[] face = new int[3] { inputIntList[counter + 2], inputIntList[counter + 1], inputIntList[counter] };
                faceList.Add(face);
            }
            return faceList.ToArray();
        }
        /// <summary>
        /// Generates faceted brep input for quadri lines.
        /// </summary>
        /// <param name="inputMainPoints"></param>
        private void GeneratePolylineFacetedBrepInput(List<Tekla.Structures.Geometry3d.Vector> inputMainPoints)
        {
            //specific case for polylines.
            if (inputMainPoints.Count < 2) { return; }

            // With fewer than two points the method returns before the fields are touched.
            var count = inputMainPoints.Count();

            int thickness = 100;

            var faceCount = count - 1;

            int[][] indexOfEachPointOnSurface = new int[faceCount][];
            Dictionary<int, int[][]> innerLoopIndexes = new Dictionary<int, int[][]>();
            // Four fresh vertices per segment, so a point shared by neighbouring segments is
            // stored twice. Example: three points give two faces and eight vertices.
            Tekla.Structures.Geometry3d.Vector[] pointSurfaceFBrep = new Tekla.Structures.Geometry3d.Vector[faceCount * 4];

            int tempCounter = 0;
            for (int counter = 0; counter < count - 1; counter++)
            {
                Tekla.Structures.Geometry3d.Vector point1 = inputMainPoints[counter];
                Tekla.Structures.Geometry3d.Vector point2 = inputMainPoints[counter + 1];
                // The lowered copies sit 100 units straight below in Z; the order point1, point2,
                // point4, point3 walks around the quad's rim.
                Tekla.Structures.Geometry3d.Vector point3 = new Tekla.Structures.Geometry3d.Vector(new Tekla.Structures.Geometry3d.Point() { X = point1.X, Y = point1.Y, Z = point1.Z - thickness });
                Tekla.Structures.Geometry3d.Vector point4 = new Tekla.Structures.Geometry3d.Vector(new Tekla.Structures.Geometry3d.Point() { X = point2.X, Y = point2.Y, Z = point2.Z - thickness });
                pointSurfaceFBrep[tempCounter] = point1;
                pointSurfaceFBrep[tempCounter + 1] = point2;
                pointSurfaceFBrep[tempCounter + 2] = point4;
                pointSurfaceFBrep[tempCounter + 3] = point3;
                tempCounter = tempCounter + 4;
            }
            int vertexIndex = 0;
            int faceIndex = 0;
            int cornerIndex = 0;
            int[] faceIndexes = new int[4];
            // Every run of four consecutive vertices becomes one face, so face k is {4k, 4k+1,
            // 4k+2, 4k+3}.
            foreach (var point in pointSurfaceFBrep)
            {
                if (cornerIndex < 3)
                {
                    faceIndexes[cornerIndex] = vertexIndex;
                    cornerIndex++;
                }
                else
                {
                    faceIndexes[cornerIndex] = vertexIndex;
                    cornerIndex = 0;
                    indexOfEachPointOnSurface[faceIndex] = faceIndexes;
                    faceIndexes = new int[4];
                    faceIndex++;
                }
                vertexIndex++;
            }
                this.fBrepVerticesTotal = pointSurfaceFBrep;
                this.fBrepOuterloops = indexOfEachPointOnSurface;
        }


        /// <summary>
        /// Each input point i yields three vertices: 3i is an apex at the point itself, and 3i+1
        /// and 3i+2 are base corners 80 units below it, offset 60 to either side across the line.
        /// </summary>
        private void GeneratePolyLineTriangleBrepInput(List<Tekla.Structures.Geometry3d.Vector> inputMainPoints)
        {
            //specific case for polylines with triangle for depth axis.
            // does not work if depth vector and cross section plane are parallel.
            int thickness = 60;
            int height = 80;

            Tekla.Structures.Geometry3d.Vector depthVector = new Tekla.Structures.Geometry3d.Vector(0, 0, 1);

            Tekla.Structures.Geometry3d.Vector crossSectionVector1 = new Tekla.Structures.Geometry3d.Vector();
            Tekla.Structures.Geometry3d.Vector crossSectionVector2 = new Tekla.Structures.Geometry3d.Vector();
            Tekla.Structures.Geometry3d.Vector crossSectionVectorCrossMinus =new Tekla.Structures.Geometry3d.Vector();

            List<Tekla.Structures.Geometry3d.Point> coordinateList = new List<Tekla.Structures.Geometry3d.Point>();
            List<int[]> polyLoopIndexes = new List<int[]>();
            for (int counter = 0; counter < inputMainPoints.Count - 1; counter++)
            {
                Tekla.Structures.Geometry3d.Vector point1 = inputMainPoints[counter];
                Tekla.Structures.Geometry3d.Vector point2 = inputMainPoints[counter + 1];
                // The across direction is the normalized cross product of the segment direction
                // with +Z. Example: a segment along +X gives (0,-1,0), so the base corners of
                // (0,0,0) are (0,-60,-80) and (0,60,-80).
                crossSectionVector1 = new Tekla.Structures.Geometry3d.LineSegment(point1, point2).GetDirectionVector().Cross(depthVector).GetNormal();
                crossSectionVectorCrossMinus = new Tekla.Structures.Geometry3d.Vector(crossSectionVector1.X * -1, 
                                                                                      crossSectionVector1.Y*-1, 
                                                                                      crossSectionVector1.Z   *-1);

                // A vertical or zero-length segment gives a near-zero cross product, so the X axis
                // is used as the across direction instead.
                if (Math.Abs(crossSectionVector1.GetLength() - 0) < 0.000001)
                {
                    crossSectionVector1 = new Tekla.Structures.Geometry3d.Vector(1, 0, 0);
                    crossSectionVectorCrossMinus = new Tekla.Structures.Geometry3d.Vector(-1, 0, 0);
                }

                Tekla.Structures.Geometry3d.Point point1Coordinate = new Tekla.Structures.Geometry3d.Point(point1.X, point1.Y, point1.Z);
                Tekla.Structures.Geometry3d.Point point11Coordinate = new Tekla.Structures.Geometry3d.Point(point1.X, point1.Y, point1.Z - height) + new Tekla.Structures.Geometry3d.Point(thickness * crossSectionVector1.X, thickness * crossSectionVector1.Y, thickness * crossSectionVector1.Z);
                Tekla.Structures.Geometry3d.Point point1ThicknessCoordinate = new Tekla.Structures.Geometry3d.Point(point1.X, point1.Y, point1.Z - height) + new Tekla.Structures.Geometry3d.Point(thickness * crossSectionVectorCrossMinus.X, thickness * crossSectionVectorCrossMinus.Y, thickness * crossSectionVectorCrossMinus.Z);

                coordinateList.Add(point1Coordinate);
                coordinateList.Add(point11Coordinate);
                coordinateList.Add(point1ThicknessCoordinate);

                // Only the last point takes the last segment's across direction; every other point
                // uses its outgoing segment, so the section at a bend follows the segment that
                // leaves it.
                if (counter == inputMainPoints.Count - 2) 
                {
                    Tekla.Structures.Geometry3d.Point point2Coordinate = new Tekla.Structures.Geometry3d.Point(point2.X, point2.Y, point2.Z);
                    Tekla.Structures.Geometry3d.Point point22Coordinate = new Tekla.Structures.Geometry3d.Point(point2.X, point2.Y, point2.Z - height) + new Tekla.Structures.Geometry3d.Point(thickness * crossSectionVector1.X, thickness * crossSectionVector1.Y, thickness * crossSectionVector1.Z);
                    Tekla.Structures.Geometry3d.Point point2ThicknessCoordinate = new Tekla.Structures.Geometry3d.Point(point2.X, point2.Y, point2.Z - height) + new Tekla.Structures.Geometry3d.Point(thickness * crossSectionVectorCrossMinus.X, thickness * crossSectionVectorCrossMinus.Y, thickness * crossSectionVectorCrossMinus.Z);
                    coordinateList.Add(point2Coordinate);
                    coordinateList.Add(point22Coordinate);
                    coordinateList.Add(point2ThicknessCoordinate);
                }
            }
           
            // For N points there are 3N vertices and passes at 0, 3, up to 3(N-2), one per
            // segment. Each pass adds the two sloping side quads joining the apex edge to each
            // base edge, and no bottom or end faces are added. Example: 3 points give 9 vertices,
            // passes at 0 and 3, four faces. Fewer than two points leave both arrays empty.
            for (int counter = 0; counter < coordinateList.Count - 5; counter = counter + 3)
            {
                int[] firstFace = new int[4] { counter, counter + 1, counter + 4, counter + 3 };
                int[] secondFace = new int[4] { counter, counter + 3, counter + 5, counter + 2 };
                polyLoopIndexes.Add(firstFace);
                polyLoopIndexes.Add(secondFace);
            }

            Tekla.Structures.Geometry3d.Vector[] vectors = new Tekla.Structures.Geometry3d.Vector[coordinateList.Count];
            for (int i = 0; i < coordinateList.Count; i++)
            {
                vectors[i] = new Tekla.Structures.Geometry3d.Vector(coordinateList[i]);
            }
            int[][] loopIndexes = new int[polyLoopIndexes.Count][];
            for (int i = 0; i < polyLoopIndexes.Count; i++)
            {
                loopIndexes[i] = polyLoopIndexes[i];
            }
            this.fBrepVerticesTotal = vectors;
            this.fBrepOuterloops = loopIndexes;
        }

        public void GenerateSurfaceFacetedBREPInput(Class_Feature.QuadriTinSurface inputTinSurface)
        {
            // Vertices and faces come from two separate sources, so the TIN's indexes must refer
            // to ConvertedSurfaceVertices in that same order.
            this.fBrepVerticesTotal = ConvertTeklaIPointToTeklaVector(inputTinSurface.ConvertedSurfaceVertices);
            this.fBrepOuterloops = this.GenerateFBrepOuterLoops(inputTinSurface.InternalTinSurface);
        }
        private bool CheckPointSimilarity(Tekla.Structures.Geometry3d.Point point1, Tekla.Structures.Geometry3d.Point point2)
        {
            // Exact coordinate comparison with no tolerance.
            if (point1.X == point2.X && point1.Y == point2.Y && point1.Z == point2.Z)
            {
                return true;
            }
            return false;
        }


        private List<Tekla.Structures.Geometry3d.Point> CombineOuterAndInnerLoops(List<Tekla.Structures.Geometry3d.Point> outerLoop, List<List<Tekla.Structures.Geometry3d.Point>> innerLoops)
        {
            List<Tekla.Structures.Geometry3d.Point> combinedPoints = new List<Tekla.Structures.Geometry3d.Point>();
            // Outer ring points are copied first and unfiltered, so vertex i is outer ring point
            // i, which the single outer loop built from 0 to the ring count relies on.
            foreach (var outer in outerLoop)
            {
                combinedPoints.Add(new Tekla.Structures.Geometry3d.Point(outer.X, outer.Y, outer.Z));
            }
            foreach (var innerLoop in innerLoops)
            {
                foreach (var inner in innerLoop)
                {
                    // An inner point that Contains finds already in the list is not added again,
                    // so one matching an outer or earlier inner point is stored once.
                    if (!combinedPoints.Contains(inner))
                    {
                        combinedPoints.Add(new Tekla.Structures.Geometry3d.Point(inner.X, inner.Y, inner.Z));
                    }
                }
            }
            return combinedPoints;
        }

        private void SetFacetedBrepInnerLoop(List<Tekla.Structures.Geometry3d.Point> combinedPoints, List<List<Tekla.Structures.Geometry3d.Point>> innerLoops)
        {
            List<int[]> loopList = new List<int[]>();
            foreach (var innerLoop in innerLoops)
            {
                List<int> indexList = new List<int>();
                foreach (var point in innerLoop)
                {
                    // Every index whose entry compares equal with == is added, so a ring point
                    // equal to several stored entries contributes several indexes.
                    for (int i = 0; i < combinedPoints.Count; i++)
                    {
                        if (point == combinedPoints[i])
                        {
                            indexList.Add(i);
                        }
                    }
                }
                // All inner rings belong to the single outer face, key zero.
                loopList.Add(indexList.ToArray());
            }
            if (loopList.Count > 0)
            {
                // Add throws if key 0 is already present, for example when this runs twice on one
                // instance; without inner rings no entry is added.
                this.fBrepInnerLoop.Add(0, loopList.ToArray());
            }
        }
        public void GenerateSurfaceFacetedBREPInput(Class_Feature.QuadriBoundedSurface inputBoudedSurface)
        {
            // The inner loops are indexed against the same combined list that becomes the vertex
            // array. Example: an outer ring of 4 points and one inner ring of 3 new points give 7
            // vertices, outer loop {0,1,2,3} and inner loops [{4,5,6}] under key 0.
            var pointList = this.CombineOuterAndInnerLoops(inputBoudedSurface.ConvertedOuterRing, inputBoudedSurface.ConvertedInnerRings);
            this.SetFacetedBrepInnerLoop(pointList, inputBoudedSurface.ConvertedInnerRings);

            this.fBrepVerticesTotal = ConvertTeklaIPointToTeklaVector(pointList);
            int[][] outerLoop = new int[1][];
            int[] ringIndexes = new int[inputBoudedSurface.ConvertedOuterRing.Count];
            for (int i = 0; i < inputBoudedSurface.ConvertedOuterRing.Count; i++)
            {
                ringIndexes[i] = i;
            }
            outerLoop[0] = ringIndexes;
            this.fBrepOuterloops = outerLoop;
        }

        private Tekla.Structures.Geometry3d.Vector[] ConvertTeklaIPointToTeklaVector(List<Tekla.Structures.Geometry3d.Point> inputPointList)
        {
            // The output keeps the input's length and order, so indexes computed against the point
            // list stay valid for the vertex array.
            Tekla.Structures.Geometry3d.Vector[] vectorList = new Tekla.Structures.Geometry3d.Vector[inputPointList.Count];
            int counter = 0;
            foreach (var point in inputPointList)
            {
                Tekla.Structures.Geometry3d.Vector convertedVector = new Tekla.Structures.Geometry3d.Vector(
                    new Tekla.Structures.Geometry3d.Vector()
                    {
                        X = point.X,
                        Y = point.Y,
                        Z = point.Z
                    });
                vectorList[counter] = convertedVector;
                counter++;
            }

            return vectorList;
        }
    }
}
