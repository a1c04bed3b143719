using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// The common data of flows and rules that run for an entity (entity actions, validations,
    /// before/after save flows, folder behaviour flows): the id of the entity as the first input
    /// ("EntityID") and the entity itself ("Entity"); folders are also passed as "Folder".
    /// </summary>
    public static class ExtensionHelper
    {
        public const string ENTITY_ID_DATA_NAME = "EntityID";
        public const string ENTITY_DATA_NAME = "Entity";
        public const string FOLDER_DATA_NAME = "Folder";

        /// <summary>
        /// The declared inputs with the entity inputs added where missing: "EntityID" (a string)
        /// becomes the first input, because the behaviours read the id from the first data name,
        /// and "Entity" of the entity type is appended. Inputs already declared keep their place
        /// and order.
        /// </summary>
        public static DataDescription[] ProcessInputsForEntity(Type entityType, DataDescription[] inputData)
        {
            List<DataDescription> inputs = new List<DataDescription>(inputData ?? new DataDescription[0]);
            if (!inputs.Any(i => i != null && i.Name == ENTITY_ID_DATA_NAME))
            {
                inputs.Insert(0, new DataDescription(typeof(string), ENTITY_ID_DATA_NAME));
            }
            if (entityType != null && !inputs.Any(i => i != null && i.Name == ENTITY_DATA_NAME))
            {
                inputs.Add(new DataDescription(entityType, ENTITY_DATA_NAME));
            }
            return inputs.ToArray();
        }

        /// <summary>
        /// Completes the input values of an entity flow: with only the id given (as the first
        /// input) the entity is fetched from storage; with only the entity given its primary key
        /// is filled in as the id.
        /// </summary>
        public static void ProcessInputForEntity(Type entityType, FlowStateData data)
        {
            if (data == null)
            {
                return;
            }

            object entity = data.ContainsValue(ENTITY_DATA_NAME) ? data[ENTITY_DATA_NAME] : null;
            string id = GetEntityId(data);

            if (entity == null && !string.IsNullOrEmpty(id) && entityType != null)
            {
                entity = FetchEntity(entityType, id);
                if (entity == null)
                {
                    throw new LoggedException(string.Format("No {0} with id {1} was found", entityType.Name, id));
                }
                data[ENTITY_DATA_NAME] = entity;
            }

            if (string.IsNullOrEmpty(id) && entity is IORMEntity ormEntity)
            {
                data[ENTITY_ID_DATA_NAME] = ormEntity.GetPrimaryKeyValue(false);
            }

            if (entity is Folder folder && !data.ContainsValue(FOLDER_DATA_NAME))
            {
                data[FOLDER_DATA_NAME] = folder;
            }
        }

        /// <summary>
        /// Puts an entity into the data a flow's enable rules and the flow itself run on: its id
        /// (the given id, else the entity's primary key), the entity and, for folders, the folder.
        /// With no entity but an id, the entity is fetched.
        /// </summary>
        public static void ProcessDataForEntity(Type entityType, FlowStateData data, string entityId, object entity)
        {
            if (data == null)
            {
                return;
            }

            if (entity == null && !string.IsNullOrEmpty(entityId) && entityType != null)
            {
                entity = FetchEntity(entityType, entityId);
            }

            if (string.IsNullOrEmpty(entityId) && entity is IORMEntity ormEntity)
            {
                entityId = ormEntity.GetPrimaryKeyValue(false);
            }

            data[ENTITY_ID_DATA_NAME] = entityId;
            data[ENTITY_DATA_NAME] = entity;
            if (entity is Folder folder)
            {
                data[FOLDER_DATA_NAME] = folder;
            }
        }

        private static string GetEntityId(FlowStateData data)
        {
            if (data.ContainsValue(ENTITY_ID_DATA_NAME))
            {
                return data[ENTITY_ID_DATA_NAME] as string;
            }
            string[] names = data.DataNames;
            if (names != null && names.Length > 0)
            {
                return data[names[0]] as string;
            }
            return null;
        }

        private static object FetchEntity(Type entityType, string id)
        {
            if (typeof(Folder).IsAssignableFrom(entityType))
            {
                return new ORM<Folder>().Fetch(id);
            }
            if (typeof(IORMEntity).IsAssignableFrom(entityType))
            {
                return new DynamicORM().Fetch(entityType, id, false, false);
            }
            return null;
        }
    }
}
