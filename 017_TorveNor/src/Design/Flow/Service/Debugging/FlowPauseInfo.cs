using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// Where a debugged run is paused: the step of which flow run, and the id of the context that
	/// holds its flow data until the run resumes.
	/// </summary>
	[DataContract]
	public class FlowPauseInfo
	{
		[DataMember]
		public string FlowId { get; set; }

		[DataMember]
		public string FlowTrackingId { get; set; }

		[DataMember]
		public string FlowStepId { get; set; }

		[DataMember]
		public string StepTrackingId { get; set; }

		[DataMember]
		public string FlowStateDataContextId { get; set; }
	}
}
