/*
 * Index on strings, held in an IndexDictionary and packed as ASCII padded with zero bytes to a
 * fixed length set per index.
 */
#nullable enable
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroTec.Data.DataStore
{
	public class TextDataStoreIndexDefinition : AbstractDataStoreIndexDefinition<string>
	{
		public TextDataStoreIndexDefinition(string name, bool isUnique, int size)
			: base(name, isUnique)
		{
			// _size is both the packed length and the longest text allowed, counted in ASCII
			// bytes.
			_size = size;
			_indexDictionary = new IndexDictionary<string, string>(IsUnique);
		}

		int _size;
		bool _caseSensitive;

		public override int Size => _size;
		public bool CaseSensitive => _caseSensitive;

		IndexDictionary<string, string> _indexDictionary;

		public override void AddToIndex(object indexKey, string value)
		{
			_indexDictionary.AddToIndex((string)indexKey, value);
        }

		public override void RemoveFromIndex(string key)
		{
			_indexDictionary.RemoveFromIndex(key);
		}
		public override string[] Search(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.Search((string)indexValue, maxNumber);
        }

		public override string[] SearchBetween(object bottomValue, object topValue, int maxNumber = -1)
		{
			return _indexDictionary.SearchBetween((string)bottomValue, (string)topValue, maxNumber);
        }

		public override string[] SearchGreaterThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.GreaterThan((string)indexValue, maxNumber);
        }

		public override string[] SearchLessThan(object indexValue, int maxNumber = -1)
		{
			return _indexDictionary.LessThan((string)indexValue, maxNumber);
        }

		public override object FromByteArray(byte[] bytes)
		{
			

			// Strips the zero padding, so a null value, packed as all zeros, reads back as an
			// empty string rather than null.
			return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
		}

		public override byte[] ToByteArray(object value)
		{
			if (value == null)
				return new byte[_size];

			// ASCII encoding turns characters outside its range into '?', so such text reads back
			// changed.
			List<byte> bytes = Encoding.ASCII.GetBytes(value.ToString()).ToList();
			if (bytes.Count > _size)
			{
				throw new LoggedException($"Index text too long. It is limited to {_size}");
			}
			// Example with size 5: "ab" gives 2 bytes and is padded with three zeros to 5. A
			// 6-character text throws above instead.
			while (bytes.Count < _size)
			{
				bytes.Add(0);
			}
			return bytes.ToArray();
		}

        public override void SetValidityChecker(IIndexDictionaryItemValidity checker)
        {
			_indexDictionary.ValidityChecker = checker;
        }
    }
}
