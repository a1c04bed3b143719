/*
 * Builds a person report over account records by selecting a fixed set of name and title columns
 * straight from the entity_account table. Apply sets entity_account as the primary table and
 * attaches five field definitions to it. ReportFields describes the same five columns to the
 * report layer, each with a readable caption and the string type. When a column is added or
 * removed, both lists have to be changed together.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using StringUtils = TorveNor.StringUtils;

namespace TorveNor.Services.Core.ReportService.PersonFilters
{
    [Writable]
    public class PersonDataSource : BaseORMReportSource<Account>
    {
        private const string ACCOUNT_TABLE = "entity_account";
        private const string FIRST_NAME = "first_name";
        private const string MIDDLE_INITIAL = "middle_initial";
        private const string LAST_NAME = "last_name";
        private const string JOB_TITLE = "job_title";
        private const string ACCOUNT_ID = "account_id";

        public PersonDataSource()
        {
            ExposeActions = true;
        }
        
        public override void Apply(CompositeSelectStatement statement)
        {
            CompositeSelectStatement.TableDefinition table = new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE);
            // Assigning PrimaryTable overwrites whatever table the statement held. base.Apply is
            // not called, so this method alone decides the table and its fields.
            statement.PrimaryTable = table;
            AddFieldList(statement);
        }

        private void AddFieldList(CompositeSelectStatement jSelect)
        {
            // The table definition is looked up from the statement by name, so AddFieldList
            // depends on Apply having set the primary table first.
            CompositeSelectStatement.FieldDefinitionCollection fieldCollection = new CompositeSelectStatement.FieldDefinitionCollection(jSelect.GetTableDefinition(ACCOUNT_TABLE));
            fieldCollection.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_ID, true));
            fieldCollection.Add(new CompositeSelectStatement.FieldDefinition(FIRST_NAME, true));
            fieldCollection.Add(new CompositeSelectStatement.FieldDefinition(MIDDLE_INITIAL, true));
            fieldCollection.Add(new CompositeSelectStatement.FieldDefinition(LAST_NAME, true));
            fieldCollection.Add(new CompositeSelectStatement.FieldDefinition(JOB_TITLE, true));
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> reportFields = new List<ReportFieldData>();
                // Each caption comes from CapitalizeString, which is given the column name, the
                // '_' separator and a space to join the parts.
                reportFields.Add(new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_ID, StringUtils.CapitalizeString(ACCOUNT_ID, '_', " "), typeof(string)));
                reportFields.Add(new ReportFieldData(ACCOUNT_TABLE, FIRST_NAME, StringUtils.CapitalizeString(FIRST_NAME, '_', " "), typeof(string)));
                reportFields.Add(new ReportFieldData(ACCOUNT_TABLE, MIDDLE_INITIAL, StringUtils.CapitalizeString(MIDDLE_INITIAL, '_', " "), typeof(string)));
                reportFields.Add(new ReportFieldData(ACCOUNT_TABLE, LAST_NAME, StringUtils.CapitalizeString(LAST_NAME, '_', " "), typeof(string)));
                reportFields.Add(new ReportFieldData(ACCOUNT_TABLE, JOB_TITLE, StringUtils.CapitalizeString(JOB_TITLE, '_', " "), typeof(string)));
                return reportFields.ToArray();
            }
        }
    }
}
