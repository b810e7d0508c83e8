/*
 * Base proxy for surface or solid elements that can hand back their solid primitive in wrapped
 * form.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET.Elements;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class SurfaceOrSolidElementProxy : ElementProxy, ISurfaceOrSolidElementProxy
    {
        public SurfaceOrSolidElement BackingSurfaceOrSolid { get; }

        protected SurfaceOrSolidElementProxy(SurfaceOrSolidElement element) : base(element)
        {
            BackingSurfaceOrSolid = element;
        }

        /// <summary>
        /// Null when the element yields no solid primitive; otherwise a new SolidPrimitiveProxy
        /// each call.
        /// </summary>
        public ISolidPrimitiveProxy GetSolidPrimitive()
        {
            var solidPrimitive = BackingSurfaceOrSolid.GetSolidPrimitive();
            if(solidPrimitive == null)
            {
                return null;
            }
            return new SolidPrimitiveProxy(solidPrimitive);
        }
    }
}
