/*
 * Truth-table behavior whose context blends rule reflection with FirstTrueOutcomeData. That
 * wrapper exposes the first-match run setting stored in the rule's extra data.
 */
using TorveNor.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace Decisions.FlowSets
{
	public class FlowSetTruthTableBehavior : FlowSetDataReturnRuleBehavior, ITruthTableBehavior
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

	public class FirstTrueOutcomeData
	{
		private Rule r;
		public FirstTrueOutcomeData(Rule r)
		{
			this.r = r;
		}

		[PropertyClassification(0, "Return First Match", new string[] { "Run Settings" })]
		public bool ReturnFirstTrueResult
		{
			get
			{
				// Reads false when no FirstTrueReturn entry exists, so the typed read only runs on
				// a present value. The setter writes under the same key.
				return r.GetExtraData("FirstTrueReturn") != null && r.GetExtraData<bool>("FirstTrueReturn");
			}
			set
			{
				r.SetExtraData("FirstTrueReturn", value);
			}
		}
	}
}
