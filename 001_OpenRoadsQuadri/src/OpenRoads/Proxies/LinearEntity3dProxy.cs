/*
 * Wraps a 3D linear entity and exposes its alignment and its geometry as proxies.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.GeometryModel.SDK;

    [ExcludeFromCodeCoverage]
    public class LinearEntity3dProxy : FeaturizedModelEntityProxy, ILinearEntity3dProxy
    {
        public LinearEntity3d BackingLinearEntity3d { get; }

        /// <summary>
        /// Both properties return null when the underlying value is missing. LinearGeometry goes
        /// through LinearElementProxy.ToProxy, so a LineString comes back as a LineStringProxy
        /// rather than the base type.
        /// </summary>
        public IAlignmentProxy Alignment => this.BackingLinearEntity3d.Alignment != null ? new BentleyAlignmentProxy(this.BackingLinearEntity3d.Alignment) : null;
        public ILinearElementProxy LinearGeometry => this.BackingLinearEntity3d.LinearGeometry != null ? LinearElementProxy.ToProxy(this.BackingLinearEntity3d.LinearGeometry) : null;

        public LinearEntity3dProxy(LinearEntity3d linearEntity3d) : base(linearEntity3d)
        {
            this.BackingLinearEntity3d = linearEntity3d;
        }
    }
}
