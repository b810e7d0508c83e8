using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the MSBsplineCurve class.
    /// </summary>
    public interface IMSBsplineCurveProxy
    {
        /// <summary>
        /// Gets a value indicating whether the curve is closed.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// Gets the knots.
        /// </summary>
        IList<double> Knots { get; }

        /// <summary>
        /// Gets the order.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// Gets the poles.
        /// </summary>
        IList<IDPoint3dProxy> Poles { get; }

        /// <summary>
        /// Gets the weights.
        /// </summary>
        IList<double> Weights { get; }
    }
}
