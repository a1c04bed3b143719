/*
 * Returns the fixed set of toolbox category nodes shown under a Registrations parent in the Quick
 * Add tree. GetNodes only checks that the parent is a Registrations node with a blank path. It
 * never looks at the parent's id, so every valid parent gets the same six nodes in the same order.
 */
using System;

namespace TorveNor.Design.Flow.QuickAdd
{
    public class QuickAddRegistrationsFactory : QuickAddTreeFactory
    {
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            // A null parent, a parent of another type, or a parent with a non-blank path throws
            // ArgumentOutOfRangeException naming parent.
            if (parent == null || parent.NodeType != QuickAddTreeNodeType.Registrations || !String.IsNullOrWhiteSpace(parent.NodePath))
            {
                throw new ArgumentOutOfRangeException("parent");
            }
            
            // None of these nodes can be created. Each one points into the toolbox by a
            // ##-separated category path, so expanding one hands its path to the toolbox factory.
            return new QuickAddTreeNode[]
            {
                new QuickAddTreeNode()
                {
                    // The first five nodes sit under Designer Entities. The last, labelled
                    // Reports, points at Integration##Reporting, so a label need not match the
                    // final segment of its path.
                    NodePath = "Designer Entities##Forms [Interaction]",
                    NodeType = QuickAddTreeNodeType.Toolbox,
                    Label = "Forms [Interaction]",
                    CreationInfo = null,
                    CanCreate = false,
                    NodeId = null,
                },
                new QuickAddTreeNode()
                {
                    NodePath = "Designer Entities##Forms [End]",
                    NodeType = QuickAddTreeNodeType.Toolbox,
                    Label = "Forms [End]",
                    CreationInfo = null,
                    CanCreate = false,
                    NodeId = null,
                },
                new QuickAddTreeNode()
                {
                    NodePath = "Designer Entities##Flows",
                    NodeType = QuickAddTreeNodeType.Toolbox,
                    Label = "Flows",
                    CreationInfo = null,
                    CanCreate = false,
                    NodeId = null,
                },
                new QuickAddTreeNode()
                {
                    NodePath = "Designer Entities##Rules",
                    NodeType = QuickAddTreeNodeType.Toolbox,
                    Label = "Rules",
                    CreationInfo = null,
                    CanCreate = false,
                    NodeId = null,
                },
                new QuickAddTreeNode()
                {
                    NodePath = "Designer Entities##Matrix Rules",
                    NodeType = QuickAddTreeNodeType.Toolbox,
                    Label = "Matrix Rules",
                    CreationInfo = null,
                    CanCreate = false,
                    NodeId = null,
                },
                new QuickAddTreeNode()
                {
                    NodePath = "Integration##Reporting",
                    NodeType = QuickAddTreeNodeType.Toolbox,
                    Label = "Reports",
                    CreationInfo = null,
                    CanCreate = false,
                    NodeId = null,
                },
            };
        }

    }
}
