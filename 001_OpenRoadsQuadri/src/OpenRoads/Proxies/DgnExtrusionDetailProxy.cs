/*
 * Exposes the parameters of an extrusion solid primitive: the base curve as a curve vector proxy
 * and the extrusion direction as a vector proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DgnExtrusionDetailProxy : IDgnExtrusionDetailProxy
    {
        public DgnExtrusionDetail BackingDgnExtrusionDetail { get; }

        public DgnExtrusionDetailProxy(DgnExtrusionDetail detail)
        {
            BackingDgnExtrusionDetail = detail;
        }

        public ICurveVectorProxy BaseCurve
        {
            get
            {
                // A missing base curve gives null, whereas ExtrusionVector is always wrapped in a
                // new vector proxy.
                if (BackingDgnExtrusionDetail.BaseCurve == null)
                {
                    return null;
                }
                return new CurveVectorProxy(BackingDgnExtrusionDetail.BaseCurve);
            }
        }

        public IDVector3dProxy ExtrusionVector
        {
            get
            {
                return new DVector3dProxy(BackingDgnExtrusionDetail.ExtrusionVector);
            }
        }
    }
}
