using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnRuledSweepDetail structure.
    /// </summary>
    public interface IDgnRuledSweepDetailProxy
    {
        /// <summary>
        /// Gets the section curves.
        /// </summary>
        IList<ICurveVectorProxy> Curves { get; }
    }
}
