/*
 * Reports on people as rows of entity_account with five string columns: account_id, first name,
 * middle initial, last name and job title. Apply replaces the statement's primary table with
 * entity_account and then calls AddFieldList. ReportFields describes the same five columns, with
 * display names produced by StringUtils.CapitalizeString from the column names. The constants are
 * shared by Apply, AddFieldList and ReportFields, so a renamed column must be changed only in one
 * place.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;

using System.Collections.Generic;

namespace TorveNor.Services.Core.ReportService.PersonFilters
{
    [Writable]
    public class PersonDataSource : BaseORMReportSource<Account>
    {
        /// <summary>
        /// Table name used both as the primary table in Apply and as the table name of every entry
        /// in ReportFields.
        /// </summary>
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
            // Overwrites any primary table already on the statement. It must happen before
            // AddFieldList, which looks up this table by name.
            var primaryTableDef = new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE);
            statement.PrimaryTable = primaryTableDef;
            AddFieldList(statement);
        }

        /// <summary>
        /// Finds the entity_account definition on the statement and builds a field collection for
        /// it with the five person columns, each created with the flag set to true.
        /// </summary>
        private void AddFieldList(CompositeSelectStatement jSelect)
        {
            var accountFieldList = new CompositeSelectStatement.FieldDefinitionCollection(jSelect.GetTableDefinition(ACCOUNT_TABLE));
            accountFieldList.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_ID, true));
            accountFieldList.Add(new CompositeSelectStatement.FieldDefinition(FIRST_NAME, true));
            accountFieldList.Add(new CompositeSelectStatement.FieldDefinition(MIDDLE_INITIAL, true));
            accountFieldList.Add(new CompositeSelectStatement.FieldDefinition(LAST_NAME, true));
            accountFieldList.Add(new CompositeSelectStatement.FieldDefinition(JOB_TITLE, true));
        }

        /// <summary>
        /// Expression-bodied, so a new array is built on each read. The order of the entries
        /// matches the order in which AddFieldList adds the fields.
        /// </summary>
        public override ReportFieldData[] ReportFields => new List<ReportFieldData>
        {
            new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_ID, StringUtils.CapitalizeString(ACCOUNT_ID, '_', " "), typeof(string)),
            new ReportFieldData(ACCOUNT_TABLE, FIRST_NAME, StringUtils.CapitalizeString(FIRST_NAME, '_', " "), typeof(string)),
            new ReportFieldData(ACCOUNT_TABLE, MIDDLE_INITIAL, StringUtils.CapitalizeString(MIDDLE_INITIAL, '_', " "), typeof(string)),
            new ReportFieldData(ACCOUNT_TABLE, LAST_NAME, StringUtils.CapitalizeString(LAST_NAME, '_', " "), typeof(string)),
            new ReportFieldData(ACCOUNT_TABLE, JOB_TITLE, StringUtils.CapitalizeString(JOB_TITLE, '_', " "), typeof(string))
        }.ToArray();
    }
}
