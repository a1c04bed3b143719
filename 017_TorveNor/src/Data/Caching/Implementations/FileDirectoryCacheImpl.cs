/*
 * Stores each cache item as its own serialized file in a per-configuration directory and keeps an
 * in-memory set of ids as the index of what the cache holds. The constructor creates the directory
 * if needed and fills that set once from the file names on disk. After that, lookups, listings and
 * counts read only the set, while puts and removals change the file first and the set second.
 * Writes of last-access information are throttled by a policy and an interval.
 */
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorveNor.Data.Caching.Implementations
{
    public class FileDirectoryCacheImpl<T> : BaseCacheImpl<T>
    {
        private const string CACHE_ITEM_EXT = ".cacheItem";
        private readonly DirectoryInfo directory;
        private readonly PostChangesOnAccessedPolicy postChangesOnAccessed;
        private readonly TimeSpan postChangesOnAccessedInterval;
        /// <summary>
        /// Index of the ids held on disk; Sync builds it, and DoPut, Remove and RemoveAll keep it
        /// in step.
        /// </summary>
        private HashSet<string> ids;
        private readonly Log log = new Log("Cache");

        public FileDirectoryCacheImpl(string baseDirectoryPath, string configName, string instanceName, PostChangesOnAccessedPolicy postChangesOnAccessed, TimeSpan postChangesOnAccessedInterval)
        {
            this.postChangesOnAccessed = postChangesOnAccessed;
            this.postChangesOnAccessedInterval = postChangesOnAccessedInterval;
            // The folder name is the config name, a dot, the instance name and the type name, with
            // nothing between the last two; for example "Main", "Users" and a T named Item give
            // "Main.UsersItem" under the base path.
            directory = new DirectoryInfo(Path.Combine(baseDirectoryPath, configName + "." + instanceName + typeof(T).Name));
            if (!directory.Exists)
            {
                directory.Create();
            }

            // Must run after the directory exists, since it lists that directory's files.
            Sync();
        }

        protected override void SaveLastAccessInfo(CacheItem item)
        {
            if (postChangesOnAccessed == PostChangesOnAccessedPolicy.Never)
            {
                return;
            }

            // Always writes on every access. Any other policy except Never writes only once the
            // gap since the item's LastAccessed exceeds the interval; with 5 minutes, a gap of 7
            // minutes writes and a gap of 2 minutes does not.
            if (postChangesOnAccessed == PostChangesOnAccessedPolicy.Always || DateUtilities.Now() - item.LastAccessed > postChangesOnAccessedInterval)
            {
                base.SaveLastAccessInfo(item);
            }
        }

        public override CacheItem DoGet(string id)
        {
            // An id missing from the index returns null without touching the disk.
            if (!ids.Contains(id))
            {
                return null;
            }
            return CacheItem.FromBytes(File.ReadAllBytes(GetFilePath(id)));
        }

        public override string DoPut(CacheItem i)
        {
            byte[] bytes = i.ToBytes();
            // WriteAllBytes overwrites an existing file, so putting the same id again replaces its
            // contents.
            File.WriteAllBytes(GetFilePath(i.Id), bytes);

            if (!ids.Contains(i.Id))
            {
                ids.Add(i.Id);
            }
            return i.Id;
        }

        public override string[] ListIds()
        {
            return ids.ToArray();
        }

        public override void Remove(string id)
        {
            FileInfo target = new FileInfo(GetFilePath(id));
            try
            {
                // FileInfo.Delete does nothing when the file is absent. Other failures are wrapped
                // and rethrown, and the id then stays in the index.
                target.Delete();
            }
            catch (Exception ex)
            {
                throw new LoggedException("error deleting cache file " + target.FullName, ex);
            }
            ids.Remove(id);
        }

        public override void RemoveAll()
        {
            log.Debug("deleting cache files in " + directory.FullName);
            foreach (FileInfo fileToDelete in directory.GetFiles(GetPattern()))
            {
                try
                {
                    fileToDelete.Delete();
                }
                catch (Exception ex)
                {
                    throw new LoggedException("error deleting cache file " + fileToDelete.FullName, ex);
                }
            }
            // Reached only when every delete succeeded; a throw leaves the index as it was.
            ids.Clear();
        }

        public override long GetCount()
        {
            return ids.Count();
        }

        #region Private utility methods

        private string GetFilePath(string id)
        {
            // The id is used verbatim as the file name ahead of the extension.
            return Path.Combine(directory.FullName, id + CACHE_ITEM_EXT);
        }
        private static string GetPattern()
        {
            return "*" + CACHE_ITEM_EXT;
        }
        private void Sync()
        {
            List<string> tempIDs = new List<string>();

            foreach (FileInfo file in directory.GetFiles(GetPattern()))
            {
                // Only the final extension is stripped, so an id containing dots reads back as the
                // same id GetFilePath was given.
                string id = Path.GetFileNameWithoutExtension(file.FullName);
                tempIDs.Add(id);
            }

            ids = new HashSet<string>(tempIDs);
        }

        #endregion
    }
}
