/*
 * Limits a notification report to notifications addressed to one chosen group. Apply inner-joins
 * notify_to_group on the notification's ID matching notify_id, then requires that table's group_id
 * to equal GroupId through a key converter. GroupId is a stored setting edited with a group
 * picker, and it raises a change notification only when its value differs.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Notifications;

namespace TorveNor.Services.Core.ReportService.NotificationFilters
{
    public class NotifyToGroup : BaseORMReportFilter<Notification>
    {
        private const string NOTIFY_FIELD = "notify_id";
        private const string NOTIFICATION_FIELD = "notification_id";
        private const string NOTIFY_TABLE = "notify_to_group";

        private const string GROUP_ID = "group_id";

        /// <summary>
        /// Backing field for GroupId. Apply reads the value through the property getter.
        /// </summary>
        private string groupId;

        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Group", 0)]
        [SelectGroupEditor]
        public string GroupId
        {
            get
            {
                return groupId;
            }

            set
            {
                // Skipping equal values keeps repeated assignments from raising change events.
                if (this.groupId != value)
                {
                    this.groupId = value;
                    OnPropertyChanged(nameof(GroupId));
                }
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // Links each notification to its group recipient rows through notify_id.
            var fromFieldname = $"{TableName}.{NOTIFICATION_FIELD}";
            var toFieldname = $"{NOTIFY_TABLE}.{NOTIFY_FIELD}";
            var onCondition = new FieldToFieldWhereCondition(fromFieldname, toFieldname, QueryMatchType.Equals);
            var join = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition(NOTIFY_TABLE), new AndWhereSet(new[] { onCondition }));
            statement.JoinList.Add(join);

            var groupIdName = $"{NOTIFY_TABLE}.{GROUP_ID}";
            // The key converter is applied to the group ID before it is compared with
            // notify_to_group.group_id.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(groupIdName, QueryMatchType.Equals, this.GroupId)
            {
                FieldConverter = new KeyFieldConverter()
            });
        }
    }
}
