namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ModelInfo class.
    /// </summary>
    public interface IModelInfoProxy
    {
        /// <summary>
        /// Gets the units of resolution per meter.
        /// </summary>
        double UorPerMeter { get; }
    }
}
