/*
 * Builds the element registration report query. The registration table becomes the primary table,
 * and the folder table is inner-joined under a fixed alias to bring in the parent folder's name.
 * Every ORM-mapped column of the registration type is then selected. ReportFields lists the joined
 * column beside the base fields, and its alias and column name must match those used in Apply for
 * the field to resolve.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Services.Core.ReportService.ElementRegistrationFilters
{
    [Writable]
    public class ElementRegistrationDataSource : BaseORMReportSource<ElementRegistration>
    {
        /// <summary>
        /// Alias of the joined folder table; it qualifies the join condition and is the table name
        /// under which the parent folder column is reported.
        /// </summary>
        private const string EXTENTION_ALIAS = "EXT_TABLE";
        private const string ENTITY_FOLDER_ID = "entity_folder_id";
        private const string FOLDER_ID = "folder_id";
        private string extensionTableName;

        public ElementRegistrationDataSource() : base()
        {
            this.ExposeActions = true;
        }

        /// <summary>
        /// Resolved lazily from the ORM attributes on Folder; a null or empty cached value triggers
        /// the lookup again, so only a non-empty name is reused.
        /// </summary>
        private string ExtensionTableName
        {
            get
            {
                if (string.IsNullOrEmpty(extensionTableName))
                {
                    ORMEntityAttribute entityAttributes = ORMEntityAttribute.Of(typeof(Folder));
                    extensionTableName = entityAttributes.GetTableName(typeof(Folder));
                }
                return extensionTableName;
            }
        }

        /// <summary>
        /// Replaces any primary table already on the statement before the join and field list are
        /// added.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            CompositeSelectStatement.TableDefinition baseTable = new CompositeSelectStatement.TableDefinition(TableName);
            statement.PrimaryTable = baseTable;

            // Skips the join when the folder table is already joined, so applying the source twice
            // adds no duplicate join or alias.
            if (!statement.JoinExists(ExtensionTableName))
            {
                // For a registration table R the join matches R.entity_folder_id against
                // EXT_TABLE.folder_id; the join is inner, so registrations with no matching folder
                // row drop out of the results.
                string folderIdField = string.Format("{0}.{1}", TableName, ENTITY_FOLDER_ID);
                string joinFolderIdField = string.Format("{0}.{1}", EXTENTION_ALIAS, FOLDER_ID);

                CompositeSelectStatement.TableDefinition joinTable = new CompositeSelectStatement.TableDefinition(ExtensionTableName, EXTENTION_ALIAS);
                joinTable.AllFields = false;
                joinTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "parent_folder_name"));
                statement.JoinList.Add(
                    new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.Inner,
                        joinTable,
                        new AndWhereSet(
                            new FieldToFieldWhereCondition(folderIdField, joinFolderIdField, QueryMatchType.Equals)
                            { FieldConverter = new KeyFieldConverter() })
                    )
                );
            }

            // Runs after the primary table is set so that the registration table definition can be
            // found by name and filled in.
            this.AddFieldList(typeof(ElementRegistration), statement);
        }

        private void AddFieldList(Type tableType, CompositeSelectStatement jSelect)
        {
            ORMEntityAttribute tableAttrib = ORMEntityAttribute.Of(tableType);
            string tableName = tableAttrib.GetTableName(tableType);

            CompositeSelectStatement.FieldDefinitionCollection fields = jSelect.GetTableDefinition(tableName).Fields;
            // Accessors without an ORM field attribute are skipped; the rest are added by their
            // mapped column name.
            DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(tableType, false, false, false);
            foreach (DataMemberAccessor accessor in accessors)
            {
                ORMFieldAttribute fieldAttrib = ORMFieldAttribute.Of(accessor);
                if (fieldAttrib == null)
                    continue;
                fields.Add(new CompositeSelectStatement.FieldDefinition(fieldAttrib.GetFieldName(accessor), true));
            }
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fields = new List<ReportFieldData>();
                fields.AddRange(base.ReportFields);

                // Reported under the join alias with a label built from the column name, matching
                // the field selected in Apply.
                fields.Add(new ReportFieldData(EXTENTION_ALIAS, "parent_folder_name", StringUtils.CapitalizeString("parent_folder_name", '_', " "), typeof(string)));
                
                return fields.ToArray();
            }
        }
    }
}
