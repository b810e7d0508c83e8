// Stand-in for the model server's client library: surfaces, solids and collections of geometry.
using System.Collections.Generic;

namespace Cyvovo.Novapoint.Service.Geometry
{
    public class NDAPI_BoundedSurface : Geometry
    {
        public NDAPI_Curve OuterRing { get; set; }
        public List<NDAPI_Curve> InnerRings { get; set; } = new List<NDAPI_Curve>();
        public NDAPI_Point RepresentationPoint { get; set; }

        public void AddInnerRing(NDAPI_Curve ring) => InnerRings.Add(ring);
    }

    public class NDAPI_TinSurface : Geometry
    {
        public List<NDAPI_Point> Vertexes { get; set; } = new List<NDAPI_Point>();
        public List<uint> Indexes { get; set; } = new List<uint>();
        public NDAPI_BoundedSurface Boundary { get; set; }

        public void AddVertex(double x, double y, double z) => Vertexes.Add(new NDAPI_Point(x, y, z));

        public void AddIndex(uint index) => Indexes.Add(index);
    }

    public class NDAPI_NurbsSurface : Geometry
    {
        public List<NDAPI_Point> ControlPoints { get; set; } = new List<NDAPI_Point>();
        public List<double> KnotsU { get; set; } = new List<double>();
        public List<double> KnotsV { get; set; } = new List<double>();
        public List<double> Weights { get; set; } = new List<double>();
        public int NumControlPointsU { get; set; }
        public int NumControlPointsV { get; set; }
        public int OrderU { get; set; }
        public int OrderV { get; set; }
        public NDAPI_BoundedSurface Boundary { get; set; }
    }

    public class NDAPI_Solid : Geometry
    {
    }

    public class NDAPI_BoundedSolid : NDAPI_Solid
    {
        public List<Geometry> Boundaries { get; set; } = new List<Geometry>();

        public void AddBoundary(Geometry boundary) => Boundaries.Add(boundary);
    }

    public class NDAPI_ExtrusionSolid : NDAPI_Solid
    {
        public NDAPI_Curve ExtrusionCurve { get; set; }
        public NDAPI_Point ReferencePoint { get; set; }
        public List<Geometry> Shells { get; set; } = new List<Geometry>();
        public List<ShellSection> ShellSections { get; set; } = new List<ShellSection>();

        public void AddShell(NDAPI_BoundedSurface shell) => Shells.Add(shell);

        public void AddShellSection(ShellSection section) => ShellSections.Add(section);

        public class ShellSection
        {
            public int PlacementInDimension { get; set; }
            public int PlacementOutDimension { get; set; }
            public double LengthOffset { get; set; }
            public NDAPI_Point RefLocation { get; set; }
            public List<NDAPI_Point> RefDirections { get; set; } = new List<NDAPI_Point>();
        }
    }

    public class NDAPI_MultiGeometry : Geometry
    {
        public List<Geometry> Geometries { get; set; } = new List<Geometry>();

        public Geometry this[int index] => Geometries[index];

        public void AddGeometry(Geometry geometry) => Geometries.Add(geometry);
    }

    // Not a multi geometry: 003 takes those apart before it looks for multipoints.
    public class NDAPI_MultiPoint : Geometry
    {
        public List<Geometry> Geometries { get; set; } = new List<Geometry>();
    }

    public class NDAPI_Annotation : Geometry
    {
        public List<string> Texts { get; set; } = new List<string>();
        public List<NDAPI_Point> InsertionPoints { get; set; } = new List<NDAPI_Point>();
        public List<NDAPI_Polyline> LocationCurves { get; set; } = new List<NDAPI_Polyline>();

        public void AddText(string text) => Texts.Add(text);

        public void AddInsertionPoint(NDAPI_Point point) => InsertionPoints.Add(point);

        public void AddLocationCurve(NDAPI_Polyline curve) => LocationCurves.Add(curve);
    }

    public class TriangleSet
    {
        public List<NDAPI_Point> Vertices { get; set; } = new List<NDAPI_Point>();
        public List<uint> Indexes { get; set; } = new List<uint>();
    }
}
