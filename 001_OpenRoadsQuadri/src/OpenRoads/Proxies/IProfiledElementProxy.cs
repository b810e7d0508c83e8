namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ProfiledElement object from OpenRoads.
    /// </summary>
    public interface IProfiledElementProxy : ILinearElementProxy
    {
        /// <summary>
        /// Gets the plan definition.
        /// </summary>
        ILinearElementProxy PlanDefinition { get; }
    }
}
