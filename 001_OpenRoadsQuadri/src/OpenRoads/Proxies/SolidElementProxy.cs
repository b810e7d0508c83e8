/*
 * Wraps a solid element; it adds no members beyond the surface-or-solid base.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET.Elements;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class SolidElementProxy : SurfaceOrSolidElementProxy, ISolidElementProxy
    {
        public SolidElement BackingSolidElement { get; }

        public SolidElementProxy(SolidElement element) : base(element)
        {
            BackingSolidElement = element;
        }
    }
}
