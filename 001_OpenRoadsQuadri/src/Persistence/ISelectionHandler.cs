using OpenRoadsQuadri.Elements;
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.Persistence
{
    /// <summary>
    /// Represents the mechanics of handling the current user select structure.
    /// </summary>
    internal interface ISelectionHandler
    {
        /// <summary>
        /// Gets a value indicating whether or not the selection handler has been loaded from disk.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Empties the current selection
        /// </summary>
        void Clear();

        /// <summary>
        /// Checks if there is something selected to be exported
        /// </summary>
        /// <returns>True if there is something selected</returns>
        bool HasElementsToExport();

        /// <summary>
        /// Checks if a particular ElementId is selected
        /// </summary>
        /// <param name="elementId">string of the element Id</param>
        /// <returns>True if the element is selected</returns>
        bool IsElementToExportSelected(string elementId);

        /// <summary>
        /// Checks if a particular ElementProxy is selected
        /// </summary>
        /// <param name="element">the element</param>
        /// <returns>True if the element is selected</returns>
        bool IsElementToExportSelected(IElementProxy element);

        /// <summary>
        /// Checks if a particular FeaturizedModelEntityProxy is selected
        /// </summary>
        /// <param name="entity">the model entity element</param>
        /// <returns>True if the entity is selected</returns>
        bool IsElementToExportSelected(IFeaturizedModelEntityProxy entity);

        /// <summary>
        /// Loads the user selection from a given task
        /// </summary>
        /// <param name="task">The task</param>
        void Load(Trimble.Quadri.ConnectorCommon.Quadri.IQuadriTask task);

        /// <summary>
        /// Saves the current selection to the given task
        /// </summary>
        /// <param name="task">The task</param>
        void Save(Trimble.Quadri.ConnectorCommon.Quadri.IQuadriTask task);

        /// <summary>
        /// Marks an item as selected
        /// </summary>
        /// <param name="elementId">The element id</param>
        /// <param name="selected">Whether the item is selected</param>
        void SetSelected(string elementId, bool selected);

        /// <summary>
        /// Updates the active model for this selection state
        /// </summary>
        /// <param name="activeDgnFilePath">The active file path</param>
        /// <param name="activeDgnModelId">The active model id</param>
        /// <param name="exportedElements">The exported elements</param>
        void UpdateActiveModel(string activeDgnFilePath, string activeDgnModelId, ExportedElements exportedElements);

        /// <summary>
        /// Reverts the changes made in the pick objects selection
        /// </summary>
        /// <param name="activeFileName">The active file name</param>
        /// <param name="activeDgnModelId">The active model id</param>
        void RevertPickObjectSelections(string activeFileName, string activeDgnModelId);

        /// <summary>
        /// Makes a deep copy of the selection handler.
        /// </summary>
        /// <returns>The copy</returns>
        object Clone();
    }
}
