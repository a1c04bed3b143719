/*
 * Filter the registry returns for behavior type DataMatchRule.RuleEngineExtensionRuleBehavior.
 */
using TorveNor.Design.Flow.CoreRuleSteps.DataMatchRule;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class DataMatchRuleBehaviorFilter : IEntitySearchFilter
    {
    }
}
