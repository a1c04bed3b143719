/*
 * An abstract base for asynchronous steps that wait: Start queues a WaitStepThreadJob holding this
 * step and its start data on the "WaitQueue", due one check interval after the current time.
 * Subclasses supply IsComplete and InputData, and every such step offers two outcomes, "Complete"
 * and "Ended in Error".
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Base for steps that wait and periodically check whether they are complete.
	/// </summary>
	[ShapeImageAndColorProvider(null, "flow step images|system.svg")]
	[Writable]
	public abstract class BaseWaitStep : BaseFlowAwareStep, IAsyncStep, IDataConsumer
	{
		/// <summary>
		/// Defaults to five seconds (hours, minutes, seconds) and is read back through
		/// TimeBetweenChecks.
		/// </summary>
		[WritableValue]
		TimeSpan timeBetweenChecks = new TimeSpan(0, 0, 5);
		public abstract RunResult IsComplete(StepStartData data);
		public abstract DataDescription[] InputData { get; }

		public void Start(StepStartData data)
		{
            ThreadJobService.AddToQueue(DateUtilities.Now().Add(this.timeBetweenChecks), new WaitStepThreadJob(this, data), "WaitQueue");
		}

		public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
		{
			new OutcomeScenarioData("Complete"),
			new OutcomeScenarioData("Ended in Error")
		};

        public TimeSpan TimeBetweenChecks => this.timeBetweenChecks;
	}
}
