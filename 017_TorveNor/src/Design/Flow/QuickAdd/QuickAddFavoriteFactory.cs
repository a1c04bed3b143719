using System;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.QuickAdd
{
    /// <summary>
    /// Lists the steps the user marked as favorites in the toolbox of the flow being edited.
    /// </summary>
    public class QuickAddFavoriteFactory : QuickAddTreeFactory
    {
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            if (parent == null || parent.NodeType != QuickAddTreeNodeType.Favorite)
            {
                throw new ArgumentOutOfRangeException("parent");
            }

            // One level only; the steps are sorted by label and show where they live.
            return (FlowEditService.Instance.GetToolboxFavoriteSteps(UserContextHolder.GetCurrent(), sessionId) ?? new FlowStepToolboxInformation[0])
                .OrderBy(i => i.Label)
                .Select(i => QuickAddToolboxFactory.ConvertToolboxInfoToQAInfo(i, true))
                .ToArray();
        }
    }
}
