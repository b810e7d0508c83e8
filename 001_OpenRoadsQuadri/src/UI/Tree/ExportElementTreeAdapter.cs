/*
 * Builds the check-box tree model for picking what to export from an ExportedElements snapshot,
 * and passes users' check changes on to listeners. The constructor fills RootNodes with three top
 * groups: featurized, non-featurized grouped by level, and other. A private helper per element
 * kind nests group nodes and leaf nodes beneath those groups. Each leaf uses its element key as ID
 * and its display name as Name, and takes its starting check from the selection handler. Every
 * group except corridor design stages uses its label as both ID and Name, which is what
 * ORCTreeViewItem checks before showing a selected/total count on a header.
 */
using System.Collections.Generic;
using OpenRoadsQuadri.Elements;
using OpenRoadsQuadri.Persistence;

namespace OpenRoadsQuadri.UI.Tree
{
    internal class ExportElementTreeAdapter : IExportElementTreeAdapter
    {
        /// <summary>
        /// Only used while the tree is built, to decide whether each leaf starts checked.
        /// </summary>
        private readonly ISelectionHandler _selectionHandler;

        /// <summary>
        /// The three top-level groups in display order: featurized, non-featurized, then other
        /// elements.
        /// </summary>
        public List<ORCTreeViewItem> RootNodes { get; }

        /// <summary>
        /// Raised with a leaf's ID, which is the element key, and its check state each time a leaf
        /// reports a change.
        /// </summary>
        public event LeafItemCheckedEventHandler OrcTreeViewItemChecked;

        /// <summary>
        /// Raised with a group node's ID and state, but only for groups that were given
        /// RootNode_OnCheckedItemsUpdated as a handler.
        /// </summary>
        public event RootNodeItemCheckedEventHandler RootNodeItemChecked;

        /// <summary>
        /// Builds the whole tree eagerly, so changes made to elements afterwards do not reach the
        /// nodes.
        /// </summary>
        public ExportElementTreeAdapter(ExportedElements elements, ISelectionHandler selectionHandler)
        {
            _selectionHandler = selectionHandler;
            RootNodes = new List<ORCTreeViewItem>();
            var featurizedElementsRootNode = new ORCTreeViewItemCheckBox("Featurized Elements",
                "Featurized Elements");

            featurizedElementsRootNode.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;

            // An element that matches none of the six kinds below gets no node at all.
            foreach (var fElement in elements.FeaturizedElements)
            {
                if (fElement is Alignments alignment)
                {
                    AddAlignmentToRootNode(featurizedElementsRootNode, alignment);
                }
                else if (fElement is NonLinears nonLinear)
                {
                    AddNonLinearToRootNode(featurizedElementsRootNode, nonLinear);
                }
                else if (fElement is Linears linear)
                {
                    AddLinearToRootNode(featurizedElementsRootNode, linear);
                }
                else if (fElement is Corridors corridor)
                {
                    AddCorridorsToRootNode(featurizedElementsRootNode, corridor);
                }
                else if (fElement is TerrainModels terrain)
                {
                    AddTerrainModelToRootNode(featurizedElementsRootNode, terrain);
                }
                else if (fElement is SurfaceTemplates template)
                {
                    AddSurfaceTemplatesToRootNode(featurizedElementsRootNode, template);
                }
            }

            RootNodes.Add(featurizedElementsRootNode);
            var nonFeaturizedElementsRootNode = new ORCTreeViewItemCheckBox("Non-Featurized Elements (group by Level)",
                "Non-Featurized Elements (group by Level)");
            nonFeaturizedElementsRootNode.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            // The SortedDictionary orders level names with the default string comparer; the
            // Default level is then moved to the front.
            var nonFeaturizedElements = new SortedDictionary<string, NonFeaturizedElement>(
                elements.NonFeaturizedElements);
            // Default goes in first and the other levels follow in sorted order, and the level
            // nodes below are created in this order. For example, levels B, Default, A become
            // Default, A, B.
            var nonFeaturizedElementsSortedDictionary = new Dictionary<string, NonFeaturizedElement>();
            if (nonFeaturizedElements.TryGetValue("Default",
                out var defaultLevelNonFeaturizedElement))
            {
                nonFeaturizedElementsSortedDictionary.Add("Default",
                    defaultLevelNonFeaturizedElement);
            }

            foreach (var pair in nonFeaturizedElements)
            {
                // Default is skipped here because it is already in the dictionary, and
                // Dictionary.Add throws ArgumentException on a duplicate key.
                if (pair.Key != "Default")
                {
                    nonFeaturizedElementsSortedDictionary.Add(pair.Key, pair.Value);
                }
            }


            foreach (var pair in nonFeaturizedElementsSortedDictionary)
            {
                // Level nodes, and the geometry-type nodes under them, get no check handler, so
                // only their leaves raise events.
                var levelNode = new ORCTreeViewItemCheckBox(pair.Key, pair.Key);
                AddNonFeaturizedElementsToRootNode(levelNode, pair.Value.ElementToExport);
                nonFeaturizedElementsRootNode.AddChild(levelNode);
            }

            RootNodes.Add(nonFeaturizedElementsRootNode);

            var otherElementsRootNode = new ORCTreeViewItemCheckBox("Other Elements",
                "Other Elements");
            otherElementsRootNode.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            foreach (var exportedOtherElement in elements.OtherElements)
            {
                // Each invisible-element entry gets its own node under Other Elements, and that
                // node holds one leaf per element. This intermediate node has no check handler.
                if (exportedOtherElement is InvisibleElement invisibleElements)
                {
                    var invisibleElementsRootNode = new ORCTreeViewItemCheckBox(exportedOtherElement.Name,
                        exportedOtherElement.Name);
                    AddInvisibleElementsToRootNode(invisibleElementsRootNode, invisibleElements);
                    otherElementsRootNode.AddChild(invisibleElementsRootNode);
                }
                else if (exportedOtherElement is MicroStationElement microStationElement)
                {
                    // MicroStation elements get their own group and category nodes, which the
                    // helper creates.
                    AddMicroStationElementsToRootNode(otherElementsRootNode, microStationElement);
                }
            }

            RootNodes.Add(otherElementsRootNode);
        }

