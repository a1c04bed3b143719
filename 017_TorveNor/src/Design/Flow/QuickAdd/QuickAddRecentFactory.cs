using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.QuickAdd
{
    /// <summary>
    /// Lists the registered steps the user added last to flows of this kind, most recent first.
    /// </summary>
    public class QuickAddRecentFactory : QuickAddTreeFactory
    {
        public override QuickAddTreeNode[] GetNodes(QuickAddTreeNode parent, string sessionId, Flow flow, FlowStep step, string path)
        {
            if (parent == null || parent.NodeType != QuickAddTreeNodeType.Recent)
            {
                throw new ArgumentOutOfRangeException("parent");
            }

            // Each recent step is offered like a favorite step: by its registration id under the
            // favorites node.
            return (FlowEditService.Instance.GetToolboxRecentSteps(UserContextHolder.GetCurrent(), sessionId) ?? new EntityHeaderData[0])
                .Select(h => QuickAddToolboxFactory.ConvertToolboxInfoToQAInfo(new FlowStepToolboxInformation(h.EntityName, new string[] { "FavoritesFolder" }, h.Id)))
                .ToArray();
        }
    }
}
