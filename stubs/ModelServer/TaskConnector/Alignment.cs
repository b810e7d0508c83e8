// Stand-in for the model server's client library: an alignment (horizontal and vertical geometry) of an alignment task.
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;

namespace Novapoint.Service.TaskConnector
{
    public enum AlignmentType
    {
        Primary,
        EDGE,
    }

    public class Alignment
    {
        public enum CalcOption
        {
            UsingAngularTolerance,
        }

        public string Name { get; set; }
        public AlignmentType AlignmentType { get; set; }
        public Guid TaskGUID { get; set; }
        public List<HorizontalAlignmentElement> HorizontalAlignmentElementList { get; set; } = new List<HorizontalAlignmentElement>();
        public List<VerticalAlignmentElement> VerticalAlignmentElementList { get; set; } = new List<VerticalAlignmentElement>();
        public List<VerticalAlignmentPIElement> VerticalAlignmentPIElementList { get; set; } = new List<VerticalAlignmentPIElement>();

        public double StartStation => HorizontalAlignmentElementList.Count > 0 ? HorizontalAlignmentElementList[0].FromStation : 0;

        /// <summary>
        /// Samples the alignment into (station, point) pairs. Each element turns with a curvature that
        /// runs linearly from its start radius to its end radius (lines, arcs, transitions); a step is
        /// as long as keeps the chord height within the tolerance. Points without a profile get the
        /// undefined elevation.
        /// </summary>
        public List<KeyValuePair<double, Point>> GetFullGeometry(CalcOption option, double tolerance)
        {
            var result = new List<KeyValuePair<double, Point>>();
            foreach (HorizontalAlignmentElement e in HorizontalAlignmentElementList)
            {
                double length = e.ToStation - e.FromStation;
                if (length <= 0)
                    continue;
                double k1 = Curvature(e.FromRadius), k2 = Curvature(e.ToRadius);
                double kMax = Math.Max(Math.Abs(k1), Math.Abs(k2));
                int steps = kMax > 0 && tolerance > 0 ? (int)Math.Ceiling(length / Math.Sqrt(8 * tolerance / kMax)) : kMax > 0 ? 10000 : 1;
                steps = Math.Min(Math.Max(steps, 1), 10000);

                // Walk the element from the origin with heading 0, then turn and scale the walk onto
                // the element's own start and end points.
                const int sub = 8;
                double h = length / (steps * sub), x = 0, y = 0;
                var local = new List<double[]> { new double[] { 0, 0 } };
                for (int i = 0; i < steps * sub; i++)
                {
                    double s = (i + 0.5) * h;
                    double heading = k1 * s + (k2 - k1) * s * s / (2 * length);
                    x += Math.Cos(heading) * h;
                    y += Math.Sin(heading) * h;
                    if ((i + 1) % sub == 0)
                        local.Add(new[] { x, y });
                }
                double dx = e.EndX - e.StartX, dy = e.EndY - e.StartY;
                double localChord = Math.Sqrt(x * x + y * y), chord = Math.Sqrt(dx * dx + dy * dy);
                double scale = localChord > 1e-9 && chord > 1e-9 ? chord / localChord : 1;
                double turn = Math.Atan2(dy, dx) - Math.Atan2(y, x);
                double cos = Math.Cos(turn) * scale, sin = Math.Sin(turn) * scale;
                for (int i = result.Count == 0 ? 0 : 1; i < local.Count; i++)
                {
                    double station = e.FromStation + length * i / steps;
                    var p = new Point
                    {
                        X = e.StartX + cos * local[i][0] - sin * local[i][1],
                        Y = e.StartY + sin * local[i][0] + cos * local[i][1],
                        Z = Elevation(station),
                    };
                    result.Add(new KeyValuePair<double, Point>(station, p));
                }
            }
            return result;
        }

        // A positive radius turns clockwise, which is a negative curvature.
        private static double Curvature(double radius) => Math.Abs(radius) < 1e-9 ? 0 : -1 / radius;

        private double Elevation(double station)
        {
            List<VerticalAlignmentPIElement> pis = VerticalAlignmentPIElementList.OrderBy(p => p.Station).ToList();
            if (pis.Count >= 2)
            {
                if (station < pis[0].Station - 1e-9 || station > pis[pis.Count - 1].Station + 1e-9)
                    return NDAPI_Point.UndefinedZ;
                // A rounded PI is a parabola of length R * |grade change| centred on the PI.
                for (int j = 1; j < pis.Count - 1; j++)
                {
                    double gIn = Grade(pis[j - 1], pis[j]), gOut = Grade(pis[j], pis[j + 1]);
                    double curveLength = pis[j].Radius * Math.Abs(gOut - gIn);
                    if (curveLength > 0 && Math.Abs(station - pis[j].Station) < curveLength / 2)
                    {
                        double t = station - (pis[j].Station - curveLength / 2);
                        return pis[j].Height - gIn * curveLength / 2 + gIn * t + (gOut - gIn) / (2 * curveLength) * t * t;
                    }
                }
                int i = 1;
                while (i < pis.Count - 1 && station > pis[i].Station)
                    i++;
                return pis[i - 1].Height + Grade(pis[i - 1], pis[i]) * (station - pis[i - 1].Station);
            }

            VerticalAlignmentElement v = VerticalAlignmentElementList.FirstOrDefault(el => station >= el.StartStation - 1e-9 && station <= el.EndStation + 1e-9);
            if (v == null)
                return NDAPI_Point.UndefinedZ;
            double span = v.EndStation - v.StartStation, at = station - v.StartStation;
            if (span <= 0)
                return v.StartElevation;
            if (v.VerticalElementType == VerticalAlignmentElement.ElementType.Linear)
                return v.StartElevation + (v.EndElevation - v.StartElevation) * at / span;
            // A curved element leaves its start with the start grade and reaches its end elevation.
            double a = (v.EndElevation - v.StartElevation - v.StartGradient * span) / (span * span);
            return v.StartElevation + v.StartGradient * at + a * at * at;
        }

        private static double Grade(VerticalAlignmentPIElement from, VerticalAlignmentPIElement to)
        {
            double run = to.Station - from.Station;
            return run > 0 ? (to.Height - from.Height) / run : 0;
        }
    }
}
