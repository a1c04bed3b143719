/*
 * Ways to fetch a message; each Description gives its display label, such as "Get and Remove".
 */
using System.ComponentModel;

namespace TorveNor.Data.Messaging
{
	public enum MessageFetchType
	{
		[Description("Lease")] LockMessage,
		[Description("Lease w/ Expire")] LockMessageWithAutoUnlock,
		[Description("Get")] PeekMessage,
		[Description("Get and Remove")] PopMessage
	}
}
