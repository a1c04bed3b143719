using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using ICSharpCode.SharpZipLib.Zip;
using Serilog;

namespace TorveNor.Data.ORMapper
{
    public class ORM<T> : DynamicORM
    {
        public ORM() : base()
        {
            // Validates T as soon as the mapper is built, so an unusable record type fails here
            // rather than on its first query.
            CheckType(typeof(T), true);
        }

        public ORM(string connectionString) : base(connectionString)
        {
            CheckType(typeof(T), true);
        }
        
        
        #region Delete

        public void Delete(string id)
        {
            Delete(typeof(T), id);
        }

        public void Delete(string id, bool forceHardDelete)
        {
            Delete(typeof(T), id, forceHardDelete);
        }

        public void Delete(params WhereCondition[] conditions)
        {
            Delete(typeof(T), conditions);
        }

        #endregion

        #region Store

        public void Store(T[] objects)
        {
            base.Store((object)objects as IORMEntity[]);
        }

        public void Store(T o)
        {
            base.Store(o as IORMEntity);
        }

        #endregion

        #region BatchInsert

        public void BatchInsert(T[] values)
        {
            BatchInsert(values.Select(v => v as IORMEntity).ToArray(), true);
        }

        public void AutoBatchInsert(T value, TimeSpan batchTime)
        {
            base.AutoBatchInsert(value as IORMEntity, batchTime);
        }

        #endregion

        #region Exists

        public override bool Exists(string id, bool includeDeleted = false, bool runChecksum = false)
        {
            return Exists(typeof(T), id, includeDeleted, runChecksum);
        }

        #endregion

        #region fetch single entitiy by alternative key fieldname


        public T FetchByAlternativeKey(string keyName, string keyValue, string ormFieldName)
        {
            var ret = FetchByAlternativeKey(typeof(T), keyName, keyValue, ormFieldName);
            // A missing row comes back as default(T): null for reference types.
            if (ret == null)
                return default(T);
            return (T)(object)ret;
        }

        #endregion
        

        #region Fetch

        public T[] Fetch(bool includeDeleted = false, bool runChecksum = false)
        {
            return ((object)base.Fetch(typeof(T), includeDeleted, runChecksum) as T[]);
        }

        public T[] Fetch(int count, bool includeDeleted = false, bool runChecksum = false)
        {
            return (object)Fetch(typeof(T), count, includeDeleted, runChecksum) as T[];
        }

        public T[] Fetch(int count, string field, ORMResultOrder order,
            bool includeDeleted = false, bool runChecksum = false)
        {
            return (object)base.Fetch(typeof(T), count, field, order, includeDeleted, runChecksum) as T[];
        }

        public T[] Fetch(params WhereCondition[] whereConditions)
        {
            return Fetch(whereConditions, false, false);
        }

        public T[] Fetch(WhereCondition whereCondition, bool includeDeleted, bool runChecksum = false)
        {
            return Fetch(new WhereCondition[] { whereCondition }, includeDeleted, runChecksum);
        }

        public T[] Fetch(WhereCondition whereCondition, int count, string orderByField,
            ORMResultOrder order, bool includeDeleted = false, bool runChecksum = false)
        {
            return Fetch(new WhereCondition[] { whereCondition }, count, orderByField, order, includeDeleted, runChecksum);
        }

        public T[] Fetch(WhereCondition[] whereConditions, int maxCount)
        {
            return ((object)Fetch(typeof(T), whereConditions, maxCount, false, false) as T[]);
        }

        public T[] Fetch(WhereCondition[] whereConditions, bool includeDeleted = false, bool runChecksum = false)
        {
            return (object)Fetch(typeof(T), whereConditions, includeDeleted, runChecksum, false) as T[];
        }

        public T[] Fetch(WhereCondition[] whereConditions, int count, string orderByField,
            ORMResultOrder order, bool includeDeleted = false, bool runChecksum = false)
        {
            return (object)Fetch(typeof(T), whereConditions, count, orderByField, order, includeDeleted, runChecksum) as T[];
        }

        public T Fetch(string id, bool includeDeleted = false, bool runChecksum = false)
        {
            return (T)(object)Fetch(typeof(T), id, includeDeleted, runChecksum);
        }

        public T[] Fetch(string[] ids, bool includeDeleted = false, bool runChecksum = false)
        {
            return (object)Fetch(typeof(T), ids, includeDeleted, runChecksum) as T[];
        }

        public T[] Fetch(ReturnSetSQLStatement statement, bool includeDeleted = false, bool runChecksum = false)
        {
            return (object)Fetch(typeof(T), statement, includeDeleted, runChecksum) as T[];
        }

        public void Delete(T obj)
        {
            base.Delete(obj as IORMEntity);
        }

        #endregion

        #region ListKeysAndFetch

        public string[] ListPrimaryKeyIDs(QueryAttributes[] attributes, QueryType queryType)
        {
            return ListPrimaryKeyIDs(typeof(T), attributes, queryType);
        }

        public T[] Fetch(QueryAttributes[] attributes, QueryType queryType)
        {
            return ((object)Fetch(typeof(T), attributes, queryType, false, false) as T[]);
        }

