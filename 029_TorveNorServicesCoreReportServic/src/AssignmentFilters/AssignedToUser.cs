/*
 * Restricts an assignment report query to one named user, given either by email address or by
 * account id as chosen in Type. Apply joins the assignment-account cross-reference subquery as
 * account_assignment_xref when it is absent. It then adds a user condition that depends on Type.
 * For Email it also joins entity_account on account_id and compares its email_address. For
 * AccountId it compares the cross-reference account_id directly. Both settings are stored with the
 * filter and edited under Settings.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignedToUser : BaseORMReportFilter<Assignment>
    {
        private const string ACCOUNT_TABLE = "entity_account";
        private const string ACCOUNT_ID = "account_id";
        private const string EMAIL = "email_address";

        #region Properties

        /// <summary>
        /// Defaults to Email, so a new filter treats User as an email address until Type is
        /// changed.
        /// </summary>
        private AccountIdentifierType type = AccountIdentifierType.Email;

        [PropertyClassification(new[] { "Settings" }, "User descriptor", 0)]
        [WritableValue]
        [EnumList]
        public AccountIdentifierType Type
        {
            get
            {
                return type;
            }

            set
            {
                if (type != value)
                {
                    type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Null until set; the value is passed unchanged into the condition of whichever Type is
        /// selected.
        /// </summary>
        private string user = null;

        [PropertyClassification(new[] { "Settings" }, "User", 1)]
        [WritableValue]
        public string User
        {
            get
            {
                return user;
            }

            set
            {
                if (value != user)
                {
                    user = value;
                    OnPropertyChanged("User");
                }
            }
        }
        #endregion
        public override void Apply(CompositeSelectStatement statement)
        {
            // These variables first hold the assignment-to-cross-reference pair, and the Email
            // branch below reuses them for the cross-reference-to-account pair.
            string assignToMeField = string.Format("{0}.{1}", this.TableName, "assignment_id");
            string xrefField = string.Format("{0}.{1}", "account_assignment_xref", "assignment_id");

            WhereCondition xrefWhereCondition = new FieldToFieldWhereCondition(assignToMeField, xrefField, QueryMatchType.Equals);

            // Skipped when an earlier filter already joined this name, which keeps one join per
            // name on the statement.
            if (!statement.JoinExists("account_assignment_xref"))
            {
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.Inner,
                    new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(), "account_assignment_xref") { IsSubQuery = true },
                    new AndWhereSet(xrefWhereCondition)));
            }

            // A Type other than Email or AccountId matches no case, so only the cross-reference
            // join is added and no user condition.
            switch (type)
            {
                case AccountIdentifierType.Email:
                    assignToMeField = string.Format("{0}.{1}", "account_assignment_xref", ACCOUNT_ID);
                    xrefField = string.Format("{0}.{1}", ACCOUNT_TABLE, ACCOUNT_ID);
                    xrefWhereCondition = new FieldToFieldWhereCondition(assignToMeField, xrefField, QueryMatchType.Equals);

                    // When entity_account is already joined, that existing join and its condition
                    // stay in place, and the condition built just above goes unused.
                    if (!statement.JoinExists(ACCOUNT_TABLE))
                    {
                        statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                            CompositeSelectStatement.JoinType.Inner,
                            new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE),
                            new AndWhereSet(xrefWhereCondition)));
                    }

                    string emailField = string.Format("{0}.{1}", ACCOUNT_TABLE, EMAIL);
                    // The address must match exactly. Each assigned account produces its own
                    // joined row, so an assignment passes once for every assigned account whose
                    // address matches.
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(emailField, QueryMatchType.Equals, User));
                    break;
                case AccountIdentifierType.AccountId:
                    // No entity_account join is needed here because the account id is already on
                    // the cross-reference. Unlike AssignedToMe, no KeyFieldConverter is set on
                    // this condition.
                    string accountIdField = string.Format("{0}.{1}", "account_assignment_xref", ACCOUNT_ID);
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(accountIdField, QueryMatchType.Equals, User));
                    break;
            }
        }
    }
}
