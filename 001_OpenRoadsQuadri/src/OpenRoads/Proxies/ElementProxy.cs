/*
 * Wraps a DgnPlatform Element and exposes its identity, model, level, type, color and relations as
 * proxies. ToProxy is the public way to wrap an element. It picks the most specific proxy subclass
 * for the element's runtime type and falls back to a plain ElementProxy, while subclasses reach
 * the protected constructor through base(...). GetDependents and GetChildren send every related
 * element back through ToProxy, so callers get the specialised proxy types there too.
 */
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.DgnPlatformNET.Elements;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Proxy wrapper for an <see cref="Element"/> object
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the back <see cref="Element"/> object
        /// </summary>
        public Element BackingElement { get; }

        /// <summary>
        /// Get the <see cref="Element"/>'s description
        /// </summary>
        public string Description => BackingElement.Description;

        /// <summary>
        /// Gets the type name of this element.
        /// <para/>Type names are not localized or displayed in the user interface,
        /// they are provided for debugging purposes only.
        /// </summary>
        /// <returns>The type name of this element.</returns>
        public string TypeName => BackingElement.TypeName;

        /// <summary>
        /// Null when the element has no model; otherwise a new DgnModelProxy is made on each read.
        /// </summary>
        public IDgnModelProxy DgnModel => BackingElement.DgnModel is null ? null : (IDgnModelProxy)new DgnModelProxy(BackingElement.DgnModel);

        /// <summary>
        /// The model reference is converted through DgnModelRefProxy.ToProxy instead of a direct
        /// constructor.
        /// </summary>
        public IDgnModelRefProxy DgnModelRef => DgnModelRefProxy.ToProxy(BackingElement.DgnModelRef);

        public IMicroStationElementTypeProxy ElementType => new MicroStationElementTypeProxy(BackingElement.ElementType);

        /// <summary>
        /// Each read wraps the id in a new proxy; compare ids with Equals, not by reference.
        /// </summary>
        public IElementIdProxy ElementId => new ElementIdProxy(BackingElement.ElementId);

        public ILevelIdProxy LevelId => new LevelIdProxy(BackingElement.LevelId);

        public bool IsInvisible => BackingElement.IsInvisible;

        /// <summary>
        /// Creates a proxy wrapper for specific element
        /// </summary>
        public static IElementProxy ToProxy(Element element)
        {
            // A null element maps to null, so lists built from GetDependents or GetChildren may
            // contain nulls.
            if (element is null)
                return null;

            // The first matching case wins. A new element type that derives from a listed type
            // must be placed before its base type, or it will be wrapped as the base type's proxy.
            switch (element)
            {
                case MeshHeaderElement mesh:
                    return new MeshHeaderElementProxy(mesh);
                case ParametricCellElement c:
                    return new ParametricCellElementProxy(c);
                case ExtendedElementElement e:
                    return new ExtendedElementElementProxy(e);
                case ShapeElement shape:
                    return new ShapeElementProxy(shape);
                case ComplexShapeElement complexShape:
                    return new ComplexShapeElementProxy(complexShape);
                case ComplexStringElement complexString:
                    return new ComplexStringElementProxy(complexString);
                case LineStringElement lineString:
                    return new LineStringElementProxy(lineString);
                case LineElement line:
                    return new LineElementProxy(line);
                case ArcElement arc:
                    return new ArcElementProxy(arc);
                case EllipseElement ellipse:
                    return new EllipseElementProxy(ellipse);
                case Bentley.TerrainModelNET.Element.DTMElement dtm:
                    return new DtmElementProxy(dtm);
                case SolidElement solid:
                    return new SolidElementProxy(solid);
                case ConeElement cone:
                    return new ConeElementProxy(cone);
                case CellHeaderElement cellHeader:
                    return new CellHeaderElementProxy(cellHeader);
                case SharedCellElement sharedCell:
                    return new SharedCellElementProxy(sharedCell);
                case SurfaceElement surface:
                    return new SurfaceElementProxy(surface);
                case BrepCellHeaderElement brepCellHeader:
                    return new BrepCellHeaderElementProxy(brepCellHeader);
                case GroupedHoleElement groupedHole:
                    return new GroupedHoleElementProxy(groupedHole);
                case TextElement text:
                    return new TextElementProxy(text);
                case TextNodeElement textNode:
                    return new TextNodeElementProxy(textNode);
                case BSplineCurveElement bspline:
                    return new BSplineElementProxy(bspline);
                case BSplineSurfaceElement bsplineSurface:
                    return new BSplineSurfaceElementProxy(bsplineSurface);
                // Any element type not listed, including ones without a dedicated proxy, is
                // wrapped by this base class.
                default:
                    return new ElementProxy(element);
            }
        }

        /// <summary>
        /// ctor
        /// </summary>
        protected ElementProxy(Element element)
        {
            BackingElement = element;
        }

        /// <summary>
        /// Get the collection of dependent for this element
        /// </summary>
        public List<IElementProxy> GetDependents()
        {
            // Built eagerly into a new list, so the result is a snapshot of the dependants at call
            // time.
            return BackingElement.GetDependants().Select((e) => ToProxy(e)).ToList();
        }

        public string GetFeaturizedEntityName()
        {
            return BackingElement.GetFeaturizedEntityName();
        }

        /// <summary>
        /// Gets an <see cref="IEnumerable<IElementProxy>"/> containing the children of this <see cref="Element"/>.
        /// </summary>
        /// <returns>An iterator over the children of this element.</returns>
        public IEnumerable<IElementProxy> GetChildren()
        {
            // Unlike GetDependents this is lazy. The backing children are re-read and re-wrapped
            // each time the result is enumerated.
            return BackingElement.GetChildren().Select(ToProxy);
        }

        /// <summary>
        /// Each read builds a new ElementColorProxy, which captures the element's color at that
        /// moment.
        /// </summary>
        public IElementColorProxy ElementColor => new ElementColorProxy(this.BackingElement);
    }
}
