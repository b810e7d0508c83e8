namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DVector3d structure.
    /// </summary>
    public interface IDVector3dProxy
    {
        /// <summary>
        /// Gets the X component.
        /// </summary>
        double X { get; }

        /// <summary>
        /// Gets the Y component.
        /// </summary>
        double Y { get; }

        /// <summary>
        /// Gets the Z component.
        /// </summary>
        double Z { get; }

        /// <summary>
        /// Normalizes the vector in place.
        /// </summary>
        double NormalizeInPlace();

        /// <summary>
        /// Calculates the dot product.
        /// </summary>
        double DotProduct(IDVector3dProxy other);

        /// <summary>
        /// Calculates the cross product.
        /// </summary>
        IDVector3dProxy CrossProduct(IDVector3dProxy other);

        /// <summary>
        /// Tries to normalize the vector.
        /// </summary>
        bool TryNormalize(out IDVector3dProxy result);

        /// <summary>
        /// Tries to calculate the normalized cross product.
        /// </summary>
        bool TryNormalizedCrossProduct(IDVector3dProxy vectorV, out IDVector3dProxy unitVector);

        /// <summary>
        /// Gets the magnitude.
        /// </summary>
        double Magnitude { get; }

        /// <summary>
        /// Gets the angle in the XY plane.
        /// </summary>
        IAngleProxy AngleXY { get; }

        /// <summary>
        /// Gets the angle from the XY plane towards Z.
        /// </summary>
        IAngleProxy AngleXYPlaneTowardsZ { get; }

        /// <summary>
        /// Multiplies the vector by a factor.
        /// </summary>
        IDVector3dProxy Multiply(double factor);

        /// <summary>
        /// Adds a vector.
        /// </summary>
        IDVector3dProxy Add(IDVector3dProxy other);
    }
}
