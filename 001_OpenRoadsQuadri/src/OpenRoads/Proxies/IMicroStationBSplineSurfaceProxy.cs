using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a B-spline surface.
    /// </summary>
    public interface IMicroStationBSplineSurfaceProxy
    {
        /// <summary>
        /// Gets the poles.
        /// </summary>
        IList<IDPoint3dProxy> Poles { get; }

        /// <summary>
        /// Gets the knots in U direction.
        /// </summary>
        IList<double> UKnots { get; }

        /// <summary>
        /// Gets the knots in V direction.
        /// </summary>
        IList<double> VKnots { get; }

        /// <summary>
        /// Gets the weights.
        /// </summary>
        IList<double> Weights { get; }

        /// <summary>
        /// Gets the order in U direction.
        /// </summary>
        int UOrder { get; }

        /// <summary>
        /// Gets the order in V direction.
        /// </summary>
        int VOrder { get; }

        /// <summary>
        /// Gets the number of poles in U direction.
        /// </summary>
        int UPoleCount { get; }

        /// <summary>
        /// Gets the number of poles in V direction.
        /// </summary>
        int VPoleCount { get; }
    }
}
