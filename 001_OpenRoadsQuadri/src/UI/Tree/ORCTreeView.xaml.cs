/*
 * Shows the export tree in a WPF TreeView and keeps its own multi-selection on top of it.
 * PopulateOrcTree turns each model root into an expanded TreeViewItem and records element IDs in
 * elementIdToTreeItems. ClearTree unchecks everything through those same roots, so PopulateOrcTree
 * must run first. Clicks arrive as SelectedItemChanged. Plain, Ctrl and Shift clicks then edit
 * _selectedItems, which is painted with the highlight brush and published through
 * OnSelectedItemsUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace OpenRoadsQuadri.UI.Tree
{
    /// <summary>
    /// Interaction logic for ORCTreeView.xaml
    /// </summary>
    public partial class ORCTreeView : UserControl
    {
        /// <summary>
        /// Anchor for Shift ranges. It is set by every plain or Ctrl click, and by a Shift range to
        /// the range's last item.
        /// </summary>
        private TreeViewItem _lastItemSelected = null;
        private List<ORCTreeViewItem> rootNodes;
        /// <summary>
        /// Maps selected containers to their model node's ID. This map, not TreeView.SelectedItem,
        /// is the selection.
        /// </summary>
        private readonly Dictionary<TreeViewItem, string> _selectedItems = new Dictionary<TreeViewItem, string>();
        public Dictionary<string, ORCTreeViewItem> elementIdToTreeItems = new Dictionary<string, ORCTreeViewItem>();

        public ORCTreeView()
        {
            InitializeComponent();
        }

        internal void PopulateOrcTree(List<ORCTreeViewItem> orcTrees)
        {
            rootNodes = orcTrees;
            foreach (var tree in orcTrees)
            {
                var root = new TreeViewItem { IsExpanded = true };
                tree.CreateTreeViewItemNode(root, elementIdToTreeItems);
                treeView1.Items.Add(root);
                treeView1.SelectedItemChanged += TreeView1_SelectedItemChanged;
            }
        }

        internal void ClearTree()
        {
            foreach (var rootNode in rootNodes)
            {
                // Unchecks each root and propagates both down and up, which clears the whole tree.
                rootNode.SetIsChecked(false, true, true);
            }
        }

        private bool CtrlPressed => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        private bool ShiftPressed => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

        /// <summary>
        /// Walks the generated containers depth-first in display order. Children of collapsed items
        /// are skipped unless includeCollapsedItems is set, and items with no generated container
        /// are left out. For example, expanded root A with children B and C, then root D, gives A,
        /// B, C, D.
        /// </summary>
        private static List<TreeViewItem> GetTreeViewItems(ItemsControl parentItem, bool includeCollapsedItems,
            List<TreeViewItem> itemList = null)
        {
            if (itemList == null)
            {
                itemList = new List<TreeViewItem>();
            }

            for (int i = 0; i < parentItem.Items.Count; i++)
            {
                if (parentItem.ItemContainerGenerator.ContainerFromIndex(i) is TreeViewItem currentItem)
                {
                    itemList.Add(currentItem);
                    if (includeCollapsedItems || currentItem.IsExpanded)
                    {
                        GetTreeViewItems(currentItem, includeCollapsedItems, itemList);
                    }
                }
            }
            return itemList;
        }

        /// <summary>
        /// Toggles one item, except that with Shift held an already selected item stays selected.
        /// The Tag cast requires every container to carry its ORCTreeViewItem.
        /// </summary>
        private void ChangeSelectedState(TreeViewItem treeViewItem)
        {
            if (!_selectedItems.ContainsKey(treeViewItem))
            {
                treeViewItem.Background = SystemColors.HighlightBrush;
                treeViewItem.Foreground = Brushes.White;
                var orcTreeViewItem = (ORCTreeViewItem)treeViewItem.Tag;
                _selectedItems.Add(treeViewItem, orcTreeViewItem.ID);
            }
            else
            {
                if (_selectedItems.ContainsKey(treeViewItem) && !ShiftPressed)
                {
                    Deselect(treeViewItem);
                }
            }
        }

        private void Deselect(TreeViewItem treeViewItem)
        {
            treeViewItem.Background = Brushes.White;
            treeViewItem.Foreground = Brushes.Black;
            _selectedItems.Remove(treeViewItem);
        }

        /// <summary>
        /// Returns the visible items between the two ends, inclusive and in either direction.
        /// Indices 5 and 2 give items 2 through 5. If only one end is still visible, just that end
        /// is returned; if neither is, the list is empty.
        /// </summary>
        private List<TreeViewItem> GetTreeViewItemRange(TreeViewItem start, TreeViewItem end)
        {
            var treeViewItems = GetTreeViewItems(treeView1, false, null);
            var iStart = treeViewItems.IndexOf(start);
            var iEnd = treeViewItems.IndexOf(end);
            var first = (iStart > iEnd && iEnd != -1) || (iStart == -1) ? iEnd : iStart;
            var len = ((iStart > iEnd) ? iStart - iEnd : iEnd - iStart) + 1;
            if (iStart == -1 && iEnd == -1) { len = 0; }
            else if (iStart == -1 || iEnd == -1) { len = 1; }
             
            if (len <= 0) { return new List<TreeViewItem>(); }
            return treeViewItems.GetRange(first, len);
        }

        private void TreeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var selectedOrcTreeViewItems = new List<ORCTreeViewItem>();
            var currentTreeItemClicked = treeView1.SelectedItem as TreeViewItem;

            if (currentTreeItemClicked == null)
            {
                return;
            }

            // Clearing the native selection lets the same item raise this event again on the next
            // click. The nested change this triggers has no selected item, so it returns at the
            // check above.
            currentTreeItemClicked.IsSelected = false;
            currentTreeItemClicked.Focus();

            // With Shift and an anchor, the range replaces the whole selection. The anchor moves
            // to the range's last item, which is the lower one on screen whichever end was
            // clicked.
            if (ShiftPressed && _lastItemSelected != null)
            {
                var treeViewItemRange = GetTreeViewItemRange(_lastItemSelected, currentTreeItemClicked);

                if (treeViewItemRange.Count > 0)
                {
                    var itemToDeselect = new List<TreeViewItem>();

                    // The keys are copied first because Deselect removes entries from
                    // _selectedItems, and changing a Dictionary while enumerating it throws.
                    foreach (var treeViewItem in _selectedItems.Keys)
                    {
                        itemToDeselect.Add(treeViewItem);
                    }

                    foreach (var item in itemToDeselect)
                    {
                        Deselect(item);
                    }

                    foreach (var treeViewItem in treeViewItemRange)
                    {
                        ChangeSelectedState(treeViewItem);
                    }

                    _lastItemSelected = treeViewItemRange.Last();
                }
            }
            else if (CtrlPressed)
            {
                // Ctrl toggles only the clicked item and leaves the rest of the selection as it
                // is.
                ChangeSelectedState(currentTreeItemClicked);
                _lastItemSelected = currentTreeItemClicked;
            }
            else
            { 
                // A plain click, or Shift with no anchor yet, clears everything and then selects
                // only the clicked item.
                var itemToDeselect = new List<TreeViewItem>();

                foreach (var treeViewItem in _selectedItems.Keys)
                {
                    itemToDeselect.Add(treeViewItem);
                }

                foreach (var item in itemToDeselect)
                {
                    Deselect(item);
                }

                ChangeSelectedState(currentTreeItemClicked);
                _lastItemSelected = currentTreeItemClicked;
            }

            // Listeners receive the model nodes in _selectedItems enumeration order.
            foreach (var treeViewItem in _selectedItems.Keys)
            {
                var orcTreeViewItem = (ORCTreeViewItem)treeViewItem.Tag;
                selectedOrcTreeViewItems.Add(orcTreeViewItem);
            }

            OnSelectedItemUpdated(this, _selectedItems, selectedOrcTreeViewItems);
        }

        public event SelectedItemUpdatedEventHandler OnSelectedItemsUpdated;

        public delegate void SelectedItemUpdatedEventHandler(object sender, SelectedItemUpdatedEventArg e, List<ORCTreeViewItem> oRCTreeViewItems);

        public class SelectedItemUpdatedEventArg : EventArgs
        {
            public List<string> selectedElements;

            /// <summary>
            /// Copies the IDs when the event is raised, so later selection changes do not alter
            /// them.
            /// </summary>
            public SelectedItemUpdatedEventArg(Dictionary<TreeViewItem, string> data)
            {
                selectedElements = data.Values.ToList();
            }
        }

        /// <summary>
        /// The sender argument is not passed on; listeners always receive this control as sender.
        /// </summary>
        public virtual void OnSelectedItemUpdated(object sender, Dictionary<TreeViewItem, string> data, List<ORCTreeViewItem> oRCTreeViewItems)
        {
            SelectedItemUpdatedEventHandler handler = OnSelectedItemsUpdated;
            SelectedItemUpdatedEventArg e = new SelectedItemUpdatedEventArg(data);
            handler?.Invoke(this, e, oRCTreeViewItems);
        }
    }
}
