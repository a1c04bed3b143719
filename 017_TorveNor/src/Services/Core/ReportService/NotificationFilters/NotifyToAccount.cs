/*
 * Limits a notification report to notifications addressed to one chosen account. Apply inner-joins
 * notify_to_account on the notification's ID matching notify_id, then requires that table's
 * account_id to equal AccountId. AccountId is a stored setting edited with an account picker under
 * the "Settings" category.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Notifications;

namespace TorveNor.Services.Core.ReportService.NotificationFilters
{
    public class NotifyToAccount : BaseORMReportFilter<Notification>
    {
        private const string NOTIFY_FIELD = "notify_id";
        private const string NOTIFICATION_FIELD = "notification_id";
        private const string NOTIFY_TO_ACCOUNT_TABLE = "notify_to_account";
        private const string ACCOUNT_ID = "account_id";

        /// <summary>
        /// Backing field for AccountId. Apply reads it directly, so the setting's current value is
        /// used.
        /// </summary>
        private string accountId;

        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Account", 0)]
        [SelectAccountEditor]
        public string AccountId
        {
            get
            {
                return accountId;
            }

            set
            {
                // Raises the change notification only when the value actually changes, so setting
                // the same ID again causes no event.
                if (this.accountId != value)
                {
                    this.accountId = value;
                    OnPropertyChanged(nameof(AccountId));
                }
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // The notification's notification_id is matched against notify_id in the recipient
            // table.
            var fromFieldname = $"{TableName}.{NOTIFICATION_FIELD}";
            var toFieldname = $"{NOTIFY_TO_ACCOUNT_TABLE}.{NOTIFY_FIELD}";
            var onCondition = new FieldToFieldWhereCondition(fromFieldname, toFieldname, QueryMatchType.Equals);
            var join = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(NOTIFY_TO_ACCOUNT_TABLE), new AndWhereSet(new[] { onCondition }));
            statement.JoinList.Add(join);

            var accountIdName = $"{NOTIFY_TO_ACCOUNT_TABLE}.{ACCOUNT_ID}";
            // The value is passed in as stored in the setting, with no converter attached to the
            // condition.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(accountIdName, QueryMatchType.Equals, accountId));
        }
    }
}
