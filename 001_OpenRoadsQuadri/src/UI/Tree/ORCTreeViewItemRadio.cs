/*
 * Tree node drawn as a radio button beside a text label. CreateTreeViewItemNode builds the WPF
 * header, registers the node and builds its children recursively. It then has the parent re-derive
 * its state, or recounts selections if this node is the root. SetIsChecked records leaf counts,
 * passes a non-null state down, stops at the first radio child that takes true, and calls the
 * parent's VerifyCheckState. VerifyCheckState turns this node's children into a state and unchecks
 * this node's siblings whenever that state is true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OpenRoadsQuadri.UI.Tree
{
    public class ORCTreeViewItemRadio : ORCTreeViewItem
    {
        private RadioButton _headCheck;
        public ORCTreeViewItemRadio(string id, string name, bool isChecked = false)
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
            // Every radio node is registered, not only leaves, and a duplicate ID makes
            // Dictionary.Add throw.
            elementIdToTVI.Add(this.ID, this);
            tvi.IsExpanded = true;
            StackPanel headerPanel = new StackPanel();
            headerPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            tvi.Header = headerPanel;

            _headCheck = new RadioButton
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
            // Radio buttons that share a GroupName exclude each other, so siblings under one
            // parent form one group, keyed by the parent's Name. A root node uses its own Name.
            // The parent must already be set before this call.
            if (this.parent != null)
            {
                _headCheck.GroupName = this.parent.Name;
            }
            else
            {
                _headCheck.GroupName = this.Name;
            }

            foreach (ORCTreeViewItem tmpChildDetail in this.Children)
            {
                System.Windows.Controls.TreeViewItem newCTVI = new System.Windows.Controls.TreeViewItem();
                tmpChildDetail.CreateTreeViewItemNode(newCTVI, elementIdToTVI);
                tvi.Items.Add(newCTVI);
            }

            // This runs after all children exist, so the parent's verification sees the children's
            // final states.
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
        public override bool? SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (this.Children.Count == 0)
            {//leaf node, check/uncheck will affect its selected leaf node count 
                // A leaf whose Name equals its ID never counts as selected. It shows its tally
                // instead, for example Name "A", LeafNodeCount 3 gives "A ( 0 / 3)".
                if (value != null && value.Value && Name != ID)
                {//we finished check the node, update its parents Selected leaf count by +1
                    SelectedLeafNodeCount = 1;
                }
                else
                {
                    SelectedLeafNodeCount = 0;//uncheck current node has selected leaf node count to 0
                }

                if (Name == ID && headText != null)
                {
                    headText.Text = Name + string.Format(" ( {0} / {1})", SelectedLeafNodeCount, LeafNodeCount);
                }

                // This runs on every leaf call, before the early return, so counts refresh even
                // when the state is unchanged.
                parent?.UpdateSelectedLeafNodeCount();//TR#482843
            }

            // This return ends the loop between VerifyCheckState and SetIsChecked once nothing
            // changes, and it raises no property change.
            if (value == _IsChecked)
                return value;

            this._IsChecked = value;
            _headCheck.IsChecked = value;

            // An indeterminate null is never pushed down to children.
            if (updateChildren && this._IsChecked != null)
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    var currentChild = this.Children[i];
                    currentChild.SetIsChecked(this._IsChecked, true, false);

                    // Once a radio child takes true, later children are skipped and keep their old
                    // state. With children [R1, R2] and value true, only R1 becomes true. With
                    // false, every child is set false.
                    if (currentChild is ORCTreeViewItemRadio && this._IsChecked.HasValue && this._IsChecked.Value == true)
                    {
                        break;
                    }
                }

            }

            if (updateParent && this.parent != null)
            {
                this.parent.VerifyCheckState();
            }
            this.OnPropertyChanged("IsChecked");

            return IsChecked;
        }

        public override void VerifyCheckState()
        {
            // With no children the state stays false. [false,false] gives false, [true,true] gives
            // true, and [false,true] gives true. [null,null] first gives null, and the check below
            // turns it into true.
            bool? state = false;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = true;
                    break;
                }
            }

            // Any result except all-false becomes true, and the parent clears this node's siblings
            // so one option stays chosen.
            if (state != false)
            {//one child is set to true, we need sure other children are false
                this.parent?.UncheckSibling(this);
                state = true;
            }

            // Set the state of this item based on our evaluation.
            this.SetIsChecked(state, false, true);
        }
    }
}
