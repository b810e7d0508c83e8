/*
 * Wraps a B-spline curve element behind IBSplineElementProxy, keeping the typed element beside the
 * base ElementProxy and handing out its curve vector as a new CurveVectorProxy.
 */
using Bentley.DgnPlatformNET.Elements;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    public class BSplineElementProxy : ElementProxy, IBSplineElementProxy
    {
        public BSplineCurveElement BackingBSplineElement { get; }

        public BSplineElementProxy(BSplineCurveElement element) : base(element)
        {
            BackingBSplineElement = element;
        }

        public ICurveVectorProxy GetCurveVector()
        {
            return new CurveVectorProxy(BackingBSplineElement.GetCurveVector());
        }
    }
}
