/*
 * Static coordinator for the entity caches. For each entity type it keeps the list of registered
 * IEntityCache instances and an alternate-key cache, and it uses a DynamicORM for the ORM's item
 * cache. UpdateAllCaches is the write-side entry: it updates or removes the item in the ORM cache,
 * clears any affected folder cache, then forwards the change to every registered cache and to the
 * alternate-key cache. ClearCaches empties the type's DynamicORM cache, can queue a cluster-wide
 * clear, and makes each registered cache reload. The read helpers return the first hit or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.Caching.Interface;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.PeerCache;
using System.Collections.Concurrent;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Data.ORMapper
{
    public class EntityCacheHelper
    {
        private static ConcurrentDictionary<Type, List<IEntityCache>> cachesByType = new ConcurrentDictionary<Type,List<IEntityCache>>();
        private static DynamicORM orm = new DynamicORM();

        public static void AddCacheToCachesList(IEntityCache cache)
        {
            List<IEntityCache> listOfCaches = null;

            // All registrations for a type share one list, and additions to it are serialised.
            listOfCaches = cachesByType.GetOrAdd(cache.GetCacheType(), _ => new List<IEntityCache>());

            lock (listOfCaches)
            {
                // The same instance registered twice is kept only once.
                if (!listOfCaches.Contains(cache))
                {
                    listOfCaches.Add(cache);
                }
            }
        }
        
        /// <summary>
        /// clears all caches for the given type of objects
        /// </summary>
        /// <param name="t"></param>
        public static void ClearCaches(Type t, bool notifyCluster = false)
        {
            // Types that do not derive from BaseORMEntity are ignored silently.
            if (!typeof(BaseORMEntity).IsAssignableFrom(t))
                return; // not allowed to use anything but BaseORMEntities

            TorveNor.Data.Caching.Interface.ICache<IORMEntity> cacheClear = DynamicORM.GetCache(t);
            if (cacheClear != null)
            {
                cacheClear.RemoveAll();
                // Peers are notified only when this is requested and the cleared cache has a
                // non-empty name.
                if (notifyCluster && !String.IsNullOrEmpty(cacheClear.CacheName))
                    NotifyClusterHelper.AddClearingToList(new ClearPeerCacheData() { TypeName = t.FullName }, false);
            }

            List<IEntityCache> caches = GetCachesByType(t);
            if (caches != null)
            {
                foreach (IEntityCache cache in caches)
                {
                    cache.Refresh();
                }
            }
        }

        public static List<IEntityCache> GetCachesByType(Type t)
        {
            List<IEntityCache> caches = null;
            // Returns null, not an empty list, when no cache has been registered for the type.
            cachesByType.TryGetValue(t, out caches);
            return caches;
        }

        public static IORMEntity GetCachedItem(Type t, string id)
        {
            // A null id returns null. Otherwise the caches are asked in registration order, and
            // the first non-null result wins.
            if (id == null)
                return null;
            List<IEntityCache> caches = null;
            if (cachesByType.TryGetValue(t, out caches))
            {
                foreach (IEntityCache c in caches)
                {
                    IORMEntity retVal = c.GetFromCache(id);
                    if (retVal != null)
                        return retVal;
                }
            }
            return null;
        }

        public static void UpdateCacheForItem(Type type, string cacheId, UpdateType updateType, IORMEntity entity = null)
        {
            List<IEntityCache> caches = GetCachesByType(type);
            if (caches != null)
            {
                // Iterating over a copy keeps caches registered mid-loop from breaking the
                // enumeration.
                foreach (IEntityCache c in caches.ToArray())
                {
                    c.UpdateCacheForItem(type, cacheId, updateType, entity);
                    // This runs inside the loop, so once per registered cache, and not at all when
                    // the type has no registered cache.
                    UpdateAltCache(type, entity, updateType);
                }
            }

        }

        public static void UpdateAltCache(Type type, IORMEntity entity, UpdateType updateType)
        {
            // An update (a store) adds the entity's alternate keys; any other update type clears
            // the entity's entries.
            if(entity != null && entity is IAlternateKeyEntity)
            {
                // A null entity, or one that does not implement IAlternateKeyEntity, is ignored.
                // The type's alternate-key cache is created on demand.
                if(updateType == UpdateType.Update)
                {
                    GetAlternateCache(type, true).UpdateAlternateKey(entity as IAlternateKeyEntity);
                }
                else
                {
                    // Entries are cleared by the entity's runtime type and primary key, not by the
                    // type argument.
                    GetAlternateCache(type, true).ClearEntity(entity.GetType(), entity.GetPrimaryKeyValue());
                }
            }
        }

        public static void UpdateAllCaches(Type type, string id, UpdateType updateType, IORMEntity entity = null, string folderId = null)
        {
            // A null id makes the whole update a no-op.
            if (id == null)
                return;
            
            if (updateType == UpdateType.Delete)
            {
                orm.RemoveItemFromCache(type, id);

                if (entity != null && entity is AbstractFolderEntity)
                {
                    Folder.ClearCacheForFolder((entity as AbstractFolderEntity).EntityFolderID);
                }
            }
            else
            {
                // A non-delete update without an entity removes the item from the ORM cache
                // instead of storing it.
                if (entity != null)
                {
                    orm.UpdateCache(type, id, entity);
                }
                else
                    orm.RemoveItemFromCache(type, id);

                // An explicit folder id takes priority over the entity's own EntityFolderID.
                if (!String.IsNullOrEmpty(folderId))
                {
                    // if folder id passed it use it
                    Folder.ClearCacheForFolder(folderId);
                }
                else if (entity != null && typeof(AbstractFolderEntity).IsAssignableFrom(type) && !String.IsNullOrEmpty((entity as AbstractFolderEntity).EntityFolderID))
                {
                    // else try using the entity
                    Folder.ClearCacheForFolder((entity as AbstractFolderEntity).EntityFolderID);
                }

            }

            // do the caches after we remove it from the orm cache
            UpdateCacheForItem(type, id, updateType, entity);


        }

        /// <summary>
        /// One alternate-key cache per entity type, created lazily by GetAlternateCache.
        /// </summary>
        private static ConcurrentDictionary<Type, AlternateKeyCache> keyCaches = new ConcurrentDictionary<Type, AlternateKeyCache>();

        private static AlternateKeyCache GetAlternateCache(Type t, bool createIfMissing = false)
        {
            AlternateKeyCache retVal = null;
            _ = keyCaches.TryGetValue(t, out retVal);
            if (retVal == null)
            {
                if (createIfMissing)
                {
                    retVal = new AlternateKeyCache();
                    keyCaches[t] = retVal;
                }
            }
            return retVal;
        }

        public static IORMEntity GetByAlternativeKey(Type t, string keyName, string keyValue)
        {
            // Lookups never create an alternate-key cache. A type with no cache yet, or a null key
            // value, returns null.
            if (keyValue == null)
                return null;
            AlternateKeyCache cache = GetAlternateCache(t);
            if (cache == null)
            {
                return null;
            }
            return cache.GetByAlternateKey(t, keyName, keyValue);

        }

    }
}