        public T[] Fetch(int count, QueryAttributes[] attributes, QueryType queryType, string attributeToOrderBy,
            ORMResultOrder order)
        {
            return ((object)Fetch(typeof(T), count, attributes, queryType, attributeToOrderBy, order, false, false) as T[]);
        }

        #endregion

        #region Cache

        public T GetFromCache(string id)
        {
            return (T)(object) GetFromCache(typeof(T), id, false, false);
        }


        public void UpdateCache(string id, T entity)
        {
            UpdateCache(typeof(T), id, (IORMEntity) (object) entity);
        }

        public void ClearCache()
        {
            ClearCache(typeof(T));
        }

        #endregion

        public long GetCount(bool includeDeleted = false)
        {
            var stmt = GetSelectStatement(typeof(T), includeDeleted, false);

            return RunQueryForCount(stmt);
        }

        public long GetCount(WhereCondition[] whereConditions, bool includeDeleted = false)
        {
            var stmt = GetSelectStatement(typeof(T), includeDeleted, false);

            // Null or empty conditions count every row, including deleted rows when includeDeleted
            // is set.
            if (whereConditions != null && whereConditions.Length > 0)
            {
                // All conditions go into one AND set, so a row must match every condition to be
                // counted.
                stmt.WhereSets.Add(new AndWhereSet(whereConditions));
            }

            return RunQueryForCount(stmt);
        }

        #region EntityLeasing

        /// <summary>
        /// Removes the item from the cache (if caching enabled)
        /// </summary>
        /// <param name="id"></param>
        public void RemoveItemFromCache(string id)
        {
            RemoveItemFromCache(typeof(T), id);
        }

        /// <summary>
        /// Lease an individual entity for the given amount of time.  Can be renewed for
        /// the same unique id and process name.
        /// </summary>
        /// <param name="id">The specific id of the</param>
        /// <param name="uniqueLeaseId">A unique id (GUID) for this process.</param>
        /// <param name="processName">The name of you process.  uniqueleaseId and processname should be able
        /// to uniquly you</param>
        /// <param name="leaseTill">The time the lease will expire</param>
        /// <returns>True if the lease was successfully acquired, false otherwise</returns>
        public bool LeaseEntity(string id, string uniqueLeaseId, string processName, DateTime leaseTill)
        {
            return LeaseEntity(typeof(T), id, uniqueLeaseId, processName, leaseTill);
        }

        /// <summary>
        /// Gets one leased entity off the table with the given uniqueid/process name.  Must be a different uniqueLeaseId
        /// than the entity you want to acquire.
        /// </summary>
        /// <param name="uniqueLeaseId">A unique id (GUID) for this process.</param>
        /// <param name="processName">The name of you process.  uniqueleaseId and processname should be able
        /// to uniquly you"</param>
        /// <param name="whereConditions">Only leased entities that match the whereClause will be returned.</param>
        /// <returns>The leased entity or null if the entity was currently leased or one could not be found</returns>
        public T GetLeasedEntity(string uniqueLeaseId, string processName, WhereCondition[] whereConditions,
            DateTime leaseTill)
        {
            // A null result means nothing matched or the entity was already leased, so the cast
            // gives null.
            return (T)(object) GetLeasedEntity(typeof(T), uniqueLeaseId, processName, whereConditions, leaseTill);
        }

        /// <summary>
        /// Gets bunch of leased entity off the table with the given uniqueid/process name.  Must be a different
        /// uniqueLeaseId than the entity you want to acquire.
        /// </summary>
        /// <param name="uniqueLeaseId">A unique id (GUID) for this process.</param>
        /// <param name="processName">The name of you process.  uniqueleaseId and processname should be able
        /// to uniquly you"</param>
        /// <param name="whereConditions">Only leased entities that match the whereClause will be returned.</param>
        /// <param name="leaseTill"></param>
        /// <param name="count">The number of entities to return, or -1 for all of them</param>
        /// <returns>The array of leased entities or an empty array if none could be found</returns>
        public T[] GetLeasedEntities(string uniqueLeaseId, string processName, WhereCondition[] whereConditions,
            DateTime leaseTill, int count)
        {
            var entities = GetLeasedEntities(typeof(T), uniqueLeaseId, processName, whereConditions, leaseTill, count);
            // An empty result gives a new empty array, never null.
            return entities.IsEmpty()
                ? new T[0]
                : (entities as ILeasedEntity[]).Select(e => (T) (object) e).ToArray();
        }

        /// <summary>
        /// Renews the lease for all entities currently leased for uniqueLeaseId and processName
        /// </summary>
        /// <param name="uniqueLeaseId">A unique id (GUID) for this leasing process.</param>
        /// <param name="processName">The name of your process.  uniqueleaseId and processname should be able
        /// to uniquly you"</param>
        /// <param name="leaseTill">The new lease time (at least current system
        /// time + some minimum amount</param>
        /// <returns>True if the leases were renewed, false otherwise</returns>
        public bool RenewLease(string uniqueLeaseId, string processName, DateTime leaseTill)
        {
            return base.RenewLease(typeof(T), uniqueLeaseId, processName, leaseTill);
        }

