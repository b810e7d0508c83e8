using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Proxybase for an <see cref="EllipticArcBaseElement"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EllipticArcBaseElementProxy : ElementProxy, IEllipticArcBaseElementProxy
    {
        public EllipticArcBaseElement BackingEllipticArcBaseElement { get; }

        /// <summary>
        /// Protected, so instances are only created through derived proxies such as the ellipse
        /// proxy.
        /// </summary>
        protected EllipticArcBaseElementProxy(EllipticArcBaseElement element) : base(element)
        {
            BackingEllipticArcBaseElement = element;
        }

        /// <summary>
        /// Gets the linear representation of this elliptic arc element.
        /// </summary>
        /// <returns>a curve containing the individual primitives.</returns>
        public ICurveVectorProxy GetCurveVector()
        {
            var curveVector = BackingEllipticArcBaseElement.GetCurveVector();

            // A null curve vector stays null, so callers must check it before use.
            return curveVector == null ? null : new CurveVectorProxy(curveVector);
        }
    }
}
