using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Binding = System.Windows.Data.Binding;


namespace TBCQuadri.SelectQuadriFeaturesDialog
{
    /// <summary>
    /// Interaction logic for SelectQuadriFeaturesDialog.xaml
    /// </summary>
    public partial class SelectQuadriObjectsDialog : Window
    {
        /// <summary>
        /// Creates the dialog showing the given list of features
        /// </summary>
        public SelectQuadriObjectsDialog(List<QuadriFeatureListItem> entries)
        {
            InitializeComponent();

            // The list is copied, but the items are shared. Ticking a checkbox changes Selected on
            // the caller's own items.
            DataContext = new QuadriFeatureList
                {ListEntries = new SortableBindingList<QuadriFeatureListItem>(entries)};
            
        }

        GridViewColumnHeader _lastHeaderClicked;

        /// <summary>
        /// Updates the list of entries and sort it by the selected property 
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">The event arguments</param>
        void OnGridViewColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            // The Padding header is the filler to the right of the last column and has no column
            // to sort.
            if (!(e.OriginalSource is GridViewColumnHeader header) || header.Role == GridViewColumnHeaderRole.Padding)
            {
                return;
            }
            
            string sortBy;
            switch ((header.Column.DisplayMemberBinding as Binding)?.Path.Path)
            {
                // The Select column uses a cell template instead of DisplayMemberBinding, so it is
                // matched by its header text. Any other unbound column is ignored.
                case null when header.Column.Header.ToString() == "Select":
                    sortBy = "Selected";
                    break;
                case null:
                    return;
                default:
                    sortBy = (header.Column.DisplayMemberBinding as Binding)?.Path.Path;
                    break;
            }

            ListSortDirection direction;
            var bindingSource = ((QuadriFeatureList) DataContext).ListEntries;

            // A newly clicked column starts ascending; clicking the same column again toggles the
            // direction.
            if (header != _lastHeaderClicked)
            {
                direction = ListSortDirection.Ascending;
            }
            else if (bindingSource.SortDirection == ListSortDirection.Ascending)
            {
                direction = ListSortDirection.Descending;
            }
            else
            {
                direction = ListSortDirection.Ascending;
            }

            bindingSource.Sort(sortBy, direction);

            if (direction == ListSortDirection.Ascending)
            {
                header.Column.HeaderTemplate =
                    Resources["HeaderTemplateArrowUp"] as DataTemplate;
            }
            else
            {
                header.Column.HeaderTemplate =
                    Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }

            // Remove arrow from previously sorted header 
            if (_lastHeaderClicked != null && _lastHeaderClicked != header)
            {
                // Only one header shows an arrow at a time.
                _lastHeaderClicked.Column.HeaderTemplate = null;
            }


            // This must be stored after the comparison above, so the next click on the same header
            // toggles.
            _lastHeaderClicked = header;
        }
        
        /// <summary>
        /// Closes the dialog by turning down the task side pull
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">The event arguments</param>
        void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Closes the dialog by accepting the list of items is placed to output
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">The event arguments</param>
        void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
