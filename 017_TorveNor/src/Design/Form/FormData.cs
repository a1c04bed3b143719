/*
 * Data contracts used around a form run: the ids needed to start a form, the ids and flag needed
 * to close it, and the event lists returned to the caller, optionally with one result value.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form
{
	[DataContract]
	public class EventsReturn
	{
		public EventsReturn() { }

		public EventsReturn(DataPair[] dataPair) : this()
		{
			this.Events = dataPair;
		}

		[DataMember]
		public DataPair[] Events { get; set; }
	}

	[DataContract]
	public sealed class EventsAndDataReturn : EventsReturn
	{
		[DataMember]
		public DataPair Value { get; set; }

		public void SetResult(object result)
		{
			// A null result leaves Value null instead of wrapping null in a pair. Otherwise the
			// pair is always named "result".
			Value = result != null ? new DataPair("result", result) : null;
		}

		/// <summary>
		/// Lets callers unpack both members at once, as in var (events, value) = ret.
		/// </summary>
		public void Deconstruct(out DataPair[] events, out DataPair value)
		{
			events = Events;
			value = Value;
		}
	}

	[DataContract]
	public class FormExecutionData
	{
		[DataMember]
		public string FormId { get; set; }
		[DataMember]
		public string InputFlowId { get; set; }
		[DataMember]
		public string OutputFlowId { get; set; }
		[DataMember]
		public string CurrentFolderId { get; set; }
		[DataMember]
		public string PageContextid { get; set; }
	}

	[DataContract]
	public class FormCloseData
	{
		[DataMember]
		public string PageContextid { get; set; }
		[DataMember]
		public string FlowTrackingId { get; set; }
		[DataMember]
		public string StepTrackingId { get; set; }
		[DataMember]
		public bool KeepFormSessionTemporary { get; set; }
	}
}
