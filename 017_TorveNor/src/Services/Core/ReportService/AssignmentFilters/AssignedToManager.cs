/*
 * Limits an assignment report to assignments whose assigned accounts appear as to_account_id in
 * the manager_accounts subquery, for the manager named by User. Apply returns early when the
 * account_relation table is missing. Otherwise it marks the select distinct, joins the
 * account-assignment subquery and the manager subquery, and then filters on the manager by the
 * descriptor chosen in Type. Each join is added only when its alias is not already in the
 * statement, so joins already placed by other assignment filters are reused.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
	[Writable]
	public class AssignedToManager : BaseORMReportFilter<ServiceLayer.Services.Assignments.Assignment>
	{
		private const string ACCOUNT_TABLE = "entity_account";
		private const string ACCOUNT_ID = "account_id";
		private const string EMAIL = "email_address";
		private const string MANAGER_ACCOUNTS_TABLE = "manager_accounts";
		private AccountIdentifierType type;
		private string user;

		/// <summary>
		/// Picks how User is matched in Apply. Email compares entity_account.email_address, and
		/// UserId compares manager_accounts.account_id. Any other value adds no manager condition
		/// at all. The setter raises a change notice only when the value really changes.
		/// </summary>
		[PropertyClassification(new string[] { "Settings" }, "User descriptor", 0)]
		[WritableValue]
		[EnumList]
		public AccountIdentifierType Type
		{
			get => type;
			set
			{
				if (type != value)
				{
					type = value;
					this.OnPropertyChanged(nameof(Type));
				}
			}
		}

		/// <summary>
		/// Passed unchanged into the where condition in Apply. Nothing here checks it, so a null or
		/// empty value is compared as it stands.
		/// </summary>
		[PropertyClassification(new string[] { "Settings" }, "User", 1)]
		[WritableValue]
		public string User
		{
			get => user;
			set
			{
				if (value != user)
				{
					user = value;
					this.OnPropertyChanged(nameof(User));
				}
			}
		}

		public override void Apply(CompositeSelectStatement statement)
		{
			// With no account_relation table the statement is left untouched, so this filter
			// restricts nothing.
			if (DynamicORM.DatabaseDriver.DoesTableExist(DynamicORM.ConnectionString, "account_relation") == false)
			{
				return;
			}

			// The joins can match one assignment more than once. For example, two assignees under
			// the same manager give two rows, and Distinct collapses them.
			statement.Distinct = true;

			// Links each assignment to its accounts through a subquery under the alias
			// account_assignment_xref. The same alias is used by AssignedToMe, so an existing join
			// is reused.
			if (statement.JoinExists("account_assignment_xref") == false)
			{
				string mainField = String.Format("{0}.{1}", TableName, "assignment_id");
				string joinField = String.Format("{0}.{1}", "account_assignment_xref", "assignment_id");
				WhereCondition joinCondition = new FieldToFieldWhereCondition(mainField, joinField, QueryMatchType.Equals);

				statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
					CompositeSelectStatement.JoinType.InnerJoin,
					new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(),
						"account_assignment_xref")
					{
						IsSubQuery = true
					},
					new AndWhereSet(joinCondition)));
			}

			// Joins the manager subquery so that each row pairs an assignee (to_account_id) with a
			// manager (account_id).
			if (statement.JoinExists(MANAGER_ACCOUNTS_TABLE) == false)
			{
				string mainField = String.Format("{0}.{1}", MANAGER_ACCOUNTS_TABLE, "to_account_id");
				string joinField = String.Format("{0}.{1}", "account_assignment_xref", ACCOUNT_ID);
				WhereCondition joinCondition = new FieldToFieldWhereCondition(mainField, joinField, QueryMatchType.Equals);

				statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
					CompositeSelectStatement.JoinType.InnerJoin,
					new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetManagerAccounts(),
						MANAGER_ACCOUNTS_TABLE)
					{
						IsSubQuery = true
					},
					new AndWhereSet(joinCondition)));
			}

			switch (this.type)
			{
				case AccountIdentifierType.Email:
					string joinField1 = String.Format("{0}.{1}", MANAGER_ACCOUNTS_TABLE, ACCOUNT_ID);
					string joinField2 = String.Format("{0}.{1}", ACCOUNT_TABLE, ACCOUNT_ID);
					WhereCondition joinCondition1 = new FieldToFieldWhereCondition(joinField1, joinField2, QueryMatchType.Equals);
					// If entity_account was already joined by another filter, that join is kept
					// with its own condition, and joinCondition1 is not used.
					if (statement.JoinExists(ACCOUNT_TABLE) == false)
					{
						statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
							CompositeSelectStatement.JoinType.InnerJoin,
							new CompositeSelectStatement.TableDefinition(ACCOUNT_TABLE),
							new AndWhereSet(joinCondition1)));
					}

					string fieldToCheck = String.Format("{0}.{1}", ACCOUNT_TABLE, EMAIL);
					statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(fieldToCheck,
						QueryMatchType.Equals, this.User));
					break;

				// The manager's account id is on manager_accounts itself, so this case needs no
				// extra join.
				case AccountIdentifierType.UserId:
					string fieldToCheckUserId = String.Format("{0}.{1}", MANAGER_ACCOUNTS_TABLE, ACCOUNT_ID);
					statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(
						fieldToCheckUserId, QueryMatchType.Equals, this.User));
					break;
			}
		}
	}
}
