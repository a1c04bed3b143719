/*
 * Describes a record to be saved: its key, its named index values, and the requested current and
 * next storage state. The static ToByteArray packs index values in definition order, each followed
 * by a divider byte of 160. FromByteArray reverses that using each definition's Size, and
 * CreateKeyDef stores the packed form in KeyData.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyroTec.Data.DataStore
{
	[DataContract]
	public class DataStoreKey
	{
		private string key;
		private DataPair[] indexes;

		/// <summary>
		/// Defaults to Current, and nextState to Undefined, unless the full constructor is used.
		/// </summary>
		private StorageState? startingState = StorageState.Current;
		private StorageState nextState = StorageState.Undefined;
		private System.DateTime? nextStateTime;

		public DataStoreKey()
		{

		}

		public DataStoreKey(string key)
		{
			this.key = key;
		}

		public DataStoreKey(string key, DataPair[] indexes)
		{
			this.key = key;
			this.indexes = indexes;
		}

		public DataStoreKey(string key, DataPair[] indexes, StorageState? startingState, StorageState nextState, System.DateTime? nextStateTime)
		{
			this.key = key;
			this.indexes = indexes;
			this.nextStateTime = nextStateTime;
			this.nextState = nextState;
			this.startingState = startingState;
		}

		[DataMember]
		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		[DataMember]
		public DataPair[] Indexes
		{
			get { return this.indexes; }
			set { this.indexes = value; }
		}

		[DataMember]
		public System.DateTime? NextStateTime
		{
			get { return this.nextStateTime; }
			set { this.nextStateTime = value; }
		}

		[DataMember]
		public StorageState NextState
		{
			get { return this.nextState; }
			set { this.nextState = value; }
		}

		/// <summary>
		/// Not marked DataMember, so a data contract serializer leaves it out of the serialized
		/// data.
		/// </summary>
		public StorageState? StartingState
		{
			get { return this.startingState; }
			set { this.startingState = value; }
		}

        private static DataPair[] EMPTYDATAPAIR = new DataPair[0];
        /// <summary>
        /// Example with an int index (Size 4) then a bool index (Size 1): the packed data is 7
        /// bytes. The int is read from bytes 0 to 3, the divider at 4 is checked and skipped, and
        /// the bool is read at 5. Since 6 + 1 &gt;= 7, the loop ends with two pairs.
        /// </summary>
        public static DataPair[] FromByteArray(IDataStoreIndexDefinition[] definitions, byte[] data)
		{
			if (ArrayUtilities.IsEmpty(definitions))
				return EMPTYDATAPAIR;

			int pos = 0;

			List<DataPair> foundIndexes = new List<DataPair>();
			foreach (var indDef in definitions)
			{
				// Stop when the stored data holds no further full value
				if (pos + indDef.Size > data.Length)
					break;
				foundIndexes.Add(new DataPair(indDef.Name, indDef.FromByteArray(GetBytes(data, pos, indDef.Size))));
				pos += indDef.Size;
				// Bail if we're at the end
				if (pos + 1 >= data.Length)
					break;
				// Any other byte where a divider should be means the data does not line up with
				// the current definitions' sizes.
				if (data[pos] != 160)
				{
					throw new LoggedException("Index changed structure.");
				}
				// pass over divider
				pos += 1;
			}
			return foundIndexes.ToArray();
		}
		private static byte[] GetBytes(byte[] source, int pos, int count)
		{
			byte[] destination = new byte[count];
			System.Array.Copy(source, pos, destination, 0, count);
			return destination;

		}
		private static byte[] EMPTYBYTEARRAY = new byte[0];
		public static byte[] ToByteArray(IDataStoreIndexDefinition[] definitions, DataStoreKey dataStoreKey)
		{
			if (ArrayUtilities.IsEmpty(definitions))
				return EMPTYBYTEARRAY;

			List<byte> allData = new List<byte> { };

			// Loops over the supplied values, not the definitions. A key with fewer values than
			// definitions packs only that leading part, and FromByteArray then stops after it.
			for (var i = 0; i < (dataStoreKey.Indexes?.Length ?? 0); i++)
			{
				var def = definitions[i];
				var val = dataStoreKey.indexes[i];

				if (val.Name != def.Name)
					throw new LoggedException("Keys must be provided in the order of the defintions");

				allData.AddRange(def.ToByteArray(val.OutputValue));
				allData.Add(160);
			}
			
			return allData.ToArray();
		}

		public byte[] KeyData { get; private set; }

		internal void CreateKeyDef(IDataStoreIndexDefinition[] definitions, DataStoreKey dataStoreKey)
		{
			KeyData = ToByteArray(definitions, dataStoreKey);
		}

		public override string ToString()
		{
			return "Header " + key;
		}
    }
}
