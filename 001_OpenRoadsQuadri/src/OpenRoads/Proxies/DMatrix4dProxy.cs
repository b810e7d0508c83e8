/*
 * Builds and applies 4x4 homogeneous matrices for translation and for rotation about an axis or a
 * point. Points and vectors cross in and out as other proxies. Factories return the interface, but
 * every instance is a DMatrix4dProxy. That lets CreateRotationAroundPoint cast the factory results
 * back and compose them with the class's own * operator, which only accepts the concrete type.
 */
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class DMatrix4dProxy : IDMatrix4dProxy
    {
        private Bentley.GeometryNET.DMatrix4d BackingMatrix { get; }

        public DMatrix4dProxy(Bentley.GeometryNET.DMatrix4d backingMatrix)
        {
            BackingMatrix = backingMatrix;
        }

        public IDPoint3dProxy Transform(IDPoint3dProxy point)
        {
            // The point is lifted to homogeneous form with W = 1, so the matrix's translation
            // column is applied.
            var p = new Bentley.GeometryNET.DPoint4d(point.X, point.Y, point.Z, 1d);
            var transformed = Bentley.GeometryNET.DMatrix4d.Multiply(BackingMatrix, p);

            // The product's W is dropped without dividing by it. This is exact only while the
            // matrix's last row stays 0,0,0,1, as it does for the translations and rotations built
            // here.
            return new DPoint3dProxy(new Bentley.GeometryNET.DPoint3d(transformed.X, transformed.Y, transformed.Z));
        }

        public static IDMatrix4dProxy CreateTranslation(double x, double y, double z)
        {
            var result = Bentley.GeometryNET.DMatrix4d.FromTranslation(x, y, z);
            return new DMatrix4dProxy(result);
        }

        public static IDMatrix4dProxy CreateRotationMatrix(IDVector3dProxy axis, double angleRadian)
        {
            // The matrix is built from the normalized axis components ux, uy and uz, not from the
            // raw axis.
            axis.TryNormalize(out var unitVector);
            var ux = unitVector.X;
            var uy = unitVector.Y;
            var uz = unitVector.Z;
            var cos = System.Math.Cos(angleRadian);
            var sin = System.Math.Sin(angleRadian);
            var complementaryCos = 1 - cos;

            var rot = new double[4, 4];
            // Fills the upper 3x3 with the axis-angle rotation (1-cos)·u·uᵀ + cos·I + sin·[u]×.
            // Example: axis Z and 90° give rot[0,1] = -1 and rot[1,0] = 1, which maps (1,0,0) to
            // (0,1,0).
            rot[0, 0] = (complementaryCos * ux * ux) + cos;
            rot[0, 1] = (complementaryCos * ux * uy) - (sin * uz);
            rot[0, 2] = (complementaryCos * ux * uz) + (sin * uy);
            rot[1, 0] = (complementaryCos * ux * uy) + (sin * uz);
            rot[1, 1] = (complementaryCos * uy * uy) + cos;
            rot[1, 2] = (complementaryCos * uy * uz) - (sin * ux);
            rot[2, 0] = (complementaryCos * ux * uz) - (sin * uy);
            rot[2, 1] = (complementaryCos * uy * uz) + (sin * ux);
            rot[2, 2] = (complementaryCos * uz * uz) + cos;
            // The remaining cells keep the array's default 0, so there is no translation column
            // and the last row is 0,0,0,1.
            rot[3, 3] = 1d;

            var rotation = new Bentley.GeometryNET.DMatrix4d(rot[0, 0], rot[0, 1], rot[0, 2], rot[0, 3],
                                                      rot[1, 0], rot[1, 1], rot[1, 2], rot[1, 3],
                                                      rot[2, 0], rot[2, 1], rot[2, 2], rot[2, 3],
                                                      rot[3, 0], rot[3, 1], rot[3, 2], rot[3, 3]);
            return new DMatrix4dProxy(rotation);
        }

        public static IDMatrix4dProxy CreateRotationAroundPoint(IDVector3dProxy axis, double angleRadian, IDPoint3dProxy origin)
        {
            var translateToGlobalOrigin = CreateTranslation(-origin.X, -origin.Y, -origin.Z) as DMatrix4dProxy;
            var rotationAroundLocal = CreateRotationMatrix(axis, angleRadian) as DMatrix4dProxy;

            // Products apply right to left: shift the origin to (0,0,0), rotate, then shift back.
            // Example: origin (1,0,0), axis Z, 90°: (2,0,0) → (1,0,0) → (0,1,0) → (1,1,0).
            return (CreateTranslation(origin.X, origin.Y, origin.Z) as DMatrix4dProxy) * rotationAroundLocal * translateToGlobalOrigin;
        }

        public static DMatrix4dProxy operator *(DMatrix4dProxy a, DMatrix4dProxy b)
        {
            // Wraps the product a·b in a new proxy, so applying the result to a point applies b
            // first and then a.
            var result = Bentley.GeometryNET.DMatrix4d.FromProductOf(a.BackingMatrix, b.BackingMatrix);
            return new DMatrix4dProxy(result);
        }
    }
}
