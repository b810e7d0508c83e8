/*
 * Base proxy for linear geometry, plus the factory that picks the most specific proxy for an SDK
 * linear element. Properties forward to the backing element and wrap endpoints, curve vectors and
 * projections in new proxies on each read. LinearComplexProxy and LinearEntity3dProxy call ToProxy
 * to turn raw elements into typed proxies.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.LinearGeometry;
    using Bentley.GeometryNET;

    [ExcludeFromCodeCoverage]
    public class LinearElementProxy : ILinearElementProxy
    {
        public LinearElement BackingLinearElement { get; }

        /// <summary>
        /// Missing endpoints map to null rather than to a proxy around null, so callers test the
        /// property itself for null.
        /// </summary>
        public ILinearPointProxy EndPoint => this.BackingLinearElement.EndPoint != null ? new LinearPointProxy(this.BackingLinearElement.EndPoint) : null;
        public ILinearPointProxy StartPoint => this.BackingLinearElement.StartPoint != null ? new LinearPointProxy(this.BackingLinearElement.StartPoint) : null;
        public double Length => this.BackingLinearElement.Length;
        public bool IsClosed => this.BackingLinearElement.IsClosed;
        public ICurveVectorProxy CurveVector => new CurveVectorProxy(BackingLinearElement.GetCurveVector());

        public ILinearPointProxy ProjectPointOnPerpendicular(DPoint3d point) => new LinearPointProxy(this.BackingLinearElement.ProjectPointOnPerpendicular(point));
        
        /// <summary>
        /// Protected, so outside code goes through ToProxy, which can still build this base type as
        /// its fallback.
        /// </summary>
        protected LinearElementProxy(LinearElement linearElement) => this.BackingLinearElement = linearElement;
        public static ILinearElementProxy ToProxy(LinearElement element)
        {
            // A null element gives null, so callers can pass optional geometry straight in.
            if (element == null)
                return null;

            // Type patterns are tested top to bottom and the first match wins. If one SDK type
            // derives from another, the derived case must come first, or the base case would take
            // it and the more specific proxy would never be built.
            switch (element)
            {
                case Line line:
                    return new LineProxy(line);

                case Line3d line3D:
                    return new Line3dProxy(line3D);

                case LineString lineString:
                    return new LineStringProxy(lineString);

                case LineString3d line3d:
                    return new LineString3dProxy(line3d);

                case CircularArc circularArc:
                    return new CircularArcProxy(circularArc);

                case CompoundElement compoundElement:
                    return new CompoundElementProxy(compoundElement);

                case LinearComplex complex:
                    return new LinearComplexProxy(complex);

                case Spiral spiral:
                    return new SpiralProxy(spiral);
            }

            // Any other linear element type gets the generic wrapper, so a non-null input never
            // yields null.
            return new LinearElementProxy(element);
        }
    }
}
