/*
 * Narrows an assignment report to the assignments of one account. Apply inner-joins the
 * assignment-to-account cross-reference subquery onto the assignment table, unless a join under
 * that alias is already there. It then adds a condition chosen by Type. For Email it also
 * inner-joins the account table and matches its email address against User; for UserId it matches
 * the cross-reference account id against User directly. Type and User are the two settings a
 * report designer edits, and each raises a change notification only when the value actually
 * differs.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using System;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignedToUser : BaseORMReportFilter<Assignment>
    {

        private const string ACCOUNT_ID = "account_id";
        private const string EMAIL = "email_address";
        private const string ACCOUNT_TABLE = "entity_account";

        /// <summary>
        /// Selects which column User is compared against in Apply; see the switch there.
        /// </summary>
        private AccountIdentifierType type; 
        private string user; 

        public override void Apply(CompositeSelectStatement statement)
        {
            string tableField = string.Format("{0}.{1}", TableName, AssignmentSQLHelper.ASSIGNMENT_ID_FIELD);
            string xrefField = string.Format("{0}.{1}", AssignmentSQLHelper.XREF_TABLE, AssignmentSQLHelper.ASSIGNMENT_ID_FIELD);

            WhereCondition assignMentCondition = new FieldToFieldWhereCondition(tableField, xrefField, QueryMatchType.Equals);

            // An existing join under the same alias is reused instead of a second join with that
            // alias being added, so this filter can share the cross-reference with other filters
            // on the same statement.
            if (!statement.JoinExists(AssignmentSQLHelper.XREF_TABLE))
                statement.JoinList.Add(
                    new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.InnerJoin,
                        new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), AssignmentSQLHelper.XREF_TABLE){IsSubQuery = true},
                    new AndWhereSet(assignMentCondition)));

            // Values of Type other than Email and UserId fall through the switch and add no
            // condition, which leaves the result unfiltered by user.
            switch(Type)
            {
                case AccountIdentifierType.Email:
                    string toAccountTableField = string.Format("{0}.{1}", AssignmentSQLHelper.XREF_TABLE, ACCOUNT_ID);
                    string accountTableAccountIdField = string.Format("{0}.{1}", ACCOUNT_TABLE, ACCOUNT_ID);
                    WhereCondition toAccountCondition = new FieldToFieldWhereCondition(toAccountTableField, accountTableAccountIdField, QueryMatchType.Equals);

                    // The account table is needed only to reach the email column; it is joined on
                    // the cross-reference account id and is likewise reused if already joined.
                    if (!statement.JoinExists(ACCOUNT_TABLE))
                        statement.JoinList.Add(
                            new CompositeSelectStatement.JoinDefinition(
                                CompositeSelectStatement.JoinType.InnerJoin,
                                new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE),
                            new AndWhereSet(toAccountCondition)));

                    string emailField = string.Format("{0}.{1}", ACCOUNT_TABLE, EMAIL);
                    // User is added as an equality value as it stands; nothing here skips the
                    // condition when User is null or empty.
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(emailField, QueryMatchType.Equals, this.User));
                    break;

                case AccountIdentifierType.UserId:
                    string accountIdField = string.Format("{0}.{1}", AssignmentSQLHelper.XREF_TABLE, ACCOUNT_ID);
                    // No account join is needed for UserId, because the cross-reference row
                    // already carries the account id.
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(accountIdField, QueryMatchType.Equals, this.User));
                    break;
            }
        }

        [PropertyClassification(new string[] { "Settings" }, "User descriptor", 0)]
        [WritableValue]
        [EnumList]
        public AccountIdentifierType Type {
            get
            {
                return type;
            }
            set
            {
                // The guard keeps OnPropertyChanged from firing when the same value is assigned
                // again.
                if (type != value)
                {
                    type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        [PropertyClassification(new string[] { "Settings" }, "User", 1)]
        [WritableValue]
        public string User
        {
            get {
                return user;
            }
            set {
                if (value != user)
                {
                    user = value;
                    OnPropertyChanged("User");
                }
            }
        }
    }
}
