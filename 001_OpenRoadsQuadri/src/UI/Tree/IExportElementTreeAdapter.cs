/*
 * Exposes a tree adapter's root nodes and two events whose handlers receive either an element id
 * or a node name, each paired with a check state.
 */
using System.Collections.Generic;

namespace OpenRoadsQuadri.UI.Tree
{
    internal interface IExportElementTreeAdapter
    {
        List<ORCTreeViewItem> RootNodes { get; }
        event LeafItemCheckedEventHandler OrcTreeViewItemChecked;
        event RootNodeItemCheckedEventHandler RootNodeItemChecked;
    }

    internal delegate void LeafItemCheckedEventHandler(string elementId, bool checkState);

    internal delegate void RootNodeItemCheckedEventHandler(string nodeName, bool checkState);
}
