using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// What a debug run of a flow, rule or matrix rule is started with: the element, its input
	/// data (given directly, from an inputs context, a sample or a unit test), the ids the run is
	/// tracked and shown under, and which debugger events it sends.
	/// </summary>
	[DataContract]
	public class DebugParameters
	{
		[DataMember]
		public string FlowOrRuleId { get; set; }

		[DataMember]
		public DataPair[] InputData { get; set; }

		[DataMember]
		public string InputsContextId { get; set; }

		[DataMember]
		public string SampleId { get; set; }

		[DataMember]
		public string UnitTestId { get; set; }

		/// <summary>
		/// The tracking id of the top-level run.
		/// </summary>
		[DataMember]
		public string TopTrackingId { get; set; }

		/// <summary>
		/// The id of the debug data node the run is shown under.
		/// </summary>
		[DataMember]
		public string DebuggingId { get; set; }

		[DataMember]
		public FlowDebugType FlowDebugType { get; set; }

		[DataMember]
		public bool SendFlowExecutionStateInstruction { get; set; }

		[DataMember]
		public bool SendShortInstructionEvents { get; set; }

		[DataMember]
		public bool SendFlowDataUpdateEvent { get; set; }

		[DataMember]
		public bool SendFlowPersistenceFolderEvent { get; set; }

		[DataMember]
		public bool SendRuleStepExecutingEvent { get; set; }

		[DataMember]
		public bool SendRuleStepExecutedEvent { get; set; }

		[DataMember]
		public bool SendRuleCompletedEvent { get; set; }

		[DataMember]
		public bool SendRuleExceptionEvent { get; set; }
	}
}
