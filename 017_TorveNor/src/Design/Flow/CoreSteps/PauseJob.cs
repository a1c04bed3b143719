/*
 * Scheduled job that resumes a paused flow step. It keeps the persisted flow and step tracking
 * IDs, and both Run and RunScheduledItem get the engine for that flow and report the step done
 * with a single "Resume" result.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ScheduledJob;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	public class PauseJob : IThreadJob
	{
		#region Properties
		[WritableValue]
		private string flowTrackingID;
		[WritableValue]
		private string stepTrackingID;
		public string FlowTrackingID
		{
			get { return this.flowTrackingID; }
			set { this.flowTrackingID = value; }
		}

		public string StepTrackingID
		{
			get { return this.stepTrackingID; }
			set { this.stepTrackingID = value; }
		}

		[WritableValue]

		#endregion


		public string Id { get; set; }

		/// <summary>
		/// Same body as RunScheduledItem, so either entry point resumes the step in the same way.
		/// </summary>
		public void Run()
		{
			FlowEngine.GetEngine(this.FlowTrackingID, true).Done(this.FlowTrackingID, this.StepTrackingID, new ResultData[]{new ResultData("Resume")});
		}

		public void RunScheduledItem()
		{
			FlowEngine.GetEngine(this.FlowTrackingID, true).Done(this.FlowTrackingID, this.StepTrackingID, new ResultData[]{new ResultData("Resume")});
		}

		public string ShortTypeName => "Pause Job";

		public bool IsHidden => true;
	}
}
