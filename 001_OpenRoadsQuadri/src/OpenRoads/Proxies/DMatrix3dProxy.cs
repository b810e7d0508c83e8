/*
 * Wraps a GeometryNET DMatrix3d behind IDMatrix3dProxy so callers can multiply vectors by the
 * matrix and test it for rigid-with-scale form without touching the library type.
 */
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class DMatrix3dProxy : IDMatrix3dProxy
    {
        public Bentley.GeometryNET.DMatrix3d BackingMatrix { get; }

        public DMatrix3dProxy(Bentley.GeometryNET.DMatrix3d backingMatrix)
        {
            BackingMatrix = backingMatrix;
        }

        public IDVector3dProxy Multiply(IDVector3dProxy vec)
        {
            // The argument must be a DVector3dProxy, because this cast throws InvalidCastException
            // for any other IDVector3dProxy implementation.
            var backingVec = ((DVector3dProxy)vec).BackingVector;
            var result = BackingMatrix * backingVec;
            return new DVector3dProxy(result);
        }

        public bool IsRigidWithScale(out IDMatrix3dProxy matrix, out double scale)
        {
            bool isRigidWithScale = BackingMatrix.IsRigidWithScale(out var resultMatrix, out scale);
            // When the test fails the out matrix is null, so callers must check the return value
            // before using it.
            matrix = isRigidWithScale ? new DMatrix3dProxy(resultMatrix) : null;
            return isRigidWithScale;
        }
    }
}