        /// <summary>
        /// Adds one group for the alignment set, with one leaf per AlignmentToExport entry keyed by
        /// element key. The linear, non-linear and surface template helpers build the same
        /// two-level shape from their own maps.
        /// </summary>
        private void AddAlignmentToRootNode(ORCTreeViewItem root, Alignments alignment)
        {
            var alignmentRoot = new ORCTreeViewItemCheckBox(alignment.Name, alignment.Name);
            alignmentRoot.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            foreach (var exportedElement in alignment.AlignmentToExport)
            {
                var leafNode = new ORCTreeViewItemCheckBox(exportedElement.Key, exportedElement.Value.Name,_selectionHandler.IsElementToExportSelected(exportedElement.Key));
                leafNode.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                alignmentRoot.AddChild(leafNode);
            }

            root.AddChild(alignmentRoot);
        }

        /// <summary>
        /// Builds four levels under the corridors group: design stage, then corridor name, then
        /// model name, then leaf elements. A stage or corridor name flagged IsMutualExclusive
        /// becomes a radio node rather than a check box. Only the corridors group and the leaves
        /// get check handlers here.
        /// </summary>
        private void AddCorridorsToRootNode(ORCTreeViewItem root, Corridors corridors)
        {
            var corridorsRoot = new ORCTreeViewItemCheckBox(corridors.Name, corridors.Name);
            corridorsRoot.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            foreach (var corridorStageToElement in corridors.CorridorDesignStages)
            {
                ORCTreeViewItem designStageNode;
                if (corridorStageToElement.Value.IsMutualExclusive)
                {
                    // The stage node's ID is the dictionary key, but its Name is the stage's
                    // display name. So it gets the selected/total header only when those two
                    // strings happen to be equal.
                    designStageNode = new ORCTreeViewItemRadio(corridorStageToElement.Key,
                        corridorStageToElement.Value.Name);
                }
                else
                {
                    designStageNode = new ORCTreeViewItemCheckBox(corridorStageToElement.Key,
                        corridorStageToElement.Value.Name, true);
                }

                foreach (var corridorNameToElement in corridorStageToElement.Value.CorridorNames)
                {
                    ORCTreeViewItem corridorNameNode;
                    if (corridorNameToElement.Value.IsMutualExclusive)
                    {
                        corridorNameNode =
                            new ORCTreeViewItemRadio(corridorNameToElement.Key, corridorNameToElement.Key);
                    }
                    else
                    {
                        corridorNameNode =
                            new ORCTreeViewItemCheckBox(corridorNameToElement.Key, corridorNameToElement.Key, true);
                    }

                    foreach (var modelToElement in corridorNameToElement.Value.CorridorToExport)
                    {
                        ORCTreeViewItem modelNameNode = new ORCTreeViewItemCheckBox(modelToElement.Key,
                            modelToElement.Key, true);

                        foreach (var elementToExport in modelToElement.Value)
                        {
                            var leafNode = new ORCTreeViewItemCheckBox(elementToExport.Key,
                                elementToExport.Value.Name,_selectionHandler.IsElementToExportSelected(elementToExport.Key));
                            leafNode.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                            modelNameNode.AddChild(leafNode);
                        }

                        corridorNameNode.AddChild(modelNameNode);
                    }

                    designStageNode.AddChild(corridorNameNode);
                }

                corridorsRoot.AddChild(designStageNode);
            }

            root.AddChild(corridorsRoot);
        }

