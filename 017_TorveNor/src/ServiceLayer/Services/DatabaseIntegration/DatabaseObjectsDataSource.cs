/*
 * Supplies entity-header report rows for the database objects tied to one folder, and turns result
 * rows into entity actions. Apply keeps the base select and appends two inner joins. The first is
 * a union of five definition tables, matched to entity_header_data by id. The second is a
 * folder/database subquery filtered by FolderId, so FolderId must be set before Apply runs. A row
 * survives when the object's database_name equals that folder's entity_name, or when the object
 * sits directly in FolderId with no database name. GetEntities and GetKeyFields both use the id
 * and entity_type_name columns, so a row's key matches the action built from it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    [Design.Report.AutoRegisterReportElement("Database Objects", new string[] { "Database Integration" })]
    [Design.ConfigurationStorage.Attributes.Writable]
    class DatabaseObjectsDataSource : BaseORMReportSource<EntityHeaderData>, IFolderAwareFilter
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            // Runs the base setup first, so the joins below are appended to the statement it
            // prepares.
            base.Apply(statement);
            // Despite its name, this is a plain string: each of the five selects yields the same
            // three columns, so UNION ALL can stack them and keeps duplicates.
            String StringBuilder = "select " +
                "definition_id,database_name, entity_folder_id " +
                "from  database_table_definition " + Environment.NewLine;
            StringBuilder += "union all " + Environment.NewLine;
            StringBuilder += "select definition_id, database_name, entity_folder_id " +
                "from database_view_definition " + Environment.NewLine;
            StringBuilder += "union all" + Environment.NewLine;
            StringBuilder += "select definition_id, database_name, entity_folder_id " +
                "from database_procedure_definition " + Environment.NewLine;
            StringBuilder += "union all" + Environment.NewLine;
            StringBuilder += "select definition_id,database_name , entity_folder_id " +
                "from database_query_definition " + Environment.NewLine;
            StringBuilder += "union all" + Environment.NewLine;
            StringBuilder += "select definition_id, database_name, entity_folder_id " +
                "from table_relationship_definition " + Environment.NewLine;
            // The "db_objects" alias is what the join conditions below refer to; IsSubQuery marks
            // the SQL text as a derived table rather than a table name.
            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition(StringBuilder, "db_objects");
            table.IsSubQuery = true;

            // Being an inner join, this drops every header whose id matches no definition in any
            // of the five tables.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                CompositeSelectStatement.JoinType.InnerJoin,
                table,
                new AndWhereSet(
                    new FieldToFieldWhereCondition("db_objects.definition_id", "entity_header_data.id", QueryMatchType.Equals)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                )
            ));
            // Get database Object
            CompositeSelectStatement.TableDefinition dataTable = new CompositeSelectStatement.TableDefinition(string.Format(
                "select folder_id, entity_name  from entity_folder, database_data db where db.entity_id = entity_folder.folder_id and folder_id = '{0}'", FolderId?.Replace("'", "''")),
                "db_data");
            // Doubling single quotes keeps FolderId inside the SQL literal above.
            dataTable.IsSubQuery = true;
            // OrWhereSet: either the object's database name matches the folder's entity name, or
            // the object is filed under FolderId itself and has a null database name.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                CompositeSelectStatement.JoinType.InnerJoin,
                dataTable,
                new OrWhereSet(
                    new FieldToFieldWhereCondition("db_objects.database_name", "db_data.entity_name", QueryMatchType.Equals),
                    new AndWhereSet(
                        new FieldWhereCondition("db_objects.entity_folder_id", QueryMatchType.Equals, FolderId) { FieldConverter = new KeyFieldConverter() },
                        new FieldWhereCondition("db_objects.database_name", QueryMatchType.IsNull, null)
                    )
                )
            ));
        }

        public string FolderId { get; set; }
        private const string ENTITY_TYPE_NAME = "entity_type_name";
        private const string ENTITY_ID_NAME = "id";

        public DatabaseObjectsDataSource()
        {
            // Actions are exposed by default, so GetEntities builds actions unless a caller turns
            // this off.
            this.ExposeActions = true;
        }

        public override EntityReportAction[] GetEntities(DataRow data)
        {
            if (!this.ExposeActions)
            {
                return new EntityReportAction[0];
            }

            DataTable table = data.Table;
            // A result without both key columns yields no action instead of failing on the indexer
            // below.
            if (!table.Columns.Contains(ENTITY_TYPE_NAME) || !table.Columns.Contains(ENTITY_ID_NAME))
            {
                return new EntityReportAction[0];
            }

            // "as string" gives null for any non-string value, such as DBNull, so EntityTypeName
            // may be null.
            String entityTypeName = data[ENTITY_TYPE_NAME] as string;

            return new EntityReportAction[]
            {
                new EntityReportAction()
                {
                    EntityID = data[ENTITY_ID_NAME] as string,
                    EntityTypeName = entityTypeName
                }
            };
        }

        public override string[] GetKeyFields()
        {
            // Same two columns that GetEntities reads, with id first.
            return new string[] { ENTITY_ID_NAME, ENTITY_TYPE_NAME };
        }
    }
}
