/*
 * Base model for one node of the export tree: a parent link, a child list, a three-state check
 * value, and counts of checked and total leaves. Subclasses supply the check propagation and the
 * WPF item. This class routes header check-box events into IsChecked, and raises
 * OnCheckedItemsUpdated each time OnPropertyChanged runs. A node whose Name equals its ID is
 * treated as a group: it is never counted as selected, and once headText is set its header reads
 * like "Group ( 2 / 3)".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace OpenRoadsQuadri.UI.Tree
{
    public abstract class ORCTreeViewItem : INotifyPropertyChanged
    {
        protected ORCTreeViewItem parent;
        protected int SelectedLeafNodeCount = 0;
        protected int LeafNodeCount = 0;
        protected TextBlock headText;
        public bool? _IsChecked;

        public abstract void CreateTreeViewItemNode(TreeViewItem tvi, Dictionary<string, ORCTreeViewItem> elementIdToTreeItems);

        public abstract bool? SetIsChecked(bool? value, bool updateChildren, bool updateParent);

        public abstract void VerifyCheckState();

        public string ID{ get; set; }

        public bool? IsChecked
        {
            get { return _IsChecked; }
            // Setting IsChecked always propagates both down to the children and up to the parent.
            set { SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Children must already be set, because this class never creates the list.
        /// </summary>
        public void AddChild(ORCTreeViewItem child)
        {
            child.parent = this;
            Children.Add(child);
        }

        public List<ORCTreeViewItem> Children
        {
            get; set;
        }

        public void TreeViewHeader_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            IsChecked = true;
        }

        public void TreeViewHeader_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            IsChecked = false;
        }

        /// <summary>
        /// Unchecks every other child and its subtree, without propagating up to this node. The
        /// given child keeps its state.
        /// </summary>
        public void UncheckSibling(ORCTreeViewItem uncheckNode)
        {
            foreach (var child in Children)
            {
                if (child != uncheckNode)
                {
                    child.SetIsChecked(false, true, false);
                }
            }
        }

        /// <summary>
        /// Recounts only from the children's stored counts, then repeats up the parent chain so
        /// every ancestor header is refreshed. LeafNodeCount is left unchanged.
        /// </summary>
        public void UpdateSelectedLeafNodeCount()
        {
            SelectedLeafNodeCount = 0;
            foreach (var child in Children)
            {
                SelectedLeafNodeCount += child.SelectedLeafNodeCount;
            }
            if ((Name == ID) && headText != null)
            {
                headText.Text = Name + $" ( {SelectedLeafNodeCount} / {LeafNodeCount})";
            }

            parent?.UpdateSelectedLeafNodeCount();
        }

        public event CheckedItemUpdatedEventHandler OnCheckedItemsUpdated;

        public string Name { get; set; }
        public delegate void CheckedItemUpdatedEventHandler(object sender, CheckedItemUpdatedEventArg e);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each property notification also raises OnCheckedItemsUpdated with empty args, which is
        /// the event the export adapter's relay handlers listen to.
        /// </summary>
        public void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            OnCheckedItemUpdated(this, new CheckedItemUpdatedEventArg());
        }

        public virtual void OnCheckedItemUpdated(object sender, CheckedItemUpdatedEventArg e)
        {
            OnCheckedItemsUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// Full bottom-up recount from this node. A checked childless node whose Name differs from
        /// its ID counts as 1 selected out of 1. A node with children recounts each child and then
        /// adds up their counts; LeafNodeCount is added to without being reset.
        /// </summary>
        protected void SetSelectedNodeCount()
        {
            if (Children.Count == 0)
            {
                SelectedLeafNodeCount = (IsChecked.HasValue && IsChecked.Value && (Name != ID))
                ? 1 : 0;
                if ((Name == ID) && headText != null)
                {
                    headText.Text = Name + $" ( {SelectedLeafNodeCount} / {LeafNodeCount})";
                }
                else
                {
                    LeafNodeCount = 1;
                }
            }
            else
            {
                SelectedLeafNodeCount = 0;
                foreach (var child in Children)
                {
                    child.SetSelectedNodeCount();
                    SelectedLeafNodeCount += child.SelectedLeafNodeCount;
                    LeafNodeCount += child.LeafNodeCount;
                }
                if ((Name == ID) && headText != null)
                {
                    headText.Text = Name + $" ( {SelectedLeafNodeCount} / {LeafNodeCount})";
                }
            }
        }
    }
}
