/*
 * Shows the task tree with the model's current task and enables OK only while a composite task is
 * selected. On OK it writes that task into the shared model, which SelectedTask reads, so a
 * cancelled dialog leaves the previous task in place.
 */
using System.Windows;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Lets the user pick one design task from the tree; folders cannot be picked.
    /// </summary>
    public partial class SelectTaskForm : Window, ISelectTaskForm
    {
        private readonly IWindowsUtilities _windowsUtilities;
        private readonly SelectTaskModel _model;

        public SelectTaskForm(IWindowsUtilities windowsUtilities, IQuadriTask root, SelectTaskModel model)
        {
            _windowsUtilities = windowsUtilities;
            _model = model;
            InitializeComponent();
            CurrentText.Text = "Current task: " + (model.SelectedTask?.Path ?? "none");
            // The root node itself is not listed; its children form the top level.
            TaskTree.ItemsSource = TreeViewNode.BuildTree(root).Children;
            Loaded += (sender, e) => _windowsUtilities.HideControlBox(this);
        }

        public IQuadriTask SelectedTask => _model.SelectedTask;

        private void TaskSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null selection or a non-composite task disables OK, so OkClick can cast the
            // selected item without a null check.
            OkButton.IsEnabled = (e.NewValue as TreeViewNode)?.Task.IsTaskTypeComposite() == true;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            _model.SelectedTask = ((TreeViewNode)TaskTree.SelectedItem).Task;
            DialogResult = true;
        }
    }
}
