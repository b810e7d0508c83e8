namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ProfileElement object from OpenRoads.
    /// </summary>
    public interface IProfileElementProxy : ILinearElementProxy
    {
        /// <summary>
        /// Gets the slope at the given X distance.
        /// </summary>
        double GetSlopeAtX(double x);
    }
}
