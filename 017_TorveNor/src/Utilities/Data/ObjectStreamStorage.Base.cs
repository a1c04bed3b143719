using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// Pluggable object storage that stores objects referenced by string  Id's.
	/// This is essentially the same as a key/value storage system.
	/// </summary>
	public abstract class ObjectStreamStorage : IDisposable
	{
		#region Constants and Enums
		/// <summary>
		/// Number of unsorted index entries per fragment. A fragment holds this many entries plus a
		/// trailing 4-byte next-fragment offset.
		/// </summary>
		const ushort DefaultEntriesPerFragment = 100;
		const char DefaultFileVersion = '2';
		const int DefaultPackPercentThreshold = 30;
		/// <summary>
		/// Default count threshold. With PackBasedOnCountOrPercent, both this count and the percent
		/// threshold must be reached before an automatic pack runs.
		/// </summary>
		const int DefaultUnpackagedTheshold = 1000;
		#endregion
		
		#region Variables and Properties
		// Data storage settings.
		protected IndexLocationTypes indexLocationType;
		protected Stream storage;
		private BinaryReader reader;
		private BinaryWriter writer;
		private char fileVersion;
		protected ushort entriesPerFragment;
		private List<uint> fragments;
		private uint nextFreeIndexEntry;
		private Dictionary<string, ObjectStorageIndexEntry> index;
		// The sorted index offset list.
		private uint[] sortedIndexOffsets;
		private uint sortedEntries;
		private uint unsortedEntries;
		// Auto packing settings.
		private int packPercentThreshold;
		private int packUnpackedThreshold;
		private AutoReindexTypes autoReindexType;
		private object syncRoot = new object();

		/// <summary>
		/// Returns the size of the storage in bytes.
		/// </summary>
		public uint StorageSize
		{
			// The cast truncates streams larger than uint.MaxValue. All record and index offsets
			// are stored as uint, so the format cannot address beyond 4 GiB anyway.
			get { return (uint)this.storage.Length; }
		}

		/// <summary>
		/// Gets the number of objects in the storage.
		/// </summary>
		public int Length
		{
			get
			{
				// In OnDemand mode this reads and parses every index entry on each call, so it is
				// expensive inside a loop.
				return this.List().Length;
			}
		}

		/// <summary>
		/// Gets the percentage of the storage that is sorted.
		/// </summary>
		public int PercentSorted
		{
			get
			{
				if (this.sortedEntries == 0 && this.unsortedEntries == 0)
					return 0;

				// Integer division rounds down. For example, 7 sorted and 3 unsorted gives 70, and
				// 2 sorted and 1 unsorted gives 66. sortedEntries * 100 is computed in uint and
				// wraps above about 42.9 million entries.
				return (int)((sortedEntries * 100) / (sortedEntries + unsortedEntries));
			}
		}

		/// <summary>
		/// Gets or sets the percentage of the storage that must be unsorted to trigger auto packing.
		/// </summary>
		public int AutoReindexWhenUnpackedPercentageAbove
		{
			get { return this.packPercentThreshold; }
			set 
			{ 
				// The value is compared against 100 - PercentSorted, so 0 always satisfies the
				// percent condition and 100 needs a fully unsorted store.
				if (value < 0 || value > 100)
					throw new LoggedException("Invalid percentage value");

				this.packPercentThreshold = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of unsorted entries that must exist to trigger auto packing.
		/// </summary>
		public int AutoReindexWhenUnpackedCountAbove
		{
			get { return this.packUnpackedThreshold; }
			set 
			{
				if (value < 0)
					throw new LoggedException("Invalid threshold value");

				this.packUnpackedThreshold = value; 
			}
		}

		/// <summary>
		/// Gets or sets whether reindexing (shrinking) occurs automatically.
		/// </summary>
		public AutoReindexTypes AutoReindex
		{
			get { return this.autoReindexType; }
			set { this.autoReindexType = value; }
		}

		#endregion
		#region abstract implementation
		/// <summary>
		/// Creates a new temp storage for use in reindexing.
		/// </summary>
		/// <param name="fragmentSize">The fragment size (sorting).</param>
		/// <returns>A new instance of ObjectStorage.</returns>
		protected abstract ObjectStreamStorage CreateTempStorage(int fragmentSize);
		/// <summary>
		/// Called by DoPack to exchange storages with a new one.
		/// </summary>
		/// <param name="newStorage">The new ObjectStorage.</param>
		protected abstract void ExchangeStorage(ObjectStreamStorage newStorage);
		#endregion
		#region Constructor and initialization

		/// <summary>
		/// Constructs the object.
		/// </summary>
		protected ObjectStreamStorage()
		{
			this.entriesPerFragment = DefaultEntriesPerFragment;
			// The properties are set here instead of the fields so the range checks also apply to
			// the defaults.
			this.AutoReindexWhenUnpackedPercentageAbove = DefaultPackPercentThreshold;
			this.AutoReindexWhenUnpackedCountAbove = DefaultUnpackagedTheshold;
			this.AutoReindex = AutoReindexTypes.PackBasedOnCountOrPercent;
			this.fileVersion = DefaultFileVersion;
		}

		/// <summary>
		/// Initializes the object.
		/// </summary>
		/// <param name="storageStream">The backing storage.</param>
		/// <param name="indexLocation">The location of the index.</param>
		protected void Init(Stream storageStream, IndexLocationTypes indexLocation)
		{
			this.indexLocationType = indexLocation;

			// Every operation seeks to absolute offsets and rewrites header fields in place, so
			// the stream must support reading, writing and seeking.
			if (!storageStream.CanRead || !storageStream.CanWrite || !storageStream.CanSeek)
				throw new LoggedException("Invalid stream type: " + storageStream.GetType());

			this.storage = storageStream;
			this.reader = new BinaryReader(this.storage);
			this.writer = new BinaryWriter(this.storage);
			this.index = new Dictionary<string, ObjectStorageIndexEntry>();
			this.fragments = new List<uint>();

			// If the stream is empty initialize it.
			if (storageStream.Length == 0)
			{
				// The header is 18 bytes. Offset 0 holds "OFS" (3 bytes), offset 3 the version
				// char, offset 4 entriesPerFragment (ushort), offset 6 sortedEntries (uint),
				// offset 10 unsortedEntries (uint), and offset 14 the first-fragment offset
				// (uint). The sorted offset table starts at 18.
				string header = "OFS";

				// Write out the header.
				this.writer.Write(Encoding.UTF8.GetBytes(header));
				// BinaryWriter.Write(char) encodes the char as UTF-8. For '1' and '2' that is one
				// byte, which matches the single ReadByte used when opening a file.
				this.writer.Write(this.fileVersion);
				this.writer.Write(this.entriesPerFragment);
				this.writer.Write(this.sortedEntries = 0);
				this.writer.Write(this.unsortedEntries = 0);
				// A zero here means there are no fragments. CreateNewEntry later patches this slot
				// at offset 14 when the first fragment is added.
				this.writer.Write((uint)0); // nextFragment
				this.sortedIndexOffsets = new uint[0]; // No sorted entries
				// Starting at the fragment size makes the first CreateNewEntry allocate a
				// fragment, because none exists yet.
				this.nextFreeIndexEntry = this.entriesPerFragment;
			}
			else
			{
				// Check that this is valid file.
				if (storageStream.Length < 18)
					throw new LoggedException();

				this.reader.BaseStream.Position = 0;
				
				if (Encoding.UTF8.GetString(this.reader.ReadBytes(3), 0, 3) != "OFS")
					throw new LoggedException("Invalid header");
				
				// The version is read as one raw byte. An unknown value later makes
				// UnsortedIndexEntrySize or the entry constructor throw ArgumentException.
				this.fileVersion = (char)this.reader.ReadByte();
				this.entriesPerFragment = this.reader.ReadUInt16();
				this.sortedEntries = this.reader.ReadUInt32();
				this.unsortedEntries = this.reader.ReadUInt32();

				this.sortedIndexOffsets = new uint[this.sortedEntries];
				
				if(this.sortedIndexOffsets.Length > 0)
				{
					// The sorted offset table immediately follows the 18-byte header, one uint per
					// sorted entry.
					this.storage.Position = 18;
					for (int i = 0; i < this.sortedIndexOffsets.Length; i++)
					{
						this.sortedIndexOffsets[i] = this.reader.ReadUInt32();
					}
				}
				
				// Load the entire index into memory for a file that is completely or partially in-memory.
				if (this.indexLocationType == IndexLocationTypes.InMemory)
				{
					this.index = this.ProcessEntireIndex(true);
				}
				else
				{
					// Even when entries are not loaded, this call still rebuilds the fragment list
					// and nextFreeIndexEntry, which later puts depend on.
					this.ProcessEntireIndex(false);
				}
			}
		}
		#endregion

		#region Object storage operations

		/// <summary>
		/// Stores an object.
		/// </summary>
		/// <param name="id">The object ID.</param>
		/// <param name="data">The data representing the object.</param>
		public void Put(string id, byte[] data)
		{
			lock(syncRoot)
			{
				this.PutData(id, data, ObjectPutType.CheckExist);
			}
		}

		/// <summary>
		/// Stores an object.
		/// </summary>
		/// <param name="id">The object ID.</param>
		/// <param name="data">The data representing the object.</param>
		///  <param name="checkExist">If true check for the object before storing and replace.</param>
		public void Put(string id, byte[] data, ObjectPutType checkExist)
		{
			lock(syncRoot)
			{
				this.PutData(id, data, checkExist);
			}
		}

		/// <summary>
		/// Retrieves an  object.
		/// </summary>
		/// <param name="id">The ID.</param>
		/// <returns>An array of bytes. If the object does not exist returns null.</returns>
		public byte[] Get(string id)
		{
			lock(syncRoot)
			{
				ObjectStorageIndexEntry entry = this.FindEntry(id);

				if (entry != null)
				{
					// ReadData throws InvalidOperationException when RecordOffset is 0. Deleted
					// sorted entries are not kept in the cache, so FindEntry does not return them.
					return entry.ReadData(this.reader);
				}
			}			
			return null;
		}

		/// <summary>
		/// Deletes an object.
		/// </summary>
		/// <param name="id">The ID.</param>
		public void Delete(string id)
		{
			lock(syncRoot)
			{
				ObjectStorageIndexEntry entry = this.FindEntry(id);

				if (entry != null)
				{
					// Delete the object's index information.
					entry.MarkAsDeleted();
					// The slot stays allocated. Its type byte becomes Deleted and the offset and
					// length become 0, so scans skip it. The data bytes remain in the file until
					// the next pack.
					entry.UpdateRecordInformation(this.writer);
					// Remove the object from the Dictionary index.
					this.index.Remove(id);
				}
			}
		}

		/// <summary>
		/// Defrags the storage.
		/// </summary>
		public void Reindex()
		{
			this.Reindex(false);
		}

		/// <summary>
		/// Defrags the storage.
		/// </summary>
		/// <param name="shrink">If true shrinks the backing storage file.</param>
		public void Reindex(bool shrink)
		{
			lock(syncRoot)
			{
				// DoPack replaces the storage through ExchangeStorage, which the derived class
				// supplies.
				this.DoPack(shrink);
			}
		}

		/// <summary>
		/// Retrieves the IDs of the objects in the storage.
		/// </summary>
		/// <returns>An array containing the Ids.</returns>
		public string[] List()
		{
			lock(syncRoot)
			{
				Dictionary<string, ObjectStorageIndexEntry> dict;
				if (this.indexLocationType == IndexLocationTypes.InMemory)
					dict = index;
				else
					dict = ProcessEntireIndex(true);

				string[] entries = new String[dict.Count];

				dict.Keys.CopyTo(entries, 0);
				return entries;
			}
		}

		#endregion

		#region Internals
		private void PutData(string id, byte[] data, ObjectPutType checkExistence)
		{
			this.PutData(id, data, checkExistence, true);
		}
		private void PutData(string id, byte[] data, ObjectPutType checkExistence, Boolean allowIndexExpansion)
		{
			// The size limit is only enforced when DataGraph.MaxSize is above 100 and a DataGraph
			// is attached. The sum is computed in UInt64, so it cannot wrap.
			if(DataGraph.MaxSize > 100 && this.Data != null)
			{
				UInt64 newSizeMax = this.Data.Size + (UInt32)data.Length;
				if(newSizeMax > DataGraph.MaxSize)
					throw new StorageToLargeException();
			}

			// A store opened with a non-default fragment size is repacked before every put. The
			// temp storage is created with this.entriesPerFragment, so the outcome depends on
			// CreateTempStorage.
			if (this.entriesPerFragment != DefaultEntriesPerFragment)
			{
				if (allowIndexExpansion)
					this.DoPack(false);
			}

			// The new object's index entry.
			ObjectStorageIndexEntry entry = null;

			// Check the ID length.
			if (Encoding.UTF8.GetBytes(id).Length > byte.MaxValue)
			{
				// The 255-byte limit applies to the UTF-8 byte count, not the character count,
				// because the name length is stored in a single byte.
				throw new LoggedException("ID string too long.");
			}
            
			// First check if the object already exists.
			if (checkExistence == ObjectPutType.CheckExist)
			{
				entry = this.FindEntry(id);
			}

			// If the object already exists and the new data can fit, overwrite the data.
			if (entry != null && entry.RecordLength >= data.Length)
			{
				// When the new data fits, it is written over the old record at the same offset and
				// any leftover bytes are abandoned. Otherwise the data is appended at the end of
				// the stream and the old bytes are orphaned until the next pack.
				entry.RecordLength = (uint)data.Length;
			}
			else
			{
				// If we don't have an index entry create a new one.
				if(entry == null)
					entry = this.CreateNewEntry(id);
                
				// Set the new for the object's data.
				entry.RecordOffset = (uint)this.storage.Length;
				entry.RecordLength = (uint)data.Length;
			}

			// Update the object's index information.
			entry.UpdateRecordInformation(this.writer);
			// Write the data.
			entry.WriteData(this.writer, data);

			// See if we should pack.
			if (this.AutoReindex != AutoReindexTypes.Manual)
			{
				// Packing is checked after the data has been written, so the new entry is already
				// counted in unsortedEntries.
				this.EvaluateForPacking();
			}
		}

		/// <summary>
		/// Creates a new index entry. This will add a new index fragment if the current one is full.
		/// </summary>
		/// <param name="id">The object's ID.</param>
		/// <returns>A new ObjectStorageIndexEntry.</returns>
		private ObjectStorageIndexEntry CreateNewEntry(string id)
		{
			ObjectStorageIndexEntry entry;

			// If we used up all the entries in the index fragment create a new one.
			if (this.nextFreeIndexEntry >= this.entriesPerFragment)
			{
				// The new fragment is appended at the current end of the stream. Its offset is
				// then linked from the previous fragment's trailer, or from header offset 14 when
				// it is the first fragment.
				uint tempOff = (uint)this.storage.Length;

				// Now tell the last fragment about this one (if there is one).
				// The next fragment offset is at the end of the fragment.
				if (this.fragments.Count == 0)
				{
					this.storage.Position = 14;
				}
				else
				{
					// A fragment's trailer sits directly after its entries. For example, with
					// version 2 and 100 entries per fragment, it is at fragmentOffset + 100 * 281
					// = fragmentOffset + 28100.
					this.storage.Position = (long)(this.fragments[this.fragments.Count - 1] +
						((this.entriesPerFragment * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion))));
				}
                
				this.writer.Write(tempOff);

				this.fragments.Add(tempOff);

				// Clear out the new fragment.
				this.storage.Position = tempOff;
				for (int i = 0; i < this.entriesPerFragment; i++)
				{
					// Each slot is filled with zeros, which is the NotUsed type byte, so fresh
					// slots read back as unused.
					this.writer.Write(ObjectStorageIndexEntry.BlankUnsortedIndexEntry, 0,
						(int)ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
				}
				// The next fragment offset at the end of the fragment (all 0's == end of list.)
				this.writer.Write((uint)0);
				// nextFreeIndexEntry only indexes into the last fragment. Slots freed by Delete in
				// earlier fragments are never reused.
				this.nextFreeIndexEntry = 0;
			}

			// Get the position of the object's index entry.
			uint indexOffset = this.fragments[this.fragments.Count - 1] +
				(ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion) * this.nextFreeIndexEntry);
			this.nextFreeIndexEntry++;
			
			// Create the new entry.
			entry = ObjectStorageIndexEntry.CreateUnsortedEntry(indexOffset, id, 0, 0, this.fileVersion);
			// Here the entry is written with offset and length 0. PutData then sets the real
			// values and rewrites the entry at the same IndexOffset.
			entry.Write(this.writer);

			// Increment the number of unsorted entries.
			this.SetUnsortedEntries(this.unsortedEntries + 1);

			// Add the entry to the in-memory index.
			if (this.indexLocationType == IndexLocationTypes.InMemory)
			{
				this.index[id] = entry;
			}

			return entry;
		}

		/// <summary>
		/// Sets the number of unsorted entries.
		/// </summary>
		/// <param name="count">The number of unsorted entries.</param>
		private void SetUnsortedEntries(uint count)
		{
			if (this.unsortedEntries == count)
				return;

			this.unsortedEntries = count;

			// Write to the file.
			this.writer.BaseStream.Seek(10, SeekOrigin.Begin);
			this.writer.Write(this.unsortedEntries);
		}

		/// <summary>
		/// Loads the entire index into memory.
		/// </summary>
		/// <param name="load">If true the index is loaded into memory, otherwise the maximum offset of any used record is searched.</param>
		/// <returns>The combined sorted and unsorted in-memory index.</returns>
		private Dictionary<string, ObjectStorageIndexEntry> ProcessEntireIndex(bool load)
		{
			Dictionary<string, ObjectStorageIndexEntry> newIndex = new Dictionary<string, ObjectStorageIndexEntry>();
			
			// Add all the sorted objects to the index.
			if (this.sortedEntries != 0)
			{
				// Load the sorted index into memory.
				if (load)
				{
					// Only used entries are added. Deleted sorted entries have RecordOffset 0, so
					// they drop out here.
					foreach (uint sortedIndexOffset in this.sortedIndexOffsets)
					{
						ObjectStorageIndexEntry sortedEntry = ObjectStorageIndexEntry.ReadSortedEntry(this.reader,
							sortedIndexOffset, this.fileVersion);
						if (sortedEntry.IsUsed)
						{
							newIndex[sortedEntry.Name] = sortedEntry;
						}
					}
				}
			}

			// Read in the index fragments. Read all of the entries.
			this.fragments = new List<uint>();
			// Fragments are only walked when the header's unsorted count is non-zero. A file with
			// fragments but a zero count would start with an empty fragment list.
			if (this.unsortedEntries != 0)
			{
				this.storage.Position = 14;
				uint tempOff = this.reader.ReadUInt32();
				// The fragments form a linked list. Each fragment's trailing uint points to the
				// next one, and 0 ends the list.
				while (tempOff > 0)
				{
					this.fragments.Add(tempOff);
					// Load the unsorted index into memory.
					if (load)
					{
						for (uint i = 0; i < this.entriesPerFragment; i++)
						{
							// Read the index entry.
							ObjectStorageIndexEntry indexEntry = ObjectStorageIndexEntry.ReadUnsortedEntry(this.reader, 
								tempOff + (i * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion)), this.fileVersion);
							if (indexEntry.IsUsed)
							{
								// Unsorted entries are read after sorted ones, so an unsorted
								// entry with the same name replaces the sorted one.
								newIndex[indexEntry.Name] = indexEntry;
							}
						}
					}
					else
					{
						// Just skip to the next fragment.
						this.storage.Position = tempOff +
							(this.entriesPerFragment * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
					}

					tempOff = this.reader.ReadUInt32();
				}
				// Fragments are always appended at the end of the stream, so their offsets grow
				// along the chain. Sorting keeps the last element as the newest fragment.
				this.fragments.Sort();
			}

			// Set this.nextFreeIndexEntry.
			if (fragments.Count > 0)
			{
				// The last fragment.
				uint indexOffset = this.fragments[this.fragments.Count - 1] +
					((uint)(this.entriesPerFragment - 1) * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
				// If all the entries are used we'll want to add a new fragment.
				this.nextFreeIndexEntry = this.entriesPerFragment;
				// Find the first unused entry.
				for (int i = this.entriesPerFragment - 1; i >= 0; i--)
				{
					ObjectStorageIndexEntry entry = ObjectStorageIndexEntry.ReadUnsortedEntry(this.reader, indexOffset,
						this.fileVersion);
					if(entry.IsUsed)
					{
						this.nextFreeIndexEntry = (uint)i + 1;
						break;
					}
					indexOffset -= ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion);
				}
			}
			else
			{
				this.nextFreeIndexEntry = this.entriesPerFragment;
			}

			return newIndex;
		}

		/// <summary>
		/// Locates the entry for the given object ID.
		/// </summary>
		/// <param name="id">The object ID.</param>
		/// <returns>The ObjectStorageIndexEntry for the object or null if the object doesn't exist.</returns>
		private ObjectStorageIndexEntry FindEntry(string id)
		{
			// Stored entries are always only in memory.
			if (index.ContainsKey(id))
				return index[id];

			// If the index is completely in-memory we should not find the object at this point.
			if(this.indexLocationType == IndexLocationTypes.InMemory)
				return null;
			
			//For a partially in-memory index we should try a few more things.
			
			// First try the sorted index if there is one.
			ObjectStorageIndexEntry indexEntry = this.SearchInSortedFileIndex(id);

			// If we didn't find the index entry in the sorted index try the unsorted index.
			if (indexEntry == null)
			{
				indexEntry = this.SearchInUnsortedFileIndex(id);
			}
			
			return indexEntry;
		}

		private void EvaluateForPacking()
		{
			// With no entries at all, PercentSorted is 0, which makes percentUnsorted 100.
			int percentUnsorted = 100 - this.PercentSorted;

			switch (this.AutoReindex)
			{
				case AutoReindexTypes.PackBasedOnCount:
					if (this.unsortedEntries < this.AutoReindexWhenUnpackedCountAbove)
						return;

					break;

				case AutoReindexTypes.PackBasedOnPercent:
					if (percentUnsorted < this.AutoReindexWhenUnpackedPercentageAbove)
						return;
					break;

				case AutoReindexTypes.PackBasedOnCountOrPercent:
					// Both thresholds must be reached for a pack to run. For example, 1200
					// unsorted out of 5000 entries is only 24%, so no pack happens.
					if (this.unsortedEntries < this.AutoReindexWhenUnpackedCountAbove ||
						percentUnsorted < AutoReindexWhenUnpackedPercentageAbove)
					{
						return;
					}
					break;

					// If packing is done manually skip the rest of this method.
				default:
					return;
			}
			this.DoPack(false);
		}

		/// <summary>
		/// Performs the packing operation.
		/// </summary>
		/// <param name="shrink">If true shrinks the backing storage.</param>
		private void DoPack(bool shrink)
		{
			// Load the index.
			Dictionary<string, ObjectStorageIndexEntry> index = this.index;
			if (this.indexLocationType != IndexLocationTypes.InMemory)
			{
				index = this.ProcessEntireIndex(true);
			}
            
			// Create a new temp storage area.
			ObjectStreamStorage tempStorage = this.CreateTempStorage(this.entriesPerFragment);

			// Copy valid entries into a new sorted list.
			List<ObjectStorageIndexEntry> entries = new List<ObjectStorageIndexEntry>(index.Values
					.Where(e => e.IsUsed));
			
			// string.CompareTo is culture-sensitive. The binary search in SearchInSortedFileIndex
			// uses the same comparison, and the two must agree on ordering.
			entries.Sort((ObjectStorageIndexEntry a, ObjectStorageIndexEntry b) => a.Name.CompareTo(b.Name));

			// Write the entries to the new storage and copy the contents of the old storages as well.
			ObjectStorageIndexEntry[] written = new ObjectStorageIndexEntry[entries.Count];
			// Space to write the sorted index.
			tempStorage.storage.Position = tempStorage.storage.Length;
			// Space is reserved for the offset table, one uint per entry, right after the temp
			// storage's 18-byte header. The entries themselves follow it.
			tempStorage.writer.Write(new byte[written.Length * 4]);
			// Write out the sorted index entries (skinny).
			for (int i = 0; i < written.Length; i++)
			{
				// Passing an index offset of 0 makes Write record the current stream position as
				// the entry's IndexOffset.
				written[i] = ObjectStorageIndexEntry.CreateSortedEntry(0, entries[i].Name, 0, 0, this.fileVersion);
				written[i].Write(tempStorage.writer);
			}
			// Write the sorted index entries' offsets.
			tempStorage.storage.Position = 18;
			for (int i = 0; i < written.Length; i++)
			{
				// After the table rewrite, the stream position is no longer at the end. The
				// following data writes do not depend on it, because they use explicit offsets.
				tempStorage.writer.Write(written[i].IndexOffset.Value);
			}
			// Write the data.
			for (int i = 0; i < written.Length; i++)
			{
				// Data must be read from this store before ExchangeStorage replaces it.
				byte[] buffer = entries[i].ReadData(this.reader);
				ObjectStorageIndexEntry tempEntry = written[i];
				// Each record is appended at the current end of the temp stream, and then its
				// sorted entry is rewritten in place.
				tempEntry.RecordOffset = (uint)tempStorage.storage.Length;
				tempEntry.RecordLength = (uint)buffer.Length;
				tempEntry.UpdateRecordInformation(tempStorage.writer);
				tempEntry.WriteData(tempStorage.writer, buffer);
			}

			// Update the sorted index count.
			tempStorage.storage.Position = 6;
			// This writes sortedEntries at header offset 6. The unsorted count in the temp storage
			// is left untouched.
			tempStorage.writer.Write((uint)written.Length);

			// Exchange the temp stream with the regular one.
			this.ExchangeStorage(tempStorage);
		}

		/// <summary>
		/// Searches the sorted file index for an object.
		/// </summary>
		/// <param name="id">The object ID.</param>
		/// <returns>The entry for the object if found.</returns>
		private ObjectStorageIndexEntry SearchInSortedFileIndex(string id)
		{
			// If there are no sorted entries then indexOffsets will be null.
			if (this.sortedEntries == 0)
				return null;

			int min = this.sortedIndexOffsets.GetLowerBound(0);
			int max = this.sortedIndexOffsets.GetUpperBound(0);

			// Binary search.
			while (max >= min)
			{
				// Halving min + max can overflow only past int.MaxValue / 2 entries, which the
				// uint offsets cannot reach.
				int mid = (min + max) / 2;
				ObjectStorageIndexEntry indexEntry = this.GetSortedIndexEntryByPos(mid);

				if (indexEntry == null)
					return null;

				// For on-demand index locations keep the entries in-memory.
				if (this.indexLocationType == IndexLocationTypes.OnDemand && indexEntry.IsUsed && !this.index.ContainsKey(indexEntry.Name))
				{
					this.index[indexEntry.Name] = indexEntry;
				}

				int result = id.CompareTo(indexEntry.Name);
				if (result == 0)
				{
					// A match on a deleted sorted entry returns null and does not go on to search
					// the unsorted index for the same name.
					return indexEntry.IsUsed ? indexEntry : null;
				}
				else if (result < 1)
				{
					max = mid - 1;
				}
				else
				{
					min = mid + 1;
				}
			}
            
			// Not in the sorted file index if we get here.
			return null;
		}

		/// <summary>
		/// Gets a specific sorted index entry by its actual position.
		/// </summary>
		/// <param name="pos">The position (0-entryCount).</param>
		/// <returns>The ObjectStorageIndexEntry for the given position.</returns>
		private ObjectStorageIndexEntry GetSortedIndexEntryByPos(int pos)
		{
			// The check allows pos equal to Length. The binary search never passes that value.
			if (this.sortedIndexOffsets == null || pos < 0 || pos > this.sortedIndexOffsets.Length)
				throw new IndexOutOfRangeException();

			return ObjectStorageIndexEntry.ReadSortedEntry(this.reader, this.sortedIndexOffsets[pos], this.fileVersion);
		}
       
		/// <summary>
		/// Searches the fragmented index for an Object.
		/// </summary>
		/// <param name="id">The Object ID.</param>
		/// <returns>The entry for the object if found.</returns>
		private ObjectStorageIndexEntry SearchInUnsortedFileIndex(string id)
		{
			if (this.unsortedEntries == 0)
				return null;

			// This scans up to unsortedEntries slots in order across the fragments. Because
			// deletes never lower the count, it covers every slot that was ever allocated.
			for (int i = 0; i < this.unsortedEntries; i++)
			{
				ObjectStorageIndexEntry entry = this.GetUnsortedIndexEntryByPos(i);
				if (entry != null && entry.IsUsed && id.CompareTo(entry.Name) == 0)
				{
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the unsorted index entry in the given 0 - n position.
		/// </summary>
		/// <param name="pos">The 0 based position.</param>
		/// <returns>An ObjectStorageIndexPoistion.</returns>
		private ObjectStorageIndexEntry GetUnsortedIndexEntryByPos(int pos)
		{
			// For example, with 100 entries per fragment, pos 250 is slot 50 of fragment 2.
			int fragment = pos / this.entriesPerFragment;
			int fPos = pos % this.entriesPerFragment;

			// Get the offset of the entry.
			uint fragOff = (uint)(this.fragments[fragment] + (fPos * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion)));

			if (fragOff > this.storage.Length)
				return null;

			return ObjectStorageIndexEntry.ReadUnsortedEntry(this.reader, fragOff, this.fileVersion);
		}

		/// <summary>
		/// Disposes part of the object.
		/// </summary>
		public void Dispose()
		{
			if (this.storage != null)
			{
				// Close and Dispose on a Stream release the same resources. The reader and writer
				// wrap this stream and are not disposed separately.
				this.storage.Close();
				this.storage.Dispose();
			}
		}
		#endregion

		internal DataGraph Data { get; set; }
	}

	public class StorageToLargeException :Exception
	{
		public StorageToLargeException()
		{

		}
	}
}
