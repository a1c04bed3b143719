/*
 * Builds the quick-add tree that a flow designer expands one level at a time to pick a step to add
 * after a given step. QuickAddTree picks a builder for each parent node. A null parent gets the
 * fixed top-level categories, and the data category gets one QuickAddDataFactory that is reused
 * across calls, because that builder keeps the tree it has built so later expansions can find
 * their parent by its "##"-joined path. The data builder turns the step's outbound read data, the
 * outputs of earlier steps and the toolbox steps that accept a data item into nodes. It caches
 * children on each internal node, so expanding a built node again needs no service call. The two
 * Search overloads query toolbox steps by text, and the second narrows the search to one data
 * item.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;


namespace TorveNor.Design.Flow.QuickAdd
{
    /// <summary>
    /// Base for the per-category builders. GetNodes returns the children of parent; the data
    /// builder sends path to the flow service as the outcome path of step.
    /// </summary>
    public abstract class QuickAddTreeFactory
    {
        public abstract QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path);
    }
    
    public class QuickAddTree
    {
        /// <summary>
        /// Shared data builder handed out for every Data parent. It holds the data tree across
        /// calls, so making a new one per call would make Navigate throw for any non-root path.
        /// </summary>
        QuickAddDataFactory nodesFromData = null;
        /// <summary>
        /// Cache for GetDataFactory: the data path the current builder was made for, next to that
        /// builder.
        /// </summary>
        string currentDataPath = null;
        QuickAddDataFactory currentDataFactory = null;

        public virtual QuickAddTreeFactory GetFactory(QuickAddTreeNode parent)
        {
            // A null parent stands for the top level of the tree.
            if (parent == null)
                return new QuickAddTreeRootFactory();

            switch (parent.NodeType)
            {
                //Steps From Data
                case QuickAddTreeNodeType.Data:
                    // Created on first use and then reused, unlike the other categories, which get
                    // a new builder on each call.
                    return nodesFromData ?? (nodesFromData = new QuickAddDataFactory());

                //All Steps [Catalog]
                case QuickAddTreeNodeType.Toolbox:
                    return new QuickAddToolboxFactory();

                case QuickAddTreeNodeType.Integrations:
                    return new QuickAddIntegrationsFactory();

                case QuickAddTreeNodeType.Registrations:
                    return new QuickAddRegistrationsFactory();

                case QuickAddTreeNodeType.Existing:
                    return new QuickAddExistingFactory();

                case QuickAddTreeNodeType.Recent:
                    return new QuickAddRecentFactory();

                case QuickAddTreeNodeType.Favorite:
                    return new QuickAddFavoriteFactory();
                    
                // Any other node type has no builder, and callers get null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the cached builder while flowDataPath matches the one it was made for. A
        /// different path, including a change to or from null, replaces the builder and drops its
        /// built tree. parent is not used.
        /// </summary>
        public virtual QuickAddTreeFactory GetDataFactory(string flowDataPath, QuickAddTreeNode parent)
        {
            if (this.currentDataFactory == null || this.currentDataPath != flowDataPath)
            {
                this.currentDataPath = flowDataPath;
                this.currentDataFactory = new QuickAddDataFactory(currentDataPath);
            }
            
            return this.currentDataFactory;
        }

        public virtual QuickAddTreeNode[] Search(string flowSessionId, string criteria)
        {
            // A null service result becomes an empty array, so no match gives an empty node list.
            // Each hit is converted with the second argument set to true.
            return (FlowEditService.Instance.SearchToolboxStepsInformation(UserContextHolder.GetCurrent(), flowSessionId, criteria, 42)
                ?? new FlowStepToolboxInformation[0]).Select(t => QuickAddToolboxFactory.ConvertToolboxInfoToQAInfo(t, true)).ToArray();
        }

        public virtual QuickAddTreeNode[] Search(string flowSessionId, FlowStep step, string outcomePath, string dataPath, string criteria)
        {
            // Fetches the read data visible after step on outcomePath, then resolves dataPath
            // inside it so the search returns toolbox steps for that item.
            var context = FlowEditService.Instance.GetOutboundDataForStep(UserContextHolder.GetCurrent(), flowSessionId, step.Id, outcomePath, null, DataDescriptionType.Read, true);

            var dataDescription = DataUtilities.GetDataDescription(context, dataPath);

            return (FlowEditService.Instance.SearchToolboxStepsForDataDescription(UserContextHolder.GetCurrent(), dataDescription, flowSessionId, criteria) 
                ?? new FlowStepToolboxInformation[0]).Select(t => QuickAddToolboxFactory.ConvertToolboxInfoToQAInfo(t, true)).ToArray();
        }
    }

    public class QuickAddTreeRootFactory : QuickAddTreeFactory
    {
        /// <summary>
        /// Ignores its arguments and returns the top-level categories in display order: Favorite,
        /// Recent, the data category when present, then Toolbox, Registrations, Integrations and
        /// Existing. None can be created directly, and all have a null NodePath, which the data
        /// builder reads as the root.
        /// </summary>
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            List<QuickAddTreeNode> nodes = new List<QuickAddTreeNode>(
                new[]{
                    new QuickAddTreeNode
                    {
                        // Only this first category sets ExpandWhenLoaded.
                        NodePath = null,
                        NodeType = QuickAddTreeNodeType.Favorite,
						Label = "Favorite Steps",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null,
                        ExpandWhenLoaded = true
                    },
                    new QuickAddTreeNode
                    {
                        NodePath = null,
                        NodeType = QuickAddTreeNodeType.Recent,
						Label = "Recent Steps",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null
                    }
                }
            );

            // The data category is added only for the Silverlight display type, and it then sits
            // third.
            if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
            {
                nodes.Add(new QuickAddTreeNode
                {
                    NodePath = null,
                    NodeType = QuickAddTreeNodeType.Data,
                    Label = "Steps From Data",
                    CreationInfo = null,
                    CanCreate = false,
                    NodeId = null
                });
            }

            nodes.AddRange(
                new[]{
                    new QuickAddTreeNode
                    {
                        NodePath = null,
                        NodeType = QuickAddTreeNodeType.Toolbox,
						Label = "All Steps [Catalog]",
                        
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null
                    },
                    new QuickAddTreeNode
                    {
                        NodePath = null,
                        NodeType = QuickAddTreeNodeType.Registrations,
                        Label = "Flows, Rules, Forms and Reports",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null
                    },
                    new QuickAddTreeNode
                    {
                        NodePath = null,
                        NodeType = QuickAddTreeNodeType.Integrations,
                        Label = "Integrations",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null
                    },
                    new QuickAddTreeNode
                    {
                        NodePath = null,
                        NodeType = QuickAddTreeNodeType.Existing,
						Label = "Steps In This Flow",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null
                    }
                    
                 }
            );
            
            return nodes.ToArray();
        }
    }

    public class QuickAddDataFactory : QuickAddTreeFactory
    {
        /// <summary>
        /// A non-blank dataPath anchors the tree at that item: the root takes it as its DataPath,
        /// and no [Properties] entries are built.
        /// </summary>
        public QuickAddDataFactory(string dataPath = null)
        {
            rootDataPath = dataPath;
        }

        /// <summary>
        /// Internal mirror of one tree entry. QuickAddNode is what the caller sees, while Label is
        /// the key used in paths and by Navigate; after construction it is overwritten with a data
        /// name, step id or folder name.
        /// </summary>
        class DataNode
        {
            public DataNode(DataNode parent, QuickAddTreeNode quickAddNode)
            {
                this.QuickAddNode = quickAddNode;
                // Label starts as the visible label, or as empty for the root, which makes every
                // path begin with the "##" separator.
                this.Label = this.QuickAddNode == null ? "" : this.QuickAddNode.Label;
                this.Data = null;
                this.DataPath = null;
                this.IsFakePropertiesNode = false;
                this.Parent = parent;
                this.Children = null;
                this.IsDataFromSteps = false;
                this.RootData = null;
            }

            public QuickAddTreeNode QuickAddNode { get; set; }
            public string Label { get; set; }
            public DataDescription Data { get; set; }
            public string DataPath { get; set; }
            public bool IsFakePropertiesNode { get; set; }
            public bool IsCreateNode { get; set; }
            public DataNode Parent { get; set; }
            DataNode[] _children = null;
            /// <summary>
            /// Each read sorts the stored array in place by Label using String.CompareTo, so every
            /// caller sees the sorted order. The "ZZZZZ" prefix applies only while comparing and
            /// does not change the label.
            /// </summary>
            public DataNode[] Children
            {
                get
                {
                    // Ensure [Methods] is last
                    if (this._children != null)
                        System.Array.Sort(_children,
                            (DataNode node, DataNode dataNode) =>
                            {
                                string nodeLabel = node.Label;
                                string dataNodeLabel = dataNode.Label;
                                if (nodeLabel == "[Methods]")
                                    nodeLabel = "ZZZZZ" + nodeLabel;
                                if (dataNodeLabel == "[Methods]")
                                    dataNodeLabel = "ZZZZZ" + dataNodeLabel;
                                return nodeLabel.CompareTo(dataNodeLabel);
                            });

                    return this._children;

                }
                set
                {
                    this._children = value;
                }
            }
            /// <summary>
            /// Joins the labels from the root down with "##". The root's empty label gives a
            /// leading separator: root, "Order", "Lines" yields "##Order##Lines", which GetNodes
            /// splits back into Order and Lines by dropping empty entries.
            /// </summary>
            public string GetPath()
            {
                DataNode node = this.Parent;
                string value = this.Label;
                while (node != null)
                {
                    value = node.Label + "##" + value;
                    node = node.Parent;
                }
                return value;
            }

            /// <summary>
            /// Counts leaf descendants, not direct children: a child that has children adds its own
            /// leaf count instead of 1. With children A (a leaf) and B (holding two leaves), the
            /// result is 1 + 2 = 3.
            /// </summary>
            public int GetChildrenCount()
            {
                int count = (this.Children ?? new DataNode[0]).Where(n => n.Children == null || n.Children.Length == 0).Count();
                foreach (DataNode node in (this.Children ?? new DataNode[0]).Where(n => n.Children != null && n.Children.Length > 0))
                    count += node.GetChildrenCount();

                return count;
            }

            public DataDescription[] RootData { get; set; }
            public bool IsDataFromSteps { get; set; }
            /// <summary>
            /// Returns the nearest RootData set on this node or an ancestor, so data nodes under a
            /// step entry resolve against that step's output. When none is set, the caller's
            /// rootData is returned.
            /// </summary>
            public DataDescription[] GetRootData(DataDescription[] rootData)
            {
                if (this.RootData != null)
                    return this.RootData;

                if (this.Parent != null)
                    return this.Parent.GetRootData(rootData);

                return rootData;
            }
        }

        /// <summary>
        /// Walks from the stored root along path, one key per level. Blank keys, a missing child,
        /// or a non-empty path with no root built yet throw InvalidOperationException. An empty
        /// path returns null only while no root exists and throws otherwise.
        /// </summary>
        DataNode Navigate(string[] path)
        {
            if (path == null || path.Length == 0)
            {
                if (this.root == null)
                {
                    return null;
                }
                else
                {
                    throw new System.InvalidOperationException("Node not found.");
                }
            }
            else if (this.root == null)
            {
                throw new System.InvalidOperationException("No root node created yet.");
            }
            else
            {
                DataNode node = this.root;

                while (path.Length > 0)
                {
                    string key = path[0];

                    if (string.IsNullOrWhiteSpace(key))
                        throw new System.InvalidOperationException("Invalid data node path.");

                    // Each key is compared with the part of a child's Label before the first '(',
                    // trimmed, so a label "Total (sum)" matches the key "Total".
                    DataNode child = (node.Children ?? new DataNode[0]).FirstOrDefault<DataNode>(c => c != null && c.Label.Split('(').FirstOrDefault().Trim() == key);

                    if (child == null)
                        throw new System.InvalidOperationException("Data node not found.");

                    node = child;
                    path = path.Skip(1).ToArray();
                }

                return node;
            }
        }
        /// <summary>
        /// rootDataPath is set by the constructor. root is the built tree, and it is replaced
        /// whenever the top level is expanded.
        /// </summary>
        string rootDataPath;
        DataNode root;

        /// <summary>
        /// Expands parent, which must be a Data node, by finding its DataNode from parent.NodePath
        /// and building that node's children on the first expansion. The built children stay on the
        /// DataNode, so the next expansion of the same node returns them without a service call.
        /// What is built depends on the node: the top level or a step entry, a [Properties] entry,
        /// the [From Steps] list of earlier steps, or otherwise the toolbox steps grouped under
        /// their folders.
        /// </summary>
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            if (parent == null || parent.NodeType != QuickAddTreeNodeType.Data)
            {
                throw new System.ArgumentOutOfRangeException("parent");
            }
            
            // A null or empty NodePath, as on the top-level category, gives an empty path and so a
            // null node, which selects the root branches below.
            string[] parentPath = (parent.NodePath ?? "").Split(new string[]{"##"}, System.StringSplitOptions.RemoveEmptyEntries) ?? new string[0];

            DataNode node = parentPath == null || parentPath.Length == 0 ? null : this.Navigate(parentPath);

            // Children built on an earlier call are returned as they are, in the order the
            // Children getter sorts them.
            if (node != null && node.Children != null)
            {
                return node.Children.Select(c => c.QuickAddNode).ToArray();
            }

            // Get read data
            DataDescription[] readData = FlowEditService.Instance.GetOutboundDataForStep(UserContextHolder.GetCurrent(), sessionId, step.Id, path, null, DataDescriptionType.Read, true);
            
            // Cache these
            List<DataNode> updatedNodes = new List<DataNode>();


            // Root
            if ((node == null && string.IsNullOrWhiteSpace(rootDataPath)) || (node != null && node.IsDataFromSteps && node.RootData != null))
            {
                // At the top level a new root replaces any earlier tree, so expanding the category
                // again drops all cached children. For a step entry, its stored output data
                // replaces the service result.
                if (node == null)
                  node = this.root = new DataNode(null, null);
                else
                  readData = node.GetRootData(readData);

                List<DataNode> nodeList = new List<DataNode>();
                foreach (DataDescription data in readData)
                {
                    // Type name with "[]" added for lists, so a list of Order shows "Order[]" as
                    // the node's Information.
                    string label = (data.Type == null ? "" : data.Type.Name) + (data.IsList ? "[]" : "");

                    // New entries are parented to node, so GetPath on them includes any step
                    // entry above.
                    nodeList.Add(new DataNode(node, new QuickAddTreeNode
                    {
                        NodeId = string.Empty,
                        NodePath = node.GetPath() + "##" + data.Name,
                        Label = (string.IsNullOrWhiteSpace(data.DisplayName) ? data.Name : data.DisplayName),
                        Information = label,
                        CanCreate = false,
                        CreationInfo = null,
                        NodeType = QuickAddTreeNodeType.Data
                    })
                    {
                        // Label and DataPath take the raw name, so paths and Navigate work on
                        // names while the visible label may be the display name.
                        Data = data,
                        DataPath = data.Name,
                        Label = data.Name
                    });
                    
                }

                // The [From Steps] entry is added only when expanding the root, not when expanding
                // a step entry, so steps are not nested under steps.
                if (!node.IsDataFromSteps){
                    // Its NodePath has no leading separator, but splitting it still gives the
                    // single key "[From Steps]", which Navigate finds under root.
                    nodeList.Add(new DataNode(root, new QuickAddTreeNode
                    {
                        NodeId = string.Empty,
                        NodePath = "[From Steps]",
                        Label = "[From Steps]",
                        CanCreate = false,
                        CreationInfo = null,
                        NodeType = QuickAddTreeNodeType.Data
                    })
                    {
                        // IsDataFromSteps without RootData makes expanding this entry list the
                        // earlier steps.
                        IsDataFromSteps = true
                    });
                }

                node.Children = nodeList.ToArray();
            }
            // data properties node or nested property node
            else if (node != null && node.IsFakePropertiesNode)
            {
                // Lists the members of the item at node.DataPath from the service's read data and
                // gives each a dotted DataPath, so "Order" plus "Total" gives "Order.Total".
                DataDescription[] dataDescriptions = DataUtilities.GetDataDescriptions(readData, node.DataPath);

                string dataPathPrefix = node.DataPath + ".";

                List<DataNode> nodeList = new List<DataNode>();
                foreach(DataDescription data in dataDescriptions)
                {
                    string dataPath = dataPathPrefix + data.Name;
                    string label = (data.Type == null ? "" : data.Type.Name) + (data.IsList ? "[]" : "");

                    nodeList.Add(new DataNode(node, new QuickAddTreeNode
                    {
                        NodeId = string.Empty,
                        NodePath = node.GetPath() + "##" + data.Name,
                        Label = (string.IsNullOrWhiteSpace(data.DisplayName) ? data.Name : data.DisplayName),
                        Information = label,
                        CanCreate = false,
                        CreationInfo = null,
                        NodeType = QuickAddTreeNodeType.Data
                    }){
                        Data = data,
                        DataPath = dataPath,
                        Label = data.Name
                    });

                }
                
                
                node.Children = nodeList.ToArray();

            }
            // created from steps node
            else if (node != null && node.IsDataFromSteps && node.RootData == null)
            {
                List<DataNode> nodeList = new List<DataNode>();

                // Each step before the current one becomes an entry that shows "[type] name", is
                // keyed by step id, and carries the output data of the outcome it was reached
                // through. A null list adds no entries.
                foreach (FlowStep.FlowStepPathData stepPathData in step.GetStepsBeforeStep() ?? new FlowStep.FlowStepPathData[0])
                {
                    string label = "[" + stepPathData.Step.FlowStepType + "] " + stepPathData.Step.Name;
                    
                    nodeList.Add(new DataNode(node, new QuickAddTreeNode
                    {
                        CanBeFavorite = false,
                        CanCreate = false,
                        CreationInfo = null,
                        ItemType = FlowStepToolboxItemType.Step,
                        NodeType = QuickAddTreeNodeType.Data,
                        Label = label,
                        NodeId = "",
                        NodePath = node.GetPath() + "##" + stepPathData.Step.Id
                    }){
                        // Because RootData is set, expanding this entry takes the top-level branch
                        // and lists that step's output.
                        IsDataFromSteps = true,
                        RootData = stepPathData.Step.GetOutcomeScenarioByName(stepPathData.OutcomeName).OutputData,
                        Label = stepPathData.Step.Id
                    });
                }

                node.Children = nodeList.ToArray();

            }
            // every other children
            else
            {
                
                List<DataNode> nodeList = new List<DataNode>();
                // With a rootDataPath, the first expansion builds a root anchored on that path.
                if(node == null)
                  node = this.root = new DataNode(null, null){ DataPath = this.rootDataPath }; 

                // Nodes under a step entry resolve against that step's output instead of the
                // service's read data.
                readData = node.GetRootData(readData);

                // Create fake properties node
                if (string.IsNullOrWhiteSpace(rootDataPath)){
                    // The [Properties] entry is added only when the item has members. It copies
                    // this node's Data and DataPath, so expanding it lists those members.
                    DataDescription[] childData = DataUtilities.GetDataDescriptions(readData, node.DataPath);

                    if(childData != null && childData.Length > 0)
                        nodeList.Add(new DataNode(node, new QuickAddTreeNode
                        {
                            CanBeFavorite = false,
                            CanCreate = false,
                            CreationInfo = null,
                            ItemType = FlowStepToolboxItemType.Step,
                            NodeType = QuickAddTreeNodeType.Data,
                            Label = "[Properties]",
                            NodeId = "",
                            NodePath = node.GetPath() + "##[Properties]"
                        }){
                            IsFakePropertiesNode = true,
                            Data = node.Data,
                            DataPath = node.DataPath
                        });
                }

                node.Children = nodeList.ToArray();




                // Toolbox steps that accept this node's data item are added in label order. A null
                // result adds none.
                DataDescription rootDataDescription = DataUtilities.GetDataDescription(readData, node.DataPath);


                foreach (FlowStepToolboxInformation step_info in (FlowEditService.Instance.GetToolboxStepsForDataDescription(UserContextHolder.GetCurrent(), rootDataDescription, sessionId) ?? new FlowStepToolboxInformation[0]).OrderBy(i => i.Label))
                {
                    if (step_info.AdditionalData == null)
                    {
                        step_info.AdditionalData = new StepCreationInfo();
                    }

                    // Each step's creation info is created if missing and given this node's data
                    // path, which ties a step created from here to the item it was found under.
                    step_info.AdditionalData.AnchorDataPath = node.DataPath;

                    // A step with no StepNode goes directly under this node.
                    if (step_info.StepNode == null || step_info.StepNode.Length == 0)
                    {
                        node.Children = node.Children.Concat(new[] { new DataNode(node, new QuickAddTreeNode
                        {
                            NodeId = step_info.StepId,
                            NodePath = "",
                            Label = step_info.Label,
                            CanCreate = true,
                            CreationInfo = step_info.AdditionalData,
                            NodeType = QuickAddTreeNodeType.Toolbox
                        })
                        {
                            IsCreateNode = true
                        } }).ToArray();
                    }
                    else
                    {
                        DataNode marker = node;
                        // A single StepNode entry is read as a '/'-separated folder path, while
                        // several entries are taken as separate levels: ["Text/Format"] becomes
                        // Text, then Format.
                        string[] newPath = step_info.StepNode.Length == 1 ? step_info.StepNode[0].Split('/') : step_info.StepNode;
                        while (newPath.Length > 0)
                        {
                            // Folders are matched on exact Label, and a missing one is created.
                            // The next level or the step is then added under it, so every folder
                            // ends up with children, and expanding it later returns the cached
                            // list.
                            DataNode newMarker = (marker.Children ?? new DataNode[0]).FirstOrDefault(n => n.Label == newPath[0]);
                            if (newMarker == null)
                            {
                                List<DataNode> childrenList = new List<DataNode>(marker.Children ?? new DataNode[0]);
                                childrenList.Add(new DataNode(marker, new QuickAddTreeNode
                                {
                                    CanBeFavorite = false,
                                    CanCreate = false,
                                    CreationInfo = null,
                                    ItemType = FlowStepToolboxItemType.Step,
                                    NodeType = QuickAddTreeNodeType.Data,
                                    Label = newPath[0],
                                    NodeId = "",
                                    NodePath = marker.GetPath() + "##" + newPath[0]
                                })
                                {
                                    IsCreateNode = false
                                });
                                newMarker = childrenList.Last();
                                marker.Children = childrenList.ToArray();
                            }

                            marker = newMarker;
                            newPath = newPath.Skip(1).ToArray();

                            // Each folder visited is recorded once, so its count can be refreshed
                            // at the end.
                            if (!updatedNodes.Contains(newMarker))
                                updatedNodes.Add(newMarker);
                        }

                        List<DataNode> childrenList2 = new List<DataNode>(marker.Children ?? new DataNode[0]);
                        // This NodePath is the StepNode entries joined by "##", not the tree path;
                        // a single "Text/Format" entry stays "Text/Format".
                        childrenList2.Add(new DataNode(marker, new QuickAddTreeNode
                        {
                            NodeId = step_info.StepId,
                            NodePath = string.Join("##", step_info.StepNode),
                            Label = step_info.Label,
                            CanCreate = true,
                            CreationInfo = step_info.AdditionalData,
                            NodeType = QuickAddTreeNodeType.Toolbox
                        })
                        {
                            IsCreateNode = true
                        });
                        marker.Children = childrenList2.ToArray();

                    }
                }
            }

            // Returns the visible nodes of the expanded node's children, in the sorted order of
            // the Children getter.
            List<QuickAddTreeNode> updateNodes = new List<QuickAddTreeNode>();
            if (node != null && node.Children != null)
            {
                updateNodes.AddRange(node.Children.Select(c => c.QuickAddNode));
            }

            // Each touched folder's Information becomes its leaf count in parentheses: a folder
            // holding one step and a subfolder with two steps shows "(3)".
            System.Array.ForEach(updatedNodes.ToArray(), n => n.QuickAddNode.Information = "(" + n.GetChildrenCount() + ")");

            return updateNodes.ToArray();
        }
    }
}
