/*
 * Wraps a 2D point entity and exposes its coordinates and description on top of the
 * featurized-entity proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.GeometryNET;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class PointEntity2dProxy : FeaturizedModelEntityProxy, IPointEntity2dProxy
    {
        public PointEntity2d BackingPointEntity2d { get; }

        public PointEntity2dProxy(PointEntity2d point) : base(point)
        {
            BackingPointEntity2d = point;
        }

        /// <summary>
        /// Both values are read from the wrapped point on each access.
        /// </summary>
        public DPoint3d Coordinates => BackingPointEntity2d.Coordinates;
        public string Description => BackingPointEntity2d.Description;
    }
}
