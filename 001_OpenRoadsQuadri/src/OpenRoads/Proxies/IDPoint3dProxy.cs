using System;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DPoint3d structure.
    /// </summary>
    public interface IDPoint3dProxy : IEquatable<IDPoint3dProxy>
    {
        /// <summary>
        /// Gets the X coordinate.
        /// </summary>
        double X { get; }

        /// <summary>
        /// Gets the Y coordinate.
        /// </summary>
        double Y { get; }

        /// <summary>
        /// Gets the Z coordinate.
        /// </summary>
        double Z { get; }

        /// <summary>
        /// Negates the point.
        /// </summary>
        IDPoint3dProxy Negate();

        /// <summary>
        /// Subtracts a point from this point.
        /// </summary>
        IDVector3dProxy Subtract(IDPoint3dProxy right);

        /// <summary>
        /// Calculates the distance to a point.
        /// </summary>
        double Distance(IDPoint3dProxy target);

        /// <summary>
        /// Adds a vector to the point.
        /// </summary>
        IDPoint3dProxy Add(IDVector3dProxy vector);

        /// <summary>
        /// Multiplies the point by a factor.
        /// </summary>
        IDPoint3dProxy Multiply(double factor);
    }
}
