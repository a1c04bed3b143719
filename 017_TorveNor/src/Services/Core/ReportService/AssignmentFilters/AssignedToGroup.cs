/*
 * Narrows an assignment report to assignments linked to a group taken from the folder's
 * permissions. Apply inner-joins assigned_to_group on assignment_id, then reads the group access
 * rights for FolderId and, if there are any, adds a group_id equality condition using the first
 * entry's group.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
	[Writable]
	[AutoRegisterReportElement("Assigned to Group (Folder Permission)", new string[]
	{
		"Assignment Filters"
	})]
	public class AssignedToGroup : BaseORMReportFilter<ServiceLayer.Services.Assignments.Assignment>, IFolderAwareFilter
	{
		private const string ASSIGNED_TO_GROUP_TABLE = "assigned_to_group";
		private const string ASSIGNMENT_ID = "assignment_id";
		private const string GROUP_ID = "group_id";
		private AccountIdentifierType type;

		[PropertyHidden]
		public string FolderId { get; set; }

		public override void Apply(CompositeSelectStatement statement)
		{
			// If another filter already joined assigned_to_group, the method returns at once, so
			// neither the join nor the group condition is added a second time.
			if(statement.JoinExists(ASSIGNED_TO_GROUP_TABLE))
			{
				return;
			}
			string mainField = String.Format("{0}.{1}", TableName, ASSIGNMENT_ID);
			string joinField = String.Format("{0}.{1}", ASSIGNED_TO_GROUP_TABLE, ASSIGNMENT_ID);
			WhereCondition joinCondition = new FieldToFieldWhereCondition(mainField, joinField, QueryMatchType.Equals);

			statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
				CompositeSelectStatement.JoinType.InnerJoin,
				new CompositeSelectStatement.TableDefinition(ASSIGNED_TO_GROUP_TABLE, ASSIGNED_TO_GROUP_TABLE),
				new AndWhereSet(joinCondition)));

			// Only the first access right's group is used. With none, no group condition is added,
			// and the inner join still keeps only assignments that have an assigned_to_group row.
			var groupFolderAccessRights = FolderPermissionHelper.FetchGroupFolderAccessRights(this.FolderId);
			if (ArrayUtilities.IsNotEmpty(groupFolderAccessRights))
            {
				var groupId = groupFolderAccessRights.FirstOrDefault().GroupValue.GroupId;
				statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(GROUP_ID, QueryMatchType.Equals, groupId));
			}
		}
	}
}
