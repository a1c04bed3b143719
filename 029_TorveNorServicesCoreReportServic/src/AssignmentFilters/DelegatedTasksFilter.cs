/*
 * Limits assignment reports to assignments linked to accounts the current user can impersonate.
 * Apply joins a cross-reference subquery under the alias account_assignment_xref and then adds an
 * IN condition on that subquery's account_id column. The account list is fetched from
 * AccountService for the current user context on every call to Apply. When that list is null or
 * empty, a single empty string goes into the IN list so the list is never empty.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class DelegatedTasksFilter : BaseORMReportFilter<Assignment>
    {
        private const string XREF_TABLE = "account_assignment_xref";
        private const string ASSIGNMENT_ID = "assignment_id";
        private const string ACCOUNT_ID = "account_id";

        public override void Apply(CompositeSelectStatement statement)
        {
            // Skipping the join when the alias is already present means another filter that joined
            // the same xref subquery does not cause a duplicate alias.
            if (!statement.JoinExists(XREF_TABLE))
            {
                string assignmentIdSelectField = $"{this.TableName}.{ASSIGNMENT_ID}";
                string assignmentIdXrefField = $"{XREF_TABLE}.{ASSIGNMENT_ID}";

                WhereCondition onCondition = new FieldToFieldWhereCondition(
                    assignmentIdSelectField,
                    assignmentIdXrefField,
                    QueryMatchType.Equals
                );

                // The SQL text from AssignmentSQLHelper is used as a subquery and joined under the
                // XREF_TABLE alias, and the ON condition matches assignment_id on both sides.
                statement.JoinList.Add(
                    new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.Inner,
                        new CompositeSelectStatement.TableDefinition(
                            AssignmentSQLHelper.GetSQLForAssignmentXref(),
                            XREF_TABLE)
                        {
                            IsSubQuery = true
                        },
                        new AndWhereSet(onCondition)
                    )
                );
            }

            EntityIdentifier[] accountIdsICanImpersonate =
                AccountService.Instance.GetAccountIdsICanImpersonate(UserContextHolder.GetCurrent());

            string accountCondField = $"{XREF_TABLE}.{ACCOUNT_ID}";
            FieldInListCondition inListOfIdsCondition = new FieldInListCondition(accountCondField);

            if (accountIdsICanImpersonate != null && accountIdsICanImpersonate.Length > 0)
            {
                // Only the Id of each identifier goes into the IN list.
                var accIdStrings = System.Linq.Enumerable.Select(
                    accountIdsICanImpersonate,
                    t => t.Id
                );
                inListOfIdsCondition.Values.AddRange(System.Linq.Enumerable.ToArray(accIdStrings));
            }
            else
            {
                // Prevent SQL errors in DB engines that require at least 1 parameter in IN (...)
                inListOfIdsCondition.Values.Add(string.Empty);
            }

            // The IN condition is appended to the statement's top-level conditions beside those of
            // other filters.
            statement.WhereConditions.WhereConditions.Add(inListOfIdsCondition);
        }
    }
}
