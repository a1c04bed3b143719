/*
 * Narrows a notification report to notifications linked to one chosen account. The account id is
 * set through a writable property that uses an account editor. Apply inner-joins the
 * notify_to_account link table, matching its notify_id to the notification's notification_id. It
 * then requires the link row's account_id to equal the chosen id. Because the join is inner,
 * notifications with no account link drop out of the report entirely.
 */
namespace TorveNor.Services.Core.ReportService.NotificationFilters
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Report.Service.ORMFilters;
    using TorveNor.ServiceLayer.Services.Notifications;
    public class NotifyToAccount : BaseORMReportFilter<Notification>
    {
        private const string NOTIFY_FIELD = "notify_id";
        private const string NOTIFICATION_FIELD = "notification_id";
        private const string NOTIFY_TO_ACCOUNT_TABLE = "notify_to_account";
        private const string ACCOUNT_ID = "account_id";
        private string accountId;

        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Account", 0)]
        [SelectAccountEditor]
        public string AccountId
        {
            get
            {
                return this.accountId;
            }
            set
            {
                // The field changes and the change event fires only when the new value differs, so
                // assigning the same id again raises nothing.
                if (this.accountId != value)
                {
                    this.accountId = value;
                    this.OnPropertyChanged("AccountId");
                }
            }
        }
        public override void Apply(CompositeSelectStatement statement)
        {
            // Each name is qualified with its table, for example notify_to_account.account_id, so
            // the joined columns cannot be confused with the notification table's columns.
            string notificationFieldName = string.Format("{0}.{1}", TableName, NOTIFICATION_FIELD);
            string notifyFieldName = string.Format("{0}.{1}", NOTIFY_TO_ACCOUNT_TABLE, NOTIFY_FIELD);
            string accountFieldWhere = string.Format("{0}.{1}", NOTIFY_TO_ACCOUNT_TABLE, ACCOUNT_ID);

            WhereCondition val = new FieldToFieldWhereCondition(notificationFieldName, notifyFieldName, QueryMatchType.Equals);
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.Inner, 
                        new CompositeSelectStatement.TableDefinition(NOTIFY_TO_ACCOUNT_TABLE), 
                        new AndWhereSet(new[] { val })));
            // No field converter is attached to this condition, so accountId is passed to the
            // query as the plain string it holds.
            statement.WhereConditions.WhereConditions.Add(
                new FieldWhereCondition(accountFieldWhere, QueryMatchType.Equals, accountId));
        }
    }

}
