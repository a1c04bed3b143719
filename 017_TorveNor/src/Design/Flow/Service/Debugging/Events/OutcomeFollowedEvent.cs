using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	/// <summary>
	/// Sent when a step of a debugged flow followed its outcomes; each outcome carries its data as
	/// text.
	/// </summary>
	[DataContract]
	public class OutcomeFollowedEvent : FlowDebugEvent
	{
		public OutcomeFollowedEvent()
		{
		}

		public OutcomeFollowedEvent(string flowTrackingID, string flowStepId, Outcome[] outcomes)
			: base(flowTrackingID)
		{
			this.FlowStepId = flowStepId;
			this.Outcomes = outcomes;
		}

		[DataMember]
		public string FlowStepId { get; set; }

		[DataMember]
		public Outcome[] Outcomes { get; set; }

		/// <summary>
		/// The data of a result as "name = value" pairs joined with ", ".
		/// </summary>
		internal static string GetResultDataString(ResultData result)
		{
			DataPair[] data = result.ToDataPairs() ?? new DataPair[0];
			return string.Join(", ", data.Where(d => d != null).Select(d => d.Name + " = " + (d.OutputValue == null ? "null" : d.OutputValue.ToString())));
		}
	}
}
