/*
 * Filter the registry returns for behavior type EvaluateRuleFlowBehavior.
 */
using TorveNor.Design.Flow.CoreRuleSteps;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class EvaluateRuleFlowBehaviorFilter : IEntitySearchFilter
    {
    }
}
