/*
 * Wraps a GeometryNET DVector3d with vector arithmetic, normalization and angle queries. Most
 * operations return new proxies. NormalizeInPlace is the only member that changes the wrapped
 * value, since the property's setter is private. Vector arguments must be DVector3dProxy
 * instances, because each method casts to reach the backing struct.
 */
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class DVector3dProxy : IDVector3dProxy
    {
        public Bentley.GeometryNET.DVector3d BackingVector { get; private set; }

        public DVector3dProxy(Bentley.GeometryNET.DVector3d backingVector)
        {
            BackingVector = backingVector;
        }

        public double X => BackingVector.X;
        public double Y => BackingVector.Y;
        public double Z => BackingVector.Z;

        /// <summary>
        /// BackingVector is a property of a struct type, so this normalises a copy and stores it
        /// back as the wrapped vector.
        /// </summary>
        public double NormalizeInPlace()
        {
            var vector = BackingVector;
            var magnitude = vector.NormalizeInPlace();
            BackingVector = vector;
            // Passes back whatever magnitude the struct's own NormalizeInPlace reports.
            return magnitude;
        }

        public double DotProduct(IDVector3dProxy other)
        {
            var backingVector = ((DVector3dProxy)other).BackingVector;
            // The argument must be a DVector3dProxy; any other implementation makes the cast throw
            // InvalidCastException.
            return BackingVector.DotProduct(backingVector);
        }

        public IDVector3dProxy CrossProduct(IDVector3dProxy other)
        {
            var backingVector = ((DVector3dProxy)other).BackingVector;
            return new DVector3dProxy(BackingVector.CrossProduct(backingVector));
        }

        public bool TryNormalize(out IDVector3dProxy result)
        {
            var retVal = BackingVector.TryNormalize(out var normalized);
            // The out proxy is created even when normalization fails, so it is never null. Its
            // content is only meaningful when the method returns true.
            result = new DVector3dProxy(normalized);
            return retVal;
        }

        public bool TryNormalizedCrossProduct(IDVector3dProxy vectorV, out IDVector3dProxy unitVector)
        {
            var backingVector = ((DVector3dProxy)vectorV).BackingVector;
            bool retVal = BackingVector.TryNormalizedCrossProduct(backingVector, out var normalized);
            // As in TryNormalize, the out vector is always wrapped, so callers must rely on the
            // returned flag rather than a null check.
            unitVector = new DVector3dProxy(normalized);
            return retVal;
        }

        public double Magnitude => BackingVector.Magnitude;

        /// <summary>
        /// Each read wraps the library's angle in a new AngleProxy.
        /// </summary>
        public IAngleProxy AngleXY => new AngleProxy(BackingVector.AngleXY);
        public IAngleProxy AngleXYPlaneTowardsZ => new AngleProxy(BackingVector.AngleXYPlaneTowardsZ);

        public IDVector3dProxy Multiply(double factor)
        {
            // Returns a scaled copy; this vector is unchanged, unlike NormalizeInPlace.
            return new DVector3dProxy(BackingVector * factor);
        }

        public IDVector3dProxy Add(IDVector3dProxy other)
        {
            return new DVector3dProxy(BackingVector + ((DVector3dProxy)other).BackingVector);
        }
    }
}
