/*
 * Wraps a circular vertical-profile arc and exposes its radius, start and end slopes and vertical
 * intersection point.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.LinearGeometry;
using Bentley.GeometryNET;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfileCircularArcProxy : ProfileElementProxy, IProfileCircularArcProxy
    {
        public ProfileCircularArc BackingProfileCircularArc { get; }

        /// <summary>
        /// The arc is also passed to the base, so the generic profile operations act on the same
        /// object.
        /// </summary>
        public ProfileCircularArcProxy(ProfileCircularArc arc) : base(arc)
        {
            BackingProfileCircularArc = arc;
        }

        public double Radius => BackingProfileCircularArc.Radius;

        public double StartSlope => BackingProfileCircularArc.StartSlope;

        public double EndSlope => BackingProfileCircularArc.EndSlope;

        public DPoint3d VPIPoint => BackingProfileCircularArc.VPIPoint;
    }
}
