/*
 * Wraps a host CAD arc and converts it to a PolySeg inside a PolySegProxy.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Geometry.PolySeg;

[ExcludeFromCodeCoverage]
internal class TbcArcProxy(Arc arc) : ITbcArcProxy
{
    private readonly Arc _arc = arc;

    public IPolySegProxy? ComputePolySeg()
    {
        PolySeg? polySeg = _arc.ComputePolySeg();

        // A null result from the host is returned as null, not as an empty proxy.
        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }
}
