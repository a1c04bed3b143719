/*
 * Enumerates sync actions: add, update, remove and set permissions.
 */
namespace TorveNor.ServiceLayer.Services.ServerManagement.Sync
{
	public enum SyncType
	{
		Add,
		Update,
		Remove,
		SetPermissions
	}
}
