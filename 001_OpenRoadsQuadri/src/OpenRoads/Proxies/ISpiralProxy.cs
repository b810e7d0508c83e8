namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the Spiral object from OpenRoads.
    /// </summary>
    public interface ISpiralProxy : ILinearElementProxy
    {
        /// <summary>
        /// Gets the spiral type.
        /// </summary>
        Bentley.CifNET.LinearGeometry.SpiralType SpiralType { get; }

        /// <summary>
        /// Gets the start radius.
        /// </summary>
        double StartRadius { get; }

        /// <summary>
        /// Gets the end radius.
        /// </summary>
        double EndRadius { get; }

        /// <summary>
        /// Gets the radius change.
        /// </summary>
        double DeltaR { get; }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        double Direction { get; }

        /// <summary>
        /// Gets the start direction.
        /// </summary>
        double StartDirection { get; }

        /// <summary>
        /// Gets the long tangent.
        /// </summary>
        double LongTangent { get; }

        /// <summary>
        /// Gets the short tangent.
        /// </summary>
        double ShortTangent { get; }

        /// <summary>
        /// Gets the long chord.
        /// </summary>
        double LongChord { get; }

        /// <summary>
        /// Gets the sweep angle.
        /// </summary>
        double SweepAngle { get; }

        /// <summary>
        /// Gets the deflection.
        /// </summary>
        double Deflection { get; }
    }
}
