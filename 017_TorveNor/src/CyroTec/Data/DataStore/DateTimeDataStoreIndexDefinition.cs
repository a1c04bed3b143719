/*
 * Index on full DateTime values, kept in an IndexDictionary and packed as the 8-byte tick count
 * with the time of day included.
 */
#nullable enable
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Text;

namespace CyroTec.Data.DataStore
{
	public class DateTimeDataStoreIndexDefinition : AbstractDataStoreIndexDefinition<DateTime>
	{
		public DateTimeDataStoreIndexDefinition(string name, bool isUnique)
			: base(name, isUnique)
		{
			// Uses IsUnique, which the base constructor has already set.
			_indexDictionary = new IndexDictionary<DateTime, string>(IsUnique);
        }

		/// <summary>
		/// Matches the 8 bytes of a long tick count.
		/// </summary>
		public override int Size => 8;
		IndexDictionary<DateTime, string> _indexDictionary;


		public override void AddToIndex(object indexKey, string value)
		{
			_indexDictionary.AddToIndex((DateTime)indexKey, value);
        }

		public override void RemoveFromIndex(string key)
		{
			_indexDictionary.RemoveFromIndex(key);
		}
		public override string[] Search(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.Search((DateTime)indexValue, maxNumber);
        }

		public override string[] SearchBetween(object bottomValue, object topValue, int maxNumber = -1)
		{
			return _indexDictionary.SearchBetween((DateTime)bottomValue, (DateTime)topValue, maxNumber);
        }

		public override string[] SearchGreaterThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.GreaterThan((DateTime)indexValue, maxNumber);
        }

		public override string[] SearchLessThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.LessThan((DateTime)indexValue, maxNumber);
        }

		/// <summary>
		/// Only ticks are read back, so the result has Unspecified kind whatever kind was packed.
		/// </summary>
		public override object FromByteArray(byte[] bytes)
		{
			return new DateTime(BitConverter.ToInt64(bytes, 0));
		}

		public override byte[] ToByteArray(object value)
		{
			// BitConverter uses the machine's byte order, so the bytes match only between machines
			// with the same endianness.
			return BitConverter.GetBytes(((DateTime)value).Ticks);
		}
        public override void SetValidityChecker(IIndexDictionaryItemValidity checker)
        {
			_indexDictionary.ValidityChecker = checker;
        }
    }
}
