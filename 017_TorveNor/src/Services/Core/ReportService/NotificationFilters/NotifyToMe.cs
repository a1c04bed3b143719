/*
 * Limits a notification report to notifications sent to the current user, either directly or
 * through a group the user is a member of. Apply adds three left joins: notify_to_account and
 * notify_to_group, each on the notification ID, then account_group_join on the group ID of
 * notify_to_group. One OR condition then keeps a row when either the direct recipient account or
 * the group member account equals the current user's ID.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Notifications;

using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.NotificationFilters
{

    public class NotifyToMe : BaseORMReportFilter<Notification>
    {
        private const string NOTIFY_FIELD = "notify_id";
        private const string NOTIFICATION_FIELD = "notification_id";
        private const string NOTIFY_TO_ACCOUNT_TABLE = "notify_to_account";

        private const string ACCOUNT_ID = "account_id";

        /// <summary>
        /// Set once when the instance is created, from the user context current at that moment.
        /// Later Apply calls reuse this ID rather than reading the context again.
        /// </summary>
        private string accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;


        private const string NOTIFY_TO_GROUP_TABLE = "notify_to_group";
        private const string ACCOUNT_GROUP_TABLE = "account_group_join";
        private const string GROUP_ID = "group_id";

        public override void Apply(CompositeSelectStatement statement)
        {
            var notificationAccountField = $"{NOTIFY_TO_ACCOUNT_TABLE}.{ACCOUNT_ID}";
            var notificationGroupField = $"{NOTIFY_TO_GROUP_TABLE}.{GROUP_ID}";
            var groupAccountField = $"{ACCOUNT_GROUP_TABLE}.{ACCOUNT_ID}";
            var groupGroupField = $"{ACCOUNT_GROUP_TABLE}.{GROUP_ID}";

            var fromFieldname = $"{TableName}.{NOTIFICATION_FIELD}";
            var notifyToAccountFieldname = $"{NOTIFY_TO_ACCOUNT_TABLE}.{NOTIFY_FIELD}";
            var notifyToGroupFieldname = $"{NOTIFY_TO_GROUP_TABLE}.{NOTIFY_FIELD}";

            // AllFields is set to false on each joined table, the same way for all three joins.
            var notifyToAccountJoinTable = new CompositeSelectStatement.TableDefinition(NOTIFY_TO_ACCOUNT_TABLE);
            notifyToAccountJoinTable.AllFields = false;
            var notifyToAccountOnCondition = new FieldToFieldWhereCondition(fromFieldname, notifyToAccountFieldname, QueryMatchType.Equals);
            // A left join keeps notifications that have no direct account recipient, so they can
            // still match through the group branch of the OR.
            var notifyToAccountJoin = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, notifyToAccountJoinTable, new AndWhereSet(new[] {notifyToAccountOnCondition}));
            statement.JoinList.Add(notifyToAccountJoin);

            var notifyToGroupJoinTable = new CompositeSelectStatement.TableDefinition(NOTIFY_TO_GROUP_TABLE);
            notifyToGroupJoinTable.AllFields = false;
            var notifyToGroupOnCondition = new FieldToFieldWhereCondition(fromFieldname, notifyToGroupFieldname, QueryMatchType.Equals);
            var notifyToGroupJoin = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, notifyToGroupJoinTable, new AndWhereSet(new[] {notifyToGroupOnCondition}));
            // A left join keeps notifications that have no group recipient, so they can still
            // match through the direct-account branch.
            statement.JoinList.Add(notifyToGroupJoin);

            var addAccountGroupJoinTable = new CompositeSelectStatement.TableDefinition(ACCOUNT_GROUP_TABLE);
            addAccountGroupJoinTable.AllFields = false;
            // This ON condition refers to notify_to_group.group_id, so this join must stay after
            // the notify_to_group join. It pulls in every member of each recipient group.
            var accountGroupOnCondition = new FieldToFieldWhereCondition(groupGroupField, notificationGroupField, QueryMatchType.Equals);
            var accountGroupJoin = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, addAccountGroupJoinTable, new AndWhereSet(new[] { accountGroupOnCondition }));
            statement.JoinList.Add(accountGroupJoin);
            
            // A row survives when either branch matches. A row where the left joins found nothing
            // has nulls in both compared fields and is dropped.
            statement.WhereConditions.WhereConditions.Add
            (new OrWhereSet(
                new[] {
                    new FieldWhereCondition(notificationAccountField, QueryMatchType.Equals, accountId)
                    {
                        // Both comparisons use the key converter on the same current-account ID.
                        FieldConverter = new KeyFieldConverter()
                    },
                    new FieldWhereCondition(groupAccountField, QueryMatchType.Equals, accountId)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                }));
        }
    }
}
