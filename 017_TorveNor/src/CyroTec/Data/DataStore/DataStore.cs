/*
 * Keeps keyed objects of type T in one append-only file made of 100-byte chunks, with an in-memory
 * index of record headers that is rebuilt by scanning the file on open. Most public calls wrap a
 * transaction and queue it. One background thread per store, started by the constructor, drains
 * peer operations and then transactions, and applies them through the internal methods, most of
 * which refuse to run on any other thread. A write appends a record marked Writing and then flips
 * its state byte in place, so state, next state and modify order can change without rewriting the
 * data. Replaced and deleted records stay in the file until a full pack copies the live records
 * into a new file and swaps it in; named shared stores also send state changes to peers and take
 * peer operations back through the cache interface.
 */
#pragma warning disable CS0612 // Type or member is obsolete OK because we need to make sure we don't break anything for later versions
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Extensions;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace CyroTec.Data.DataStore
{
    /// <summary>
    /// Generic over the stored type; it supplies the validity callback used by index definitions
    /// and the cache interface through which peer operations arrive.
    /// </summary>
    public class DataStore<T> : AbstractDataStore, IIndexDictionaryItemValidity, IDisposable, IUpdatableCache
    {
        
                #region Singleton
        
        /// <summary>
        /// One DataStore per name for the whole process. Access to this dictionary is locked, so
        /// two threads opening the same name at once share one store.
        /// </summary>
        private static Dictionary<string, object> sharedDataStores = new Dictionary<string, object>();

        /// <summary>
        /// If a store is already registered under name, that store is returned and the timing,
        /// index and serializer arguments of the later call are ignored; a store of a different T
        /// under the same name fails the cast. Otherwise the folder
        /// FileStorageLocation/AppDomainName/DataStore/name is created and a file named after this
        /// server's id is opened. shareName is then set, so state changes are sent to peers. Any
        /// failure is logged once per duplicate message and returns null without caching anything,
        /// so a later call tries again.
        /// </summary>
        public static DataStore<T> GetShared(string name, TimeSpan garbageCollectTimespan, TimeSpan objectRetentionTimespan, IDataStoreIndexDefinition[] indexDef = null, IDataStoreSeralizer<T> seralizer = null)
        {
            object ds;
            lock (sharedDataStores)
            {
            if (sharedDataStores.TryGetValue(name, out ds))
                return (DataStore<T>)ds;

            try
            {
                string path = Path.Combine(Settings.GetSettings().FileStorageLocation, Settings.InstanceSettings.AppDomainName, "DataStore", name);

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                DataStore<T> store = new DataStore<T>(Path.Combine(path, PlatformServer.GetMe().PlatformServerId + ".data"), garbageCollectTimespan,
                    objectRetentionTimespan, indexDef, seralizer);
                store.shareName = name;
                sharedDataStores[name] = store;
                return store;
            }
            catch (Exception)
            {
                new Log("Data Store").WarnFilteredForDuplicates("Could not open data store " + name);
                return null;
            }
            }
        }

        /// <summary>
        /// Shared store with a three-minute pack interval and three-minute value retention.
        /// </summary>
        public static DataStore<T> GetShared(string name)
        {
            return GetShared(name, TimeSpan.FromMinutes(3), TimeSpan.FromMinutes(3));
        }
        #endregion

        /// <summary>
        /// Defaults both timings to three minutes; the store is not shared, so no peer
        /// notifications are sent.
        /// </summary>
        public DataStore(string fileName) : this(fileName, TimeSpan.FromMinutes(3), TimeSpan.FromMinutes(3)) { }
        /// <summary>
        /// Marker that starts every record; the index scan recognises a record only where a chunk
        /// begins with these bytes.
        /// </summary>
        public static byte[] LEADING_DATA = Encoding.ASCII.GetBytes("!-- Header Data --!");
        /// <summary>
        /// Zero bytes written after the three length fields and skipped on read, keeping spare room
        /// in each header.
        /// </summary>
        public static byte[] RESERVED_SPACE = new byte[30];
        /// <summary>
        /// Written into each record header; BuildIndexInternal reads it into StorageVersion without
        /// checking it.
        /// </summary>
        public static byte CURRENT_VERSION_NUMBER = 0;
        /// <summary>
        /// Record alignment unit: every record starts at a multiple of this many bytes, and
        /// DataStoreItem.Index holds the offset divided by it, so Index 7 means byte 700.
        /// </summary>
        private static int CHUNK_SIZE = 100;
        internal static Log log = new Log("Data Store");
        /// <summary>
        /// Latest header per key for records that are not deleted; deleting removes the entry, and
        /// replacing a key swaps in the new header.
        /// </summary>
        SyncDictionary<string, DataStoreItem<T>> keyIndex = new SyncDictionary<string, DataStoreItem<T>>();

        /// <summary>
        /// Filled by any thread and drained only by the processing thread, in the order queued.
        /// </summary>
        ConcurrentQueue<IDataStoreTransaction<T>> operations = new ConcurrentQueue<IDataStoreTransaction<T>>();
        /// <summary>
        /// Drained before the transaction queue on every pass of the processing loop.
        /// </summary>
        ConcurrentQueue<IDataStorePeerOperation> peeroperations = new ConcurrentQueue<IDataStorePeerOperation>();

        /// <summary>
        /// When set, NeedsPack never asks for a full pack.
        /// </summary>
        bool _doNotAutoPack;
        /// <summary>
        /// When set, a full pack keeps the previous file as fileName.bak instead of deleting it.
        /// </summary>
        bool _maintainBackup = true;

        /// <summary>
        /// Guards the file swap in PackInternal and the lazy creation of pending.
        /// </summary>
        object _lockObject = new object();
        IDataStoreSeralizer<T> serializer;
        string fileName;
        FileStream file;
        /// <summary>
        /// deletedCount and deletedSize count dead records and their bytes since the last full
        /// pack; NeedsPack compares them with its thresholds.
        /// </summary>
        int deletedCount;
        long deletedSize;
        /// <summary>
        /// Highest order number handed out so far; seeded from the largest ModifyOrder found on
        /// open and raised by every write or state change.
        /// </summary>
        long currentWriteCount;
        /// <summary>
        /// UTC time before which NeedsPack does nothing; only construction and a full pack move it
        /// forward.
        /// </summary>
        DateTime nextPackTime;
        bool isClosed = false;
        string shareName;
        internal TimeSpan garbageCollectTimespan;
        internal TimeSpan objectRetentionTimespan;
        private IDataStoreIndexDefinition[] indexDefinitions;
        /// <summary>
        /// Wakes the processing thread when work is queued; it starts signalled, so the first wait
        /// returns at once.
        /// </summary>
        ManualResetEvent ev = new ManualResetEvent(true);
        /// <summary>
        /// True only on a thread allowed to call the internal methods: the processing thread, and
        /// the constructing thread while the index is built.
        /// </summary>
        [ThreadStatic] static bool processingThread = false;

        /// <summary>
        /// addOrder and modifyOrder map order numbers to keys; they are built on first use by the
        /// GetNext methods, and only then kept up to date by scans and writes.
        /// </summary>
        IndexDictionary<long, string> addOrder;
        IndexDictionary<long, string> modifyOrder;
        /// <summary>
        /// Maps add date to key; built on the first call to GetAddIndex.
        /// </summary>
        IndexDictionary<DateTime, string> addIndex;

        // This is used to store until a write operation has completed
        ConcurrentDictionary<string, T> pending;


        /// <summary>
        /// Opens or creates the file, rebuilds the index and checks the last record, and only then
        /// starts the processing thread, so no queued operation sees a half-built index. Each index
        /// definition gets this store as its validity checker, so its entries are dropped through
        /// IsValid once a key leaves keyIndex.
        /// </summary>
        public DataStore(string fileName, TimeSpan garbageCollectTimespan, TimeSpan objectRetentionTimespan, 
            IDataStoreIndexDefinition[] indexDef = null, IDataStoreSeralizer<T> seralizer = null)
        {

            // Without a given serializer one is looked up for T; if that also yields null,
            // serializer stays unset.
            if (seralizer == null)
                seralizer = DataStoreSerializerUtility.GetSerializer<T>();

            indexDefinitions = indexDef;
            if (indexDef != null)
                Array.ForEach(indexDef, d => d.SetValidityChecker(this));

            if (seralizer != null)
                this.serializer = seralizer;

            this.fileName = fileName;
            this.garbageCollectTimespan = garbageCollectTimespan;
            this.objectRetentionTimespan = objectRetentionTimespan;

            file = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            // A zero interval is refused because it sets the pack schedule; the file is already
            // open when this check runs.
            if (garbageCollectTimespan == TimeSpan.Zero)
                throw new LoggedException("Must specify garbage collect timespan");
            nextPackTime = DateTime.UtcNow.Add(garbageCollectTimespan); 


            // Read all data for idnex
            processingThread = true;
            // processingThread was set on this thread first because BuildIndexInternal,
            // FetchInternal and PackInternal refuse to run elsewhere; finally clears it so this
            // thread can queue operations afterwards.
            try
            {
                BuildIndexInternal();

                if (file.Length != 0)
                {
                    // after building index, make sure the file is in a valid state
                    bool needsDelete = false;
                    bool needsTruncate = false;

                    // Only the record that sorts last is checked, since appends always go to the
                    // end of the file.
                    DataStoreItem<T>[] allItems = keyIndex.Values.ToArray();
                    Array.Sort(allItems);

                    DataStoreItem<T> lastItem = allItems.LastOrDefault();
                    if (lastItem != null)
                    {
                        // A record still marked Writing was appended but never had its state
                        // flipped by StoreBytesInternal, so it is dropped.
                        if (lastItem.StorageState == StorageState.Writing)
                            needsDelete = true;
                        else
                        {
                            // The expected file end is the record start plus its total length
                            // rounded up to a chunk; for example, Index 12 with a total length of
                            // 250 gives 1200 + 300 = 1500. A longer file has trailing bytes and is
                            // cut back by repacking. A shorter file means the record was cut off,
                            // so the record is dropped; it is also dropped if FetchInternal
                            // returns null for it.
                            long expectedSize = lastItem.Index * CHUNK_SIZE + RoundToNext(lastItem.GetTotalLength());
                            if (file.Length != expectedSize)
                            {
                                if (file.Length > expectedSize)
                                    needsTruncate = true;
                                else
                                    needsDelete = true;

                            }

                            // try to read the stream
                            try
                            {
                                // this will try to deserialize the object - if it fails, something is wrong
                                if (FetchInternal(lastItem.Key, true) == null)
                                    needsDelete = true;
                            }
                            catch
                            {
                                // A deserialization error marks the record for removal instead of
                                // failing the open.
                                needsDelete = true;
                            }
                        }

                        // Marking the record Deleted only in memory is enough, because a full pack
                        // copies just Current and Locked records and leaves the bad tail out of
                        // the new file.
                        if (needsDelete)
                        {
                            lastItem.StorageState = StorageState.Deleted;
                            PackInternal(AutoPackType.Full);
                        }
                        else if (needsTruncate)
                        {
                            // A full pack rewrites only the indexed records, which drops the
                            // trailing bytes.
                            PackInternal(AutoPackType.Full);
                        }
                    }

                }
            }
            catch
            {
                // The file is closed before rethrowing so a failed open does not keep the handle;
                // no processing thread has been started yet.
                file.Close();
                throw;
            }
            finally
            {
                processingThread = false;
            }

            // The thread receives the process-wide cancellation token and stops when it is
            // cancelled.
            Thread thread = new Thread(ProcessOperations);
            thread.IsBackground = true;
            thread.Start(IndependentThreadsManager.CancellationTokenSource.Token);
        }

        public IDataStoreIndexDefinition[] IndexDefinitions
        {
            get { return this.indexDefinitions; }
        }

        /// <summary>
        /// Built lazily from a snapshot of the current index and then kept up to date by
        /// StoreBytesInternal; it runs on the caller's thread, not through the queue.
        /// </summary>
        public IndexDictionary<DateTime, string> GetAddIndex()
        {
            if (addIndex == null)
            {
                addIndex = new IndexDictionary<DateTime, string>(false);
                Array.ForEach(this.GetIndex(), i => addIndex.AddToIndex(i.AddDate, i.Key, true));
            }
            return addIndex;
        }

        public bool DoNotAutoPack
        {
            get
            {
                return _doNotAutoPack;
            }
            set
            {
                _doNotAutoPack = value;
            }
        }

        public bool DoBackup
        {
            get
            {
                return _maintainBackup;
            }
            set
            {
                _maintainBackup = value;
            }
        }

        /// <summary>
        /// Returns the in-memory header or null, read directly from the index without queuing.
        /// </summary>
        public DataStoreItem<T> GetHeader(string key)
        {
            DataStoreItem<T> item = null;
            this.keyIndex.TryGetValue(key, out item);
            return item;
        }
        public IDataStoreSeralizer<T> Serializer
        {
            get
            {
                return serializer;
            }
        }

        /// <summary>
        /// Physical file length, including dead records and padding.
        /// </summary>
        public long Size
        {
            get
            {
                return file.Length;
            }
        }

        /// <summary>
        /// Snapshot of the live headers; later index changes don't alter the returned array.
        /// </summary>
        public DataStoreItem<T>[] GetIndex()
        {
            return this.keyIndex.Values.ToArray();
        }

        #region Operation Redirectors

        /// <summary>
        /// Queues a close; with wait false the caller returns before the file is closed, which is
        /// the form Dispose uses.
        /// </summary>
        public void Close(bool wait)
        {
            if (wait)
                RequestOperation(new CloseDataStore<T>());
            else
                RequestOperationAsync(new CloseDataStore<T>());
        }

        /// <summary>
        /// Transactions run one at a time in queue order, so this returns only after every
        /// transaction queued before it has completed.
        /// </summary>
        public void WaitOnAllOperations()
        {
            RequestOperation(new WaitOnAllOperations<T>());
        }

        public void RebuildIndex(bool wait)
        {
            if (wait)
                RequestOperation(new DataStoreRebuildIndex<T>());
            else
                RequestOperationAsync(new DataStoreRebuildIndex<T>());
        }

        public void Pack(bool wait = false)
        {
            if (wait)
                RequestOperation(new DataStorePack<T>());
            else
                RequestOperationAsync(new DataStorePack<T>());
        }

        public void Delete(string key, bool wait = false)
        {
            if (wait)
                RequestOperation(new DeleteItem<T>(key));
            else
                RequestOperationAsync(new DeleteItem<T>(key));

        }

        /// <summary>
        /// Locks the key now and stores nextState with nextStateTime; the switch happens when a
        /// fetch or a pack step finds that the time has passed.
        /// </summary>
        public void Lock(string key, DateTime nextStateTime, StorageState nextState, bool wait = false)
        {
            if (wait)
                RequestOperation(new SetStorageState<T>(key, StorageState.Locked, nextState, nextStateTime));
            else
                RequestOperationAsync(new SetStorageState<T>(key, StorageState.Locked, nextState, nextStateTime));
        }

        public void UnLock(string key, bool wait = false)
        {
            if (wait)
                RequestOperation(new SetStorageState<T>(key, StorageState.Current));
            else
                RequestOperationAsync(new SetStorageState<T>(key, StorageState.Current));
        }

        /// <summary>
        /// Looks in three places in order: values added with AddPending but not yet written, then a
        /// value cached on the header, then a queued read that blocks this thread. Only the queued
        /// read applies FetchInternal's state and next-state checks; the first two return whatever
        /// value is held.
        /// </summary>
        public T Fetch(string key)
        {
            if (this.pending != null)
            {
                T item = default(T);
                if (this.pending.TryGetValue(key, out item))
                    return item;
            }

            // Check local cache
            DataStoreItem<T> cachedItem = null;
            if(keyIndex.TryGetValue(key, out cachedItem))
            {
                if (cachedItem.Value != null)
                    return cachedItem.Value;
            }

            return RequestOperation(new DataStoreReadByKey<T>(key));
        }

        /// <summary>
        /// Each query blocks until the processing thread has run the transaction, then reads the
        /// results from it.
        /// </summary>
        public T[] Query(params DataStoreQuery[] query)
        {
            DataStoreQueryTransaction<T> queryTransaction = new DataStoreQueryTransaction<T>(query);
            RequestOperation(queryTransaction);
            return queryTransaction.Results;
        }

        public T[] QueryWithCount(int maxNumber, params DataStoreQuery[] query)
        {
            DataStoreQueryTransaction<T> queryTransaction = new DataStoreQueryTransaction<T>(query, maxNumber);
            RequestOperation(queryTransaction);
            return queryTransaction.Results;
        }

        public DataStoreItem<T>[] QueryWithCountWithHeader(int maxNumber, DateTime? afterDate, params DataStoreQuery[] query)
        {
            DataStoreQueryTransactionWithHeader<T> queryTransaction = new DataStoreQueryTransactionWithHeader<T>(query, maxNumber, afterDate);
            RequestOperation(queryTransaction);
            return queryTransaction.ResultsWithHeader;
        }

        public T[] QueryWithCountAndSetState(int maxNumber, StorageState state, StorageState nextState, DateTime nextStateTime, DateTime? afterDate, params DataStoreQuery[] query)
        {
            DataStoreQueryTransaction<T> queryTransaction = new DataStoreQueryTransaction<T>(query, maxNumber, state, nextState, nextStateTime, afterDate);
            RequestOperation(queryTransaction);
            return queryTransaction.Results;
        }

        public DataStoreItem<T>[] QueryWithCountAndSetStateWithHeader(int maxNumber, StorageState state, StorageState nextState, DateTime nextStateTime, DateTime? afterDate, params DataStoreQuery[] query)
        {
            DataStoreQueryTransactionWithHeader<T> queryTransaction = new DataStoreQueryTransactionWithHeader<T>(query, maxNumber, state, nextState, nextStateTime, afterDate);
            RequestOperation(queryTransaction);
            return queryTransaction.ResultsWithHeader;
        }

        /// <summary>
        /// Returns items whose add order is greater than afterItem, so passing the last order seen
        /// pages forward. Replaced items keep their original add order.
        /// </summary>
        public T[] GetNextByAddOrder(long afterItem, int maxCount = -1)
        {
            var go = new GetNextItems<T>(afterItem, true, maxCount);
            RequestOperation(go);
            return go.Results;
        }

        public T[] GetNextByAddOrderAndSetState(long afterItem, StorageState state, StorageState nextState, DateTime nextStateTime, int maxCount = -1)
        {
            var go = new GetNextItemsAndSetState<T>(state, nextState, nextStateTime, afterItem, true, maxCount);
            RequestOperation(go);
            return go.Results;
        }

        public DataStoreItem<T>[] GetNextByAddOrderAndSetStateWithHeader(long afterItem, StorageState state, StorageState nextState, DateTime nextStateTime, int maxCount = -1)
        {
            var go = new GetNextItemsAndSetStateWithHeader<T>(state, nextState, nextStateTime, afterItem, true, maxCount);
            RequestOperation(go);
            return go.ResultsWithHeader;
        }

        public DataStoreItem<T>[] GetNextByAddOrderWithHeader(long afterItem, int maxCount = -1)
        {
            var go = new GetNextItemsWithHeader<T>(afterItem, true, maxCount);
            RequestOperation(go);
            return go.ResultsWithHeader;
        }

        /// <summary>
        /// Same as the add-order form, but keyed on modify order, which every state change also
        /// advances.
        /// </summary>
        public T[] GetNextByModifyOrder(long afterItem, int maxCount = -1)
        {
            var go = new GetNextItems<T>(afterItem, false, maxCount);
            RequestOperation(go);
            return go.Results;
        }

        public T[] GetNextByModifyOrderAndSetState(long afterItem, StorageState state, StorageState nextState, DateTime nextStateTime, int maxCount = -1)
        {
            var go = new GetNextItemsAndSetState<T>(state, nextState, nextStateTime, afterItem, false, maxCount);
            RequestOperation(go);
            return go.Results;
        }

        /// <summary>
        /// Without wait, the write happens later on the processing thread and this call returns at
        /// once.
        /// </summary>
        public void Store(string key, T o, bool wait = false)
        {
            if (wait)
                RequestOperation(new DataStoreSave<T>(new DataStoreKey() { Key = key }, o));
            else
                RequestOperationAsync(new DataStoreSave<T>(new DataStoreKey() { Key = key }, o));
        }

        public void Store(DataStoreKey header, T o, bool wait = false)
        {
            if (wait)
                RequestOperation(new DataStoreSave<T>(header, o));
            else
                RequestOperationAsync(new DataStoreSave<T>(header, o));
        }

        public void SetStorageState(string key, StorageState state, bool wait = false)
        {
            if (wait)
                RequestOperation(new SetStorageState<T>(key, state));
            else
                RequestOperationAsync(new SetStorageState<T>(key, state));
        }

        public void SetCurrentAndFutureStorageState(string key, StorageState currentState, StorageState futureState, DateTime futureStateTime, bool wait = false)
        {
            if (wait)
                RequestOperation(new SetStorageState<T>(key, currentState, futureState, futureStateTime));
            else
                RequestOperationAsync(new SetStorageState<T>(key, currentState, futureState, futureStateTime));
        }

        /// <summary>
        /// Passes null as the current state, so only the next state, the local-write flag and the
        /// modify order change.
        /// </summary>
        public void SetFutureStorageState(string key, StorageState futureState, DateTime futureStateTime, bool wait = false)
        {
            if (wait)
                RequestOperation(new SetStorageState<T>(key, null, futureState, futureStateTime));
            else
                RequestOperationAsync(new SetStorageState<T>(key, null, futureState, futureStateTime));
        }

        /// <summary>
        /// Creates the pending map lazily, with a second check under _lockObject so concurrent
        /// first calls share one map; StoreBytesInternal clears the entry after the matching write.
        /// </summary>
        public void AddPending(string key, T value)
        {
            if(this.pending == null)
            {
                lock(this._lockObject)
                {
                    if (this.pending == null)
                        this.pending = new ConcurrentDictionary<string, T>();
                }
            }
            this.pending[key] = value;
            
        }
        public void ClearPending(string key)
        {
            if (this.pending != null)
            {
                T v = default(T);
                pending.TryRemove(key, out v);
            }
        }


        #endregion

        /// <summary>
        /// Scans the file from offset 0 in chunk steps. It parses a header wherever the marker
        /// begins and otherwise moves on one chunk. Headers are read field by field in the order
        /// StoreBytesInternal writes them, and the data payload is not read. A later record for a
        /// key replaces an earlier one in keyIndex, and the earlier one is counted as dead.
        /// </summary>
        internal virtual DataStoreItem<T>[] BuildIndexInternal()
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");

            bool itemFound = false;
            long index = 0;
            long fileLength = this.file.Length;
            while (index < fileLength)
            {
                this.file.Position = index;

                bool isHeaderData = true;
                foreach (byte val in LEADING_DATA)
                {
                    if (val != this.file.ReadByte())
                    {
                        isHeaderData = false;
                        break;
                    }
                }
                if (isHeaderData)
                {
                    itemFound = true;
                    DataStoreItem<T> encapsulatedData = new DataStoreItem<T>(this);
                    // After the marker the layout is: version, state, local-write flag, next
                    // state, next-state ticks, add date, add order, modify date, modify order,
                    // three lengths and the reserved block, then key, index data and payload.
                    encapsulatedData.StorageVersion = this.file.ReadByte();
                    encapsulatedData.StorageState = GetStorageState(this.file.ReadByte());
                    encapsulatedData.LocalWrite = (this.file.ReadByte() == 1);
                    encapsulatedData.NextState = GetStorageState(this.file.ReadByte());
                    long nextStateTicks = BitConverter.ToInt64(ReadBytes(8), 0);
                    // Zero ticks stands for no next-state time.
                    if (nextStateTicks != 0)
                        encapsulatedData.NextStateTime = new DateTime(nextStateTicks);
                    encapsulatedData.AddDate = new DateTime(BitConverter.ToInt64(ReadBytes(8), 0));
                    encapsulatedData.AddOrder = BitConverter.ToInt64(ReadBytes(8), 0);
                    encapsulatedData.ModifyDate = new DateTime(BitConverter.ToInt64(ReadBytes(8), 0));
                    encapsulatedData.ModifyOrder = BitConverter.ToInt64(ReadBytes(8), 0);
                    // Tracks the largest order seen so that new writes continue numbering after
                    // it.
                    if (encapsulatedData.ModifyOrder > currentWriteCount)
                        currentWriteCount = encapsulatedData.ModifyOrder;

                    encapsulatedData.KeySize = BitConverter.ToInt32(ReadBytes(4), 0);
                    encapsulatedData.IndexesSize = BitConverter.ToInt32(ReadBytes(4), 0);
                    encapsulatedData.DataSize = BitConverter.ToInt32(ReadBytes(4), 0);
                    ReadBytes(RESERVED_SPACE.Length);
                    encapsulatedData.Key = Encoding.ASCII.GetString(ReadBytes(encapsulatedData.KeySize));
                    encapsulatedData.IndexRawData = ReadBytes(encapsulatedData.IndexesSize);
                    // Index is the chunk number, so a record found at byte 4500 gets Index 45.
                    encapsulatedData.Index = index / CHUNK_SIZE;


                    // Read in index
                    if (encapsulatedData.StorageState != StorageState.Deleted)
                    {
                        DataStoreItem<T> oldItem = null;
                        // A second live record with the same key supersedes the first, and the
                        // first record's space is added to the dead totals.
                        if (keyIndex.TryGetValue(encapsulatedData.Key, out oldItem))
                        {
                            deletedCount++;
                            deletedSize += oldItem.GetTotalLength();
                        }
                        keyIndex[encapsulatedData.Key] = encapsulatedData;
                    }
                    else
                    {
                        deletedCount++;
                        deletedSize += encapsulatedData.GetTotalLength();
                    }

                    // With no data or index bytes, the next probe moves one chunk. Otherwise it
                    // rounds the start plus the data and index sizes, so 4500 + 180 rounds to
                    // 4700. Offsets that don't begin with the marker then advance one chunk at a
                    // time.
                    if (encapsulatedData.DataSize==0 && encapsulatedData.IndexesSize==0)
                    {
                        index = index + CHUNK_SIZE;
                    }
                    else
                    {
                        index = RoundToNext(index + encapsulatedData.DataSize + encapsulatedData.IndexesSize);
                    }

                    // Order indexes are fed only if they are already built. Deleted records are
                    // added too; IsValid later reports keys missing from keyIndex for removal.
                    if (addOrder != null)
                        addOrder.AddToIndex(encapsulatedData.AddOrder, encapsulatedData.Key, true);
                    if (modifyOrder != null)
                        modifyOrder.AddToIndex(encapsulatedData.ModifyOrder, encapsulatedData.Key, true);
                    if (encapsulatedData.StorageState != StorageState.Deleted)
                    {
                        // do this for each index
                        var indexValues = encapsulatedData.GetIndexValues();
                        // Secondary index values come from the header's stored index bytes;
                        // SetIndexValue skips null values.
                        foreach (DataPair pair in indexValues ?? new DataPair[0])
                        {
                            SetIndexValue(pair.Name, encapsulatedData.Key, pair.OutputValue);
                        }

                    }
                }
                else
                {
                    index = index + CHUNK_SIZE;
                }
            }
            // A non-empty file with no marker at any chunk boundary is rejected instead of being
            // treated as empty.
            if (fileLength != 0 && !itemFound)
            {
                throw new LoggedException("Could not open file: is not a DataStore file");
            }
            return this.keyIndex.Values.ToArray();
        }

        /// <summary>
        /// Looks up the index definition by name and adds the key under the given value.
        /// </summary>
        private void SetIndexValue(string indexName, string key, object indexValue)
        {
            if (indexValue != null)
            {
                var definition = IndexDefinitions.FirstOrDefault(i => i.Name == indexName);
                definition.AddToIndex(indexValue, key);
            }
        }

        /// <summary>
        /// None does nothing. References only applies due next states and clears old cached values.
        /// Full also rewrites the file. Only Full resets the dead counters and moves nextPackTime
        /// forward, so once the pack time is due, every loop pass runs the References step until a
        /// Full pack happens.
        /// </summary>
        internal virtual void PackInternal(AutoPackType type)
        {

            if (type == AutoPackType.None)
                return;
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");
             UpdateNextState();
            if (type == AutoPackType.References)
                return;

            lock (_lockObject)
            {
                // A leftover .packed file from an earlier attempt is removed so the copy starts
                // empty.
                if (File.Exists(fileName + ".packed"))
                    File.Delete(fileName + ".packed");
                using (FileStream newFile = File.OpenWrite(fileName + ".packed"))
                {
                    // Copies records in sorted order; any record that is not Current or Locked is
                    // removed from the index and left out.
                    DataStoreItem<T>[] allItems = keyIndex.Values.ToArray();
                    Array.Sort(allItems);
                    foreach (DataStoreItem<T> header in allItems)
                    {
                        switch (header.StorageState)
                        {
                            case StorageState.Current:
                            case StorageState.Locked:
                                // The old position must be taken from header.Index before Index is
                                // overwritten below.
                                this.file.Position = header.Index * CHUNK_SIZE;
                                break;
                            default:
                                keyIndex.Remove(header.Key);

                                continue;
                        }

                        // Index becomes the record's chunk in the new file: the first kept record
                        // gets 0, and one with a rounded length of 300 places the next record at
                        // 3.
                        header.Index = newFile.Position / CHUNK_SIZE;

                        // The rounded length includes the padding, so each copy stays chunk
                        // aligned; the bytes are copied unchanged, headers included.
                        long headerTotalLength = RoundToNext(header.GetTotalLength());
                        newFile.Write(ReadBytes((int)headerTotalLength), 0, (int)headerTotalLength);
                    }
                    newFile.Close();
                }
                // The live file must be closed before it can be moved or deleted.
                file.Close();
                file.Dispose();
                try
                {
                    if (File.Exists(fileName + ".bak"))
                        File.Delete(fileName + ".bak");

                    // With DoBackup the old file becomes .bak, replacing any earlier backup;
                    // otherwise it is deleted. Each move gets one retry after 100 ms if the file
                    // is still busy.
                    if (DoBackup)
                    {
                        try
                        {
                            File.Move(fileName, fileName + ".bak");
                        }
                        catch (IOException)
                        {
                            // try again in 100 ms
                            Thread.Sleep(100);
                            File.Move(fileName, fileName + ".bak");
                        }
                    }
                    else
                        File.Delete(fileName);


                    try
                    {
                        File.Move(fileName + ".packed", fileName);
                    }
                    catch (IOException)
                    {
                        // try again in 100 ms
                        Thread.Sleep(100);
                        File.Move(fileName + ".packed", fileName);
                    }

                }
                catch (IOException e)
                {
                    // If a move failed after the original file was gone, the packed copy is put in
                    // its place so the reopen below finds the packed data.
                    log.Warn("Issues Moving/Packing the the Data Store", e);
                    if (!File.Exists(fileName) && File.Exists(fileName + ".packed"))
                        File.Copy(fileName + ".packed", fileName);
                }
                // Reopening with the position at the end lets appends continue; StoreBytesInternal
                // also reopens the file if it finds the stream disposed.
                file = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                SetFileToWritePosition();
                deletedCount = 0;
                deletedSize = 0;
                nextPackTime = DateTime.UtcNow.Add(garbageCollectTimespan);
            }
        }

        /// <summary>
        /// Compares against local time; each due header moves to its NextState and gets Undefined,
        /// with no time, as its new next state.
        /// </summary>
        internal virtual void UpdateNextState()
        {
            DataStoreItem<T>[] allItems = keyIndex.Values.ToArray();
            DateTime dtNow = DateTime.Now;
            foreach (DataStoreItem<T> header in allItems)
            {
                header.ClearOldValues();
                if (header.NextStateTime != null && header.NextStateTime < dtNow)
                    SetCurrentAndFutureStorageStateInternal(header.Key, header.NextState, StorageState.Undefined);
            }
        }

        /// <summary>
        /// Returns default when the key is missing. Unless allowNonCurrentFetch is set, it also
        /// returns default when the record is not Current after any due next state is applied.
        /// Otherwise it returns the cached value, or reads DataSize bytes just past the header and
        /// deserializes them. allowNonCurrentFetch lets the constructor test a record even when it
        /// is Locked or Writing.
        /// </summary>
        internal virtual T FetchInternal(string key, bool allowNonCurrentFetch = false)
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");

            DataStoreItem<T> header = null;
            if (!keyIndex.TryGetValue(key, out header))
                return default(T);

            if (!allowNonCurrentFetch)
            {

                if (header.NextStateTime != null && header.NextStateTime < DateUtilities.FastNow())
                    SetCurrentAndFutureStorageStateInternal(header.Key, header.NextState, StorageState.Undefined);

                if (header.StorageState != StorageState.Current)
                    return default(T);
            }

            // Check in memory cache first
            T val = header.Value;
            if (val != null)
                return val;

            // The payload starts at the chunk offset plus the full header length, which covers the
            // key and index bytes.
            file.Position = header.Index * CHUNK_SIZE + header.GetTotalHeaderLength();
            byte[] dta = ReadBytes(header.DataSize);
            val = serializer.GetObject(dta);
            // A retention of zero turns off value caching on headers.
            if (objectRetentionTimespan != TimeSpan.Zero)
                header.Value = val;
            return val;
        }


        /// <summary>
        /// Missing keys are ignored; otherwise the state byte is set to Deleted and the header
        /// leaves the index.
        /// </summary>
        internal override void DeleteIternal(string key, bool replicatedWrite = false)
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");

            DataStoreItem<T> header = null;
            if (keyIndex.TryGetValue(key, out header))
            {
                SetCurrentAndFutureStorageStateInternal(header.Key, StorageState.Deleted, null, null, replicatedWrite);
            }
        }

        /// <summary>
        /// Appends a full record with state Writing, then calls
        /// SetCurrentAndFutureStorageStateInternal to flip it to StartingState or Current. A crash
        /// between the two steps leaves a Writing record, which the constructor discards. data must
        /// be supplied; StoreInternal serializes the object when it is null.
        /// </summary>
        internal override void StoreBytesInternal(DataStoreKey header, object o = null, byte[] data = null, bool replicatedWrite = false)
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");

            try
            {
                // Appends always start at the end of the file.
                SetFileToWritePosition();
            }
            catch (ObjectDisposedException)
            {
                // This is because the file is reopened in another thread during pack operation
                // it could take a few milliseconds to assign the new file
                file = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                SetFileToWritePosition();
            }

            // Order numbers, traced: with currentWriteCount at 10, the new record gets 11 as add
            // and modify order. Deleting an old record raises the count to 12. The final state
            // flip raises it to 13, which becomes the new header's ModifyOrder both in the file
            // and in memory.
            currentWriteCount++;

            long addOrder = currentWriteCount;

            long modOrder = addOrder;

            // Set the Existing record as deleted
            DataStoreItem<T> oldItem = null;
            // Replacing a key marks the old record Deleted and keeps its AddOrder, so the item
            // stays in its original add position.
            if (keyIndex.TryGetValue(header.Key, out oldItem))
            {

                SetCurrentAndFutureStorageStateInternal(oldItem.Key, StorageState.Deleted);
                addOrder = oldItem.AddOrder;

            }


            // Store actual item
            long chunkIndex = file.Position / CHUNK_SIZE;
            // Keys are stored as ASCII; a null key is written as empty.
            byte[] keyBytes = Encoding.ASCII.GetBytes(header.Key ?? "");
            byte[] keyLength = BitConverter.GetBytes(keyBytes.Length);
            byte[] byteIndexes = header.KeyData;
            byte[] indexLength = BitConverter.GetBytes(byteIndexes.Length);
            byte[] dataLength = BitConverter.GetBytes(data.Length);

            // write header data
            file.Write(LEADING_DATA, 0, LEADING_DATA.Length);
            file.Write(new byte[] { CURRENT_VERSION_NUMBER }, 0, 1);
            // Written as Writing first so that an interrupted write can be recognised on open.
            file.Write(new byte[] { GetStorageByte(StorageState.Writing) }, 0, 1);
            // Local-write flag: 0 for a replicated write, 1 for one made here.
            if (replicatedWrite)
                file.Write(new byte[] { 0 }, 0, 1);
            else
                file.Write(new byte[] { 1 }, 0, 1);

            if (header.NextStateTime != null)
            {
                file.Write(new byte[] { GetStorageByte(header.NextState) }, 0, 1);
                file.Write(BitConverter.GetBytes(header.NextStateTime.Value.Ticks), 0, 8);
            }
            else
            {
                file.Write(new byte[] { GetStorageByte(StorageState.Undefined) }, 0, 1);
                file.Write(BitConverter.GetBytes((long)0), 0, 8);
            }

            // Add date and modify date get the same time on write; the state flip below overwrites
            // the modify values.
            DateTime dtTime = DateUtilities.Now();
            {
                file.Write(BitConverter.GetBytes(dtTime.Ticks), 0, 8);

                file.Write(BitConverter.GetBytes(addOrder), 0, 8);

                file.Write(BitConverter.GetBytes(dtTime.Ticks), 0, 8);
                file.Write(BitConverter.GetBytes(modOrder), 0, 8);
            }
            file.Write(keyLength, 0, keyLength.Length);
            file.Write(indexLength, 0, indexLength.Length);
            file.Write(dataLength, 0, dataLength.Length);
            file.Write(RESERVED_SPACE, 0, RESERVED_SPACE.Length);
            file.Write(keyBytes, 0, keyBytes.Length);
            file.Write(byteIndexes, 0, byteIndexes.Length);
            file.Write(data, 0, data.Length);

            // Align next chunk
            var currPos = file.Position;
            // Pads with zero bytes up to the next chunk boundary; a position of 1637 gets 63 bytes
            // to reach 1700.
            var alignedPos = RoundToNext(currPos);
            alignedPos -= currPos;
            for (int i = 0; i < alignedPos; i++)
                file.Write(new byte[] { 0 }, 0, 1);

            // Checks through its decimal digits that the file length is a multiple of 100, which
            // matches CHUNK_SIZE only while CHUNK_SIZE is 100.
            if (!file.Length.ToString().EndsWith("00"))
                throw new LoggedException("file should be end in round number if working right");

            DataStoreItem<T> newHeader = new DataStoreItem<T>(this);
            newHeader.KeySize = keyBytes.Length;
            newHeader.IndexesSize = byteIndexes.Length;
            newHeader.DataSize = data.Length;
            newHeader.Key = header.Key;
            // The in-memory index bytes are rebuilt from the key and the index definitions instead
            // of reusing header.KeyData.
            newHeader.IndexRawData = DataStoreKey.ToByteArray(this.indexDefinitions, header);
            newHeader.Index = chunkIndex;
            newHeader.StorageState = header.StartingState ?? StorageState.Current;
            newHeader.NextState = header.NextState;
            newHeader.NextStateTime = header.NextStateTime;
            newHeader.AddOrder = addOrder;
            newHeader.ModifyOrder = modOrder;
            newHeader.AddDate = dtTime;
            newHeader.ModifyDate = dtTime;

            // The object is cached only when retention is on and o is a T, so a byte-only write
            // leaves Value null and the first fetch deserializes.
            if (objectRetentionTimespan != TimeSpan.Zero && o != null && o is T)
            {
                T val = (T)o;
                newHeader.Value = val;
            }
            // The new header must be in keyIndex before the state flip, which looks the header up
            // by key.
            keyIndex[newHeader.Key] = newHeader;
            SetCurrentAndFutureStorageStateInternal(header.Key, header.StartingState ?? StorageState.Current, null, null);

            // Order and date indexes are updated only if they are already built; otherwise their
            // first build picks the record up from keyIndex.
            if (this.addOrder != null)
                this.addOrder.AddToIndex(newHeader.AddOrder, newHeader.Key, false);
            if (modifyOrder != null)
                this.modifyOrder.AddToIndex(newHeader.ModifyOrder, newHeader.Key, false);

            Array.ForEach(header.Indexes ?? new DataPair[] { }, pair => SetIndexValue(pair.Name, newHeader.Key, pair.OutputValue));

            if (addIndex != null)
                addIndex.AddToIndex(newHeader.AddDate, newHeader.Key, false);

            // Once written, the record is reached through the index, so the pending copy is no
            // longer needed.
            this.ClearPending(header.Key);
        }

        /// <summary>
        /// Marks the store closed so the processing loop exits on its next pass, then closes the
        /// file.
        /// </summary>
        internal void CloseInternal()
        {
            this.isClosed = true;
            this.file.Close();
        }

        /// <summary>
        /// Serializes o only when no bytes are given.
        /// </summary>
        internal virtual void StoreInternal(DataStoreKey header, T o, byte[] data = null, bool replicatedWrite = false)
        {
            if (data == null)
                data = serializer.GetData(o);
            StoreBytesInternal(header, o, data, replicatedWrite);
        }

        /// <summary>
        /// On first use, builds the add-order index from all live headers, then returns the keys
        /// above afterItem, limited by maxCount.
        /// </summary>
        internal virtual String[] GetNextByAddOrderInternal(long afterItem, int maxCount = -1)
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");
            if (this.addOrder == null)
            {
                this.addOrder = new IndexDictionary<long, string>(false);
                foreach (DataStoreItem<T> record in keyIndex.Values)
                {
                    this.addOrder.AddToIndex(record.AddOrder, record.Key, true);
                }
            }
            
            return this.addOrder.GreaterThan(afterItem, maxCount);
        }

        internal virtual String[] GetNextByModifyOrderInternal(long afterItem, int maxCount = 0)
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");
            if (this.modifyOrder == null)
            {
                this.modifyOrder = new IndexDictionary<long, string>(false);
                foreach (DataStoreItem<T> record in keyIndex.Values)
                {
                    this.modifyOrder.AddToIndex(record.ModifyOrder, record.Key, true);
                }
            }
            var res = this.modifyOrder.GreaterThan(afterItem, maxCount);
            return res;
        }

        /// <summary>
        /// Returns None before nextPackTime. After that, Full is chosen only when auto pack is on
        /// and there are at least 10 dead records totalling at least 10,000,000 bytes; for example,
        /// 50 dead records totalling 2 MB give References.
        /// </summary>
        private AutoPackType NeedsPack()
        {
            if (this.nextPackTime >= DateTime.UtcNow)
                return AutoPackType.None;


            if (DoNotAutoPack)
                return AutoPackType.References;

            if (deletedCount < 10 || deletedSize < 10000000)
                return AutoPackType.References;

            return AutoPackType.Full;
        }

        #region Protected Read/Write

        /// <summary>
        /// Reads count bytes from the current file position into a new array.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            byte[] toReturn = new byte[count];
            file.Read(toReturn, 0, count);
            return toReturn;
        }

        /// <summary>
        /// For a shared store, the change is first queued for peers as a SetStateOperation; then
        /// the key's header is looked up and updated by the other overload. Deletes and the state
        /// flip in StoreBytesInternal both pass through here.
        /// </summary>
        internal override void SetCurrentAndFutureStorageStateInternal(string key, StorageState? currentState = null, 
            StorageState? nextState = null, DateTime? stateDateTime = null, bool replicatedWrite = false)
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");

            if (this.shareName != null)
                NotifyClusterHelper.AddChangeToList(new PeerCacheData()
                {
                    AssumeRemove = false,
                    CacheName = this.shareName,
                    ObjectContents = WritableHelper.Write(new SetStateOperation(key, currentState, nextState, stateDateTime))
                }, false, false);

            var header = keyIndex[key];
            if (header == null)
                throw new LoggedException("could not find header with id " + key);
            SetCurrentAndFutureStorageStateInternal(header, currentState, nextState, stateDateTime, replicatedWrite);
        }

        /// <summary>
        /// Patches the record in place at fixed offsets after the marker: the state at +1, the
        /// local-write flag at +2, the next state at +3 with its ticks after it, and the modify
        /// date and order after skipping the next-state ticks, add date and add order. Each call
        /// takes a fresh order number and ends with the position at the end of the file, so the
        /// next append is unaffected.
        /// </summary>
        internal void SetCurrentAndFutureStorageStateInternal(DataStoreItem<T> header, StorageState? currentState = null, 
            StorageState? nextState = null, DateTime? stateDateTime = null, bool replicatedWrite = false)
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");
            if (header == null)
                throw new LoggedException("Header is required ");


            var index = header.Index;

            // Set current storage state
            if (currentState != null)
            {
                // A Deleted state adds the record to the dead totals and removes it from keyIndex;
                // the header object itself is still updated below.
                if (currentState == StorageState.Deleted)
                {
                    deletedCount++;
                    deletedSize += header.GetTotalLength();
                    keyIndex.Remove(header.Key);
                }
                header.StorageState = currentState.Value;
                file.Position = (index * CHUNK_SIZE) + LEADING_DATA.Length + 1;
                file.WriteByte(GetStorageByte(currentState.Value));
            }

            // Set local write state
            file.Position = (index * CHUNK_SIZE) + LEADING_DATA.Length + 1 + 1;
            if (replicatedWrite)
                file.Write(new byte[] { 0 }, 0, 1);
            else
                file.Write(new byte[] { 1 }, 0, 1);

            // Set future storage state

            if (nextState != null)
            {
                header.NextState = nextState.Value;
                header.NextStateTime = stateDateTime;
                file.Position = (index * CHUNK_SIZE) + LEADING_DATA.Length + 1 + 1 + 1;
                file.WriteByte(GetStorageByte(nextState.Value));

                // A null time is stored as zero ticks, which BuildIndexInternal reads back as no
                // time.
                if (stateDateTime != null)
                {
                    file.Write(BitConverter.GetBytes(stateDateTime.Value.Ticks), 0, 8);
                }
                else
                    file.Write(BitConverter.GetBytes((long)0), 0, 8);
            }

            ///// Update Order - create a new number
            // change modified date 
            // change modified order

            file.Position = (index * CHUNK_SIZE) + LEADING_DATA.Length + 1 + 1 + 1 + 1 + 8 + 8 + 8;
            currentWriteCount++;
            var modOrder = currentWriteCount;

            var modDate = DateUtilities.Now();
            file.Write(BitConverter.GetBytes(modDate.Ticks), 0, 8);
            file.Write(BitConverter.GetBytes(modOrder), 0, 8);
            header.ModifyOrder = modOrder;
            header.ModifyDate = modDate;
            SetFileToWritePosition();

        }

        private void SetFileToWritePosition()
        {
            if (!processingThread)
                throw new LoggedException("Can only access operations on processing thread");

            file.Position = file.Length;

        }

        /// <summary>
        /// Casts the enum. GetStorageState reads 0 to 3 back as Current, Writing, Deleted and
        /// Locked, so only states with those numeric values survive a reload; any other byte comes
        /// back as Undefined.
        /// </summary>
        private byte GetStorageByte(StorageState state)
        {
            return (byte)state;
        }

        private StorageState GetStorageState(int data)
        {
            switch (data)
            {
                case 0:
                    return StorageState.Current;
                case 1:
                    return StorageState.Writing;
                case 2:
                    return StorageState.Deleted;
                case 3:
                    return StorageState.Locked;
                default:
                    return StorageState.Undefined;
            }
        }

        /// <summary>
        /// Rounds up to a multiple of CHUNK_SIZE, with a minimum of one chunk. For example, 0 and
        /// 40 give 100, and 300 stays 300. 250 gives 300, because Math.Round's half-to-even result
        /// of 200 is below 250 and gets bumped. 301 gives 400.
        /// </summary>
        static long RoundToNext(long x)
        {
            long val = (x < CHUNK_SIZE) ? CHUNK_SIZE : ((long)Math.Round((double)x / CHUNK_SIZE)) * CHUNK_SIZE;
            if (val < x)
                val += CHUNK_SIZE;
            return val;
        }

        #endregion

        #region Operation Processing

        /// <summary>
        /// Runs on the background thread for the store's lifetime. Each pass waits up to a minute
        /// when both queues are empty and exits if the store is closed. It then applies all peer
        /// operations, then all transactions, then any due pack. An error in one operation is
        /// stored or logged and does not stop the loop.
        /// </summary>
        private void ProcessOperations(object obj)
        {
            CancellationToken cancellationToken = (CancellationToken)obj;
            if (cancellationToken.IsCancellationRequested)
                return;

            processingThread = true;

            while (true)
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    if (operations.Count == 0 && peeroperations.Count == 0)
                    {
                        // wait before trying to lock again
                        ev.WaitOne(TimeSpan.FromMinutes(1));
                        // Reset after waking, so the next wait returns early only on a new Set or
                        // after the minute elapses.
                        ev.Reset();
                    }

                    if (isClosed)
                        break;

                    IDataStorePeerOperation peerOp;
                    while (peeroperations.TryDequeue(out peerOp))
                    {
                        if (cancellationToken.IsCancellationRequested)
                            return;
                        try
                        {
                            peerOp.Apply(this);
                        }
                        catch (Exception e)
                        {
                            // Peer operation failures are only logged, since no caller waits on
                            // them.
                            log.Error(e, "Error in data storage: " + peerOp.ToString());
                        }
                    }

                    using (ProfilerService.StartProfile(ProfilerType.Method, "DataStore", "", 0))
                    {
                        IDataStoreTransaction<T> op;
                        while (operations.TryDequeue(out op))
                        {
                            if (cancellationToken.IsCancellationRequested)
                                return;

                            try
                            {
                                op.Apply(this);
                            }
                            catch (Exception e)
                            {
                                // Waiting callers get the exception rethrown by RequestOperation,
                                // so only fire-and-forget failures are logged here.
                                if (!op.IsWaiting)
                                    log.Error(e, "Error in data storage: " + op.ToString());

                                op.Exception = e;
                            }
                            finally
                            {
                                // Set in finally so a waiting RequestOperation always stops
                                // polling, even after a failure.
                                op.IsComplete = true;
                            }
                        }

                        // Packing runs only after the queue is drained, so it never interleaves
                        // with a transaction.
                        AutoPackType pack = NeedsPack();
                        if (pack != AutoPackType.None)
                            PackInternal(pack);
                    }

                }
                catch (ThreadAbortException)
                {
                    // Cancels the abort so the loop keeps running.
                    Thread.ResetAbort();
                }
                catch (Exception e)
                {
                    DataStore<T>.log.Error(e);
                }
            }
        }

        /// <summary>
        /// Refused on the processing thread, where internal methods must be called directly.
        /// OnAdding runs on the caller's thread before the operation is queued, and the Set wakes
        /// the loop.
        /// </summary>
        public void RequestOperationAsync(IDataStoreTransaction<T> op)
        {
            if (processingThread)
                throw new LoggedException("Cannot call queue events while on processing thread");

            op.OnAdding(this);
            operations.Enqueue(op);
            ev.Set();
        }

        internal override void RequestPeerOperation(IDataStorePeerOperation op)
        {
            if (processingThread)
                throw new LoggedException("Cannot call queue events while on processing thread");

            peeroperations.Enqueue(op);
            ev.Set();
        }

        /// <summary>
        /// Queues the operation and then polls IsComplete. The 0.02 ms sleep rounds down to
        /// Thread.Sleep(0), so the caller yields instead of blocking. Calling this from the
        /// processing thread would wait forever on itself, hence the check. On process cancellation
        /// it returns default without waiting. A failure is rethrown wrapped, and a result is
        /// returned only for IDataStoreReturnTransaction operations.
        /// </summary>
        public T RequestOperation(IDataStoreTransaction<T> op)
        {
            if (processingThread)
                throw new LoggedException("Cannot call queue events while on processing thread");

            op.IsWaiting = true;
            op.OnAdding(this);
            operations.Enqueue(op);
            ev.Set();

            while (!op.IsComplete)
            {
                if (IndependentThreadsManager.CancellationTokenSource.IsCancellationRequested)
                    return default(T);

                Thread.Sleep(TimeSpan.FromMilliseconds(.02));
            }
            if (op.Exception != null)
                throw new LoggedException("Error applying data to data store: " + op.Exception.Message, op.Exception);

            if (op is IDataStoreReturnTransaction<T>)
                return (op as IDataStoreReturnTransaction<T>).Result;
            return default(T);
        }

        /// <summary>
        /// Called by index dictionaries to filter keys: a non-string key is Invalid, a key no
        /// longer in keyIndex is Remove, and any other key defers to the item's own validity.
        /// </summary>
        public IndexDictionaryValidity IsValid(object o)
        {
            if (!(o is string))
                return IndexDictionaryValidity.Invalid;

            DataStoreItem<T> item = null;
            if (!keyIndex.TryGetValue(o as string, out item))
                return IndexDictionaryValidity.Remove;

            return item.IsValid();
        }
        #endregion


        #region IDisposable Members

        /// <summary>
        /// Queues a close without waiting, so the file may still be open when this returns.
        /// </summary>
        public void Dispose()
        {
            Close(false);
        }

        #endregion

        #region ICache

        public void RemoveCacheItem(string id, string source)
        {
            Delete(id, false);
        }

        /// <summary>
        /// Deserializes a peer's operation and queues it for the processing thread; contents that
        /// are not a peer operation are ignored.
        /// </summary>
        public void UpdateCacheItem(string id, string source, byte[] contents)
        {
            IDataStorePeerOperation op = WritableHelper.Read(contents) as IDataStorePeerOperation;
            if (op != null)
                RequestPeerOperation(op);
        }

        public void ClearCacheItem()
        {
        }

        /// <summary>
        /// Counts live headers from a snapshot of the index.
        /// </summary>
        public int CacheCount { get { return GetIndex().Length; } }

        /// <summary>
        /// Uses Fetch, so a pending value counts as present, and a key whose record is not Current
        /// counts as missing unless its value is cached.
        /// </summary>
        public bool Exists(string id)
        {
            return Fetch(id) != null;
        }

        public void Unregister()
        {
        }


        #endregion
    }
}
#pragma warning restore CS0612 // Type or member is obsolete
