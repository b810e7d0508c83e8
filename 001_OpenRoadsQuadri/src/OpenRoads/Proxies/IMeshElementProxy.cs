namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a mesh element.
    /// </summary>
    public interface IMeshElementProxy
    {
        /// <summary>
        /// Gets the polyface volume.
        /// </summary>
        double PolyfaceVolume { get; }

        /// <summary>
        /// Gets the volume without tolerance check.
        /// </summary>
        double VolumeNoToleranceCheck { get; }

        /// <summary>
        /// Gets the sloped area.
        /// </summary>
        double SlopedArea { get; }

        /// <summary>
        /// Gets the planar area.
        /// </summary>
        double PlanarArea { get; }

        /// <summary>
        /// Gets the polyface area.
        /// </summary>
        double PolyfaceArea { get; }
    }
}
