/*
 * Debug event that tells clients the folder a tracked flow persists to; the constructor rejects a
 * null or empty folder ID with ArgumentException.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	[DataContract]
	public class FlowPersistenceFolderEvent : FlowDebugEvent
	{
		public FlowPersistenceFolderEvent(string flowTrackingId, string folderId) : base(flowTrackingId)
		{
			if (string.IsNullOrEmpty(folderId))
				throw new ArgumentException("folderId cannot be null nor empty", nameof(folderId));

			this.FolderId = folderId;
		}

		[DataMember]
		public string FolderId { get; set; }
	}
}
