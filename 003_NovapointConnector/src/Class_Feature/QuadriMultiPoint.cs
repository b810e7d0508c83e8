/*
 * Collects the point members of a multipoint feature as QuadriPoint objects. Geometry that is not
 * a multipoint leaves the list empty, and members that are not points are skipped.
 */
using System.Collections.Generic;

using Cyvovo.Novapoint.Service.Geometry;


namespace NovapointConnector.Class_Feature
{
    public class QuadriMultiPoint : QuadriImportedFeature
    {
        public List<QuadriPoint> QuadriPointList = new List<QuadriPoint>();

        public QuadriMultiPoint(QuadriFeature inputFeature, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            // Each point is converted on its own through the base point.
            TS_Feature = inputFeature;
            SetMultiPoint(inputFeature, inputBasepoint);
        }

        private void SetMultiPoint(QuadriFeature inputFeature, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            NDAPI_MultiPoint quadriMultiPoint = inputFeature.Geometry as NDAPI_MultiPoint;

            if (quadriMultiPoint == null)
            {
                return;
            }

            foreach (var geometryPart in quadriMultiPoint.Geometries)
            {
                NDAPI_Point quadriPoint = geometryPart as NDAPI_Point;

                if (quadriPoint != null)
                {
                    // This QuadriPoint constructor both converts the point and builds its
                    // TeklaPointPart, so each entry already has the control point and part that
                    // InsertQuadriPoint inserts.
                    QuadriPointList.Add(new QuadriPoint(quadriPoint, inputBasepoint));
                }
            }
        }
    }
}
