using System.Collections.Generic;

namespace TBCQuadri.Proxies
{
    /// <summary>
    /// One element of a polyseg; which kind it is is found by trying each TryGet method, and only
    /// the matching one returns true.
    /// </summary>
    public interface IPolySegSegmentProxy
    {
        /// <summary>
        /// First point of this segment, CAN NOT BE NULL
        /// </summary>
        ITbcPoint3dProxy BeginPoint { get; }
        /// <summary>
        /// Last point of this segment, CAN NOT BE NULL
        /// </summary>
        ITbcPoint3dProxy EndPoint { get; }
        /// <summary>
        /// Stations are measured along the whole polyseg, so the end station minus the begin
        /// station gives this segment's length.
        /// </summary>
        double BeginStation { get; }
        double EndStation { get; }

        bool TryGetLine(out ITbcPolySegSegmentLineProxy line);
        bool TryGetArc(out ITbcPolySegSegmentArcProxy arc);
        bool TryGetSpiral(out ITbcPolySegSegmentSpiralProxy spiral);
        bool TryGetParabola(out ITbcPolySegSegmentParabolaProxy parabola);

        /// <summary>
        /// Get slope angle in degrees
        /// if slope angle is negative, it means slope is descending, direction from begin to end point
        /// </summary>
        double GetSlopeAngle();
        /// <summary>
        /// Angle to the segment before this one, as returned by Previous.
        /// </summary>
        double AngleBetween(IPolySegSegmentProxy previousSegment);

        /// <summary>
        /// True if side is right, False in all other cases
        /// </summary>
        bool IsRightSide();

        /// <summary>
        /// Compute Point3d at a certain location
        /// </summary>
        ITbcPoint3dProxy ComputePoint(double location);
    }

    /// <summary>
    /// A chain of segments walked from FirstSegment with Next and Previous.
    /// </summary>
    public interface IPolySegProxy
    {
        /// <summary>
        /// Converts the polyseg to an array of Point3d*
        /// </summary>
        List<ITbcPoint3dProxy> ToPoint3DArray();

        IPolySegSegmentProxy FirstSegment { get; }
        /// <summary>
        /// Next and Previous take a segment that belongs to this polyseg.
        /// </summary>
        IPolySegSegmentProxy Next(IPolySegSegmentProxy seg);
        IPolySegSegmentProxy Previous(IPolySegSegmentProxy seg);



        /// <summary>
        /// Get length of polyseg
        /// </summary>
        double Length { get; }
    }
}
