/*
 * Interception rule behavior for flow set rules that return data: the user is told to return
 * 'True' to intercept the execution. Rule context comes from reflection over the rule, actions are
 * switched off, and input data stays editable. The rule type is forced to LogicalRule at three
 * points (assignment, validation and save), so whichever entry point touches the rule, it ends up
 * logical.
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

namespace Decisions.FlowSets
{
	public class FlowSetInterceptorRule : FlowSetDataReturnRuleBehavior
	{
		public override IContextProvider GetContextProvider(Rule rule)
		{
			return new ReflectionContextProvider(rule);
		}

		public override string GetUserMessage(Rule r)
		{
			return "Return 'True' to intercept this execution";
		}

		public override bool CanAllowActions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// AllowActions is cleared before the base handler runs, to match CanAllowActions returning
		/// false.
		/// </summary>
		public override void OnBehaviorAssigned(Rule r)
		{
			r.AllowActions = false;
			base.OnBehaviorAssigned(r);

			//Force rule type
			if (r.RuleType != RuleType.LogicalRule) {
				r.RuleType = RuleType.LogicalRule;
			}
		}

		public override bool AllowUserToEditRuleInputData
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Validation corrects the rule type before the base checks run, so those checks see a
		/// logical rule.
		/// </summary>
		public override ValidationIssue[] RunRuleValidation(Rule rule)
		{
			//Force rule type
			if (rule.RuleType != RuleType.LogicalRule) {
				rule.RuleType = RuleType.LogicalRule;
			}

			//Return standard messages
			return base.RunRuleValidation(rule);
		}

		/// <summary>
		/// On save the only work is to reapply the logical rule type, so a stored rule stays
		/// logical even if its type changed after validation.
		/// </summary>
		public override void OnSave(ElementRegistration elementRegistration, Rule rule)
		{
		//Force rule type
			if (rule.RuleType != RuleType.LogicalRule) {
				rule.RuleType = RuleType.LogicalRule;
			}
      }
  }
}
