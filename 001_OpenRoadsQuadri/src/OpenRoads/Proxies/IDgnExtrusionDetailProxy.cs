namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnExtrusionDetail structure.
    /// </summary>
    public interface IDgnExtrusionDetailProxy
    {
        /// <summary>
        /// Gets the base curve.
        /// </summary>
        ICurveVectorProxy BaseCurve { get; }

        /// <summary>
        /// Gets the extrusion vector.
        /// </summary>
        IDVector3dProxy ExtrusionVector { get; }
    }
}
