using Tekla.Structures.Geometry3d;
using Point = Tekla.Structures.Geometry3d.Point;

namespace NovapointConnector
{
    public class TeklaRebar
    {
        public Tekla.Structures.Geometry3d.LineSegment Leg { get; private set; }

        // Original start/end points of different segments of the rebar
        public Point StartBendCentrePoint { get; set; }
        public Point EndBendCentrePoint { get; set; }

        // Calculated points after taking Slant+EndSlant+Tolerance into account
        public Point CalculatedStart { get; set; }
        public Point CalculatedEnd { get; set; }

        // Calculated radius from NovaPoint override control dialog
        public double StartBendRadius { get; private set; }
        public double EndBendRadius { get; private set; }
        public double Diameter { get; private set; }

        /// <summary>
        /// Rotation centres default to a new Point rather than null, so callers can read them
        /// before they are set.
        /// </summary>
        public Point StartRotationCentrePoint { get; set; } = new Point();
        public Point EndRotationCentrePoint { get; set; } = new Point();

        /// <summary>
        /// Start and end bend radii and the diameter are fixed at construction; the calculated end
        /// points begin equal to the leg's own points and are adjusted later through their public
        /// setters.
        /// </summary>
        public TeklaRebar(Tekla.Structures.Geometry3d.LineSegment inputLeg, double inputStartBend, double inputEndBend, double inputDiameter)
        {
            this.Leg = inputLeg;

            // Copies the leg's end points so later adjustments to the calculated points leave the
            // Leg segment itself untouched.
            CalculatedStart = Leg.StartPoint;
            CalculatedEnd = Leg.EndPoint;

            // Calculated conversion from BendAngle to BendRadius in NovaPoint
            StartBendRadius = inputStartBend;
            EndBendRadius = inputEndBend;

            Diameter = inputDiameter;
        }
    }
}
