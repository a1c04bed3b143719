/*
 * Client event asking for a property grid refresh for one context; ContextId alone decides whether
 * it merges or squashes.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Properties;

[DataContract]
public class RefreshPropertyGridEvent : IPlatformEvent, IMergeableEvent, ISquashableEvent
{
	public RefreshPropertyGridEvent()
	{
	}
	public RefreshPropertyGridEvent(string contextId)
	{
		ContextId = contextId;
	}
	[DataMember]
	public string ContextId { get; set; }
	public bool CanMergeInto(IMergeableEvent ev)
	{
		return ev is RefreshPropertyGridEvent d && ContextId == d.ContextId;
	}

	/// <summary>
	/// Nothing is copied, since CanMergeInto accepts only a refresh with the same ContextId, its
	/// sole data.
	/// </summary>
	public void MergeInto(IMergeableEvent ev)
	{
	}

	/// <summary>
	/// Only node-changed notifications for the same context qualify.
	/// </summary>
	public bool CanSquash(ISquashableEvent ev)
	{
		return ev is ContextProviderNodeChangedNotification d && ContextId == d.ContextId;
	}

	public void Squash(ISquashableEvent ev)
	{
	}
}
