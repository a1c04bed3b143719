/*
 * Limits a notification report to notifications meant for the signed-in account, sent either
 * directly or through one of its groups. Apply left-joins three tables in this order: account
 * links on notification id, group links on notification id, and account-group memberships on each
 * group link's group id. A single OR condition then keeps rows where either the direct link or the
 * membership row names the current account.
 */
namespace TorveNor.Services.Core.ReportService.NotificationFilters
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Report.Service.ORMFilters;
    using TorveNor.ServiceLayer.Services.Notifications;
    using TorveNor.ServiceLayer.Utilities;
    public class NotifyToMe : BaseORMReportFilter<Notification>
    {
        private const string NOTIFY_FIELD = "notify_id";
        private const string NOTIFICATION_FIELD = "notification_id";
        private const string NOTIFY_TO_ACCOUNT_TABLE = "notify_to_account";
        private const string ACCOUNT_ID = "account_id";
        private const string NOTIFY_TO_GROUP_TABLE = "notify_to_group";
        private const string ACCOUNT_GROUP_TABLE = "account_group_join";
        private const string GROUP_ID = "group_id";

        /// <summary>
        /// The current user's account id is read once, when the object is built, so an instance
        /// keeps that account even if the user context changes later.
        /// </summary>
        private string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;
        public override void Apply(CompositeSelectStatement statement)
        {
            string accountIdFieldConstant = string.Format("{0}.{1}", NOTIFY_TO_ACCOUNT_TABLE, ACCOUNT_ID);
            string groupIdField = string.Format("{0}.{1}", NOTIFY_TO_GROUP_TABLE, GROUP_ID);
            string accountGroupIdAccount = string.Format("{0}.{1}", ACCOUNT_GROUP_TABLE, ACCOUNT_ID);
            string accountGroupIdGroup = string.Format("{0}.{1}", ACCOUNT_GROUP_TABLE, GROUP_ID);
            string notificationFieldName = string.Format("{0}.{1}", TableName, NOTIFICATION_FIELD);
            string notifyAccountFieldName = string.Format("{0}.{1}", NOTIFY_TO_ACCOUNT_TABLE, NOTIFY_FIELD);
            string notifyGroupFieldName = string.Format("{0}.{1}", NOTIFY_TO_GROUP_TABLE, NOTIFY_FIELD);

            CompositeSelectStatement.TableDefinition notifyToAccountTableDef = new CompositeSelectStatement.TableDefinition(NOTIFY_TO_ACCOUNT_TABLE);
            // AllFields is set to false on every joined table, so the select is not told to take
            // all of that table's fields.
            notifyToAccountTableDef.AllFields = false;

            // Left joins are used so that a notification matched by only one path, such as a group
            // link with no account link, still reaches the OR condition below.
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.LeftJoin, 
                        notifyToAccountTableDef, 
                        new AndWhereSet( 
                            new WhereCondition[]
                            {
                                new FieldToFieldWhereCondition(notificationFieldName, notifyAccountFieldName, QueryMatchType.Equals)
                            })));

            CompositeSelectStatement.TableDefinition notifyToGroupTableDef = new CompositeSelectStatement.TableDefinition(NOTIFY_TO_GROUP_TABLE);
            notifyToGroupTableDef.AllFields = false;

            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.LeftJoin,
                        notifyToGroupTableDef, 
                        new AndWhereSet(
                            new WhereCondition[]
                            {
                                new FieldToFieldWhereCondition(notificationFieldName, notifyGroupFieldName, QueryMatchType.Equals)
                            })));

            CompositeSelectStatement.TableDefinition accountToGroupTableDef = new CompositeSelectStatement.TableDefinition(ACCOUNT_GROUP_TABLE);
            accountToGroupTableDef.AllFields = false;

            // This join matches memberships on notify_to_group.group_id, so it must stay after the
            // notify_to_group join in the list.
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.LeftJoin,
                        accountToGroupTableDef, 
                        new AndWhereSet(
                            new WhereCondition[]
                            {
                                new FieldToFieldWhereCondition(accountGroupIdGroup, groupIdField, QueryMatchType.Equals)
                            })));
            
            // Example: a notification sent only to group G passes when the user belongs to G,
            // because the membership row's account_id matches. A notification addressed to another
            // account and to none of the user's groups fails both tests and is dropped.
            statement.WhereConditions.WhereConditions.Add(
                new OrWhereSet(new WhereCondition[] 
                { 
                    new FieldWhereCondition(accountIdFieldConstant, QueryMatchType.Equals, this.accountId) { FieldConverter = new KeyFieldConverter() }, 
                    new FieldWhereCondition(accountGroupIdAccount, QueryMatchType.Equals, this.accountId) { FieldConverter = new KeyFieldConverter() }
                }));
        }
    }
}
