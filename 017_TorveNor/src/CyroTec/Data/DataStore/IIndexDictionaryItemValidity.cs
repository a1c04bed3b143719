/*
 * Validity check for indexed items, answering Valid, Invalid or Remove.
 */
namespace CyroTec.Data.DataStore
{
	public interface IIndexDictionaryItemValidity
	{
		IndexDictionaryValidity IsValid( object o );
	}

	public enum IndexDictionaryValidity
	{
		Valid,
		Invalid,
		Remove
	}
}
