/*
 * Builds a 3x3 matrix whose rows are the three given axis vectors, unwrapping each concrete
 * DVector3dProxy and wrapping the resulting DMatrix3d. When the axes are orthonormal, multiplying
 * by it gives a vector's components along those axes.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.GeometryNET;
    using Proxies;

    [ExcludeFromCodeCoverage]
    internal class DMatrix3dProvider : IDMatrix3dProvider
    {
        public IDMatrix3dProxy FromRows(IDVector3dProxy localXAxis, IDVector3dProxy localYAxis,
            IDVector3dProxy localZAxis)
        {
            var backingMatrix3D = DMatrix3d.FromRows(((DVector3dProxy)localXAxis).BackingVector, ((DVector3dProxy)localYAxis).BackingVector,
                ((DVector3dProxy)localZAxis).BackingVector);
            return new DMatrix3dProxy(backingMatrix3D);
        }
    }
}
