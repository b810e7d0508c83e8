/*
 * Shared base for chain-header elements such as complex shapes and complex strings, exposing the
 * element's curve vector through a proxy.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ChainHeaderElementProxy : ElementProxy, IChainHeaderElementProxy
    {
        public ChainHeaderElement BackingChainHeaderElement { get; }

        /// <summary>
        /// Protected, so instances come only from subclasses that pass in their concrete element.
        /// </summary>
        protected ChainHeaderElementProxy(ChainHeaderElement element) : base(element)
        {
            BackingChainHeaderElement = element;
        }

        public ICurveVectorProxy GetCurveVector()
        {
            var curveVector = BackingChainHeaderElement.GetCurveVector();
            // A null curve vector from the element gives null instead of a proxy around null.
            if (curveVector == null)
            {
                return null;
            }
            return new CurveVectorProxy(curveVector);
        }
    }
}
