// Stand-in for the model server's client library: the elements of an alignment and a station point.
namespace Cyvovo.Novapoint.Service
{
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    // Radii are signed: positive turns right (clockwise), negative turns left, 0 is straight.
    public class HorizontalAlignmentElement
    {
        public enum ElementType
        {
            LINE = 0, Straight = 0,
            CIRCULARARC = 1, Arc = 1,
            CLOTHOID = 2, Clothoid = 2,
            BLOSS = 3, Bloss = 3,
            BLOSSTS,
            HELMERTSCHULZE,
            WIENERBOGEN,
            WISCONSIN,
            Cosinusoidal,
            HalfSine,
            NswCubicParabola,
            RailRoad,
            Sulcus,
            TrCubicParabola,
        }

        public int ElementNo { get; set; }
        public ElementType HorizontalElementType { get; set; }
        public double StartX { get; set; }
        public double StartY { get; set; }
        public double EndX { get; set; }
        public double EndY { get; set; }
        public double FromStation { get; set; }
        public double ToStation { get; set; }
        public double FromRadius { get; set; }
        public double ToRadius { get; set; }
        public double Param { get; set; }
    }

    public class VerticalAlignmentElement
    {
        public enum ElementType
        {
            LINE = 0, TANGENT = 0, Linear = 0, Tangent = 0,
            CIRCULAR = 1, CIRCULARARC = 1, Arc = 1, CircularArc = 1,
            PARABOLA = 2, PARABOLIC = 2, Parabola = 2, ParabolicArc = 2,
        }

        public int ElementsNo { get; set; }
        public ElementType VerticalElementType { get; set; }
        public double StartStation { get; set; }
        public double EndStation { get; set; }
        public double StartElevation { get; set; }
        public double EndElevation { get; set; }
        public double StartGradient { get; set; }
        public bool Convex { get; set; }
        public double Constant { get; set; }
    }

    public class VerticalAlignmentPIElement
    {
        public int ElementsNo { get; set; }
        public double Station { get; set; }
        public double Height { get; set; }
        public double Radius { get; set; }
    }
}
