/*
 * Index on int values, kept in an IndexDictionary and packed as 4 bytes.
 */
#nullable enable
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Text;

namespace CyroTec.Data.DataStore
{
	public class IntDataStoreIndexDefinition : AbstractDataStoreIndexDefinition<int>
	{
		public IntDataStoreIndexDefinition(string name, bool isUnique)
			: base(name, isUnique)
		{
			// Uses IsUnique, which the base constructor has already set.
			_indexDictionary = new IndexDictionary<int, string>(IsUnique);
		}

		public override int Size => 4;

		IndexDictionary<int, string> _indexDictionary;
		public override void AddToIndex(object indexKey, string value)
		{
			// Unboxing needs an exact boxed int; a boxed long or short throws
			// InvalidCastException.
			_indexDictionary.AddToIndex((int)indexKey, value);
        }

		public override void RemoveFromIndex(string key)
		{
			_indexDictionary.RemoveFromIndex(key);
		}

		public override string[] Search(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.Search((int)indexValue, maxNumber);
        }

		public override string[] SearchBetween(object bottomValue, object topValue, int maxNumber = -1)
		{
			return _indexDictionary.SearchBetween((int)bottomValue, (int)topValue, maxNumber);
        }

		public override string[] SearchGreaterThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.GreaterThan((int)indexValue, maxNumber);
        }

		public override string[] SearchLessThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.LessThan((int)indexValue, maxNumber);
        }

		public override object FromByteArray(byte[] bytes)
		{
			// Reads the first 4 bytes in machine byte order. Extra bytes in a longer array are
			// ignored, and a shorter array throws.
			return BitConverter.ToInt32(bytes, 0);
		}

		public override byte[] ToByteArray(object value)
		{
			// Always returns 4 bytes, matching Size, so DataStoreKey steps over it exactly.
			return BitConverter.GetBytes((int)value);
		}

        public override void SetValidityChecker(IIndexDictionaryItemValidity checker)
        {
			_indexDictionary.ValidityChecker = checker;
        }
    }
}
