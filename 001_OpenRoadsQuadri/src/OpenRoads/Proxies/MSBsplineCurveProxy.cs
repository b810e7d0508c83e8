/*
 * Read-only view of a B-spline curve's order, closure, knots, weights and poles.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Collections.Generic;
    using System.Linq;
    using Bentley.GeometryNET;

    internal class MSBsplineCurveProxy : IMSBsplineCurveProxy
    {
        public MSBsplineCurve BackingMSBSplineElement { get; }

        public MSBsplineCurveProxy(MSBsplineCurve element) 
        {
            this.BackingMSBSplineElement = element;
        }

        public bool IsClosed => this.BackingMSBSplineElement.IsClosed;
        /// <summary>
        /// Knots and Weights hand back the SDK lists without conversion.
        /// </summary>
        public IList<double> Knots => this.BackingMSBSplineElement.Knots;
        public int Order => this.BackingMSBSplineElement.Order;
        /// <summary>
        /// Each read converts every pole into a new DPoint3dProxy and casts it to the interface;
        /// the ToList calls build a new list every time, so cache the result if it is read in a
        /// loop.
        /// </summary>
        public IList<IDPoint3dProxy> Poles => this.BackingMSBSplineElement.Poles.Select(pole => new DPoint3dProxy(pole)).ToList().Cast<IDPoint3dProxy>().ToList();
        public IList<double> Weights => this.BackingMSBSplineElement.Weights;
    }
}
