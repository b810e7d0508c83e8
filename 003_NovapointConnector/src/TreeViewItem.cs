/*
 * Tree node with a tri-state check box for WPF binding. Setting IsChecked pushes a definite value
 * down to all descendants and asks the parent to recompute its own state from its children. All
 * children equal gives that value, and mixed children give null, meaning indeterminate. A null
 * request on a node with no children, or on one whose children are all checked, becomes false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Tekla.Structures.Catalogs;
using Cyvovo.Novapoint.Service;


// This section containes the classes being used for the design of the treeview list item and items relevant to the treeview
// parent class
namespace NovapointConnector
{
    public class TreeViewItem : INotifyPropertyChanged
    {
        private ObservableCollection<TreeViewItem> _children = new ObservableCollection<TreeViewItem>();
        public ObservableCollection<TreeViewItem> Children
        {
            get { return _children; }
            set
            {
                _children = value;
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// Upward propagation depends on this being set; roots leave it null.
        /// </summary>
        public TreeViewItem _parent;
        /// <summary>
        /// New nodes start checked; the TrvItem_Attribute constructors set it to false.
        /// </summary>
        public bool? _isChecked = true;
        private bool isExpanded;

        //Constructor
        public TreeViewItem()
        {
        }
        public bool IsTopParent { get; set; }
        public string NodeName { get; set; }


        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }
        public void SortChildren()
        {

            // OrderBy is stable, and assigning Children raises its change notification.
            List<TreeViewItem> sortableList = Children.OrderBy(o => o.NodeName).ToList();
            ObservableCollection<TreeViewItem> sorted = new ObservableCollection<TreeViewItem>();
            foreach (TreeViewItem item in sortableList)
            {
                sorted.Add(item);
            }
            Children = sorted;
        }
        /// <summary>
        /// Returns true for an empty child list.
        /// </summary>
        private bool AreAllChildrenChecked()
        {
            foreach (TreeViewItem child in Children)
            {
                if (child.IsChecked != true)
                    return false;
            }
            return true;
        }
        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {

            // An unchanged value returns without notifying or propagating, which also ends the
            // recursion between parents and children.
            if (value == _isChecked)
                return;
            _isChecked = value;

            // Prohibit checking categorys without attributes and categorys holding only checked attributes
            if (this.Children.Count == 0 && !value.HasValue)
            {
                _isChecked = false;
            }
            else if (this.AreAllChildrenChecked() && !value.HasValue)
            {
                _isChecked = false;
            }

            // Children are updated with updateParent false so they do not each call back up; the
            // parent is recomputed once below. A null value leaves the children untouched.
            if (updateChildren && _isChecked.HasValue)
                foreach (TreeViewItem c in Children)
                    c.SetIsChecked(_isChecked, true, false);

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            OnPropertyChanged("IsChecked");
        }
        private void VerifyCheckState()
        {
            // Children [true, false] give null, [false, false] give false, and no children give
            // false.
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
                    state = null;
                    break;
                }
            }
            // updateChildren is false so a mixed result does not overwrite the children;
            // updateParent true continues the recomputation up the chain.
            SetIsChecked(state, false, true);
        }
    }
}
