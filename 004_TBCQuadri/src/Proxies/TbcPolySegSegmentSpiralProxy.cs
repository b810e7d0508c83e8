/*
 * Wraps a spiral segment of a PolySeg and exposes its begin and end radii, its 2D length, its
 * side, and one test for each spiral subtype.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg.Segment;

[ExcludeFromCodeCoverage]
internal class TbcPolySegSegmentSpiralProxy(Spiral spiral) : ITbcPolySegSegmentSpiralProxy
{
    private readonly Spiral _spiral = spiral;

    public double BeginRadius => _spiral.BeginRadius;

    public double EndRadius => _spiral.EndRadius;

    public double Length2D => _spiral.Length2D;

    /// <summary>
    /// Returns true only for Side.Left.
    /// </summary>
    public bool IsSideLeft() => (_spiral.Side == Side.Left);

    /// <summary>
    /// Each Is method compares the subtype against a single value, so at most one of the eight
    /// returns true, and if the subtype matches none of them, all return false.
    /// </summary>
    public bool IsBloss() => (_spiral.SubType == SpiralSubType.Bloss);

    public bool IsClothoid() => (_spiral.SubType == SpiralSubType.Clothoid);

    public bool IsCosinusoidal() => (_spiral.SubType == SpiralSubType.Cosinusoidal);

    public bool IsCubic() => (_spiral.SubType == SpiralSubType.Cubic);

    public bool IsCubicParabola() => (_spiral.SubType == SpiralSubType.CubicParabola);

    public bool IsHalfSine() => (_spiral.SubType == SpiralSubType.HalfSine);

    public bool IsNswCubicParabola() => (_spiral.SubType == SpiralSubType.NswCubicParabola);

    public bool IsRailRoad() => (_spiral.SubType == SpiralSubType.RailRoad);
}
