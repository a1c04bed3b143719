/*
 * Enumerates hosting states from starting through stopped, failed and disabled.
 */
namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	public enum HostingNotificationType
	{
		Starting,
		Started,
		Stopping,
		Stopped,
		Failed,
		Disabling,
		Disabled
	}
}
