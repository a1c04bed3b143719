/*
 * Index on decimal values held in an IndexDictionary but packed as an 8-byte double, so the byte
 * form is approximate.
 */
#nullable enable
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Text;

namespace CyroTec.Data.DataStore
{
	public class DecimalDataStoreIndexDefinition : AbstractDataStoreIndexDefinition<decimal>
	{
		public DecimalDataStoreIndexDefinition(string name, bool isUnique)
			: base(name, isUnique)
		{
			_indexDictionary = new IndexDictionary<decimal, string>(IsUnique);
        }

		/// <summary>
		/// 8 because the stored form is a double, not the 16 bytes of a decimal.
		/// </summary>
		public override int Size => 8;
		IndexDictionary<decimal, string> _indexDictionary;

		public override void AddToIndex(object indexKey, string value)
		{
			// The key must be a boxed decimal; a boxed double or int fails this unboxing cast.
			_indexDictionary.AddToIndex((decimal)indexKey, value);
		}

		public override void RemoveFromIndex(string key)
		{
			_indexDictionary.RemoveFromIndex(key);
		}

		public override string[] Search(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.Search((decimal)indexValue, maxNumber);
        }

		public override string[] SearchBetween(object bottomValue, object topValue, int maxNumber = -1)
		{
			return _indexDictionary.SearchBetween((decimal)bottomValue, (decimal)topValue, maxNumber);
        }

		public override string[] SearchGreaterThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.GreaterThan((decimal)indexValue, maxNumber);
        }

		public override string[] SearchLessThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.LessThan((decimal)indexValue, maxNumber);
        }

		/// <summary>
		/// Returns a decimal, so callers get the same boxed type as the
		/// dictionary key type.
		/// </summary>
		public override object FromByteArray(byte[] bytes)
		{
			// A decimal with more significant digits than a double holds, such as
			// 0.1234567890123456789m, comes back rounded after a pack and unpack.
			return (decimal)BitConverter.ToDouble(bytes, 0);
		}

		/// <summary>
		/// The value may be a boxed decimal or double; it is converted to double
		/// for storage.
		/// </summary>
		public override byte[] ToByteArray(object value)
		{
			return BitConverter.GetBytes(Convert.ToDouble(value));
		}
        public override void SetValidityChecker(IIndexDictionaryItemValidity checker)
        {
			_indexDictionary.ValidityChecker = checker;
        }
    }
}
