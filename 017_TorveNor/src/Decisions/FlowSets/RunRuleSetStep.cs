/*
 * Registers a "Run Rule Set" step under Designer Entities, Rules that adds no members and takes
 * all of its behavior from RunFlowSetStep.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.RuleSet;

namespace Decisions.FlowSets
{
	[Writable]
	[AutoRegisterStep("Run Rule Set", "Designer Entities", "Rules")]
	public class RunRuleSetStep: RunFlowSetStep
	{
	}
}
