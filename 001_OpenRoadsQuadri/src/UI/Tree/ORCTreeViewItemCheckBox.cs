using System.Collections.Generic;
using System.Windows.Controls;

namespace OpenRoadsQuadri.UI.Tree
{
    /// <summary>
    /// Tree node shown with a check box; a parent is null (mixed) when its children disagree or
    /// when it holds a checked radio child.
    /// </summary>
    public class ORCTreeViewItemCheckBox : ORCTreeViewItem
    {
        CheckBox _headCheck;
        public ORCTreeViewItemCheckBox(string id, string name, bool isChecked = false)
        {
            this.Name = name;
            this.ID = id;
            this._IsChecked = isChecked;
            this.Children = new List<ORCTreeViewItem>();
            this.SelectedLeafNodeCount = 0;
            this.LeafNodeCount = 0;
        }

        public override void CreateTreeViewItemNode(TreeViewItem tvi, Dictionary<string, ORCTreeViewItem> elementIdToTVI)
        {
            this.IsChecked = this._IsChecked;
            tvi.Tag = this;
            if (this.Children.Count == 0)
            {
                // Only leaves are registered by ID here; a duplicate ID makes Dictionary.Add
                // throw.
                elementIdToTVI.Add(this.ID, this);
            }
            StackPanel headerPanel = new StackPanel();
            headerPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            tvi.Header = headerPanel;

            _headCheck = new CheckBox
            {
                IsChecked = this._IsChecked
            };

        
            headText = new TextBlock
            {
                Text = Name,
                Margin = new System.Windows.Thickness(0, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };


            headerPanel.Children.Add(_headCheck);
            headerPanel.Children.Add(headText);

            _headCheck.Checked += TreeViewHeader_Checked;
            _headCheck.Unchecked += TreeViewHeader_Unchecked;

            foreach (ORCTreeViewItem tmpChildDetail in this.Children)
            {
                System.Windows.Controls.TreeViewItem newCTVI = new System.Windows.Controls.TreeViewItem();
                tmpChildDetail.CreateTreeViewItemNode(newCTVI, elementIdToTVI);
                tvi.Items.Add(newCTVI);
            }

            // Children are built first so the parent can derive its state from them; the root only
            // recounts selected leaves.
            if (this.parent != null)
            {
                this.parent.VerifyCheckState();
            }
            else
            {
                SetSelectedNodeCount();
            }
            this.OnCheckedItemUpdated(this, new CheckedItemUpdatedEventArg());
        }

     
        /// <summary>
        /// Set the IsChecked state to the node
        /// </summary>
        /// <param name="value">check value</param>
        /// <param name="updateChildren">indicate if update the check state to children</param>
        /// <param name="updateParent">indicate if update the check state to parents</param>
        /// <returns>final isChekcked state</returns>
        /// <remarks>If we are not leaf node, we need recalculate selected leaf node count if user check/uncheck its children</remarks>
        public override bool? SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (this.Children.Count == 0)
            {//leaf node, check/uncheck will affect its selected leaf node count 
                // A leaf whose Name equals its ID is never counted as selected.
                if (value != null && value.Value && Name != ID)
                {//we finished check the node, update its parents Selected leaf count by +1
                    SelectedLeafNodeCount = 1;
                }
                else
                {
                    SelectedLeafNodeCount = 0;//uncheck current node has selected leaf node count to 0
                }

                // Such a leaf shows its own counts in the header, e.g. "Roads ( 0 / 0)".
                if (Name == ID && headText != null)
                {
                    headText.Text = Name + string.Format(" ( {0} / {1})", SelectedLeafNodeCount, LeafNodeCount);
                }

                // The count is pushed up on every call, even when the check state below does not
                // change.
                parent?.UpdateSelectedLeafNodeCount();//TR#482843
            }

            // Returning early stops the Checked/Unchecked events raised by setting _headCheck from
            // recursing without end.
            if (value == _IsChecked)
                return value;

            bool reCalVerifyCheckState = false;
            this._IsChecked = value;
            _headCheck.IsChecked = value;

            if (updateChildren && this._IsChecked != null)
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    var currentChild = this.Children[i];
                    // Among radio children only the first gets checked, and the parent turns
                    // mixed, because a radio group has one choice.
                    if (currentChild is ORCTreeViewItemRadio && value == true)
                    {
                        if (this._IsChecked == null)
                        {
                            continue;
                        }
                        // Going mixed first keeps a later VerifyCheckState from reading this node
                        // as fully checked.
                        this._IsChecked = null;
                        this._headCheck.IsChecked = null;
                        bool? radioChildChecked = currentChild.SetIsChecked(true, true, false);

                        if (value == true && radioChildChecked == null)
                        {
                            reCalVerifyCheckState = true;
                        }
                    }
                    else
                    {                       
                        //bind to Child here, and recalculate the selected leaf node count
                        bool? childChecked = currentChild.SetIsChecked(value, true, false);

                        // A checked parent whose child stays mixed must itself become mixed.
                        if (value == true && childChecked==null)
                        {
                            reCalVerifyCheckState = true;
                        }
                    }
                }

            }

            if (reCalVerifyCheckState)
            {//we are checking our parent due to checking our children, when we iterate all our children, we need update our own value
                // Passing null with no propagation just stores the mixed state, so the recursion
                // stops here.
                this.SetIsChecked(null, false, false);//reset our own value to let it verify check state
            }

            if (updateParent && this.parent != null)
            {
                this.parent.VerifyCheckState();
            }
            this.OnPropertyChanged("IsChecked");

            return IsChecked;
        }
        /// <summary>
        /// Derives this node's state from its children, then passes it up to the parent.
        /// </summary>
        public override void VerifyCheckState()
        {
            bool? state = null;
        
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;

                if (Children[i] is ORCTreeViewItemCheckBox)
                {
                    // The first check box child sets the state; any later one that differs makes
                    // it null.
                    if (i == 0)
                    {
                        state = current;
                    }
                    else if (state != current)
                    {
                        state = null;
                        break;
                    }
                }
                else
                {//radio

                    // A checked radio child always makes this node mixed.
                    if (current == true)
                    {//we need no null here, it's radio
                        state = null;
                        break;//the child will update its parent(us) to nul
                    }
                    else if (i == Children.Count - 1 && state == null)
                    {//last one wins, or no child radio btn is checked

                        // This only counts when a radio child is last and no check box child set
                        // the state, so unchecked radio children leave the state as set by the
                        // check boxes.
                        state = false;
                    }
                }
            }
            // Set the state of this item based on our evaluation.
            this.SetIsChecked(state, false, true);
        }
    }
}
