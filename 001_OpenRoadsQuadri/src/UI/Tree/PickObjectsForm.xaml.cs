using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Quadri;
using OpenRoadsQuadri.UI.Tree;
using OpenRoadsQuadri.Utilities;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;
using IWindowsUtilities =  Trimble.Quadri.ConnectorCommon.UI.Utilities.IWindowsUtilities;

namespace OpenRoadsQuadri.UI.Tree
{
    public class CheckedItemUpdatedEventArg : EventArgs{}
}

namespace OpenRoadsQuadri.UI
{
    /// <summary>
    /// Interaction logic for PickObjectsForm.xaml
    /// </summary>
    internal partial class PickObjectsForm : Window, IPickObjectsForm
    {
        private readonly QuadriConnectorSettings _settings;
        private readonly IOpenRoadsCommunication _openRoadsCommunication;
        private readonly IBentleyConnectionProvider _connectionProvider;
        private readonly ISelectionSetManagerProxy _selectionSetManager;
        private readonly IWindowsUtilities _windowsUtilities;

        /// <summary>
        /// Maps external ID to element; tree item IDs are looked up here to push the checked leaves
        /// into the CAD selection.
        /// </summary>
        private readonly Dictionary<string, IElementProxy> _dictModelElements;

        public event LeafNodeExportSelectionCheckedHandler LeafNodeItemChecked;
        public event RootNodeExportSelectionCheckedHandler RootNodeItemChecked;

        public event SaveSelectionHandler SaveSelection;
        public event CancelSelectionHandler CancelSelection;

        /// <summary>
        /// Pick Objects Form - for selecting features to export in the Object Manager
        /// </summary>
        public PickObjectsForm(QuadriConnectorSettings settings,
            IOpenRoadsCommunication openRoadsCommunication,
            IBentleyConnectionProvider connectionProvider,
            ISelectionSetManagerProxy selectionSetManager,
            IWindowsUtilities windowsUtilities)
        {
            InitializeComponent();
            _settings = settings;
            _openRoadsCommunication = openRoadsCommunication;
            _connectionProvider = connectionProvider;
            _selectionSetManager = selectionSetManager;
            _windowsUtilities = windowsUtilities;
            // Built once when the form opens, so elements added later are not found by
            // TraverseTree until a new form is made.
            _dictModelElements = BuildElementDictionary();
            // The label shows the model name followed by "(3D)" or "(2D)", e.g. "Design (3D)".
            ActiveModelLabel.Content = string.Format(Properties.ORDResources.ActiveModelFormat,
                openRoadsCommunication.ActiveModel.ModelName + " (" + (openRoadsCommunication.ActiveModel.Is3d ? "3D" : "2D") + ")");
        }

        /// <summary>
        /// Build a dictionary of all important objects in the DGN
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, IElementProxy> BuildElementDictionary()
        {
            Dictionary<string, IElementProxy> dictModelElements = new Dictionary<string, IElementProxy>();

            // The connection is disposed once the geometric models are read; the graphic elements
            // below are gathered without it.
            using (var conn = _connectionProvider.GetConnectionToActiveDgnModel())
            {

                // if just active model then skip rest of models
                if (_settings.ExportActiveModelOnly)
                {
                    var activeGm = conn.GetActiveGeometricModel();
                    BuildElementDictionaryFromGeometricModel(activeGm, dictModelElements);
                }
                else
                {
                    foreach (var gm in conn.GetAllGeometricModels())
                    {
                        BuildElementDictionaryFromGeometricModel(gm, dictModelElements);
                    }
                }
            }

            var graphicElements = _openRoadsCommunication.GetGraphicElements(_settings.ExportActiveModelOnly);
            foreach (var graphicElement in graphicElements)
            {
                // GetOrAdd keeps the first entry for an ID, so design objects read above take
                // precedence over graphic elements with the same external ID.
                dictModelElements.GetOrAdd(graphicElement.GetExternalId(), graphicElement);
            }

            return dictModelElements;
        }

        /// <summary>
        /// Build a dictionary of all important objects in a geometric model
        /// </summary>
        /// <param name="gm"></param>
        /// <param name="elementDictionary"></param>
        private static void BuildElementDictionaryFromGeometricModel(IGeometricModelProxy gm, IDictionary<string, IElementProxy> elementDictionary)
        {
            // A missing geometric model adds nothing rather than failing.
            if (gm == null) return;

            foreach (var element in gm.Alignments)
            {
                // Only final elements with an element attached are exported; the same rule applies
                // to every collection below.
                if (element.IsFinalElement && element.Element != null)
                    elementDictionary.GetOrAdd(element.Element.GetExternalId(), element.Element);
            }
            foreach (var element in gm.LinearEntities3d)
            {
                if (element.IsFinalElement && element.Element != null)
                    elementDictionary.GetOrAdd(element.Element.GetExternalId(), element.Element);
            }
            foreach (var element in gm.PointEntities2d)
            {
                if (element.IsFinalElement && element.Element != null)
                    elementDictionary.GetOrAdd(element.Element.GetExternalId(), element.Element);
            }
            foreach (var element in gm.CorridorSurfaces)
            {
                if (element.IsFinalElement && element.Element != null)
                    elementDictionary.GetOrAdd(element.Element.GetExternalId(), element.Element);
            }
            foreach (var element in gm.TerrainSurfaces)
            {
                if (element.IsFinalElement && element.Element != null)
                    elementDictionary.GetOrAdd(element.Element.GetExternalId(), element.Element);
            }
            // The active surface is added separately and only when it is a terrain surface; if it
            // also appears in TerrainSurfaces, GetOrAdd ignores the duplicate.
            if (gm.ActiveSurface != null)
            {
                var activeSurface = gm.ActiveSurface as ITerrainSurfaceProxy;
                if (activeSurface != null && activeSurface.IsFinalElement && activeSurface.Element != null)
                    elementDictionary.GetOrAdd(activeSurface.Element.GetExternalId(), activeSurface.Element);
            }
        }

