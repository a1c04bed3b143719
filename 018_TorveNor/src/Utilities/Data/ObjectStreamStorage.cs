/*
 * Stores named byte blobs in one seekable stream. An 18-byte header holds the marker, the version,
 * the fragment size and the two entry counts, and ends with a pointer to the first fragment. A
 * table of sorted-entry offsets follows, then data and a chain of fixed-size fragments of unsorted
 * index entries. New ids always get an unsorted slot, and lookups binary-search the sorted table
 * before scanning the fragments. Repacking (DoPack) copies every live record in name order into a
 * fresh storage from CreateTempStorage and hands it to ExchangeStorage. Only Put, Get, Delete,
 * Reindex and List take syncRoot.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// Subclasses supply the stream through Init and decide how the packed temp storage replaces
	/// the current one.
	/// </summary>
	public abstract class ObjectStreamStorage : IDisposable
	{
		/// <summary>
		/// InMemory keeps every live entry in index; other modes fill index as a lookup cache and
		/// re-read the file when a full list is needed.
		/// </summary>
		protected IndexLocationTypes indexLocationType;

		protected Stream storage;
		private BinaryReader reader;
		private BinaryWriter writer;

		private char fileVersion;
		protected ushort entriesPerFragment;
		/// <summary>
		/// Stream offsets of the unsorted fragments, rebuilt from the on-disk chain by
		/// ProcessEntireIndex and sorted ascending.
		/// </summary>
		private List<uint> fragments;
		/// <summary>
		/// Next unused slot in the last fragment; a value equal to entriesPerFragment means a new
		/// fragment must be added first.
		/// </summary>
		private uint nextFreeIndexEntry;
		private Dictionary<string, ObjectStorageIndexEntry> index;
		/// <summary>
		/// Offsets of sorted index entries in name order, read from byte 18 onward; binary search
		/// relies on this order.
		/// </summary>
		private uint[] sortedIndexOffsets;

		private uint sortedEntries;
		private uint unsortedEntries;

		private int packPercentThreshold;
		private int packUnpackedThreshold;
		private AutoReindexTypes autoReindexType;

		private const ushort DefaultEntriesPerFragment = 100;
		private const char DefaultFileVersion = '2';
		private const int DefaultPackPercentThreshold = 30;
		private const int DefaultUnpackagedTheshold = 1000;

		private object syncRoot = new object();
		protected ObjectStreamStorage()
		{
			this.entriesPerFragment = DefaultEntriesPerFragment;
			this.AutoReindexWhenUnpackedPercentageAbove = DefaultPackPercentThreshold;
			this.AutoReindexWhenUnpackedCountAbove = DefaultUnpackagedTheshold;
			this.AutoReindex = AutoReindexTypes.PackBasedOnCountOrPercent;
			this.fileVersion = DefaultFileVersion;

		}
		protected abstract ObjectStreamStorage CreateTempStorage(int fragmentSize);

		protected abstract void ExchangeStorage(ObjectStreamStorage newStorage);

		#region Properties
		public uint StorageSize
		{
			// Cast to uint, so streams of 4 GiB or more report a wrapped size; all stored offsets
			// are uint as well.
			get { return (uint) storage.Length; }
		}

		public int Length
		{
			// In non-InMemory modes this reads the whole index from the stream on every call.
			get { return this.List().Length; }
		}
		/// <summary>
		/// Larger numbers are better performance (get, list are faster)
		/// </summary>
		public int PercentSorted
		{
			get
			{
				long total = sortedEntries + unsortedEntries;
				if (total == 0)
					return 0;

				// Example: 700 sorted and 300 unsorted entries give 700*100/1000 = 70; the long
				// math keeps 100*count from overflowing uint.
				return (int)((sortedEntries*100L)/total);
			}
		}
		public int AutoReindexWhenUnpackedPercentageAbove
		{
			get { return this.packPercentThreshold; }
			set
			{
				if (value < 0 || value > 100)
					throw new Exception("Invalid percentage value");
				this.packPercentThreshold = value;
			}
		}
		public int AutoReindexWhenUnpackedCountAbove
		{
			get { return this.packUnpackedThreshold; }
			set
			{
				if (value < 0)
					throw new Exception("Invalid threshold value");
				this.packUnpackedThreshold = value;
			}
		}
		public AutoReindexTypes AutoReindex
		{
			get { return this.autoReindexType; }
			set { this.autoReindexType = value; }
		}
		#endregion

		/// <summary>
		/// Must run before any other member, because it creates the reader, writer, index and
		/// fragment list that everything else uses.
		/// </summary>
		protected void Init(Stream storageStream, IndexLocationTypes indexLocation)
		{
			this.indexLocationType = indexLocation;
			if (!storageStream.CanRead || !storageStream.CanWrite || !storageStream.CanSeek)
				throw new Exception("Invalid stream type: " + storageStream.GetType());

			storage = storageStream;
			reader = new BinaryReader(storage);
			writer = new BinaryWriter(storage);

			index = new Dictionary<string, ObjectStorageIndexEntry>();
			fragments = new List<uint>();

			// Header layout: bytes 0-2 marker, 3 version, 4-5 fragment size, 6-9 sorted count,
			// 10-13 unsorted count, 14-17 first fragment offset.
			if (storageStream.Length == 0)
			{
				//new file
				var headerMarker = "OFS";
				writer.Write(System.Text.Encoding.UTF8.GetBytes(headerMarker));
				writer.Write(this.fileVersion);
				writer.Write(this.entriesPerFragment);
				writer.Write((sortedEntries = 0));
				writer.Write((unsortedEntries = 0));
				writer.Write((uint) 0);	//last fragment offset
				sortedIndexOffsets = new uint[0];
				// No fragment exists yet, so the first Put of a new id allocates one.
				this.nextFreeIndexEntry = this.entriesPerFragment;
			}
			else
			{
				// Anything shorter than the 18-byte header cannot be parsed.
				if (storageStream.Length < 18)
				{
					throw new Exception();
				}

				reader.BaseStream.Position = 0;
				var headerMarker = Encoding.UTF8.GetString(reader.ReadBytes(3), 0, 3);
				if (headerMarker != "OFS")
					throw new Exception("Invalid header");

				// The version is written as a char but read back as a single byte, so only
				// one-byte versions such as the default round-trip.
				this.fileVersion = (char) reader.ReadByte();
				this.entriesPerFragment = reader.ReadUInt16();
				this.sortedEntries = reader.ReadUInt32();
				this.unsortedEntries = reader.ReadUInt32();
				// Rejects a sorted count whose offset table could not fit in the stream before
				// array allocation.
				if (this.sortedEntries > (storageStream.Length - 18) / sizeof(uint))
					throw new Exception("Invalid header");
				this.sortedIndexOffsets = new uint[(int)this.sortedEntries];
				if (this.sortedIndexOffsets.Length > 0)
				{
					storage.Position = 18;
					for (int i = 0; i < this.sortedIndexOffsets.Length; i++)
						this.sortedIndexOffsets[i] = reader.ReadUInt32();
				}

				// Both branches walk the fragment chain to rebuild fragments and
				// nextFreeIndexEntry; only InMemory keeps the loaded entries.
				if (indexLocationType == IndexLocationTypes.InMemory)
					index = this.ProcessEntireIndex(true);
				else
					this.ProcessEntireIndex(false);
			}
		}

		public void Put(string id, byte[] data)
		{
			lock (syncRoot)
				this.PutData(id, data, ObjectPutType.NoDuplicateCheck);	//the default way is to ignore checking because calling code generally knows if the entry was new or not.
		}
		public void Put(string id, byte[] data, ObjectPutType checkExist)
		{
			lock (syncRoot)
				this.PutData(id, data, checkExist);
		}

		public byte[] Get(string id)
		{
			lock (syncRoot)
			{
				ObjectStorageIndexEntry searchEntry = this.FindEntry(id);
				if (searchEntry != null)
				{
					// The entry's offset and length select the bytes that are read.
					return searchEntry.ReadData(this.reader);
				}

				return null;
			}
		}

		public void Delete(string id)
		{
			lock (syncRoot)
			{
				ObjectStorageIndexEntry searchEntry = this.FindEntry(id);
				if (searchEntry != null)
				{
					// The slot stays in the file marked unused and the counts are not changed;
					// only a repack drops it.
					searchEntry.MarkAsDeleted();
					searchEntry.UpdateRecordInformation(this.writer);
					this.index.Remove(id);
				}
			}
		}

		public void Reindex()
		{
			Reindex(false);
		}
		public void Reindex(bool shrink)
		{
			lock (syncRoot)
				this.DoPack(shrink);
		}

		public string[] List()
		{
			lock (syncRoot)
			{
				string[] returnList;
				Dictionary<string, ObjectStorageIndexEntry> searchIndex;
				if (this.indexLocationType == IndexLocationTypes.InMemory)
					searchIndex = this.index;
				else
					searchIndex = this.ProcessEntireIndex(true);

				returnList = new string[searchIndex.Count];
				searchIndex.Keys.CopyTo(returnList, 0);
				return returnList;
			}
		}

		private void PutData(string id, byte[] data, ObjectPutType checkExistence)
		{
			this.PutData(id, data, checkExistence, true);
		}
		private void PutData(string id, byte[] data, ObjectPutType checkExistence, bool allowIndexExpansion)
		{
			// Throws StorageToLargeException when a configured size limit above 100 would be
			// exceeded. Otherwise a fragment size other than 100 triggers a repack before the
			// write.
			if (TorveNor.Design.ConfigurationStorage.DataGraph.MaxSize > 100 && Data != null && Data.Size + data.Length > TorveNor.Design.ConfigurationStorage.DataGraph.MaxSize)
			{
				throw new StorageToLargeException();
			}
			else if (this.entriesPerFragment != 100 && allowIndexExpansion)
				this.DoPack(false);

			ObjectStorageIndexEntry entry = null;

			byte[] idBytes = System.Text.Encoding.UTF8.GetBytes(id);
			// The id is limited to 255 UTF-8 bytes, not 255 characters.
			if (idBytes.Length > 255)
				throw new Exception("ID string too long.");

			// With NoDuplicateCheck, an existing id gets a second index entry. ProcessEntireIndex
			// then keeps whichever entry it reads last for that name.
			if (checkExistence == ObjectPutType.Safe)
				entry = this.FindEntry(id);

			// A new record that fits in the old space overwrites the data in place and shortens
			// the length. Otherwise the data is appended at the stream end.
			if (entry != null && entry.RecordLength >= data.Length)
			{
				entry.RecordLength = (uint)data.Length;
			}
			else
			{
				if (entry == null)
				{
					entry = this.CreateNewEntry(id);
				}

				entry.RecordOffset = (uint)this.storage.Length;
				entry.RecordLength = (uint)data.Length;
			}
			entry.UpdateRecordInformation(this.writer);

			entry.WriteData(this.writer, data);

			// Runs after the write, so a repack can happen inside any Put and replaces the storage
			// beneath the caller.
			if (this.AutoReindex != AutoReindexTypes.Off)
				this.EvaluateForPacking();
		}

		private ObjectStorageIndexEntry CreateNewEntry(string id)
		{
			// Example with 100 per fragment: after slot 99 is used nextFreeIndexEntry becomes 100,
			// and this branch appends a new fragment at the end of the stream.
			if (this.nextFreeIndexEntry >= this.entriesPerFragment)
			{
				//add fragment
				uint fragmentOffset = (uint)this.storage.Length;
				// The first fragment is linked from header byte 14. Later ones are linked from the
				// next pointer that follows the previous fragment's last slot.
				if (this.fragments.Count == 0)
				{
					this.storage.Position = 14;
				}
				else
				{
					this.storage.Position = this.fragments[this.fragments.Count - 1] +
					                        this.entriesPerFragment * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion);
				}
				this.writer.Write(fragmentOffset);
				this.fragments.Add(fragmentOffset);

				//write blank index entries
				this.storage.Position = fragmentOffset;
				for (int i = 0; i < this.entriesPerFragment; i++)
				{
					this.writer.Write(ObjectStorageIndexEntry.BlankUnsortedIndexEntry, 0, (int)ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
				}

				// A zero next pointer ends the chain that ProcessEntireIndex follows.
				this.writer.Write((uint) 0);	//next fragment pointer
				this.nextFreeIndexEntry = 0;
			}

			//write the new index
			var pos = this.fragments[this.fragments.Count - 1] +
			          ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion) * this.nextFreeIndexEntry;

			this.nextFreeIndexEntry++;

			var entry = ObjectStorageIndexEntry.CreateUnsortedEntry(pos, id, 0, 0, this.fileVersion);
			entry.Write(this.writer);
			// Keeps the header count in step, because unsorted searches and ProcessEntireIndex
			// rely on it.
			this.SetUnsortedEntries(this.unsortedEntries + 1);

			if (this.indexLocationType == IndexLocationTypes.InMemory)
				this.index[id] = entry;

			return entry;
		}

		private void SetUnsortedEntries(uint count)
		{
			if (this.unsortedEntries == count)
				return;
			this.unsortedEntries = count;
			// Byte 10 is the unsorted count field in the header.
			this.writer.BaseStream.Seek(10, SeekOrigin.Begin);
			this.writer.Write(this.unsortedEntries);
		}
	
		/// <summary>
		/// Follows the fragment chain from header byte 14 to rebuild fragments. With load set, it
		/// also returns every used entry keyed by name, with unsorted entries overriding sorted
		/// ones of the same name.
		/// </summary>
		private Dictionary<string, ObjectStorageIndexEntry> ProcessEntireIndex(bool load)
		{
			var allRecords = new Dictionary<string, ObjectStorageIndexEntry>();

			ObjectStorageIndexEntry entry;

			if (this.sortedEntries != 0 && load)
			{
				foreach (uint index in this.sortedIndexOffsets)
				{
					entry = ObjectStorageIndexEntry.ReadSortedEntry(this.reader, index, this.fileVersion);
					
					if(!entry.IsUsed)
						continue;

					allRecords[entry.Name] = entry;
				}
			}

			fragments = new List<uint>();

			// When the header count is zero the chain is not read, so fragments stays empty.
			if (this.unsortedEntries != 0)
			{
				this.storage.Position = 14;
				uint nextFragment = this.reader.ReadUInt32();
				while (nextFragment != 0)
				{
					this.fragments.Add(nextFragment);

					if (load)
					{
						for (uint i = 0; i < this.entriesPerFragment; i++)
						{
							entry = ObjectStorageIndexEntry.ReadUnsortedEntry(this.reader,
							                                                  nextFragment +
							                                                  (i*
							                                                   ObjectStorageIndexEntry.UnsortedIndexEntrySize(
								                                                   this.fileVersion)), this.fileVersion);
							if (entry.IsUsed)
								allRecords[entry.Name] = entry;
						}
					}
					else
						this.storage.Position = nextFragment + this.entriesPerFragment*ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion);

					nextFragment = this.reader.ReadUInt32();
				}

				//always order the fragments to improve performance
				this.fragments.Sort();
			}

			// Scans the last fragment backwards for its highest used slot. Example: last used slot
			// 41 of 100 gives nextFreeIndexEntry 42, and a fully unused fragment leaves it at 100.
			if (this.fragments.Count > 0)
			{
				uint lastFragmentPos = this.fragments[this.fragments.Count - 1];
				uint position = lastFragmentPos +
				                (uint)
				                ((this.entriesPerFragment - 1)*ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
				this.nextFreeIndexEntry = this.entriesPerFragment;
				for (int i = this.entriesPerFragment - 1; i >= 0; i--)
				{
					var freeTest = ObjectStorageIndexEntry.ReadUnsortedEntry(this.reader, position, this.fileVersion);
					if (freeTest.IsUsed)
					{
						this.nextFreeIndexEntry = (uint)i + 1;
						break;
					}
					position -= ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion);
				}

			}
			else
				this.nextFreeIndexEntry = this.entriesPerFragment;

			return allRecords;
		}

		private ObjectStorageIndexEntry FindEntry(string id)
		{
			// A cached hit is returned even in OnDemand mode, so a cache entry is only dropped
			// when Delete removes it.
			if (index.ContainsKey(id))
				return index[id];
			else if (this.indexLocationType == IndexLocationTypes.InMemory) //RAM index
				return null;

			ObjectStorageIndexEntry entry = this.SearchInSortedFileIndex(id);
			if (entry == null)
				entry = this.SearchInUnsortedFileIndex(id);

			return entry;
		}

		private void EvaluateForPacking()
		{
			// CountOrPercent returns unless both the count and the percentage reach their
			// thresholds. Example: 1200 unsorted out of 4000 is 30 percent, which meets the
			// defaults of 1000 and 30.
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
					if (this.unsortedEntries < this.AutoReindexWhenUnpackedCountAbove
					    || percentUnsorted < this.AutoReindexWhenUnpackedPercentageAbove)
						return;
					break;
				
				default:
					{
						return;
					}
			}

			this.DoPack(false);
		}

		/// <summary>
		/// The shrink argument does not change what this method does.
		/// </summary>
		private void DoPack(bool shrink)
		{
			Dictionary<string, ObjectStorageIndexEntry> searchIndex = index;

			if (this.indexLocationType != IndexLocationTypes.InMemory)
			{
				searchIndex = this.ProcessEntireIndex(true);
			}

			ObjectStreamStorage tempStorage = this.CreateTempStorage(this.entriesPerFragment);

			// Deleted entries are dropped, and the rest are ordered with string.CompareTo. The
			// binary search uses the same comparison, so the two must stay identical.
			var orderedList = new List<ObjectStorageIndexEntry>(searchIndex.Values.Where(e => e.IsUsed).ToList());
			orderedList.Sort((a, b) => a.Name.CompareTo(b.Name));

			var allEntries = new ObjectStorageIndexEntry[orderedList.Count];

			// Reserves one uint per entry for the offset table. Init reads that table from byte
			// 18, so the temp stream must hold only its header at this point.
			tempStorage.storage.Position = tempStorage.storage.Length;
			tempStorage.writer.Write(new byte[allEntries.Length * sizeof(uint)]);	//blank pointers

			for (int i = 0; i < allEntries.Length; i++)
			{
				allEntries[i] = ObjectStorageIndexEntry.CreateSortedEntry(0, orderedList[i].Name, 0, 0, this.fileVersion);
				allEntries[i].Write(tempStorage.writer);
			}

			// Now that each sorted entry has been written, its recorded offset fills the table
			// reserved above.
			tempStorage.storage.Position = 18;
			for (int i = 0; i < allEntries.Length; i++)
			{
				tempStorage.writer.Write(allEntries[i].IndexOffset.Value);
			}

			for (int i = 0; i < allEntries.Length; i++)
			{
				// Record bytes come from this storage through the old entries and are appended to
				// the temp storage one by one.
				var data = orderedList[i].ReadData(this.reader);

				var sortEntry = allEntries[i];

				sortEntry.RecordOffset = (uint)tempStorage.storage.Length;
				sortEntry.RecordLength = (uint)data.Length;
				sortEntry.UpdateRecordInformation(tempStorage.writer);

				sortEntry.WriteData(tempStorage.writer, data);
			}

			// Byte 6 is the sorted count. The unsorted count keeps whatever value the temp
			// storage's header already holds.
			tempStorage.storage.Position = 6;
			tempStorage.writer.Write((uint) allEntries.Length);

			//replace this storage
			this.ExchangeStorage(tempStorage);
		}

		/// <summary>
		/// Binary search over the name-ordered offset table, reading each probed entry from the
		/// stream.
		/// </summary>
		private ObjectStorageIndexEntry SearchInSortedFileIndex(string id)
		{
			if (this.sortedEntries == 0)
				return null;

			int low = this.sortedIndexOffsets.GetLowerBound(0);
			int high = this.sortedIndexOffsets.GetUpperBound(0);
			while (low <= high)
			{
				int middle = (low + high)/2;
				var entry = this.GetSortedIndexEntryByPos(middle);
				if (entry == null)
					return null;
				// OnDemand caches every used entry it probes, not only the match, so later lookups
				// can skip the stream.
				if (this.indexLocationType == IndexLocationTypes.OnDemand && entry.IsUsed && !this.index.ContainsKey(entry.Name))
					this.index[entry.Name] = entry;

				int comp = id.CompareTo(entry.Name);
				if (comp == 0)
				{
					return entry.IsUsed ? entry : null;
				}

				if (comp > 0)
					low = middle + 1;
				else
					high = middle - 1;
			}

			return null;
		}

		private ObjectStorageIndexEntry GetSortedIndexEntryByPos(int pos)
		{
			if (this.sortedIndexOffsets == null || pos < 0 || pos > this.sortedIndexOffsets.Length)
				throw new IndexOutOfRangeException();

			return ObjectStorageIndexEntry.ReadSortedEntry(this.reader, this.sortedIndexOffsets[pos], this.fileVersion);
		}

		private ObjectStorageIndexEntry SearchInUnsortedFileIndex(string id)
		{
			if (this.unsortedEntries == 0)
				return null;

			// Slot positions come from unsortedEntries and fragments, so both must be current.
			// Slots are counted across fragments in list order.
			for (int i = 0; i < this.unsortedEntries; i++)
			{
				var entry = this.GetUnsortedIndexEntryByPos(i);
				if (entry == null)
					continue;

				if (entry.IsUsed && id.CompareTo(entry.Name) == 0)
					return entry;
			}

			return null;
		}

		private ObjectStorageIndexEntry GetUnsortedIndexEntryByPos(int pos)
		{
			// Example with 100 per fragment: position 250 maps to fragment 2, slot 50.
			int frag = pos/this.entriesPerFragment;
			int inFragPos = pos%this.entriesPerFragment;

			uint location = (uint)(this.fragments[frag] + inFragPos*ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
			// Offsets past the end of the stream yield null and the caller skips them.
			if (location > this.storage.Length)	//if someone deleted the data and are using this index for some strange reason...
				return null;

			return ObjectStorageIndexEntry.ReadUnsortedEntry(this.reader, location, this.fileVersion);
		}

		#region Disposable
		public void Dispose()
		{
			if (this.storage != null)
			{
				this.storage.Close();
				this.storage.Dispose();
			}
		}
		#endregion

		public uint SortedEntriesCount
		{
			get { return this.sortedEntries; }
		}

		public uint UnsortedEntriesCount
		{
			get { return this.unsortedEntries; }
		}

		public uint EntriesPerFragment
		{
			get { return this.entriesPerFragment; }
		}

		public int FragmentCount
		{
			get { return this.fragments.Count; }
		}

		/// <summary>
		/// Reads each entry lazily, without taking syncRoot.
		/// </summary>
		public IEnumerable<ObjectStorageIndexEntry> GetSortedEntries()
		{
			if (this.sortedIndexOffsets != null && this.sortedIndexOffsets.Length != 0)
			{
				for (int i = 0; i < this.sortedIndexOffsets.Length; i++)
				{
					var entry = ObjectStorageIndexEntry.ReadSortedEntry(this.reader, this.sortedIndexOffsets[i], this.fileVersion);
					yield return entry;
				}
			}
		}

		public IEnumerable<ObjectStorageIndexEntry> GetUnsortedEntries(int fragment)
		{
			// Refreshes fragments before the index check. Because this is an iterator, the refresh
			// runs on the first MoveNext and not when the method is called.
			this.ProcessEntireIndex(false);
			if (fragment >= 0 && this.fragments != null && fragment < this.fragments.Count)
			{
				this.storage.Position = this.fragments[fragment];
				for (int i = 0; i < this.entriesPerFragment; i++)
				{
					// With no explicit offset, the reads follow on from the fragment start set
					// above. Other stream use during enumeration would move that position.
					var entry = ObjectStorageIndexEntry.ReadUnsortedEntry(this.reader, null, this.fileVersion);
					yield return entry;
				}
			}
		}

		public BinaryReader Reader
		{
			get { return this.reader; }
		}

		/// <summary>
		/// When set, Put checks the combined size against the DataGraph limit.
		/// </summary>
		internal Design.ConfigurationStorage.DataGraph Data { get; set; }
	}

	/// <summary>
	/// Thrown by Put when a write would push the tracked data size past the configured maximum.
	/// </summary>
	public class StorageToLargeException : Exception
	{
		public StorageToLargeException() : base() { }
	}
}
