/*
 * Moves folder entities between the relational database and the document store. MoveEntityToMongo
 * copies an entity's descriptive fields and its ObjectGraphSerializer form into a MongoEntityData
 * record keyed by the entity's primary key, writes it, and only then deletes the database row.
 * MoveArchivedDataToMongo applies that to every archived entity of a folder.
 * SaveArchivedDataFromMongo reverses it record by record, storing the deserialized entity before
 * deleting its record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Data.MongoDataAccess
{
    /// <summary>
    /// Moves folder entities out of the database into the document store (one MongoEntityData
    /// record per entity, holding its descriptive fields and its serialized data) and back.
    /// </summary>
    [AutoRegisterService("MongoHelperService", typeof(IMongoHelperService))]
    public class MongoHelperService : AuthenticatedService, IMongoHelperService
    {
        private static Log log = new Log("Mongo");

        public static IMongoHelperService Instance
        {
            get
            {
                // Resolves the registered implementation through ServicesHolder, passing a factory
                // that builds this class.
                return ServicesHolder.GetService<IMongoHelperService>(() => new MongoHelperService());
            }
        }

        /// <summary>
        /// Stores the entity in the document store, replacing an earlier copy, and then deletes it
        /// from the database.
        /// </summary>
        public void MoveEntityToMongo(AbstractUserContext userContext, AbstractFolderEntity entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");

            // The same key becomes both ID and Id of the record, and is the id used to find an
            // earlier copy and to delete the row.
            string id = entity.GetPrimaryKeyValue(false);
            Type type = entity.GetType();
            // TableName is null when the type has no ORMEntity attribute; TypeName keeps the full
            // type name and ShortTypeName the bare one.
            MongoEntityData data = new MongoEntityData()
            {
                ID = id,
                Id = id,
                AllTagsData = entity.AllTagsData,
                EntityName = entity.EntityName,
                EntityDescription = entity.EntityDescription,
                CreatedOnDate = entity.CreatedOnDate,
                ModifiedDate = entity.ModifiedDate,
                CreatedBy = entity.CreatedBy,
                ModifiedBy = entity.ModifiedBy,
                State = entity.State,
                Archived = entity.Archived,
                Hidden = entity.Hidden,
                AdministratorViewOnly = entity.AdministratorViewOnly,
                EntityFolderID = entity.EntityFolderID,
                ShortTypeName = type.Name,
                TypeName = type.FullName,
                TableName = ORMEntityAttribute.Of(type)?.GetTableName(type),
                EntityData = ObjectGraphSerializer.Serialize(entity)
            };

            using (MongoHelper helper = new MongoHelper())
            {
                // An existing record with this id is updated, otherwise one is added, so moving an
                // entity again replaces its copy.
                if (helper.GetById<MongoEntityData>(id) != null)
                    helper.Update(data);
                else
                    helper.Add(data);
            }

            // The row is deleted only after the document write returns, so a failing write leaves
            // the entity in the database.
            new DynamicORM().Delete(type, id);
            log.Debug("entity {0} of type {1} moved to the document store", id, type.FullName);
        }

        /// <summary>
        /// Moves every archived entity of the folder to the document store.
        /// </summary>
        public void MoveArchivedDataToMongo(AbstractUserContext userContext, string folderId)
        {
            // Fetches the headers whose entity_folder_id equals the folder and whose archived
            // column is true.
            EntityHeaderData[] headers = new DynamicORM().Fetch(typeof(EntityHeaderData), new WhereCondition[]
                {
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId),
                    new FieldWhereCondition("archived", QueryMatchType.Equals, true)
                }, false, false, false) as EntityHeaderData[];

            // A null result counts as no entities.
            foreach (EntityHeaderData header in headers ?? new EntityHeaderData[0])
            {
                // Each header loads its full entity; entities that are not folder entities are
                // skipped.
                AbstractFolderEntity entity = header.GetEntity() as AbstractFolderEntity;
                if (entity != null)
                    MoveEntityToMongo(userContext, entity);
            }
        }

        /// <summary>
        /// Stores the folder's entities from the document store in the database again and removes
        /// them from the document store.
        /// </summary>
        public void SaveArchivedDataFromMongo(AbstractUserContext userContext, string folderId)
        {
            using (MongoHelper helper = new MongoHelper())
            {
                // Records are selected by EntityFolderID, and the list is read fully before any
                // record is deleted inside the loop.
                List<MongoEntityData> stored = helper.Find(Builders<MongoEntityData>.Filter.Eq(d => d.EntityFolderID, folderId)).ToList();
                foreach (MongoEntityData data in stored)
                {
                    // Records whose data does not deserialize to an ORM entity are logged and left
                    // in the store.
                    IORMEntity entity = ObjectGraphSerializer.Deserialize(data.EntityData) as IORMEntity;
                    if (entity == null)
                    {
                        log.Warn("stored data of entity {0} ({1}) could not be read", data.ID, data.TypeName);
                        continue;
                    }
                    // The entity is stored before its record is deleted, so a failing store keeps
                    // the record.
                    new DynamicORM().Store(entity);
                    helper.Delete<MongoEntityData>(data.ID);
                }
            }
        }

        public MongoEntityData[] GetAllMongoEntityData(AbstractUserContext userContext)
        {
            using (MongoHelper helper = new MongoHelper())
            {
                // The results are read fully before the helper is disposed.
                return helper.FindAll<MongoEntityData>().ToList().ToArray();
            }
        }
    }
}
