/*
 * Wraps a host CAD circle and exposes its radius and center point; every read of CenterPoint
 * creates a new point proxy.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.ForeignCad;

[ExcludeFromCodeCoverage]
internal class TbcCircleProxy(Circle circle) : ITbcCircleProxy
{
    private readonly Circle _circle = circle;

    public ITbcPoint3dProxy? CenterPoint => new TbcPoint3dProxy(_circle.CenterPoint);

    public double Radius => _circle.Radius;
}
