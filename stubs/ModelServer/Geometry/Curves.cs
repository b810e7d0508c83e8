// Stand-in for the model server's client library: the curve geometries.
using System.Collections.Generic;
using System.Linq;

namespace Cyvovo.Novapoint.Service.Geometry
{
    public class NDAPI_Curve : Geometry
    {
        public bool IsClosed { get; set; }
    }

    public class NDAPI_LineString : NDAPI_Curve
    {
        public List<NDAPI_Point> Points { get; set; } = new List<NDAPI_Point>();
    }

    public class PolylineVertex : Point
    {
        public double Bulge { get; set; }
    }

    public class NDAPI_Polyline : NDAPI_Curve
    {
        public List<PolylineVertex> Vertices { get; set; } = new List<PolylineVertex>();

        public bool HasUndifinedZ => Vertices.Any(v => v.Z <= NDAPI_Point.UndefinedZ + 0.5);

        public void AppendVertex(double x, double y, double z, double bulge = 0)
        {
            Vertices.Add(new PolylineVertex { X = x, Y = y, Z = z, Bulge = bulge });
        }
    }

    public class NDAPI_Circle : NDAPI_Curve
    {
        public NDAPI_Circle()
        {
        }

        public NDAPI_Circle(double x, double y, double radius)
        {
            Center = new NDAPI_Point(x, y);
            Radius = radius;
        }

        public NDAPI_Circle(double x, double y, double z, double radius)
        {
            Center = new NDAPI_Point(x, y, z);
            Radius = radius;
        }

        public NDAPI_Point Center { get; set; } = new NDAPI_Point();
        public double Radius { get; set; }
    }

    public class NDAPI_Arc3P : NDAPI_Curve
    {
        public NDAPI_Point StartPoint { get; set; }
        public NDAPI_Point MiddlePoint { get; set; }
        public NDAPI_Point EndPoint { get; set; }
    }

    public class NDAPI_CompositeCurve : NDAPI_Curve
    {
        public List<NDAPI_Curve> Segments { get; set; } = new List<NDAPI_Curve>();

        public void AddSegment(NDAPI_Curve segment) => Segments.Add(segment);
    }

    public class NDAPI_Conic : NDAPI_Curve
    {
        public double Eccentricity { get; set; }
        public double SemiLatusRectum { get; set; }
        public double Length { get; set; }
        public double StartConstrParam { get; set; }
        public double EndConstrParam { get; set; }
        public NDAPI_Point Center { get; set; }
        public NDAPI_Point MajorAxis { get; set; }
        public NDAPI_Point MinorAxis { get; set; }
        public NDAPI_Point StartPoint { get; set; }
        public NDAPI_Point EndPoint { get; set; }
    }

    public class NDAPI_NurbsCurve : NDAPI_Curve
    {
        public List<NDAPI_Point> ControlPoints { get; set; } = new List<NDAPI_Point>();
        public List<double> Knots { get; set; } = new List<double>();
        public List<double> Weights { get; set; } = new List<double>();
        public int Order { get; set; }
    }

    public class NDAPI_DesignCurve : NDAPI_Curve
    {
        public List<HorizontalAlignmentElement> HorizontalSegments { get; set; } = new List<HorizontalAlignmentElement>();
        public List<VerticalAlignmentPIElement> VerticalSegments { get; set; } = new List<VerticalAlignmentPIElement>();
    }

    public class NDAPI_ExtendedDesignCurve : NDAPI_DesignCurve
    {
        public List<VerticalAlignmentElement> VerticalElements { get; set; } = new List<VerticalAlignmentElement>();
    }
}
