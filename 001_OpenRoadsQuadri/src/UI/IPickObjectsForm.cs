using System;
using OpenRoadsQuadri.UI.Tree;

namespace OpenRoadsQuadri.UI
{
    /// <summary>
    /// Handles the checking of a leaf node.
    /// </summary>
    /// <param name="element">The element</param>
    /// <param name="checkState">The check state</param>
    internal delegate void LeafNodeExportSelectionCheckedHandler(string element, bool checkState);

    /// <summary>
    /// Handles the checking of a root node.
    /// </summary>
    /// <param name="rootName">The root name</param>
    /// <param name="checkState">The check state</param>
    internal delegate void RootNodeExportSelectionCheckedHandler(string rootName, bool checkState);

    /// <summary>
    /// Handles the saving of the selection.
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    internal delegate void SaveSelectionHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles the cancelling of the selection.
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event arguments</param>
    internal delegate void CancelSelectionHandler(object sender, EventArgs e);

    /// <summary>
    /// Represents the Pick Objects Form user interface.
    /// </summary>
    internal interface IPickObjectsForm
    {
        /// <summary>
        /// Occurs when a leaf node is checked (selected) by the user.
        /// </summary>
        event LeafNodeExportSelectionCheckedHandler LeafNodeItemChecked;

        /// <summary>
        /// Occurs when a root node is checked (selected) by the user.
        /// </summary>
        event RootNodeExportSelectionCheckedHandler RootNodeItemChecked;

        /// <summary>
        /// Occurs when the user save the selection.
        /// </summary>
        event SaveSelectionHandler SaveSelection;

        /// <summary>
        /// Occurs when the user cancel the selection.
        /// </summary>
        event CancelSelectionHandler CancelSelection;

        /// <summary>
        /// Builds the tree with the items to be shown.
        /// </summary>
        /// <param name="exportedAsTree">The exported elements as a tree</param>
        void BuildTree(IExportElementTreeAdapter exportedAsTree);

        /// <summary>
        /// Shows the window.
        /// </summary>
        void Show();

        /// <summary>
        /// Actives the dialog.
        /// </summary>
        /// <returns>True if sucess.</returns>
        bool Activate();

        /// <summary>
        /// Checks whether the form can be brought to front.
        /// </summary>
        /// <returns>True if the form can be brought to front</returns>
        bool CanBringToFront();

        /// <summary>
        /// Ensures that the form is closed.
        /// </summary>
        void EnsureClosed();
    }
}
