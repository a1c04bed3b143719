/*
 * Typed store transaction: the store is passed to OnAdding and Apply, while a wait event, flags
 * and an Exception report progress.
 */
using System.Threading;

namespace CyroTec.Data.DataStore
{
	public interface IDataStoreTransaction<T>
	{
		ManualResetEvent GetWaitEvent( bool onlyIfExists = false );
		void Apply( DataStore<T> store );

		bool IsComplete { get; set; }
		System.Exception Exception { get; set; }
		bool IsWaiting { get; set; }

		void OnAdding( DataStore<T> store );
	}
}
