/*
 * Wraps a host 3D polyline and converts it to a PolySeg proxy.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Geometry.PolySeg;

[ExcludeFromCodeCoverage]
internal class TbcPoly3dProxy(Poly3D poly3D) : ITbcPoly3dProxy
{
    private readonly Poly3D _poly3D = poly3D;

    public IPolySegProxy? ComputePolySeg()
    {
        PolySeg? polySeg = _poly3D.ComputePolySeg();
        // A null PolySeg from the host is returned as null.
        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }
}
