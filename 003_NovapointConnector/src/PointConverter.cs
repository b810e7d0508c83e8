/*
 * Converts points between Novapoint coordinates in metres and the Tekla model's local system in
 * millimetres, relative to a BasePoint. The BasePoint's EastWest, NorthSouth and Elevation offsets
 * are treated as millimetres and its AngleToNorth as radians. Conversion into the model scales to
 * millimetres, subtracts the base point offset, then rotates by AngleToNorth. ConvertIntoNovapoint
 * runs the inverse steps in reverse order and rounds to six decimals. The two rotation matrices
 * are transposes of each other, so a round trip returns the start point up to rounding.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service.Geometry;
using Cyvovo.Novapoint.Service;
using NDAPI_Point = Cyvovo.Novapoint.Service.Geometry.NDAPI_Point;
namespace NovapointConnector
{
    public static class PointConverter
    {
        #region NEW FUNCTIONS
        /// <summary>
        /// Scales metres to millimetres: 2.5 becomes 2500.
        /// </summary>
        private static Tekla.Structures.Geometry3d.Point ConvertToMM(Tekla.Structures.Geometry3d.Point inputPoint)
        {
            return new Tekla.Structures.Geometry3d.Point(inputPoint.X * 1000.0, inputPoint.Y * 1000.0, inputPoint.Z * 1000.0);
        }
        /// <summary>
        /// Scales millimetres to metres: 2500 becomes 2.5.
        /// </summary>
        private static Tekla.Structures.Geometry3d.Point ConvertToM(Tekla.Structures.Geometry3d.Point inputPoint)
        {
            return new Tekla.Structures.Geometry3d.Point(inputPoint.X * 0.001, inputPoint.Y * 0.001, inputPoint.Z * 0.001);
        }
        // takes back in tekla space metric
        private static double[] PlaneRotationIntoTekla(double[] inputLinearScaledVector, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            #region new

            // AngleToNorth goes into Math.Cos and Math.Sin, so it is read as radians. The matrix
            // rotates counter-clockwise in the XY plane and leaves Z alone: for a quarter turn,
            // (1, 0, 0) becomes (0, 1, 0).
            var angleToNorth = inputBasepoint.AngleToNorth;
            var rotationMatrix = new[]
            {
                new[] {System.Math.Cos(angleToNorth), -System.Math.Sin(angleToNorth), 0},
                new[] {System.Math.Sin(angleToNorth), System.Math.Cos(angleToNorth), 0},
                new[] {0.0,                           0.0,                           1.0}
            };

            // rotated linearly scaled point
            var scaledVector = new[] { inputLinearScaledVector[0], inputLinearScaledVector[1], inputLinearScaledVector[2] };
            var scaledResultVector = new double[3];
            for (var i = 0; i < 3; i++)
            {
                // Row i of the matrix, dotted with the input vector, gives component i of the
                // result.
                scaledResultVector[i] = scaledVector[0] * rotationMatrix[i][0] + scaledVector[1] * rotationMatrix[i][1] + scaledVector[2] *
                                        rotationMatrix[i][2];
            }
            return scaledResultVector;
            #endregion
        }

        // takes back in novapoint space metric
        private static double[] PlaneRotationIntoNovapoint(Tekla.Structures.Geometry3d.Point inputLinearScaledPoint, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            // This matrix is the transpose, and so the inverse, of the one in
            // PlaneRotationIntoTekla. For a quarter turn, (0, 1, 0) becomes (1, 0, 0), which
            // undoes the forward rotation.
            var angleToNorth = inputBasepoint.AngleToNorth;
            var rotationMatrix = new[]
            {
                new[] {System.Math.Cos(angleToNorth), System.Math.Sin(angleToNorth), 0},
                new[] {-System.Math.Sin(angleToNorth), System.Math.Cos(angleToNorth), 0},
                new[] {0.0,                            0.0,                           1.0}
            };

            // rotated linearly scaled point
            var scaledPoint = new[] { inputLinearScaledPoint.X, inputLinearScaledPoint.Y, inputLinearScaledPoint.Z };
            var scaledResultPoint = new double[3];
            for (var i = 0; i < 3; i++)
            {
                scaledResultPoint[i] = scaledPoint[0] * rotationMatrix[i][0] + scaledPoint[1] * rotationMatrix[i][1] + scaledPoint[2] *
                                       rotationMatrix[i][2];
            }
            return scaledResultPoint;
        }

        private static double[] LinearIntoTeklaConversion(Tekla.Structures.Geometry3d.Point inputPoint, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            // All values here are millimetres: a point at X 5000 with EastWest 1000 lands at 4000
            // before rotation.
            return new double[] { inputPoint.X - inputBasepoint.EastWest, inputPoint.Y - inputBasepoint.NorthSouth, inputPoint.Z - inputBasepoint.Elevation };
        }
        private static double[] LinearIntoNovapointConversion(double[] inputArray, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            // The input is already in metres, so the millimetre offsets are scaled by 0.001 first:
            // 4.0 plus 1000 × 0.001 gives 5.0.
            return new double[] { inputArray[0] + (inputBasepoint.EastWest *0.001), inputArray[1] + (inputBasepoint.NorthSouth*0.001), inputArray[2] + (inputBasepoint.Elevation*0.001) };

        }

        public static Tekla.Structures.Geometry3d.Point ConvertIntoNovapoint(Tekla.Structures.Geometry3d.Point inputPoint, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            // The order is metres, then reverse rotation, then add the offset, mirroring
            // ConvertCoordinateToTeklaModel. Rounding to six decimals keeps micrometre precision
            // in metres and removes floating-point noise from the trigonometry.
            double[] temp = LinearIntoNovapointConversion(PlaneRotationIntoNovapoint(ConvertToM(inputPoint),inputBasepoint), inputBasepoint);
            return new Tekla.Structures.Geometry3d.Point(System.Math.Round(temp[0], 6), System.Math.Round(temp[1], 6), System.Math.Round(temp[2], 6));
        }

        public static List<NDAPI_Point> InvertPointList(List<NDAPI_Point> inputList)
        {
            List<NDAPI_Point> outputPointList = new List<NDAPI_Point>();
            // Walks from the last index down, so the output is the input reversed. An empty list
            // gives an empty list, and the input list is not changed.
            for (int i = inputList.Count - 1; i >= 0; i--)
            {
                outputPointList.Add(inputList.ElementAt(i));
            }
            return outputPointList;
        }

        public static List<Tekla.Structures.Geometry3d.Point> ConvertCoordinateToTeklaModel(List<NDAPI_Point> inputList, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            List<Tekla.Structures.Geometry3d.Point> outputPointList = new List<Tekla.Structures.Geometry3d.Point>();
            // Each point is converted on its own, and the output keeps the input order.
            foreach (NDAPI_Point p in inputList)
            {
                Tekla.Structures.Geometry3d.Point temp = ConvertCoordinateToTeklaModel(p, inputBasepoint);
                outputPointList.Add(temp);
            }
            return outputPointList;
        }

        public static List<Tekla.Structures.Geometry3d.Point> ConvertCoordinateToTeklaModel(List<PolylineVertex> inputList, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            List<Tekla.Structures.Geometry3d.Point> outputPointList = new List<Tekla.Structures.Geometry3d.Point>();
            foreach (PolylineVertex p in inputList)
            {
                // Each vertex is cast to the Novapoint Point type and converted by that overload.
                Tekla.Structures.Geometry3d.Point temp = ConvertCoordinateToTeklaModel((Cyvovo.Novapoint.Service.Point)p, inputBasepoint);
                outputPointList.Add(temp);
            }
            return outputPointList;
        }

        public static Tekla.Structures.Geometry3d.Point ConvertCoordinateToTeklaModel(NDAPI_Point inputPoint, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            // With a zero angle, a point at X 5 m becomes 5000 mm, minus EastWest 1000 gives 4000,
            // and the identity rotation keeps it. With a nonzero angle the offset is removed
            // before rotating, the reverse of the order in ConvertIntoNovapoint.
            var temp = PlaneRotationIntoTekla(LinearIntoTeklaConversion(ConvertToMM(new Tekla.Structures.Geometry3d.Point(inputPoint.X, inputPoint.Y, inputPoint.Z)), inputBasepoint), inputBasepoint);
            return new Tekla.Structures.Geometry3d.Point(temp[0], temp[1], temp[2]);
        }

        public static Tekla.Structures.Geometry3d.Point ConvertCoordinateToTeklaModel(Cyvovo.Novapoint.Service.Point inputPoint, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            // Same steps as the NDAPI_Point overload; only the input type differs.
            var temp = PlaneRotationIntoTekla(LinearIntoTeklaConversion(ConvertToMM(new Tekla.Structures.Geometry3d.Point(inputPoint.X, inputPoint.Y, inputPoint.Z)), inputBasepoint), inputBasepoint);
            return new Tekla.Structures.Geometry3d.Point(temp[0], temp[1], temp[2]);
        }

        #endregion
    }
}
