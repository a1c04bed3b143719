/*
 * Records entity accesses and reports the most accessed entities in a folder. Each call to
 * AddToPopularEntities stores one new access row, so an entity's popularity is its number of rows.
 * GetPopularEntitiesByType counts those rows with a grouped query and keeps the top ten ids. It
 * then loads their headers in a second fetch and restores the count order. The accessor and the
 * date are filled in by the record itself when it is saved.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Data;
using TorveNor.ServiceLayer.Services.Replay;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.PopularEntities
{
    [AutoRegisterService("PopularEntitiesService", typeof(IPopularEntitiesService))]
    [RegisterUser]
    [RecordReplay]
    [HoldEvents]
    public class PopularEntitiesService : AuthenticatedService, IPopularEntitiesService
    {
        /// <summary>
        /// Only the context and the entity id are checked for null; entityType is stored as given,
        /// and the accessor and date come from the record's BeforeSave.
        /// </summary>
        public void AddToPopularEntities(AbstractUserContext userContext, string entiyId, string entityType)
        {
            if (userContext == null)
                throw new ArgumentNullException("usercontext");
            if (entiyId == null)
                throw new ArgumentNullException("entiyId");
            
            
            PopularEntities popularEntity = new PopularEntities();
            popularEntity.EntityType = entityType;
            popularEntity.EntityId = entiyId;

            ORM<PopularEntities> dm = new ORM<PopularEntities>();
            dm.Store(popularEntity);
        }

        public EntityHeaderData[] GetPopularEntitiesByType(AbstractUserContext userContext, string entityType, string folderId)
        {
            List<EntityHeaderData> entities = new List<EntityHeaderData>();
            DynamicORM dynamicORM = new DynamicORM();
            
            TableDefinition entityHeaderTable = new TableDefinition("entity_header_data")
            {
                AliasName = "ehd"
            };
            entityHeaderTable.Fields.Add(new FieldDefinition("id", true));
            // Counts the joined access rows per header id; IDCount names the result column, while
            // the ordering below repeats the raw expression.
            FieldDefinition count = new FieldDefinition("count(id)", "IDCount", true)
            {
                IsExpression = true
            };
            entityHeaderTable.Fields.Add(count);
            
            
            TableDefinition popularEntitiesTable = new TableDefinition("popular_entities")
            {
                AllFields = false,
                AliasName = "p"
            };

            TableDefinition folderParentXref = new TableDefinition("folder_parent_xref", "fx")
            {
                AllFields = false
            };

            CompositeSelectStatement statement = new CompositeSelectStatement(entityHeaderTable);

            // Only the ten headers with the most accesses are returned.
            statement.Top = 10;
            // The inner join keeps only headers with at least one access row and yields one joined
            // row per access, which is what the count measures.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                                       CompositeSelectStatement.JoinType.InnerJoin,
                                       popularEntitiesTable,
                                       new AndWhereSet(new FieldWhereCondition("ehd.id", 
                                               QueryMatchType.EqualsToOtherField, "p.entity_id") {
                                                   FieldConverter = new KeyFieldConverter()
                                               })));

            WhereCondition folderIdEquals = new FieldWhereCondition("fx.folder_id", QueryMatchType.Equals, folderId);

            WhereCondition childFolderIdEquals = new FieldWhereCondition("fx.child_folder_id", QueryMatchType.Equals, folderId);

            WhereCondition entityFolderEqualsChild = new FieldWhereCondition("ehd.entity_folder_id", 
                QueryMatchType.EqualsToOtherField, "fx.child_folder_id");

            OrWhereSet folderOr = new OrWhereSet(folderIdEquals, childFolderIdEquals);

            // An entity matches when its folder is the child folder of a cross reference row whose
            // parent is folderId, or of a row that names folderId itself as the child, so entities
            // in folderId and in its listed child folders are counted.
            AndWhereSet folderAnd = new AndWhereSet(folderOr, entityFolderEqualsChild);

            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                CompositeSelectStatement.JoinType.InnerJoin,
                folderParentXref,
                folderAnd));

            // A null or empty type adds no filter, so all entity types compete for the ten places.
            if (!string.IsNullOrEmpty(entityType))
            {
                statement.WhereConditions.WhereConditions.Add(
                new FieldWhereCondition("p.entity_type", QueryMatchType.Equals, entityType));
            }
            
            statement.GroupBy = new string[] { string.Format("{0}.{1}", entityHeaderTable.AliasName, "id") };
            
            statement.OrderBy.Add("count(id)", ORMResultOrder.Descending);

            // Excludes logically deleted headers, using the ehd alias given to the header table
            // above.
            statement.WhereConditions.WhereConditions.Add(LogicalDeleteHelper.GetDeletedWhere(entityHeaderTable.AliasName));

            DataSet ds = dynamicORM.RunQuery(statement);
            
            if (ds == null)
                throw new ArgumentNullException("ds");

            List<string> ids = new List<string>();
            if ((ds.Tables != null) && (ds.Tables.Count > 0))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // A null id cell is kept as a null entry in the list.
                    var idValue = row.IsNull("id") ? null : row["id"];
                    string id = (string)idValue;
                    ids.Add(id);
                }
            }
            // The second fetch loads full headers for the top ids; they are then put back into
            // the popularity order.
            if (!ArrayUtilities.IsEmpty(ids.ToArray()))
            {
                // Fetches the header records whose ids are in the top list, converting the keys
                // the same way as the stored entity ids.
                FieldInListCondition cond = new FieldInListCondition("id")
                {
                    FieldConverter = ORMHelper.GetKeyFieldConverter()
                };
                Array.ForEach(ids.ToArray(), (id) => { cond.Values.Add(id); });
                foreach (EntityHeaderData entityHeaderData in dynamicORM.Fetch(typeof(EntityHeaderData), new WhereCondition[] { cond }, false, false, false))
                {
                    // Copies only the header fields that the caller receives.
                    entities.Add(new EntityHeaderData()
                    {
                        Id = entityHeaderData.Id,
                        EntityName = entityHeaderData.EntityName,
                        EntityDescription = entityHeaderData.EntityDescription,
                        ModifiedDate = entityHeaderData.ModifiedDate,
                        ShortTypeName = entityHeaderData.ShortTypeName
                    });
                }
                // Sorts by position in ids, e.g. ids [B, A, C] with fetched order A, B, C gives B,
                // A, C.
                entities.Sort((a, b) => ids.IndexOf(a.Id).CompareTo(ids.IndexOf(b.Id)));
            }
            // Returns an empty array when no access rows match.
            return (entities.ToArray());
        }

        public void Initialize()
        {
            ORM<PopularEntities> dm = new ORM<PopularEntities>();
        }
    }
}
