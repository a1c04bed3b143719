using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	/// <summary>
	/// Base class of the events a debugged flow run sends; each names the run it is about.
	/// </summary>
	[DataContract]
	public class FlowDebugEvent : IPlatformEvent, ILocalPlatformEvent
	{
		[DataMember]
		public DateTime EventTime { get; set; }

		[DataMember]
		public string FlowTrackingID { get; set; }

		/// <summary>
		/// Public parameterless constructor, kept for serialization; it stamps the event time.
		/// </summary>
		public FlowDebugEvent()
		{
			this.EventTime = DateUtilities.Now();
		}

		public FlowDebugEvent(string flowTrackingID)
			: this()
		{
			this.FlowTrackingID = flowTrackingID;
		}
	}
}
