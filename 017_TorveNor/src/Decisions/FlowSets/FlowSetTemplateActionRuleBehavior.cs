/*
 * Pins rules that use the template action behavior to the action rule type. Assignment, validation
 * and save each reset RuleType to ActionRule when it differs, and the behavior offers no extra
 * actions.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.ServiceLayer.Actions.Common;

namespace Decisions.FlowSets
{
	public class FlowSetTemplateActionRuleBehavior : FlowSetTemplateLogicalRuleBehavior
	{

		/// <summary>
		/// Actions on rules with this behavior may not produce output data.
		/// </summary>
		public override bool AllowActionsToOutputData => false;

		public override void OnBehaviorAssigned(Rule r)
		{
			base.OnBehaviorAssigned(r);
			if (r.RuleType != RuleType.ActionRule)
			{
				r.RuleType = RuleType.ActionRule;
			}
		}
		public override ValidationIssue[] RunRuleValidation(Rule rule)
		{
			if (rule.RuleType != RuleType.ActionRule)
			{
				rule.RuleType = RuleType.ActionRule;
			}
			return base.RunRuleValidation(rule);
		}

		/// <summary>
		/// This does not call the base save, so the base output sync is skipped here and only the
		/// rule type is enforced.
		/// </summary>
		public override void OnSave(ElementRegistration elementRegistration, Rule rule)
		{
			if (rule.RuleType != RuleType.ActionRule)
			{
				rule.RuleType = RuleType.ActionRule;
			}
		}
		public override BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Rule rule)
		{
			return new BaseActionType[0];
		}
	}
}
