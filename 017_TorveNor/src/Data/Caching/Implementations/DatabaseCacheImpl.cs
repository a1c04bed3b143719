/*
 * Stores cache items as serialized byte rows in the cache_entity table, one row per config name,
 * instance name and item id. DoGet first checks an in-memory miss cache, so repeated lookups for
 * absent ids skip the database, and DoPut writes the row and then clears that id's miss entry.
 * Listing, counting and bulk removal all filter on the config and instance pair, so several caches
 * share the one table without touching each other's rows. Writes of last-access information are
 * throttled by the configured policy and interval.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TorveNor.Data.Caching.Interface;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.Data.Caching.Implementations
{
    public class DatabaseCacheImpl<T> : BaseCacheImpl<T>
    {
        private readonly string configName;
        private readonly string instanceName;
        private readonly PostChangesOnAccessedPolicy postChangesOnAccessed;
        private readonly TimeSpan postChangesOnAccessedInterval;
        private readonly Log log = new Log("Cache");

        /// <summary>
        /// Remembers ids whose lookup found no row or a row with a null value; DoGet returns null
        /// for these without querying, and DoPut clears the entry again.
        /// </summary>
        private TimeBoundCache<string, string> misses;
        public DatabaseCacheImpl(string configName, string instanceName, PostChangesOnAccessedPolicy postChangesOnAccessed, TimeSpan postChangesOnAccessedInterval)
        {
            this.configName = configName;
            this.instanceName = instanceName;
            this.postChangesOnAccessed = postChangesOnAccessed;
            this.postChangesOnAccessedInterval = postChangesOnAccessedInterval;
            ORM<CacheEntity> orm = new ORM<CacheEntity>();
            // Both spans are 60 seconds, and the name is the two strings run together: config
            // "users" with instance "main" gives "usersmain".
            this.misses = new TimeBoundCache<string, string>(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60), configName + instanceName);
        }

        #region CacheImpl members
        /// <summary>
        /// Example: with a policy other than Never or Always and an interval of 5 minutes, an item
        /// last accessed 7 minutes ago is written through base, while one accessed 2 minutes ago is
        /// not.
        /// </summary>
        protected override void SaveLastAccessInfo(CacheItem item)
        {
            if (this.postChangesOnAccessed == PostChangesOnAccessedPolicy.Never)
                return;
            // The comparison is strict, so an item whose last access is exactly one interval old
            // is not posted.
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
            if (id == null)
                throw new ArgumentNullException("id");
            // A remembered miss returns here, so a row added by some other writer stays hidden
            // from this instance until the entry leaves the miss cache or this instance's DoPut
            // clears it.
            if (misses[id] != null)
                return null;
            CacheEntity entity = GetItem(id);
            if (entity == null)
            {
                misses[id] = id;
                return null;
            }
            if (entity.Value == null)
            {
                // A row whose value is null is logged and recorded as a miss rather than handed to
                // CacheItem.FromBytes.
                log.Warn("Value is null for CacheEntity " + entity.Id);
                misses[id] = id;
                return null;
            }
            return CacheItem.FromBytes(entity.Value);
        }

        public override string DoPut(CacheItem i)
        {
            if (i == null)
                throw new ArgumentNullException("i");

            // An existing row is reused so that Store updates it, keeping one row per config,
            // instance and item id instead of adding a second.
            CacheEntity entity = GetItem(i.Id);

            if (entity == null)
            {
                entity = new CacheEntity();
            }
            entity.ItemId = i.Id;
            entity.ConfigName = this.configName;
            entity.InstanceName = this.instanceName;
            entity.Value = i.ToBytes();
            DynamicORM orm = new DynamicORM();
            orm.Store(entity);
            // Clearing the miss entry after the store lets the next DoGet for this id reach the
            // database.
            this.misses.Remove(i.Id);
            return i.Id;
        }

        public override string[] ListIds()
        {
            DynamicORM orm = new DynamicORM();
            // Only the itemId column is selected for this config and instance; rows whose itemId
            // is null are skipped below.
            SimpleSelectStatement stmt = new SimpleSelectStatement("cache_entity", new[] { GetConfigWhereSet(configName, instanceName) }, new List<string> { "itemId" });
            DataSet ds = orm.RunQuery(stmt);
            List<string> list = new List<string>();
            if (ds.Tables.Count > 0)
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("itemId"))
                    {
                        string id = (string)row["itemId"];
                        list.Add(id);
                    }
                }
            return list.ToArray();
        }

        /// <summary>
        /// Deletes the single row matching config, instance and item id; the miss cache is not
        /// touched here.
        /// </summary>
        public override void Remove(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            DynamicORM orm = new DynamicORM();
            DeleteStatement stmt = new DeleteStatement();
            stmt.TableName = "cache_entity";
            stmt.WhereSets.Add(GetItemWhereSet(configName, instanceName, id));
            orm.RunCommand(new NoResultStatementQuery(stmt));
            
        }

        /// <summary>
        /// Deletes every row of this config and instance pair, leaving other caches in the shared
        /// table alone.
        /// </summary>
        public override void RemoveAll()
        {
            DynamicORM orm = new DynamicORM();
            DeleteStatement stmt = new DeleteStatement();
            stmt.TableName = "cache_entity";
            stmt.WhereSets.Add(GetConfigWhereSet(configName, instanceName));
            orm.RunCommand(new NoResultStatementQuery(stmt));
        }

        public override long GetCount()
        {
            DynamicORM orm = new DynamicORM();
            // An empty column list with the config filter is given to RunQueryForCount, which
            // yields the row count for this pair.
            SimpleSelectStatement stmt = new SimpleSelectStatement("cache_entity", new[] { GetConfigWhereSet(configName, instanceName) }, new List<string>());
            return orm.RunQueryForCount(stmt);
        }

        #endregion

        #region private stuff
        /// <summary>
        /// Returns the first matching row, or null when the fetch yields null or an empty array.
        /// </summary>
        private CacheEntity GetItem(string itemId)
        {
            ORM<CacheEntity> orm = new ORM<CacheEntity>();
            CacheEntity[] entities = orm.Fetch(GetItemWhereSet(configName, instanceName, itemId).WhereConditions.ToArray(), false, false);
            if (entities == null || entities.Length == 0)
                return null;
            return entities[0];
        }

        private CacheEntity[] GetItems()
        {
            ORM<CacheEntity> orm = new ORM<CacheEntity>();
            CacheEntity[] entities = orm.Fetch(GetConfigWhereSet(configName, instanceName).WhereConditions.ToArray(), false, false);
            if (entities == null)
            {
                return new CacheEntity[0];
            }
            return entities;
        }

        /// <summary>
        /// The item id condition carries KeyFieldConverter, the same converter declared on the
        /// itemId field, so ids are compared in their stored form.
        /// </summary>
        private static AbstractWhereSet GetItemWhereSet(string configName, string instanceName, string itemId)
        {
            return new AndWhereSet(
                new FieldWhereCondition("configName", QueryMatchType.Equals, configName),
                new FieldWhereCondition("instanceName", QueryMatchType.Equals, instanceName),
                new FieldWhereCondition("itemId", QueryMatchType.Equals, itemId)
                {
                    FieldConverter = new KeyFieldConverter(), 
                });
        }

        private static AbstractWhereSet GetConfigWhereSet(string configName, string instanceName)
        {
            return new AndWhereSet(
                new FieldWhereCondition("configName", QueryMatchType.Equals, configName),
                new FieldWhereCondition("instanceName", QueryMatchType.Equals, instanceName));
        }
        #endregion
    }

    /// <summary>
    /// ORM row for one cached item. Value holds the bytes from CacheItem.ToBytes, the index spans
    /// configName, instanceName and itemId, and Id exposes the primary key read-only.
    /// </summary>
    [ORMEntity("cache_entity")]
    [ORMTableIndex("cache_entity_index", new[] { "configName", "instanceName", "itemId" }, true)]
    internal class CacheEntity : BaseORMEntity
    {
        [ORMPrimaryKeyField("id")]
        private string id;

        [ORMField]
        private byte[] value;

        [ORMField("configName")]
        private string configName;

        [ORMField("instanceName")]
        private string instanceName;

        [ORMField("itemId", typeof(KeyFieldConverter))]
        private string itemId;

        public byte[] Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public string ConfigName
        {
            get { return this.configName; }
            set { this.configName = value; }
        }

        public string InstanceName
        {
            get { return this.instanceName; }
            set { this.instanceName = value; }
        }

        public string ItemId
        {
            get { return this.itemId; }
            set { this.itemId = value; }
        }

        public string Id { get { return id; } }
    }
}
