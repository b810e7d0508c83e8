/*
 * Wraps a host linestring and returns its horizontal and vertical geometry as separate PolySeg
 * proxies, together with its vertical element count.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Alignment.Linestring;

[ExcludeFromCodeCoverage]
internal class TbcLineStringProxy(Linestring linestring) : ITbcLineStringProxy
{
    private readonly Linestring _linestring = linestring;

    public int VerticalElementCount => _linestring.VerticalElementCount;

    /// <summary>
    /// Both compute methods return null rather than an empty proxy when the host produces no
    /// PolySeg.
    /// </summary>
    public IPolySegProxy? ComputePolySeg()
    {
        Trimble.Vce.Geometry.PolySeg.PolySeg? polySeg = _linestring.ComputePolySeg();

        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }

    public IPolySegProxy? ComputeVerticalPolySeg()
    {
        Trimble.Vce.Geometry.PolySeg.PolySeg? polySeg = _linestring.ComputeVerticalPolySeg();

        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }
}
