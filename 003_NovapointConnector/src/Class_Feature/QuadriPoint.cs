/*
 * Holds one point both in Novapoint coordinates (NDAPI_Point) and in Tekla model terms (a
 * ControlPoint plus a sphere-shaped TeklaPointPart), converting between them through a base point.
 * The constructors start from a feature, a raw point, an existing control point or an existing
 * beam. InsertQuadriPoint puts the control point and then the part into the model, so PointPart
 * must be set beforehand.
 */
using Tekla.Structures.Geometry3d;
using Point = Tekla.Structures.Geometry3d.Point;

using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using Tekla.Structures.Model;
using Tekla.Structures;


namespace NovapointConnector.Class_Feature
{
    public class QuadriPoint : QuadriImportedFeature
    {
        public TeklaPointPart PointPart;
        public Tekla.Structures.Model.ControlPoint ControlPoint = new Tekla.Structures.Model.ControlPoint();
        public NDAPI_Point NDAPI_Point { get; private set; } = new NDAPI_Point();

        /// <summary>
        /// Only the Novapoint point is taken here; ControlPoint stays default and PointPart null
        /// until SetConvertedTeklaPoint is called with a base point.
        /// </summary>
        public QuadriPoint(QuadriFeature inputFeature)
        {
            this.TS_Feature = inputFeature;
            SetInternalPoint(inputFeature);
        }

        public QuadriPoint(NDAPI_Point inputPoint, Tekla.Structures.Model.BasePoint inputBasepoint) 
        {
            this.NDAPI_Point = inputPoint;
            Point models_Point = PointConverter.ConvertCoordinateToTeklaModel(inputPoint, inputBasepoint);

            ControlPoint = new Tekla.Structures.Model.ControlPoint(models_Point);
            // TeklaPointPart reads ControlPoint.Point, so ControlPoint is assigned first.
            PointPart = new TeklaPointPart(this);
        }

        /// <summary>
        /// Leaves PointPart unset, so this object alone is not ready for InsertQuadriPoint.
        /// </summary>
        public QuadriPoint(Tekla.Structures.Model.ControlPoint inputControlPoint, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            Point convertedPoint = PointConverter.ConvertIntoNovapoint(inputControlPoint.Point, inputBasepoint);
            this.NDAPI_Point = new NDAPI_Point(convertedPoint.X, convertedPoint.Y, convertedPoint.Z);
            this.ControlPoint = inputControlPoint;
        }

        public QuadriPoint(Tekla.Structures.Model.Beam inputBeam, Tekla.Structures.Model.BasePoint inputBasepoint)
        {
            this.PointPart = new TeklaPointPart(inputBeam);

            // The beam's midpoint is taken as the point. For a part built by TeklaPointPart around
            // z = 100, the ends sit at 60 and 140, which gives back 100.
            Point beamPosition = GeometryHandler.GetMidPoint(inputBeam.StartPoint, inputBeam.EndPoint);
            this.ControlPoint = new ControlPoint(beamPosition);
            Point convertedPoint = PointConverter.ConvertIntoNovapoint(this.ControlPoint.Point, inputBasepoint);
            this.NDAPI_Point = new NDAPI_Point(convertedPoint.X, convertedPoint.Y, convertedPoint.Z);
        }

        /// <summary>
        /// If the control point fails to insert, the part is not inserted and false is returned.
        /// </summary>
        public bool InsertQuadriPoint() 
        {
            if (!ControlPoint.Insert()) 
            {
                return false;
            }
            PointPart.InsertPointPart();
            return true;
        }

        private void SetInternalPoint(QuadriFeature inputFeature)
        {
            var quadriPoint = inputFeature.Geometry as NDAPI_Point;

            if (quadriPoint != null)
            {
                this.NDAPI_Point = quadriPoint;
            }
        }

        /// <summary>
        /// Replaces ControlPoint and then PointPart from the current NDAPI_Point, in that order,
        /// because the part is built from the control point.
        /// </summary>
        public void SetConvertedTeklaPoint(Tekla.Structures.Model.BasePoint inputBasepoint) 
        {
            Point models_Point = PointConverter.ConvertCoordinateToTeklaModel(this.NDAPI_Point, inputBasepoint);

            this.ControlPoint = new Tekla.Structures.Model.ControlPoint(models_Point);
            
            this.PointPart = new TeklaPointPart(this);
        }
    }
}
