using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the PolyfaceHeader class.
    /// </summary>
    public interface IPolyfaceHeaderProxy
    {
        /// <summary>
        /// Gets a value indicating whether the polyface is triangulated.
        /// </summary>
        bool IsTriangulated { get; }

        /// <summary>
        /// Gets the points.
        /// </summary>
        IEnumerable<IDPoint3dProxy> Point { get; }

        /// <summary>
        /// Gets the point indices.
        /// </summary>
        IEnumerable<int> PointIndex { get; }

        /// <summary>
        /// Triangulates the polyface.
        /// </summary>
        bool Triangulate();

        /// <summary>
        /// Gets a value indicating whether the polyface uses mesh style indexed face loops.
        /// </summary>
        bool IsMeshStyleIndexedFaceLoops();

        /// <summary>
        /// Transforms the polyface.
        /// </summary>
        void Transform(IDTransform3dProxy transform, bool reverseIndexesIfMirrored);
    }
}
