/*
 * Report data source that reads a stored database table definition and exposes its columns as
 * report fields. The definition is fetched lazily by tableId through the ORM and cached. Apply
 * writes it into a select statement as the primary table with all its columns, but FilterApplies
 * allows that only while the statement has no primary table. ReportFields, ToString and Equals
 * read the same resolved definition, so an unresolvable id makes Apply do nothing, ReportFields
 * empty and ToString fall back to the base.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    [Writable]
    public class IntegratedDataSource : BaseIntegratedDataSource, ISpecifiedCategoryReportFilter
    {
        DatabaseTableDefinition table;
        string tableId;

        public IntegratedDataSource()
            : base()
        {
        }

        /// <summary>
        /// Keeps the passed definition so no fetch is needed, and copies its id so TableId matches
        /// it.
        /// </summary>
        public IntegratedDataSource(DatabaseTableDefinition table, DatabaseData database)
            : base(database)
        {
            this.table = table;
            this.tableId = table.DefinitionId;
        }

        /// <summary>
        /// Stores only the id; the definition is fetched on first use of Table.
        /// </summary>
        public IntegratedDataSource(string tableId, string databaseId)
            : base(databaseId)
        {
            this.tableId = tableId;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (Table == null)
                return;

            statement.PrimaryTable = new CompositeSelectStatement.TableDefinition(Table.TableName);
            statement.PrimaryTable.SchemaName = Table.SchemaName;

            CompositeSelectStatement.FieldDefinitionCollection fields = statement.PrimaryTable.Fields;
            // Columns are added in the definition's field order.
            foreach (ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition field in Table.Fields)
            {
                fields.Add(new CompositeSelectStatement.FieldDefinition(field.Name, false));
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // True only for a statement with no primary table yet, so this source fills that slot.
            return jSelect.PrimaryTable == null;
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fields = new List<ReportFieldData>();
                if (Table == null)
                    return fields.ToArray();

                foreach (ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions.ParameterDefinition @field in Table.Fields)
                {
                    // Each column's database type name is mapped to a .NET type for the report
                    // field. The display name comes from StringUtils.CapitalizeString, called with
                    // '_' and a space.
                    Type netType = Driver.Driver.ConvertDBTypeToNetType(@field.DBTypeName);

                    ReportFieldData reportField = new ReportFieldData(Table.TableName, @field.Name, StringUtils.CapitalizeString(@field.Name, '_', " "), netType);
                    fields.Add(reportField);
                }
                return fields.ToArray();
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string TableId
        {
            get { return tableId; }
            set { tableId = value; }
        }

        private DatabaseTableDefinition Table
        {
            get
            {
                // A failed fetch leaves table null, so the fetch is tried again on the next
                // access.
                if (table == null)
                {
                    ORM<DatabaseTableDefinition> orm = new ORM<DatabaseTableDefinition>();
                    table = orm.Fetch(tableId);
                }
                return table;
            }
        }

        public string[] Category
        {
            // Groups the source under the fixed "Common" category and then under the database
            // name.
            get { return new string[] { "Common", DatabaseName }; }
        }
		
		public override string ToString()
        {
            if (Table != null)
            {
                return StringUtils.SplitCamelCaseString(Table.EntityName);
            }
            return base.ToString();
        }

        /// <summary>
        /// Equality compares entity name and folder, not table id. Both sides' Table must resolve,
        /// or this returns false.
        /// </summary>
        public override bool Equals(object b)
        {
            IntegratedDataSource rF = b as IntegratedDataSource;
            return rF != null && Table != null && rF.Table != null && object.Equals(Table.EntityName, rF.Table.EntityName) && object.Equals(Table.EntityFolderID, rF.Table.EntityFolderID);
        }
    }
}
