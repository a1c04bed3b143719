/*
 * Sets BaseFolderBehaviorFilter to the full type name of FlowSetFolderBehavior and adds nothing
 * else.
 */
using Decisions.FlowSets;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Flow.RuleSet
{
    public class FlowSetFolderBehaviorFilter : BaseFolderBehaviorFilter
    {
        public FlowSetFolderBehaviorFilter() : base(typeof(FlowSetFolderBehavior).FullName)
        {
        }
    }
}
