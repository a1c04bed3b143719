/*
 * Refresh event that never merges into another event and throws if asked to, though matrix rule
 * events can merge into it.
 */
using System;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit
{
	[DataContract]
	public sealed class MatrixRuleRefreshEvent : IMergeableEvent
	{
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
