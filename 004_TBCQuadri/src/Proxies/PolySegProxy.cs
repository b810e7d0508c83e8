/*
 * Thin wrappers that expose the geometry library's polylines, their segments, profile views and
 * two helper routines behind proxy interfaces. Each proxy holds the library object it wraps.
 * Methods that take a proxy argument cast it back to the concrete proxy class to reach that
 * object, so they accept only proxies created here. Results are wrapped in new proxies on every
 * call, and most library nulls are returned as null instead of as wrappers around null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Geometry.PolySeg.Segment;
using Trimble.Vce.Alignment;
using Trimble.Vce.Alignment.RoadIntersection;
using Trimble.Vce.Geometry;

namespace TBCQuadri.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class PolySegProxy : IPolySegProxy
    {
        public PolySeg PolySeg { get; }
        public PolySegProxy(PolySeg polySeg)
        {

            PolySeg = polySeg;
        }

        /// <summary>
        /// Returns null when no polyline is held; otherwise turns each vertex into a new point
        /// proxy, keeping the library's vertex order.
        /// </summary>
        public List<ITbcPoint3dProxy> ToPoint3DArray()
        {
            var seg = this.PolySeg;
            if (seg == null)
            {
                return null;
            }

            return seg.ToPoint3DArray().Select((pt) => { return new TbcPoint3dProxy(pt); }).Cast<ITbcPoint3dProxy>().ToList();
        }

        public IPolySegSegmentProxy FirstSegment 
        {
            get
            {
                // Covers both a missing polyline and a polyline with no first segment, returning
                // null in either case.
                if (this.PolySeg?.FirstSegment == null)
                    return null;

                return new PolySegSegmentProxy(this.PolySeg.FirstSegment);
            }
        }

        /// <summary>
        /// The argument must be a PolySegSegmentProxy so its backing segment can be passed to the
        /// library; a null from the library is returned as null, which callers can use to stop
        /// walking the chain.
        /// </summary>
        public IPolySegSegmentProxy Next(IPolySegSegmentProxy seg)
        {
            var cSeg = this.PolySeg.Next(((PolySegSegmentProxy)seg).BackingSegment);
            if (cSeg == null)
                return null;

            return new PolySegSegmentProxy(cSeg);
        }

        public IPolySegSegmentProxy Previous(IPolySegSegmentProxy seg)
        {
            // Same cast and null handling as Next, stepping the other way.
            var cSeg = this.PolySeg.Previous(((PolySegSegmentProxy)seg).BackingSegment);
            if (cSeg == null)
                return null;

            return new PolySegSegmentProxy(cSeg);
        }

        /// <summary>
        /// Calls the library's Length on every read; the value is not cached.
        /// </summary>
        public double Length { get { return this.PolySeg.Length(); } }
    }

    /// <summary>
    /// Wraps one polyline segment. Each TryGet method below tests the segment's concrete subclass
    /// and returns a typed proxy only for the matching kind, leaving the out value null otherwise.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class PolySegSegmentProxy : IPolySegSegmentProxy
    {
        public Segment BackingSegment { get; }

        public PolySegSegmentProxy(Segment seg)
        {
            BackingSegment = seg;
        }

        public ITbcPoint3dProxy BeginPoint { get { return new TbcPoint3dProxy(BackingSegment.BeginPoint); } }

        public ITbcPoint3dProxy EndPoint { get { return new TbcPoint3dProxy(BackingSegment.EndPoint); } }

        public double BeginStation
        {
            get
            {
                return BackingSegment.BeginStation;
            }
        }

        public double EndStation
        {
            get
            {
                return BackingSegment.EndStation;
            }
        }

        public bool TryGetLine(out ITbcPolySegSegmentLineProxy line)
        {
            line = null;
            if (BackingSegment is Trimble.Vce.Geometry.PolySeg.Segment.Line)
            {
                line = new TbcPolySegSegmentLineProxy((Trimble.Vce.Geometry.PolySeg.Segment.Line)BackingSegment);
                return true;
            }

            return false;
        }

        public bool TryGetArc(out ITbcPolySegSegmentArcProxy arc)
        {
            arc = null;
            if (BackingSegment is Trimble.Vce.Geometry.PolySeg.Segment.Arc)
            {
                arc = new TbcPolySegSegmentArcProxy((Trimble.Vce.Geometry.PolySeg.Segment.Arc)BackingSegment);
                return true;
            }

            return false;
        }

        public bool TryGetSpiral(out ITbcPolySegSegmentSpiralProxy spiral)
        {
            spiral = null;
            if (BackingSegment is Trimble.Vce.Geometry.PolySeg.Segment.Spiral)
            {
                spiral = new TbcPolySegSegmentSpiralProxy((Trimble.Vce.Geometry.PolySeg.Segment.Spiral)BackingSegment);
                return true;
            }

            return false;
        }

        public bool TryGetParabola(out ITbcPolySegSegmentParabolaProxy parabola)
        {
            parabola = null;
            if (BackingSegment is Trimble.Vce.Geometry.PolySeg.Segment.Parabola)
            {
                parabola = new TbcPolySegSegmentParabolaProxy((Trimble.Vce.Geometry.PolySeg.Segment.Parabola)BackingSegment);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the direction vector at the segment start (parameter 0.0) and returns its Y
        /// divided by X, the tangent of the horizontal direction; a direction of (2, 1) gives 0.5.
        /// </summary>
        public double GetSlopeAngle()
        {
            Vector3D slope;
            BackingSegment.Slope(0.0, out slope);

            return (slope.Direction.Y/slope.Direction.X);
        }

        /// <summary>
        /// Compares the previous segment's direction at its end (parameter 1.0) with this segment's
        /// direction at its start (parameter 0.0), giving the horizontal turn at the joint when the
        /// two are consecutive; previousSegment must be a PolySegSegmentProxy.
        /// </summary>
        public double AngleBetween(IPolySegSegmentProxy previousSegment)
        {
            Vector3D incomingSlope;
            ((PolySegSegmentProxy)previousSegment).BackingSegment.Slope(1.0, out incomingSlope);

            Vector3D outgoingSlope;
            BackingSegment.Slope(0.0, out outgoingSlope);

            return Vector3D.HzAngleBetween(incomingSlope, outgoingSlope);
        }

        public bool IsRightSide()
        {
            return BackingSegment.Side == Side.RightSide;
        }
        
        /// <summary>
        /// location is passed unchanged to the library's ComputePoint, and the point it produces is
        /// wrapped in a new proxy.
        /// </summary>
        public ITbcPoint3dProxy ComputePoint(double location)
        {
            Point3D outPt;
            this.BackingSegment.ComputePoint(location, out outPt);

            return new TbcPoint3dProxy(outPt);
        }
    }

    [ExcludeFromCodeCoverage]
    internal class PostProcessLineStringsProxy : IPostProcessLineStringsProxy
    {
        /// <summary>
        /// Removes zero-length elements through the library helper; the argument must be a
        /// PolySegProxy, and a null result is returned as null.
        /// </summary>
        public IPolySegProxy FilterZeroLengthElements(IPolySegProxy seg)
        {
            var ps = PostProcessLinestrings.FilterZeroLengthElements(((PolySegProxy)seg).PolySeg);
            if (ps == null)
                return null;

            return new PolySegProxy(ps);
        }
    }

    [ExcludeFromCodeCoverage]
    internal class ProfileViewProxy : IProfileViewProxy
    {
        private readonly ProfileView _profileView;

        public ProfileViewProxy(ProfileView view)
        {
            _profileView = view;
        }

        public IPolySegProxy ComputePolySeg()
        {
            var seg = _profileView.ComputePolySeg();
            if (seg == null)
                return null;

            return new PolySegProxy(seg);
        }

        /// <summary>
        /// Unlike ComputePolySeg, the result is wrapped even when null; ToPoint3DArray and
        /// FirstSegment on that proxy then return null.
        /// </summary>
        public IPolySegProxy ComputeVerticalPolySeg()
        {
            return new PolySegProxy(_profileView.ComputeVerticalPolySeg());
        }
    }

    [ExcludeFromCodeCoverage]
    internal class SegmentFittingHelperProxy : ISegmentFittingHelperProxy
    {
        /// <summary>
        /// Unwraps the three points and returns the library's success flag, with radius set through
        /// the out parameter; each point must be a TbcPoint3dProxy.
        /// </summary>
        public bool GetRadiusOfParabola(ITbcPoint3dProxy beginPoint, ITbcPoint3dProxy piPoint, ITbcPoint3dProxy endPoint, out double radius)
        {
            var first = ((TbcPoint3dProxy)beginPoint).BackingPoint;
            var second = ((TbcPoint3dProxy)piPoint).BackingPoint;
            var third = ((TbcPoint3dProxy)endPoint).BackingPoint;

            return SegmentFittingHelper.GetRadiusOfParabola(first, second, third, out radius);
        }
    }
}
