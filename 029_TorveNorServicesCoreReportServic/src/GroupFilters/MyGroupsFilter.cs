/*
 * Restricts a group report to the groups of the current account. It inner joins account_group_join
 * on group_id and adds a where condition on that table's account_id.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.GroupFilters
{

	#region MyGroupsFilter

	[Writable()]
	public class MyGroupsFilter : BaseORMReportFilter<Group>
	{
		private const string ACCOUNT_GROUP_TABLE = "account_group_join";
		private const string GROUP_ID = "group_id";

		/// <summary>
		/// Limits the groups to those of the current account.
		/// </summary>
		/// <param name="statement">The statement.</param>
		public override void Apply(CompositeSelectStatement statement)
		{
			// Matching the group table's group_id to the join table's group_id makes a group
			// appear once per membership row of the filtered account.
			string joinTable1FieldName = $"{this.TableName}.{GROUP_ID}";
			string joinTable2FieldName = $"{ACCOUNT_GROUP_TABLE}.{GROUP_ID}";
			WhereCondition condition = new FieldToFieldWhereCondition(joinTable1FieldName, joinTable2FieldName);

			statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
				CompositeSelectStatement.JoinType.Inner,
				new CompositeSelectStatement.TableDefinition(ACCOUNT_GROUP_TABLE),
				new AndWhereSet(condition)
			));

			// Read from the current user context on each Apply, so the filter follows whoever runs
			// the report.
			string value = UserContextHolder.GetCurrent().GetAccount().AccountID;
			string joinTable3FieldName = $"{ACCOUNT_GROUP_TABLE}.account_id";

			statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(joinTable3FieldName, QueryMatchType.Equals, value)
				{ 
					FieldConverter = new KeyFieldConverter()
				});
		}
	}

	#endregion
}
