using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the PointEntity2d object from OpenRoads.
    /// </summary>
    public interface IPointEntity2dProxy : IFeaturizedModelEntityProxy, INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the coordinates.
        /// </summary>
        DPoint3d Coordinates { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        string Description { get; }
    }
}
