/*
 * Keeps track of which entities each account has recently picked, either in a default list or in a
 * named list, and returns them filtered. Adding a pick first looks for an existing row for that
 * entity, account and list. If one exists, its timestamp is refreshed; if not, a new row is built
 * from the entity header. The row is then stored, a client event is sent, and rows of the same
 * type and list are cut back to the newest twenty. Reading gathers rows for each requested type,
 * newest first, and deletes rows whose entity no longer resolves. It then drops entities in
 * folders the account cannot view and entities that fail the named filters. The "My" variants also
 * cap how many entities come back.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services
{
    /// <summary>
    /// Stored record linking a user to a folder with a last access date, indexed on user and folder
    /// together; nothing else in this service reads or writes it.
    /// </summary>
    [ORMEntity("recent_item")]
    [ORMTableIndex("recent_item_index", new [] { "user_id", "folder_id" }, true)]
    public class RecentItem : BaseORMEntity
    {

        [ORMPrimaryKeyField]
        string id;

        [DataMember]
        [TorveNor.Design.Properties.PropertyHidden]
        public string Id 
        { 
            get 
            { 
                return this.id;
            }
            set 
            {
                this.id = value;
            }
        }

        [ORMField("user_id",typeof(KeyFieldConverter))]
        string userid;
        public string UserId 
        { 
            get 
            { 
                return this.userid;
            }
            set 
            {
                this.userid = value;
            }
        }

        [ORMField("folder_id", typeof(KeyFieldConverter))]
        string folderid;
        public string FolderId 
        { 
            get 
            { 
                return this.folderid;
            }
            set 
            {
                this.folderid = value;
            }
        }

        [ORMField("last_access_date")]
        DateTime lastAccessDate;
        public DateTime LastAccessDate 
        { 
            get 
            { 
                return this.lastAccessDate;
            }
            set 
            {
                this.lastAccessDate = value;
            }
        }


    }

    /// <summary>
    /// One stored pick of an entity by an account, where a null list name means the default list.
    /// The add path updates an existing row for the same entity, account and list instead of adding
    /// another. ORM caching is turned off for this entity.
    /// </summary>
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    [ORMTableIndex("recent_picked_entity_index", new [] { "entity_id", "account_id", "list_name" }, true)]
    public class RecentPickedEntity : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string recentPickedEntityId;

        [ORMField]
        string entityId;

        [ORMField]
        string accountId;

        [ORMField]
        string typeName;

        [ORMField]
        string extensionTypeName;

        [ORMField]
        string listName;

        // Defaults to the moment of construction, so a newly built pick is stamped when it is
        // created; existing picks are re-stamped explicitly when picked again.
        [ORMField]
        DateTime pickedDateTime = DateUtilities.Now();


        public RecentPickedEntity()
        {
        }

        // Copies id, type name and extension type name from the header; ListName stays null until
        // the caller sets it.
        public RecentPickedEntity(EntityHeaderData entityHeader, string accountId) : this(entityHeader.Id, accountId, entityHeader.TypeName, entityHeader.ExtensionTypeName)
        {
        }

        public RecentPickedEntity(string entityId, string accountId, string typeName, string extensionTypeName)
        {
            this.EntityId = entityId;
            this.AccountId = accountId;
            this.TypeName = typeName;
            this.ExtensionTypeName = extensionTypeName;
        }

        public string RecentPickedEntityId
        {
            get
            {
                return this.recentPickedEntityId;
            }
            set
            {
                this.recentPickedEntityId = value;
            }
        }
        public string EntityId
        {
            get
            {
                return this.entityId;
            }
            set
            {
                this.entityId = value;
            }
        }
        public string AccountId
        {
            get
            {
                return this.accountId;
            }
            set
            {
                this.accountId = value;
            }
        }
        public DateTime PickedDateTime
        {
            get
            {
                return this.pickedDateTime;
            }
            set
            {
                this.pickedDateTime = value;
            }
        }
        public string TypeName
        {
            get
            {
                return this.typeName;
            }
            set
            {
                this.typeName = value;
            }
        }
        public string ExtensionTypeName
        {
            get
            {
                return this.extensionTypeName;
            }
            set
            {
                this.extensionTypeName = value;
            }
        }

        public string ListName
        {
            get
            {
                return this.listName;
            }
            set
            {
                this.listName = value;
            }
        }
    }

    [AutoRegisterService("RecentPickedEntityService", typeof(IRecentPickedEntityService))]
    [TorveNor.ServiceLayer.Utilities.RegisterUser]
    public class RecentPickedEntityService : AuthenticatedService, IRecentPickedEntityService
    {
        private readonly Log log = new Log(typeof(RecentPickedEntity));

        /// <summary>
        /// Event id sent to the account's clients after a pick is stored.
        /// </summary>
        internal const string CLIENT_EVENT_ID = "RecentPickedEntityServiceEvent";
        /// <summary>
        /// Applied per account, type, extension type and list when trimming after an add, and as
        /// the cap on results from the "My" reads that take no limit.
        /// </summary>
        public const int MAX_NUMBER_OF_RECENT_ITEMS = 20;

        #region Singleton 

        /// <summary>
        /// Obtained from ServicesHolder, which is given a factory that creates a new service when
        /// one is needed.
        /// </summary>
        public static IRecentPickedEntityService Instance
        {
            get
            {
                return ServicesHolder.GetService<IRecentPickedEntityService>(() => new RecentPickedEntityService());
            }
        }

        #endregion

        public void AddRecentPickedEntityForList(AbstractUserContext userContext, string entityId, string accountId, string listName)
        {
            // An empty id is rejected with ArgumentNullException, the same as a null id.
            if (entityId == null || String.IsNullOrEmpty(entityId))
            {
                throw new ArgumentNullException("entityId");
            }
            if (accountId == null || String.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }

            // A null or empty listName both match rows whose list name is NULL, so the two refer
            // to the same default list.
            RecentPickedEntity existing = GetRecentPickedEntity(entityId, accountId, listName);

            if (existing == null)
            {

                var entityHeader = FolderService.Instance.GetEntityByID(userContext, entityId);
                // An unknown entity ends the call quietly: nothing is stored, no event is sent and
                // no trimming runs.
                if (entityHeader == null)
                { //  Entity not found 
                    return;
                }

                existing = new RecentPickedEntity(entityHeader, accountId);
                existing.ListName = listName;
            }  
            else 
            {
                // Refreshing the timestamp moves the row to the front of the newest-first order
                // used by both reads and trimming.
                existing.PickedDateTime = DateUtilities.Now();
            }
            
            // Failures while storing or sending the event are logged and swallowed. This includes
            // the event constructor throwing when the entity cannot be resolved under the current
            // context.
            try
            {
                existing.Store();
                ClientEventsService.SendEvent(accountId, CLIENT_EVENT_ID, new RecentPickedEntityServiceEvent(entityId));
            }
            catch (Exception e)
            {
                this.log.Warn("Could not store recent item '{0}' because '{1}'.", entityId, e.ToString());
            }
            // Trimming runs even when storing failed and covers only rows matching this pick's
            // type, extension type and list.
            LimitRecentItems(accountId, new EntityTypeInfo
            {
                EntityTypeName = existing.TypeName,
                ExtensionTypeName = existing.ExtensionTypeName,
                ListName = listName
            });
        }
        public EntityHeaderData[] GetMyRecentPickedEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames)
        {

            EntityHeaderData[] entities = GetRecentPickedEntitiesForAccount  (userContext, userContext.GetAccount().AccountID, types, filterNames);

            entities = entities ?? new EntityHeaderData[0];

            // Math.Max(1, 20) is 20, so at most twenty entities are returned.
            return entities.Take(Math.Max(1, MAX_NUMBER_OF_RECENT_ITEMS)).ToArray();
        }

        public EntityHeaderData[] GetMyRecentPickedEntitiesLimited(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, int limit)
        {

            EntityHeaderData[] entities = GetRecentPickedEntitiesForAccount(userContext, userContext.GetAccount().AccountID, types, filterNames);

            entities = entities ?? new EntityHeaderData[0];

            // A limit of zero or below still allows one entity, for example a limit of -5 becomes
            // Take(1).
            return entities.Take(Math.Max(1, limit)).ToArray();
        }

        public EntityHeaderData[] GetRecentPickedEntitiesForAccount(AbstractUserContext userContext, string accountId, EntityTypeInfo[] types, string[] filterNames)
        {
            // Passing a null list name restricts the result to the default list only.
            return GetRecentPickedEntitiesForAccountForList(userContext, accountId, types, filterNames, null);
        }

        public EntityHeaderData[] GetMyRecentPickedEntitiesForList(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, string listName)
        {

            EntityHeaderData[] entities = GetRecentPickedEntitiesForAccountForList(userContext, userContext.GetAccount().AccountID, types, filterNames, listName);

            entities = entities ?? new EntityHeaderData[0];

            return entities.Take(Math.Max(1, MAX_NUMBER_OF_RECENT_ITEMS)).ToArray();
        }

        public EntityHeaderData[] GetMyRecentPickedEntitiesLimitedForList(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, int limit, string listName)
        {

            EntityHeaderData[] entities = GetRecentPickedEntitiesForAccountForList(userContext, userContext.GetAccount().AccountID, types, filterNames, listName);

            entities = entities ?? new EntityHeaderData[0];

            return entities.Take(Math.Max(1, limit)).ToArray();
        }

        /// <summary>
        /// Combines the rows for each type in the order given, each group newest first, so ordering
        /// is by type before time. For example, types A and B with 15 visible entities each yield
        /// 30, and a later Take(20) keeps all of A and the five newest of B. Reading can delete
        /// rows whose entity no longer resolves.
        /// </summary>
        public EntityHeaderData[] GetRecentPickedEntitiesForAccountForList(AbstractUserContext userContext, string accountId, EntityTypeInfo[] types, string[] filterNames, string listName)
        {
            if (accountId == null || String.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }

            List<RecentPickedEntity> entities = new List<RecentPickedEntity>();
            foreach (EntityTypeInfo entityType in types)
            {
                // Overwrites ListName on the caller's own EntityTypeInfo objects, so the list
                // filter is carried into the per-type query.
                entityType.ListName = listName;
                List<RecentPickedEntity> temp = new List<RecentPickedEntity>(GetRecentPickedEntities(accountId, entityType));
                entities.AddRange(temp);
            }

            // The account is checked only after the rows are collected; if it is missing,
            // AccountNotFoundException is thrown and nothing is returned.
            Account account = new ORM<Account>().Fetch(accountId);
            if (account == null)
            {
                throw new AccountNotFoundException()
                {
                    AccountID = accountId
                };
            }

            List<EntityHeaderData> returnEntities = new List<EntityHeaderData>();
            foreach (RecentPickedEntity rpe in entities)
            {
                // Entities that no longer resolve have their pick row deleted as a side effect of
                // this read.
                EntityHeaderData headerData = FolderService.Instance.GetEntityByID(userContext, rpe.EntityId);
                if (headerData == null)
                {
                    rpe.Delete();
                    continue;
                }
                // Entities without a folder id skip the permission check and are only subject to
                // the filters.
                if (!string.IsNullOrEmpty(headerData.FolderID) && !FolderPermissionHelper.VerifyAccountPermission(headerData.FolderID,account, FolderPermission.CanView))
                    continue;

                // Entities rejected by the named filters are skipped but their rows are kept.
                if (!EntitySearchHelper.FilterEntity(headerData, filterNames))
                    continue;

                returnEntities.Add(headerData);
            }
            return returnEntities.ToArray();
        }

        public void AddMyRecentPickedEntity(AbstractUserContext userContext, string entityId)
        {
            AddRecentPickedEntity(userContext, entityId, userContext.GetAccount().AccountID);
        }

        public void AddRecentPickedEntity(AbstractUserContext userContext, string entityId, string accountId)
        {
            AddRecentPickedEntityForList(userContext, entityId, accountId, null);
        }

        /// <summary>
        /// Deletes every row past the newest twenty. For example, with 23 matching rows, the three
        /// oldest are deleted. It only sees the up to 200 rows returned by the query.
        /// </summary>
        private void LimitRecentItems(string accountId, EntityTypeInfo typeInfo)
        {
            RecentPickedEntity[] allRecents = GetRecentPickedEntities(accountId, typeInfo);

            if (allRecents.Count() > MAX_NUMBER_OF_RECENT_ITEMS)
            {
                foreach (RecentPickedEntity r in allRecents.Skip(MAX_NUMBER_OF_RECENT_ITEMS))
                {
                    r.Delete();
                }
            }
        }

        internal static RecentPickedEntity[] GetRecentPickedEntities(string accountId, EntityTypeInfo typeInfo)
        {
            return GetRecentPickedEntities(accountId, typeInfo.EntityTypeName, typeInfo.ExtensionTypeName, typeInfo.ListName);
        }

        /// <summary>
        /// Returns the single row for the entity, account and list, or null when there is none.
        /// </summary>
        internal static RecentPickedEntity GetRecentPickedEntity(string entityId, string accountId, string listName)
        {
            ORM<RecentPickedEntity> orm = new ORM<RecentPickedEntity>();
            List<WhereCondition> conditions = null;
            
            if (String.IsNullOrEmpty(listName))
            {
                conditions = new List<WhereCondition>()
                {
                    new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId),
                    new FieldWhereCondition("entity_id", QueryMatchType.Equals, entityId),
                    new FieldWhereCondition("list_name", QueryMatchType.IsNull, true)
                };

            }
            else
            {
                conditions = new List<WhereCondition>()
                {
                    new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId),
                    new FieldWhereCondition("entity_id", QueryMatchType.Equals, entityId),
                    new FieldWhereCondition("list_name", QueryMatchType.Equals, listName)
                };
            }


            return  orm.Fetch(conditions.ToArray()).FirstOrDefault();
        }

        /// <summary>
        /// The account is always matched. Type and extension type are matched only when non-empty,
        /// and the list is always matched: NULL for a null or empty name, otherwise equality.
        /// </summary>
        internal static RecentPickedEntity[] GetRecentPickedEntities(string accountId, string typeName=null, string extensionTypeName=null, string listName=null)
        {
            ORM<RecentPickedEntity> orm = new ORM<RecentPickedEntity>();
            List<WhereCondition> conditions = new List<WhereCondition>() 
                {
                    new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId)
                    
                };
            if (!String.IsNullOrEmpty(typeName))
            {
                 conditions.Add(new FieldWhereCondition("type_name", QueryMatchType.Equals, typeName));
            }
            if (!String.IsNullOrEmpty(extensionTypeName))
            {
                 conditions.Add(new FieldWhereCondition("extension_type_name", QueryMatchType.Equals, extensionTypeName));
            }
            if (String.IsNullOrEmpty(listName))
            {
                conditions.Add(new FieldWhereCondition("list_name", QueryMatchType.IsNull, true));
            }
            else
            {
                conditions.Add(new FieldWhereCondition("list_name", QueryMatchType.Equals, listName));
            }

            // Returns at most 200 rows, newest pick first.
            return orm.Fetch(conditions.ToArray(), 200, "picked_date_time", ORMResultOrder.Descending).ToArray();
        }
    }

    /// <summary>
    /// Payload sent to clients when a pick is stored. It describes the picked entity's type and,
    /// for element registrations, their element types.
    /// </summary>
    [DataContract]
    public sealed class RecentPickedEntityServiceEvent : IPlatformEvent, ILocalPlatformEvent
    {
        public RecentPickedEntityServiceEvent() { }

        /// <summary>
        /// Resolves the entity with the context from UserContextHolder rather than a
        /// caller-supplied one, and throws ArgumentException when it cannot be found.
        /// </summary>
        internal RecentPickedEntityServiceEvent(string entityId) : this()
        {
            EntityHeaderData entityHeaderData = FolderService.Instance.GetEntityByID(UserContextHolder.GetCurrent(), entityId);
            if (entityHeaderData == null)
            {
                throw new ArgumentException("Entity not found.", "entityId");
            }

            this.EntityId = entityId;
            this.EntityType = new EntityTypeInfo()
            {
                EntityTypeName = entityHeaderData.TypeName,
                ExtensionTypeName = entityHeaderData.ExtensionTypeName
            };

            // ElementTypes is filled only for ElementRegistration entities whose registration is
            // found; for all others it stays null.
            if (entityHeaderData.TypeName == typeof(ElementRegistration).FullName)
            {
                ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), entityId);
                if (reg != null)
                {
                    this.ElementTypes = reg.ElementAttribute;
                }
            }
        }

        [DataMember]
        public string EntityId { get; set; }

        [DataMember]
        public EntityTypeInfo EntityType { get; set; }

        [DataMember]
        public ElementType[] ElementTypes { get; set; }
    }
}
