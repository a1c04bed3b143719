/*
 * Adds rule-table setup to the flow-set truth-table behavior. On assignment it builds a default
 * rule-table configuration after the base setup, and on load it refreshes the headers after the
 * base load has run.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
	class FlowSetRuleTableBehavior : FlowSetTruthTableBehavior, IRuleTableBehavior
	{
		public override void OnBehaviorAssigned(Rule rule)
		{
			base.OnBehaviorAssigned(rule);
			IRuleTableBehavior.CreateDefaultConfiguration(rule);
		}

		public override void OnLoaded(Rule rule)
		{
			base.OnLoaded(rule);
			IRuleTableBehavior.UpdateHeaders(rule);
		}

	}
}
