/*
 * Index on the calendar date of a DateTime. The in-memory dictionary uses the value as given,
 * while the byte form keeps only the date part as 8 bytes of ticks.
 */
#nullable enable
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Text;

namespace CyroTec.Data.DataStore
{
	public class DateDataStoreIndexDefinition : AbstractDataStoreIndexDefinition<DateTime>
	{
		public DateDataStoreIndexDefinition(string name, bool isUnique)
			: base(name, isUnique)
		{
			// Built here rather than at the field so it can read IsUnique, which the base
			// constructor has already set.
			_indexDictionary = new IndexDictionary<DateTime, string>(IsUnique);
        }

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
		/// Reads the first 8 bytes as ticks, so values that came from ToByteArray decode to
		/// midnight of their day.
		/// </summary>
		public override object FromByteArray(byte[] bytes)
		{
			return new DateTime(BitConverter.ToInt64(bytes, 0));
		}

		public override byte[] ToByteArray(object value)
		{
			DateTime dateValue = (DateTime)value;
			// Dropping the time means values on the same day pack to identical bytes. For example,
			// 10:30 and 18:00 on one day both become that day at 00:00.
			dateValue = dateValue.Date;
			return BitConverter.GetBytes(dateValue.Ticks);
		}
        public override void SetValidityChecker(IIndexDictionaryItemValidity checker)
        {
			_indexDictionary.ValidityChecker = checker;
        }
    }
}
