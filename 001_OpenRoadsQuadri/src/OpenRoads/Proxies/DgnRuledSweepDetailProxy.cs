/*
 * Exposes the section curves of a ruled sweep solid primitive as curve vector proxies.
 */
using Bentley.GeometryNET;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DgnRuledSweepDetailProxy : IDgnRuledSweepDetailProxy
    {
        public DgnRuledSweepDetail BackingDetail { get; }

        public DgnRuledSweepDetailProxy(DgnRuledSweepDetail detail)
        {
            BackingDetail = detail;
        }

        public IList<ICurveVectorProxy> Curves
        {
            get
            {
                // Builds a new list on each read, so edits to the list do not change the backing
                // detail.
                return BackingDetail.Curves.Select(curve => new CurveVectorProxy(curve)).Cast<ICurveVectorProxy>().ToList();
            }
        }

    }
}
