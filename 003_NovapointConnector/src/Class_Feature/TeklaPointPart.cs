/*
 * Represents a point as a beam part, either built as a sphere-profile beam around the point or
 * wrapping an existing beam. InsertPointPart inserts the beam and tags it with the point-type user
 * property.
 */
using Tekla.Structures.Geometry3d;

using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace NovapointConnector.Class_Feature
{
    public class TeklaPointPart
    {
        public string TeklaName = "QTC_POINT";
        public Tekla.Structures.Model.Beam PointPart = new Tekla.Structures.Model.Beam();

        public TeklaPointPart(QuadriPoint inputPoint)
        {
            this.GeneratePointPart(inputPoint.ControlPoint.Point);
        }

        public TeklaPointPart(Tekla.Structures.Model.Beam inputBeam)
        {
            PointPart = inputBeam;
        }

        private void GeneratePointPart(Point inputPoint) 
        {
            this.PointPart.Name = this.TeklaName;

            // The beam runs from 40 below to 40 above the point along Z, with middle depth and
            // plane, so its midpoint is the point; for example, z = 100 gives ends at 60 and 140.
            PointPart.StartPoint = new Point(inputPoint.X, inputPoint.Y, inputPoint.Z - 40);
            PointPart.EndPoint = new Point(inputPoint.X, inputPoint.Y, inputPoint.Z + 40);
            PointPart.Profile = new Profile { ProfileString = "SPHERE80" };
            PointPart.Class = "4";
            PointPart.Position = new Position() { Depth = Position.DepthEnum.MIDDLE, Plane = Position.PlaneEnum.MIDDLE };
            PointPart.Material.MaterialString = "Misc_Undefined";
        }

        public bool InsertPointPart() 
        {            
            PointPart.Insert();
            // The tag is written after Insert, on the inserted beam.
            PointPart.SetUserProperty(CommonStrings.QTC_TAG_NAME, QuadriType.POINT.ToString());
            return true;
        }
    }
}
