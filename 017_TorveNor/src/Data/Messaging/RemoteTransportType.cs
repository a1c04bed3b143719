/*
 * Remote transport choices for messaging: HTTP or TCP.
 */
namespace TorveNor.Data.Messaging
{
	public enum RemoteTransportType
	{
		Http,
		TCP
	}
}
