/*
 * Builds the quick-add tree for matrix rules. A null parent gets a root factory that yields three
 * category nodes: favorite, recent and all rules. Expanding one of those nodes comes back through
 * GetFactory, which maps the node's type to the factory that lists its children. Data lookups and
 * both searches go straight to the base tree.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.QuickAdd;

namespace TorveNor.Design.Flow
{
    class MatrixRuleQuickAddTree : QuickAddTree
    {
        public override QuickAddTreeFactory GetFactory(QuickAddTreeNode parent)
        {
            // No parent means the top level of the tree is being requested, so the category
            // headers are supplied here instead of any rule entries.
            if (parent == null)
            {
                return new MatrixRuleQuickAddTreeRootFactory();
            }
            // Only the three category types produced by the root factory are mapped. Any other
            // node type returns null, so such a node gets no child factory from this tree.
            switch (parent.NodeType)
            {
                case QuickAddTreeNodeType.Toolbox:
                    return new QuickAddToolboxFactory();
                case QuickAddTreeNodeType.Recent:
                    return new QuickAddRecentFactory();
                case QuickAddTreeNodeType.Favorite:
                    return new QuickAddFavoriteFactory();
                default:
                    return null;
            }
        }

        /// <summary>
        /// This and the two Search overloads add no matrix-rule filtering and simply call the base
        /// behaviour.
        /// </summary>
        public override QuickAddTreeFactory GetDataFactory(string flowDataPath, QuickAddTreeNode parent)
        {
            return base.GetDataFactory(flowDataPath, parent);
        }

        public override QuickAddTreeNode[] Search(string flowSessionId, string criteria)
        {
            return base.Search(flowSessionId, criteria);
        }

        public override QuickAddTreeNode[] Search(string flowSessionId, FlowStep step, string outcomePath, string dataPath, string criteria)
        {
            return base.Search(flowSessionId, step, outcomePath, dataPath, criteria);
        }
    }

    public class MatrixRuleQuickAddTreeRootFactory : QuickAddTreeFactory
    {
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            // None of these headers carries a path, id or creation info, and CanCreate is false,
            // so they can only group children. Favorite Rules is flagged to expand when loaded,
            // but Recent Rules is not.
            List<QuickAddTreeNode> ret = new List<QuickAddTreeNode>(new QuickAddTreeNode[] {
                new QuickAddTreeNode { NodePath = null, NodeType = QuickAddTreeNodeType.Favorite, Label = "Favorite Rules", CreationInfo = null, CanCreate = false, NodeId = null, ExpandWhenLoaded = true },
                new QuickAddTreeNode { NodePath = null, NodeType = QuickAddTreeNodeType.Recent, Label = "Recent Rules", CreationInfo = null, CanCreate = false, NodeId = null }
                });
            // Appended after the first two, so the order is favorites, recents, then all rules,
            // and this one also opens when loaded.
            ret.AddRange(new QuickAddTreeNode[] { new QuickAddTreeNode { NodePath = null, NodeType = QuickAddTreeNodeType.Toolbox, Label = "All Rules", CreationInfo = null, CanCreate = false, NodeId = null, ExpandWhenLoaded = true } });
            return ret.ToArray();
        }
    }
}
