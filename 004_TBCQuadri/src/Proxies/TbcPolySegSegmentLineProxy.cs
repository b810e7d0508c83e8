/*
 * Holds a straight line segment of a PolySeg.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Geometry.PolySeg.Segment;

[ExcludeFromCodeCoverage]
internal class TbcPolySegSegmentLineProxy(Line line) : ITbcPolySegSegmentLineProxy
{
    private readonly Line _line = line;
}
