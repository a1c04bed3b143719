/*
 * Rule behavior for flow-set action rules: after the base flow-set settings are applied, the
 * rule's type is forced to ActionRule.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;

namespace Decisions.FlowSets
{
    public class FlowSetActionRuleBehavior : FlowSetRuleBehavior
    {
        protected override void EnsureFlowSetRuleSettings(Rule rule)
        {
            base.EnsureFlowSetRuleSettings(rule);
            if (rule.RuleType != RuleType.ActionRule)
            {
                rule.RuleType = RuleType.ActionRule;
            }
        }
    }
}
