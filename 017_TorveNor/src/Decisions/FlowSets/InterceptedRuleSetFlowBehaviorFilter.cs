/*
 * A search filter that matches elements whose behavior is InterceptedRuleSetFlow, identified by
 * that type's full name.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace Decisions.FlowSets
{
    public class InterceptedRuleSetFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public InterceptedRuleSetFlowBehaviorFilter() : base(new string[] { typeof(InterceptedRuleSetFlow).FullName })
        {
        }
    }
}
