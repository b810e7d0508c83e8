using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Trimble.Quadri.ConnectorCommon.Quadri;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// A task in a tree of tasks that can be ticked. Ticking or clearing a node does the same to
    /// every node below it; a node whose children disagree shows the mixed state (null).
    /// </summary>
    public class TreeViewNode : INotifyPropertyChanged
    {
        private bool? _isChecked = false;

        private TreeViewNode(IQuadriTask task, TreeViewNode parent)
        {
            Task = task;
            Parent = parent;
            Children = task.ChildTasks.Select(child => new TreeViewNode(child, this)).ToList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IQuadriTask Task { get; }
        public TreeViewNode Parent { get; }
        public List<TreeViewNode> Children { get; }
        public string Name => Task.Name;

        public bool? IsChecked
        {
            get => _isChecked;
            set => SetIsChecked(value, true, true);
        }

        public static TreeViewNode BuildTree(IQuadriTask root)
        {
            return new TreeViewNode(root, null);
        }

        /// <summary>
        /// Every node of the tree by its task's GUID.
        /// </summary>
        public Dictionary<Guid, TreeViewNode> GetTaskGuidToNodeDictionary()
        {
            var nodes = new Dictionary<Guid, TreeViewNode>();
            foreach (TreeViewNode node in Descendants())
            {
                nodes[node.Task.GUID] = node;
            }

            return nodes;
        }

        /// <summary>
        /// The ticked design tasks (composite tasks) of the tree; folders are not returned.
        /// </summary>
        public List<IQuadriTask> GetCheckedTasks()
        {
            return Descendants()
                .Where(node => node.IsChecked == true && node.Task.IsTaskTypeComposite())
                .Select(node => node.Task)
                .ToList();
        }

        public override string ToString()
        {
            return Name;
        }

        private IEnumerable<TreeViewNode> Descendants()
        {
            yield return this;
            foreach (TreeViewNode node in Children.SelectMany(child => child.Descendants()))
            {
                yield return node;
            }
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
            {
                return;
            }

            _isChecked = value;
            if (updateChildren && value.HasValue)
            {
                Children.ForEach(child => child.SetIsChecked(value, true, false));
            }

            if (updateParent)
            {
                Parent?.UpdateFromChildren();
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
        }

        private void UpdateFromChildren()
        {
            bool? state = Children[0].IsChecked;
            if (Children.Any(child => child.IsChecked != state))
            {
                state = null;
            }

            SetIsChecked(state, false, true);
        }
    }
}
