/*
 * Boolean index: keys are grouped under true or false in an IndexDictionary and serialized as a
 * single byte.
 */
#nullable enable
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace CyroTec.Data.DataStore
{
	public class BoolDataStoreIndexDefinition : AbstractDataStoreIndexDefinition<bool>
	{
		/// <summary>
		/// Created non-unique, matching the false passed to the base, because only two values exist
		/// and many keys share each of them.
		/// </summary>
		IndexDictionary<bool, string> _indexDictionary = new IndexDictionary<bool, string>(false);

		public BoolDataStoreIndexDefinition(string name) 
			: base(name, false)
		{
		}
		public override int Size => 1;

		public override void AddToIndex(object indexKey, string value)
		{
			_indexDictionary.AddToIndex((bool)indexKey, value);
		}

		public override void RemoveFromIndex(string key)
		{
			_indexDictionary.RemoveFromIndex(key);
		}
		public override string[] Search(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.Search((bool)indexValue, maxNumber);
		}

		public override string[] SearchBetween(object bottomValue, object topValue, int maxNumber = -1)
		{
			return _indexDictionary.SearchBetween((bool)bottomValue, (bool)topValue, maxNumber);
        }

		public override string[] SearchGreaterThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.GreaterThan((bool)indexValue, maxNumber);
        }

		public override string[] SearchLessThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.LessThan((bool)indexValue, maxNumber);
        }

		/// <summary>
		/// Only a first byte of 1 reads as true. An empty array gives FirstOrDefault's 0 and reads
		/// as false, as does 0 or any other byte.
		/// </summary>
		public override object FromByteArray(byte[] bytes)
		{
			return bytes.FirstOrDefault() == 1;
		}

		public override byte[] ToByteArray(object value)
		{
			if (value is bool)
			{
				if ((bool)value)
				{
					return new byte[] { 1 };
				}
				else
				{
					return new byte[] { 0 };
				}
			}
			// A value that is not a bool yields an empty array, which FromByteArray would read
			// back as false.
			return new byte[0];
		}

        public override void SetValidityChecker(IIndexDictionaryItemValidity checker)
        {
			_indexDictionary.ValidityChecker = checker;
        }
    }
}
