/*
 * Narrows a notification report to notifications sent to one selected group. GroupId is picked
 * with a group editor and stored as a writable value. Apply inner-joins notify_to_group where its
 * notify_id equals the notification's notification_id. It then adds a condition that the joined
 * group_id equals GroupId. Notifications with no group link are removed by the inner join.
 */
namespace TorveNor.Services.Core.ReportService.NotificationFilters
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Report.Service.ORMFilters;
    using TorveNor.ServiceLayer.Services.Notifications;
    public class NotifyToGroup: BaseORMReportFilter<Notification>
    {
        private const string NOTIFY_FIELD = "notify_id";
        private const string NOTIFICATION_FIELD = "notification_id";
        private const string NOTIFY_TABLE = "notify_to_group";
        private const string GROUP_ID = "group_id";
        private string groupId;

        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Group", 0)]
        [SelectGroupEditor]
        public string GroupId
        {
            get
            {
                return this.groupId;
            }
            set
            {
                // Only a real change stores the value and raises the GroupId change event.
                if (this.groupId != value)
                {
                    this.groupId = value;
                    this.OnPropertyChanged("GroupId");
                }
            }
        }
        
        public override void Apply(CompositeSelectStatement statement)
        {
            // Qualified names such as notify_to_group.group_id keep the joined link table's
            // columns distinct from the notification table's own.
            string notificationFieldName = string.Format("{0}.{1}", TableName, NOTIFICATION_FIELD);
            string notifyFieldName = string.Format("{0}.{1}", NOTIFY_TABLE, NOTIFY_FIELD);
            string groupFieldWhere = string.Format("{0}.{1}", NOTIFY_TABLE, GROUP_ID);
            WhereCondition val = new FieldToFieldWhereCondition(notificationFieldName, notifyFieldName, QueryMatchType.Equals);
            statement.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.Inner, 
                        new CompositeSelectStatement.TableDefinition(NOTIFY_TABLE), 
                        new AndWhereSet(new[] { val })));
            // Unlike a plain string match, this condition carries a KeyFieldConverter, which the
            // query layer is given for handling the GroupId value.
            statement.WhereConditions.WhereConditions.Add(
                new FieldWhereCondition(groupFieldWhere, QueryMatchType.Equals, GroupId) { FieldConverter = new KeyFieldConverter() });
        }
    }
}
