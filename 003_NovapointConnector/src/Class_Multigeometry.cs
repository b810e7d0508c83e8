/*
 * Flattens a possibly nested multigeometry into a list of QuadriFeature objects, one for each leaf
 * geometry whose runtime type is recognized. Unsupported or malformed leaves produce no feature
 * and add a warning line instead. UnpackMultiGeometry recurses into nested multigeometries and
 * passes every other geometry to GetQuadriType, which picks a QuadriType by testing the runtime
 * type in a fixed order. The caller owns the result list and the error builder, and both
 * accumulate across all recursive calls. ConvertedMultiGeometry only pairs a Tekla model object
 * with the multigeometry it was converted from.
 */
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using System.Collections.Generic;
using System.Text;
using Cyvovo.Novapoint.Service;
using System.Linq;

namespace NovapointConnector
{
    // This class is used by the Import Process to store the converetd type from the raw input  NovaPoint geometries
    public class ConvertedMultiGeometry
    {
        public Tekla.Structures.Model.ModelObject TeklaObject { get; set; }
        public NDAPI_MultiGeometry QuadriMultiGeometry { get; set; }

        /// <summary>
        /// Both values are stored as given, with no null checks.
        /// </summary>
        public ConvertedMultiGeometry(Tekla.Structures.Model.ModelObject inputTeklaPart, NDAPI_MultiGeometry inputNovaMultiGeometry)
        {
            this.QuadriMultiGeometry = inputNovaMultiGeometry;
            TeklaObject = inputTeklaPart;
        }
    }

    public static class QuadriMultiGeometry
    {
        /// <summary>
        /// Walks the tree depth-first and expands nested multigeometries in place, so for [A,
        /// Multi[B, C], D] the list receives A, B, C, D. allfeatures and Error are passed by ref
        /// but never reassigned, so every addition lands in the caller's instances.
        /// </summary>
        public static void UnpackMultiGeometry(NDAPI_MultiGeometry inputMultiGeom, Feature inputFeature, Task inputCurrentTask, Task.ClippingMode clippingMode, ref List<QuadriFeature> allfeatures, ref StringBuilder Error)
        {
            //// MULTIGEOMERTY containing nothing
            if (inputMultiGeom.Geometries.Count == 0)
            {
                // An empty multigeometry adds no feature and no warning.
                return;
            }

            // MULTIGEOMETRY containting 1 or more type
            foreach (Geometry geom in inputMultiGeom.Geometries)
            {
                // There is no depth limit, so nesting depth is bounded only by the call stack.
                NDAPI_MultiGeometry nestedMulti = geom as NDAPI_MultiGeometry;
                if (nestedMulti != null)
                {
                    // This is Multi geomety
                    UnpackMultiGeometry(nestedMulti, inputFeature, inputCurrentTask, clippingMode, ref allfeatures, ref Error);
                }
                else
                {
                    QuadriFeature quadriFeature = GetQuadriType(geom, inputCurrentTask, inputFeature, clippingMode, ref Error);
                    // A null result means GetQuadriType already wrote its warning, so the leaf is
                    // simply skipped here.
                    if (quadriFeature != null)
                    {
                        allfeatures.Add(quadriFeature);
                    }
                }
            }
        }

        /// <summary>
        /// The first matching test wins, in this order: design curve, TIN surface, point,
        /// multipoint, polyline, bounded solid, extrusion solid. Anything else, including a
        /// multigeometry passed in directly, returns null and appends a warning to Error.
        /// </summary>
        public static QuadriFeature GetQuadriType(Geometry quadriGeometry, Task inputCurrentTask, Feature inputFeature, Task.ClippingMode clippingMode, ref StringBuilder Error)
        {
            NDAPI_DesignCurve designcurve = quadriGeometry as NDAPI_DesignCurve;
            if (designcurve != null)
            {
                return new QuadriFeature(QuadriType.ALIGNMENT, inputCurrentTask, inputFeature, designcurve, clippingMode);
            }

            NDAPI_TinSurface tinSurface = quadriGeometry as NDAPI_TinSurface;
            if (tinSurface != null)
            {

                return new QuadriFeature(QuadriType.SURFACE, inputCurrentTask, inputFeature, tinSurface, clippingMode);
            }

            NDAPI_Point point = quadriGeometry as NDAPI_Point;
            if (point != null)
            {
                return new QuadriFeature(QuadriType.POINT, inputCurrentTask, inputFeature, point, clippingMode);
            }
            NDAPI_MultiPoint multipoint = quadriGeometry as NDAPI_MultiPoint;
            if (multipoint != null)
            {
                return new QuadriFeature(QuadriType.MULTIPOINT, inputCurrentTask, inputFeature, multipoint, clippingMode);
            }

            NDAPI_Polyline polyline = quadriGeometry as NDAPI_Polyline;
            if (polyline != null)
            {
                return new QuadriFeature(QuadriType.LINE, inputCurrentTask, inputFeature, polyline, clippingMode);
            }


            NDAPI_BoundedSolid boundedSolid = quadriGeometry as NDAPI_BoundedSolid;
            if (boundedSolid != null)
            {
                // Only the first boundary is inspected; the remaining boundaries are not
                // type-checked.
                if (boundedSolid.Boundaries.Count != 0)
                {
                    // The feature is constructed before the boundary type is checked, so its
                    // constructor runs even when the result is thrown away below.
                    QuadriFeature _quadriFeature = new QuadriFeature(QuadriType.BOUNDEDSOLID, inputCurrentTask, inputFeature, boundedSolid, clippingMode);

                    if (boundedSolid.Boundaries[0] is NDAPI_TinSurface)
                        return _quadriFeature;

                    else if (boundedSolid.Boundaries[0] is NDAPI_BoundedSurface)
                        return _quadriFeature;

                    else
                    {
                        // The feature is formatted through its ToString, so the warning shows
                        // whatever text that produces for the id.
                        Error.AppendLine(string.Format("Warning: Unsupported boundary in bounded solid. Feature with id: {0} not imported.", inputFeature));
                        return null;
                    }
                }
                else
                {
                    Error.AppendLine(string.Format("Warning: Invalid geometry. Feature with id: {0} not imported.", inputFeature));
                    return null;
                }
            }

            NDAPI_ExtrusionSolid extrusionSolid = quadriGeometry as NDAPI_ExtrusionSolid;
            if (extrusionSolid != null)
            {
                return new QuadriFeature(QuadriType.EXTRUSION, inputCurrentTask, inputFeature, extrusionSolid, clippingMode);
            }

            // Fall-through for every unrecognized geometry type.
            Error.AppendLine(string.Format("Warning: Invalid geometry. Feature with id: {0} not imported.", inputFeature));

            return null;
        }
    }
}