        /// <summary>
        /// Adds leaves directly under the node the caller supplies and creates no group of its own.
        /// </summary>
        private void AddInvisibleElementsToRootNode(ORCTreeViewItem root, InvisibleElement invisibleElements)
        {
            foreach (var exportedElement in invisibleElements.ElementToExport)
            {
                var node = new ORCTreeViewItemCheckBox(exportedElement.Key, exportedElement.Value.Name,_selectionHandler.IsElementToExportSelected(exportedElement.Key));
                node.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                root.AddChild(node);
            }
        }

        private void AddMicroStationElementsToRootNode(ORCTreeViewItem root,
            MicroStationElement microStationElements)
        {
            var msElementRoot =
                new ORCTreeViewItemCheckBox(microStationElements.Name, microStationElements.Name);
            msElementRoot.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            // Attaching msElementRoot before filling it is fine, because AddChild only links the
            // parent and the child.
            root.AddChild(msElementRoot);
            // Groups elements by Category. A category node is created the first time its category
            // is met and is reused for later elements, so categories appear in first-seen order.
            var msElementCategoryNodeMap = new Dictionary<MicroStationElementCategory, ORCTreeViewItem>();
            foreach (var pair in microStationElements.ElementToExport)
            {
                var elementId = pair.Key;
                var microStationElementToExport = pair.Value;
                if (!msElementCategoryNodeMap.TryGetValue(microStationElementToExport.Category,
                    out var msCategoryNode))
                {
                    // The category node uses the text from EnumUtilities.GetDescription for both
                    // its ID and its Name.
                    var categoryName =
                        Utilities.EnumUtilities.GetDescription(microStationElementToExport.Category);
                    msCategoryNode = new ORCTreeViewItemCheckBox(categoryName, categoryName);
                    msCategoryNode.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
                    msElementRoot.AddChild(msCategoryNode);
                    msElementCategoryNodeMap.Add(microStationElementToExport.Category, msCategoryNode);
                }

                var node = new ORCTreeViewItemCheckBox(elementId, microStationElementToExport.Name,_selectionHandler.IsElementToExportSelected(elementId));
                node.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                msCategoryNode.AddChild(node);
            }
        }

        private void AddLinearToRootNode(ORCTreeViewItem root, Linears linear)
        {
            var linearRoot = new ORCTreeViewItemCheckBox(linear.Name, linear.Name);
            linearRoot.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            foreach (var exportedElement in linear.LinearToExport)
            {
                var node = new ORCTreeViewItemCheckBox(exportedElement.Key, exportedElement.Value.Name, _selectionHandler.IsElementToExportSelected(exportedElement.Key));
                node.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                linearRoot.AddChild(node);
            }

            root.AddChild(linearRoot);
        }

