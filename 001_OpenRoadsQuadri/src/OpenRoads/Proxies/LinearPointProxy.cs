/*
 * Wraps a point located on a linear element and passes through its coordinates, its distance along
 * the element and its distance on the element's extension; LinearElementProxy builds these for
 * endpoints and projections.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.LinearGeometry;
    using Bentley.GeometryNET;

    [ExcludeFromCodeCoverage]
    public class LinearPointProxy : ILinearPointProxy
    {
        public LinearPoint BackingLinearPoint { get; }

        public DPoint3d Coordinates => this.BackingLinearPoint.Coordinates;
        public double DistanceAlong => this.BackingLinearPoint.DistanceAlong;
        public double DistanceOnExtension => this.BackingLinearPoint.DistanceOnExtension;

        public LinearPointProxy(LinearPoint point)
        {
            this.BackingLinearPoint = point;
        }
    }
}
