/*
 * Builds a debug event that snapshots a flow's users, portal and folder locations, state, progress
 * and timing for debug clients. The constructor loads FlowConstantData for the tracking ID and
 * copies each value into a data member, so the event keeps the values as they were when it was
 * created. It implements IMergeableEvent but refuses every merge.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	[DataContract]
	public class FlowDataUpdateEvent : FlowDebugEvent, IMergeableEvent
	{
		public FlowDataUpdateEvent(string flowTrackingID) : base(flowTrackingID)
		{
			var data = new FlowConstantData(flowTrackingID);

			this.InitiatingUserEmail = data.InitiatingUserEmail;
			this.InitiatingUserId = data.InitiatingUserId;
			this.InitiatingUserHomeFolder = data.InitiatingUserHomeFolder;
			this.CurrentUserEmail = data.CurrentUserEmail;
			this.CurrentUserId = data.CurrentUserId;
			this.CurrentUserHomeFolder = data.CurrentUserHomeFolder;
			this.BaseUrlToPortal = data.BaseUrlToPortal;
			this.UrlToFolder = data.UrlToFolder;
			this.FolderId = data.FolderId;
			this.State = data.State;
			this.PercentComplete = data.PercentComplete;
			// DateTime.MinValue marks an unset time in the source data, and it is sent as null so
			// that a missing start or end does not show as year 1.
			this.StartTime = ( data.StartTime == DateTime.MinValue ) ? default(DateTime?) : data.StartTime;
			this.EndTime = ( data.EndTime == DateTime.MinValue ) ? default(DateTime?) : data.EndTime;
			this.IsStudio = data.IsStudio;
		}

		[DataMember]
		public string InitiatingUserEmail { get; set; }

		[DataMember]
		public string InitiatingUserId{ get; set; }

		[DataMember]
		public string InitiatingUserHomeFolder{ get; set; }

		[DataMember]
		public string CurrentUserEmail{ get; set; }

		[DataMember]
		public string CurrentUserId{ get; set; }

		[DataMember]
		public bool IsStudio { get; set; }

		[DataMember]
		public string CurrentUserHomeFolder{ get; set; }

		[DataMember]
		public string BaseUrlToPortal{ get; set; }

		[DataMember]
		public string UrlToFolder{ get; set; }

		[DataMember]
		public string FolderId{ get; set; }

		[DataMember]
		public string State{ get; set; }

		[DataMember]
		public int PercentComplete{ get; set; }

		[DataMember]
		public DateTime? StartTime{ get; set; }

		[DataMember]
		public DateTime? EndTime{ get; set; }

		/// <summary>
		/// Always false, so each update is kept as its own event; MergeInto throws
		/// NotSupportedException for any argument.
		/// </summary>
		public bool CanMergeInto(IMergeableEvent ev)
		{
			return false;
		}

		public void MergeInto(IMergeableEvent ev)
		{
			throw new NotSupportedException();
		}
	}
}
