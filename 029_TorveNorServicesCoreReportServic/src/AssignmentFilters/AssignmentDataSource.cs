/*
 * Builds the base select for assignment reports, widening each assignment row with the email
 * address and account id of its assigned accounts. Apply makes the assignment table primary and
 * left-joins the cross-reference subquery as account_assignment_xref without selecting its
 * columns. It then left-outer-joins entity_account through account_id and selects every ORM-mapped
 * Assignment column plus the two account columns. ReportFields offers the same two account columns
 * alongside the base fields, so report designers can pick them.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.System;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities.Data;
using System.Collections.Generic;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignmentDataSource : BaseORMReportSource<Assignment>
    {
        private const string XREF_TABLE = "account_assignment_xref";
        private const string ACCOUNT_TABLE = "entity_account";
        private const string ACCOUNT_FIELD = "email_address";
        private const string XREF_FIELD = "assignment_id";
        private const string ACCOUNT_ID = "account_id";

        public AssignmentDataSource() : base()
        {
            this.ExposeActions = true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // Whatever primary table the statement held before is replaced by the assignment
            // table.
            CompositeSelectStatement.TableDefinition primaryTableDefinition = new CompositeSelectStatement.TableDefinition(TableName);
            statement.PrimaryTable = primaryTableDefinition;

            string xrefField = string.Format("{0}.{1}", TableName, XREF_FIELD);
            string tableField = string.Format("{0}.{1}", XREF_TABLE, XREF_FIELD);

            CompositeSelectStatement.TableDefinition xrefTableDef = new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), XREF_TABLE) { IsSubQuery = true };
            // With AllFields off, none of the subquery's columns reach the select list; the
            // subquery only links assignments to accounts.
            xrefTableDef.AllFields = false;
            // The left join keeps assignments that have no cross-reference row, and their account
            // columns come back null. Each cross-reference row yields its own output row, so an
            // assignment with two assigned accounts appears twice.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.Left, xrefTableDef, new AndWhereSet(
                    new FieldToFieldWhereCondition(xrefField, tableField, QueryMatchType.Equals))));

            string xrefAccountField = string.Format("{0}.{1}", XREF_TABLE, ACCOUNT_ID);
            string accountField = string.Format("{0}.{1}", ACCOUNT_TABLE, ACCOUNT_ID);

            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftOuter,
                new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE), new AndWhereSet(
                    new FieldToFieldWhereCondition(xrefAccountField, accountField, QueryMatchType.Equals))));
			
			// Fields are added only once all tables are on the statement, because the lookups here
			// and below fetch table definitions by name.
			AddFieldList(typeof(Assignment), statement);

            // Only these two entity_account columns are selected, matching the two entries that
            // ReportFields appends.
            CompositeSelectStatement.FieldDefinitionCollection tableFields = statement.GetTableDefinition(ACCOUNT_TABLE).Fields;
            tableFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_FIELD, false));
            tableFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_ID, false));
        }

        /// <summary>
        /// Adds each member of tableType that carries an ORMFieldAttribute as a column of that
        /// type's table, named by the attribute. Members without the attribute are skipped. The
        /// table is found through the type's ORMEntityAttribute, not through TableName.
        /// </summary>
        private void AddFieldList(Type tableType, CompositeSelectStatement jSelect)
        {
            ORMEntityAttribute entityAttribute = ORMEntityAttribute.Of(tableType);
            string tableName = entityAttribute.GetTableName(tableType);
            CompositeSelectStatement.FieldDefinitionCollection tableFields = jSelect.GetTableDefinition(tableName).Fields;

            DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(tableType, false, false, false);
            // add all field definitions
            foreach (DataMemberAccessor accessor in accessors)
            {
                ORMFieldAttribute ormField = ORMFieldAttribute.Of(accessor);

                // field
                if (ormField != null)
                {
                    tableFields.Add(new CompositeSelectStatement.FieldDefinition(ormField.GetFieldName(accessor), false));
                }
            }
        }
      
        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> fieldsCollection = new List<ReportFieldData>();
                // The base fields come first and the two account columns are appended after them,
                // so the base fields keep their order.
                fieldsCollection.AddRange(base.ReportFields);
                // Both account columns are typed string, and their labels come from
                // StringUtils.CapitalizeString applied to the column names.
                fieldsCollection.Add(new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_FIELD, StringUtils.CapitalizeString(ACCOUNT_FIELD, '_', " "), typeof(string)));
                fieldsCollection.Add(new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_ID, StringUtils.CapitalizeString(ACCOUNT_ID, '_', " "), typeof(string)));

                return fieldsCollection.ToArray();
            }
        }
    }
}
