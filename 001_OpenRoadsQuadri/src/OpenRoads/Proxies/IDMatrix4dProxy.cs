namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DMatrix4d structure.
    /// </summary>
    public interface IDMatrix4dProxy
    {
        /// <summary>
        /// Transforms a point.
        /// </summary>
        IDPoint3dProxy Transform(IDPoint3dProxy point);
    }
}
