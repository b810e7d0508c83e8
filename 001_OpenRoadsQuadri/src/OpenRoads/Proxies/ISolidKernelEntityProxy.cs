namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a solid kernel entity.
    /// </summary>
    public interface ISolidKernelEntityProxy
    {
    }
}
