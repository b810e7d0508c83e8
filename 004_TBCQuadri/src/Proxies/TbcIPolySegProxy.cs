namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Interfaces.SnapIn;

/// <summary>
/// Wraps a host polyseg that must also implement the horizontal or vertical interface for the
/// matching call.
/// </summary>
[ExcludeFromCodeCoverage]
internal class TbcIPolySegProxy(IPolyseg polySeg) : ITbcIPolySegProxy
{
    private readonly IPolyseg _polySeg = polySeg;

    public IPolySegProxy? ComputePolySeg()
    {
        // Throws InvalidCastException if the wrapped object is not a horizontal polyseg.
        var polySeg = ((IHorizontalPolyseg)_polySeg).ComputePolySeg();

        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }

    public IPolySegProxy? ComputeVerticalPolySeg()
    {
        // Throws InvalidCastException if the wrapped object is not a vertical polyseg; as in the
        // horizontal path, a null result is returned as null.
        var polySeg = ((IVerticalPolyseg)_polySeg).ComputeVerticalPolySeg();

        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }
}
