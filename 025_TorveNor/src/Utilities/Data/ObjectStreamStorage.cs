using System;
using System.Text; 
using System.Collections.Generic; 
using System.IO;
using System.Linq;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// Header layout: "OFS"(3) version(1) entriesPerFragment(2) sortedCount(4) unsortedCount(4)
	/// firstFragmentOffset(4), 18 bytes in all. Sorted offsets follow at 18; unsorted entries live
	/// in chained fragments.
	/// </summary>
	public abstract class ObjectStreamStorage : IDisposable
	{
		private const ushort DefaultEntriesPerFragment = 100;
		private const char DefaultFileVersion = '2';

		private const int DefaultPackPercentThreshold = 30;
		private const int DefaultUnpackagedTheshold = 1000;

		//We initialize this in init
		protected IndexLocationTypes	indexLocationType;
		protected Stream				storage;
		private BinaryReader			reader;
		private BinaryWriter			writer;
        private char                    fileVersion;

		protected ushort				entriesPerFragment;
		
		private List<uint>				fragments;
		/// <summary>
		/// Equal to entriesPerFragment when the last fragment is full or missing, which makes
		/// CreateNewEntry allocate a new fragment.
		/// </summary>
		private uint					nextFreeIndexEntry;								// points to the first free index entry
		private Dictionary<string, ObjectStorageIndexEntry> index;
        private uint[]                  sortedIndexOffsets;

		private uint					sortedEntries;									// Count of sorted entries in sorted file index
		private uint					unsortedEntries;								// Count of total items in all unsorted indices

		private int packPercentThreshold;
		private int packUnpackedThreshold;
		private AutoReindexTypes autoReindexType;

        protected abstract ObjectStreamStorage CreateTempStorage(int fragmentSize);

		protected abstract void ExchangeStorage(ObjectStreamStorage newStorage);

		/// <summary>
		/// Gets the size of the buffer used to store the serialized object in bytes.
		/// </summary>
		public uint StorageSize{get{return (uint) this.storage.Length;}}
		
		/// <summary>
		/// Gets the number of objects stored in the storage
		/// </summary>
		public int Length { get { return List().Length; } }

		/// <summary>
		/// Returns an estimated percentage of how much of the index is sorted.
		/// </summary>
		public int PercentSorted
		{
            get 
			{
                long total = sortedEntries + unsortedEntries;
                if (total == 0)
                    return 0;

                // Rounds down; for example 2 sorted and 1 unsorted gives 200 / 3 = 66.
                return (int)((long)(sortedEntries * 100UL) / total);
            }
		}


		/// <summary>
		/// Get/Sets the percentage of items stored in unsorted file index before the storage starts auto reindexing.
		/// When this value is changed, the already stored items in the unsorted index will not be affected by the change.
		/// only future operations (like put) will do the check.
		/// <para>USE ONLY IF AutoReindex is set to PackBasedOnPercent or PackBasedOnCountOrPercent</para>
		/// </summary>
		public int AutoReindexWhenUnpackedPercentageAbove
		{
			get
			{
				return packPercentThreshold;
			}
			set
			{
				if((value < 0 || value > 100)) throw (new Exception("Invalid percentage value"));
				packPercentThreshold = value;
			}
		}		

		/// <summary>
		/// Get/Sets the maximum number of unindexed objects to keep before the storage starts auto reindexing.
		/// When this value is changed, the already stored items in the unsorted index will not be affected by the change.
		/// only future operations (like put) will do the check.
		/// <para>USE ONLY IF AutoReindex is set to PackBasedOnCount or PackBasedOnCountOrPercent</para>
		/// </summary>
		public int AutoReindexWhenUnpackedCountAbove
		{
			get
			{
				return packUnpackedThreshold;
			}
			set
			{
				if (value < 0) throw (new Exception("Invalid threshold value"));
				packUnpackedThreshold = value;
			}
		}

		/// <summary>
		/// Gets/Sets a value indicating whether the storage should automatically be reindexed on every put operation.
		/// This is checked after every new object is added to the storage
		/// </summary>
		public AutoReindexTypes AutoReindex
		{
			get{ return this.autoReindexType; } 
			set{ this.autoReindexType = value;}
		}

        private object syncRoot = new object();

		#region -- Init Overloads --

		internal TorveNor.Design.ConfigurationStorage.DataGraph Data { get; set; }
		
		protected ObjectStreamStorage()
		{
			entriesPerFragment = DefaultEntriesPerFragment;					
			AutoReindexWhenUnpackedPercentageAbove = DefaultPackPercentThreshold;				
			AutoReindexWhenUnpackedCountAbove = DefaultUnpackagedTheshold;		
			AutoReindex = AutoReindexTypes.PackBasedOnCountOrPercent; 	
            fileVersion = DefaultFileVersion;
		}

		protected void Init(Stream storageStream, IndexLocationTypes indexLocation)
		{
			this.indexLocationType = indexLocation;

			// Every operation seeks and overwrites at fixed offsets, so a forward-only or
			// read-only stream cannot work.
			if(!storageStream.CanRead || !storageStream.CanWrite || !storageStream.CanSeek) throw new Exception("Invalid stream type: " + storageStream.GetType());

			// Initialize I/O stream
			this.storage = storageStream;
            reader = new BinaryReader(storage);
            writer = new BinaryWriter(storage);
			index = new Dictionary<string, ObjectStorageIndexEntry>();
            fragments = new List<uint>();

            // Open storage
            if (storageStream.Length == 0)
            {
                //write a new index.
                string header = "OFS";
                writer.Write(System.Text.Encoding.UTF8.GetBytes(header));                   // 3 bytes	-> header
                writer.Write(fileVersion);                                                  // 1 bytes	-> file version
                writer.Write(entriesPerFragment);                                           // 2 bytes	-> entries per fragment
                sortedEntries = unsortedEntries = 0;
                writer.Write(sortedEntries);                                                // 4 bytes	-> Number of sorted index entries
                writer.Write(unsortedEntries);                                              // 4 bytes	-> Number of unsorted index entries
                writer.Write((uint)0);                                                      // 4 bytes	-> Offset of first index fragment
                this.sortedIndexOffsets = new uint[0];
                // No fragment exists yet, so the first Put has to allocate one.
                this.nextFreeIndexEntry = entriesPerFragment;
            }
            else // read in the index in the file....
            {
                // A non-empty stream shorter than the fixed 18-byte header cannot hold a valid
                // storage.
                if (storageStream.Length < 18) //18 = OFS + Version + EntriesPerFragment + SortedLength + UnsortedLength + InitialFragment(0)                
                {
                    throw (new Exception());
                }
                reader.BaseStream.Position = 0;
                string header = System.Text.Encoding.UTF8.GetString(reader.ReadBytes(3), 0, 3);         // 3 bytes	-> header
                if (header != "OFS") throw (new Exception("Invalid header"));
                this.fileVersion = (char)reader.ReadByte();                                             // 1 bytes	-> file version
                entriesPerFragment = reader.ReadUInt16();                                               // 2 bytes	-> entries per fragment
                this.sortedEntries = reader.ReadUInt32();                                               // 4 bytes	-> Number of sorted index entries
                this.unsortedEntries = reader.ReadUInt32();											    // 4 bytes	-> Number of unsorted index entries

                // the sorted index offsets (4 bytes each) must fit in the stream after the header
                if ((long)sortedEntries * sizeof(uint) > storageStream.Length - 18)
                    throw (new Exception("Invalid sorted index size"));

                //read sorted entries indexes...
                this.sortedIndexOffsets = new uint[sortedEntries];
                if (this.sortedIndexOffsets.Length > 0)
                {
                    storage.Position = 18;
                    for (int i = 0; i < sortedIndexOffsets.Length; i++)
                        sortedIndexOffsets[i] = reader.ReadUInt32();
                }

                // OnDemand and InStorage still walk the fragment chain, to rebuild fragments and
                // nextFreeIndexEntry, without loading the entries.
                if (indexLocationType == IndexLocationTypes.InMemory)
                    index = ProcessEntireIndex(true);
                else
                    ProcessEntireIndex(false);
            }      
		}
		#endregion
	
		#region -- Public methods --

		/// <summary>
		///	Adds/replaces an existing object that is stored in the storage using an existing id
		/// </summary>
		/// <param name="id">An existing or new id to associate with the item</param>
		/// <param name="data">The serialized buffer of data to store</param>
		public void Put(string id,byte[] data)
		{
            lock (syncRoot)
            {
                PutData(id, data, ObjectPutType.Safe);
            }
		}

		/// <summary>
		///	Adds/replaces an existing object that is stored in the storage using an existing id
		/// </summary>
		/// <param name="id">An existing or new id to associate with the item</param>
		/// <param name="data">The serialized buffer of data to store</param>
		/// <param name="checkExist">A boolean value indicating whether this storage should check if the id already exists in the storage</param>
		public void Put(string id, byte[] data, ObjectPutType checkExist)
		{
            lock (syncRoot)
            {
                PutData(id, data, checkExist);
            }
		}

		/// <summary>
		///	Retrieves an object from the storage by its (unique) id
		/// </summary>
		/// <param name="id">The id that was used to store the object in this storage</param>
		/// <returns>The serialized buffer of the object</returns>
		public byte[] Get(string id)
		{
            lock (syncRoot)
            {
                ObjectStorageIndexEntry e = FindEntry(id);
                if (e != null)
                {
                    byte[] z = e.ReadData(reader);
                    return z;
                }
            }
			return null;		
		}

		/// <summary>
		/// NOTE: this doesn't actually remove bytes from the file...
		/// </summary>
		/// <param name="id">The id that was used to store the object in this storage</param>
        public void Delete(string id)
        {
            lock (syncRoot)
            {
                ObjectStorageIndexEntry e = FindEntry(id);
                if (e != null)
                {
                    e.MarkAsDeleted();
                    e.UpdateRecordInformation(writer);
                    index.Remove(id);
                }
            }
        }

		/// <summary>
		/// Requests the storage to reindex.
		/// Reindexing is done automatically periodically, use this method to increase sorting before storing large amount of data
		/// </summary>
		public void Reindex()
		{
			this.Reindex(false);
		}

		/// <summary>
		/// Requests the storage to reindex.
		/// Reindexing is done automatically periodically, use this method to increase sorting before storing large amount of data
		/// </summary>
		/// <param name="shrink">Whether to shrink the storage to remove empty space</param>
		public void Reindex(bool shrink)
		{
            lock (syncRoot)
            {
                DoPack(shrink);
            }
		}

		/// <summary>
		/// Returns an array of all the ids stored in the storage
		/// </summary>
		/// <returns>An array of all the ids stored in the storage</returns>
		public string[] List()
		{
			lock (syncRoot)
			{
				Dictionary<string, ObjectStorageIndexEntry> ht;
				if(indexLocationType == IndexLocationTypes.InMemory) ht = index;
				else ht = ProcessEntireIndex(true);
				string[] result = new string[ht.Count];
				ht.Keys.CopyTo(result, 0);
				return result;
			}
		}

		#endregion

		#region -- Private Methods --
		
		/// <summary>
		/// Index expansion is allowed here.
		/// </summary>
		private void PutData(string id, byte[] data,ObjectPutType checkExistence)
		{
			PutData(id, data, checkExistence, true);
		}

		private void PutData(string id,byte[] data, ObjectPutType checkExistence, bool allowIndexExpansion)
		{

			//  Check that we're not exceeding the max size of the storage
			// ----------------------------------------------------------
			if (TorveNor.Design.ConfigurationStorage.DataGraph.MaxSize > 100 && Data != null && Data.Size + data.Length > TorveNor.Design.ConfigurationStorage.DataGraph.MaxSize )
			{
				throw (new StorageToLargeException());
			}
			// ----------------------------------------------------------
			
            if (entriesPerFragment != DefaultEntriesPerFragment && allowIndexExpansion)
            {
                DoPack(false);
            }

			ObjectStorageIndexEntry indexEntry = null;

			// The length is counted in UTF-8 bytes, not characters, because the name size is
			// stored in one byte; for example 200 two-byte characters give 400 bytes and are
			// rejected.
			byte [] idTemp = UTF8Encoding.UTF8.GetBytes(id);
			//1st byte in the entry name is the length.
			if (idTemp.Length > 0xFF)
				throw new  Exception("ID string too long.");

			if(checkExistence == ObjectPutType.Safe) indexEntry = FindEntry(id);

			// A shorter or equal record is rewritten in place at its old offset. A longer one gets
			// appended at the end, and the old bytes stay in the file as dead space.
			if (indexEntry != null && indexEntry.RecordLength >= data.Length)
			{
				indexEntry.RecordLength = (uint) data.Length;
			}
			else
			{
				if (indexEntry == null)
				{
					indexEntry = CreateNewEntry(id);
				}
				// Taken after CreateNewEntry, because allocating a fragment can grow the stream.
				indexEntry.RecordOffset = (uint) storage.Length;
				indexEntry.RecordLength = (uint) data.Length;
			}

			// Update index to new location indexEntry.RecordOffset
			indexEntry.UpdateRecordInformation(writer);
				
			// Write new data at the end of the storage
			indexEntry.WriteData(writer, data);
            // Can swap the underlying stream, so nothing may use cached offsets after this call.
            if (AutoReindex != AutoReindexTypes.Off) EvaluateForPacking();
		}

		private ObjectStorageIndexEntry CreateNewEntry(String id)
		{
			// Allocates a new fragment and links it from the header (for the first one) or from
			// the end-of-fragment pointer of the previous one.
			if(nextFreeIndexEntry >= entriesPerFragment)
			{
				// allocate a new fragment
				uint offset =(uint) storage.Length;
                if (fragments.Count == 0)
                {
                    // accounting for the header: "OFS" + file version byte + ushort entries per fragment + 2 uint counters
                    storage.Position = 3 + (sizeof(uint) * 2) + sizeof(ushort) + sizeof(byte);     
                }
                else
                {
                    // Goes to the trailing next-fragment pointer, which sits just after the last
                    // entry slot of the previous fragment.
                    storage.Position = fragments[fragments.Count - 1] + (entriesPerFragment * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
                }
				
				writer.Write(offset);
				fragments.Add(offset);
				storage.Position = offset;
				for (int i = 0; i < entriesPerFragment; i++) writer.Write(ObjectStorageIndexEntry.BlankUnsortedIndexEntry,0,(int)ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
				// A zero pointer ends the chain that ProcessEntireIndex follows.
				writer.Write( (uint)0 ); // End of fragment indicator
				nextFreeIndexEntry = 0;
			}

			// For example, with version 2 (281-byte slots), slot 3 sits at fragment start + 843.
			uint indexEntryOffset = fragments[fragments.Count - 1] + ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion)*nextFreeIndexEntry;
			nextFreeIndexEntry++;
			ObjectStorageIndexEntry entry = ObjectStorageIndexEntry.CreateUnsortedEntry(indexEntryOffset, id, 0, 0, this.fileVersion);
			entry.Write(writer);
            this.SetUnsortedEntries(unsortedEntries + 1);
			if (indexLocationType == IndexLocationTypes.InMemory) index[id] = entry;
			return entry;
		}
		
        private void SetUnsortedEntries(uint count)
        {
            if (unsortedEntries == count)
                return;
            //this if only gets executed on a put...
            this.unsortedEntries = count;
            // Offset 10 is the unsorted count: 3 + 1 + 2 + 4 bytes into the header.
            writer.BaseStream.Seek(10, SeekOrigin.Begin);
            writer.Write(this.unsortedEntries);
        }
		
        /// <summary>
        /// With load false, only fragments and nextFreeIndexEntry are rebuilt, and the returned
        /// dictionary is empty.
        /// </summary>
        private Dictionary<string, ObjectStorageIndexEntry> ProcessEntireIndex(bool load)
        {
            Dictionary<string, ObjectStorageIndexEntry> entries = new Dictionary<string, ObjectStorageIndexEntry>();

            // process sorted entries
            if (sortedEntries > 0 && load)
            {
                foreach (uint indexOffset in this.sortedIndexOffsets)
                {
                    ObjectStorageIndexEntry entry = ObjectStorageIndexEntry.ReadSortedEntry(reader, indexOffset, this.fileVersion);
                    if (!entry.IsUsed) continue;
                    entries[entry.Name] = entry;
                }
            }

            // process unsorted entries
            this.fragments = new List<uint>();
            if (this.unsortedEntries > 0)
            {
                // Offset 14 holds the first-fragment pointer.
                storage.Position = 14;
                uint ptr = reader.ReadUInt32();
                while (ptr != 0)
                {
                    fragments.Add(ptr);
                    if (!load)
                    {
                        storage.Position = ptr + (entriesPerFragment * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
                        ptr = reader.ReadUInt32();
                        continue;
                    }
                    for (uint i = 0; i < entriesPerFragment; i++)
                    {
                        ObjectStorageIndexEntry entry = ObjectStorageIndexEntry.ReadUnsortedEntry(reader, ptr + i * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion), this.fileVersion);
                        if (entry.IsUsed) entries[entry.Name] = entry;
                    }
                    ptr = reader.ReadUInt32();
                }
                // Fragments are appended at the end of the stream, so ascending offset order is
                // allocation order, and the last element is the newest fragment.
                fragments.Sort();
            }

            // Update nextFreeIndexEntry
            if (fragments.Count > 0)
            {
                uint last = fragments[fragments.Count - 1];
                // Scans the last fragment backwards from its final slot for the last used entry;
                // free slots resume right after it.
                uint indexEntryOffset = last + (uint)((entriesPerFragment - 1) * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
                nextFreeIndexEntry = entriesPerFragment;
                for (int i = entriesPerFragment - 1; i >= 0; i--)
                {
                    if (ObjectStorageIndexEntry.ReadUnsortedEntry(reader, indexEntryOffset, this.fileVersion).IsUsed)
                    {
                        nextFreeIndexEntry = (uint)(i + 1);
                        break;
                    }
                    indexEntryOffset -=(uint) ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion);
                }
            }
            else
            {
                nextFreeIndexEntry = entriesPerFragment;
            }

            return entries;
        }

		/// <summary>
		/// This method finds an item entry in the index
		/// </summary>
		/// <param name="id">The id of the entry</param>
		/// <returns>the index entry</returns>
		private ObjectStorageIndexEntry FindEntry(string id)
		{
			// In OnDemand mode this dictionary only caches entries already found, so a miss still
			// falls through to the file.
			if(index.ContainsKey(id)) return index[id];
			if(indexLocationType == IndexLocationTypes.InMemory) return null;

			ObjectStorageIndexEntry result = SearchInSortedFileIndex(id);
			
			// In case it was not found in the already sorted index, go and try the unsorted index
            if (result == null)
				result = SearchInUnsortedFileIndex(id);

			return result;
		}

        private void EvaluateForPacking()
        {
            // unsortedEntries only ever grows between packs, so a delete never lowers these
            // measures.
            int unSortedPercent = 100 - PercentSorted;
            if (AutoReindex == AutoReindexTypes.PackBasedOnCount && unsortedEntries >= this.AutoReindexWhenUnpackedCountAbove)
                this.DoPack(false);
            else if (AutoReindex == AutoReindexTypes.PackBasedOnPercent && unSortedPercent >= this.AutoReindexWhenUnpackedPercentageAbove)
                this.DoPack(false);
            else if (AutoReindex == AutoReindexTypes.PackBasedOnCountOrPercent
                && (unsortedEntries >= this.AutoReindexWhenUnpackedCountAbove || unSortedPercent >= this.AutoReindexWhenUnpackedPercentageAbove))
                this.DoPack(false);
        }

		private void DoPack(bool shrink)
		{
			Dictionary<string, ObjectStorageIndexEntry> entries = this.index;
			if(!(indexLocationType == IndexLocationTypes.InMemory))
			{
				entries = ProcessEntireIndex(true);
			}
			
            ObjectStreamStorage newOfs = CreateTempStorage(this.entriesPerFragment);

			// Deleted entries are dropped here, which is how a pack reclaims them.
			List<ObjectStorageIndexEntry> sorted = new List<ObjectStorageIndexEntry>(entries.Values.Where(e => e.IsUsed));
			sorted.Sort((a, b) => a.Name.CompareTo(b.Name));
			ObjectStorageIndexEntry[] newSortedIndexes = new ObjectStorageIndexEntry[sorted.Count];
			newOfs.storage.Position = newOfs.storage.Length;
			// Reserves the offset table at 18, before the entries are placed, so that the entries
			// land after it.
			newOfs.writer.Write(new byte[newSortedIndexes.Length*sizeof(uint)]);
			for (int i = 0; i < newSortedIndexes.Length; i++)
			{
				newSortedIndexes[i] = ObjectStorageIndexEntry.CreateSortedEntry(0, sorted[i].Name, 0, 0, this.fileVersion);
				// IndexOffset is 0, so Write records the current position, which is the end of the
				// stream.
				newSortedIndexes[i].Write(newOfs.writer);
			}
			// sorted index offsets start right after the header and the first fragment pointer
			newOfs.storage.Position = 18; 
			for (int i = 0; i < newSortedIndexes.Length; i++)
			{
				newOfs.writer.Write(newSortedIndexes[i].IndexOffset.Value);
			}
			for (int i = 0; i < newSortedIndexes.Length; i++)
			{
				// Reads through this storage's reader, from the old stream, before ExchangeStorage
				// closes it.
				byte[] data = sorted[i].ReadData(reader);
                ObjectStorageIndexEntry newIdx = newSortedIndexes[i];
				newIdx.RecordOffset = (uint) newOfs.storage.Length;
				newIdx.RecordLength = (uint) data.Length;
				newIdx.UpdateRecordInformation(newOfs.writer);
				newIdx.WriteData(newOfs.writer, data);
			}

			// number of sorted index entries in the header
			newOfs.storage.Position = 6;   
			newOfs.writer.Write((uint) newSortedIndexes.Length); 

			this.ExchangeStorage(newOfs);
		}


        /// <summary>
        ///	Searches in the file (sorted entries) using binary sort
        /// </summary>
        /// <param name="id">Name of the item to find</param>
        /// <returns>The index entry of the id provided (if found)</returns>
        private ObjectStorageIndexEntry SearchInSortedFileIndex(string id)
        {
            if (sortedEntries == 0) return null;

            int start = this.sortedIndexOffsets.GetLowerBound(0);
            int end = this.sortedIndexOffsets.GetUpperBound(0);
            // This relies on DoPack having sorted the names with string.CompareTo, which is the
            // same comparison as below.
            while (end >= start)
            {
                int pos = (start + end) / 2;
                ObjectStorageIndexEntry entry = GetSortedIndexEntryByPos(pos);
                if (entry == null) return null;
                if (indexLocationType == IndexLocationTypes.OnDemand && entry.IsUsed && !this.index.ContainsKey(entry.Name))
                {
                    this.index[entry.Name] = entry;
                }
                int result = id.CompareTo(entry.Name);
                if (result == 0)
                    return entry.IsUsed ? entry : null ;
                if (result < 0)
                    end = pos - 1;
                else start = pos + 1;
            }

            // If not found return null
            return null;
        }

        private ObjectStorageIndexEntry GetSortedIndexEntryByPos(int pos)
        {
            if (this.sortedIndexOffsets == null || pos < 0 || pos >= this.sortedIndexOffsets.Length)
                throw (new IndexOutOfRangeException());

            return ObjectStorageIndexEntry.ReadSortedEntry(this.reader, sortedIndexOffsets[pos], this.fileVersion);
        }

        private ObjectStorageIndexEntry SearchInUnsortedFileIndex(string id)
        {			
            if (unsortedEntries == 0) return null;
			// Positions are mapped to fragments in sorted-offset order.
			for (int pos = 0; pos < this.unsortedEntries ; pos++)
			{
				ObjectStorageIndexEntry current = GetUnsortedIndexEntryByPos(pos);
                if (current == null) continue;
                else if (current.IsUsed && (id.CompareTo(current.Name) == 0))
                    return current;
            }
			return null;
		}

        private ObjectStorageIndexEntry GetUnsortedIndexEntryByPos(int pos)
        {
            // For example, with 100 entries per fragment, position 250 is slot 50 of the third
            // fragment.
            int frag = pos / entriesPerFragment;
            int idx = pos % entriesPerFragment;
            uint gap = (uint) this.fragments[frag] + (uint)(idx * ObjectStorageIndexEntry.UnsortedIndexEntrySize(this.fileVersion));
            if (gap > storage.Length) return null;

            return ObjectStorageIndexEntry.ReadUnsortedEntry(reader, gap, this.fileVersion);
        }	

		#endregion

        #region IDisposable Members

        public void Dispose()
        {
            if(storage != null)
            {
                // The reader and writer wrap this stream and are not disposed separately.
                storage.Close();
                storage.Dispose();
            }
        }

        #endregion


    }


    public class StorageToLargeException : Exception
    {
        public StorageToLargeException()
            : base()
        { }


    }
}
