namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the SelectionSetManager class.
    /// </summary>
    public interface ISelectionSetManagerProxy
    {
        /// <summary>
        /// Adds an element to the selection set.
        /// </summary>
        bool AddElement(IElementProxy element, IDgnModelRefProxy modelRef);

        /// <summary>
        /// Gets the selected element with the given index.
        /// </summary>
        bool GetElement(uint id, ref IElementProxy element, ref IDgnModelRefProxy modelRef);

        /// <summary>
        /// Gets the number of selected elements.
        /// </summary>
        uint NumSelected();

        /// <summary>
        /// Empties the selection set.
        /// </summary>
        void EmptyAll();
    }
}
