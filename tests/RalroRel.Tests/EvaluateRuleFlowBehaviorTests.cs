using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.StepImplementations;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class EvaluateRuleFlowBehaviorTests
	{
		private readonly ServerFixture server;

		public EvaluateRuleFlowBehaviorTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A flow made a rule evaluation flow ends with the one true/false value its rule step reads:
		/// each end step outputs a Boolean "Result".
		/// </summary>
		[Fact]
		public void EndStepsOutputOneBoolean()
		{
			Assert.Null(server.Failure);
			Flow flow = new Flow("Evaluate");
			FlowStep end = new FlowStep(new EndStep { OutcomeName = "Done" });
			flow.AddStep(end);
			flow.SetFlowBehaviorType(typeof(EvaluateRuleFlowBehavior));
			var output = Assert.Single(end.GetStep<EndStep>().InputData);
			Assert.Equal("Result", output.Name);
			Assert.Equal("Boolean", output.Type.Name);
		}
	}
}
