/*
 * Builds the base select for an assignment report, together with the email address and id of each
 * assigned account. Apply makes the assignment table the primary table and right-joins the
 * assignment cross-reference subquery onto it by assignment id. It then left-joins the account
 * table through the cross-reference account id. Finally it adds every ORM-mapped Assignment column
 * and the two account columns to the selected fields. ReportFields advertises the same two account
 * columns alongside the base fields, so a report can pick them.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.Properties.Attributes;
using System;
using TorveNor.Design.Report;
using TorveNor.Utilities.Data;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignmentDataSource : BaseORMReportSource<Assignment>
    {

        private const string XREF_TABLE = AssignmentSQLHelper.XREF_TABLE;
        private const string ACCOUNT_TABLE = "entity_account";
        private const string ACCOUNT_FIELD = "email_address";

        private const string XREF_FIELD = AssignmentSQLHelper.ASSIGNMENT_ID_FIELD;
        private const string ACCOUNT_ID = "account_id";

        public AssignmentDataSource()
            : base()
        {
            // Set in the constructor, so every instance starts with actions exposed.
            ExposeActions = true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {

            CompositeSelectStatement.TableDefinition jTable = new CompositeSelectStatement.TableDefinition(this.TableName);
            // Any primary table already on the statement is replaced, and later steps look tables
            // up by name, so this assignment has to come first.
            statement.PrimaryTable = jTable;

            string xrefField = string.Format("{0}.{1}", this.TableName, XREF_FIELD);
            string tableField = string.Format("{0}.{1}", XREF_TABLE, XREF_FIELD);
            CompositeSelectStatement.TableDefinition jTable2 = new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), XREF_TABLE){IsSubQuery = true};
            // With AllFields off, only fields added explicitly are selected from the subquery;
            // none are added here, so it serves only as a bridge for the joins.
            jTable2.AllFields = false;
            // The right join keeps every cross-reference row, even when no assignment row matches
            // it.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.RightJoin, jTable2, new AndWhereSet(new FieldToFieldWhereCondition(xrefField, tableField, QueryMatchType.Equals))));


            string accountField = string.Format("{0}.{1}", XREF_TABLE, ACCOUNT_ID);
            string xrefAccountTableField = string.Format("{0}.{1}", ACCOUNT_TABLE, ACCOUNT_ID);
            // The left join keeps rows whose account id finds no account; their email and id
            // columns come back null.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE), new AndWhereSet(new FieldToFieldWhereCondition(accountField, xrefAccountTableField, QueryMatchType.Equals))));

            AddFieldList(typeof(Assignment), statement);
            // This lookup depends on the account join added just above; it has to stay after that
            // join.
            CompositeSelectStatement.TableDefinition accountTable = statement.GetTableDefinition(ACCOUNT_TABLE);
            CompositeSelectStatement.FieldDefinitionCollection accountTableFields = accountTable.Fields;
            accountTableFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_FIELD, false));
            accountTableFields.Add(new CompositeSelectStatement.FieldDefinition(ACCOUNT_ID, false));
        }

        private void AddFieldList(Type tableType, CompositeSelectStatement jSelect)
        {
            // The table is resolved by the name the ORM entity attribute gives the type, and one
            // field is added for each data member that has an ORM field attribute; members without
            // one are skipped.
            string tableName = ORMEntityAttribute.Of(tableType).GetTableName(tableType);
            CompositeSelectStatement.TableDefinition table = jSelect.GetTableDefinition(tableName);
            CompositeSelectStatement.FieldDefinitionCollection fields = table.Fields;
            foreach (DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(tableType, false, false, false))
            {
                ORMFieldAttribute orm = ORMFieldAttribute.Of(dma);
                if (orm != null)
                {
                    fields.Add(new CompositeSelectStatement.FieldDefinition(orm.GetFieldName(dma), false));
                }
            }
        }
        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get {
                List<ReportFieldData> retval = new List<ReportFieldData>();
                // Base fields come first, then the two account columns, keyed by the account table
                // so they resolve against the joined account table.
                retval.AddRange(base.ReportFields);
                retval.Add(
                    new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_FIELD, StringUtils.CapitalizeString(ACCOUNT_FIELD, '_', " "), typeof(String))
                );
                retval.Add(
                    new ReportFieldData(ACCOUNT_TABLE, ACCOUNT_ID, StringUtils.CapitalizeString(ACCOUNT_ID, '_', " "), typeof(String))
                );
                return retval.ToArray();
            }
        }
    }
}
