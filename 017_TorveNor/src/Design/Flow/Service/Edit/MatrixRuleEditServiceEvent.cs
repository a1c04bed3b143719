/*
 * Client event that carries a matrix rule edit session; merging it into another event of the same
 * type replaces that event's session with this one, so the later session wins.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service.Edit
{
	[DataContract]
	public sealed class MatrixRuleEditServiceEvent : IMergeableEvent
	{
		#region Data Members

		[DataMember]
		public MatrixRuleEditSession EditSessionInfo { get; set; }
		#endregion

		#region ILocalPlatformEvent implementation

		public bool CanMergeInto(IMergeableEvent ev)
		{
			return ev is MatrixRuleEditServiceEvent;
		}

		public void MergeInto(IMergeableEvent rawEvent)
		{
			var ev = (MatrixRuleEditServiceEvent)rawEvent;
			// The target's session is overwritten rather than combined, even when this event's
			// session is null.
			ev.EditSessionInfo = this.EditSessionInfo;
		}

		#endregion
	}
}
