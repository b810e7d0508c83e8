/*
 * Builds a circle from a center, a radius and a plane normal. It unwraps the point and vector
 * proxies, calls DEllipse3d.FromCenterRadiusNormal and wraps the result. Arguments must be the
 * concrete proxy types, or the casts throw.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.GeometryNET;
    using Proxies;

    [ExcludeFromCodeCoverage]
    internal class DEllipse3dProvider : IDEllipse3dProvider
    {
        public IDEllipse3dProxy FromCenterRadiusNormal(IDPoint3dProxy centerIn,
            double radius, IDVector3dProxy normal)
        {
            var backingEllipse = DEllipse3d.FromCenterRadiusNormal(((DPoint3dProxy)centerIn).BackingPoint, radius,
                ((DVector3dProxy)normal).BackingVector);
            return new DEllipse3dProxy(backingEllipse);
        }
    }
}
