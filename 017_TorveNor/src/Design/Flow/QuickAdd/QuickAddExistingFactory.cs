/*
 * Lists the steps of the current flow as Quick Add tree nodes under an Existing parent. GetNodes
 * accepts only a non-null parent of type Existing with a blank path. A parent with no id gets one
 * creatable node per step, and a parent with any id is refused, so this branch is only one level
 * deep.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.QuickAdd
{
    public class QuickAddExistingFactory : QuickAddTreeFactory
    {
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            if (parent == null || parent.NodeType != QuickAddTreeNodeType.Existing || !String.IsNullOrWhiteSpace(parent.NodePath))
            {
                throw new ArgumentOutOfRangeException("parent");
            }

            if (String.IsNullOrWhiteSpace(parent.NodeId))
            {
                List<QuickAddTreeNode> nodes = new List<QuickAddTreeNode>();
                foreach (FlowStep existingItem in flow.Steps)
                {
                    // Each node keeps the step id and an empty path. A step with a blank name is
                    // labelled by its type in brackets, so a nameless step of type T shows as [T].
                    nodes.Add(new QuickAddTreeNode()
                    {
                        NodeId = existingItem.Id,
                        NodePath = String.Empty,
                        NodeType = QuickAddTreeNodeType.Existing,
                        Label = String.IsNullOrWhiteSpace(existingItem.Name) ? 
                            String.Format("[{0}]", existingItem.FlowStepType)
                            : existingItem.Name,
                        CreationInfo = null,
                        CanCreate = true,
                    });
                }

                return nodes.ToArray();
            }
            else
            {
                // A parent that already carries a step id has no children here, so the call
                // throws.
                throw new ArgumentOutOfRangeException("parent.NodeId");
            }
        }
    }
}
