/*
 * Keeps cache items as serialized bytes in one ObjectFileStorage file, mapping get, put, list,
 * delete and count directly onto that storage. RemoveAll disposes the storage, deletes the file
 * and opens a fresh storage, which is why the constructor arguments are kept in fields.
 * Last-access writes follow the same Never, Always or interval rule as the database cache, and
 * Dispose releases the storage.
 */
using System;
using System.IO;
using TorveNor.Data.Caching.Interface;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.Caching.Implementations
{
    public class FileCacheImpl<T> : BaseCacheImpl<T>, IDisposable
    {
        #region CacheImpl members

        private readonly string fileName;
        private readonly IndexLocationTypes indexType;
        private readonly AutoReindexTypes autoReindexType;
        private readonly int percentpercentthreshhold;
        private readonly int unindexedcount;
        private readonly PostChangesOnAccessedPolicy postChangesOnAccessed;
        private readonly TimeSpan postChangesOnAccessedInterval;
        /// <summary>
        /// Not readonly, because RemoveAll replaces it with a new storage over the same file.
        /// </summary>
        private ObjectFileStorage fs;

        public FileCacheImpl(string fileName, IndexLocationTypes indexType, AutoReindexTypes autoReindexType, int percentpercentthreshhold, int unindexedcount, PostChangesOnAccessedPolicy postChangesOnAccessed, TimeSpan postChangesOnAccessedInterval)
        {
            this.postChangesOnAccessed = postChangesOnAccessed;
            this.postChangesOnAccessedInterval = postChangesOnAccessedInterval;
            this.fileName = fileName;
            this.indexType = indexType;
            this.autoReindexType = autoReindexType;
            this.percentpercentthreshhold = percentpercentthreshhold;
            this.unindexedcount = unindexedcount;
            this.fs = new ObjectFileStorage(fileName, indexType, autoReindexType, percentpercentthreshhold, unindexedcount);
        }

        /// <summary>
        /// Example: with an interval of 10 minutes, an item last accessed 3 minutes ago skips the
        /// base write unless the policy is Always.
        /// </summary>
        protected override void SaveLastAccessInfo(CacheItem item)
        {
            if (this.postChangesOnAccessed == PostChangesOnAccessedPolicy.Never)
                return;
            if (this.postChangesOnAccessed == PostChangesOnAccessedPolicy.Always ||
                (DateUtilities.Now() - item.LastAccessed > this.postChangesOnAccessedInterval))
            {
                base.SaveLastAccessInfo(item);
            }
        }

        #endregion

        #region BaseCacheImpl members
        public override CacheItem DoGet(string id)
        {
            var bytes = fs.Get(id);
            // A null from storage means the id is absent, and the caller gets a null CacheItem.
            if (bytes == null)
                return null;
            return CacheItem.FromBytes(bytes);
        }

        public override string DoPut(CacheItem i)
        {
            fs.Put(i.Id, i.ToBytes());
            return i.Id;
        }

        public override string[] ListIds()
        {
            return fs.List();
        }

        public override void Remove(string id)
        {
            fs.Delete(id);
        }

        public override void RemoveAll()
        {
            // The order matters: the storage is disposed before its file is deleted, and only then
            // is a new one built from the saved settings.
            fs.Dispose();
            File.Delete(fileName);
            fs = new ObjectFileStorage(fileName, indexType, autoReindexType, percentpercentthreshhold, unindexedcount);
        }

        public override long GetCount()
        {
            return fs.Length;
        }
        #endregion


        #region IDisposable Members
        /// <summary>
        /// Any exception from disposing is swallowed, and fs is left set, so a second Dispose call
        /// disposes the same storage again.
        /// </summary>
        public void Dispose()
        {
            if (fs != null)
                try
                {
                    fs.Dispose();
                }
                catch { }
        }
        #endregion
    }
}
