/*
 * Reads and writes one entry of an ObjectStorage index at a byte offset in a stream. An entry
 * holds a type, the offset and length of its data record, a UTF-8 name of up to 255 bytes and, in
 * file version '2', creation and update times. Sorted entries are stored compactly, with no type
 * byte and no padding. Unsorted entries have a fixed size: a type byte first, and the name padded
 * with zeros to 255 bytes. The factory methods create entries in memory, and
 * UpdateRecordInformation writes them back at IndexOffset. ReadData and WriteData move the record
 * bytes at RecordOffset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// This class represents an index entry (found in the master object index
	/// or the unsorted index of an ObjectStorage container)
	/// </summary>
	public sealed class ObjectStorageIndexEntry
	{
		#region cached values
		[ThreadStatic]
		private static DateTime Now = DateUtilities.Now();
		private static Dictionary<long, DateTime> dateCache = new Dictionary<long, DateTime>();
		#endregion

		#region fileds
		private ObjectStorageIndexType _indexType;
		private uint? _indexOffset;
		private uint _recordOffset;
		private uint _recordLength;
		private string _name;
		private char _fileVersion;
		private DateTime _dateCreated;
		private DateTime _dateUpdated;
		#endregion

		#region constants
		static ObjectStorageIndexEntry()
		{
			// Zero bytes used as padding after unsorted names. The array is 281 bytes long, so any
			// padding up to 255 bytes taken from index 1 fits.
			BlankUnsortedIndexEntry = new byte[UnsortedIndexEntrySizeV2];
			BlankUnsortedIndexEntry.Initialize();
			BlankUnsortedIndexEntry[0] = 0;
		}
		/// <summary>
		/// Gets a blank unsorted index entry
		/// </summary>
		public static byte[] BlankUnsortedIndexEntry { get; private set; }
		
		#region UnsortedIndexEntrySize
		/// <summary>
		/// Type byte, record offset, record length, name-length byte and a 255-byte name slot: 265
		/// bytes.
		/// </summary>
		private const int UnsortedIndexEntrySizeV1 = 1 + 4 + 4 + 1 + 255;
		/// <summary>
		/// Version 2 adds two 8-byte times after the name length: 281 bytes.
		/// </summary>
		private const int UnsortedIndexEntrySizeV2 = 1 + 4 + 4 + 1 + sizeof(Int64)*2 + 255;
		#endregion

		#endregion

		#region constructor(s)
		private ObjectStorageIndexEntry()
		{
		}

		/// <summary>
		/// Creates an empty "not used" entry.
		/// </summary>
		public ObjectStorageIndexEntry(char version)
		{
			// Only '1' and '2' are accepted; every factory and reader goes through this
			// constructor, so it validates the version for all of them.
			if (!(version == '1' || version == '2'))
				throw new ArgumentException("Invalid version number");
			_indexType = ObjectStorageIndexType.NotUsed;
			this._fileVersion = version;
			var now = DateUtilities.Now();
			this._dateCreated = now;
			this._dateUpdated = now;
		}

		#region read from file
		internal static ObjectStorageIndexEntry ReadSortedEntry(BinaryReader reader, uint? indexOffset, char version)
		{
			if (reader == null) return null;
			// Offset 0 and null both mean "read from the current position", so an entry can't be
			// sought explicitly to byte 0.
			if (indexOffset.HasValue && indexOffset.Value != 0)
				reader.BaseStream.Seek(indexOffset.Value, SeekOrigin.Begin);

			// Object initializers run in order, so IndexOffset captures the position before the
			// two UInt32 reads move the stream.
			var result = new ObjectStorageIndexEntry(version)
			{
				IndexType = ObjectStorageIndexType.Sorted,
				IndexOffset = (uint)reader.BaseStream.Position,
				RecordOffset = reader.ReadUInt32(),
				RecordLength = reader.ReadUInt32()
			};
			// Sorted layout: offset, length, name length, the two version-2 times, then exactly
			// nameLength name bytes with no padding.
			byte nameLength = reader.ReadByte();
			// Sorted entries carry the date fields in version 2.
			if (version == '2')
			{
				result.DateCreated = DateUtilities.FromBinary(reader.ReadInt64());
				result.DateUpdated = DateUtilities.FromBinary(reader.ReadInt64());
			}
			//read the name
			result.Name = Encoding.UTF8.GetString(reader.ReadBytes(nameLength), 0, nameLength);

			return result;
		}

		internal static ObjectStorageIndexEntry ReadUnsortedEntry(BinaryReader reader, uint? indexOffset, char version)
		{
			if (reader == null) return null;
			if (indexOffset.HasValue && indexOffset.Value != 0)
				reader.BaseStream.Seek(indexOffset.Value, SeekOrigin.Begin);

			// IndexOffset is taken before the type byte is read, so it points to the start of the
			// entry.
			var result = new ObjectStorageIndexEntry(version)
			{
				IndexOffset = (uint) reader.BaseStream.Position,
				IndexType = (ObjectStorageIndexType) reader.ReadByte(),
				RecordOffset = reader.ReadUInt32(),
				RecordLength = reader.ReadUInt32()
			};
			var nameLength = reader.ReadByte();
			if (version == '2')
			{
				result.DateCreated = DateTime.FromBinary(reader.ReadInt64());
				result.DateUpdated = DateTime.FromBinary(reader.ReadInt64());
			}
			//read the name
			var nameTermBuffer = reader.ReadBytes(255);
			result.Name = (nameLength > 0) ? Encoding.UTF8.GetString(nameTermBuffer, 0, nameLength) : String.Empty;
			return result;
		}
		
		public byte[] ReadData(BinaryReader reader)
		{
			// A zero RecordOffset marks an entry without data, such as one cleared by
			// MarkAsDeleted. A zero length with a valid offset returns an empty array.
			if (RecordOffset == 0) throw new InvalidOperationException("No data available for this index entry.");
			if (RecordLength == 0) return new byte[] { };
            reader.BaseStream.Seek(RecordOffset, SeekOrigin.Begin);
            return reader.ReadBytes((int)RecordLength);
		}
		#endregion

		#endregion

		#region helper methods
		internal ObjectStorageIndexEntry Write(BinaryWriter writer)
		{
			UpdateRecordInformation(writer);
			return this;
		}

		internal void UpdateRecordInformation(BinaryWriter writer)
		{
			// The name is checked before anything is written, so a name that is too long leaves
			// the stream untouched.
			if (Encoding.UTF8.GetByteCount(Name ?? string.Empty) > 255)
				throw new InvalidOperationException("Entry name exceeds 255 UTF-8 bytes.");
			// An entry with no offset yet is written at the writer's current position, and that
			// position becomes its IndexOffset for later rewrites.
			if (IndexOffset.GetValueOrDefault() != 0)
				writer.BaseStream.Seek(IndexOffset.Value, SeekOrigin.Begin);
			else
				IndexOffset = (uint)writer.BaseStream.Position;
			// Sorted entries have no type byte on disk; this matches ReadSortedEntry.
			if (IndexType != ObjectStorageIndexType.Sorted)
				writer.Write((byte)IndexType);
			writer.Write(RecordOffset);
			writer.Write(RecordLength);
			string name = Name ?? string.Empty;
			byte[] nameBuffer = Encoding.UTF8.GetBytes((name));
			// The length is cast to a byte; a UTF-8 name over 255 bytes is rejected before any
			// write.
			writer.Write((byte)nameBuffer.Length);
			if (FileVersion == '2')
			{
				writer.Write(DateUtilities.ToBinary(DateCreated));
				writer.Write(DateUtilities.ToBinary(DateUpdated));
			}
			writer.Write(nameBuffer);
			if (IndexType != ObjectStorageIndexType.Sorted)
			{ //write padding
				// Pads the name up to 255 bytes so every unsorted entry keeps its fixed size. For
				// example, a 10-byte name gets 245 zero bytes.
				writer.Write(BlankUnsortedIndexEntry, 1, 255 - nameBuffer.Length);
			}
		}

		#region WriteData
		internal void WriteData(BinaryWriter writer, byte[] data)
		{
			// Null or empty data writes nothing and doesn't check the record fields.
			if (data == null || data.Length == 0) return;
			WriteData(writer, data, 0, data.Length);
		}

		internal void WriteData(BinaryWriter writer, byte[] buffer, int index, int count)
		{
			// The record must already be placed. The write must fill exactly RecordLength bytes so
			// it can't run into the next record.
			if (RecordOffset == 0 || count != RecordLength)
				throw new InvalidOperationException("Invalid record offset or length.");
			writer.BaseStream.Seek(RecordOffset, SeekOrigin.Begin);
			writer.Write(buffer, index, count);
		}
		#endregion
		#endregion
		#region create entries
		#region sorted entry
		internal static ObjectStorageIndexEntry CreateSortedEntry(uint indexOffset, string name,
		                                                          uint recordOffset, uint recordLength, char version)
		{
			// The dates stay at the time the constructor set, since only the fields are assigned
			// here.
			return new ObjectStorageIndexEntry(version)
			{
				_indexType = ObjectStorageIndexType.Sorted,
				_indexOffset = indexOffset,
				_name = name,
				_recordOffset = recordOffset,
				_recordLength = recordLength,
			};
		}
		#endregion
		#region unsorted entry
		internal static ObjectStorageIndexEntry CreateUnsortedEntry(uint indexOffset, string name,
		                                                            uint recordOffset, uint recordLength, char version)
		{
			var now = DateUtilities.Now();
			return new ObjectStorageIndexEntry(version)
			{
				_indexType = ObjectStorageIndexType.Data,
				_indexOffset = indexOffset,
				_name = name,
				_recordOffset = recordOffset,
				_recordLength = recordLength,
				DateCreated = now,
				DateUpdated = now
			};
		}
		#endregion

		internal static ObjectStorageIndexEntry CreateUnusedEntry(uint indexOffset, char version)
		{
			var now = DateUtilities.Now();
			return new ObjectStorageIndexEntry(version)
			{
				IndexType = ObjectStorageIndexType.NotUsed,
				IndexOffset = indexOffset,
				DateCreated = now,
				DateUpdated = now
			};
		}
		#endregion

		/// <summary>
		/// Size of one unsorted entry on disk, used to step through the unsorted index; any version
		/// other than '1' or '2' throws.
		/// </summary>
		internal static uint UnsortedIndexEntrySize(char version)
		{
			if (version == '1')
			{
				return (uint)UnsortedIndexEntrySizeV1;
			}
			if (version == '2')
			{
				return (uint)UnsortedIndexEntrySizeV2;
			}
			throw new ArgumentException("Invalid version number");
		}

		internal ObjectStorageIndexEntry MarkAsDeleted()
		{
			// Sorted entries keep their type. Zeroing RecordOffset below is enough to make IsUsed
			// false for them.
			if (IndexType != ObjectStorageIndexType.Sorted)
				IndexType = ObjectStorageIndexType.Deleted;
			RecordLength = 0;
			RecordOffset = 0;

			DateUpdated = DateUtilities.Now();
			return this;
		}

		/// <summary>
		/// Gets the type of the index entry
		/// </summary>
		public ObjectStorageIndexType IndexType
		{
			get { return _indexType; }
			private set { _indexType = value; }
		}

		/// <summary>
		/// Gets the offset to this index entry.
		/// </summary>
		public uint? IndexOffset
		{
			get { return _indexOffset; }
			private set { _indexOffset = value; }
		}

		/// <summary>
		/// Gets or sets the offset to the data record
		/// </summary>
		public uint RecordOffset
		{
			get { return _recordOffset; }
			set { _recordOffset = value; }
		}

		/// <summary>
		/// Gets or sets the length of the data record
		/// </summary>
		public uint RecordLength
		{
			get { return _recordLength; }
			set { _recordLength = value; }
		}

		/// <summary>
		/// Gets the name	
		/// </summary>
		public string Name
		{
			get { return _name; }
			private set { _name = value; }
		}

		internal void Initialize(ObjectStorageIndexType indexType, uint? indexOffset, uint recordOffset, uint recordLength,
		                         string name)
		{
			_indexType = indexType;
			_indexOffset = indexOffset;
			_name = name;
			_recordLength = recordLength;
			_recordOffset = recordOffset;
		}

		public bool IsUsed
		{
			// Sorted entries count as used while they point at a record. Other entries count as
			// used only when their type is Data, so NotUsed and Deleted are free.
			get { return IndexType == ObjectStorageIndexType.Sorted ? RecordOffset != 0 : IndexType == ObjectStorageIndexType.Data; }
		}
		/// <summary>
		/// Gets the file version.
		/// </summary>
		public char FileVersion
		{
			get { return _fileVersion; }
			private set { _fileVersion = value; }
		}

		/// <summary>
		/// Gets the date created.
		/// </summary>
		public DateTime DateCreated
		{
			get { return _dateCreated; }
			set { _dateCreated = value; }
		}

		/// <summary>
		/// Gets the date updated.
		/// </summary>
		public DateTime DateUpdated
		{
			get { return _dateUpdated; }
			set { _dateUpdated = value; }
		}
	}
}
