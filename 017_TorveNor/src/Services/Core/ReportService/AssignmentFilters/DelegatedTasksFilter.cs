/*
 * Restricts an assignment report to assignments linked to accounts that the current user can
 * impersonate. Apply inner-joins the assignment cross-reference subquery when it is not already in
 * the statement. It then fetches the impersonable account ids for the current user context and
 * adds an IN-list condition on the cross-reference account id column. The aliases at the top name
 * only the ORM types used here.
 */
using CompositeSelectStatement = TorveNor.Data.ORMapper.CompositeSelectStatement;
using WhereCondition = TorveNor.Data.ORMapper.WhereCondition;
using FieldToFieldWhereCondition = TorveNor.Data.ORMapper.FieldToFieldWhereCondition;
using QueryMatchType = TorveNor.Data.ORMapper.QueryMatchType;
using AndWhereSet = TorveNor.Data.ORMapper.AndWhereSet;
using FieldInListCondition = TorveNor.Data.ORMapper.FieldInListCondition;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class DelegatedTasksFilter : BaseORMReportFilter<Assignment>
    {
        private const string XREF_TABLE = "account_assignment_xref";
        private const string ASSIGNMENT_ID = "assignment_id";
        private const string ACCOUNT_ID = "account_id";

        public DelegatedTasksFilter()
        {
           
        }

        public override void Apply(CompositeSelectStatement statement)
        {

            // An existing join under the same alias is reused, so filters that already joined the
            // cross-reference don't cause a duplicate join.
            if (!statement.JoinExists(XREF_TABLE))
            {
                string tableField = string.Format("{0}.{1}", TableName, ASSIGNMENT_ID);
                string xrefField = string.Format("{0}.{1}", XREF_TABLE, ASSIGNMENT_ID);

                WhereCondition assignMentCondition = new FieldToFieldWhereCondition(tableField, xrefField, QueryMatchType.Equals);

                statement.JoinList.Add(
                    new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.InnerJoin,
                        new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), XREF_TABLE) {IsSubQuery = true},
                    new AndWhereSet(assignMentCondition)));
            }

            // The ids are looked up each time Apply runs, for whichever user context is current at
            // that moment.
            EntityIdentifier[] ids = AccountService.Instance.GetAccountIdsICanImpersonate(UserContextHolder.GetCurrent());
            FieldInListCondition accountCondition = new FieldInListCondition(string.Format("{0}.{1}", XREF_TABLE, ACCOUNT_ID));
            if (ids != null && ids.Length > 0)
            {
                IEnumerable<string> userIds = ids.Select(t => t.Id);
                accountCondition.Values.AddRange(userIds.ToArray());
            }
            else
            {
                // With no ids, a single empty string goes into the list, so the IN condition still
                // carries one value instead of an empty list.
                accountCondition.Values.Add(string.Empty);
            }
            statement.WhereConditions.WhereConditions.Add(accountCondition);
        }
    }
}