        /// <summary>
        /// Method to build a tree view and pass the events
        /// </summary>
        /// <param name="exportedAsTree"></param>
        public void BuildTree(IExportElementTreeAdapter exportedAsTree)
        {
            // The tree is filled before the events are attached, so populating it raises no check
            // events to listeners.
            PickObjectsTree.PopulateOrcTree(exportedAsTree.RootNodes);

            exportedAsTree.OrcTreeViewItemChecked += HandleOrcTreeViewItemChecked;
            exportedAsTree.RootNodeItemChecked += HandleRootNodeItemChecked;

            // From here on, each change to the tree's checked items rewrites the CAD selection
            // set.
            PickObjectsTree.OnSelectedItemsUpdated += OnSelectedItemsUpdated;
        }

        public bool CanBringToFront()
        {
            return _windowsUtilities.CanBringToFront(this);
        }

        public void EnsureClosed()
        {
            _windowsUtilities.EnsureClosed(this);
        }

        private void OnSelectedItemsUpdated(object sender, ORCTreeView.SelectedItemUpdatedEventArg e, List<ORCTreeViewItem> tvItems)
        {
            // The selection set is rebuilt from scratch on every update, so unchecked items drop
            // out of it.
            _selectionSetManager.EmptyAll();

            foreach (var item in tvItems)
            {
                TraverseTree(item);
            }
        }

        /// <summary>
        /// Only leaves are selected in the CAD tool; a node with children, or a leaf whose ID is
        /// not in the dictionary, is walked recursively and adds nothing itself.
        /// </summary>
        private void TraverseTree(ORCTreeViewItem item)
        {
            if (!item.Children.Any() && _dictModelElements.TryGetValue(item.ID, out var element))
            {
                _selectionSetManager.AddElement(element, element.DgnModelRef);
            }
            else
            {
                foreach (var child in item.Children)
                {
                    TraverseTree(child);
                }
            }
        }

        // The following code is to allow both elements selected in modelsheet and objectmanager to be checked in the object manager.
        // Note: this has no effect on exports due to value never being saved in the selection set
        // Although two elements may be checked they have the same external ID due to being the same element but in different modelsheets, but the export filter picks up both and exports them
        private void OnSyncSelectedObjects()
        {
            // Clearing first leaves checked only those items that match the current CAD selection.
            PickObjectsTree.ClearTree(); //clear old checked items

            // The count is read once; the loop assumes the selection does not change while it
            // runs.
            uint numSelected = _selectionSetManager.NumSelected();
            for (uint i = 0; i < numSelected; ++i) //loop through estimated true selected items
            {
				IElementProxy element = null;
				IDgnModelRefProxy dgnModelRef = null;
				_selectionSetManager.GetElement(i, ref element , ref dgnModelRef);
				string externalId = element.GetExternalId();
				// Selected elements with no matching tree item, such as objects not offered for
				// export, are skipped.
				if (PickObjectsTree.elementIdToTreeItems.TryGetValue(externalId, out var tvItem)) // check item if it exists
				{
					// Several selected copies of one element share an external ID and so check the
					// same tree item.
					tvItem.IsChecked = true;
				}
            }
        }

        private void HandleOrcTreeViewItemChecked(string elementID, bool checkState)
        {
            // Forwarded to outside listeners; nothing happens when none is subscribed.
            LeafNodeItemChecked?.Invoke(elementID, checkState);
        }

        private void HandleRootNodeItemChecked(string nodeName, bool checkState)
        {
            RootNodeItemChecked?.Invoke(nodeName, checkState);
        }

        private void btnSync_Click(object sender, RoutedEventArgs e)
        {
            OnSyncSelectedObjects();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Listeners run before the window closes, while the tree state is still available.
            SaveSelection?.Invoke(sender, e);

            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            CancelSelection?.Invoke(sender, e);

            Close();
        }

        // bound to setting stay on top checkbox
        private void HandleSetTopCheck(object sender, RoutedEventArgs e)
        {
            // An indeterminate check box counts as unchecked.
            Topmost = SetTopCB.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Workaround: implement IPickObjectsForm because of problems when instantiating the dialog
        /// generically. The WPF dialog is a Window rather than a Form.
        /// </summary>
        void IPickObjectsForm.Show()
        {
            // Modeless, unlike the settings and about dialogs, so the CAD selection can change
            // while it is open.
            Show();
        }

        /// <summary>
        /// Workaround: implement IPickObjectsForm because of problems when instantiating the dialog
        /// generically. The WPF dialog is a Window rather than a Form.
        /// </summary>
        bool IPickObjectsForm.Activate()
        {
            return Activate();
        }
    }
}
