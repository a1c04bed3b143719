/*
 * Unit-test rule behavior that users may set, which shows missing values.
 */
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Design.Flow
{
	public class MissingOnlyOnFalseBehavior : DefaultRuleBehavior
	{
		public override string Name => "Missing Only On False Rule";
		public override string Category => "Unit Tests";
		public override string GetDescription() => "Unit Tests. Used to test Evaluate Missing Policy.";
		public override bool IsUserSettable => true;
		public override bool ShowMissing => true;
		/// <summary>
		/// Missing inputs are set to change the rule outcome, the policy these tests exercise.
		/// </summary>
		public override EvaluateMissing EvaluteMissingPolicy => EvaluateMissing.ChangesRuleOutcome;
	}
}
