using System.Collections.Generic;
using System.ComponentModel;

namespace NovapointConnector
{
    // Here follows the TreeviewItem class that is used to store the checkstatus, display name and attribute ojbect that user can select in the GUI
    public class TrvItem_Attribute : TreeViewItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only for leaf attribute nodes; category nodes leave it null.
        /// </summary>
        public IAttribute InternalAttribute { get; set; }
        public string TaskOriginGUID { get; set; } = "";
        

        // Used in update view (Feature search)
        public TrvItem_Attribute(string inputNodeName, List<IAttribute> inputList, TreeViewItem inputParent, string inputTargetType)
        {
            // Each constructor sets IsChecked to false before the parent is assigned, so building
            // a node never changes its parent's state.
            this.IsChecked = false;
            this.NodeName = inputNodeName;
            this._parent = inputParent;
            foreach (IAttribute attr in inputList)
            {
                // Each child gets its own copy, so setting TargetType here does not alter the
                // attributes in the input list.
                var newAttribute = attr.DeepCopy();
                newAttribute.TargetType = inputTargetType;
                Children.Add(new TrvItem_Attribute(newAttribute, this));
            }
        }

        public TrvItem_Attribute(string name)
        {
            IsChecked = false;
            NodeName = name;
        }

        public TrvItem_Attribute(IAttribute inputAttribute, TrvItem_Attribute inputParent)
        {
            this.IsChecked = false;
            this.NodeName = inputAttribute.Name;
            this.InternalAttribute = inputAttribute;
            this._parent = inputParent;
        }

        public TrvItem_Attribute(string inputName, TrvItem_Attribute inputParent)
        {
            IsChecked = false;
            NodeName = inputName;
            this._parent = inputParent;
        }
    }
}
