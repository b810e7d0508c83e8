/*
 * Wraps a line element and adds curve-vector access on top of ElementProxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;
    using Bentley.DgnPlatformNET.Elements;
    using Bentley.ECObjects.Schema;
    using Bentley.GeometryNET;

    [ExcludeFromCodeCoverage]
    public class LineElementProxy : ElementProxy, ILineElementProxy
    {
        public LineElement BackingLineElement { get; }

        public LineElementProxy(LineElement element) : base(element)
        {
            this.BackingLineElement = element;
        }

        /// <summary>
        /// Each call fetches the curve vector again and wraps it in a new proxy; nothing is cached,
        /// so repeated calls give distinct proxy objects.
        /// </summary>
        public ICurveVectorProxy GetCurveVector() => new CurveVectorProxy(BackingLineElement.GetCurveVector());
    }
}
