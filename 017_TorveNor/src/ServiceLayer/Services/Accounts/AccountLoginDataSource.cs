/*
 * Builds the report query for login history records and adds an instance name column to it. Apply
 * sets the login table as the primary table and left-joins the instance data table on the login's
 * instance_id, unless the statement already has that join. From the joined table it selects only
 * one computed instance_name value, which falls back to the configured default instance name. It
 * then adds every ORM-mapped LoginHistory field to the primary table's field list. ReportFields
 * adds a matching Instance Name entry after the base fields, so reports can show the joined value.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [AutoRegisterReportElement(name: "Account Login", new string[] { "Infrastructure" })]
    public class AccountLoginDataSource : BaseORMReportSource<LoginHistory>
    {
        private const string ENTITY_FOLDER_ID = "entity_folder_id";
        private const string FOLDER_ID = "folder_id";
        private const string INSTANCE_DATA_ALIAS = "INSTANCE_DATA_TABLE";
        private const string INSTANCE_NAME_ALIAS = "instance_name";

        // Holds the cached table name. It stays null until the property is first read, and a null
        // or empty value triggers the lookup again.
        private string instanceDataTableName;
        private string InstanceDataTableName
        {
            get
            {
                // Getting the table name and caching so it can be reused for subsequent queries.
                if (string.IsNullOrEmpty(instanceDataTableName))
                {
                    ORMEntityAttribute instRecordAttr = ORMEntityAttribute.Of(typeof(InstanceData));
                    this.instanceDataTableName = instRecordAttr.GetTableName(typeof(InstanceData));
                }

                return instanceDataTableName;
            }
        }

        public AccountLoginDataSource() : base()
        {
            base.ExposeActions = true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var tableDefinition =
                new CompositeSelectStatement.TableDefinition(this.TableName);
            statement.PrimaryTable = tableDefinition;

            // Apply can run more than once on the same statement, so this check keeps a second
            // copy of the join from being added.
            if (!statement.JoinExists(this.InstanceDataTableName))
            {
                // Join key: the login row's instance_id is matched against entity_id in the
                // aliased instance data table, with KeyFieldConverter applied to the comparison.
                string primFolder = $"{TableName}.instance_id";
                string olFolder = $"{INSTANCE_DATA_ALIAS}.entity_id";

                CompositeSelectStatement.TableDefinition folderTableDef =
                    new CompositeSelectStatement.TableDefinition(this.InstanceDataTableName, INSTANCE_DATA_ALIAS);
                // With AllFields off, the joined table adds only the computed field below to the
                // result, not all of its own columns.
                folderTableDef.AllFields = false;
                // Add extra, "virtual" fields.
                folderTableDef.Fields.Add(new CompositeSelectStatement.FieldDefinition(INSTANCE_NAME_ALIAS, INSTANCE_NAME_ALIAS) { IsExpression = true, ExpressionValue = $"coalesce(INSTANCE_DATA_TABLE.instance_name, '{Settings.GetSettings().DefaultInstanceName}')" });

                // A left join keeps logins that have no instance data row. For those rows the
                // coalesce returns the default instance name, not null.
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin,
                    folderTableDef,
                    new OrWhereSet(
                        new FieldToFieldWhereCondition(primFolder,
                            olFolder, QueryMatchType.Equals)
                        { FieldConverter = new KeyFieldConverter() })
                ));
            }

            // This must come after PrimaryTable is assigned, because AddFieldList looks up that
            // table definition by name in the statement.
            this.AddFieldList(typeof(LoginHistory), statement);
        }

        // Resolves the entity's table name through its ORM attribute and fetches that table's
        // definition from the statement. It then adds one field per data member that has an ORM
        // field attribute and skips members without one, using the mapped field name rather than
        // the property name.
        private void AddFieldList(System.Type tableType, CompositeSelectStatement jSelect)
        {
            string tableName = ORMEntityAttribute.Of(tableType).GetTableName(tableType);
            CompositeSelectStatement.FieldDefinitionCollection entityFields = jSelect.GetTableDefinition(tableName).Fields;

            foreach (DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(tableType, false, false, false))
            {
                ORMFieldAttribute dataRecordField = ORMFieldAttribute.Of(dma);
                if (dataRecordField == null)
                    continue;

                string dataFieldName = dataRecordField.GetFieldName(dma);
                entityFields.Add(new CompositeSelectStatement.FieldDefinition(dataFieldName, true));
            }
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get {
                // Overriding this to add the "Instance Name" field.
                List<ReportFieldData> fields = new List<ReportFieldData>();
                // The base fields come first and Instance Name is appended last. Its table alias
                // matches the join alias used in Apply, so the field resolves to the computed
                // column.
                fields.AddRange(base.ReportFields);

                // Instance Name
                fields.Add(new ReportFieldData(INSTANCE_DATA_ALIAS,
                    INSTANCE_NAME_ALIAS,
                    StringUtils.CapitalizeString(INSTANCE_NAME_ALIAS, '_', " "),
                    typeof(string)));

                return fields.ToArray();
            }
        }
    }
}
