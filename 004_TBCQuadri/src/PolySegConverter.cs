/*
 * Converts geometry between the PolySeg model and Novapoint NDAPI types in both directions: point
 * lists to and from line strings, segment chains to and from bulge polylines, and horizontal and
 * vertical alignment element lists to PolySegs. Polyline export writes each arc as a doubled bulge
 * from SegmentFittingHelper.RadiusToBulge, and import halves it again before BulgeToRadius, so
 * both directions share one bulge scale. They also share one sign rule: a right-hand arc carries a
 * negative radius. Every conversion method returns true and creates its output even for empty
 * input, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TBCQuadri.Proxies;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Geometry.PolySeg.Segment;
using Trimble.Vce.Alignment.RoadIntersection;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;


namespace TBCQuadri
{
  internal class PolySegConverter : IPolySegConverter
  {
    /// <summary>
    /// Marker Z written for any vertex whose point is not 3D when exporting to a polyline.
    /// </summary>
    private const double UndefinedZ = -999999d;

    /// <summary>
    /// Copies each point from ToPoint3DArray in order, keeping Z only on points flagged 3D; no
    /// bulge or segment type is carried over.
    /// </summary>
    public bool PolySeg2NDAPI_LineString(IPolySegProxy poly, out NDAPI_LineString line)
    {
      var list = poly.ToPoint3DArray();
      var points = new List<NDAPI_Point>();

      foreach (var nd in list)
      {
        if (nd.Is3D)
        {
          points.Add(new NDAPI_Point(nd.X, nd.Y, nd.Z));
        }
        else
        {
          points.Add(new NDAPI_Point(nd.X, nd.Y));
        }
      }

      line = new NDAPI_LineString()
      {
        Points = points
      };

      return true;
    }

    /// <summary>
    /// Emits one vertex per segment at its begin point, carrying the bulge of the segment that
    /// starts there, then one closing vertex at the last end point with bulge 0. Lines get bulge 0;
    /// segments that are neither line nor arc append no begin vertex.
    /// </summary>
    public bool PolySeg2NDAPI_Polyline(IPolySegProxy poly, out NDAPI_Polyline polyline)
    {
      polyline = new NDAPI_Polyline();

      for (var segment = poly.FirstSegment; segment != null; segment = poly.Next(segment))
      {
        poly.Previous(segment);

        if (segment.TryGetLine(out var theLine))
        {
          polyline.AppendVertex(segment.BeginPoint.X, segment.BeginPoint.Y, segment.BeginPoint.Is3D ? segment.BeginPoint.Z : UndefinedZ, 0);
        }
        else if (segment.TryGetArc(out var theArc))
        {
          double signedRadius;

          // Right-hand arcs get a negative radius; NDAPI_Polyline2PolySeg reads a positive radius
          // back as a left-hand arc.
          if (segment.IsRightSide())
          {
            signedRadius = -theArc.Radius;
          }
          else
          {
            signedRadius = theArc.Radius;
          }

          bool segmentLargerThanHalfCircle = theArc.Delta > Math.PI;
          double distance2D = theArc.BeginPoint.Distance2D(theArc.EndPoint);
          // An arc longer than a half circle whose begin and end lie within 0.00001 in 2D has no
          // usable chord, so it is split at its midpoint into two halves, each under a half
          // circle, written as two vertices with largeArc false.
          if (segmentLargerThanHalfCircle && distance2D < 0.00001)
          {
            var middlePoint = segment.ComputePoint(0.5);
            double theBulge = SegmentFittingHelper.RadiusToBulge(theArc.BeginPoint.X, theArc.BeginPoint.Y, middlePoint.X, middlePoint.Y, signedRadius, false);
            // Doubled to the polyline's bulge scale; NDAPI_Polyline2PolySeg halves it again.
            double correctBulge = 2 * theBulge;
            polyline.AppendVertex(theArc.BeginPoint.X, theArc.BeginPoint.Y, theArc.BeginPoint.Is3D ? theArc.BeginPoint.Z : UndefinedZ, correctBulge);

            theBulge = SegmentFittingHelper.RadiusToBulge(middlePoint.X, middlePoint.Y, theArc.EndPoint.X, theArc.EndPoint.Y, signedRadius, false);
            correctBulge = 2 * theBulge;
            polyline.AppendVertex(middlePoint.X, middlePoint.Y, middlePoint.Is3D ? middlePoint.Z : UndefinedZ, correctBulge);
          }
          else
          {
            // One bulge from the chord, with the large-arc flag telling the helper which of the
            // two arcs over that chord is meant.
            double theBulge = SegmentFittingHelper.RadiusToBulge(theArc.BeginPoint.X, theArc.BeginPoint.Y, theArc.EndPoint.X, theArc.EndPoint.Y, signedRadius, segmentLargerThanHalfCircle);
            double correctBulge = 2 * theBulge;
            polyline.AppendVertex(theArc.BeginPoint.X, theArc.BeginPoint.Y, theArc.BeginPoint.Is3D ? theArc.BeginPoint.Z : UndefinedZ, correctBulge);
          }
        }

        // After the last segment its end point is added as the final vertex and the loop stops;
        // without it the polyline would lack the end of the chain.
        if (poly.Next(segment) == null)
        {
          // The last point
          polyline.AppendVertex(segment.EndPoint.X, segment.EndPoint.Y, segment.EndPoint.Is3D ? segment.EndPoint.Z : UndefinedZ, 0);
          break;
        }
      }

      return true;
    }

    /// <summary>
    /// Horizontal segments become the plan geometry psh and vertical PI elements the profile psv in
    /// station and height, built with circular arcs; a null list leaves the matching output as an
    /// empty PolySeg.
    /// </summary>
    public bool NDAPI_DesignCurve2PolySeg(NDAPI_DesignCurve curve, out Trimble.Vce.Geometry.PolySeg.PolySeg psh, out Trimble.Vce.Geometry.PolySeg.PolySeg psv)
    {
      psh = new Trimble.Vce.Geometry.PolySeg.PolySeg();
      psv = new Trimble.Vce.Geometry.PolySeg.PolySeg();

      if (curve.HorizontalSegments != null)
      {
        psh = GetPolysegFromHorizontalAlignmentElementList(curve.HorizontalSegments);
      }

      if (curve.VerticalSegments != null)
      {
        psv = GetPolysegFromVerticalAlignmentPIElementList(curve.VerticalSegments, false);
      }

      return true;
    }

    /// <summary>
    /// Runs in two passes: first a vertex list plus, per vertex, the signed radius and large-arc
    /// flag of the segment that starts there, then one segment per pair of consecutive vertices.
    /// Example: vertices A with bulge b, B with bulge 0, and C give an arc A to B from radius entry
    /// 0 and a line B to C.
    /// </summary>
    public bool NDAPI_Polyline2PolySeg(NDAPI_Polyline line, out Trimble.Vce.Geometry.PolySeg.PolySeg poly)
    {
      poly = new Trimble.Vce.Geometry.PolySeg.PolySeg();

      List<Point3D> lineVertices = new List<Point3D>();
      List<double> bulgeList = new List<double>();
      List<bool> isLargeArc = new List<bool>();
      var verticesList = line.Vertices;

      for (var index = 0; index < verticesList.Count; ++index)
      {
        // With HasUndifinedZ set, every vertex loses its Z and the PolySeg becomes 2D.
        if (line.HasUndifinedZ)
        {
          lineVertices.Add(new Point3D(verticesList[index].X, verticesList[index].Y));
        }
        else if (!double.IsNaN(verticesList[index].X) && !double.IsNaN(verticesList[index].Y) && !double.IsNaN(verticesList[index].Z))
        {
          lineVertices.Add(new Point3D(verticesList[index].X, verticesList[index].Y, verticesList[index].Z));
        }
        else
        {
          lineVertices.Add(new Point3D(verticesList[index].X, verticesList[index].Y, verticesList[index].Z));
        }

        // Bulges within 1e-7 of zero count as straight; bulgeList then stores radius 0, since it
        // holds radii rather than bulges.
        if (Math.Abs(verticesList[index].Bulge) > 1e-7)
        {
          double radius = 0;
          bool largeArc = false;

          // A bulge on the last vertex has no following vertex to form a chord with, so its radius
          // stays 0.
          if (index + 1 < verticesList.Count)
          {
            var correctBulge = verticesList[index].Bulge / 2;
            radius = SegmentFittingHelper.BulgeToRadius(verticesList[index].X, verticesList[index].Y, verticesList[index + 1].X, verticesList[index + 1].Y, correctBulge, out largeArc);
          }

          bulgeList.Add(radius);
          isLargeArc.Add(largeArc);
        }
        else
        {
          bulgeList.Add(0);
          isLargeArc.Add(false);
        }
      }

      var thePolySeg = new Trimble.Vce.Geometry.PolySeg.PolySeg();
      for (int i = 0; i < lineVertices.Count - 1; i++)
      {
        var begX = lineVertices[i].X;
        var begY = lineVertices[i].Y;
        var endX = lineVertices[i + 1].X;
        var endY = lineVertices[i + 1].Y;
        Point3D p1 = lineVertices[i];
        Point3D p2 = lineVertices[i + 1];

        // Segments under 0.0001 long in 2D are dropped, so repeated vertices add no segment; the
        // next segment still starts at the following vertex.
        if (Point3D.Distance2D(ref p1, ref p2) < 0.0001)
        {
          continue;
        }

        if (Math.Abs(bulgeList[i]) > 0)
        {
          // The arc is rebuilt from three points: the helper turns chord, radius and large-arc
          // flag into a midpoint, and GetThreePointArcProperties yields the centre.
          SegmentFittingHelper.ArcMiddlePoint(begX, begY, endX, endY, bulgeList[i], isLargeArc[i], out var xMid, out var yMid);
          var middle = new Point3D(xMid, yMid);

          // A positive radius is treated as a left-hand arc, matching the sign used on export.
          var side = (bulgeList[i] > 0 ? Side.Left : Side.Right);
          Trimble.Vce.Geometry.Arc.GetThreePointArcProperties(ref p1, ref middle, ref p2,
            out var aCenterPoint, out double circularArcAngle, out bool computedDirectionIsCW,
            out bool computedIsLargeArc, out double radius);
          // When no centre can be found, a straight segment is added in place of the arc.
          if (!aCenterPoint.IsUndefined)
          {
            thePolySeg.Add(new Trimble.Vce.Geometry.PolySeg.Segment.Arc(p1, aCenterPoint, p2, side));
          }
          else
          {
            thePolySeg.Add(new Trimble.Vce.Geometry.PolySeg.Segment.Line(p1, p2));
          }

        }
        else
        {
          var line1 = new Trimble.Vce.Geometry.PolySeg.Segment.Line(lineVertices[i], lineVertices[i + 1]);
          thePolySeg.Add(line1);
        }
      }

      poly = thePolySeg;

      return true;
    }

    /// <summary>
    /// Each point keeps Z unless its Z is flagged undefined while X and Y are numbers; the whole
    /// list is then added to the PolySeg in one call, in order.
    /// </summary>
    public bool NDAPI_LineString2PolySeg(NDAPI_LineString line, out Trimble.Vce.Geometry.PolySeg.PolySeg poly)
    {
      poly = new Trimble.Vce.Geometry.PolySeg.PolySeg();

      var points = line.Points;
      var polyPoints = new List<Point3D>();

      foreach (var ndPoint in points)
      {
        if (!double.IsNaN(ndPoint.X) && !double.IsNaN(ndPoint.Y) && ndPoint.HasUndifinedZ)
        {
          polyPoints.Add(new Point3D(ndPoint.X, ndPoint.Y));
        }
        else if (!double.IsNaN(ndPoint.X) && !double.IsNaN(ndPoint.Y) && !double.IsNaN(ndPoint.Z))
        {
          polyPoints.Add(new Point3D(ndPoint.X, ndPoint.Y, ndPoint.Z));
        }
        else
        {
          polyPoints.Add(new Point3D(ndPoint.X, ndPoint.Y, ndPoint.Z));
        }
      }

      poly.Add(polyPoints);

      return true;
    }

    /// <summary>
    /// PIs are station and height points paired with one radius each; containsParabola picks the
    /// parabola builder instead of the arc builder.
    /// </summary>
    public Trimble.Vce.Geometry.PolySeg.PolySeg GetPolysegFromVerticalAlignmentPIElementList(List<VerticalAlignmentPIElement> verticalAlignmentPIElements, bool containsParabola)
    {
      GetVerticalAlignmentPIElementList(verticalAlignmentPIElements, out List<Point3D> PIlist, out List<double> radiuslist);
      PolySeg polySeg;
      if (!containsParabola)
      {
        polySeg = AlignmentPolysegHelpers.CreateVerticalArcsPoly(PIlist, radiuslist);
      }
      else
      {
        polySeg = AlignmentPolysegHelpers.CreateVerticalParabolasPoly(PIlist, radiuslist);
      }
      return polySeg;
    }

    /// <summary>
    /// Fills two parallel lists in element order, the radius at index i belonging to the PI at
    /// index i.
    /// </summary>
    public void GetVerticalAlignmentPIElementList(List<VerticalAlignmentPIElement> verticalAlignmentPIElements, out List<Point3D> PIlist, out List<double> radiuslist)
    {
      PIlist = new List<Point3D>();
      radiuslist = new List<double>();

      foreach (var ele in verticalAlignmentPIElements)
      {
        var pi = new Point3D(ele.Station, ele.Height);
        PIlist.Add(pi);
        radiuslist.Add(ele.Radius);
      }
    }

    /// <summary>
    /// Classifies each element by its radii: both under 1e-8 gives a line, equal radii a circular
    /// arc, differing radii with a nonzero Param a clothoid spiral, and anything else a line from
    /// start to end. Only plan X and Y are used.
    /// </summary>
    public PolySeg GetPolysegFromHorizontalAlignmentElementList(List<HorizontalAlignmentElement> horizontalAlignmentElements)
    {
      var poly = new PolySeg();

      foreach (var ele in horizontalAlignmentElements)
      {
        if (Math.Abs(ele.FromRadius) < 1e-8 && Math.Abs(ele.ToRadius) < 1e-8)
        {
          var start = new Point3D(ele.StartX, ele.StartY);
          var end = new Point3D(ele.EndX, ele.EndY);

          var line = new Line(start, end);
          poly.Add(line);
        }
        else if (Math.Abs(ele.FromRadius - ele.ToRadius) < 1e-8)
        {
          var begR = new Point3D(ele.StartX, ele.StartY);
          var endR = new Point3D(ele.EndX, ele.EndY);

          bool largeArc = false;

          // An arc is large when its station length exceeds half its circumference: for radius 100
          // that is about 314.16, so an element 400 long sets largeArc.
          if (ele.ToStation - ele.FromStation > Math.PI * Math.Abs(ele.FromRadius))
          {
            largeArc = true;
          }

          // The radius enters negated, as it does in ClothoidPI below, and the bulge is doubled as
          // in PolySeg2NDAPI_Polyline before the arc is built from begin, end and bulge.
          var theBulge = SegmentFittingHelper.RadiusToBulge(ele.StartX, ele.StartY, ele.EndX, ele.EndY, -ele.FromRadius, largeArc);
          var correctBulge = 2 * theBulge;

          var arcR = new Trimble.Vce.Geometry.PolySeg.Segment.Arc(begR, endR, correctBulge, false);
          poly.Add(arcR);
        }
        else if (Math.Abs(ele.Param) > 0)
        {
          var begS = new Point3D(ele.StartX, ele.StartY);
          var endS = new Point3D(ele.EndX, ele.EndY);
          // Length comes from the end radii and Param; the spiral is then defined by its begin
          // point, the PI from ClothoidPI and its end point.
          var length = SegmentFittingHelper.ClothoidLength(ele.FromRadius, ele.ToRadius, ele.Param);

          if (SegmentFittingHelper.ClothoidPI(begS, endS, -ele.FromRadius, -ele.ToRadius, ele.Param, out var pointOfIntersection))
          {
            // A radius under 1e-8 at either end is passed to Spiral as an infinite radius; the
            // others are passed as absolute values.
            var spiralFromRadius = Math.Abs(ele.FromRadius) < 1e-8 ? double.PositiveInfinity : Math.Abs(ele.FromRadius);
            var spiralToRadius = Math.Abs(ele.ToRadius) < 1e-8 ? double.PositiveInfinity : Math.Abs(ele.ToRadius);
            var spiral = new Spiral(begS, pointOfIntersection, endS, spiralFromRadius, spiralToRadius, length, SpiralSubType.Normal);
            poly.Add(spiral);
          }
          else
          {
            // We were unable to compute the PI for the spiral, so we connect the start and end with a straight line
            var line = new Line(begS, endS);
            poly.Add(line);
          }
        }
        else
        {
          var start = new Point3D(ele.StartX, ele.StartY);
          var end = new Point3D(ele.EndX, ele.EndY);

          var line = new Line(start, end);
          poly.Add(line);
        }
      }

      return poly;
    }

    /// <summary>
    /// Builds a profile in station and elevation from typed elements; element types other than
    /// tangent, circular arc and parabolic arc add nothing.
    /// </summary>
    public PolySeg GetPolysegFromVerticalAlignmentElementList(List<VerticalAlignmentElement> verticalAlignmentElements)
    {
      var poly = new PolySeg();

      foreach (var ele in verticalAlignmentElements)
      {
        switch (ele.VerticalElementType)
        {
          case VerticalAlignmentElement.ElementType.Tangent:
            var startT = new Point3D(ele.StartStation, ele.StartElevation);
            var endT = new Point3D(ele.EndStation, ele.EndElevation);

            var line = new Line(startT, endT);
            poly.Add(line);
            break;

          case VerticalAlignmentElement.ElementType.CircularArc:
            var startC = new Point3D(ele.StartStation, ele.StartElevation);
            var endC = new Point3D(ele.EndStation, ele.EndElevation);
            var constant = ele.Constant;

            // Convex curves get the opposite sign of Constant before the arc is built from start,
            // end and that value.
            if (ele.Convex)
            {
              constant = -ele.Constant;
            }

            var arc = new Trimble.Vce.Geometry.PolySeg.Segment.Arc(startC, endC, constant);
            poly.Add(arc);
            break;

          case VerticalAlignmentElement.ElementType.ParabolicArc:
            var startP = new Point3D(ele.StartStation, ele.StartElevation);
            var endP = new Point3D(ele.EndStation, ele.EndElevation);

            // Calculate the PI from K-value
            var radius = 100.0 * ele.Constant;

            // With radius 100 times K, K = 30 gives 3000, negated to -3000 for a convex curve.
            if (ele.Convex)
            {
              radius = -radius;
            }

            Trimble.Vce.Geometry.Parabola.PointOfIntersection(startP, endP, radius, out var pointOfIntersection);

            Segment segmentP;
            // If no PI can be found, the parabola is replaced by its chord.
            if (!pointOfIntersection.IsUndefined)
            {
              segmentP = new Trimble.Vce.Geometry.PolySeg.Segment.Parabola(startP, pointOfIntersection, endP);
            }
            else
            {
              segmentP = new Line(startP, endP);
            }

            poly.Add(segmentP);
            break;
        }
      }

      return poly;
    }
  }
}
