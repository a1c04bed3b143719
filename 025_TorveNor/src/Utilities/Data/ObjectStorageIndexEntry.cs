/*
 * Represents one index entry of the object storage: where the entry sits in the stream, where its
 * record data lives and how long it is, plus its name and, in version '2' files, created and
 * updated times. Two on-disk layouts exist: unsorted entries fill fixed-size slots inside index
 * fragments, while sorted entries are packed with only their real name bytes. ObjectStreamStorage
 * builds entries through the static Create and Read methods, persists them with
 * UpdateRecordInformation, and then writes the record bytes with WriteData, which checks the
 * offset and length set beforehand. Deletion only changes the entry fields, so the caller must
 * write the entry again to persist it.
 */
using System;
using System.Text; 
using System.Collections.Generic;
using System.IO; 

namespace TorveNor.Utilities.Data
{
	public sealed class ObjectStorageIndexEntry
	{
		private ObjectStorageIndexType	_indexType;
		private uint?					_indexOffset;
		private uint					_recordOffset;
		private uint					_recordLength;
		private string					_name;
        private char                    _fileVersion;
        private DateTime                _dateCreated;
        private DateTime                _dateUpdated;

        /// <summary>
        /// An unsorted slot is 1 type byte, 4 offset bytes, 4 length bytes, 1 name-size byte and
        /// 255 name bytes, which gives 265. Version '2' adds two 8-byte dates, so 265 + 16 = 281.
        /// </summary>
        private const int               UnsortedIndexEntrySizeV1 = 265;
        private const int               UnsortedIndexEntrySizeV2 = 281;


        [ThreadStatic] // we've established, that the reference returned by DateUtilities are thread safe. However for performance reasons we're caching this value instead..
        private static DateTime Now = DateUtilities.Now();

        private static Dictionary<long, DateTime> dateCache = new Dictionary<long, DateTime>();

        #region Properties
		
		public ObjectStorageIndexType IndexType
		{
			get{ return _indexType; }
			private set{ _indexType = value; }
        }

		public uint? IndexOffset
		{
			get{ return _indexOffset; }
			private set{ _indexOffset = value; }
        }

		public uint RecordOffset
		{
			get{ return _recordOffset; }
			set{ _recordOffset = value; }
        }

		public uint RecordLength
		{
			get{ return _recordLength; }
			set{ _recordLength = value; }
        }

        public string Name
		{
			get{ return _name; }
			private set{ _name = value; }
		}

        /// <summary>
        /// Overwrites only these five fields and keeps the version and both dates.
        /// </summary>
        internal void Initialize(ObjectStorageIndexType indexType, uint? indexOffset, uint recordOffset, uint recordLength, string name)
        {
            _indexType = indexType;
            _indexOffset = indexOffset;
            _name = name;
            _recordLength = recordLength;
            _recordOffset = recordOffset;
        }