        /// <summary>
        /// Renews the lease for all entities currently leased for uniqueLeaseId and processName
        /// </summary>
        /// <param name="uniqueLeaseId">A unique id (GUID) for this leasing process.</param>
        /// <param name="processName">The name of your process.  uniqueleaseId and processname should be able
        /// to uniquly you"</param>
        /// <param name="extendLeaseTime">How long should all the currently leased entities be leased for</param>
        /// <returns>True if the leases were renewed, false otherwise</returns>
        public bool RenewLease(string uniqueLeaseId, string processName, TimeSpan extendLeaseTime)
        {
            return base.RenewLease(typeof(T), uniqueLeaseId, processName, extendLeaseTime);
        }

        /// <summary>
        /// Releases the holds that match uniqueLeaseId and processName.
        /// </summary>
        /// <param name="uniqueLeaseId">A unique id (GUID) for this leasing process.</param>
        /// <param name="processName">The name of your process.  uniqueleaseId and processname should be able
        /// to uniquly you"</param>
        /// <param name="releaseBehavior">How the lease should be released</param>
        public void ReleaseLease(string uniqueLeaseId, string processName, ReleaseLeaseBehavior releaseBehavior)
        {
            base.ReleaseLease(typeof(T), uniqueLeaseId, processName, releaseBehavior);
        }
        #endregion
    }

    /// <summary>
    /// Entity Attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]    
    public class ORMEntityAttribute : System.Attribute
    {
        private static SyncDictionary<Type, string> tableNameByType = new SyncDictionary<Type, string>();
        private static SyncDictionary<Type, string> tableKeyNameByType = new SyncDictionary<Type, string>();

        private string tableName;

        static readonly DictionaryCache<Type, ORMEntityAttribute> entityAttributes =
            new DictionaryCache<Type, ORMEntityAttribute>();

        private static ConcurrentDictionary<Type, List<string>> keys = new ConcurrentDictionary<Type, List<string>>(); 

        public ORMEntityAttribute()
        {
        }

        public ORMEntityAttribute(string tableName)
        {
            // Attribute constructors run when reflection first reads the attribute. A name that is
            // too long throws at that point, not at compile time.
            if (tableName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
            {
                throw new IdentifierIsTooLong(String.Format("Name of table {0} is too long", tableName));
            }
            // Reserved words are matched case-insensitively, so "ORDER" and "order" are both
            // rejected.
            if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, tableName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new IdentifierIsReservedWord(String.Format("Name of table {0} is sql reserved word", tableName));
            }

            this.tableName = tableName;
        }

        /// <summary>
        /// With no table name given, the name comes later from the type name and any prefixes, in
        /// GetTableName.
        /// </summary>
        public ORMEntityAttribute(ORMCachePolicy cachePolicy, ORMCacheUpdatePolicy cacheUpdatePolicy)
        {
            this.cachePolicy = cachePolicy;
            this.cacheUpdatePolicy = cacheUpdatePolicy;
        }

        public ORMEntityAttribute(string tableName, ORMCachePolicy cachePolicy, ORMCacheUpdatePolicy cacheUpdatePolicy)
        {
            if (tableName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
            {
                throw new IdentifierIsTooLong(String.Format("Name of table {0} is too long", tableName));
            }
            if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, tableName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new IdentifierIsReservedWord(String.Format("Name of table {0} is sql reserved word", tableName));
            }
            
            this.tableName = tableName;
            this.cachePolicy = cachePolicy;
            this.cacheUpdatePolicy = cacheUpdatePolicy;
        }

        public ORMEntityAttribute(string tableName, ORMCacheUpdatePolicy cacheUpdatePolicy,
            string specifiedCacheName)
        {
            if (tableName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
            {
                throw new IdentifierIsTooLong(String.Format("Name of table {0} is too long", tableName));
            }
            if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, tableName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new IdentifierIsReservedWord(String.Format("Name of table {0} is sql reserved word", tableName));
            }
            
            this.tableName = tableName;
            this.cacheUpdatePolicy = cacheUpdatePolicy;
            this.specifiedCacheName = specifiedCacheName;
            // Naming a cache always switches the policy to SpecifiedCache, whatever was in effect
            // before.
            this.cachePolicy = ORMCachePolicy.SpecifiedCache;
        }

        public ORMEntityAttribute(ORMCachePolicy cachePolicy, ORMCacheUpdatePolicy cacheUpdatePolicy,
            bool separateCacheByUser)
        {
            this.cachePolicy = cachePolicy;
            this.cacheUpdatePolicy = cacheUpdatePolicy;
            this.separateCacheByUser = separateCacheByUser;
        }

