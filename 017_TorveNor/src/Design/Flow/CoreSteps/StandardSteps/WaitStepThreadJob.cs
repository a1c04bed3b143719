using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// One completion check of a wait step. While the step is still in progress the check queues
	/// the next one after the step's interval; otherwise it ends the step on "Complete" or
	/// "Ended in Error".
	/// </summary>
	[Writable]
	public class WaitStepThreadJob : IThreadJob
	{
		[WritableValue]
		private BaseWaitStep step;

		[WritableValue]
		private StepStartData data;

		public WaitStepThreadJob() { }

		public WaitStepThreadJob(BaseWaitStep step, StepStartData data)
		{
			this.step = step;
			this.data = data;
		}

		public string Id
		{
			get { return data.FlowTrackingID + "-" + data.StepTrackingID; }
		}

		public void Run()
		{
			switch (step.IsComplete(data))
			{
				case RunResult.InProgress:
					ThreadJobService.AddToQueue(DateUtilities.Now().Add(step.TimeBetweenChecks), new WaitStepThreadJob(step, data), "WaitQueue");
					break;
				case RunResult.Done:
					FlowEngine.GetEngine(data.FlowTrackingID).Done(data.FlowTrackingID, data.StepTrackingID, new ResultData("Complete"));
					break;
				case RunResult.Error:
					FlowEngine.GetEngine(data.FlowTrackingID).Done(data.FlowTrackingID, data.StepTrackingID, new ResultData("Ended in Error"));
					break;
			}
		}
	}
}
