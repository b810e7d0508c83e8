/*
 * Turns an ellipse proxy into a filled outer-boundary disk curve vector wrapped in a proxy. The
 * argument must be the concrete DEllipse3dProxy, or the cast throws.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.GeometryNET;
    using Proxies;

    [ExcludeFromCodeCoverage]
    internal class CurveVectorProvider : ICurveVectorProvider
    {
        public ICurveVectorProxy CreateOuterDisk(IDEllipse3dProxy ellipse)
        {
            var backingEllipse = CurveVector.CreateDisk(((DEllipse3dProxy)ellipse).BackingEllipse, CurveVector.BoundaryType.Outer);
            return new CurveVectorProxy(backingEllipse);
        }
    }
}
