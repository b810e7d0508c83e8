using System.Windows;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Asks for the name and folder path of a new task; picking a task in the tree takes its
    /// path, and a typed path may name folders that do not exist yet.
    /// </summary>
    public partial class CreateTaskForm : Window, ICreateTaskForm
    {
        private readonly IWindowsUtilities _windowsUtilities;

        public CreateTaskForm(IWindowsUtilities windowsUtilities, IQuadriTask root, IQuadriVersionProvider versionProvider, CreateTaskModel model)
        {
            _windowsUtilities = windowsUtilities;
            Model = model;
            InitializeComponent();
            NameBox.Text = model.Name;
            PathBox.Text = model.TaskPath;
            FolderTree.ItemsSource = TreeViewNode.BuildTree(root).Children;
            VersionText.Text = versionProvider.Version();
            Loaded += (sender, e) => _windowsUtilities.HideControlBox(this);
        }

        public CreateTaskModel Model { get; }

        private void NameChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            OkButton.IsEnabled = !string.IsNullOrWhiteSpace(NameBox.Text);
        }

        private void FolderSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is TreeViewNode node)
            {
                PathBox.Text = node.Task.Path;
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Model.Name = NameBox.Text.Trim();
            Model.TaskPath = string.IsNullOrWhiteSpace(PathBox.Text) ? "/" : PathBox.Text.Trim();
            DialogResult = true;
        }
    }
}
