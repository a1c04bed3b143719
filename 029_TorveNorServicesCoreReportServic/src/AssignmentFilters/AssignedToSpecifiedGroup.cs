/*
 * Narrows an Assignment report to assignments linked to one group that the user picks by name.
 * GroupName is chosen from a dropdown filled by AllGroupNames, and both draw on the cached Group
 * entities. At Apply time, SelectedGroupId maps that name back to a group id. Apply inner-joins
 * assigned_to_group on assignment_id and, when an id was found, adds an equality condition on
 * group_id.
 */
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Report;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Linq;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    [AutoRegisterReportElement("Assigned to Group (Specified)", new string[] { "Assignment Filters" })]
    public class AssignedToSpecifiedGroup :
        BaseORMReportFilter<Assignment>
    {
        public AssignedToSpecifiedGroup()
        {

        }

        private AccountIdentifierType type = AccountIdentifierType.Indeterminate;
        private string groupName = null;


        const string ASSIGNED_TO_GROUP_TABLE = "assigned_to_group";

        const string ASSIGNMENT_ID = "assignment_id";
        const string GROUP_ID = "group_id";

        public override void Apply(CompositeSelectStatement statement)
        {
            // Everything is skipped when assigned_to_group is already joined, so a second group
            // filter on the same statement contributes no condition of its own.
            if (!statement.JoinExists(ASSIGNED_TO_GROUP_TABLE))
            {
                string assignIdField = string.Format("{0}.{1}", TableName, ASSIGNMENT_ID);
                string assignToGroupField = string.Format("{0}.{1}", ASSIGNED_TO_GROUP_TABLE, ASSIGNMENT_ID);
                WhereCondition assignToGroupJoinCondition = new FieldToFieldWhereCondition(assignIdField, assignToGroupField, QueryMatchType.Equals);
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.Inner,
                    new CompositeSelectStatement.TableDefinition(ASSIGNED_TO_GROUP_TABLE, ASSIGNED_TO_GROUP_TABLE),
                    new AndWhereSet(assignToGroupJoinCondition)));

                // An unset or unknown name yields no id. The inner join still applies, so the
                // result is every assignment that has at least one group, not an empty report.
                if (!string.IsNullOrEmpty(SelectedGroupId))
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(GROUP_ID, QueryMatchType.Equals, SelectedGroupId));

            }
        }
		
		[PropertyClassification(new string[]{"Settings" }, "Group", 1)]
        [SelectStringEditor("AllGroupNames", SelectStringEditorType.DropdownList, true)]
        [WritableValue]
        public string GroupName
        {
            get { return this.groupName; }
            set
            {
                // Only a real change stores the value and raises the change notification, so
                // assigning the same name twice fires only one notification.
                if (value != this.groupName)
                {
                    this.groupName = value;
                    OnPropertyChanged("GroupName");

                }
            }
        }


        [PropertyHidden(true)]
        public string[] AllGroupNames
        {
            get
            {
                return EntityCache<Group>.GetCache()
                    .AllEntities
                    .Select(g => g.EntityName)
                    .ToArray();
            }
        }

        private string SelectedGroupId
        {
            get
            {
                // The lookup uses an exact name match. When several groups share a name, the first
                // cached one wins, and no match returns null through the null-conditional below.
                Group selected = EntityCache<Group>.GetCache()
                    .AllEntities
                    .FirstOrDefault(g => g.EntityName == GroupName);
                return selected?.GroupId;
            }
        }
    }
}
