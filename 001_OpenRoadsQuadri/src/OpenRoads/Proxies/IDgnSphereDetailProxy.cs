namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnSphereDetail structure.
    /// </summary>
    public interface IDgnSphereDetailProxy
    {
        /// <summary>
        /// Gets the latitude sweep.
        /// </summary>
        double LatitudeSweep { get; }

        /// <summary>
        /// Gets the start latitude.
        /// </summary>
        double StartLatitude { get; }

        /// <summary>
        /// Gets the local to world transform.
        /// </summary>
        IDTransform3dProxy LocalToWorld { get; }
    }
}
