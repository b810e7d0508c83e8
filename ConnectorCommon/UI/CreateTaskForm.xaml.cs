using System.Windows;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Quadri.ConnectorCommon.UI.Utilities;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Asks for the name and folder path of a new task; picking a folder in the tree takes its
    /// path, picking a task takes the path of the folder that holds it, and a typed path may name
    /// folders that do not exist yet.
    /// </summary>
    public partial class CreateTaskForm : Window, ICreateTaskForm
    {
        private readonly IWindowsUtilities _windowsUtilities;

        /// <param name="versionProvider">Not used: the form shows no version, but 004 passes one.</param>
        public CreateTaskForm(IWindowsUtilities windowsUtilities, IQuadriTask root, IQuadriVersionProvider versionProvider, CreateTaskModel model)
        {
            _windowsUtilities = windowsUtilities;
            Model = model;
            InitializeComponent();
            NameBox.Text = model.Name;
            PathBox.Text = model.TaskPath;
            FolderTree.ItemsSource = TreeViewNode.BuildTree(root).Children;
            Loaded += (sender, e) => _windowsUtilities.HideControlBox(this);
        }

        public CreateTaskModel Model { get; }

        private void NameChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            OkButton.IsEnabled = !string.IsNullOrWhiteSpace(NameBox.Text);
        }

        private void FolderSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var node = e.NewValue as TreeViewNode;
            while (node?.Parent != null && !IsFolder(node.Task))
            {
                node = node.Parent;
            }

            if (node != null)
            {
                PathBox.Text = node.Task.Path;
            }
        }

        private static bool IsFolder(IQuadriTask task)
        {
            return task is QuadriTask quadriTask
                && quadriTask.BackingTask.TaskType == Novapoint.Service.TaskConnector.Task.TypeOfTask.Folder;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Model.Name = NameBox.Text.Trim();
            Model.TaskPath = string.IsNullOrWhiteSpace(PathBox.Text) ? "/" : PathBox.Text.Trim();
            DialogResult = true;
        }
    }
}
