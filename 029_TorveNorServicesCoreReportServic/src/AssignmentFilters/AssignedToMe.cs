/*
 * Restricts an assignment report query to the rows assigned to the current user's account. Apply
 * adds the assignment-account cross-reference subquery as a join named account_assignment_xref
 * unless another filter already added it. It can keep only current assignments, then matches the
 * cross-reference account_id against the caller's account. The ShowOnlyCurrent setting is on by
 * default, is stored with the filter and is read each time Apply runs.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignedToMe : BaseORMReportFilter<Assignment>
    {
        private const string ACCOUNT_ID = "account_id";

        public override void Apply(CompositeSelectStatement statement)
        {
            // The join is skipped when it is already there, so several assignment filters on one
            // statement share one join of this name instead of adding it twice.
            if (!statement.JoinExists("account_assignment_xref"))
            {
                string xrefLeft = string.Format("{0}.{1}", this.TableName, "assignment_id");
                string xrefRight = string.Format("{0}.{1}", "account_assignment_xref", "assignment_id");
                WhereCondition xrefWhereCondition = new FieldToFieldWhereCondition(xrefLeft, xrefRight, QueryMatchType.Equals);
                var xrefJoinDef = new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.Inner,
                    new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), "account_assignment_xref") { IsSubQuery = true },
                    new AndWhereSet(xrefWhereCondition));
                statement.JoinList.Add(xrefJoinDef);
            }
            // Adds is_current = true on the assignment table; when the setting is off, past
            // assignments are kept too.
            if (showOnlyCurrent)
            {
                string isCurrentField = string.Format("{0}.{1}", this.TableName, "is_current");
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(isCurrentField, QueryMatchType.Equals, true));
            }

            // The account is read from the user context on every Apply, so a saved report filters
            // by whoever runs it, not by whoever built it.
            string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;
            string assignToMeField = string.Format("{0}.{1}", "account_assignment_xref", ACCOUNT_ID);

            // The account id is compared through a KeyFieldConverter, the same converter
            // AssignmentToBeJoint sets on its key join.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(assignToMeField, QueryMatchType.Equals, accountId)
            {
                FieldConverter = new KeyFieldConverter()
            });

            // For the guest account a condition comparing 1 with 2 is added as well, which no row
            // can meet, so a guest always gets an empty result.
            if (accountId == Constants.GUEST_ACCOUNT_ID)
            {
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("1", QueryMatchType.Equals, 2));
            }
        }

        #region Properties

        private bool showOnlyCurrent = true;

        /// <summary>
        /// A change notification is raised only when the value actually changes.
        /// </summary>
        [PropertyClassification(new[] { "Settings" }, "Show Only Current Assignments", 1)]
        [WritableValue]
        public bool ShowOnlyCurrent
        {
            get
            {
                return showOnlyCurrent;
            }

            set
            {
                if (showOnlyCurrent != value)
                {
                    showOnlyCurrent = value;
                    OnPropertyChanged("ShowAssignedToMe");
                }
            }
        }
        #endregion
    }
}
