/*
 * Base for typed secondary indexes. Each subclass keeps an in-memory index from a typed value to
 * record keys and answers match and range searches against it. It also converts values to and from
 * a fixed-size byte form, which DataStoreKey uses when packing index values.
 */
#nullable enable
using TorveNor.ServiceLayer.Services.ContextData;

namespace CyroTec.Data.DataStore
{
	public abstract class AbstractDataStoreIndexDefinition<T>: IDataStoreIndexDefinition
	{
		protected AbstractDataStoreIndexDefinition(string name, bool isUnique)
		{
			_name = name;
			_isUnique = isUnique;
		}

		string _name;
		public string Name { get => _name; set => _name = value; }

		bool _isUnique;
		public bool IsUnique { get => _isUnique; set => _isUnique = value; }

		/// <summary>
		/// Number of bytes ToByteArray is expected to produce. DataStoreKey.FromByteArray reads
		/// exactly this many bytes per index.
		/// </summary>
		public abstract int Size { get;  }

		T? _value;
		public T? Value => _value;

		public abstract void AddToIndex(object indexKey, string value);
		public abstract void RemoveFromIndex(string key);
		public abstract string[] Search(object indexValue, int maxNumber = -1);
		public abstract string[] SearchBetween(object bottomValue, object topValue, int maxNumber = -1);
		public abstract string[] SearchGreaterThan(object indexValue, int maxNumber = -1);
		public abstract string[] SearchLessThan(object indexValue, int maxNumber = -1);
		public abstract object FromByteArray(byte[] bytes);
		public abstract byte[] ToByteArray(object value);
        public abstract void SetValidityChecker(IIndexDictionaryItemValidity checker);
        
    }
}
