/*
 * Wraps a host CAD polyline and converts it to a PolySeg proxy.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Geometry.PolySeg;

[ExcludeFromCodeCoverage]
internal class TbcPolyline(PolyLine polyLine) :
    ITbcPolyline
{
    private readonly PolyLine _polyLine = polyLine;

    public IPolySegProxy? ComputePolySeg()
    {
        PolySeg? polySeg = _polyLine.ComputePolySeg();
        // A null PolySeg from the host is passed back as null.
        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }
}
