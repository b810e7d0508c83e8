/*
 * Wraps a Bentley Angle, keeping the original and exposing its value in radians through
 * IAngleProxy.
 */
using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    public class AngleProxy : IAngleProxy
    {
        public Angle BackingAngle { get; }
        public double Radians => BackingAngle.Radians;

        public AngleProxy(Angle angle)
        {
            BackingAngle = angle;
        }
    }
}
