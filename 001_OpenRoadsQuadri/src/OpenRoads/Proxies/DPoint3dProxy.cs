/*
 * Wraps a GeometryNET DPoint3d as an immutable IDPoint3dProxy. It exposes the coordinates, point
 * arithmetic and exact equality. Each operation returns a new proxy, and any proxy argument must
 * be the concrete DPoint3dProxy or DVector3dProxy.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class DPoint3dProxy : IDPoint3dProxy, IEquatable<IDPoint3dProxy>
    {
        public Bentley.GeometryNET.DPoint3d BackingPoint { get; }

        public DPoint3dProxy(Bentley.GeometryNET.DPoint3d point)
        {
            BackingPoint = point;
        }

        public double X => BackingPoint.X;
        public double Y => BackingPoint.Y;
        public double Z => BackingPoint.Z;

        public IDPoint3dProxy Negate()
        {
            return new DPoint3dProxy(-BackingPoint);
        }

        public IDVector3dProxy Subtract(IDPoint3dProxy right)
        {
            // The result points from right to this point. For example, (3,4,0) minus (1,1,0) gives
            // the vector (2,3,0).
            return new DVector3dProxy(this.BackingPoint - ((DPoint3dProxy)right).BackingPoint);
        }

        public bool Equals(IDPoint3dProxy other)
        {
            var point = other as DPoint3dProxy;

            // Equality is the struct's exact == comparison with no tolerance. It is false for null
            // and for any other IDPoint3dProxy implementation.
            return point != null && BackingPoint == point.BackingPoint;
        }

        public double Distance(IDPoint3dProxy target)
        {
            return BackingPoint.Distance(((DPoint3dProxy)target).BackingPoint);
        }

        public IDPoint3dProxy Add(IDVector3dProxy vector)
        {
            // Moves the point by the vector and returns a new point; this proxy is unchanged.
            return new DPoint3dProxy(this.BackingPoint + ((DVector3dProxy)vector).BackingVector);
        }

        public IDPoint3dProxy Multiply(double factor)
        {
            return new DPoint3dProxy(this.BackingPoint * factor);
        }
    }
}
