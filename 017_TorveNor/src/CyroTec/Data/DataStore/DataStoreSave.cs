/*
 * Saves one value under a DataStoreKey. OnAdding registers it as pending, serializes it and packs
 * the index bytes, and Apply then writes those prepared bytes through StoreInternal.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;

namespace CyroTec.Data.DataStore
{
	public class DataStoreSave<T> : AbstractDataStoreTransaction<T>
	{
		DataStoreKey header;
		T data;
		byte[] dataValue;

		public DataStoreSave(DataStoreKey header, T data)
		{
			if (string.IsNullOrEmpty(header.Key))
				throw new LoggedException("Key is required");

			this.header = header;
			this.data = data;
		}

        public override void Apply(DataStore<T> store)
        {
			// Relies on OnAdding having run first; otherwise dataValue is still null here.
			store.StoreInternal(header, data, dataValue, false);

		}

        public override void OnAdding(DataStore<T> store)
        {
			base.OnAdding(store);
			store.AddPending(header.Key, data);
			dataValue = store.Serializer.GetData(data);

			header.CreateKeyDef(store.IndexDefinitions, header);
        }
    }
}
