namespace TBCQuadri.Proxies
{
    /// <summary>
    /// Delta is in degrees, not radians.
    /// </summary>
    public interface ITbcPolySegSegmentArcProxy
    {
        double Radius { get; }
        /// <summary>
        /// Angle in degrees
        /// </summary>
        double Delta { get; }

        /// <summary>
        /// First point of this arc, CAN NOT BE null
        /// </summary>
        ITbcPoint3dProxy BeginPoint { get; }

        /// <summary>
        /// Last point of this arc, CAN NOT BE null
        /// </summary>
        ITbcPoint3dProxy EndPoint { get; }

        /// <summary>
        /// Initial tangents point of this arc, CAN NOT BE null
        /// </summary>
        ITbcPoint3dProxy PointOfIntersection { get; }

        /// <summary>
        /// if side is left == true, if side is right == false
        /// </summary>
        bool IsSideLeft();
    }

    /// <summary>
    /// A transition curve between two radii; only one of the Is methods for the curve type is
    /// expected to return true.
    /// </summary>
    public interface ITbcPolySegSegmentSpiralProxy
    {
        double BeginRadius { get; }

        double EndRadius { get; }

        /// <summary>
        /// Length measured in plan, not along the slope.
        /// </summary>
        double Length2D { get; }

        bool IsSideLeft();

        bool IsBloss();
        bool IsClothoid();
        bool IsCosinusoidal();
        bool IsCubic();
        bool IsCubicParabola();
        bool IsHalfSine();
        bool IsNswCubicParabola();
        bool IsRailRoad();
    }
}
