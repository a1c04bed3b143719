/*
 * Implements the shared read, write and expiry logic for caches, leaving storage to subclasses
 * through `DoGet`, `DoPut`, `ListIds`, `Remove`, `RemoveAll` and `GetCount`. Every value is
 * wrapped in a `CacheItem` that carries its ID, expiry and access statistics. A cache whose item
 * type is `CacheItem` itself is "nested" and stores given items unchanged. On a miss, `Get` can
 * run a configured fill flow and store what it returns. Expired items are removed when read.
 * Access times are written back to storage at most once a minute per item, unless `FastCache` is
 * set.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.Utilities;
using System;
using System.Collections;

namespace TorveNor.Data.Caching.Interface
{
    public abstract class BaseCacheImpl<T> : ICache<T>, ICacheCore
    {
        /// <summary>
        /// True when `T` is `CacheItem`; such caches store incoming `CacheItem` values as-is and
        /// hand back the stored item on reads.
        /// </summary>
        private bool IsNested;

        /// <summary>
        /// Per-thread switch that, when true, stops reads from recording access times; `GetAllRaw`
        /// sets it only while it is null.
        /// </summary>
        [ThreadStatic]
        private static bool? doNotSetLastAccess = false;
        public bool OptimizedDates
        {
            get
            {
                return this.optimizedDates;
            }
            set
            {
                this.optimizedDates = value;
            }
        }

        /// <summary>
        /// Passed to every new `CacheItem` to choose between `DateUtilities.FastNow` and
        /// `DateUtilities.Now` for its timestamps.
        /// </summary>
        private bool optimizedDates = true;
        private string cacheFillFlow;
        /// <summary>
        /// When set, `Get` returns the stored value directly, skipping expiry checks, fill flows,
        /// access tracking and type conversion.
        /// </summary>
        private bool fastCache;

        protected BaseCacheImpl()
        {
            this.IsNested = typeof(T) == typeof(CacheItem);
        }

        #region ICache<T> Members

        /// <summary>
        /// A miss, an expired item or a fill flow that yields nothing all come back as
        /// `default(T)`.
        /// </summary>
        public T Get(string id)
        {
            object o = this.Get(typeof(T), id);

            if (o == null)
                return default(T);

            return (T)o;
        }

        public string Put(string id, T val)
        {
            return this.Put(typeof(T), id, val);
        }

        public string Put(T val)
        {
            return this.Put(typeof(T), val);
        }

        public virtual T[] GetAll()
        {
            return (T[])GetAll(typeof(T));
        }
        /// <summary>
        /// Reads every item without recording access times. The flag is set and later put back to
        /// null only if it started out null, and the finally block restores it even when a read
        /// throws.
        /// </summary>
        public virtual T[] GetAllRaw()
        {
            bool needSet = false;
            if (!doNotSetLastAccess.HasValue)
            {
                needSet = true;
                doNotSetLastAccess = true;
            }

            try
            {
                return (T[])GetAll(typeof(T));
            }
            finally
            {
                if (needSet)
                    doNotSetLastAccess = null;
            }
        }

        /// <summary>
        /// Storage primitives each subclass must implement; all typed reads and writes below end in
        /// these.
        /// </summary>
        public abstract CacheItem DoGet(string id);
        public abstract string DoPut(CacheItem i);
        public abstract string[] ListIds();
        public abstract void Remove(string id);
        public abstract void RemoveAll();
        public abstract long GetCount();

        public string CacheFillFlow
        {
            get
            {
                return cacheFillFlow;
            }
            set
            {
                this.cacheFillFlow = value;
            }
        }

        public ICacheFillProcessor CacheFillProcessor { get; set; }

        public string CacheName { get; set; }

        public Type GetCacheType()
        {
            return typeof(T);
        }

        /// <summary>
        /// Wraps the value with an expiry of now plus `howLong`; for example, a 10-minute span
        /// makes a read 11 minutes later find the item expired and remove it. Nested `CacheItem`
        /// values keep their own expiry.
        /// </summary>
        public string Put(T val, TimeSpan howLong)
        {
            if (val is CacheItem && IsNested)
            {
                this.DoPut(val as CacheItem);
                return (val as CacheItem).Id;
            }

            CacheItem item = new CacheItem(optimizedDates);
            // A fresh GUID is used as the key, so repeated puts of the same value create separate
            // entries.
            item.Id = Guid.NewGuid().ToString();
            item.SetItem<T>(val);
            item.Expires = DateUtilities.FastNow().Add(howLong);
            this.DoPut(item);
            return item.Id;
        }

        public string Put(string id, T val, TimeSpan howLong)
        {
            if (val is CacheItem && IsNested)
            {
                this.DoPut(val as CacheItem);
                return (val as CacheItem).Id;
            }

            CacheItem item = new CacheItem(optimizedDates);
            item.Id = id;
            item.SetItem<T>(val);
            item.Expires = DateUtilities.FastNow().Add(howLong);
            this.DoPut(item);
            return id;
        }

        public bool FastCache
        {
            get
            {
                return this.fastCache;
            }
            set
            {
                this.fastCache = value;
            }
        }

        /// <summary>
        /// Bumps the access count and time on each read, but pushes the item back to storage only
        /// when the previous access was over 60 seconds ago. An item last read 45 seconds ago is
        /// updated only in memory, while one read 90 seconds ago is rewritten. Failures are logged,
        /// not thrown, so a read never fails for this reason.
        /// </summary>
        protected virtual void SaveLastAccessInfo(CacheItem item)
        {
            if (this.fastCache)
                return;

            if (doNotSetLastAccess == true)
                return;

            try
            {
                var now = DateUtilities.FastNow();
                if (item.LastAccessed.AddSeconds(60) < now)
                {
                    item.LastAccessed = DateUtilities.FastNow();
                    item.AccessCount++;
                    try
                    {
                        // The rewrite is bracketed by `StartDoNotUpdate` and `EndDoNotUpdate` so
                        // it runs under that helper's do-not-update mode; the finally block always
                        // ends that mode.
                        NotifyClusterHelper.StartDoNotUpdate();
                        this.DoPut(item);
                    }
                    finally
                    {
                        NotifyClusterHelper.EndDoNotUpdate();
                    }
                }
                else
                {
                    item.LastAccessed = now;
                    item.AccessCount++;
                }
            }
            catch (Exception ex)
            {
                new Log("Cache").Warn("could not save off last access time " + ex.ToString());
            }
        }

        /// <summary>
        /// Resolves an ID to a value: fetch the wrapper, then either fill on a miss, drop it if
        /// expired, or record the access. Finally it returns the wrapper itself for nested caches
        /// asking for `CacheItem`, else the value converted to `type`.
        /// </summary>
        public object Get(Type type, string id)
        {
            CacheItem item = this.DoGet(id);

            // The fast path returns null on a miss, with no fill flow, and returns even expired
            // items.
            if (this.fastCache)
                return item?.GetRawItem();

            if (item == null)
            {
                if (!string.IsNullOrEmpty(this.CacheFillFlow))
                {
                    // allow cache to be filled by a flow. 

                    if (this.IsNested)
                    {
                        throw new LoggedException("you can only have a cache fill flow on a non nested cache");
                    }
                    // Runs the fill flow synchronously with the missing ID as its single "Key"
                    // input, matching the input that `CacheFetchFlowBehavior` declares.
                    FlowCompletedInstruction res = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(this.CacheFillFlow), new FlowStateData(new KeyValuePairDataStructure[] { new KeyValuePairDataStructure("Key", id) }));
                    // Only the "Cache Value" outcome with exactly one output counts as a hit; any
                    // other result falls through to return null.
                    if (res.ResultName == CacheFetchFlowBehavior.CACHE_RESULT
                        && res.ResultData != null
                        && res.ResultData.Length == 1)
                    {
                        object newVal = res.ResultData[0].OutputValue;
                        if (newVal != null && this.CacheFillProcessor != null)
                            newVal = this.CacheFillProcessor.ProcessValue(newVal);

                        if (newVal == null)
                            return newVal;

                        // The filled value is stored under the requested ID without an expiry, so
                        // later reads hit the cache instead of rerunning the flow.
                        this.Put(typeof(T), id, newVal);

                        return newVal;
                    }
                }
                return null;
            }
            else if (item.Expires != null && item.Expires < DateUtilities.FastNow())
            {
                this.Remove(id);

                return null;
            }
            else
            {
                this.SaveLastAccessInfo(item);
            }

            if (IsNested && type == typeof(CacheItem))
                return item;
            else
                return item.GetItem(type);
        }

        /// <summary>
        /// Stores without an expiry; `IConvertible` values are converted to `type` inside
        /// `SetItem`.
        /// </summary>
        public string Put(Type type, string id, object val)
        {
            if (val is CacheItem && IsNested)
            {
                this.DoPut(val as CacheItem);
                return (val as CacheItem).Id;
            }

            CacheItem item = new CacheItem(optimizedDates);
            item.Id = id;
            item.SetItem(type, val);
            this.DoPut(item);
            return id;
        }

        public string Put(Type type, object val)
        {
            if (val is CacheItem && IsNested)
            {
                this.DoPut(val as CacheItem);
                return (val as CacheItem).Id;
            }

            CacheItem item = new CacheItem(optimizedDates);
            item.Id = Guid.NewGuid().ToString();
            item.SetItem(type, val);
            this.DoPut(item);
            return item.Id;
        }

        /// <summary>
        /// Reads each listed ID through `Get`, so expiry, fill and access rules apply per item. IDs
        /// that come back null are skipped, and the result is a typed array of `type`.
        /// </summary>
        public Array GetAll(Type type)
        {
            string[] ids = this.ListIds();

            ArrayList returnValue = new ArrayList();
            foreach (string id in ids)
            {
                object item = this.Get(type, id);

                if (item != null)
                    returnValue.Add(item);
            }
            return returnValue.ToArray(type);
        }

        #endregion
    }
}
