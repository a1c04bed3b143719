/*
 * Index on long values, kept in an IndexDictionary and packed as 8 bytes in machine byte order.
 */
#nullable enable
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Text;

namespace CyroTec.Data.DataStore
{
	public class LongDataStoreIndexDefinition : AbstractDataStoreIndexDefinition<long>
	{
		public LongDataStoreIndexDefinition(string name, bool isUnique)
			: base(name, isUnique)
		{
			// Uses IsUnique, which the base constructor has already set.
			_indexDictionary = new IndexDictionary<long, string>(IsUnique);
        }

		public override int Size => 8;

		IndexDictionary<long, string> _indexDictionary;
		public override void AddToIndex(object indexKey, string value)
		{
			// The key must be a boxed long; a boxed int is not converted, and the cast throws.
			_indexDictionary.AddToIndex((long)indexKey, value);
        }

		public override void RemoveFromIndex(string key)
		{
			_indexDictionary.RemoveFromIndex(key);
		}

		public override string[] Search(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.Search((long)indexValue, maxNumber);
        }

		public override string[] SearchBetween(object bottomValue, object topValue, int maxNumber = -1)
		{
			return _indexDictionary.SearchBetween((long)bottomValue, (long)topValue, maxNumber);
        }

		public override string[] SearchGreaterThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.GreaterThan((long)indexValue, maxNumber);
        }

		public override string[] SearchLessThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.LessThan((long)indexValue, maxNumber);
        }

		public override object FromByteArray(byte[] bytes)
		{
			// Reads only the first 8 bytes; fewer than 8 makes BitConverter throw.
			return BitConverter.ToInt64(bytes, 0);
		}

		public override byte[] ToByteArray(object value)
		{
			// Always returns 8 bytes, matching Size. The value must likewise be a boxed long.
			return BitConverter.GetBytes((long)value);
		}
        public override void SetValidityChecker(IIndexDictionaryItemValidity checker)
        {
			_indexDictionary.ValidityChecker = checker;
        }
    }
}
