/*
 * Transaction that changes one record's current storage state and can also schedule a next state
 * for a given time.
 */
using System;

namespace CyroTec.Data.DataStore
{
	public class SetStorageState<T> : AbstractWaitDataStoreTransaction<T>
	{
		private string key;
		private StorageState? state;
		private StorageState? nextState;
		private DateTime? nextStateTime;

		public SetStorageState(string key, StorageState? state)
		{
			this.key = key;
			this.state = state;
		}

		public SetStorageState(string key, StorageState? state, StorageState? nextState, DateTime? nextStateTime)
		{
			this.key = key;
			this.state = state;
			this.nextState = nextState;
			this.nextStateTime = nextStateTime;
		}

		public override void Apply(DataStore<T> store)
		{
			// When a current state is given, a missing next state is sent as Undefined. Without a
			// current state, the next state is passed as is, which may be null.
			if(state.HasValue)
            {
				store.SetCurrentAndFutureStorageStateInternal(key,
					state,
					nextState ?? StorageState.Undefined,
					nextStateTime,
					false);
            }
            else
            {
				store.SetCurrentAndFutureStorageStateInternal(key,
					state,
					nextState,
					nextStateTime,
					false);
			}
		}
	}
}
