/*
 * Template version of the interception behavior: a flow set template rule whose 'True' result
 * intercepts the execution. It reuses the reflection context, the user message and the forced
 * LogicalRule type at assignment, validation and save. It also returns an empty action list, so a
 * template intercept rule offers no additional actions.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using Serilog;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow.RuleSet;
using System.Xml.Serialization;
using TorveNor.Design.Flow;
using System.Security.Policy;
using TorveNor.Utilities;

namespace Decisions.FlowSets {
  public class FlowSetTemplateInterceptRule : FlowSetTemplateLogicalRuleBehavior
	{
		public override IContextProvider GetContextProvider(Rule rule) {      return new ReflectionContextProvider(rule);    }
		public override string GetUserMessage(Rule r)
		{
			return "Return 'True' to intercept this execution";
		}
		/// <summary>
		/// Unlike the non-template behavior, the base handler runs first here, and the rule type is
		/// corrected after it.
		/// </summary>
		public override void OnBehaviorAssigned(Rule r)
		{
			base.OnBehaviorAssigned(r);
			//Force behavior
			if (r.RuleType != RuleType.LogicalRule)
			{
				r.RuleType = RuleType.LogicalRule;
			}
		}

		public override ValidationIssue[] RunRuleValidation(Rule rule)
		{
			//Force behavior
			if (rule.RuleType != RuleType.LogicalRule)
			{
				rule.RuleType = RuleType.LogicalRule;
			}
			//Return standard messages
			return base.RunRuleValidation(rule);
		}

		/// <summary>
		/// On save this only reapplies the logical rule type; the base save handler is not called.
		/// </summary>
		public override void OnSave(ElementRegistration elementRegistration, Rule rule)
		{
			//Force rule type
			if (rule.RuleType != RuleType.LogicalRule)
			{
				rule.RuleType = RuleType.LogicalRule;
			}
    }

    /// <summary>
    /// An empty array, not null, so callers get a list with nothing in it.
    /// </summary>
    public override BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Rule rule)
		{
			return new BaseActionType[] {};
		}
  }
}
