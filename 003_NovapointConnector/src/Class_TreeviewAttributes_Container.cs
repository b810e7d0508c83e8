/*
 * Holds the attribute selection tree with two top nodes, system and user-defined, exposed through
 * Content for binding. System categories are appended by AddSystemCategory and their leaves are
 * later checked by name. User-defined attributes are either checked where a node with the same
 * name already exists or added as new checked children. ImportTaskAttributeConfiguration splits a
 * saved configuration into these two paths, and GetAllSelectedBottomAttributes collects the
 * checked leaf attributes back. Some methods find the system node by name inside Content and
 * others use SystemAttributeParent, so both must refer to the same node, which InstantiateTree
 * arranges.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Tekla.Structures.Catalogs;
using Cyvovo.Novapoint.Service;

namespace NovapointConnector
{
    // Here comes the container class that initiates and contains the treeviewitem used to display the available  Attribute
    public class TreeViewContainer_Attributes : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        private ObservableCollection<TreeViewItem> _content = new ObservableCollection<TreeViewItem>();
        public ObservableCollection<TreeViewItem> Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// These initial nodes are replaced immediately by the constructor's call to
        /// InstantiateTree.
        /// </summary>
        public TreeViewItem SystemAttributeParent { get; set; } = new TreeViewItem();
        public TreeViewItem UserDefinedAttributeParent { get; set; } = new TreeViewItem();
        // AS NAMED THIS CREATES THE TREE VIEW CONTAINER
        public TreeViewContainer_Attributes()
        {
            InstantiateTree();
        }
        public void InstantiateTree()
        {
            InstantiateSystemAttributes();
            InstantiateUserDefinedAttributes();

            // Replacing Content raises PropertyChanged so bound views rebuild. Calling this again
            // discards every category and user-defined attribute added earlier.
            Content = new ObservableCollection<TreeViewItem>() { SystemAttributeParent, UserDefinedAttributeParent };
        }

        // These will create the appropriate parent nodes in the tree for the different categorys
        private void InstantiateUserDefinedAttributes()
        {
            TrvItem_Attribute _udaParent = new TrvItem_Attribute(OperationsAttributes.NODENAME_USERDEFINED);
            // Only the user-defined parent is flagged as top parent, which keeps it out of the
            // selection result while it has no children.
            _udaParent.IsTopParent = true;
            UserDefinedAttributeParent = _udaParent;
        }
        private void InstantiateSystemAttributes()
        {
            TrvItem_Attribute _systemParent = new TrvItem_Attribute(OperationsAttributes.NODENAME_SYSTEM);
            SystemAttributeParent = _systemParent;
        }

        // Handles the UDA's
        public void AddUserDefinedAttributes(List<MyUdaAttribute> inputList)
        {
            // Check until it finds it or drops through. If it finds an appropriate name, it skips with the toggle but adds it to the item internal list
            foreach (MyUdaAttribute newItem in inputList)
            {
                bool swFoundMatch = false;
                foreach (TreeViewItem oldItem in UserDefinedAttributeParent.Children)
                {
                    if (oldItem.NodeName == newItem.Name)
                    {
                        swFoundMatch = true;
                        // Going through the IsChecked setter also makes the parent recompute its
                        // tri-state.
                        oldItem.IsChecked = true;
                        break;
                    }
                }
                if (!swFoundMatch)
                {
                    // The cast requires UserDefinedAttributeParent to be a TrvItem_Attribute,
                    // which InstantiateUserDefinedAttributes provides, but the property setter is
                    // public.
                    TrvItem_Attribute newTrvItem = new TrvItem_Attribute(newItem, (TrvItem_Attribute)UserDefinedAttributeParent);
                    newTrvItem.IsChecked = true;
                    UserDefinedAttributeParent.Children.Add(newTrvItem);
                }
            }
            // Sorting replaces the Children collection with a new one ordered by NodeName.
            UserDefinedAttributeParent.SortChildren();
        }

        // Handles the System category attributes
        public void SelectSystemCategoryAttributes(List<MyGlobalAttribute> inputList)
        {
            foreach (TreeViewItem category in SystemAttributeParent.Children)
            {
                foreach (MyGlobalAttribute attribute in inputList)
                {
                    if (attribute.TargetType == category.NodeName)
                    {
                        foreach (TreeViewItem child in category.Children)
                        {
                            if (child.NodeName == attribute.Name)
                            {
                                child.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Names are compared with exact, case-sensitive string equality against node names.
        /// </summary>
        private List<string> defaultPartAttributes = new List<string> { "NAME", "MATERIAL", "WEIGHT", "VOLUME" };

        private List<string> defaultBoltGroupAttributes = new List<string> { "NAME", "CONTENTTYPE" };

        /// <summary>
        /// Only checks nodes and never unchecks others. Categories are found by the PART and BOLT
        /// enum names, so category nodes must carry exactly those names.
        /// </summary>
        public void CheckDefaultItems()
        {
            foreach (TreeViewItem item in Content)
            {
                if (item.NodeName == OperationsAttributes.NODENAME_SYSTEM)
                {
                    foreach (TreeViewItem subitem in item.Children)
                    {
                        if (subitem.NodeName == SupportedAttributeTarget.PART.ToString())
                        {
                            foreach (TreeViewItem innersubItem in subitem.Children)
                            {
                                if (defaultPartAttributes.Contains(innersubItem.NodeName))
                                {
                                    innersubItem.IsChecked = true;
                                }
                            }
                        }
                        else if (subitem.NodeName == SupportedAttributeTarget.BOLT.ToString())
                        {
                            foreach (TreeViewItem innersubItem in subitem.Children)
                            {
                                if (defaultBoltGroupAttributes.Contains(innersubItem.NodeName))
                                {
                                    innersubItem.IsChecked = true;
                                }
                            }
                        }


                    }
                }
            }
            return;
        }
        /// <summary>
        /// Returns leaves in tree order, so system attributes come before user-defined ones.
        /// </summary>
        public List<IAttribute> GetAllSelectedBottomAttributes()
        {
            List<IAttribute> selectedAttributes = new List<IAttribute>();
            RecursiveGetAllSelected(this.Content, ref selectedAttributes);
            return selectedAttributes;
        }

        private void RecursiveGetAllSelected(ObservableCollection<TreeViewItem> inputList, ref List<IAttribute> outputList)
        {

            foreach (TreeViewItem Item in inputList)
            {
                // A node with children is treated as a container and is never returned itself,
                // whatever its check state.
                if (Item.Children.Count != 0)
                {
                    RecursiveGetAllSelected(Item.Children, ref outputList);
                }
                else
                {
                    if (Item.IsChecked == true && Item.IsTopParent == false)
                    {
                        // Every checked leaf other than a top parent must be a TrvItem_Attribute
                        // for this cast and member access to succeed.
                        TrvItem_Attribute derivedItem = Item as TrvItem_Attribute;
                        IAttribute attributeItem = derivedItem.InternalAttribute;
                        outputList.Add(attributeItem);
                    }
                }
            }
        }


        /// <summary>
        /// Entries whose VariableType is neither the SYSTEM nor the UDA name are dropped.
        /// User-defined attributes are applied before system ones.
        /// </summary>
        public void ImportTaskAttributeConfiguration(TaskAttributeConfiguration inputconfig)
        {

            List<XMLAttribute> readAttributes = inputconfig.Attributes;

            List<MyGlobalAttribute> systemAttributeList = new List<MyGlobalAttribute>();
            List<MyUdaAttribute> udaList = new List<MyUdaAttribute>();


            foreach (XMLAttribute attr in readAttributes)
            {
                if (attr.VariableType == AttributeLegacy.SYSTEM.ToString())
                {
                    MyGlobalAttribute newAttr = new MyGlobalAttribute()
                    {
                        Name = attr.Name,
                        DataType = attr.DataType,
                        VariableType = attr.VariableType,
                        TargetType = attr.TargetType
                    };

                    systemAttributeList.Add(newAttr);
                    continue;
                }

                if (attr.VariableType == AttributeLegacy.UDA.ToString())
                {
                    // An empty string is passed as the second argument for every attribute rebuilt
                    // from the configuration.
                    MyUdaAttribute myuda = new MyUdaAttribute(attr.Name, "", attr.TargetType, attr.VariableType, attr.DataType);
                    udaList.Add(myuda);
                    continue;
                }
            }
            AddUserDefinedAttributes(udaList);
            SelectSystemCategoryAttributes(systemAttributeList);
        }


        /// <summary>
        /// Adds the node to every top node with the system name. In the tree built by
        /// InstantiateTree there is one such node, the same one as SystemAttributeParent.
        /// </summary>
        public void AddSystemCategory(TreeViewItem input)
        {
            foreach (TreeViewItem child in Content)
            {
                if (child.NodeName == OperationsAttributes.NODENAME_SYSTEM.ToString())
                {
                    child.Children.Add(input);
                }
            }
        }
    }

    /// <summary>
    /// Bindable busy-indicator state. StartSpinner(true) sets Spin and makes the spinner visible;
    /// false stops it and collapses it. Each setter raises a notification even when the value has
    /// not changed.
    /// </summary>
    public class WorkSpinner : INotifyPropertyChanged
    {
        #region Properties
        private bool _spin;
        public bool Spin
        {
            get
            {
                return _spin;
            }
            set
            {
                _spin = value;
                OnPropertyChanged("Spin");
            }
        }
        private System.Windows.Visibility _spinnerVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility SpinnerVisibility
        {
            get
            {
                return _spinnerVisibility;
            }
            set
            {
                _spinnerVisibility = value;
                OnPropertyChanged("SpinnerVisibility");
            }
        }
        #endregion
        public WorkSpinner()
        {

        }
        public void StartSpinner(bool input)
        {
            if (input)
            {
                Spin = true;
                SpinnerVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Spin = false;
                SpinnerVisibility = System.Windows.Visibility.Collapsed;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
