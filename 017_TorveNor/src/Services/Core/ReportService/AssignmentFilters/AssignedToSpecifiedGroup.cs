/*
 * Limits an assignment report to the group picked by name in the report settings. The GroupName
 * dropdown is filled from AllGroupNames, which reads the cached Group entities. SelectedGroupId
 * looks the chosen name up in the same cache. Apply inner-joins assigned_to_group on assignment_id
 * and, when a matching id is found, filters group_id by it.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
	[Writable]
	[AutoRegisterReportElement("Assigned to Group (Specified)", new string[]
	{
		"Assignment Filters"
	})]
	public class AssignedToSpecifiedGroup : BaseORMReportFilter<ServiceLayer.Services.Assignments.Assignment>
	{
		private const string ASSIGNED_TO_GROUP_TABLE = "assigned_to_group";
		private const string ASSIGNMENT_ID = "assignment_id";
		private const string GROUP_ID = "group_id";
		private AccountIdentifierType type;
		private string groupName;

		[PropertyClassification(new string[] { "Settings" }, "Group", 1)]
		[SelectStringEditor("AllGroupNames", SelectStringEditorType.DropdownList, true)]
		[WritableValue]
		public string GroupName
		{
			get => groupName;
			set
			{
				if (value != this.groupName)
				{
					this.groupName = value;
					this.OnPropertyChanged(nameof(GroupName));
				}
			}
		}

		// Hidden source for the GroupName dropdown. Each read lists the names of all groups
		// currently in the cache.
		[PropertyHidden(true)]
		public string[] AllGroupNames
		{
			get
			{
				return EntityCache<Group>.GetCache()
					.AllEntities
					.Select(g => g.EntityName).ToArray();
			}
		}

		// Returns null when GroupName is null or when no cached group has that name. If several
		// groups share the name, the first in cache order is used.
		private string SelectedGroupId
        {
			get
			{
				var selectedGroup = EntityCache<Group>.GetCache()
					.AllEntities
					.FirstOrDefault(g => g.EntityName == GroupName);
				return selectedGroup?.GroupId;
			}
        }

		public override void Apply(CompositeSelectStatement statement)
		{
			// If assigned_to_group is already joined, the method returns before adding either the
			// join or the group condition.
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

			// An empty or unknown group name adds no condition, leaving the inner join as the only
			// restriction. The property is read twice here, and each read is a fresh cache lookup.
			if(!string.IsNullOrEmpty(SelectedGroupId))
			{
				statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(GROUP_ID, QueryMatchType.Equals,SelectedGroupId));
			}

		}
	}
}
