namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a BRep cell header element.
    /// </summary>
    public interface IBrepCellHeaderElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the BRep data entity of the element.
        /// </summary>
        /// <returns>The solid kernel entity</returns>
        ISolidKernelEntityProxy GetBRepDataEntity();
    }
}
