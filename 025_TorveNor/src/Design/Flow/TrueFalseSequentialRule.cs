/*
 * Narrows a sequential rule to exactly two outcomes, True and False, and sets ConstrainFlowOutputs
 * to true.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	public class TrueFalseSequentialRule : SequentialRuleFlowBehavior
	{
		public override string Name
		{
			get
			{
				return "Sequential Rule [True/False]";
			}
		}

		public override string GetUserMessage(Flow f)
		{
			return "Sequential Rules should take in values and result in either a true or false result";
		}

		public override bool ConstrainFlowOutputs
		{
			get
			{
				return true;
			}
		}

		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				// A new array is built on every access, so callers that change the returned
				// outcomes do not affect later calls.
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("True"),
					new OutcomeScenarioData("False")
				};
			}
		}

		public override string CreateGalleryImage => "behavior icons|rule-sequential-true-false.svg";
	}
}
