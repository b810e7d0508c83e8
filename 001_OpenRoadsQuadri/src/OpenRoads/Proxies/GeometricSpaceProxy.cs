/*
 * Middle layer of the proxy chain that keeps the geometric space typed; the protected constructor
 * means only derived proxies such as GeometricModelProxy create it.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.GeometryModel.SDK;

    [ExcludeFromCodeCoverage]
    public class GeometricSpaceProxy : ModelEntityProxy, IGeometricSpaceProxy
    {
        public GeometricSpace BackingGeometricSpace { get; }

        protected GeometricSpaceProxy(GeometricSpace geometricSpace) : base(geometricSpace)
        {
            this.BackingGeometricSpace = geometricSpace;
        }
    }
}
