using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class NVelocityRawMergeStepTests
	{
		private readonly ServerFixture server;

		public NVelocityRawMergeStepTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The same raw merge step run again with other template text merges the new text.
		/// </summary>
		[Fact]
		public void ASecondRunMergesItsOwnTemplate()
		{
			Assert.Null(server.Failure);
			NVelocityRawMergeStep step = new NVelocityRawMergeStep();
			DataPair[] parameters = { new DataPair("name", "Ann") };
			step.Run(new StepStartData(new[] { new DataPair("Template", "Hello $name"), new DataPair("Parameters", parameters) }, null, null));
			ResultData result = step.Run(new StepStartData(new[] { new DataPair("Template", "Bye $name"), new DataPair("Parameters", parameters) }, null, null));
			Assert.Equal("Bye Ann", result["MergedString"]);
		}
	}
}
