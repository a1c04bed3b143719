/*
 * Marks template data-return rules as truth tables. It gives them a context that blends reflection
 * over the rule with the first-match settings that FirstTrueOutcomeData stores on the rule.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.RuleSet;

namespace Decisions.FlowSets
{
	public class FlowSetTemplateTruthTableBehavior : FlowSetTemplateDataReturnRuleBehavior, ITruthTableBehavior
	{
		public override IContextProvider GetContextProvider(Rule rule)
		{
			ReflectionContextProvider typeInfo = new ReflectionContextProvider(rule);
			BlenderContextProvider blend = new BlenderContextProvider();
			blend.AddProvider(typeInfo);
			blend.AddProvider(new ReflectionContextProvider(new FirstTrueOutcomeData(rule)));
			return blend;
		}

	}
}
