/*
 * Wraps a line-string element; curve-vector access comes from LineStringBaseElementProxy, and this
 * class only keeps the element under its own typed property.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET.Elements;
    using Bentley.GeometryNET;

    [ExcludeFromCodeCoverage]
    public class LineStringElementProxy : LineStringBaseElementProxy, ILineStringElementProxy
    {
        public LineStringElement BackingLineStringElement { get; }

        public LineStringElementProxy(LineStringElement element) : base(element)
        {
            this.BackingLineStringElement = element;
        }
    }
}
