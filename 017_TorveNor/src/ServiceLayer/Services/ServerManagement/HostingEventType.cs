/*
 * Enumerates before and after events for creating, deleting, starting, stopping and moving an
 * instance.
 */
namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	public enum HostingEventType
	{
		InstanceBeforeCreated,
		InstanceAfterCreated,
		InstanceBeforeDeleted,
		InstanceAfterDeleted,
		InstanceBeforeStarted,
		InstanceAfterStarted,
		InstanceBeforeStopped,
		InstanceAfterStopped,
		InstanceBeforeMoved,
		InstanceAfterMoved
	}
}