        /// <summary>
        /// Nesting is geometry type, then element key. Each geometry type becomes a group named by
        /// its key, with one leaf per element.
        /// </summary>
        private void AddNonFeaturizedElementsToRootNode(ORCTreeViewItem root,
            Dictionary<string, Dictionary<string, ElementToExport>> geometryTypes)
        {
            foreach (var geometryTypeToExportedElement in geometryTypes)
            {
                var geometryTypeRoot = new ORCTreeViewItemCheckBox(geometryTypeToExportedElement.Key, geometryTypeToExportedElement.Key);
                foreach (var exportedElement in geometryTypeToExportedElement.Value)
                {
                    var node = new ORCTreeViewItemCheckBox(exportedElement.Key, exportedElement.Value.Name, _selectionHandler.IsElementToExportSelected(exportedElement.Key));
                    node.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                    geometryTypeRoot.AddChild(node);
                }

                root.AddChild(geometryTypeRoot);
            }
        }

        private void AddNonLinearToRootNode(ORCTreeViewItem root, NonLinears nonLinear)
        {
            var nonLinearRoot = new ORCTreeViewItemCheckBox(nonLinear.Name, nonLinear.Name);
            nonLinearRoot.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            foreach (var exportedElement in nonLinear.NonLinearToExport)
            {
                var node = new ORCTreeViewItemCheckBox(exportedElement.Key, exportedElement.Value.Name,_selectionHandler.IsElementToExportSelected(exportedElement.Key));
                node.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                nonLinearRoot.AddChild(node);
            }

            root.AddChild(nonLinearRoot);
        }


        private void AddSurfaceTemplatesToRootNode(ORCTreeViewItem root, SurfaceTemplates surfaceTemplate)
        {
            var surfaceTemplateRoot = new ORCTreeViewItemCheckBox(surfaceTemplate.Name, surfaceTemplate.Name);
            surfaceTemplateRoot.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            foreach (var templateToExport in surfaceTemplate.SurfaceTemplatesToExport)
            {
                var node = new ORCTreeViewItemCheckBox(templateToExport.Key, templateToExport.Value.Name,_selectionHandler.IsElementToExportSelected(templateToExport.Key));
                node.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                surfaceTemplateRoot.AddChild(node);
            }

            root.AddChild(surfaceTemplateRoot);
        }

        /// <summary>
        /// Terrain models nest one level deeper than alignments: a group per model name, with that
        /// model's elements as leaves.
        /// </summary>
        private void AddTerrainModelToRootNode(ORCTreeViewItem root, TerrainModels terrain)
        {
            var terrainModelRoot = new ORCTreeViewItemCheckBox(terrain.Name, terrain.Name);
            terrainModelRoot.OnCheckedItemsUpdated += RootNode_OnCheckedItemsUpdated;
            foreach (var modelToElement in terrain.TerrainModelToExport)
            {
                var terrainModelNameNode = new ORCTreeViewItemCheckBox(modelToElement.Key, modelToElement.Key, true);
                foreach (var elementToExport in modelToElement.Value)
                {
                    var leafNode = new ORCTreeViewItemCheckBox(elementToExport.Key, elementToExport.Value.Name,_selectionHandler.IsElementToExportSelected(elementToExport.Key));
                    leafNode.OnCheckedItemsUpdated += LeafNode_OnCheckedItemsUpdated;
                    terrainModelNameNode.AddChild(leafNode);
                }

                terrainModelRoot.AddChild(terrainModelNameNode);
            }

            root.AddChild(terrainModelRoot);
        }

        /// <summary>
        /// The sender is the node itself, because OnCheckedItemUpdated passes this. A null
        /// IsChecked is reported as false.
        /// </summary>
        private void LeafNode_OnCheckedItemsUpdated(object sender, CheckedItemUpdatedEventArg e)
        {
            var leafNode = sender as ORCTreeViewItem;
            var isChecked = leafNode.IsChecked ?? false;
            OrcTreeViewItemChecked?.Invoke(leafNode.ID, isChecked);
        }

        /// <summary>
        /// Works like the leaf relay, except that a null group state is reported as true. For
        /// example, a group with neither state set reports (ID, true).
        /// </summary>
        private void RootNode_OnCheckedItemsUpdated(object sender, CheckedItemUpdatedEventArg e)
        {
            var rootNode = sender as ORCTreeViewItem;
            var isChecked = rootNode.IsChecked ?? true;
            RootNodeItemChecked?.Invoke(rootNode.ID, isChecked);
        }
    }
}
