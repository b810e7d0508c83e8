namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnBoxDetail structure.
    /// </summary>
    public interface IDgnBoxDetailProxy
    {
        /// <summary>
        /// Gets the base origin.
        /// </summary>
        IDPoint3dProxy BaseOrigin { get; }

        /// <summary>
        /// Gets the top origin.
        /// </summary>
        IDPoint3dProxy TopOrigin { get; }

        /// <summary>
        /// Gets the X vector.
        /// </summary>
        IDVector3dProxy VectorX { get; }

        /// <summary>
        /// Gets the Y vector.
        /// </summary>
        IDVector3dProxy VectorY { get; }

        /// <summary>
        /// Gets the base size in X.
        /// </summary>
        double BaseX { get; }

        /// <summary>
        /// Gets the base size in Y.
        /// </summary>
        double BaseY { get; }

        /// <summary>
        /// Gets the top size in X.
        /// </summary>
        double TopX { get; }

        /// <summary>
        /// Gets the top size in Y.
        /// </summary>
        double TopY { get; }
    }
}
