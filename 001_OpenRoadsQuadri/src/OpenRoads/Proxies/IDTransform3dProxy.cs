namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DTransform3d structure.
    /// </summary>
    public interface IDTransform3dProxy
    {
        /// <summary>
        /// Multiplies the transform by a factor.
        /// </summary>
        IDTransform3dProxy Multiply(double factor);

        /// <summary>
        /// Transforms a point.
        /// </summary>
        IDPoint3dProxy Multiply(IDPoint3dProxy point);

        /// <summary>
        /// Transforms a vector.
        /// </summary>
        IDVector3dProxy Multiply(IDVector3dProxy vector);

        /// <summary>
        /// Gets the matrix part.
        /// </summary>
        IDMatrix3dProxy Matrix { get; }

        /// <summary>
        /// Gets the translation part.
        /// </summary>
        IDPoint3dProxy Translation { get; }
    }
}
