/*
 * Modal window that shows a task tree under one root node and offers three feature-definition
 * modes. The accept button stays enabled only while the root's IsChecked is not false, and this is
 * checked again on each PropertyChanged the root raises. OK and Cancel set DialogResult and close,
 * after which callers read RootNode and FeatureDefinitionMode.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Trimble.Quadri.ConnectorCommon.UI;

namespace TBCQuadri.SelectQuadriTasksDialog
{
  /// <summary>
  /// Interaction logic for SelectQuadriTasksDialog.xaml
  /// </summary>
  public partial class SelectQuadriTasksDialog : Window
  {
    public SelectQuadriTasksDialog(TreeViewNode rootNode)
    {
      InitializeComponent();
      RootNode = rootNode;
      rootNode.PropertyChanged += TreeViewNode_OnPropertyChanged;
      AcceptButton.IsEnabled = rootNode.IsChecked != false;
      TreeView.ItemsSource = new List<TreeViewNode>{rootNode};
      FxlModeComboBox.Items.Add(new ComboBoxItem{Text = "Re-use existing feature definitions if possible", Mode = FeatureDefinitionMode.UseExisting});
      FxlModeComboBox.Items.Add(new ComboBoxItem{Text = "Always use separate feature definitions for Quadri", Mode = FeatureDefinitionMode.UseQuadri});
      FxlModeComboBox.Items.Add(new ComboBoxItem{Text = "Ignore feature definitions and feature attributes", Mode = FeatureDefinitionMode.Ignore});
    }

    public TreeViewNode RootNode { get; private set; }

    public FeatureDefinitionMode FeatureDefinitionMode 
    { 
      get
      {
        if (FxlModeComboBox.SelectedItem is ComboBoxItem selectedItem)
        {
          return selectedItem.Mode;
        }

        // With nothing selected Ignore is reported; the constructor selects no item, so this holds
        // until the setter or the user picks one.
        return FeatureDefinitionMode.Ignore;
      }
      set
      {
        // Selects the first item whose Mode matches; a value with no matching item leaves the
        // selection as it was.
        foreach (var item in FxlModeComboBox.Items)
        {
          if (item is ComboBoxItem cbxItem  && cbxItem.Mode == value)
          {
            FxlModeComboBox.SelectedItem = cbxItem; return;
          }
        }
      }
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    private void TreeViewNode_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
      if (sender is TreeViewNode node)
      {
        AcceptButton.IsEnabled = node.IsChecked != false;
      }
    }

    /// <summary>
    /// The combo box shows each item through ToString, so Text is what the user sees.
    /// </summary>
    private struct ComboBoxItem
    {
      public string Text { get; set; }
      public FeatureDefinitionMode Mode { get; set; }
      public override string ToString()
      {
        return Text;
      }
    }
  }
}
