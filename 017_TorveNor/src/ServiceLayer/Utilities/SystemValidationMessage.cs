/*
 * Client event that marks a change in system validation. It carries no data, so any two of them
 * can merge and merging has nothing to copy.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Utilities
{
	[DataContract]
	public class SystemValidationMessage : IPlatformEvent, IMergeableEvent
	{
		public static string SystemValidationChangedEventId = "SystemValidationChangedEvent";


		public bool CanMergeInto(IMergeableEvent ev)
		{
			return ev is SystemValidationMessage;
		}
		public void MergeInto(IMergeableEvent ev)
		{
		}
	}
}
