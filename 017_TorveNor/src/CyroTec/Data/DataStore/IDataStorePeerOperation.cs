/*
 * An operation a peer applies to an AbstractDataStore through Apply.
 */
namespace CyroTec.Data.DataStore
{
	public interface IDataStorePeerOperation
	{
		void Apply( AbstractDataStore dataStore );
	}
}
