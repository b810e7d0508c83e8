/*
 * Wraps a GeometryNET DTransform3d and applies it to scalars, point proxies and vector proxies.
 * Each call returns a new proxy and leaves this transform unchanged.
 */
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class DTransform3dProxy : IDTransform3dProxy
    {
        public Bentley.GeometryNET.DTransform3d BackingDTransform3d { get; }

        public DTransform3dProxy(Bentley.GeometryNET.DTransform3d backingDTransform3d)
        {
            BackingDTransform3d = backingDTransform3d;
        }

        /// <summary>
        /// Matrix and Translation create a new wrapper on each read, so repeated reads do not
        /// return the same instance.
        /// </summary>
        public IDMatrix3dProxy Matrix => new DMatrix3dProxy(BackingDTransform3d.Matrix);

        public IDPoint3dProxy Translation => new DPoint3dProxy(BackingDTransform3d.Translation);

        public IDTransform3dProxy Multiply(double factor)
        {
            return new DTransform3dProxy(BackingDTransform3d * factor);
        }

        public IDPoint3dProxy Multiply(IDPoint3dProxy point)
        {
            // The point must be a DPoint3dProxy, and the vector overload below needs a
            // DVector3dProxy; otherwise the cast throws InvalidCastException.
            return new DPoint3dProxy(BackingDTransform3d * ((DPoint3dProxy)point).BackingPoint);
        }

        public IDVector3dProxy Multiply(IDVector3dProxy vector)
        {
            return new DVector3dProxy(BackingDTransform3d * ((DVector3dProxy)vector).BackingVector);
        }
    }
}
