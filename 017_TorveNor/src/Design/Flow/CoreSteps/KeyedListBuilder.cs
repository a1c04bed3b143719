/*
 * Extends ListBuilder with a dictionary from each entity's primary-key string to the entity, so
 * items can be found or removed by key. Every override that changes the base contents also updates
 * keyList, and Clear empties both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class KeyedListBuilder<T> : ListBuilder<T>
        where T : IORMEntity
    {
        private Dictionary<string, T> keyList = new Dictionary<string, T>();

        /// <summary>
        /// Does nothing for an unknown key; otherwise goes through Remove so the index and base
        /// contents stay in step.
        /// </summary>
        public void RemoveByKey(String key)
        {
            T existingData = default(T);
            if (keyList.TryGetValue(key, out existingData))
            {
                this.Remove(existingData);
            }
        }

        /// <summary>
        /// When the key is already known the existing entity is returned and the new item is not
        /// added.
        /// </summary>
        public override T AddIfDoesNotExist(T item)
        {
            T existingData = default(T);
            if (keyList.TryGetValue(item.GetPrimaryKeyValue(true), out existingData))
            {
                return existingData;
            }
            else
            {
                this.Add(item);
                return item;
            }
        }

        /// <summary>
        /// Returns default(T), null for reference types, when the key is absent.
        /// </summary>
        public T GetByKey(String key)
        {
            T existingData = default(T);
            keyList.TryGetValue(key, out existingData);
            return existingData;
        }

        public String[] Keys
        {
            get
            {
                return keyList.Keys.ToArray<String>();
            }
        }

        public override void Add(T item)
        {
            base.Add(item);
            // Indexer assignment makes a later item with the same key replace the index entry
            // instead of throwing.
            keyList[item.GetPrimaryKeyValue(false)] = item;
        }

        public override void Clear()
        {
            base.Clear();
            keyList.Clear();
        }

        public override bool Remove(T item)
        {
            keyList.Remove(item.GetPrimaryKeyValue(true));
            return base.Remove(item);
        }

        public override void Insert(int index, T item)
        {
            base.Insert(index, item);
            keyList[item.GetPrimaryKeyValue(false)] = item;
        }

        public override void RemoveAt(int index)
        {
            // Read before base.RemoveAt so the item's key is still available.
            T item = items[index];
            keyList.Remove(item.GetPrimaryKeyValue(true));
            
            base.RemoveAt(index);
        }
    }
}
