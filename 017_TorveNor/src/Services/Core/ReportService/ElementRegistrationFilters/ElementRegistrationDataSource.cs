/*
 * Builds the report query over ElementRegistration rows and adds the name of each row's folder as
 * an extra column. Apply makes the registration table the primary table. It then inner joins the
 * folder table, aliased EXT_TABLE, and finally adds every mapped registration column. ReportFields
 * lists that extra column as EXT_TABLE.parent_folder_name, so the report can offer it alongside
 * the base fields. The folder table name is resolved from its ORM attribute on first use and then
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;

namespace TorveNor.Services.Core.ReportService.ElementRegistrationFilters
{
    [Writable]
    public class ElementRegistrationDataSource : BaseORMReportSource<ElementRegistration>
    {
        private const string ENTITY_FOLDER_ID = "entity_folder_id";
        private const string FOLDER_ID = "folder_id";
        private const string EXTENTION_ALIAS = "EXT_TABLE";
        /// <summary>
        /// Cache for the folder table name, filled lazily by ExtensionTableName.
        /// </summary>
        private string extensionTableName;

        public ElementRegistrationDataSource()
        {
            this.ExposeActions = true;
        }

        private String ExtensionTableName
        {
            get
            {
                // An empty cached value is treated as not yet resolved, so the lookup runs again
                // on the next read.
                if (String.IsNullOrEmpty(this.extensionTableName))
                {
                    ORMEntityAttribute attribute = ORMEntityAttribute.Of(typeof(Folder));
                    this.extensionTableName = attribute.GetTableName(typeof(Folder));
                }
                return this.extensionTableName;
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            TableDefinition tableDefinition = new TableDefinition(TableName);

            // AddFieldList later finds this table by the ElementRegistration table name, so the
            // primary table must be set before the fields are added.
            statement.PrimaryTable = tableDefinition;
            // The join is added only when the statement has no join on the folder table yet, so
            // calling Apply twice on one statement does not produce a second join.
            if (!statement.JoinExists(this.ExtensionTableName))
            {
                string sPath = string.Format("{0}.{1}", TableName, ENTITY_FOLDER_ID);
                string ePath = string.Format("{0}.{1}", EXTENTION_ALIAS, FOLDER_ID);
                TableDefinition extensionTableJoin = new TableDefinition(this.ExtensionTableName, EXTENTION_ALIAS);
                // Only entity_name is selected from the folder table, returned as
                // parent_folder_name, which is the column ReportFields lists.
                extensionTableJoin.AllFields = false;
                extensionTableJoin.Fields.Add(new FieldDefinition("entity_name", "parent_folder_name"));
                // The condition compares registration.entity_folder_id with EXT_TABLE.folder_id,
                // with KeyFieldConverter applied to the compared fields.
                WhereCondition tableJoinWhereCondition = new FieldToFieldWhereCondition(sPath, ePath, QueryMatchType.Equals)
                {
                    FieldConverter = new KeyFieldConverter()
                };
                // This is an inner join, so registrations whose entity_folder_id matches no folder
                // are left out of the report.
                statement.JoinList.Add(new JoinDefinition(JoinType.InnerJoin, extensionTableJoin, new AndWhereSet(
                    tableJoinWhereCondition)));
            }
            this.AddFieldList(typeof(ElementRegistration), statement);
        }

        /// <summary>
        /// Adds one field for each data member of tableType that carries an ORMFieldAttribute,
        /// using its mapped column name; members without the attribute are skipped.
        /// </summary>
        private void AddFieldList(Type tableType, CompositeSelectStatement jSelect)
        {
            ORMEntityAttribute entityAttribute = ORMEntityAttribute.Of(tableType);
            string entityTableName = entityAttribute.GetTableName(tableType);
            FieldDefinitionCollection fieldDefinitionCollection = jSelect.GetTableDefinition(entityTableName).Fields;

            foreach (DataMemberAccessor dataMemberAccessor in DataUtilities.GetDataMemberAccessorsForClass(tableType, false, false, false))
            {
                ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(dataMemberAccessor);
                if (fieldAttribute != null)
                    fieldDefinitionCollection.Add(new FieldDefinition(fieldAttribute.GetFieldName(dataMemberAccessor), true));
            }
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> result = new List<ReportFieldData>();
                result.AddRange(base.ReportFields);
                // The display name comes from StringUtils.CapitalizeString on the underscored
                // column name, with '_' and a space passed as arguments.
                result.Add(new ReportFieldData(EXTENTION_ALIAS, "parent_folder_name", StringUtils.CapitalizeString("parent_folder_name", '_', " "), typeof(string)));
                return result.ToArray();
            }
        }
    }
}
