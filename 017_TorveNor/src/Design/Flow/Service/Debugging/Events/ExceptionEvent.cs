/*
 * Carries the details of an exception raised by a flow step to debugging clients. It holds the
 * step id plus the exception's message, type name and stack trace as plain strings, all serialized
 * as data members. The empty constructor leaves every member null.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	/// <summary>
	/// Sent when a step of a debugged flow raised an exception.
	/// </summary>
	[DataContract]
	public class ExceptionEvent : FlowDebugEvent
	{
		public ExceptionEvent()
		{
		}

		public ExceptionEvent(string flowTrackingID, string flowStepId, string exceptionMessage, string exceptionType, string exceptionStackTrace)
			: base(flowTrackingID)
		{
			this.FlowStepId = flowStepId;
			this.ExceptionMessage = exceptionMessage;
			this.ExceptionType = exceptionType;
			this.ExceptionStackTrace = exceptionStackTrace;
		}

		[DataMember]
		public string FlowStepId { get; set; }

		[DataMember]
		public string ExceptionMessage { get; set; }

		[DataMember]
		public string ExceptionType { get; set; }

		[DataMember]
		public string ExceptionStackTrace { get; set; }
	}
}
