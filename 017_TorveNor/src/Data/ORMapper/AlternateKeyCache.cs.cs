/*
 * Maps alternate key values to entity primary keys so that entities can be fetched from the ORM
 * cache by a secondary key. alternateKeys maps key name to key value to primary key, and
 * reverseKeys maps primary key to key name to key value. The reverse side lets stale forward
 * entries be found and removed when an entity's keys change or the entity is cleared.
 * GetByAlternateKey can only find an entity after UpdateAlternateKey has indexed it, and
 * ClearEntity removes what that indexing recorded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace TorveNor.Data.ORMapper
{
    internal class AlternateKeyCache
    {
        /// <summary>
        /// orm is static, so every AlternateKeyCache instance loads entities through the same
        /// DynamicORM.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();

        /// <summary>
        /// Forward index: key name, then key value, then the entity's primary key string.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> alternateKeys = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        /// <summary>
        /// Reverse index: primary key, then key name, then the key value currently indexed for it.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> reverseKeys = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();

        /// <summary>
        /// Returns null when keyValue is null, when the key name was never indexed, or when the
        /// value is not in that index; otherwise it hands the primary key and t to the ORM cache.
        /// </summary>
        public IORMEntity GetByAlternateKey(Type t, string keyName, string keyValue)
        {
            if (keyValue == null)
            {
                return null;
            }
            ConcurrentDictionary<string, string> index = null;
            if (alternateKeys.TryGetValue(keyName, out index))
            {
                string guid = null;
                if (index.TryGetValue(keyValue, out guid))
                {
                    return orm.GetFromCache(t, guid, false, false);
                }
            }
            return null;
        }

        internal void UpdateAlternateKey(IAlternateKeyEntity entity)
        {
            if (entity.GetPrimaryKeyValue(false) == null)
            {
                return;
            }
            ConcurrentDictionary<string, string> oldKeys = null;
            // The previous reverse entry is taken out first so its values can be used to remove
            // stale forward entries; a fresh reverse index then replaces it.
            reverseKeys.TryRemove(entity.GetPrimaryKeyValue(false), out oldKeys);
            ConcurrentDictionary<string, string> reverseIndex = new ConcurrentDictionary<string, string>();
            reverseKeys[entity.GetPrimaryKeyValue(false)] = reverseIndex;
            foreach (AlternateKeyStructure altKey in entity.GetAlternateKeys())
            {
                ConcurrentDictionary<string, string> index = null;
                string oldValue = null;
                if (oldKeys != null)
                {
                    oldKeys.TryGetValue(altKey.KeyName, out oldValue);
                }
                if (!alternateKeys.TryGetValue(altKey.KeyName, out index))
                {
                    index = new ConcurrentDictionary<string, string>();
                    alternateKeys[altKey.KeyName] = index;
                }
                string oldGuid = null;
                // If an entity's key changed from "a" to "b", "a" is removed here before "b" is
                // added, so a lookup by "a" no longer finds the entity.
                if (oldValue != null)
                {
                    index.TryRemove(oldValue, out oldGuid);
                }
                // A null key value is not re-added, so a key that became null just drops out of
                // both indexes.
                if (altKey.KeyValue != null && entity.GetPrimaryKeyValue(false) != null)
                {
                    index[altKey.KeyValue] = entity.GetPrimaryKeyValue(false);
                    reverseIndex[altKey.KeyName] = altKey.KeyValue;
                }
            }
        }

        /// <summary>
        /// t is not used; a null or unknown id does nothing, and otherwise every forward entry
        /// recorded for id is removed with its reverse entry.
        /// </summary>
        internal void ClearEntity(Type t, string id)
        {
            if (id == null)
            {
                return;
            }
            ConcurrentDictionary<string, string> index = null;
            reverseKeys.TryRemove(id, out index);
            if (index != null)
            {
                foreach (KeyValuePair<string, string> kvp in index)
                {
                    ConcurrentDictionary<string, string> keyDictionary = null;
                    if (this.alternateKeys.TryGetValue(kvp.Key, out keyDictionary))
                    {
                        string oldId = null;
                        keyDictionary.TryRemove(kvp.Value, out oldId);
                    }
                }
            }
        }
    }
}
