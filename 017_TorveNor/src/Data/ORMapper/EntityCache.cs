/*
 * Keeps in-memory copies of entities of type T, backed by an UpdatableMemoryCache<T>, a concurrent
 * dictionary keyed by primary key that loads its rows from the database as soon as it is
 * constructed. EntityCache instances are shared through a static registry keyed by the type's full
 * name or a caller-given name, and each new one is registered with EntityCacheHelper so that item
 * updates reach it. Reads go through AllEntities, which copies the dictionary into an array and
 * reuses that array while its recorded generation still matches the dictionary's counter. Updates,
 * removals and reloads either bump that counter or reset the recorded one, so the next read
 * rebuilds the array. FindAll can remember filter results under a caller key, and those results
 * are dropped on each update, refresh or expiry reload.
 */
using System;
using TorveNor.Data.ORMapper;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.ORMapper
{
    public class EntityCache<T> : IEntityCache where T : BaseORMEntity
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so this registry only ever
        /// holds caches for this T. It is keyed by typeof(T).FullName or by a caller-supplied name.
        /// </summary>
        private static ConcurrentDictionary<string, object> caches = new ConcurrentDictionary<string, object>();

        private UpdatableMemoryCache<T> allEntities;
        /// <summary>
        /// Array snapshot of allEntities.Values. It is valid only while generation equals
        /// allEntities.generation.
        /// </summary>
        private T[] entitiesCached;
        /// <summary>
        /// Dictionary counter value captured with the snapshot. Setting it to long.MinValue marks
        /// the snapshot stale, because a completed fill leaves the dictionary's counter above that
        /// value.
        /// </summary>
        long generation;
        /// <summary>
        /// Filter results keyed by caller-chosen cache key. This stays null until the first keyed
        /// search, and setting it to null discards every remembered result at once.
        /// </summary>
        ConcurrentDictionary<string, T[]> cachedSearches = null;

        private bool _doNotUpdateCluster;

        /// <summary>
        /// Constructing the UpdatableMemoryCache fetches every row of T immediately.
        /// </summary>
        private EntityCache()
        {
            string name = "All-" + typeof(T).Name;
            this.generation = long.MinValue;
            this.allEntities = new UpdatableMemoryCache<T>();
        }
        public Type CacheType
        {
            get
            {
                return typeof(T);
            }
        }
        /// <summary>
        /// The where conditions limit which rows are fetched from the database. The predicate is
        /// kept to screen entities added later by id fetch or item update.
        /// </summary>
        private EntityCache(string name, Predicate<T> predicate, WhereCondition[] whereConditions)
        {
            this.generation = long.MinValue;
            this.allEntities = new UpdatableMemoryCache<T>(predicate, whereConditions);
        }

        public T[] AllEntities
        {
            get
            {
                if (this.entitiesCached != null && this.generation == allEntities.generation)
                    return this.entitiesCached;
                // The counter is read before Values is copied. If an update lands during ToArray,
                // the stored generation is the older value, so the next call rebuilds instead of
                // trusting a copy that may miss the change.
                long currentGeneration = allEntities.generation;
                T[] entitiesCached = allEntities.Values.ToArray();
                this.entitiesCached = entitiesCached;
                this.generation = currentGeneration;
                return entitiesCached;
            }
        }

        public T[] GetFreshEntities(TimeSpan howOldIsAllowed)
        {
            // If the last fill is older than the allowance, the whole backing dictionary is
            // replaced with a freshly loaded one that keeps the same predicate and where
            // conditions. Example: filled 6 minutes ago with a 5-minute allowance, 6 > 5, so a
            // reload happens before the snapshot is returned.
            if (this.allEntities.FillDateTime.Add(howOldIsAllowed) < DateTime.UtcNow)
            {
                generation = long.MinValue;
                this.allEntities = this.allEntities.Predicate == null ? new UpdatableMemoryCache<T>() : new UpdatableMemoryCache<T>(this.allEntities.Predicate, this.allEntities.WhereConditions);
                this.cachedSearches = null;
            }

            return this.AllEntities;
        }

        public T GetById(string id)
        {
            return GetByIdWithFetch(id, false);
        }
        public T GetByIdWithFetch(string id, bool fetch = false)
        {
            // A delegate registered by the unit-test controller for this type takes precedence
            // over the cache and the database.
            FetchByIdDelegate unitTestMethod = UnitTestController.GetORMFetchByIdDelegateForCache(typeof(T));
            if (unitTestMethod != null)
            {
                return (T)unitTestMethod(id);
            }

            T entity = default(T);
            // A hit that turns out to be logically deleted is evicted by TestDeleted, and
            // default(T) is returned instead.
            if (allEntities.TryGetValue(id, out entity))
            {
                if (TestDeleted(entity) == null)
                    return default(T);

                return entity;
            }

            // On a miss without fetch, default(T) is returned. With fetch, the row is loaded by
            // id, and it is returned even when the predicate rejects it; in that case it is just
            // not stored.
            if (fetch)
            {
                // Writing through the indexer does not move the dictionary's counter. Resetting
                // the snapshot marker here is what makes AllEntities pick up the newly added
                // entity.
                generation = long.MinValue;
                entity = allEntities.orm.Fetch(id, false, false);
                if (entity != null)
                {
                    if (TestDeleted(entity) == null)
                        return default(T);

                    if (allEntities.Predicate == null || allEntities.Predicate(entity))
                        allEntities[id] = entity;
                }
            }

            return entity;
        }

        /// <summary>
        /// Entities that do not implement ILogicalDeleteEntity pass through unchanged. Deleted ones
        /// are removed from the dictionary by primary key and logged, and null is returned.
        /// Remembered search results are not cleared here.
        /// </summary>
        public IORMEntity TestDeleted(IORMEntity entity)
        {
            ILogicalDeleteEntity ilde = entity as ILogicalDeleteEntity;
            if (ilde == null)
                return entity;

            if (ilde.Deleted)
            {
                // The item in cache is deleted so remove it from cache as well
                this.generation = long.MinValue;

                T ent = default(T);
                allEntities.TryRemove(entity.GetPrimaryKeyValue(), out ent);
                new Log("EntityCache").Debug("Deleted value still in cache " + entity.GetType().Name + " : " + entity.GetPrimaryKeyValue());

                return null;
            }

            return entity;
        }

        /// <summary>
        /// Filters the current snapshot for folder entities whose EntityFolderID equals folderId.
        /// For types that are not AbstractFolderEntity, the result is always empty.
        /// </summary>
        public T[] GetByFolder(string folderId)
        {
            return Array.FindAll<T>(this.AllEntities, delegate(T val) { return val is AbstractFolderEntity && (val as AbstractFolderEntity).EntityFolderID == folderId; });
        }
        public T[] FindAll(Predicate<T> filter)
        {
            return FindAll(filter, null);
        }

        public T[] FindAll(Predicate<T> filter, string cacheKey)
        {
            // One snapshot is used for both the emptiness check and the search. An empty cache
            // returns a new empty array without touching the remembered searches.
            T[] allEntities = this.AllEntities;
            // the cache is empty so search is empty
            if (ArrayUtilities.IsEmpty(allEntities))
                return new T[0];
            // Copied to a local so that a concurrent reset of the field to null cannot cause a
            // null dereference between the checks and the lookup below.
            ConcurrentDictionary<string, T[]> cachedSearches = this.cachedSearches;
            // if the cache has no searches cached and a cache key is given
            if(cachedSearches == null && cacheKey != null)
            {
                // note race condition
                // we won't care that much if we double make the cache dictionary
                // it will just be recycled and we won't read/write locks
                cachedSearches = new ConcurrentDictionary<string,T[]>();
                this.cachedSearches = cachedSearches;
            }
            if(cacheKey != null)
            {
                T[] cachedResult = null;
                // The same array instance is handed to every caller that uses this key.
                if(cachedSearches.TryGetValue(cacheKey, out cachedResult))
                {
                    return cachedResult;
                }
            }
            // The key must uniquely identify the filter. A different filter passed with an already
            // used key gets the earlier result back until the searches are cleared.
            T[] result = Array.FindAll(allEntities, filter);
            if(cacheKey != null)
                cachedSearches[cacheKey] = result;
            return result;

        }

        /// <summary>
        /// Gets an instance of the cache for the specific type requested.
        /// </summary>
        /// <returns></returns>
        public static EntityCache<T> GetCache()
        {
            // The lookup and the creation share one lock, so each key gets a single instance.
            // Because the constructor loads from the database inside the lock, other GetCache
            // calls for this T wait for that load.
            lock (caches)
            {
                object cacheObject = null;
                if (caches.TryGetValue(typeof(T).FullName, out cacheObject))
                {
                    return cacheObject as EntityCache<T>;
                }

                EntityCache<T> cache = new EntityCache<T>();
                caches.TryAdd(typeof(T).FullName, cache);
                // Registration lets EntityCacheHelper route item updates and type-wide refreshes
                // to this cache.
                EntityCacheHelper.AddCacheToCachesList(cache);
                return cache;
            }
        }
        /// <summary>
        /// Gets an instance of the cache with a predefined key with the given type. Note that if you do not use the same predicate
        /// as the one in the cache you will have erronous results in the cache.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="predicate"></param>
        /// <param name="whereConditions"></param>
        /// <returns></returns>
        public static EntityCache<T> GetCache(string name, Predicate<T> predicate, params WhereCondition[] whereConditions)
        {
            // If the name already exists, the stored cache is returned and the predicate and
            // conditions passed here are ignored.
            lock (caches)
            {
                object cacheObject = null;
                if (caches.TryGetValue(name, out cacheObject))
                {
                    return cacheObject as EntityCache<T>;
                }

                EntityCache<T> cache = new EntityCache<T>(name, predicate, whereConditions);
                caches.TryAdd(name, cache);
                EntityCacheHelper.AddCacheToCachesList(cache);
                return cache;
            }
        }

        /// <summary>
        /// A new cache is first loaded from the database by its constructor, then initialValues are
        /// written over it by primary key without the predicate check. If the name already exists,
        /// initialValues are ignored.
        /// </summary>
        public static EntityCache<T> GetAndPopulateCache(string name, Predicate<T> predicate, WhereCondition[] whereConditions, T[] initialValues)
        {
            lock (caches)
            {
                object cacheObject = null;
                if (caches.TryGetValue(name, out cacheObject))
                {
                    return cacheObject as EntityCache<T>;
                }
                EntityCache<T> cache = new EntityCache<T>(name, predicate, whereConditions);
                caches.TryAdd(name, cache);
                // Indexer writes below do not bump the dictionary's counter, so the snapshot
                // marker is reset to force the next read to include them.
                cache.generation = long.MinValue;

                EntityCacheHelper.AddCacheToCachesList(cache);
                foreach (T initialValue in initialValues)
                    cache.allEntities[initialValue.GetPrimaryKeyValue()] = initialValue;
                // The fill time is restarted so that GetFreshEntities measures age from this
                // population.
                cache.allEntities.fillDateTime = DateTime.UtcNow;
                return cache;
            }
        }
        public ICacheUpdated ChangedHandler
        {
            get
            {
                return allEntities.ChangedHandler;
            }
            set
            {
                allEntities.ChangedHandler = value;
            }
        }

        public IORMEntity GetFromCache(string id)
        {
            return allEntities.GetFromCache(id);
        }

        public Type GetCacheType()
        {
            return typeof(T);
        }

        /// <summary>
        /// The snapshot is reset before the update, and remembered searches are dropped after it.
        /// That way, any search recorded while the update was running is also discarded.
        /// </summary>
        public void UpdateCacheForItem(Type type, string id, UpdateType updateType, IORMEntity entity)
        {
            this.generation = long.MinValue;

            allEntities.UpdateCacheForItem(type, id, updateType, entity);

            this.cachedSearches = null;
        }

        /// <summary>
        /// FillCache bumps the dictionary's counter, which already makes the current snapshot
        /// stale. Only the remembered searches need clearing here.
        /// </summary>
        public void Refresh()
        {
            allEntities.Refresh();
            this.cachedSearches = null;
        }

    }

    /// <summary>
    /// Primary-key dictionary that loads itself on construction and applies single-item updates. It
    /// also implements IEntityCache, so it can answer GetFromCache lookups directly.
    /// </summary>
    internal class UpdatableMemoryCache<T> : ConcurrentDictionary<string, T>, IEntityCache where T : BaseORMEntity
    {
        internal ORM<T> orm = new ORM<T>();
        /// <summary>
        /// Starts at long.MinValue and goes up by one on each fill and each item update. Once it
        /// passes maxGeneration, UpdateCacheForItem wraps it back to long.MinValue.
        /// </summary>
        internal long generation = long.MinValue;
        const long maxGeneration = long.MaxValue - 100;
        private readonly Predicate<T> _predicate;
        private readonly WhereCondition[] _whereConditions;
        /// <summary>
        /// The flag is per thread. While this thread runs FillCache, GetFromCache on the same
        /// thread returns null, so lookups made from inside the fetch never see the partly rebuilt
        /// dictionary. Other threads are not affected.
        /// </summary>
        [ThreadStatic]
        private static bool fillingCache = false;

        public UpdatableMemoryCache(Predicate<T> predicate, WhereCondition[] whereConditions)
        {
            this._predicate = predicate;
            this._whereConditions = whereConditions;
            FillCache();
        }

        public UpdatableMemoryCache()
        {
            FillCache();
        }

        public Predicate<T> Predicate { get { return this._predicate; } }
        public WhereCondition[] WhereConditions { get { return this._whereConditions; } }

        private void FillCache()
        {
            try
            {
                fillingCache = true;
                T[] entities;
                // The where conditions choose which fetch overload runs. The predicate is not
                // applied to the loaded rows.
                if (this._whereConditions != null)
                    entities = this.orm.Fetch(this._whereConditions, false, false);
                else
                    entities = this.orm.Fetch(false, false);

                // Clear runs only after the fetch succeeds, so a failing fetch leaves the old
                // contents in place. Between Clear and the end of the loop, other threads can see
                // a partial set.
                this.Clear();

                foreach (T entity in entities)
                {
                    // If two fetched rows share a primary key, the later one overwrites the
                    // earlier.
                    this[entity.GetPrimaryKeyValue()] = entity;
                }
                // Bumped after reloading so snapshots taken from the old or partial contents are
                // treated as stale.
                generation++;
                this.fillDateTime = DateTime.UtcNow;
            }
            finally
            {
                // The flag is reset even when the fetch throws, so later lookups on this thread
                // work normally.
                fillingCache = false;
            }
        }

        internal DateTime fillDateTime;
        public DateTime FillDateTime
        {
            get
            {
                return fillDateTime;
            }
        }

        public ICacheUpdated ChangedHandler { get; set; }

        public void Refresh()
        {
            FillCache();
        }

        public IORMEntity GetFromCache(string id)
        {
            if (fillingCache)
                return null;
            T val = default(T);
            if (this.TryGetValue(id, out val))
                return val;
            return null;
        }

        public Type GetCacheType()
        {
            return typeof(T);
        }

        /// <summary>
        /// Removes the id, then re-adds the item unless this is a Delete, the item is logically
        /// deleted or missing, or the predicate rejects it. The handler is notified in every case.
        /// </summary>
        public void UpdateCacheForItem(Type type, string id, UpdateType updateType, IORMEntity entity)
        {
            // Invalidate cached snapshots of this cache
            generation++;
            // Example: one past maxGeneration, the counter becomes long.MinValue.
            if (generation > maxGeneration)
                generation = long.MinValue;


            T val = default(T);
            // Removing first ensures that a deleted, filtered or no-longer-found item does not
            // stay in the dictionary.
            this.TryRemove(id, out val);
            if (updateType != UpdateType.Delete)
            {
                // If no entity is supplied, the row is fetched by id. A supplied entity is cast to
                // T, which throws if it is of another type.
                T newEntity = entity == null ? this.orm.Fetch(id, false, false) : (T)entity;

                if (!(newEntity is ILogicalDeleteEntity && (newEntity as ILogicalDeleteEntity).Deleted))
                {
                    if (newEntity != null)
                    {
                        if (_predicate == null || _predicate(newEntity))
                        {
                            // The item is stored under its own primary key, which is not
                            // necessarily the id argument.
                            this[newEntity.GetPrimaryKeyValue()] = newEntity;
                        }
                    }
                }
            }

            if (this.ChangedHandler != null)
            {
                this.ChangedHandler.CacheUpdates(type, id, updateType);
            }
        }
    }
}
