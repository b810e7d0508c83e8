/*
 * Shared base for line-string element proxies; the protected constructor means only subclasses
 * such as LineStringElementProxy create it.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET.Elements;

    [ExcludeFromCodeCoverage]
    public class LineStringBaseElementProxy : ElementProxy, ILineStringBaseElementProxy
    {
        public LineStringBaseElement BackingBaseElement { get; }

        protected LineStringBaseElementProxy(LineStringBaseElement element) : base(element)
        {
            this.BackingBaseElement = element;
        }

        /// <summary>
        /// Fetches the curve vector again and wraps it in a new proxy on every call.
        /// </summary>
        public ICurveVectorProxy GetCurveVector() => new CurveVectorProxy(BackingBaseElement.GetCurveVector());
    }
}
