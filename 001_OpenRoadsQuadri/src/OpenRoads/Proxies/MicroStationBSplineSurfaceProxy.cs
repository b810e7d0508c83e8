/*
 * Read-only view of a B-spline surface's poles, knots, weights, orders and pole counts. The list
 * properties copy values out one index at a time through the SDK accessors, so each read builds a
 * new list and takes time in proportion to its length. Cache a result rather than reading it again
 * inside a loop.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using Bentley.GeometryNET;

    [ExcludeFromCodeCoverage]
    internal class MicroStationBSplineSurfaceProxy : IMicroStationBSplineSurfaceProxy
    {
        public MSBsplineSurface BackingSurface { get; }

        public MicroStationBSplineSurfaceProxy(MSBsplineSurface surface)
        {
            this.BackingSurface = surface;
        }

        /// <summary>
        /// Poles come back as one flat list of PoleCount entries, in accessor index order.
        /// </summary>
        public IList<IDPoint3dProxy> Poles
        {
            get
            {
                var result = new List<IDPoint3dProxy>();

                // The counter is uint to match the accessor index type; with PoleCount 12 the loop
                // reads indexes 0 to 11, and with a count of zero the list stays empty.
                for (uint i = 0; i < this.BackingSurface.PoleCount; i++)
                {
                    var dPoint3d = this.BackingSurface.get_PoleAt(i);
                    result.Add(new DPoint3dProxy(dPoint3d));
                }
                return result;
            }
        }

        public IList<double> UKnots
        {
            get
            {
                var result = new List<double>();

                // UKnotCount bounds the loop, so an empty U knot vector yields an empty list.
                for (uint i = 0; i < this.BackingSurface.UKnotCount; i++)
                {
                    var value = this.BackingSurface.get_UKnotAt(i);
                    result.Add(value);
                }

                return result;
            }
        }

        public IList<double> VKnots
        {
            get
            {
                var result = new List<double>();

                // Same pattern as UKnots, bounded by VKnotCount instead.
                for (uint i = 0; i < this.BackingSurface.VKnotCount; i++)
                {
                    var value = this.BackingSurface.get_VKnotAt(i);
                    result.Add(value);
                }

                return result;
            }
        }

        public IList<double> Weights
        {
            get
            {
                var result = new List<double>();

                // Bounded by PoleCount, like Poles, so there is one weight per pole and Weights[i]
                // goes with Poles[i].
                for (uint i = 0; i < this.BackingSurface.PoleCount; i++)
                {
                    var value = this.BackingSurface.get_WeightAt(i);
                    result.Add(value);
                }

                return result;
            }
        }

        public int UOrder => this.BackingSurface.UOrder;
        public int VOrder => this.BackingSurface.VOrder;
        public int UPoleCount => this.BackingSurface.UPoleCount;
        public int VPoleCount => this.BackingSurface.VPoleCount;
    }
}
