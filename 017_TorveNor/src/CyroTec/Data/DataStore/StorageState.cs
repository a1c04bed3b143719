/*
 * Storage states of an item, from current or writing to undefined.
 */
namespace CyroTec.Data.DataStore
{
	public enum StorageState
	{
		Current,
		Writing,
		Deleted,
		Locked,
		Undefined
	}
}
