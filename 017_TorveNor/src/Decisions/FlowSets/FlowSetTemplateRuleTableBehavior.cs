/*
 * Adds rule-table setup to the template truth-table behavior. After the base assignment it creates
 * the default rule-table configuration, and after the base load, which syncs outputs, it refreshes
 * the headers.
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
	class FlowSetTemplateRuleTableBehavior : FlowSetTemplateTruthTableBehavior, IRuleTableBehavior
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