        /// <summary>
        /// A sorted entry has no type byte on disk, so it counts as used only while it still points
        /// at data. An unsorted entry counts as used only while it is of type Data.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                if (IndexType == ObjectStorageIndexType.Sorted) return RecordOffset != 0;
                return IndexType == ObjectStorageIndexType.Data; // Don't count Deleted entries as used
            }
        }

        /// <summary>
        /// Holds 281 zero bytes, which is the size of the larger version '2' slot.
        /// UpdateRecordInformation copies the name padding from it, and fragment creation uses it
        /// to blank whole slots.
        /// </summary>
        public static byte[] BlankUnsortedIndexEntry { get; private set; }

        public char FileVersion
        {
            get { return _fileVersion; }
            private set { _fileVersion = value; }
        }

        public DateTime DateCreated 
        {
            get { return _dateCreated; }
            set { _dateCreated = value; } 
        }

        public DateTime DateUpdated 
        {
            get { return _dateUpdated; }
            set { _dateUpdated = value; }
        }

        #endregion

        static ObjectStorageIndexEntry()
        {
            ObjectStorageIndexEntry.BlankUnsortedIndexEntry = new byte[UnsortedIndexEntrySizeV2];
            ObjectStorageIndexEntry.BlankUnsortedIndexEntry.Initialize();
            ObjectStorageIndexEntry.BlankUnsortedIndexEntry[0] = 0;
        }

		private ObjectStorageIndexEntry() { }
        /// <summary>
        /// Only the versions '1' and '2' are accepted, because UnsortedIndexEntrySize and the date
        /// fields depend on them.
        /// </summary>
        public ObjectStorageIndexEntry(char version)
		{
            if (version != '1' && version != '2')
            {
                throw (new ArgumentException("Invalid version number"));
            }
			_indexType = ObjectStorageIndexType.NotUsed; 
            _fileVersion = version;
            DateTime now = DateUtilities.Now();
            _dateCreated = now;
            _dateUpdated = now;
		}

		/// <summary>
		/// An offset of null or 0 reads from the current stream position. The entry records the
		/// position where it was actually read as its IndexOffset.
		/// </summary>
		internal static ObjectStorageIndexEntry ReadSortedEntry(BinaryReader reader, uint? indexOffset, char version)
		{
			if (reader==null) return null;

			if (indexOffset.HasValue && indexOffset.Value != 0) reader.BaseStream.Seek(indexOffset.Value, SeekOrigin.Begin);

			ObjectStorageIndexEntry result = new ObjectStorageIndexEntry(version) { IndexType = ObjectStorageIndexType.Sorted, IndexOffset = (uint)reader.BaseStream.Position, };
            result.RecordOffset = reader.ReadUInt32(); // 4 bytes -> RecordOffset
            result.RecordLength = reader.ReadUInt32(); // 4 bytes -> RecordLength
			byte size = reader.ReadByte(); // 1byte -> Name Size
            if (version == '2')
            {
                result.DateCreated = DateUtilities.FromBinary(reader.ReadInt64()); // 8 bytes -> DateCreated
                result.DateUpdated = DateUtilities.FromBinary(reader.ReadInt64()); // 8 bytes -> DateUpdated
            }
			// A sorted entry stores only the real name bytes, so the size byte decides how far the
			// reader advances.
			result.Name = Encoding.UTF8.GetString(reader.ReadBytes(size), 0, size);
			return result;
		}

		internal static ObjectStorageIndexEntry ReadUnsortedEntry(BinaryReader reader, uint? indexOffset, char version)
		{
			if (reader==null) return null;

            if (indexOffset.HasValue && indexOffset.Value != 0) reader.BaseStream.Seek(indexOffset.Value, SeekOrigin.Begin);

			ObjectStorageIndexEntry result = new ObjectStorageIndexEntry(version);
			result.IndexOffset = (uint)reader.BaseStream.Position;
            result.IndexType = (ObjectStorageIndexType)reader.ReadByte(); // 1 byte -> IndexType
			result.RecordOffset = reader.ReadUInt32(); // 4 bytes -> RecordOffset
			result.RecordLength = reader.ReadUInt32(); // 4 bytes -> RecordLength
			byte size = reader.ReadByte(); // 1 byte -> Name Size
            if (version == '2')
            {
                result.DateCreated = DateTime.FromBinary(reader.ReadInt64());   // 8 bytes -> Date Created
                result.DateUpdated = DateTime.FromBinary(reader.ReadInt64());   // 8 bytes -> Date Updated
            }
            // All 255 name bytes are read even for short names. This leaves the reader just past
            // the slot, for example on the end-of-fragment pointer after the last slot of a
            // fragment.
            byte[] nameBytes = reader.ReadBytes(0xFF); // 255 bytes -> Name
			result.Name = size > 0 ? Encoding.UTF8.GetString(nameBytes, 0, size) : String.Empty;
			return result;
		}

		
		
		public byte[] ReadData(BinaryReader reader)
		{
			// An offset of 0 is the marker for an entry with no data. A zero length returns an
			// empty array without seeking.
			if(RecordOffset == 0) throw (new InvalidOperationException("No data available for this index entry."));
			if(RecordLength == 0) return new byte[0];
			reader.BaseStream.Seek(RecordOffset, SeekOrigin.Begin);
			return reader.ReadBytes((int)RecordLength);
		}

		internal ObjectStorageIndexEntry Write(BinaryWriter writer)
		{
			UpdateRecordInformation(writer);
			return this;
		}

		/// <summary>
		/// When IndexOffset is set, the entry is rewritten in place. Otherwise the current stream
		/// position becomes its IndexOffset, which fixes the entry's location the first time it is
		/// written.
		/// </summary>
		internal void UpdateRecordInformation(BinaryWriter writer)
		{
            if (Name != null && Encoding.UTF8.GetByteCount(Name) > 255)
                throw new InvalidOperationException("Name exceeds 255 UTF-8 bytes.");
            if (IndexOffset.GetValueOrDefault() != 0)
                writer.BaseStream.Seek(IndexOffset.Value, SeekOrigin.Begin);
            else
                IndexOffset = (uint)writer.BaseStream.Position;

            // Sorted entries omit the type byte and the name padding, because IsUsed and the
            // sorted reader do not need them.
            if (IndexType != ObjectStorageIndexType.Sorted)
                writer.Write((byte)IndexType);           // 1 bytes-> IndexType
			writer.Write(RecordOffset);                 // 4 bytes-> RecordOffset
			writer.Write(RecordLength);                 // 4 bytes-> RecordLength
            string nameStr = Name == null ? String.Empty : Name;
            byte[] nameBytes = Encoding.UTF8.GetBytes(nameStr);
			writer.Write((byte)nameBytes.Length);		// 1 bytes-> Name size
            if (FileVersion == '2')
            {
                writer.Write(DateUtilities.ToBinary(DateCreated));        // 8 bytes-> DateCreated
                writer.Write(DateUtilities.ToBinary(DateUpdated));        // 8 bytes-> DateUpdated
            }
            writer.Write(nameBytes);			        // 255 bytes -> Name

            // Padding keeps every unsorted slot at a fixed size. For example, the name "abc" in
            // version '2' takes 1+4+4+1+16+3 bytes plus 252 padding bytes, which makes 281.
            if (IndexType != ObjectStorageIndexType.Sorted)
            {
                writer.Write(ObjectStorageIndexEntry.BlankUnsortedIndexEntry, 1, 255 - nameBytes.Length);   // pad the name up to 255 bytes
            }
		}

		internal void WriteData(BinaryWriter writer, byte[] data)
		{
			// Null or empty data writes nothing. This matches ReadData, which returns an empty
			// array when the length is 0.
			if (data == null || data.Length == 0) return;
			WriteData(writer, data, 0, data.Length);
		}

		internal void WriteData(BinaryWriter writer, byte[] buffer, int index, int count)
		{
			// RecordOffset and RecordLength must already be set, and usually written through
			// UpdateRecordInformation, before the bytes go out. A count that differs from
			// RecordLength is rejected.
			if (RecordOffset == 0 || count != RecordLength) throw (new InvalidOperationException("Invalid record offset or length."));
			writer.BaseStream.Seek(RecordOffset, SeekOrigin.Begin);
			writer.Write(buffer,index,count);
		}

		/// <summary>
		/// Both dates come from the constructor's current time. Offset and length are usually 0
		/// here and get filled in once the entry has been written.
		/// </summary>
		internal static ObjectStorageIndexEntry CreateSortedEntry(uint indexOffset,
			string name, uint recordOffset, uint recordLength, char version)
		{
            return new ObjectStorageIndexEntry(version) 
            {
				_indexType		= ObjectStorageIndexType.Sorted ,
                _indexOffset    = indexOffset,
				_name			= name,
				_recordOffset	= recordOffset,
				_recordLength	= recordLength,
			};
		}

		/// <summary>
		/// Created with a zero record offset, so IsUsed stays true only through the Data type until
		/// the caller sets the real offset.
		/// </summary>
		internal static ObjectStorageIndexEntry CreateUnsortedEntry(uint indexOffset, string name,  
			uint recordOffset, uint recordLength, char version)
		{
            DateTime now = DateUtilities.Now();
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

		internal static ObjectStorageIndexEntry CreateUnusedEntry(uint indexOffset, char version)
		{
            DateTime now = DateUtilities.Now();
            return new ObjectStorageIndexEntry(version) 
			{
                IndexType = ObjectStorageIndexType.NotUsed, 
                IndexOffset = indexOffset
                , 
                DateCreated = now,
                DateUpdated = now

            };
		}

        /// <summary>
        /// This value is the stride used to find slot i inside a fragment: fragment offset + i ×
        /// size.
        /// </summary>
        internal static uint UnsortedIndexEntrySize(char version)
        {
            if (version == '1')
            {
                return UnsortedIndexEntrySizeV1;
            }
            else if (version == '2')
            {
                return UnsortedIndexEntrySizeV2;
            }
            else
            {
                throw (new ArgumentException("Invalid version number"));
            }
        }

		/// <summary>
		/// A sorted entry keeps its Sorted type and becomes unused because its offset is cleared.
		/// An unsorted entry becomes Deleted. In both cases the old data bytes stay in the stream.
		/// </summary>
		internal ObjectStorageIndexEntry MarkAsDeleted()
		{
			if(IndexType != ObjectStorageIndexType.Sorted) IndexType = ObjectStorageIndexType.Deleted;
			RecordLength = 0;
			RecordOffset = 0;
			DateUpdated = DateUtilities.Now();
			return this;
        }

    }
}
