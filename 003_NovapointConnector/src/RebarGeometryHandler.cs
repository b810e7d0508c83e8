/*
 * Turns a Tekla bar polyline into Novapoint geometry. InstantiateRebarLegs splits the polyline
 * into one leg per segment, carrying the bend radii at its ends. CalculateLegs then walks each
 * adjacent pair, trimming both legs back from their shared corner by the bend's tangent length and
 * storing a rotation centre and a bend point on both. GetCompositeCurve and GetPoints read those
 * computed values, so they expect the legs to have gone through CalculateLegs first, as
 * ConvertRebarGeometry does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector
{
  public static class RebarGeometryHandler
  {
    public static List<double> GetAngles(List<Vector> inputList)
    {
      List<double> result = new List<double>();
      // Each adjacent pair adds two angles, first from the world directions and then from the same
      // unit vectors mapped into the pair's own plane system. So n vectors give 2(n-1) values, and
      // fewer than two give none.
      for (int n = 0; n < inputList.Count - 1; n++)
      {
        Vector vector1 = inputList[n].GetNormal();
        Vector vector2 = inputList[n + 1].GetNormal();

        Matrix toWorldSystemMatrix = MatrixFactory.ToCoordinateSystem(GetCoordinateSystem(vector1, vector2));
        Vector vectorVect1 = new Vector(toWorldSystemMatrix * (Point)vector1);
        Vector vectorVect2 = new Vector(toWorldSystemMatrix * (Point)vector2);

        result.Add(GetAngle(vector1, vector2));
        result.Add(GetAngle(vectorVect1, vectorVect2));
      }

      return result;
    }

    private static double GetAngle(Vector vector1, Vector vector2)
    {
      // Negating the first vector measures the corner between the legs rather than the turn: a
      // straight continuation gives pi, a right-angle bend pi/2 and a full reversal 0.
      double down = Vector.Dot(-1 * vector1, vector2);
      double up = vector1.GetLength() * vector2.GetLength();
      return Math.Acos(down / up);
    }

    public static CoordinateSystem GetCoordinateSystem(Vector vector1, Vector vector2)
    {
      // The X axis is the reversed first vector. The Y axis, v1 × (−v1 × v2), lies in the plane of
      // both vectors, perpendicular to it.
      Vector vectorYZ = Vector.Cross(-1 * vector1, vector2);
      Vector vectorYX = Vector.Cross(vector1, vectorYZ);
      CoordinateSystem cs = new CoordinateSystem(new Point(), -1 * vector1, vectorYX);
      return cs;
    }

    /// <summary>
    /// Reads the bar geometry and separates it to legs based on bend radii locations.
    /// </summary>
    /// <returns>The rebar legs.</returns>
    /// <param name="inputGeom">Input rebar geometry.</param>
    public static List<TeklaRebar> InstantiateRebarLegs(RebarGeometry inputGeom)
    {
      PolyLine inputShape = inputGeom.Shape;
      ArrayList bendRadii = inputGeom.BendingRadiuses;
      List<TeklaRebar> result = new List<TeklaRebar>();
      double diameter = inputGeom.Diameter;

      // Indexes the interior bend radii, one per interior polyline point, so BendingRadiuses needs
      // Count - 2 entries.
      int bendRadiusCounter = 0;

      if (inputShape.Points.Count > 2)
      {
        for (int n = 0; n < inputShape.Points.Count - 1; n++)
        {
          Point start = inputShape.Points[n] as Point;
          Point end = inputShape.Points[n + 1] as Point;

          // With four points the legs get radii (0, r0), (r0, r1), (r1, 0), so the bar's free ends
          // carry no bend.
          if (n == 0)
          {
            result.Add(new TeklaRebar(new LineSegment(start, end), 0, (double)bendRadii[bendRadiusCounter], diameter));
          }

          else if (n == inputShape.Points.Count - 2)
          {
            result.Add(new TeklaRebar(new LineSegment(start, end), (double)bendRadii[bendRadiusCounter], 0, diameter));
          }

          else
          {
            result.Add(new TeklaRebar(new LineSegment(start, end), (double)bendRadii[bendRadiusCounter], (double)bendRadii[bendRadiusCounter + 1], diameter));
            bendRadiusCounter += 1;
          }
        }
      }

      // straight bar
      else if (inputShape.Points.Count == 2)
      {
        Point start = inputShape.Points[0] as Point;
        Point end = inputShape.Points[1] as Point;
        result.Add(new TeklaRebar(new LineSegment(start, end), 0, 0, diameter));
      }

      // A polyline with fewer than two points yields an empty list.
      return result;
    }

    public static List<TeklaRebar> ConvertRebarGeometry(RebarGeometry inputGeom, bool includeBends)
    {
      List<TeklaRebar> teklaResult = InstantiateRebarLegs(inputGeom);
      CalculateLegs(ref teklaResult);

      return teklaResult;
    }

    private static NDAPI_LineString GetLineStringFromRebarLeg(TeklaRebar inputRebar, BasePoint inputBasepoint)
    {
      NDAPI_LineString ndLine = new NDAPI_LineString();

      Point convertedStart = PointConverter.ConvertIntoNovapoint(inputRebar.CalculatedStart, inputBasepoint);
      Point convertedEnd = PointConverter.ConvertIntoNovapoint(inputRebar.CalculatedEnd, inputBasepoint);

      ndLine.Points.Add(new NDAPI_Point(convertedStart.X, convertedStart.Y, convertedStart.Z));
      ndLine.Points.Add(new NDAPI_Point(convertedEnd.X, convertedEnd.Y, convertedEnd.Z));

      return ndLine;
    }

    private static NDAPI_Arc3P GetArcFroRebarLeg(TeklaRebar inputRebar1, TeklaRebar inputRebar2, BasePoint inputBasepoint)
    {
      Point convertedRebar1End = PointConverter.ConvertIntoNovapoint(inputRebar1.CalculatedEnd, inputBasepoint);
      Point convertedRebar1EndBendCentre = PointConverter.ConvertIntoNovapoint(inputRebar1.EndBendCentrePoint, inputBasepoint);
      Point convertedRebar2Start = PointConverter.ConvertIntoNovapoint(inputRebar2.CalculatedStart, inputBasepoint);

      NDAPI_Arc3P arcSegment = new NDAPI_Arc3P();
      arcSegment.StartPoint = new NDAPI_Point(convertedRebar1End.X, convertedRebar1End.Y, convertedRebar1End.Z);
      arcSegment.MiddlePoint = new NDAPI_Point(convertedRebar1EndBendCentre.X, convertedRebar1EndBendCentre.Y, convertedRebar1EndBendCentre.Z);
      arcSegment.EndPoint = new NDAPI_Point(convertedRebar2Start.X, convertedRebar2Start.Y, convertedRebar2Start.Z);

      return arcSegment;
    }

    public static NDAPI_CompositeCurve GetCompositeCurve(List<TeklaRebar> inputList, BasePoint inputBasepoint)
    {
      NDAPI_CompositeCurve resultCurve = new NDAPI_CompositeCurve();

      // A single leg has no corner, so it yields one line string from its calculated ends.
      if (inputList.Count == 1)
      {
        resultCurve.AddSegment(GetLineStringFromRebarLeg(inputList.ElementAt(0), inputBasepoint));
        return resultCurve;
      }

      // Each pass adds the current leg and, when one is stored, the arc to the next leg; the last
      // pair also adds the final leg. So three legs give line, arc, line, arc, line, and an empty
      // list gives an empty curve.
      for (int n = 0; n < inputList.Count - 1; n++)
      {
        TeklaRebar tempRebar1 = inputList[n];
        TeklaRebar tempRebar2 = inputList[n + 1];

        //add leg to curve
        resultCurve.AddSegment(GetLineStringFromRebarLeg(tempRebar1, inputBasepoint));

        // add arc
        if (tempRebar1.EndBendCentrePoint != null)
        {
          resultCurve.AddSegment(GetArcFroRebarLeg(tempRebar1, tempRebar2, inputBasepoint));
        }

        if (n == inputList.Count - 2)
        {
          resultCurve.AddSegment(GetLineStringFromRebarLeg(tempRebar2, inputBasepoint));
        }
      }

      return resultCurve;
    }

    public static List<Point> GetPoints(List<TeklaRebar> inputList)
    {
      List<Point> resultPoints = new List<Point>();

      for (int n = 0; n < inputList.Count; n++)
      {
        TeklaRebar tempRebar = inputList[n];
        if (Distance.PointToPoint(tempRebar.CalculatedStart, tempRebar.CalculatedEnd) < 0.01)
        {
          resultPoints.Add(tempRebar.CalculatedStart);
        }
        else
        {
          // reverse point recognition
          bool reversPoints = false;
          Vector bendCentreStartToEnd = null;
          // The reference direction runs between the leg's two bend points, or between its one
          // bend point and the far calculated end. It is absent for a leg with no bends.
          if (tempRebar.StartBendCentrePoint != null && tempRebar.EndBendCentrePoint != null)
          {
            bendCentreStartToEnd = new Vector(tempRebar.EndBendCentrePoint - tempRebar.StartBendCentrePoint);
          }
          else if (tempRebar.StartBendCentrePoint != null)
          {
            bendCentreStartToEnd = new Vector(tempRebar.CalculatedEnd - tempRebar.StartBendCentrePoint);
          }
          else if (tempRebar.EndBendCentrePoint != null)
          {
            bendCentreStartToEnd = new Vector(tempRebar.EndBendCentrePoint - tempRebar.CalculatedStart);
          }

          if (bendCentreStartToEnd != null)
          {
            Vector pointDir = new Vector(tempRebar.CalculatedEnd - tempRebar.CalculatedStart);
            double dot = bendCentreStartToEnd.Dot(pointDir);
            // A negative dot means the calculated ends have crossed, as when the trims from both
            // corners exceed a short leg's length. They are swapped so the points keep bar order.
            if (dot < 0)
            {
              reversPoints = true;
            }
          }

          if (!reversPoints)
          {
            resultPoints.Add(tempRebar.CalculatedStart);
            resultPoints.Add(tempRebar.CalculatedEnd);
          }
          else
          {
            resultPoints.Add(tempRebar.CalculatedEnd);
            resultPoints.Add(tempRebar.CalculatedStart);
          }
        }

        // Adding the bend point after each leg orders the points as start, end, bend point, next
        // start.
        if (tempRebar.EndBendCentrePoint != null)
        {
          resultPoints.Add(tempRebar.EndBendCentrePoint);
        }
      }

      return resultPoints;
    }

    public static void CalculateLegs(ref List<TeklaRebar> inputList)
    {
      if (inputList.Count <= 1)
      {
        return;
      }

      // Each middle leg is handled twice: its end as leg1 in one pass, and its start as leg2 in
      // the next.
      for (int n = 0; n < inputList.Count - 1; n++)
      {
        TeklaRebar tempRebar1 = inputList.ElementAt(n);
        TeklaRebar tempRebar2 = inputList.ElementAt(n + 1);

        ModifyLegs(ref tempRebar1, ref tempRebar2);
      }
    }

    private static void ModifyLegs(ref TeklaRebar leg1, ref TeklaRebar leg2)
    {
      double angle = GetAngle(leg1, leg2);
      // The shortening uses leg1's end radius, the bend at the corner both legs share.
      double shortening = GetLegShortening(angle, leg1.EndBendRadius, leg1.Diameter);

      // Both trims start from the original Leg points, so setting one end never disturbs the
      // other. This must come before SetRotationCentre, which reads CalculatedEnd.
      ShortenTeklaRebar(leg1, shortening, false);
      ShortenTeklaRebar(leg2, shortening, true);

      SetRotationCentre(leg1, leg2);
      // No bend point is stored for nearly reversed or nearly collinear legs.
      if (angle > .01 && angle < Math.PI - .01)
      {
        SetBendCentrePoint(leg1, leg2, angle);
      }
    }

    private static double GetAngle(TeklaRebar leg1, TeklaRebar leg2)
    {
      Vector rebarNormal1 = leg1.Leg.GetDirectionVector().GetNormal();
      Vector rebarNormal2 = leg2.Leg.GetDirectionVector().GetNormal();

      return GetAngle(rebarNormal1, rebarNormal2);
    }

    private static double GetLegShortening(double legAngle, double bendRadius, double diameter)
    {
      // This is the distance from the corner to where the bend starts. For a right angle tan(pi/4)
      // is 1, so radius 40 and diameter 20 give 40 + 10 = 50; near a straight continuation it
      // falls toward 0.
      return (diameter * 0.5 + bendRadius) / Math.Tan(legAngle * 0.5);
    }

    private static void SetRotationCentre(TeklaRebar leg1, TeklaRebar leg2)
    {
      Vector startPointDir = leg1.Leg.GetDirectionVector().GetNormal();
      Vector endPointDir = leg2.Leg.GetDirectionVector().GetNormal();

      Vector pointRotationCentreNormal = Vector.Cross(startPointDir * -1, endPointDir);

      // This cross product reduces to the part of leg2's direction perpendicular to leg1. So the
      // centre sits on leg2's side of leg1, at the bend radius plus half the diameter from the
      // trimmed end.
      Vector bendCentreNormal = Vector.Cross(leg1.Leg.GetDirectionVector(), pointRotationCentreNormal).GetNormal();
      Point pointRotCent = leg1.CalculatedEnd + (bendCentreNormal * (leg1.EndBendRadius + 0.5 * leg1.Diameter));

      leg1.EndRotationCentrePoint = new Point(pointRotCent);
      leg2.StartRotationCentrePoint = new Point(pointRotCent);
    }

    private static void ShortenTeklaRebar(TeklaRebar input, double shortening, bool shortenStartPoint)
    {
      Vector startPointDir = input.Leg.GetDirectionVector().GetNormal() * -1;
      Vector endPointDir = input.Leg.GetDirectionVector().GetNormal();

      Point tempPoint = new Point();

      if (shortenStartPoint)
      {
        // The start moves forward along the leg and the end moves backward, each by the same
        // shortening.
        tempPoint = new Vector(input.Leg.StartPoint) + (endPointDir * shortening);
        input.CalculatedStart = tempPoint;
      }
      else
      {
        tempPoint = new Vector(input.Leg.EndPoint) + (startPointDir * shortening);
        input.CalculatedEnd = tempPoint;
      }
    }

    private static void SetBendCentrePoint(TeklaRebar leg1, TeklaRebar leg2, double inputAngle)
    {
      Vector startPointDir = leg1.Leg.GetDirectionVector().GetNormal() * -1;
      Vector endPointDir = new LineSegment(leg1.CalculatedEnd, leg1.EndRotationCentrePoint).GetDirectionVector().GetNormal();
      Vector rotCentVector = new Vector(leg1.EndRotationCentrePoint);

      // The local system has its origin at the rotation centre, X back along leg1 and Y from the
      // trimmed end toward the centre. In it, the trimmed end sits at (0, -R, 0), with R the bend
      // radius plus half the diameter.
      Matrix toWorldCoord = MatrixFactory.ToCoordinateSystem(new CoordinateSystem(rotCentVector, startPointDir, endPointDir));
      Matrix toBarCoord = MatrixFactory.FromCoordinateSystem(new CoordinateSystem(rotCentVector, startPointDir, endPointDir));

      Point point1 = toWorldCoord * new Point(leg1.CalculatedEnd);
      // The factor 2 * 0.5 cancels, leaving pi/2 - angle/2, half the bend's turning angle; a
      // right-angle corner rotates the trimmed end by pi/4 about the local Z axis.
      Point point2 = MatrixFactory.Rotate((Math.PI / 2 - inputAngle / 2) * 2 * 0.5, new Vector(0, 0, 1)) * point1;
      Point result = toBarCoord * point2;

      leg1.EndBendCentrePoint = result;
      leg2.StartBendCentrePoint = result;
    }
  }
}