        public ORMEntityAttribute(string tableName, ORMCachePolicy cachePolicy, ORMCacheUpdatePolicy cacheUpdatePolicy,
            bool separateCacheByUser)
        {
            if (tableName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
            {
                throw new IdentifierIsTooLong(String.Format("Name of table {0} is too long", tableName));
            }
            if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, tableName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new IdentifierIsReservedWord(String.Format("Name of table {0} is sql reserved word", tableName));
            }
            
            this.tableName = tableName;
            this.cachePolicy = cachePolicy;
            this.cacheUpdatePolicy = cacheUpdatePolicy;
            this.separateCacheByUser = separateCacheByUser;
        }

        /// <summary>
        /// This object uses the specified cache by name and the given caching policy
        /// </summary>
        public ORMEntityAttribute(string tableName, ORMCacheUpdatePolicy cacheUpdatePolicy,
            string specifiedCacheName, bool separateCacheByUser)
        {
            if (tableName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
            {
                throw new IdentifierIsTooLong(String.Format("Name of table {0} is too long", tableName));
            }
            if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, tableName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new IdentifierIsReservedWord(String.Format("Name of table {0} is sql reserved word", tableName));
            }
            
            this.tableName = tableName;
            this.cacheUpdatePolicy = cacheUpdatePolicy;
            this.specifiedCacheName = specifiedCacheName;
            this.cachePolicy = ORMCachePolicy.SpecifiedCache;
            this.separateCacheByUser = separateCacheByUser;
        }

        /// <summary>
        /// Default behaviour is caching with a cache update on every store.
        /// </summary>
        private ORMCachePolicy cachePolicy = ORMCachePolicy.Cache;
        private ORMCacheUpdatePolicy cacheUpdatePolicy = ORMCacheUpdatePolicy.UpdateCacheOnStore;
        bool separateCacheByUser;
        bool oldNameWasDefault;
        string oldName = "";
        private bool doNotIndex;
        private bool doNotUpdatePeerCache;
        
        /// <summary>
        /// The name of the cache for this object instance.  The server code expects the convention that the name 
        /// matches the form "ORM_CACHE_NAMESPACE_TYPENAME" and the Type instance used in creating the caching
        /// instance is the type passed the server code.
        /// </summary>
        private string specifiedCacheName;

        /// <summary>
        /// Gets a value indicating whether [separate cache by user].
        /// </summary>
        /// <value><c>true</c> if [separate cache by user]; otherwise, <c>false</c>.</value>
        public bool SeparateCacheByUser
        {
            get { return separateCacheByUser; }
        }

        /// <summary>
        /// Specifies the cache policy of the ORM object
        /// </summary>
        public ORMCachePolicy CachePolicy
        {
            get { return cachePolicy; }
            set { cachePolicy = value; }
        }

        /// <summary>
        /// True means that the entity will own it's search index
        /// </summary>
        public bool DoNotIndex
        {
            get { return doNotIndex; }
            set { doNotIndex = value; }
        }

        /// <summary>
        /// True means that the search index of the super type will be ignored, this is useful for 
        /// things like views where you don't want to index all the data is contained in a super table/type.
        /// </summary>
        public bool IgnoreSuperClassIndex { get; set; }

        /// <summary>
        /// Specifies the cache update policy of the ORM object
        /// </summary>
        public ORMCacheUpdatePolicy CacheUpdatePolicy
        {
            get { return cacheUpdatePolicy; }
        }

        /// <summary>
        /// When doing multi server deployment, there may be some entities that shouldn't be refreshed 
        /// on the other server because it's very expensive, i.e. rule sets since it flushes the complied 
        /// cache of that ruleset, if you set this to false it will not update the peer cache 
        /// in which case the peer server will update on expiration.
        /// </summary>
        public bool DoNotUpdatePeerCache
        {
            // A NoCache entity never updates peer caches, even when doNotUpdatePeerCache is false.
            get { return cachePolicy == ORMCachePolicy.DoNotCache || doNotUpdatePeerCache; }
            set { doNotUpdatePeerCache = value; }
        }

        /// <summary>
        /// Specifies the named cache to use for an ORM object using the update policy specified
        /// The cache name you want to use for folder caching.  Once set, the PolicyManager Manages the Cache.
        /// </summary>
        public string FolderCacheName
        {
            get { return folderCacheName; }
            set { folderCacheName = value; }
        }

        /// <summary>
        /// Specifies the named cache to use for an ORM object using the update policy specified
        /// The cache name you want to use for global caching.  Once set, the PolicyManager Manages the Cache.
        /// </summary>
        public string GlobalCacheName
        {
            get { return globalCacheName; }
            set { globalCacheName = value; }
        }

        public string SpecifiedCacheName
        {
            get { return specifiedCacheName; }
        }

        /// <summary>
        /// The name of the cache for Folder(Tenant) capabale objects
        /// </summary>
        private string folderCacheName;

        /// <summary>
        /// The name of the cache for Software(Tenant) capabale objects
        /// </summary>
        private string globalCacheName;

