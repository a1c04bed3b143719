/*
 * Sets BaseFolderBehaviorFilter to the full type name of FlowSetTemplateFolderBehavior and adds
 * nothing else of its own.
 */
using Decisions.FlowSets;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Flow.RuleSet
{
    public class FlowSetTemplateFolderBehaviorFilter : BaseFolderBehaviorFilter
    {
        public FlowSetTemplateFolderBehaviorFilter() : base(typeof(FlowSetTemplateFolderBehavior).FullName)
        {
        }
    }
}
