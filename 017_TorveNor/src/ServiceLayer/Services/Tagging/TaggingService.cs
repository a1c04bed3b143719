/*
 * Keeps tags on stored entities: each tag_data row links one tag name to an object id and full
 * type name, and TagList rows form the list of known tag names. Reads go through a per-object
 * cache of tag arrays keyed "type|id", which is filled from an entity cache of TagData for each
 * type. Writes store through the ORM, drop that object's cache entry, then rewrite the entity's
 * all_tags_data column through UpdateTagsOnObject and raise client events. A static dictionary of
 * TagList by name is shared by all instances, guarded by lockObject, and must be loaded through
 * EnsureTagsDictionary before use. Type restriction records limit which tags each owner type may
 * show or carry, and Initialize creates the tags folder and fills the name list from existing
 * tag_data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// Service class registered as "TaggingService" for ITaggingService; callers mostly reach it
    /// through the static Instance property, and all tag state lives in static fields, so every
    /// instance sees the same data.
    /// </summary>
    [RegisterUser]

    //for logging:
    [LogBeforeMethod]
    [LogAfterMethod]

    //for debugging:
    [RecordReplay]

    [HoldEvents]
    [AutoRegisterService("TaggingService", typeof(ITaggingService))]
    public class TaggingService : AuthenticatedService, ITaggingService, IInitializable
    {
        public TaggingService()
        {
        }

        /// <summary>
        /// Shared by every instance; tagListORM is also used to fetch entities of any runtime Type
        /// by id, not only TagList rows.
        /// </summary>
        private static ORM<TagData> tagDataORM = new ORM<TagData>();
        private static ORM<TagList> tagListORM = new ORM<TagList>();

        /// <summary>
        /// Guards both the one-time build of tagsDict and every later read or write of it.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// Key: type name and object id
        /// Value: array of tags for a specific item
        /// </summary>
        static TimeBoundCache<string , string[]> tagsCache = new TimeBoundCache<string, string[]>(TimeSpan.FromSeconds(1200), TimeSpan.FromSeconds(2400), "TaggingServiceCache");

        /// <summary>
        /// In-memory copy of the TagList table keyed by EntityName; stays null until
        /// EnsureTagsDictionary runs, and each store or delete of a TagList in this class updates
        /// it in the same lock.
        /// </summary>
        private static Dictionary<string, TagList> tagsDict;

        /// <summary>
        /// Double-checked load: the unlocked null test skips the lock once the dictionary exists,
        /// and the second test inside the lock stops two threads that both saw null from loading it
        /// twice.
        /// </summary>
        private void EnsureTagsDictionary()
        {
            if (tagsDict != null)
            {
                return;
            }

            lock (lockObject)
            {
                if (tagsDict != null)
                {
                    return;
                }
                // Filled in a local and assigned to the field only when complete, so a thread
                // passing the unlocked check never sees a half-built dictionary.
                Dictionary<string, TagList> dict = new Dictionary<string, TagList>();
                foreach (TagList item in tagListORM.Fetch(false, false))
                {
                    // Indexer assignment, so when two rows share a name the last one fetched wins
                    // instead of throwing.
                    dict[item.EntityName] = item;
                }
                tagsDict = dict;
            }
        }

        private static ITaggingService instance;

        /// <summary>
        /// Resolves the registered ITaggingService once and keeps it; the factory builds a
        /// TaggingService when ServicesHolder has no instance to return.
        /// </summary>
        public static ITaggingService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServicesHolder.GetService<ITaggingService>(() => new TaggingService());
                }

                return instance;
            }
        }

        /// <summary>
        /// Default client event channel used by SendTagEvent when no folder id is passed.
        /// </summary>
        private const string TAGS_EVENT_ID = "TAGS_EVENT_ID";
        private const string ENTITY_TAGS_CHANGED_EVENT = "ENTITY_TAGS_CHANGED_EVENT";

        /// <summary>
        /// Returns null without changes when the same tag is already on this object id and type;
        /// otherwise stores the row, adds the name to the tag list if new, refreshes the object's
        /// cached and stored tags, and for folder entities sends an Updated event to that folder's
        /// channel.
        /// </summary>
        public TagData AddTag(AbstractUserContext userContext, string objectID, string objectType, string objectShortType, string tag)
        {

            if (string.IsNullOrEmpty(objectID))
            {
                throw new ArgumentException("objectID cannot be null nor empty", nameof(objectID));
            }
            if (string.IsNullOrEmpty(objectType))
            {
                throw new ArgumentException("objectType cannot be null nor empty", nameof(objectType));
            }
            if (string.IsNullOrEmpty(tag))
            {
                throw new ArgumentException("tag cannot be null nor empty", nameof(tag));
            }
            
           //check if there is already a tag for this objectId
           if (tagDataORM.RunQueryForCount(new SimpleSelectStatement("tag_data", new AbstractWhereSet[] { new AndWhereSet(new WhereCondition[] { new FieldWhereCondition("object_id", QueryMatchType.Equals, objectID) { FieldConverter = new KeyFieldConverter() }, new FieldWhereCondition("type_name", QueryMatchType.Equals, objectType), new FieldWhereCondition("tag", QueryMatchType.Equals, tag) }) }, new List<string>())) > 0)
            {
                //the tag is already there, we do not need to add it again
                return null;
            }


            // Reached only when the count query found zero rows for this object id, type and tag;
            // the object id is compared through KeyFieldConverter.
            TagData tagData = new TagData(tag, objectID, objectType, objectShortType);

            tagDataORM.Store(tagData);


            // A name first used here also becomes a TagList entry, so GetAllTags and the tree
            // views list it without a separate CreateTag call.
            EnsureTagsDictionary();

            lock (lockObject)
            {
                if (!tagsDict.ContainsKey(tag))
                {
                    TagList tagList = new TagList { ID = SequentialGuid.NewGuid().ToString(), EntityName = tag };
                    tagList.Store();
                    tagsDict[tag] = tagList;
                }
            }

            //clean tag
            tagsCache.Remove(GetCacheKey(objectType, objectID));

            // Runs after the store and the cache eviction, because it reads tags back through
            // GetTags and would otherwise rebuild from stale cached data.
            UpdateTagsOnObject( objectID, objectType);


            // objectType must be a full type name; when it cannot be resolved, or is not an
            // AbstractFolderEntity, no folder event is sent.
            Type type = TypeUtilities.FindTypeByFullName(objectType, true);


            if (type != null && typeof(AbstractFolderEntity).IsAssignableFrom(type))
            {
                // The entity itself is loaded to read its EntityFolderID; entities without a
                // folder id get no event.
                IORMEntity ioRMEntity = tagListORM.Fetch(type, objectID, false, false);
                if (ioRMEntity is AbstractFolderEntity && !string.IsNullOrEmpty((ioRMEntity as AbstractFolderEntity).EntityFolderID))
                {
                    SendTagEvent(new TagEvent(tag, TagEventType.Updated), (ioRMEntity as AbstractFolderEntity).EntityFolderID);
                }
            }


            return tagData;
        }

        /// <summary>
        /// Copies the object's current tags into its AllTagsData field, joined with ", " (tags red
        /// and blue give "red, blue"), then stores only that column and notifies clients with the
        /// object id. Any exception is logged as a warning and swallowed, so the tag change that
        /// led here is kept even when this step fails.
        /// </summary>
        protected static void UpdateTagsOnObject(string objectID, string objectType)
        {
            try
            {

                Type type = TypeUtilities.FindTypeByFullName(objectType, true);
                if (type != null && typeof(AbstractEntity).IsAssignableFrom(type))
                {
                    AbstractEntity tagdata = tagListORM.Fetch(type, objectID, false, false) as AbstractEntity;
                    if(tagdata != null)
                    {
                        // Goes through Instance and the cached GetTags path under a system
                        // context, so callers must evict the object's tagsCache entry before
                        // calling this.
                        string[] tags = Instance.GetTags(new SystemUserContext(), objectID, objectType);
                        if(tags != null)
                        {
                            tagdata.AllTagsData = String.Join(", ", tags);
                        }
                        else
                        {
                            tagdata.AllTagsData = String.Join(", ", tags);
                        }

                        // The column list limits the update to all_tags_data, leaving the rest of
                        // the loaded entity untouched.
                        tagListORM.Store(tagdata, false, false, new string[] { "all_tags_data" });

                        ClientEventsService.SendEvent(ENTITY_TAGS_CHANGED_EVENT, new EntityTagChangedEvent(objectID));
                    }
                }

            }
            catch
            {
                new Log("Tag Service").Warn("could not update tags on object {0}  {1}" , objectID, objectType);
            }
            
        }

        /// <summary>
        /// Type comes first: ("Ns.Doc", "42") gives "Ns.Doc|42"; every caller passes the type name
        /// before the id.
        /// </summary>
        private static string GetCacheKey(string typename, string objectid)
        {
            return typename + "|" + objectid;
        }

        /// <summary>
        /// Deletes only rows matching object id, type and tag; the name stays in the tag list, and
        /// the eviction and refresh run even when nothing was deleted.
        /// </summary>
        public void RemoveTag(AbstractUserContext userContext, string objectID, string objectType, string tag)
        {
            tagDataORM.Delete(new FieldWhereCondition("object_id", QueryMatchType.Equals, objectID), new FieldWhereCondition("type_name", QueryMatchType.Equals, objectType), new FieldWhereCondition("tag", QueryMatchType.Equals, tag));

            //clean tag
            tagsCache.Remove(GetCacheKey(objectType, objectID));

            UpdateTagsOnObject(objectID, objectType);


        }
        /// <summary>
        /// Removes every tag from one object, leaving the tag list itself unchanged.
        /// </summary>
        public void ClearTags(AbstractUserContext userContext, string objectID, string objectType)
        {
            tagDataORM.Delete(new FieldWhereCondition("object_id", QueryMatchType.Equals, objectID), new FieldWhereCondition("type_name", QueryMatchType.Equals, objectType));

            //clean tag
            tagsCache.Remove(GetCacheKey(objectType, objectID));

            UpdateTagsOnObject(objectID, objectType);

        }
        /// <summary>
        /// The user context is not used; results come from the shared cache in GetTagsForEntity.
        /// </summary>
        public string[] GetTags(AbstractUserContext userContext, string objectID, string objectType)
        {
            string[] tags = TaggingService.GetTagsForEntity(objectID, objectType);
            return tags;
        }

        /// <summary>
        /// Two cache levels: first the time-bound per-object cache (built with 1200 and 2400 second
        /// spans), then on a miss the entity cache of all TagData for the type, filtered by id.
        /// Empty results are cached as empty arrays, which are not null, so untagged objects are
        /// also served from the cache.
        /// </summary>
        public static string[] GetTagsForEntity(string entityId, string entityType)
        {
            string[] result = tagsCache[GetCacheKey(entityType, entityId)];

            if (result != null)
            {
                return result;
            }


            // One entity cache entry per type, named "TagData" plus the type name, e.g.
            // "TagDataNs.Doc", filled by a type_name query.
            TagData[] cache = EntityCache<TagData>.GetCache("TagData" + entityType,

                //note: we don't want to add the entity ID in here, because if you add 10,000 tags you're going to have a huge cache entry
                td => td.ObjectType == entityType, new WhereCondition[]{new FieldWhereCondition("type_name", QueryMatchType.Equals, entityType) }).FindAll(td => td.ObjectId == entityId);

             result = cache.Select(s => s.Tag).ToArray();
            tagsCache[GetCacheKey(entityType, entityId)] = result;
            return result;
        }


        /// <summary>
        /// Names come from the in-memory dictionary, not the database, so they include tags added
        /// by AddTag and AddTagList.
        /// </summary>
        public string[] GetAllTags(AbstractUserContext userContext)
        {
            EnsureTagsDictionary();
            lock (lockObject)
            {
                return tagsDict.Keys.ToArray();
            }
        }


        /// <summary>
        /// Distinct entity_name values from the TagList table whose extension_id_type equals the
        /// given name; a null dataset throws LoggedException.
        /// </summary>
        public string[] GetAllTagsByExtensionType(AbstractUserContext userContext, string extensionTypeName)
        {
            DynamicORM dynamicORM = new DynamicORM();
            SimpleSelectStatement returnSetSQLStatement = new SimpleSelectStatement
            (
                ORMEntityAttribute.Of(typeof(TagList)).GetTableName(typeof(TagList)),
                new AbstractWhereSet[]
                {
                    new AndWhereSet(new WhereCondition[]
                    {
                        new FieldWhereCondition("extension_id_type", QueryMatchType.Equals, extensionTypeName)
                    })
                },
                new List<string>
                {
                    "entity_name"

                });
            returnSetSQLStatement.Distinct = true;
            DataSet ds = dynamicORM.RunQuery(returnSetSQLStatement);

            
            if (ds == null)
            {
                throw new LoggedException("dataset is null");
            }

            List<string> tags = new List<string>();
            // No result table gives an empty array; null or DBNull names are skipped.
            if (ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Select())
                {
                    if (!(dr["entity_name"] is DBNull) && dr["entity_name"] != null)
                    {
                        tags.Add(dr["entity_name"] as string);
                    }
                }
            }
            return tags.ToArray();
        }

        /// <summary>
        /// Reads the TagList entity cache, not tagsDict; returns null when no entry has that name.
        /// </summary>
        public TagList GetTagItemByTag(AbstractUserContext userContext, string tagName)
        {
            return EntityCache<TagList>.GetCache().AllEntities.Where(t => t.EntityName == tagName).FirstOrDefault();
        }

        //gets all the tags from the tags collection
        private string[] GetAllTagData(AbstractUserContext context)
        {
            // Distinct tag values across every tag_data row, with no filter; Initialize uses this
            // to fill an empty tag list.
            DynamicORM dynamicORM = new DynamicORM();
            SimpleSelectStatement returnSetSQLStatement = new SimpleSelectStatement
            (
                "tag_data",
                new AbstractWhereSet[]{ },
                new List<string>
                {
                    "tag"
                });

            returnSetSQLStatement.Distinct = true;
            DataSet ds = dynamicORM.RunQuery(returnSetSQLStatement);

            
            if (ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            List<string> tags = new List<string>();
            if (ds.Tables != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    tags.Add((string)dr["tag"]);
                }
            }
            return tags.ToArray();
        }

        public TagSummary[] GetAllTagCounts(AbstractUserContext userContext)
        {
            DynamicORM dynamicORM = new DynamicORM();
            // Counts are grouped in SQL: rows red, red, blue give (red, 2) and (blue, 1).
            SqlStatementCommand returnSetSQLStatement = new SqlStatementCommand("select tag,count(tag) as tag_count from tag_data group by tag");
            DataSet ds = dynamicORM.RunQuery(returnSetSQLStatement);

            
            if (ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            List<TagSummary> tags = new List<TagSummary>();
            if (ds.Tables != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    tags.Add(new TagSummary {
                        Name = dr["tag"].ToString(),
                        Number = (int)dr["tag_count"]
                    });
                }
            }
            return tags.ToArray();
        }

        /// <summary>
        /// Loads the type_name of every row with this tag and groups them in memory; missing type
        /// names form one group with Name "" and Number 0. Example: types A, A, B and null give (A,
        /// 2), (B, 1) and ("", 0).
        /// </summary>
        public TagSummary[] GetTypeCounts(AbstractUserContext userContext,string tagName)
        {
            DynamicORM dynamicORM = new DynamicORM();
            SimpleSelectStatement returnSetSQLStatement = new SimpleSelectStatement
            (
                "tag_data",
                new AbstractWhereSet[]
                {
                    new AndWhereSet(new WhereCondition[]
                    {
                        new FieldWhereCondition("tag", QueryMatchType.Equals, tagName)
                    })
                },
                new List<string>
                {
                    "type_name"
                });
            DataSet ds = dynamicORM.RunQuery(returnSetSQLStatement);

            
            if (ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            List<TagSummary> tagData= new List<TagSummary>();
            if (ds.Tables != null && ds.Tables.Count > 0)
            {
                foreach (IGrouping<string, DataRow> group in ds.Tables[0].Rows.Cast<DataRow>().GroupBy(dr => dr["type_name"] is DBNull || dr["type_name"] == null ? null : dr["type_name"].ToString()))
                {
                    tagData.Add(new TagSummary
                    {
                        Name = group.Key ?? string.Empty,
                        Number = group.Key == null ? 0 : group.Count()
                });
                }
            }
            return tagData.ToArray();
        }


        /// <summary>
        /// Rows missing an id or type are dropped, and rows for the same object id and type
        /// collapse to one through ObjectComparer; a null fetch result becomes an empty array.
        /// </summary>
        public TagData[] GetTaggedObjects(AbstractUserContext userContext, string tagName)
        {
            return (tagDataORM.Fetch(new WhereCondition[]{new FieldWhereCondition("tag", QueryMatchType.Equals, tagName) }, false, false) ?? new TagData[0]).Where(t => t.ObjectId != null && t.ObjectType != null).Distinct(new ObjectComparer()).ToArray();
        }


        /// <summary>
        /// Throws BusinessRuleException when the name is already in the dictionary; otherwise
        /// stores a new TagList with a fresh sequential id, registers it, sends an Added event on
        /// the default channel and returns the id.
        /// </summary>
        public string CreateTag(AbstractUserContext userContext, string tag, string description, string folderId, AbstractEntityExtensionData extensionObject)
        {

            EnsureTagsDictionary();

            // Check for an existing tag with that name
            if (tagsDict.ContainsKey(tag))
            {
                throw new BusinessRuleException("Tag '" + tag + "' already exists!");
            }

            var tagList = new TagList {ID = SequentialGuid.NewGuid().ToString(), EntityName = tag, EntityDescription = description, EntityFolderID = folderId, ExtensionData = extensionObject };
            lock (lockObject)
            {
                tagListORM.Store(tagList);
                tagsDict[tag] = tagList;
            }

            SendTagEvent(new TagEvent(tag, TagEventType.Added));

            return tagList.ID;
        }

        /// <summary>
        /// Like CreateTag but stores the caller's TagList as given, so the returned ID is whatever
        /// the caller set on it.
        /// </summary>
        public string CreateTagList(AbstractUserContext userContext, TagList tagList)
        {

            EnsureTagsDictionary();

            // Check for an existing tag with that name
            if (tagsDict.ContainsKey(tagList.EntityName))
            {
                throw new BusinessRuleException("Tag '" + tagList.EntityName + "' already exists!");
            }

            lock (lockObject)
            {
                tagListORM.Store(tagList);
                tagsDict[tagList.EntityName] = tagList;
            }

            SendTagEvent(new TagEvent(tagList.EntityName, TagEventType.Added));

            return tagList.ID;
        }

        /// <summary>
        /// Throws on null; the ORM cache entry for the id is dropped before the fetch below.
        /// </summary>
        public void SaveTag(AbstractUserContext userContext, TagList tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }
            //clear the cache here
            var dcache = new DynamicORM();
            dcache.RemoveItemFromCache(typeof(TagList), tag.ID);

            // Must run before the Store below, because this record supplies the old name; it is
            // null when the id is new.
            TagList objForName = tagListORM.Fetch(new FieldWhereCondition("id", QueryMatchType.Equals, tag.ID)).FirstOrDefault();
            tagListORM.Store(tag);

            // When the name changed, every tag_data row under the old name is rewritten one by one
            // through SaveTagData, which also drops each object's cached tag array.
            if (objForName != null && objForName.EntityName != tag.EntityName)
            {
                //means a tag name changed - update all instances of this tag in the tag_data collection
                TagData[] taggedEntities = tagDataORM.Fetch(new FieldWhereCondition("tag", QueryMatchType.Equals, objForName.EntityName));
                if (taggedEntities != null && taggedEntities.Length > 0)
                {
                    foreach (TagData tagData in taggedEntities)
                    {
                        tagData.Tag = tag.EntityName;
                        SaveTagData(userContext, tagData);
                    }
                }
            }

            EnsureTagsDictionary();
            lock (lockObject)
            {
                // For a new id there is no old name to remove, so only the new entry is added; for
                // a rename the old key is removed before the new one is set.
                if (objForName != null)
                {
                    tagsDict.Remove(objForName.EntityName);
                }
                tagsDict[tag.EntityName] = tag;
            }

            SendTagEvent(new TagEvent(tag.EntityName, TagEventType.Updated));
        }

        /// <summary>
        /// Unfiltered tree; ordering by IsTag puts category nodes (false) before plain tags (true),
        /// each group sorted by name.
        /// </summary>
        public TagForTree[] GetAllTagsForTree(AbstractUserContext userContext)
        {
            List<TagForTree> tagsForTree = new List<TagForTree>();

            tagsForTree.AddRange(GetCategoriesOfTags(null, false));
            tagsForTree.AddRange(GetUncategorisedTags(null, false));

            return tagsForTree.OrderBy(t => t.IsTag).ThenBy(t => t.Name).ToArray();
        }

        /// <summary>
        /// Same tree as GetAllTagsForTree but limited by the restriction rule of the given owner
        /// type.
        /// </summary>
        public TagForTree[] GetCategoriesAndTagsForTree(AbstractUserContext userContext, string ownerEntityTypeName)
        {
            List<TagForTree> tagsForTree = new List<TagForTree>();

            tagsForTree.AddRange(GetCategoriesOfTags(ownerEntityTypeName, true));
            tagsForTree.AddRange(GetUncategorisedTags(ownerEntityTypeName, true));

            return tagsForTree.OrderBy(t => t.IsTag).ThenBy(t => t.Name).ToArray();
        }

        /// <summary>
        /// Never returns false: it throws BusinessRuleException when a rule exists for the type and
        /// the tag is in neither of its lists, and returns true otherwise, including when no rule
        /// exists.
        /// </summary>
        public bool CanAddTag(AbstractUserContext userContext, string ownerEntityTypeName, string tagName, string ownerEntityShortTypeName)
        {
            // Only the first restriction whose FullTypeName matches is used; later matches are
            // ignored.
            TagTypeRestrictions rule = EntityCache<TagTypeRestrictions>.GetCache().AllEntities.FirstOrDefault(restiction => ownerEntityTypeName == restiction.FullTypeName);
            if (rule != null && !rule.VisibleTags.Contains(tagName) && !rule.AllowedNotVisibleTags.Contains(tagName))
            {
                throw new BusinessRuleException($"Tag \"{tagName}\" is not allowed on Type \"{ownerEntityShortTypeName}\"");
            }

            return true;
        }

        /// <summary>
        /// With a rule, only its visible tags are returned, not the allowed-but-hidden ones; with
        /// no rule, every TagList name from the entity cache is returned, skipping null entries.
        /// </summary>
        public string[] GetBrowseableTagsForEntity(AbstractUserContext userContext, string ownerEntityTypeName)
        {
            TagTypeRestrictions rule = EntityCache<TagTypeRestrictions>.GetCache().AllEntities.FirstOrDefault(restiction => ownerEntityTypeName == restiction.FullTypeName);
            if (rule != null)
            {
                return rule.VisibleTags;
            }

            TagList[] tagList = EntityCache<TagList>.GetCache().AllEntities;
            List<string> tags = new List<string>();
            foreach(TagList tag in tagList)
            {
                if(tag != null)
                {
                    tags.Add(tag.EntityName);
                }
            }

            return tags.ToArray();

        }

        /// <summary>
        /// With no rule every tag can be browsed; with a rule only visible tags can, so a tag in
        /// AllowedNotVisibleTags can be added by CanAddTag yet not browsed.
        /// </summary>
        public bool CanBrowseTag(AbstractUserContext userContext, string ownerEntityTypeName, string tagName)
        {
            TagTypeRestrictions rule = EntityCache<TagTypeRestrictions>.GetCache().AllEntities.FirstOrDefault(restiction => ownerEntityTypeName == restiction.FullTypeName);
            return rule == null || rule.VisibleTags.Contains(tagName);
        }

        /// <summary>
        /// Builds one node per distinct category name, using the ID of the first TagList seen in
        /// that category as the node Id, with that category's tags as children. Filtering happens
        /// first, so a category whose tags are all filtered out gets no node.
        /// </summary>
        private TagForTree[] GetCategoriesOfTags(string ownerEntityTypeName, bool filterTags)
        {
            IEnumerable<TagList> tagLists = EntityCache<TagList>.GetCache().AllEntities.Where(t => !string.IsNullOrEmpty(t.Category));

            if (!tagLists.Any())
            {
                return new TagForTree[]{};
            }

            TagList[] categories = tagLists.ToArray();

            if (filterTags)
            {
                categories = FilterTags(tagLists, ownerEntityTypeName);
            }
            if (!categories.Any())
            {
                return new TagForTree[]{};
            }

            List<TagForTree> tagForTree = new List<TagForTree>();

            foreach (TagList tag in categories)
            {
                // When no node has this name FirstOrDefault gives null, which the list never
                // holds, so Contains is false and the node is added; tags a and b in X and c in Y
                // give nodes X (with a's Id) and Y.
                if (!tagForTree.Contains(tagForTree.FirstOrDefault(addedTag => addedTag.Name == tag.Category)))
                {
                    tagForTree.Add(new TagForTree
                    {
                        Id = tag.ID,
                        Name = tag.Category,
                        IsTag = false,
                        Children = GetTagsForCategory(tag.Category, ownerEntityTypeName, filterTags)
                    });
                }
            }

            return tagForTree.ToArray();
        }

        /// <summary>
        /// Tags with no category become flat leaf nodes under the root, after the same optional
        /// filtering.
        /// </summary>
        private TagForTree[] GetUncategorisedTags(string ownerEntityTypeName, bool filterTags)
        {
            IEnumerable<TagList> tagLists = EntityCache<TagList>.GetCache().AllEntities.Where(t => string.IsNullOrEmpty(t.Category));

            if (!tagLists.Any())
            {
                return new TagForTree[]{};
            }

            TagList[] unCategorised = tagLists.ToArray();

            if (filterTags)
            {
                unCategorised = FilterTags(tagLists, ownerEntityTypeName);
            }

            if (!unCategorised.Any())
            {
                return new TagForTree[]{};
            }

            List<TagForTree> tagForTree = new List<TagForTree>();

            foreach (TagList tag in unCategorised)
            {
                tagForTree.Add(new TagForTree
                {
                    Id = tag.ID,
                    Name = tag.EntityName,
                    IsTag = true
                });
            }

            return tagForTree.ToArray();
        }

        /// <summary>
        /// No rule for the owner type returns all tags unchanged; with a rule a tag is kept when it
        /// is in either VisibleTags or AllowedNotVisibleTags.
        /// </summary>
        private TagList[] FilterTags(IEnumerable<TagList> unfilteredTags, string ownerEntityTypeName)
        {
            TagTypeRestrictions rule = EntityCache<TagTypeRestrictions>.GetCache().AllEntities.FirstOrDefault(restiction => ownerEntityTypeName == restiction.FullTypeName);

            if (rule == null)
            {
                return unfilteredTags.ToArray();
            }

            List<TagList> filteredTags = new List<TagList>();

            foreach (TagList tag in unfilteredTags)
            {
                if (rule.VisibleTags.Contains(tag.EntityName) || rule.AllowedNotVisibleTags.Contains(tag.EntityName))
                {
                    filteredTags.Add(tag);
                }
            }

            return filteredTags.ToArray();
        }

        /// <summary>
        /// Children are filtered by the same rule as their category, so the category node and its
        /// children agree.
        /// </summary>
        private TagForTree[] GetTagsForCategory(string categoryName, string ownerEntityTypeName, bool filterTags)
        {
            IEnumerable<TagList> tagsForCategory = EntityCache<TagList>.GetCache().AllEntities.Where(t => t.Category == categoryName);

            if (!tagsForCategory.Any())
            {
                return new TagForTree[] {};
            }

            TagList[] tags = tagsForCategory.ToArray();

            if (filterTags)
            {
                tags = FilterTags(tagsForCategory, ownerEntityTypeName);
            }
            if (!tags.Any())
            {
                return new TagForTree[]{};
            }

            List<TagForTree> tagForTree = new List<TagForTree>();

            foreach (TagList tag in tags ?? new TagList[0])
            {
                tagForTree.Add(new TagForTree
                {
                    Id = tag.ID,
                    Name = tag.EntityName,
                    IsTag = true
                });
            }

            return tagForTree.ToArray();
        }

        /// <summary>
        /// True when the setting does not require rights; otherwise true only when the account
        /// returns rights for TagModuleRight.
        /// </summary>
        public bool CheckUserCanCreateTags(AbstractUserContext userContext)
        {
            TagSettings settings = ModuleSettingsAccessor<TagSettings>.GetSettings();

            //return false if setting to save tags is true and user does not have rights
            return !settings.MustHaveRightsToCreateTags || userContext.GetAccount().GetUserRights(typeof(TagModuleRight)) != null;
        }

        /// <summary>
        /// Renames through bulk updates of tag_data and the TagList table, updates the dictionary
        /// entry in place, clears the caches, then queues a job that refreshes all_tags_data on
        /// every object now carrying the new name.
        /// </summary>
        public void RenameTag(AbstractUserContext userContext, string oldName, string newName)
        {
            //update all tag_data with the new name
            UpdateStatement updateTagDatatStatement = new UpdateStatement(ORMEntityAttribute.Of(typeof(TagData)).GetTableName(typeof(TagData)));
            updateTagDatatStatement.Values.Add(new FieldSetValue("tag", newName));
            updateTagDatatStatement.WhereConditions.Add(new FieldWhereCondition("tag", QueryMatchType.Equals, oldName));
            tagDataORM.RunUpdateQuery(updateTagDatatStatement);
            //update the tag_list with the new name
            updateTagDatatStatement = new UpdateStatement(ORMEntityAttribute.Of(typeof(TagList)).GetTableName(typeof(TagList)));
            updateTagDatatStatement.Values.Add(new FieldSetValue("entity_name", newName));
            updateTagDatatStatement.WhereConditions.Add(new FieldWhereCondition("entity_name", QueryMatchType.Equals, oldName));
            tagDataORM.RunUpdateQuery(updateTagDatatStatement);


            lock (lockObject)
            {
                // Only updated when the dictionary is already loaded; when it is still null, the
                // next EnsureTagsDictionary reads the renamed rows from the database.
                if (tagsDict != null && tagsDict.TryGetValue(oldName, out TagList renamed))
                {
                    tagsDict.Remove(oldName);
                    renamed.EntityName = newName;
                    tagsDict[newName] = renamed;
                }
            }

            //clear caches
            tagsCache.ClearCacheItem();
            // Both the per-object tag arrays and the cached TagList rows are dropped, since any
            // object might carry the old name.
            tagsCache.Clean();
            DynamicORM.GetCache(typeof(TagList)).RemoveAll();

            // Queued for the current time and run in the background, so this method returns before
            // the objects' all_tags_data is rewritten.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new UpdateTagJob(newName));

            

        }

        /// <summary>
        /// Background job holding the new tag name; each job gets its own sequential id at
        /// construction.
        /// </summary>
        class UpdateTagJob : IThreadJob
        {
            string tagname;
            public UpdateTagJob(string tagname)
            {
                this.tagname = tagname;
            }

            private string _id = SequentialGuid.NewGuid().ToString();
            public string Id
            {
                get
                {
                    return _id;
                }

                private set
                {
                    _id = value;
                }
            }
            /// <summary>
            /// Uses its own ORM instance and refreshes every object that has a tag_data row with
            /// this name.
            /// </summary>
            public void Run()
            {

                ORM<TagData> tagDataORM = new ORM<TagData>();
                foreach (TagData tagData in tagDataORM.Fetch(new FieldWhereCondition("tag", QueryMatchType.Equals, tagname)))
                {
                    UpdateTagsOnObject(tagData.ObjectId, tagData.ObjectType);
                }
                
            }
        }




        /// <summary>
        /// An unknown name returns quietly; otherwise the TagList row, the dictionary entry and all
        /// tag_data rows under the name are removed and a Deleted event is sent, all while holding
        /// the lock.
        /// </summary>
        public void DeleteTag(AbstractUserContext userContext, string tag)
        {

            EnsureTagsDictionary();
            lock (lockObject)
            {
                tagsDict.TryGetValue(tag, out TagList obj);
                if (obj == null)
                {
                    return;
                }

                tagListORM.Delete(obj);
                tagsDict.Remove(tag);

                tagDataORM.Delete(new FieldWhereCondition("tag", QueryMatchType.Equals, tag));

                SendTagEvent(new TagEvent(tag, TagEventType.Deleted));
            }

            // The whole per-object cache is cleared because any number of objects may have carried
            // the deleted tag.
            tagsCache.RemoveAll();
        }

        // New api added for tags feature on object details
        public void AddTagNote(AbstractUserContext userContext, string tagName, string note, string entityId)
        {
            // An empty entity id does nothing; the row is matched by tag and object id only,
            // without the type, and a missing row throws EntityNotFoundException.
            if (string.IsNullOrEmpty(entityId))
            {
                return;
            }

            TagData tagData = tagDataORM.Fetch(new WhereCondition[] { new FieldWhereCondition("tag", QueryMatchType.Equals, tagName), new FieldWhereCondition("object_id", QueryMatchType.Equals, entityId) { FieldConverter = new KeyFieldConverter() } }, false, false).FirstOrDefault();
            if (tagData == null)
            {
                throw new EntityNotFoundException($"Tag Data for \"{tagName}\" was not found");
            }

            tagData.TagNote = note;
            tagDataORM.Store(tagData);
            // Clients are told the entity's tags changed so they reload the note.
            ClientEventsService.SendEvent(ENTITY_TAGS_CHANGED_EVENT, new EntityTagChangedEvent(entityId));
        }

        public string GetNoteForTag(AbstractUserContext userContext, string tagName, string entityId)
        {
            // An empty entity id returns an empty string rather than throwing; a missing row
            // throws like AddTagNote.
            if (string.IsNullOrEmpty(entityId))
            {
                return string.Empty;
            }

            TagData tagData = tagDataORM.Fetch(new WhereCondition[] { new FieldWhereCondition("tag", QueryMatchType.Equals, tagName), new FieldWhereCondition("object_id", QueryMatchType.Equals, entityId) { FieldConverter = new KeyFieldConverter() } }, false, false).FirstOrDefault();
            if (tagData == null)
            {
                throw new EntityNotFoundException($"Tag Data for \"{tagName}\" was not found");
            }

           return tagData.TagNote;
        }

        /// <summary>
        /// Same lookup as AddTagNote; the note is set to null and stored, with no client event
        /// sent.
        /// </summary>
        public void DeleteTagNote(AbstractUserContext userContext, string tagName, string entityId)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                return;
            }

            TagData tagData = tagDataORM.Fetch(new WhereCondition[] { new FieldWhereCondition("tag", QueryMatchType.Equals, tagName), new FieldWhereCondition("object_id", QueryMatchType.Equals, entityId) { FieldConverter = new KeyFieldConverter() } }, false, false).FirstOrDefault();
            if (tagData == null)
            {
                throw new EntityNotFoundException($"Tag Data for \"{tagName}\" was not found");
            }

            tagData.TagNote = null;
            tagDataORM.Store(tagData);
        }

        /// <summary>
        /// Returns full TagData rows from the same per-type entity cache that GetTagsForEntity
        /// uses, bypassing tagsCache; an empty id throws ArgumentNullException.
        /// </summary>
        public TagData[] GetTagsByObjectID(AbstractUserContext userContext, string entityID, string entityTypeName)
        {
            if (string.IsNullOrEmpty(entityID))
            {
                throw new ArgumentNullException(nameof(entityID));
            }
            return
                EntityCache<TagData>.GetCache("TagData" + entityTypeName, td => td.ObjectType == entityTypeName,
                        new WhereCondition[]
                            {new FieldWhereCondition("type_name", QueryMatchType.Equals, entityTypeName)})
                    .FindAll(td => td.ObjectId == entityID);
        }

        /// <summary>
        /// One wrapper per id in input order; a null array gives an empty result, while any empty
        /// id in it throws from GetTagsByObjectID.
        /// </summary>
        public TagDataWrapper[] GetTagsByObjectIDs(AbstractUserContext userContext, string[] entityIDs, string entityTypeName)
        {
            List<TagDataWrapper> wrappers = new List<TagDataWrapper>();
            foreach (string entityID in entityIDs ?? new string[]{})
            {
                TagDataWrapper wrapper = new TagDataWrapper();
                wrapper.EntityId = entityID;
                wrapper.TagDatas = GetTagsByObjectID(userContext, entityID, entityTypeName);
                wrappers.Add(wrapper);
            }

            return wrappers.ToArray();
        }

        /// <summary>
        /// Stores the row and drops that object's cached tag array so the next GetTags read
        /// rebuilds it.
        /// </summary>
        public void SaveTagData(AbstractUserContext userContext, TagData tagData)
        {
            tagDataORM.Store(tagData);
            tagsCache.Remove(GetCacheKey(tagData.ObjectType, tagData.ObjectId));

        }

        /// <summary>
        /// Checks the TagList entity cache, not tagsDict; a null or empty name throws.
        /// </summary>
        public bool CheckTagExists(AbstractUserContext userContext, string tag)
        {
            if (string.IsNullOrEmpty(tag))
            {
                throw new ArgumentNullException(nameof(tag));
            }

            return EntityCache<TagList>.GetCache().AllEntities.Any(t => t.EntityName == tag);
        }

        /// <summary>
        /// Adds the name to the tag list only when it is missing, so repeated calls are harmless;
        /// no client event is sent.
        /// </summary>
        public void AddTagList(AbstractUserContext userContext, string tag)
        {
            EnsureTagsDictionary();
            lock (lockObject)
            {
                if (!tagsDict.ContainsKey(tag))
                {
                    TagList tagList = new TagList {ID = SequentialGuid.NewGuid().ToString(), EntityName = tag};
                    tagListORM.Store(tagList);
                    tagsDict[tag] = tagList;
                }
            }
        }

        /// <summary>
        /// Treats rows as equal when both object id and type match; the hash uses the id, or the
        /// type when the id is null, so equal rows always hash alike.
        /// </summary>
        class ObjectComparer : IEqualityComparer<TagData>
        {

            public bool Equals(TagData x, TagData y)
            {
                return x.ObjectId == y.ObjectId && x.ObjectType == y.ObjectType;
            }

            public int GetHashCode(TagData obj)
            {
                return (obj.ObjectId ?? obj.ObjectType ?? "").GetHashCode();
            }
        }

        /// <summary>
        /// Makes sure the tags folder with a fixed id exists under the common data elements folder,
        /// moving it there if it is still under the administration folder. When the tag list is
        /// empty, it is then filled with one CreateTag call for each distinct tag in tag_data, each
        /// sending an Added event.
        /// </summary>
        public void Initialize()
        {

            AbstractUserContext userContext = UserContextHolder.GetCurrent();

            ORM<Folder.Folder> orm = new ORM<Folder.Folder>();
            // The same fixed id is passed to CreateSubFolder below, so later starts find the
            // folder instead of creating another.
            Folder.Folder tagsFolder = orm.Fetch("4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4");
            if (tagsFolder == null)
            {
                FolderService.Instance.CreateSubFolder(userContext, "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", "Tags", typeof(TagsFolderBehavior).FullName, "COMMON DATA ELEMENTS FOLDER");
            }
            else if (tagsFolder.EntityFolderID == "ADMINISTRATION FOLDER")
            {
                //if the folder exists, update the default category (if it wasn't changed to something else)
                tagsFolder.EntityFolderID = "COMMON DATA ELEMENTS FOLDER";
                orm.Store(tagsFolder);
            }
            

            //if there's no tags list, import the tags from the tag_data collections
            EnsureTagsDictionary();
            // Seeding runs only while the list is empty; once any TagList exists, later starts
            // skip it.
            if (tagsDict.Count == 0)
            {
                string[] tagData = GetAllTagData(userContext);
                foreach (string tag in tagData)
                {
                    CreateTag(userContext, tag, "", null, null);
                }
            }
        }

        #region Static Methods

        /// <summary>
        /// The channel is the folder id when given, else TAGS_EVENT_ID; with no current user
        /// context the event is sent without an account id.
        /// </summary>
        private static void SendTagEvent(IPlatformEvent message, string folderId = null)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            if (userContext == null)
            {
                ClientEventsService.SendEvent(folderId ?? TAGS_EVENT_ID, message);
                return;
            }

           ClientEventsService.SendEvent(userContext.GetAccount().AccountID, folderId ?? TAGS_EVENT_ID, message);

        }

        /// <summary>
        /// Reads the hint text from the tag module settings on each call.
        /// </summary>
        public string GetHintText(AbstractUserContext userContext)
        {
            return ModuleSettingsAccessor<TagSettings>.GetSettings().TagEditorHintText;
        }

        /// <summary>
        /// Reads the source's tags through the cache and adds each to the destination under the
        /// root user context; AddTag skips tags the destination already has, so repeated clones add
        /// no duplicates.
        /// </summary>
        public static void CloneTags(AbstractEntity sourceEntity, AbstractEntity destEntity)
        {
            string destTypeName = TypeUtilities.GetFullTypeName(destEntity.GetType());
            foreach (string tag in GetTagsForEntity(sourceEntity.GetPrimaryKeyValue(false), TypeUtilities.GetFullTypeName(sourceEntity.GetType())))
            {
                TaggingService.Instance.AddTag(UserContextHolder.GetRootUserContext(), destEntity.GetPrimaryKeyValue(false), destTypeName, TypeUtilities.GetTypeName(destTypeName), tag);
            }
        }

        #endregion
    }
}