        /// <summary>
        /// Get the type assoicated with the given tablename
        /// </summary>
        /// <param name="objectTableName">The name of the table you want the type for</param>
        /// <exception cref="ArgumentNullException">If the argument is null</exception>
        /// <returns>The type of the table matching the name or null if the table name does not match any of the ORM tables</returns>
        public Type GetTypeFromTableName(string objectTableName)
        {
            if (objectTableName == null)
            {
                throw new ArgumentNullException("objectTableName");
            }

            // The fast path only finds types whose names were already worked out. Any other type
            // falls through to the full scan below.
            if (tableNameByType.Values.Contains(objectTableName))
            {
                foreach (var pair in tableNameByType)
                {
                    if (pair.Value == objectTableName)
                    {
                        return pair.Key;
                    }
                }
            }
            else
            {
                // The scan goes through every public BaseORMEntity type. GetTableName locks the
                // same dictionary, which is allowed because a C# lock can be re-entered by the
                // thread that holds it.
                lock (tableNameByType)
                {
                    foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(BaseORMEntity), true, false).ToList())
                    {
                        // The name is worked out by the type's own attribute's GetTableName, and
                        // that call also stores the type's name in the shared cache.
                        if ((ORMEntityAttribute.Of(type) ?? new ORMEntityAttribute()).GetTableName(type).Equals(objectTableName))
                        {
                            // Add this to our cache of type to table name
                            tableNameByType[type] = objectTableName;
                            return type;
                        }
                    }
                }
            }
            // Null means no public BaseORMEntity type maps to this table name. Misses are not
            // cached, so each miss repeats the scan.
            return null;
        }

        /// <summary>
        /// Get the table name assoicate with the give type.  If the attribute doesn't
        /// have an explict tablename defined, one will be create based on the type name.
        /// </summary>
        /// <param name="objectType">The type you want the table for</param>
        /// <returns>The tablename assoicated with the type</returns>
        public string GetTableName(Type objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException("objectType");
            }

            // The check runs outside the lock, so two threads may both build the name. Both build
            // the same string, so the second write does no harm.
            if (tableNameByType.ContainsKey(objectType))
            {
                return tableNameByType[objectType];
            }
            lock (tableNameByType)
            {
                // Prefixes come first, in the order GetCustomAttributes returns them. For example,
                // prefix "BLOB" and table name "Blob" give "BLOB_Blob".
                var objectTypeCustomAttributes = objectType.GetCustomAttributes(typeof(ORMTablePrefixAttribute), true);
                List<string> tableNameParts = new List<string>();
                foreach (ORMTablePrefixAttribute tablePrefixAttribute in objectTypeCustomAttributes)
                {
                    tableNameParts.Add(tablePrefixAttribute.TablePrefixName);
                }
                // An instance with no explicit name defers to the attribute declared directly on
                // the type, without inheritance. A subclass therefore does not reuse its base
                // class's table name.
                if (String.IsNullOrEmpty(this.tableName))
                {
                    var ormType = ORMEntityAttribute.Of(objectType, false);
                    if (ormType != null && !String.IsNullOrEmpty(ormType.TableName))
                    {
                        tableNameParts.Add(ormType.TableName);
                    }
                    else
                    {
                        // With no name anywhere, the type name is converted to a database
                        // field-style name.
                        tableNameParts.Add(GetTableNameFromTypeName(objectType.Name));
                    }
                }
                else
                {
                    tableNameParts.Add(this.tableName);
                }

                string name = String.Join("_", tableNameParts.ToArray());
                // The length is checked again after joining, because prefixes can push a name that
                // passed the constructor check over the limit. The reserved-word check is not
                // repeated here.
                if (name.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
                {
                    throw new IdentifierIsTooLong(String.Format("Name of table {0} is too long", name));
                }
                // The cache is static and keyed only by type. Whichever attribute instance first
                // computes a type's name fixes it for the whole process.
                tableNameByType[objectType] = name;

                return name;
            }
        }

        public static string GetTableNameFromTypeName(string typeName)
        {
            return StringUtils.GetDataBaseFieldNameFromPropertyName(typeName);
        }

        public string GetKeyName(Type objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException("objectType");
            }

            if (tableKeyNameByType.ContainsKey(objectType))
            {
                return tableKeyNameByType[objectType];
            }
            lock (tableKeyNameByType)
            {
                // This relies on the primary key helpers finding a key on the type. A type without
                // one fails here rather than returning null.
                DataMemberAccessor dma = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(objectType);
                ORMFieldAttribute primKey = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyAttribute(objectType);
                var name = primKey.GetFieldName(dma);

                // Only the length is checked. Key names are not tested against reserved words.
                if (name.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
                {
                    throw new IdentifierIsTooLong(String.Format("Name of key {0} is too long", name));
                }
                tableKeyNameByType[objectType] = name;
                return name;
            }
        }

        /// <summary>
        /// Returns the ORMEntityAttribute of the specified class
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static ORMEntityAttribute Of(Type i)
        {
            return Of(i, true);
        }

        /// <summary>
        /// Returns the ORMEntityAttribute of the specified class
        /// </summary>
        /// <param name="i"></param>
        /// <param name="inherit"></param>
        /// <returns></returns>
        public static ORMEntityAttribute Of(Type i, bool inherit)
        {
            // The cache is keyed by type alone. The first lookup that finds an attribute decides
            // the cached result for later calls, whatever inherit flag they pass.
            if (entityAttributes.ContainsKey(i))
            {
                return entityAttributes[i];
            }
            object[] attribs = i.GetCustomAttributes(typeof(ORMEntityAttribute), inherit);
            if (attribs != null && attribs.Length > 0)
            {
                var orm = (ORMEntityAttribute) attribs[0];
                entityAttributes[i] = orm;
                return orm;
            }
            // A type with no attribute is not cached, so it is reflected again on every call.
            return null;
        }

        /// <summary>
        /// Gets the primary and alternative key field names of type. Used by AlternativeIDConverter
        /// </summary>
        public static List<string> GetKeyConverterFieldNames(Type t)
        {
            // The cached list is returned itself, not a copy. Callers share it with every later
            // caller.
            if (keys.TryGetValue(t, out List<string> fields))
            {
                return fields;
            }

            var fieldNames = new List<string>();
            var accessors = DataUtilities.GetDataMemberAccessorsForClass(t, true, false);
            foreach (var accessor in accessors)
            {
                // adding primary key field
                var attributes = accessor.GetCustomAttributes(typeof(ORMPrimaryKeyFieldAttribute), true);
                // Within each member, the primary key name is added before any alternative key
                // name. The list follows member order.
                if (attributes != null && attributes.Length > 0)
                {
                    fieldNames.Add((attributes[0] as ORMPrimaryKeyFieldAttribute).GetFieldName(accessor));
                }

                // adding alternative key field
                var ormAttributes = accessor.GetCustomAttributes(typeof(ORMFieldAttribute), true);
                // Only a converter whose type is exactly KeyFieldConverter counts. Subclasses of
                // it are not treated as alternative keys.
                if (ormAttributes != null && ormAttributes.Length > 0 &&
                    (ormAttributes[0] as ORMFieldAttribute).GetConverter(accessor) != null &&
                    (ormAttributes[0] as ORMFieldAttribute).GetConverter(accessor).GetType() == typeof(KeyFieldConverter))
                {
                    fieldNames.Add((ormAttributes[0] as ORMFieldAttribute).GetFieldName(accessor));
                }
            }
            
            // TryAdd keeps the first list stored. A thread that lost the race returns its own
            // list, which holds equal contents.
            keys.TryAdd(t, fieldNames);
            
            return fieldNames;
        }

        public String TableName
        {
            get { return tableName; }
        }

        /// <summary>
        /// OldNameWasDefault and a non-empty OldName exclude each other. Setting either one clears
        /// the other.
        /// </summary>
        public bool OldNameWasDefault
        {
            get { return oldNameWasDefault; }
            set
            {
                oldNameWasDefault = value;
                if (oldNameWasDefault)
                {
                    // This goes through the OldName setter. An empty value leaves
                    // oldNameWasDefault as it was.
                    OldName = String.Empty;
                }
            }
        }

        /// <summary>
        /// A value of "" means the table lookup will not return a previous name
        /// </summary>
        public String OldName
        {
            get { return oldName; }
            set
            {
                oldName = value;
                if (!String.IsNullOrEmpty(oldName))
                {
                    oldNameWasDefault = false;
                }
            }
        }

        /// <summary>
        /// returns true if OldNameWasDefault is set or the OldName isn't empty
        /// </summary>
        public bool MustRename
        {
            // A rename is needed when either the old default name or an explicit old name is
            // known.
            get { return oldNameWasDefault || (!String.IsNullOrEmpty(oldName)); }
        }

        public string GetOldName(Type tableType)
        {
            if (tableType == null)
            {
                throw new ArgumentNullException("tableType");
            }
            // An explicit old name takes priority over the default one.
            if (oldName != null && oldName != "")
            {
                return oldName;
            }
            if (oldNameWasDefault)
            {
                // The default old name is rebuilt from the prefixes and the type name only. The
                // explicit tableName is deliberately left out, since it is what the table is
                // renamed to.
                object[] objectTypeCustomAttributes = tableType.GetCustomAttributes(typeof(ORMTablePrefixAttribute),
                    true);
                List<string> tableNameParts = new List<string>();
                if (objectTypeCustomAttributes != null)
                {
                    foreach (ORMTablePrefixAttribute tablePrefixAttribute in objectTypeCustomAttributes)
                    {
                        tableNameParts.Add(tablePrefixAttribute.TablePrefixName);
                    }
                }

                tableNameParts.Add(GetTableNameFromTypeName(tableType.Name));

                string name = String.Join("_", tableNameParts.ToArray());
                return name;
            }
            else
            {
                // An empty string means there is nothing to rename.
                return "";
            }
        }

        public string ViewName
        {
            get { return _viewName; }
            set
            {
                // This follows the same rules as a table name: no longer than the driver's limit,
                // and not a reserved word, compared case-insensitively.
                if (value.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
                {
                    throw new IdentifierIsTooLong(String.Format("Name of view {0} is too long", value));
                }
                if (Array.Exists(DynamicORM.DatabaseDriver.RESERVED_KEYWORDS, key => String.Equals(key, value, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new IdentifierIsReservedWord(String.Format("Name of view {0} is sql reserved word", value));
                }

                _viewName = value;
            }
        }

        private string _viewName;
    }

    /// <summary>
    /// The ORMTablePrefixAttribute is useful if you want a class hierarchy, but want to add parent prefixes to the table names.  The way it works is that you
    /// would setup a bunch of ORMTablePrefixAttributes, one for the lowest level class in the hierarchy, and one for each intermediant class.  Say I wanted to 
    /// have a class hierarchy of blob storage 'objects' i.e. classes that inherited from a base storage class.  I would want to add an ORMTablePrefixAttribute
    /// for each class, and if the base blob itself is an object I would want to add a BLOB prefix to that class that is it's prefix would be 'BLOB_Blob'.
    /// </summary>
    public class ORMTablePrefixAttribute : System.Attribute
    {
        public ORMTablePrefixAttribute(string tablePrefixName)
        {
            this.tablePrefixName = tablePrefixName;
        }

        private String tablePrefixName;

        public String TablePrefixName
        {
            get { return tablePrefixName; }
        }
    }

    public abstract class AbstractORMTriggerAttribute : System.Attribute
    {
        public abstract string GetAddTrigger(Type t);
        public abstract string GetUpdateTrigger(Type t);
        public abstract string GetDeleteTrigger(Type t);

        public static AbstractORMTriggerAttribute Of(Type i)
        {
            object[] attribs = i.GetCustomAttributes(typeof(AbstractORMTriggerAttribute), true);
            if (attribs != null && attribs.Length > 0)
            {
                return (AbstractORMTriggerAttribute) attribs[0];
            }
            else
            {
                return null;
            }
        }
    }

    public class ORMTriggerAttribute : AbstractORMTriggerAttribute
    {
        public ORMTriggerAttribute(string addTrigger, string updateTrigger, string deleteTrigger)
        {
            this.addTrigger = addTrigger;
            this.updateTrigger = updateTrigger;
            this.deleteTrigger = deleteTrigger;
        }

        public override string GetAddTrigger(Type t)
        {
            return addTrigger;
        }

        public override string GetUpdateTrigger(Type t)
        {
            return updateTrigger;
        }

        public override string GetDeleteTrigger(Type t)
        {
            return deleteTrigger;
        }

        private string addTrigger;
        private string updateTrigger;
        private string deleteTrigger;

        /// <summary>
        /// Returns the name of a field that contains the specified Type's name or a string 
        /// that contains that type's name, wrapped in single quotes.  The type name returned  by this 
        /// function will not be validated for reserved key words for each database.
        /// </summary>
        /// <param name="t">The Type you ned the name for</param>
        /// <returns>The name of the Table for the type</returns>
        public virtual string GetTypeShortNameFieldOrValue(Type t)
        {
            // The type name is returned as a quoted SQL string literal. Overrides may return a
            // column name instead, and PrepareTriggerParams tells the two apart by the leading
            // quote.
            return "'" + t.Name + "'";
        }

        /// <summary>
        /// This function is used by the class to generate the strings to embed into the trigger templates.
        /// </summary>
        protected void PrepareTriggerParams(Type t, out string tableName, out string pkName)
        {
            if (t == null)
            {
                throw new ArgumentNullException("t");
            }
            if (ORMEntityAttribute.Of(t) == null)
            {
                throw new LoggedException("type '{0}' is not marked with ORMEntityAttribute");
            }
            tableName = ORMEntityAttribute.Of(t).GetTableName(t);
            if (tableName == null)
            {
                throw new LoggedException("table name cannot be null. Type : " + t.FullName);
            }
            pkName = ORMEntityAttribute.Of(t).GetKeyName(t);
            if (pkName == null)
            {
                throw new LoggedException("primary key name cannot be null. Type : " + t.FullName);
            }
        }


        /// <summary>
        /// This function is used by the class to generate the strings to embed into the trigger templates.
        /// </summary>
        protected void PrepareTriggerParams(Type t, out string tableName, out string pkName, out string entityTypeName,
            out string entityTypeShortName)
        {
            if (t == null)
            {
                throw new ArgumentNullException("t");
            }
            if (ORMEntityAttribute.Of(t) == null)
            {
                throw new LoggedException("type '{0}' is not marked with ORMEntityAttribute");
            }
            tableName = ORMEntityAttribute.Of(t).GetTableName(t);
            if (tableName == null)
            {
                throw new LoggedException("table name cannot be null. Type : " + t.FullName);
            }
            pkName = ORMEntityAttribute.Of(t).GetKeyName(t);
            if (pkName == null)
            {
                throw new LoggedException("primary key name cannot be null. Type : " + t.FullName);
            }
            entityTypeName = "'" + t.FullName + "'";
            // A null result from an override falls back to an empty SQL string literal.
            entityTypeShortName = GetTypeShortNameFieldOrValue(t) ?? "''";
            string aliasInsertedTable = DynamicORM.DatabaseDriver.ScriptStorage.GetAliasInsertedTable();
            // entityTypeName is always built with a leading quote, so it never gets the
            // inserted-table alias. Only a field name returned by an override is qualified with
            // it.
            if (!entityTypeName.StartsWith("'") && !string.IsNullOrEmpty(aliasInsertedTable))
            {
                entityTypeName = $"{aliasInsertedTable}.{entityTypeName}";
            }
            if (!entityTypeShortName.StartsWith("'") && !string.IsNullOrEmpty(aliasInsertedTable))
            {
                entityTypeShortName = $"{aliasInsertedTable}.{entityTypeShortName}";
            }
        }

        protected bool DoNotIndexEntity(Type t)
        {
            // An entity opts out of indexing through the IDoNotIndexEntity marker interface. This
            // is separate from the DoNotIndex attribute property.
            return typeof(IDoNotIndexEntity).IsAssignableFrom(t);
        }
    }

    public class ORMEntityTriggerAttribute : ORMTriggerAttribute
    {
        public ORMEntityTriggerAttribute() : base(null, null, null)
        {
        }

        public override string GetDeleteTrigger(Type t)
        {
            String tableName = null;
            String pkName = null;

            // The delete script only needs the table and key names. The insert and update scripts
            // also take the type names and the indexing flag.
            PrepareTriggerParams(t, out tableName, out pkName);
            return DynamicORM.DatabaseDriver.ScriptStorage.GetEntityDeleteTrigger(tableName, pkName);
        }

        public override string GetUpdateTrigger(Type t)
        {
            String tableName = null;
            String pkName = null;
            string entityTypeName = null;
            string entityTypeShortName = null;

            PrepareTriggerParams(t, out tableName, out pkName, out entityTypeName, out entityTypeShortName);
            return DynamicORM.DatabaseDriver.ScriptStorage.GetEntityUpdateTrigger(tableName, pkName, entityTypeName,
                entityTypeShortName, DoNotIndexEntity(t));
        }

        public override string GetAddTrigger(Type t)
        {
            String tableName = null;
            String pkName = null;
            string entityTypeName = null;
            string entityTypeShortName = null;

            PrepareTriggerParams(t, out tableName, out pkName, out entityTypeName, out entityTypeShortName);
            return DynamicORM.DatabaseDriver.ScriptStorage.GetEntityInsertTrigger(tableName, pkName, entityTypeName, entityTypeShortName, DoNotIndexEntity(t));
        }
    }

    public class ORMFolderEntityTriggerAttribute : ORMTriggerAttribute
    {
        public ORMFolderEntityTriggerAttribute() : base(null, null, null)
        {
        }

        public override string GetDeleteTrigger(Type t)
        {
            String tableName = null;
            String pkName = null;
            PrepareTriggerParams(t, out tableName, out pkName);
            return DynamicORM.DatabaseDriver.ScriptStorage.GetFolderEntityDeleteTrigger(tableName, pkName);
        }

        public override string GetUpdateTrigger(Type t)
        {
            String tableName = null;
            String pkName = null;
            string entityTypeName = null;
            string entityTypeShortName = null;
            PrepareTriggerParams(t, out tableName, out pkName, out entityTypeName, out entityTypeShortName);
            return DynamicORM.DatabaseDriver.ScriptStorage.GetFolderEntityUpdateTrigger(tableName, pkName, entityTypeName,
                entityTypeShortName, DoNotIndexEntity(t));
        }

        public override string GetAddTrigger(Type t)
        {
            String tableName = null;
            String pkName = null;
            string entityTypeName = null;
            string entityTypeShortName = null;
            PrepareTriggerParams(t, out tableName, out pkName, out entityTypeName, out entityTypeShortName);
            return DynamicORM.DatabaseDriver.ScriptStorage.GetFolderEntityInsertTrigger(tableName, pkName, entityTypeName,
                entityTypeShortName, DoNotIndexEntity(t));
        }
    }

    /// <summary>
    /// A type can carry several indexes, and inherited index attributes are included by Of.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ORMTableIndexAttribute : System.Attribute
    {
        private String indexName;
        private string[] fields;
        private bool unique;

        public ORMTableIndexAttribute(String indexName, string[] fields, bool unique)
        {
            // Only the index name's length is checked. Field names are used as given.
            if (indexName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
            {
                throw new IdentifierIsTooLong(String.Format("Name of index {0} is too long", indexName));
            }
            this.indexName = indexName;
            this.fields = fields;
            this.unique = unique;
        }

        public String IndexName
        {
            get { return indexName; }
        }

        public string[] Fields
        {
            get { return fields; }
        }

        public bool Unique
        {
            get { return unique; }
        }

        public static ORMTableIndexAttribute[] Of(Type i)
        {
            object[] attribs = i.GetCustomAttributes(typeof(ORMTableIndexAttribute), true);
            if (attribs != null && attribs.Length > 0)
            {
                return attribs.Select(atr => (ORMTableIndexAttribute) atr).ToArray();
            }

            // A type with no index attributes gets an empty array, never null.
            return new ORMTableIndexAttribute[0];
        }
    }
}
