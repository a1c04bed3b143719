/*
 * Expands a Toolbox node of the Quick Add tree by asking the flow edit service for the
 * subcategories and steps at that node's category path. The parent path is split on ## into
 * levels, and both service calls use the current user context and session. The result lists
 * category nodes sorted by name, followed by step nodes sorted by label.
 * ConvertToolboxInfoToQAInfo turns one step description into a creatable node.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.QuickAdd
{
    public class QuickAddToolboxFactory : QuickAddTreeFactory
    {
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            if (parent == null || parent.NodeType != QuickAddTreeNodeType.Toolbox)
            {
                throw new ArgumentOutOfRangeException("parent");
            }

            // A null or empty path gives an empty array, meaning the toolbox root. Empty entries
            // are dropped, so A####B becomes A and B.
            string[] categoryPath = (parent.NodePath ?? "").Split(new string[] {"##"}, StringSplitOptions.RemoveEmptyEntries)
                                    ?? new string[0];

            string[] categories = FlowEditService.Instance.GetToolboxCategories(UserContextHolder.GetCurrent(), sessionId, categoryPath);
            FlowStepToolboxInformation[] informations = FlowEditService.Instance.GetToolboxStepsInformation(UserContextHolder.GetCurrent(), sessionId, categoryPath);

            var nodes = new List<QuickAddTreeNode>();
            if (categories == null)
                categories = new string[0];
            // Each category node extends the parent path by one level, so Integration plus
            // Database gives Integration##Database. Category nodes have an empty id and cannot be
            // created.
            foreach (string category in categories.OrderBy(x => x))
                nodes.Add(new QuickAddTreeNode()
                {
                    NodeId = String.Empty,
                    NodePath = String.Join("##", categoryPath.Concat(new string[] {category})),
                    Label = category,
                    CanCreate = false,
                    CreationInfo = null,
                    NodeType = QuickAddTreeNodeType.Toolbox,
                });

            // A null result counts as no steps.
            foreach (FlowStepToolboxInformation item in (informations ?? new FlowStepToolboxInformation[0]).OrderBy(i => i.Label))
                nodes.Add(ConvertToolboxInfoToQAInfo(item));

            return nodes.ToArray();
        }

        /// <summary>
        /// The node path is the step node joined with ##. When setInformationToPath is true,
        /// Information shows the same levels joined with slashes, such as Integration / Database;
        /// otherwise it is empty.
        /// </summary>
        public static QuickAddTreeNode ConvertToolboxInfoToQAInfo(FlowStepToolboxInformation item, bool setInformationToPath = false)
        {
            return new QuickAddTreeNode()
            {
                NodeId = item.StepId,
                NodePath = String.Join("##", item.StepNode),
                Label = item.Label,
                CanCreate = true,
                CreationInfo = item.AdditionalData,
                NodeType = QuickAddTreeNodeType.Toolbox,
                CanBeFavorite = item.CanBeFavorite,
                FavoriteType = item.FavoriteType,
                ItemType = item.ItemType,
                Image = item.Image,
                Information = setInformationToPath ? String.Join(" / ", item.StepNode) : "",
            };
        }
    }
}
