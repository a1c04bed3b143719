/*
 * Shared base for operations run against a DataStore through Apply, holding completion, error and
 * waiting flags plus an optional wait handle.
 */
using CyroTec.Data.DataStore;
using System;
using System.Threading;

namespace CyroTec.Data.DataStore
{
    public abstract class AbstractDataStoreTransaction<T> : IDataStoreTransaction<T>
	{
		ManualResetEvent resetEvent;

		public abstract void Apply(DataStore<T> store);

        /// <summary>
        /// Creates an unsignaled event on the first call. With onlyIfExists true it never creates
        /// one and returns null if none exists yet.
        /// </summary>
        public ManualResetEvent GetWaitEvent(bool onlyIfExists=false)
        {
            if (resetEvent == null && ! onlyIfExists)
				resetEvent = new ManualResetEvent(false);
			return resetEvent;
        }

		public bool IsComplete { get; set; }
		public Exception Exception { get; set; }

		public bool IsWaiting { get; set; }

        public virtual void OnAdding(DataStore<T> store)
        {
            
        }
    }
}
