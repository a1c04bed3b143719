/*
 * Builds the Integrations branch of the Quick Add tree out of fixed nodes that cannot be created.
 * GetNodes requires a non-null Integrations parent with a blank path, then branches on its id: a
 * blank id gives the top level, the id MINE gives four toolbox categories, and any other id
 * throws. Each returned Toolbox node carries a category path whose levels are joined with ##.
 * QuickAddToolboxFactory splits that path to look the category up.
 */
using System;

namespace TorveNor.Design.Flow.QuickAdd
{
    public class QuickAddIntegrationsFactory : QuickAddTreeFactory
    {
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            if (parent == null || parent.NodeType != QuickAddTreeNodeType.Integrations || !String.IsNullOrWhiteSpace(parent.NodePath))
            {
                throw new ArgumentOutOfRangeException("parent");
            }

            if (String.IsNullOrWhiteSpace(parent.NodeId))
            {
                // The top level holds two nodes. One is an Integrations node that expands back
                // into this factory. The other is a Toolbox node rooted at the Integration
                // category.
                return new QuickAddTreeNode[]
                {
                    new QuickAddTreeNode()
                    {
                        // A null path keeps this child blank, so expanding it returns here with id
                        // MINE and passes the blank-path check above.
                        NodePath = null,
                        NodeType = QuickAddTreeNodeType.Integrations,
                        Label = "My Integrations",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = "MINE",
                    },
                    new QuickAddTreeNode()
                    {
                        NodePath = "Integration",
                        NodeType = QuickAddTreeNodeType.Toolbox,
                        Label = "All Integrations",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null,
                    },
                };
            }
            else if (parent.NodeId == "MINE")
            {
                // These are the categories shown under MINE. They are all Toolbox nodes, so
                // expanding one goes to the toolbox rather than back to this factory.
                return new QuickAddTreeNode[]
                {
                    new QuickAddTreeNode()
                    {
                        // The ## separator marks levels, so Integration##Database is the Database
                        // subcategory of Integration. User Defined Types is a top-level category
                        // instead.
                        NodePath = "Integration##Database",
                        NodeType = QuickAddTreeNodeType.Toolbox,
                        Label = "Database",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null,
                    },
                    new QuickAddTreeNode()
                    {
                        NodePath = "User Defined Types",
                        NodeType = QuickAddTreeNodeType.Toolbox,
                        Label = "User Defined Types",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null,
                    },
                    new QuickAddTreeNode()
                    {
                        NodePath = "Integration##REST Services",
                        NodeType = QuickAddTreeNodeType.Toolbox,
                        Label = "REST Services",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null,
                    },
                    new QuickAddTreeNode()
                    {
                        NodePath = "Integration##Web Services",
                        NodeType = QuickAddTreeNodeType.Toolbox,
                        Label = "Web Services",
                        CreationInfo = null,
                        CanCreate = false,
                        NodeId = null,
                    }
                };
            }
            else
            {
                // Only a blank id and MINE are valid. Any other id throws with the parameter name
                // parent.NodeId.
                throw new ArgumentOutOfRangeException("parent.NodeId");
            }
        }
    }
}
