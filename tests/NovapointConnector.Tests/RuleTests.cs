/*
 * Checks two connector rules without a server: a point converted from server coordinates into the
 * Tekla model and back comes out unchanged, and the prioritizer decides which copies of a feature,
 * sent with different clipping modes, survive and in what order.
 */
using System;
using System.Collections.Generic;
using Cyvovo.Novapoint.Service.Geometry;
using Newtonsoft.Json;
using Novapoint.Service.TaskConnector;
using Tekla.Structures.Model;
using Xunit;
using Point = Tekla.Structures.Geometry3d.Point;
using Task = Novapoint.Service.TaskConnector.Task;

namespace NovapointConnector.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ModelPointsGoBackToTheServerPointTheyCameFrom()
        {
            var basePoint = new BasePoint("Site") { EastWest = 250000, NorthSouth = -40000, Elevation = 12000, AngleToNorth = 0.5 };
            Point model = PointConverter.ConvertCoordinateToTeklaModel(new NDAPI_Point(263.5, -31.25, 14.125), basePoint);
            Point back = PointConverter.ConvertIntoNovapoint(model, basePoint);
            // The expected length is the offset from the base point in model units: 263.5 × 1000 −
            // 250000 = 13500 and −31.25 × 1000 + 40000 = 8750. Comparing only the length leaves
            // the AngleToNorth rotation out of the check.
            Assert.Equal(Math.Sqrt(13500 * 13500 + 8750 * 8750), Math.Sqrt(model.X * model.X + model.Y * model.Y), 6);
            Assert.Equal("263.5 -31.25 14.125", $"{back.X} {back.Y} {back.Z}");
        }

        [Fact]
        public void ClippedCopiesOfAFeatureWinOverItsUnclippedCopy()
        {
            Feature line = WithId(7), solid = WithId(8);
            var input = new List<QuadriFeature>
            {
                Q(QuadriType.LINE, line, Task.ClippingMode.NO_CLIPPING),
                Q(QuadriType.LINE, line, Task.ClippingMode.POLYGON),
                Q(QuadriType.BOUNDEDSOLID, solid, Task.ClippingMode.POLYGON),
                Q(QuadriType.LINE, line, Task.ClippingMode.REF_LINK),
                Q(QuadriType.SURFACE, WithId(9), Task.ClippingMode.REF_LINK),
                Q(QuadriType.POINT, WithId(10), Task.ClippingMode.NO_CLIPPING),
                Q(QuadriType.BOUNDEDSOLID, solid, Task.ClippingMode.NO_CLIPPING),
            };
            // The line keeps only its REF_LINK copy and the solid only its POLYGON copy. The
            // surface's lone REF_LINK copy is absent, and Assert.Equal also checks the order of
            // the sequence.
            Assert.Equal(new[] { input[3], input[2], input[5] }, new FeaturePrioritizer(input).FinalOutputFeatures);
        }

        private static Feature WithId(int id) => JsonConvert.DeserializeObject<Feature>($"{{\"Id\": {id}}}");

        private static QuadriFeature Q(QuadriType type, Feature feature, Task.ClippingMode mode) => new QuadriFeature(type, null, feature, null, mode);
    }
}
