using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Collections.Generic;

namespace TorveNor.Services.Core.ReportService.GroupFilters {

	#region GroupsAndUsersDataSource

	/// <summary>
	/// Report source that lists every account with its groups; an account with no group still
	/// appears once, with empty group columns.
	/// </summary>
	[Writable()]
	public class GroupsAndUsersDataSource : ReportFilterSourceBase {

		/// <summary>
		/// A null statement is swapped for a new local one, so the joins and fields are built on an
		/// object the caller never sees.
		/// </summary>
		public override void Apply(CompositeSelectStatement statement) {
			if (statement is null) {
				statement = new CompositeSelectStatement();
			}

			statement.PrimaryTable = new CompositeSelectStatement.TableDefinition("entity_account") {
				AliasName = "acc"
			};

			// The account-to-group join must come before the group join, since the group join's
			// condition refers to the "agj" alias this join introduces.
			statement.JoinList.Add(this.GetAccountToGroupJoin());
			statement.JoinList.Add(this.GetGroupJoin());

			List<CompositeSelectStatement.FieldDefinition> fields = new();

			// This lookup relies on GetGroupJoin having already added the "grp" table to the join
			// list.
			CompositeSelectStatement.TableDefinition groupTable = statement.GetTableDefinition("grp");

			foreach(ReportFieldData field in this.ReportFields) {
				// Group fields; the group's entity_name is selected as group_name.
				if (field.TableName == "grp") {
					// "group_name" is the renamed group entity_name from ReportFields, so it must
					// be mapped back to the real column with an alias.
					if(field.Name == "group_name") {
						groupTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("entity_name", "group_name", true));
					}
					else { 
						groupTable.Fields.Add(new CompositeSelectStatement.FieldDefinition(field.Name));
					}
				// Account fields.
				} else if (field.TableName == "acc") {
					// Fields with any table name other than "grp" or "acc" are skipped.
					statement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition(field.Name));
				}
			}
		}

		#region Joins

		private CompositeSelectStatement.JoinDefinition GetGroupJoin() {
			
			// Setting the join type as Left so it will return results that don't have Group Id's.
			CompositeSelectStatement.JoinType joinType = CompositeSelectStatement.JoinType.Left;

			// The "grp" alias must match the table name used by ReportFields and by the lookup in
			// Apply.
			CompositeSelectStatement.TableDefinition targetTableDefinition =
				new("entity_group", "grp");

			CompositeSelectStatement.JoinDefinition joinDefinition =
				new(joinType, targetTableDefinition,
				new AndWhereSet(
					// Ties the account_group_join join to the returned groups.
					new FieldToFieldWhereCondition(
							"grp.group_id",
							"agj.group_id")
					));
		
			return joinDefinition;
		}

		private CompositeSelectStatement.JoinDefinition GetAccountToGroupJoin() {
			
			// Setting the join type as Left so it will return results that don't have Group Id's.
			CompositeSelectStatement.JoinType joinType = CompositeSelectStatement.JoinType.Left;

			AndWhereSet andWhereSet = new(
				// Ties the account_group_join join to the accounts.
				new FieldToFieldWhereCondition(
						"acc.account_id",
						"agj.account_id")
				);

			// The join to the account group join.
			CompositeSelectStatement.JoinDefinition joinDefinition =
				new CompositeSelectStatement.JoinDefinition(
					joinType,
					new CompositeSelectStatement.TableDefinition("account_group_join", "agj"),
					andWhereSet);

			return joinDefinition;
		}
		#endregion

		#region ReportFields

		/// <summary>
		/// Account and group both have an entity_name column, so the group one is renamed to keep
		/// the two report fields apart.
		/// </summary>
		public override ReportFieldData[] ReportFields {
			get {
				// Getting all the fields from the account table.
				// The account's entity_name is displayed as "Account Name".
				List<ReportFieldData> reportFieldData = new();
				reportFieldData.AddRange(
					ReportFieldsHelper.GetReportFieldDataForTypeAndTable(
					typeof(Account), "acc")); 

				// Getting all the fields from the group table.
				reportFieldData.AddRange(
					ReportFieldsHelper.GetReportFieldDataForTypeAndTable(
						typeof(Group), "grp"));

				foreach(ReportFieldData reportField in reportFieldData) {
					if (reportField.Name == "entity_name"){
						if (reportField.TableName == "acc") {
							reportField.DefaultDisplayName = "Account Name";
						} else {
							// Apply checks for this name and turns it back into entity_name AS
							// group_name; the two must change together.
							reportField.Name = "group_name";
							reportField.DefaultDisplayName = "Group Name";
						}
					}
				}

				return reportFieldData.ToArray();
			}
		}

		#endregion

		/// <summary>
		/// Applies only while no primary table has been set, so it never replaces one another
		/// source already chose.
		/// </summary>
		public override bool FilterApplies(CompositeSelectStatement jSelect) {
			return jSelect.PrimaryTable is null || string.IsNullOrEmpty(jSelect.PrimaryTable.TableName);
		}
	}
	#endregion
}
