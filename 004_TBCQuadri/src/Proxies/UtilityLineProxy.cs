/*
 * Wraps a host utility line and exposes its horizontal and vertical PolySegs and the cross-section
 * dimensions of its pipe. The type of the line's site improvement decides the shape. Circular
 * pipes give a diameter and thickness, and rectangular shapes give a width, height and thickness.
 * User-defined shapes give a height, a thickness, and a list of point rings made by linearizing
 * the shape's outline. When the site improvement is some other type, each dimension property
 * returns its type's default value, so callers can use GetPipeShapeType to learn which property
 * applies.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using Trimble.Vce.Data.Construction.Materials;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Geometry.Region;
using Trimble.Vce.Utility;

[ExcludeFromCodeCoverage]
internal class UtilityLineProxy(UtilityLine line) : IUtilityLineProxy
{
    private readonly UtilityLine _utilityLine = line;

    public CircularShellDimensions PipeDimensions
    {
        get
        {
            if (_utilityLine.SiteImprovement is CircularPipeSiteI pipe)
            {
                return new CircularShellDimensions { Diameter = pipe.Diameter, Thickness = pipe.Thickness };
            }

            return default;
        }
    }

    public RectangularShellDimensions RectangularPipeDimensions
    {
        get
        {
            if (_utilityLine.SiteImprovement is RectangularShape rectangularShape)
            {
                return new RectangularShellDimensions { Width = rectangularShape.Width, Height = rectangularShape.Height, Thickness = rectangularShape.Thickness };
            }

            return default;
        }
    }

    public UserDefinedShellDimensions UserDefinedPipeDimensions
    {
        get
        {
            if (_utilityLine.SiteImprovement is UserDefinedUtilityShape userDefinedUtilityShape)
            {
                RegionBuilder regionBuilder = userDefinedUtilityShape.GetShape();
                // The outline rings come back already shifted down by half the shape's height.
                List<List<Point3D>>? points = GetInputPoints(regionBuilder, userDefinedUtilityShape.Height);

                return new UserDefinedShellDimensions
                {
                    Height = userDefinedUtilityShape.Height,
                    Thickness = userDefinedUtilityShape.Thickness,
                    ShapeDefinition = points ?? new List<List<Point3D>>()
                };
            }

            return default;
        }
    }
    /// <summary>
    /// Linearizes every original PolySeg of the shape into a point list, one list per PolySeg, and
    /// lowers each point's Y by half the height while keeping X and Z. For example, with a height
    /// of 2, a point at Y 5 moves to Y 4.
    /// </summary>
    private List<List<Point3D>> GetInputPoints(RegionBuilder rb, double height)
    {
        var result = new List<List<Point3D>>();
        foreach (PolySeg polyseg in rb.GetOriginalPolysegs)
        {
            // These are per-node-type settings passed to Linearize, and a new table is built for
            // each PolySeg.
            var parametersForDefaultLinearization = new Hashtable
            {
                { Node.Type.Arc, 40 },
                { Node.Type.Chain, 20 },
                { Node.Type.CurveByPoints, 10 },
                { Node.Type.Ellipse, 40 },
                { Node.Type.Line, 40 }
            };

            List<Point3D> points = new(polyseg.Linearize(parametersForDefaultLinearization).ToPoint3DArray());
            // Each point is rebuilt and written back at the same index, so the ring keeps its
            // order and its count.
            for (int i = 0; i < points.Count; i++)
            {
                Point3D p = points[i];
                points[i] = new Point3D(p.X, p.Y - height / 2.0, p.Z);
            }

            result.Add(points);
        }

        return result;
    }

    /// <summary>
    /// A null PolySeg from the host becomes null, and ComputeVerticalPolySeg behaves the same way.
    /// </summary>
    public IPolySegProxy? ComputePolySeg()
    {
        var polySeg = _utilityLine.ComputePolySeg();

        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }

    public IPolySegProxy? ComputeVerticalPolySeg()
    {
        var polySeg = _utilityLine.ComputeVerticalPolySeg();
        if (polySeg == null)
        {
            return null;
        }

        return new PolySegProxy(polySeg);
    }

    /// <summary>
    /// Checks circular first, then rectangular, then user-defined; anything else, including a null
    /// site improvement, gives Unknown.
    /// </summary>
    public PipeShapeType GetPipeShapeType()
    {
        if (_utilityLine.SiteImprovement is CircularPipeSiteI)
        {
            return PipeShapeType.Circular;
        }

        if (_utilityLine.SiteImprovement is RectangularShape)
        {
            return PipeShapeType.Rectangular;
        }

        if (_utilityLine.SiteImprovement is UserDefinedUtilityShape)
        {
            return PipeShapeType.UserDefined;
        }

        return PipeShapeType.Unknown;
    }
}
