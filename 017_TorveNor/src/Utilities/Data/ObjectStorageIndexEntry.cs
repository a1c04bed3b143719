using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// Represents an index entry in the object storage index.
	/// </summary>
	public sealed class ObjectStorageIndexEntry
	{
		/// <summary>
		/// The index type is the first byte of an unsorted entry on disk. Sorted entries do not
		/// store it.
		/// </summary>
		private ObjectStorageIndexType _indexType = ObjectStorageIndexType.NotUsed;
		private uint? _indexOffset = null;
		private uint _recordOffset = 0;
		private uint _recordLength = 0;
		private string _name;
		private char _fileVersion;
		private DateTime _dateCreated;
		private DateTime _dateUpdated;

		public ObjectStorageIndexType IndexType
		{
			get { return _indexType; }
			private set { _indexType = value; }
		}

		public uint? IndexOffset
		{
			get { return _indexOffset; }
			private set { _indexOffset = value; }
		}

		public uint RecordOffset
		{
			get { return _recordOffset; }
			set { _recordOffset = value; }
		}

		public uint RecordLength
		{
			get { return _recordLength; }
			set { _recordLength = value; }
		}

		public string Name
		{
			get { return _name; }
			private set { _name = value; }
		}

		internal void Initialize(ObjectStorageIndexType indexType, uint? indexOffset, uint recordOffset, uint recordLength, string name)
		{
			_indexType = indexType;
			_indexOffset = indexOffset;
			_name = name;
			_recordLength = recordLength;
			_recordOffset = recordOffset;
		}

		/// <summary>
		/// Sorted entries have no type byte, so a sorted entry counts as used when RecordOffset is
		/// non-zero. Unsorted entries count as used only when their type is Data.
		/// </summary>
		public bool IsUsed
		{
			get { return (IndexType == ObjectStorageIndexType.Sorted) ? RecordOffset != 0 
				: IndexType == ObjectStorageIndexType.Data; }
		}
		
        /// <summary>
        /// Gets a buffer the size of an empty unsorted index entry, zero'ed out (unused).
        /// </summary>
        public static byte[] BlankUnsortedIndexEntry { get; private set; }

        /// <summary>
        /// Gets the file version.
        /// </summary>
        public char FileVersion
        {
            get { return _fileVersion; }
            private set { _fileVersion = value; }
        }

        /// <summary>
        /// Unsorted entry layout: 1 type byte + 4 offset + 4 length + 1 name length + 255 name
        /// bytes = 265 bytes. Version 2 adds two 8-byte dates, giving 281 bytes.
        /// </summary>
        private const int UnsortedIndexEntrySizeV1 = 265;
        private const int UnsortedIndexEntrySizeV2 = 281;
        
		private static Dictionary<long, DateTime> dateCache;

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set { _dateCreated = value; }
        }

        /// <summary>
        /// Gets or sets the date updated.
        /// </summary>
        public DateTime DateUpdated
        {
            get { return _dateUpdated; }
            set { _dateUpdated = value; }
        }

        static ObjectStorageIndexEntry()
		{
			dateCache = new Dictionary<long, DateTime>();

            // Create a blank entry template that consists of 0x00 for each field.
            BlankUnsortedIndexEntry = new byte[UnsortedIndexEntrySizeV2];
            BlankUnsortedIndexEntry.Initialize();

            // The first byte is the index type.
            BlankUnsortedIndexEntry[0] = (byte)0;
		}

		private ObjectStorageIndexEntry()
		{ }

		/// <summary>
		/// Creates a new in memory object initialized with an uninitialized ObjectStorageIndexEntry.
		/// </summary>
		/// <param name="version">The file version.</param>
		public ObjectStorageIndexEntry(char version)
		{
			if (version != '1' && version != '2')
				throw new ArgumentException("Invalid version number");

			this._indexType = ObjectStorageIndexType.NotUsed;
			this._fileVersion = version;
			DateTime dateNow = DateUtilities.Now();
			this._dateCreated = dateNow;
			this._dateUpdated = dateNow;
		}
		#region File operations
		/// <summary>
		/// Reads a sorted index entry from the given location in the index.
		/// </summary>
		/// <param name="indexOffset">The sorted index entry's index offset.</param>
		/// <returns>The sorted ObjectStorageIndexEntry.</returns>
		internal static ObjectStorageIndexEntry ReadSortedEntry(BinaryReader reader, uint? indexOffset, char version)
		{
			// Cannot read anything if we don't have a reader.
			if (reader == null)
				return null;

			// Seek to the right index position if we are given one.
			if (indexOffset.HasValue && indexOffset.Value != 0)
			{
				// An offset of 0 means the caller has already positioned the stream, so reading
				// continues from the current position. Offset 0 itself is always the header.
				reader.BaseStream.Seek((long)indexOffset.Value, SeekOrigin.Begin);
			}

			// Read the entry.
			ObjectStorageIndexEntry entry = new ObjectStorageIndexEntry(version)
			{
				IndexType = ObjectStorageIndexType.Sorted,
				IndexOffset = (uint)reader.BaseStream.Position,
				RecordOffset = reader.ReadUInt32(),
				RecordLength = reader.ReadUInt32()
			};

			// Sorted entries store only the used name bytes, so their size varies. For version 2
			// it is 4 + 4 + 1 + 16 + nameLength bytes.
			byte nameLength = reader.ReadByte();

			// Read the dates.
			if (version == '2')
			{
				entry.DateCreated = DateUtilities.FromBinary(reader.ReadInt64());
				entry.DateUpdated = DateUtilities.FromBinary(reader.ReadInt64());
			}

			// Set the Name property.
			entry.Name = Encoding.UTF8.GetString(reader.ReadBytes(nameLength), 0, nameLength);

			return entry;
		}
		/// <summary>
		/// Reads an unsorted index entry in the given position in the index.
		/// </summary>
		/// <param name="reader">The BinaryReader (warning:read only).</param>
		/// <param name="indexOffset">The offset of the entry in the index.</param>
		/// <returns>The unsorted ObjectStorageIndexEntry.</returns>
		internal static ObjectStorageIndexEntry ReadUnsortedEntry(BinaryReader reader, uint? indexOffset, char version)
		{
			// Cannot read anything if we don't have a reader.
			if (reader == null)
				return null;

			// Seek to the right index position if we are given one.
			if (indexOffset.HasValue && indexOffset.Value != 0)
			{
				reader.BaseStream.Seek((long)indexOffset.Value, SeekOrigin.Begin);
			}

			ObjectStorageIndexEntry entry = new ObjectStorageIndexEntry(version);

			// Read the common entry portion.
			entry.IndexOffset = (uint)reader.BaseStream.Position;
			entry.IndexType = (ObjectStorageIndexType)reader.ReadByte();
			entry.RecordOffset = reader.ReadUInt32();
			entry.RecordLength = reader.ReadUInt32();
			
			byte nameLen = reader.ReadByte();

			// Unsorted objects have date info
			if (version == '2')
			{
				// Read dates
				entry.DateCreated = DateTime.FromBinary(reader.ReadInt64());
				entry.DateUpdated = DateTime.FromBinary(reader.ReadInt64());
			}

			// Read the full name field and decode the used part as UTF8.
			byte[] nameBytes = reader.ReadBytes(0xff);
			entry.Name = nameLen > 0 ? System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameLen) : string.Empty;
			
			return entry;
		}
		/// <summary>
		/// Reads the data for the given record. The IndexEntry = RecordOffset and RecordLength need to be set.
		/// </summary>
		/// <param name="reader">The BinaryReader</param>
		/// <returns></returns>
		public byte[] ReadData(BinaryReader reader)
		{
			// Can't load data with no RecordOffset information.
			if (this.RecordOffset == 0)
				throw new InvalidOperationException("No data available for this index entry.");
			
			// A zero-length record still has an offset, and it returns an empty array rather than
			// null.
			if (this.RecordLength == 0)
				return new byte[] { };

			reader.BaseStream.Seek((long)RecordOffset, SeekOrigin.Begin);
			return reader.ReadBytes((int)RecordLength);
		}
		/// <summary>
		/// Writes the index entry. (alias to UpdateRecordInformation)
		/// </summary>
		/// <param name="writer">The BinaryWriter</param>
		/// <returns>The object</returns>
		internal ObjectStorageIndexEntry Write(BinaryWriter writer)
		{
			this.UpdateRecordInformation(writer);
			return this;
		}
		/// <summary>
		/// Writes the index entry record information.
		/// For unsorted entries this results in the full 255-byte object name being written.
		/// </summary>
		/// <param name="writer">The BinaryWriter</param>
		internal void UpdateRecordInformation(BinaryWriter writer)
		{
			if (this.Name != null && Encoding.UTF8.GetByteCount(this.Name) > 255)
				throw new InvalidOperationException("Name exceeds 255 UTF-8 bytes.");
			// Seek to the right index position only if we are given one.
			if (this.IndexOffset.GetValueOrDefault() != 0)
			{
				// This is the same 0 convention used for reads: an entry with offset 0 is written
				// at the current position, and that position becomes its IndexOffset.
				writer.BaseStream.Seek((long)this.IndexOffset.Value, SeekOrigin.Begin);
			}
			else
			{
				// This index entry has not been saved to the file yet.
				this.IndexOffset = (uint)writer.BaseStream.Position;
			}

			// Write the common entry portion.
			if (this.IndexType != ObjectStorageIndexType.Sorted)
			{
				writer.Write((byte)this.IndexType);
			}
			writer.Write(this.RecordOffset);
			writer.Write(this.RecordLength);
			string name = this.Name == null ? string.Empty : this.Name;
			byte[] nameBytes = Encoding.UTF8.GetBytes(name);
			writer.Write((byte)nameBytes.Length);

			// Gotta write those dates now
			if (this.FileVersion == '2')
			{
				// The DateUtilities encoding is read back with DateTime.FromBinary, so the two
				// must stay compatible.
				writer.Write(DateUtilities.ToBinary(this.DateCreated));
				writer.Write(DateUtilities.ToBinary(this.DateUpdated));
			}

			writer.Write(nameBytes);

			// For unsorted entries write the rest of the 0xff bytes we skipped for sorted entries.
			if (this.IndexType != ObjectStorageIndexType.Sorted)
			{
                // Make sure we write at least the minimum number of bytes (255), even when the name is empty.
                writer.Write(BlankUnsortedIndexEntry, 1 /* skip record deletion byte a*/, 255 - nameBytes.Length);
			}
		}
		/// <summary>
		/// Writes the data for this index entry.
		/// </summary>
		/// <param name="writer">The BinaryWriter.</param>
		/// <param name="data">The data buffer.</param>
		internal void WriteData(BinaryWriter writer, byte[] data)
		{
			// An empty or null buffer writes nothing, which matches a RecordLength of 0.
			if (data == null || data.Length == 0)
				return;

			WriteData(writer, data, 0, data.Length);
		}

        /// <summary>
        /// Writes the data for this index entry.
        /// </summary>
        /// <param name="writer">The BinaryWriter.</param>
        /// <param name="buffer">The data buffer.</param>
        /// <param name="index">The offset into the buffer to write from.</param>
        /// <param name="count">Specifies the size of the entry. </param>
        /// <remarks>
        /// <para>
        /// <b>IMPORTANT:</b> <paramref name="count"/> must equal <see cref="RecordLength"/>.
        /// </para>
        /// <para>
        /// This method does NOT allow you to specify a <see cref="RecordLength"/> smaller than <paramref name="count"/>.
        /// </para>
        /// </remarks> 
        internal void WriteData(BinaryWriter writer, byte[] buffer, int index, int count)
        {
            // A RecordOffset of 0 is reserved for unused entries, so data is never written over
            // the header.
            if (this.RecordOffset == 0 || count != this.RecordLength)
                throw new InvalidOperationException("Invalid record offset or length.");

			// Seek to the beginning of the record
            writer.BaseStream.Seek((long)this.RecordOffset, SeekOrigin.Begin);
            // Do it!
            writer.Write(buffer, index, count);
        }
		#endregion
		#region Entry creation operations
		/// <summary>
		/// Creates a new ObjectStorageIndexEntry for a sorted entry.
		/// </summary>
		/// <param name="indexOffset">The offset of the index entry in the file.</param>
		/// <param name="name">The object's name.</param> 
		/// <param name="recordOffset">The record offset of the object.</param>
		/// <param name="recordLength">The record length of the object.</param>
		/// <param name="version">The file version.</param>
		/// <returns>A new ObjectStorageIndexEntry.</returns>
		internal static ObjectStorageIndexEntry CreateSortedEntry(uint indexOffset, string name,
			uint recordOffset, uint recordLength, char version)
		{
			ObjectStorageIndexEntry entry = new ObjectStorageIndexEntry(version)
			{
				_indexType = ObjectStorageIndexType.Sorted,
				_indexOffset = indexOffset,
				_name = name,
				_recordOffset = recordOffset,
				_recordLength = recordLength,
			};
			return entry;
		}

		/// <summary>
		/// Creates a new ObjectStorageIndexEntry for an unsorted entry.
		/// </summary>
		/// <param name="indexOffset">The offset of the index entry in the file.</param>
		/// <param name="name">The object's name.</param> 
		/// <param name="recordOffset">The record offset of the object.</param>
		/// <param name="recordLength">The record length of the object.</param>
		/// <param name="version">The file version.</param>
		/// <returns>A new ObjectStorageIndexEntry.</returns>
		internal static ObjectStorageIndexEntry CreateUnsortedEntry(uint indexOffset,string name,
			uint recordOffset, uint recordLength, char version)
		{
			DateTime dateNow = DateUtilities.Now();
			ObjectStorageIndexEntry entry = new ObjectStorageIndexEntry(version)
			{
				_indexType = ObjectStorageIndexType.Data,
				_indexOffset = indexOffset,
				_name = name,
				_recordOffset = recordOffset,
				_recordLength = recordLength,
				DateCreated = dateNow,
				DateUpdated = dateNow,
			};
			return entry;
		}

		/// <summary>
		/// Creates a new unused ObjectStorageIndexEntry.
		/// </summary>
		/// <param name="indexOffset">The offset of the index entry in the file.</param>
		/// <param name="version">The file version.</param>
		/// <returns>A new ObjectStorageIndexEntry.</returns>
		internal static ObjectStorageIndexEntry CreateUnusedEntry(uint indexOffset, char version)
		{

			DateTime dateNow = DateUtilities.Now();
			ObjectStorageIndexEntry entry = new ObjectStorageIndexEntry(version)
			{
				IndexType = ObjectStorageIndexType.NotUsed,
				IndexOffset = indexOffset,
				DateCreated = dateNow,
				DateUpdated = dateNow,
			};
			return entry;
		}

        /// <summary>
        /// Gets the record size (in bytes of an unsorted index entry).
        /// </summary>
        /// <param name="version">The file format version.</param>
        /// <returns>The size of an unsorted index entry.</returns>
		internal static uint UnsortedIndexEntrySize(char version)
        {
            // Only '1' and '2' are valid. Any other version throws.
            switch (version)
            {
                case '1': return UnsortedIndexEntrySizeV1;
                case '2': return UnsortedIndexEntrySizeV2;
                default: throw new ArgumentException("Invalid version number");
            }
        }
		#endregion
		#region Miscellaneous
		/// <summary>
		/// Flags this entry as deleted.
		/// </summary>
		/// <returns>The object.</returns>
		internal ObjectStorageIndexEntry MarkAsDeleted()
		{
			// Sorted entries have no type byte, so deletion is marked only through RecordOffset 0.
			// IsUsed checks that value for sorted entries.
			if (this.IndexType != ObjectStorageIndexType.Sorted)
			{
				this.IndexType = ObjectStorageIndexType.Deleted;
			}
			this.RecordLength = 0;
			this.RecordOffset = 0;
			this.DateUpdated = DateUtilities.Now();
			return this;
		}
		#endregion
    }
}
