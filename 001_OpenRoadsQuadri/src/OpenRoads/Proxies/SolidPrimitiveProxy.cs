/*
 * Wraps a solid primitive so callers can test its kind and pull out type-specific details. Each Is
 * check compares the primitive type with a single enum value. Each TryGet call turns a null detail
 * into a null proxy; otherwise it wraps the detail in its matching proxy. Callers can either test
 * the kind first, or try each detail and check for null.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.GeometryNET;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class SolidPrimitiveProxy : ISolidPrimitiveProxy
    {
        public SolidPrimitive BackingSolidPrimitive { get; }

        public SolidPrimitiveProxy(SolidPrimitive solidPrimitive)
        {
            BackingSolidPrimitive = solidPrimitive;
        }

        /// <summary>
        /// True only for a ruled sweep; the other Is checks each match exactly one primitive type.
        /// </summary>
        public bool IsDgnRuledSweep()
        {
            return BackingSolidPrimitive.PrimitiveType == SolidPrimitiveType.DgnRuledSweep;
        }

        public bool IsDgnCone()
        {
            return BackingSolidPrimitive.PrimitiveType == SolidPrimitiveType.DgnCone;
        }

        public bool IsDgnExtrusion()
        {
            return BackingSolidPrimitive.PrimitiveType == SolidPrimitiveType.DgnExtrusion;
        }

        public bool IsDgnBox()
        {
            return BackingSolidPrimitive.PrimitiveType == SolidPrimitiveType.DgnBox;
        }

        public bool IsDgnSphere()
        {
            return BackingSolidPrimitive.PrimitiveType == SolidPrimitiveType.DgnSphere;
        }

        /// <summary>
        /// Null when the primitive is not a ruled sweep or the detail is unavailable; otherwise the
        /// detail is wrapped.
        /// </summary>
        public IDgnRuledSweepDetailProxy TryGetDgnRuledSweepDetail()
        {
            DgnRuledSweepDetail detail = BackingSolidPrimitive.TryGetDgnRuledSweepDetail();
            if(detail == null)
            {
                return null;
            }
            return new DgnRuledSweepDetailProxy(detail);
        }

        /// <summary>
        /// Same pattern as the ruled-sweep case: null passes through, otherwise a cone-detail proxy
        /// comes back.
        /// </summary>
        public IDgnConeDetailProxy TryGetDgnConeDetail()
        {
            DgnConeDetail detail = BackingSolidPrimitive.TryGetDgnConeDetail();
            if(detail == null)
            {
                return null;
            }
            return new DgnConeDetailProxy(detail);
        }

        /// <summary>
        /// Null when no extrusion detail is available; otherwise an extrusion-detail proxy.
        /// </summary>
        public IDgnExtrusionDetailProxy TryGetDgnExtrusionDetail()
        {
            DgnExtrusionDetail detail = BackingSolidPrimitive.TryGetDgnExtrusionDetail();
            if(detail == null)
            {
                return null;
            }
            return new DgnExtrusionDetailProxy(detail);
        }

        /// <summary>
        /// Null when no box detail is available; otherwise a box-detail proxy.
        /// </summary>
        public IDgnBoxDetailProxy TryGetDgnBoxDetail()
        {
            DgnBoxDetail detail = BackingSolidPrimitive.TryGetDgnBoxDetail();
            if(detail == null)
            {
                return null;
            }
            return new DgnBoxDetailProxy(detail);
        }

        /// <summary>
        /// Null when no sphere detail is available; otherwise a sphere-detail proxy.
        /// </summary>
        public IDgnSphereDetailProxy TryGetDgnSphereDetail()
        {
            DgnSphereDetail detail = BackingSolidPrimitive.TryGetDgnSphereDetail();
            if(detail == null)
            {
                return null;
            }
            return new DgnSphereDetailProxy(detail);
        }

        /// <summary>
        /// Gives the primitive type's enum name, which is handy in logs and debugger views.
        /// </summary>
        public override string ToString()
        {
            return BackingSolidPrimitive.PrimitiveType.ToString();
        }
    }
}
