/*
 * Wraps a cached value together with its ID, creation time, last access time, access count and
 * optional expiry, and serializes all of it with a shared `BinaryFormatter`. Every setter clears
 * the non-serialized `bytes` field. `SetItem` also clears the memoized size, so `ItemSize` is
 * recomputed from a fresh serialization after the value changes. Typed reads stamp the access time
 * and drop the value once it has expired, while `GetRawItem` bypasses both.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TorveNor.Utilities;

namespace TorveNor.Data.Caching.Interface
{
    [Serializable]
    public class CacheItem
    {
        private object item;
        private string id;
        private DateTime dateCreated;
        private DateTime lastAccessed;
        private long accessCount;
        private DateTime? expires;
        /// <summary>
        /// Remembers the constructor's clock choice so later access stamps use the same
        /// `DateUtilities` clock as the creation time.
        /// </summary>
        private bool nonOptimizedDates;
        private int? itemSize;

        [NonSerialized]
        private byte[] bytes;

        public CacheItem() : this(true)
        {
        }

        public CacheItem(bool optimizedDates)
        {
            if (!optimizedDates)
            {
                this.nonOptimizedDates = true;
                dateCreated = DateUtilities.Now();
            } else
            {
                dateCreated = DateUtilities.FastNow();
            }
            lastAccessed = dateCreated;
        }

        public T GetItem<T>()
        {
            OnBeforeItemAccessed();
            if (item == null) {
                return default(T);
            }
            return (T)item;
        }

        public object GetRawItem()
        {
            return item;
        }

        /// <summary>
        /// A null `item` stays null; `IConvertible` values go through `Convert.ChangeType`, so a
        /// stored int 5 read as `string` yields "5", and other values come back unconverted.
        /// </summary>
        public object GetItem(Type type)
        {
            if (type == null) {
                throw new ArgumentNullException("type");
            }
            OnBeforeItemAccessed();
            if (item == null) {
                return null;
            }
            if (item is IConvertible) {
                return Convert.ChangeType(item, type);
            }
            return item;
        }

        public void SetItem<T>(T item)
        {
            bytes = null;
            itemSize = null;
            this.item = item;
        }

        /// <summary>
        /// Conversion happens at store time as well; a value that cannot be converted to `type`
        /// throws from `Convert.ChangeType` and nothing is stored.
        /// </summary>
        public void SetItem(Type type, Object item)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            bytes = null;
            itemSize = null;
            if (item is IConvertible) {
                this.item = Convert.ChangeType(item, type);
            } else {
                this.item = item;
            }
        }

        public String Id
        {
            get
            {
                return id;
            }
            set
            {
                this.bytes = null;
                id = value;
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return dateCreated;
            }
            set
            {
                this.bytes = null;
                dateCreated = value;
            }
        }

        public DateTime LastAccessed
        {
            get
            {
                return lastAccessed;
            }
            set
            {
                this.bytes = null;
                lastAccessed = value;
            }
        }

        public DateTime? Expires
        {
            get
            {
                return expires;
            }
            set
            {
                this.bytes = null;
                expires = value;
            }
        }

        public long AccessCount
        {
            get
            {
                return accessCount;
            }
            set
            {
                this.bytes = null;
                accessCount = value;
            }
        }


        /// <summary>
        /// Size in bytes of the serialized wrapper, including its metadata, computed on first use
        /// and kept until `SetItem` clears it.
        /// </summary>
        public int ItemSize
        {
            get
            {
                if (this.itemSize.HasValue)
                    return this.itemSize.Value;

                this.itemSize= ToBytes().Length;

                return this.itemSize.Value;
            }
        }

        private static BinaryFormatter f = new BinaryFormatter();

        public static CacheItem FromBytes(byte[] data)
        {
            return (CacheItem)f.Deserialize(new MemoryStream(data));
        }

        public byte[] ToBytes()
        {
            if (this.bytes != null)
                return this.bytes;

            using (MemoryStream s = new MemoryStream())
            {
                f.Serialize(s, this);
                return s.ToArray();
            }
        }

        /// <summary>
        /// Expiry is compared against `FastNow` whatever clock was chosen; once expired, the value
        /// is cleared for good, so every later typed read returns null or default.
        /// </summary>
        private void OnBeforeItemAccessed()
        {
            lastAccessed = this.nonOptimizedDates
                ? DateUtilities.Now()
                : DateUtilities.FastNow();
            if (expires != null && DateUtilities.FastNow() > expires)
            {
                item = null;
            }
        }
    }
}
