/*
 * Wraps a shape element; it adds no members beyond the line-string element base.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET.Elements;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ShapeElementProxy : LineStringBaseElementProxy, IShapeElementProxy
    {
        public ShapeElement BackingShapeElement { get; }

        public ShapeElementProxy(ShapeElement element) : base(element)
        {
            BackingShapeElement = element;
        }
    }
}
