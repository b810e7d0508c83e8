/*
 * Wraps a circular arc from the civil linear geometry library as a LinearElementProxy, reading its
 * radius and sweep angle straight from the backing arc on each access.
 */
using Bentley.CifNET.LinearGeometry;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class CircularArcProxy : LinearElementProxy, ICircularArcProxy
    {
        public CircularArc BackingCircularArc { get; }

        public double Radius {
            get
            {
                return BackingCircularArc.Radius;
            }
        }

        public double SweepAngle
        {
            get
            {
                return BackingCircularArc.SweepAngle;
            }
        }

        public CircularArcProxy(CircularArc arc) : base(arc)
        {
            BackingCircularArc = arc;
        }
    }
}
