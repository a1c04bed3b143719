/*
 * Restricts an assignment report to assignments linked to the account of the current user context.
 * Apply joins the account-assignment subquery unless it is already present, optionally keeps only
 * rows with is_current true, and then filters the link's account_id by the current account. For
 * the guest account it adds a condition that can never match.
 */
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
using System;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters;

[Writable]
public class AssignedToMe : BaseORMReportFilter<Assignment>
{
	/// <summary>
	/// Defaults to true, so a new filter hides non-current assignments until the setting is turned
	/// off.
	/// </summary>
	private bool showOnlyCurrent=true;

	[PropertyClassification(new string[] { "Settings" }, "Show Only Current Assignments", 1)]
	[WritableValue]
	public bool ShowOnlyCurrent
	{
		get => showOnlyCurrent;
		set {
			if(showOnlyCurrent != value)
			{
				showOnlyCurrent = value;
				OnPropertyChanged(nameof(ShowOnlyCurrent));
			}
		}
	}

	private const string ACCOUNT_ID = "account_id";


	public override void Apply(CompositeSelectStatement statement)
	{
		string mainForeignKeyField, joinField, accountId;

		// Shares the account_assignment_xref alias with other assignment filters, so an existing
		// join is reused instead of being added twice.
		if (statement.JoinExists("account_assignment_xref") == false)
        {
			mainForeignKeyField = String.Format("{0}.{1}", TableName, "assignment_id");
			joinField = String.Format("{0}.{1}", "account_assignment_xref", "assignment_id");
			WhereCondition joinCondition = new FieldToFieldWhereCondition(mainForeignKeyField, joinField, QueryMatchType.Equals);

			statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
				CompositeSelectStatement.JoinType.InnerJoin,
				new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLForAssignmentXref(),
					"account_assignment_xref")
				{
					IsSubQuery = true
				},
				new AndWhereSet(joinCondition)));
		}
		

		// When enabled, is_current must equal true on the primary assignment table.
		if (showOnlyCurrent)
		{
			string temp = String.Format("{0}.{1}",TableName,  "is_current");
			statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(temp, QueryMatchType.Equals, true));
		}

		// The account is read on every Apply, so one saved filter returns different rows for
		// different users.
		accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;
		string fieldToCheck = String.Format("{0}.{1}", "account_assignment_xref", ACCOUNT_ID);
		statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(fieldToCheck, QueryMatchType.Equals, accountId) { FieldConverter= new KeyFieldConverter() });
		
		// Make sure that guest users can't see anything if they are not explicitly assigned
		if (accountId == Constants.GUEST_ACCOUNT_ID)
		{
			// A field of "1" compared with 2 can never match, so the guest account ends up with no
			// rows.
			statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("1", QueryMatchType.Equals, 2));
		}
	}
}
