/*
 * Narrows an Assignment report to assignments linked to a group that has access rights on the
 * report's folder. Apply inner-joins the assigned_to_group table on assignment_id. It then looks
 * up the group access rights for FolderId and, when any exist, adds an equality condition on
 * group_id for the first group returned. FolderId is hidden from the property editor and has to be
 * set before Apply runs, because the access-right lookup reads it.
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
    [Writable ]
    [AutoRegisterReportElement("Assigned to Group (Folder Permission)", new string[] { "Assignment Filters" })]
    public class AssignedToGroup : 
        BaseORMReportFilter<Assignment>,
        TorveNor.Design.Report.IFolderAwareFilter
    {
        public AssignedToGroup()
        {

        }

        private AccountIdentifierType type = AccountIdentifierType.Indeterminate; 
        
        
        const string ASSIGNED_TO_GROUP_TABLE = "assigned_to_group";

        const string ASSIGNMENT_ID = "assignment_id";
        const string GROUP_ID = "group_id";

        public override void Apply(CompositeSelectStatement statement)
        {
            // The join and the group condition are added only once per statement. If
            // assigned_to_group is already joined, this filter adds nothing, not even its group
            // condition.
            if (!statement.JoinExists(ASSIGNED_TO_GROUP_TABLE))
            {
                string assignIdField = string.Format("{0}.{1}", TableName, ASSIGNMENT_ID);
                string assignToGroupField = string.Format("{0}.{1}", ASSIGNED_TO_GROUP_TABLE, ASSIGNMENT_ID);
                // The join key is <TableName>.assignment_id = assigned_to_group.assignment_id.
                // Because the join is inner, assignments with no group row drop out of the report
                // even when no group condition is added afterwards.
                WhereCondition assignToGroupJoinCondition = new FieldToFieldWhereCondition(assignIdField, assignToGroupField, QueryMatchType.Equals);
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.Inner,
                    new CompositeSelectStatement.TableDefinition(ASSIGNED_TO_GROUP_TABLE, ASSIGNED_TO_GROUP_TABLE),
                    new AndWhereSet(assignToGroupJoinCondition)));

                GroupFolderAccessRight[] allowedGroups = TorveNor.Utilities.FolderPermissionHelper.FetchGroupFolderAccessRights(FolderId);
                if (allowedGroups != null && allowedGroups.Length > 0)
                {
                    // Takes only the first access right; an empty array adds no group condition.
                    string defaultGroupId = allowedGroups.FirstOrDefault().GroupValue.GroupId;
                    statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(GROUP_ID, QueryMatchType.Equals, defaultGroupId));
                }
            }

        }
        [PropertyHidden]
        public string FolderId { get; set; }
    }
}
