/*
 * Blocks the flow for a configured number of seconds, 10 by default, and then continues through
 * its single "Resume" outcome.
 */
using System;
using System.Threading;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;


namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	[ShapeImageAndColorProvider(null, "flow step images|pause.svg")]
	[AutoRegisterStep("Delay Next Step", "Flow Management")]
	public class DelayFlowStep: BaseFlowAwareStep, ISyncStep
	{
		#region Properties
		[WritableValue]
		private int numberOfSeconds = 10;

		public override OutcomeScenarioData[] OutcomeScenarios => new[] { new OutcomeScenarioData("Resume") };

		/// <summary>
		/// Thread.Sleep holds the calling thread for the whole wait; a negative seconds value makes
		/// Thread.Sleep throw.
		/// </summary>
		public ResultData Run(StepStartData data)
		{
			Thread.Sleep(TimeSpan.FromSeconds(this.numberOfSeconds));

			return new ResultData("Resume");
		}


		public int NumberOfSeconds
		{
			get { return this.numberOfSeconds; }
			set { this.numberOfSeconds = value; }
		}

		#endregion
	}
}
