namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DSegment3d structure.
    /// </summary>
    public interface IDSegment3dProxy
    {
        /// <summary>
        /// Gets the start point.
        /// </summary>
        IDPoint3dProxy StartPoint { get; }

        /// <summary>
        /// Gets the end point.
        /// </summary>
        IDPoint3dProxy EndPoint { get; }
    }
}
