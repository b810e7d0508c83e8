namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DEllipse3d structure.
    /// </summary>
    public interface IDEllipse3dProxy
    {
        /// <summary>
        /// Gets the center.
        /// </summary>
        IDPoint3dProxy Center { get; }

        /// <summary>
        /// Gets the unit normal.
        /// </summary>
        IDVector3dProxy UnitNormal { get; }

        /// <summary>
        /// Gets the sweep angle in radians.
        /// </summary>
        double SweepAngleInRadians { get; }

        /// <summary>
        /// Gets the start angle.
        /// </summary>
        IAngleProxy StartAngle { get; }

        /// <summary>
        /// Gets the end angle.
        /// </summary>
        IAngleProxy EndAngle { get; }

        /// <summary>
        /// Gets the vector at 0 degrees.
        /// </summary>
        IDVector3dProxy Vector0 { get; }

        /// <summary>
        /// Gets the vector at 90 degrees.
        /// </summary>
        IDVector3dProxy Vector90 { get; }

        /// <summary>
        /// Calculates the arc length.
        /// </summary>
        double ArcLength();

        /// <summary>
        /// Gets the focal points.
        /// </summary>
        void FocalPoints(out IDPoint3dProxy focus0, out IDPoint3dProxy focus1);

        /// <summary>
        /// Gets a value indicating whether the ellipse is circular.
        /// </summary>
        bool IsCircular();

        /// <summary>
        /// Gets a value indicating whether the ellipse is circular, and its radius.
        /// </summary>
        bool IsCircular(out double radius);

        /// <summary>
        /// Gets a value indicating whether the ellipse is full.
        /// </summary>
        bool IsFull();

        /// <summary>
        /// Gets the point at the given angle.
        /// </summary>
        IDPoint3dProxy PointAtAngle(IAngleProxy angle);

        /// <summary>
        /// Gets the point at the given fraction.
        /// </summary>
        IDPoint3dProxy PointAtFraction(double fraction);
    }
}
