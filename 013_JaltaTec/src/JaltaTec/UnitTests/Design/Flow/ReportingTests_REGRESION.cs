#pragma warning disable CS0219 // Variable is assigned but its value is never used

namespace JaltaTec.UnitTests.Design.Flow
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using NUnit.Framework;
	using Newtonsoft.Json.Linq;
	using TorveNor;
	using TorveNor.Data;
	using TorveNor.Design.Flow;
	using TorveNor.Design.Report;
	using TorveNor.Design.Report.Service.Comunication;
	using TorveNor.Design.Report.Service.Filters;
	using TorveNor.Design.Report.Service.FilterFactory;
	using TorveNor.Design.WebHooks;
	using TorveNor.ServiceLayer;
	using TorveNor.ServiceLayer.Utilities;
	using TorveNor.ServiceLayer.Services.Accounts;
	using TorveNor.ServiceLayer.Services.ContextData;
	using TorveNor.Design.Properties;
	using global::JaltaTec.UnitTests.Tests.Design.Reporting;
	using JaltaTec.UnitTests;
	using TorveNor.Utilities.FrameworkUnitTests;

	/// <summary>
	/// Regression Test Suite for RUNTIME REPORTING feature
	/// </summary>
	public partial class ReportingTests : AbstractReportTest
	{
		// DateTimespanFilters Test
		public void DateTimespanFilters()
		{
			#region Pre-Condition

			string reportID = "8c3bdc18-ca52-11ea-9513-1c1b0d5450bd"; // ReportWithDateAndTimespans

			#endregion

			try
			{
				// The flow adds the rows the report reads; the same flow with false in the finally
				// block removes them, so the data never outlives the test even when an assertion
				// throws.
				FlowEngine.StartSyncFlow("447e68d7-ca5e-11ea-9513-1c1b0d5450bd", new DataPair("Add Or Remove", true));

				// Dates are compared with the clock at build time, so the expected names depend on
				// when the preparation flow stamped each row relative to now.
				ReportViewContext reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportID, "d14e2793-3f1a-11e8-9bd3-902b34bb47a3"); // Folder 'Reportin UnitTest Directory' / '/Public/My Folder/Reporting UnitTest Directory'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Amitabh", "Vijay" }, "Fail: Expected values not matching for 1st column when 'Date Within Timespan' filter have default value of 15 minutes");

				// will have to find filter, by name "Interview Date Within Timespan" because in list of filters, 'Date Within Timespan' filter stored at last, but it needs to be parsed before other filters that has 'DateTime' data type, as it is an 'Editable' filter.
				DateTimeRangeFilter dateWithinTimespanFilter = reportViewContext.RuntimeEditable.FirstOrDefault(item => item.Name == "Interview Date Within Timespan") as DateTimeRangeFilter;

				// The filter is taken from RuntimeEditable, not Filters; if the name changes, the
				// cast yields null and this assignment throws instead of failing an assertion.
				dateWithinTimespanFilter.Value = TimeSpan.FromMinutes(20);
				// The filter object is edited in place, so each re-read runs against the
				// accumulated state: the operator set at 60 keeps the 20-minute value, and the
				// value set at 63 keeps OlderThan. Reordering these steps changes which
				// combination each assertion checks.
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Abhishek", "Amitabh", "Vijay" }, "Fail: Expected values not matching for 1st column when 'Date Within Timespan' filter have value of 20 minutes");
				// Switching the operator keeps Value at 20 minutes, so this checks OlderThan 20
				// against the same data that gave three rows for Within 20; only "Ajay" falls
				// outside.
				dateWithinTimespanFilter.Operator = DateTimeRangeMatchType.OlderThan;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Ajay" }, "Fail: Expected values not matching for 1st column when 'Date Older Than Timespan' filter have value of 20 minutes");
				// With OlderThan kept, lowering the span to 10 minutes widens the older set:
				// "Vijay" now joins "Ajay", which places Vijay's date between 10 and 20 minutes
				// old.
				dateWithinTimespanFilter.Value = TimeSpan.FromMinutes(10);
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Ajay", "Vijay" }, "Fail: Expected values not matching for 1st column when 'Date Older Than Timespan' filter have value of 10 minutes");
				// YoungerThan 10 must return the complement of OlderThan 10 among the four names
				// seen so far: "Abhishek" and "Amitabh" against "Ajay" and "Vijay".
				dateWithinTimespanFilter.Operator = DateTimeRangeMatchType.YoungerThan;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Abhishek", "Amitabh" }, "Fail: Expected values not matching for 1st column when 'Date Younger Than Timespan' filter have value of 10 minutes");
				// YoungerThan 15 returns three names while the default Within 15 returned two
				// without "Abhishek", so the two operators are expected to differ on the same
				// span.
				dateWithinTimespanFilter.Value = TimeSpan.FromMinutes(15);
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Abhishek", "Amitabh", "Vijay" }, "Fail: Expected values not matching for 1st column when 'Date Younger Than Timespan' filter have value of 15 minutes");

				// Releasing the context sits inside try, so a failed assertion skips it; only the
				// data flow in the finally block always runs.
				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);
			}

			#region Post-Condition & Cleanup

			finally
			{
				// This undo runs whether or not the assertions pass, keeping later tests from
				// seeing extra rows.
				FlowEngine.StartSyncFlow("447e68d7-ca5e-11ea-9513-1c1b0d5450bd", new DataPair("Add Or Remove", false));
			}

			#endregion
		}

		// CurrentUserFilter Test
		public void CurrentUserFilter()
		{
			#region Pre-Conditions

			Log Log = new(typeof(ReportingTests));
			string reportForFolderFilter = "e2fa6faf-e148-11ea-9520-1c1b0d5450bd"; // ReportBasedOnSqlDefinedInFolderFilter_AT_SchemaLevel
			string reportForFolderFilter_With_NonDefaultValue = "a694bc4f-e15a-11ea-9520-1c1b0d5450bd"; // ReportBasedOnSqlDefinedInFolderFilter_Added_To_Root_Node
			string reportForFolderFilter_With_NonDefaultValue_2 = "f0b08a95-e15a-11ea-9520-1c1b0d5450bd"; // ReportBasedOnSqlDefinedInFolderFilter_Added_To_NodeLevel
			string reportForFolderFilter_With_NonDefaultValue_3 = "31723d98-e214-11ea-9523-1c1b0d5450bd"; // ReportBasedOn_CurrentFolderFilter_and_CurrentEntityFilter
			string reportForFilter = "9b3489d3-e1ed-11ea-9521-1c1b0d5450bd"; // ReportWith_CurrentFolderFilter_and_CurrentEntityFilter

			#region Save original value

			// The account is read before any change so the finally block can write back the
			// captured UserIdentifier; the same object is later updated twice.
			Account logedInUserDetails = AccountService.Instance.GetByID(userContext, "ADMINISTRATOR ACCOUNT");
			string logedInUserIdentifier = logedInUserDetails.UserIdentifier;

			#endregion

			#endregion

			try
			{
				// Every Current User Filter case below matches the target fields against
				// "MainAdmin", so the account must carry this identifier before the report is
				// built.
				logedInUserDetails.UserIdentifier = "MainAdmin";
				AccountService.Instance.UpdateAccount(userContext, logedInUserDetails);

				// The flow must run after the account update, since the prepared rows are expected
				// to match the new identifier.
				FlowEngine.StartSyncFlow("04799749-e153-11ea-9520-1c1b0d5450bd", new DataPair("Add Or Remove", true));

				#region Test for Type: AccountID, CheckAll and UserIdentifier filters, when target field contains data matching to the data stored in Filter value.

				// The second argument is passed where other calls pass a folder ID, so the folder
				// filters in this report resolve against it.
				ReportViewContext reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForFolderFilter, reportForFilter);

				// will have to find filter, by name "Current User Filter" because in list of filters, we have Entity Filters and Current Folder Filter present
				CurrentUserReportFilter usersFilter = reportViewContext.Filters.FirstOrDefault(item => item.Name == "Current User Filter") as CurrentUserReportFilter;
				// Filter Type: AccountID, Expected value for: FirstName must be: 'MainAdmin', 'MainAdmin' and 'Customer'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "MainAdmin", "MainAdmin", "Customer" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: AccountID");

				// Filter data for value=MainAdmin, but type= EmailAddress, as target field does not contain matching data 'MainAdmin' in 'BusinessEmailAddress' or 'PrimaryEmailAddress' therefor no data will be returned 
				usersFilter.UserIdentifier = CurrentUserReportFilterType.EmailAddress;
				// Each re-read reuses the same context, passed by ref so the refreshed result
				// replaces the old one.
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				// Zero rows here, against three rows for AccountID, shows the filter compares only
				// the chosen field and does not fall back to others.
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: PrimaryEmailAddress, because target field doesn't have any matching data");

				// Filter Type: CheckAll, as the target stored in filter have matching data in target field i.e. filter value= 'MainAdmin' and target field contains data 'MainAdmin' in AccountID field therefor following will return data stored in target field 'FirstName'.
				usersFilter.UserIdentifier = CurrentUserReportFilterType.CheckAll;
				// CheckAll restores the AccountID result, so it must match when any identifier
				// field matches.
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				// Expected value for: FirstName must be: 'MainAdmin', 'MainAdmin' and 'Customer'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "MainAdmin", "MainAdmin", "Customer" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: CheckAll, because target field data will at least match with 'AccountID'");

				// Filter data for value= 'MainAdmin', but type= 'UserIdentifier', as target field does not contain matching data 'MainAdmin'  in 'UserName' field therefor no data will be returned 
				usersFilter.UserIdentifier = CurrentUserReportFilterType.UserIdentifier;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: UserIdentifier, because target field doesn't have any matching data");

				// Each section releases its context before a new one is built into the same
				// variable, so none is left open.
				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);
				#endregion

				#region Test for Type: PrimaryEmailAddress, CheckAll and UserIdentifier filters, when target field contains data matching to the data stored in Filter value.

				// Same filter report, but this report's stored filter value targets
				// PrimaryEmailAddress instead of AccountID, which changes both the default rows
				// and which types return nothing.
				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForFolderFilter_With_NonDefaultValue, reportForFilter);

				// will have to find filter, by name "Current User Filter" because in list of filters, we have Entity Filters and Current Folder Filter present
				usersFilter = reportViewContext.Filters.FirstOrDefault(item => item.Name == "Current User Filter") as CurrentUserReportFilter;

				// Filter Type: PrimaryEmailAddress, Expected value for: FirstName must be: 'MainAdmin', 'Customer' and 'User'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "MainAdmin", "Customer", "User" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: PrimaryEmailAddress");

				// Filter data for value= 'MainAdmin' (i.e. Stored in Target), but type= 'AccountID', as target field does not contain matching data 'MainAdmin'  in 'AccountID' or 'ID' field therefor no data will be returned 
				usersFilter.UserIdentifier = CurrentUserReportFilterType.AccountID;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: AccountID, because target field doesn't have any matching data");

				// Filter Type: CheckAll, as the target stored in filter have matching data in target field i.e. filter value= 'MainAdmin' and target field contains data 'MainAdmin' in PrimaryEmailAddress field therefor following will return data stored in target field 'FirstName'.
				usersFilter.UserIdentifier = CurrentUserReportFilterType.CheckAll;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				// Expected value for: FirstName must be: 'MainAdmin', 'Customer' and 'User'.
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "MainAdmin", "Customer", "User" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: CheckAll, because target field data will at least match with 'PrimaryEmailAddress'");

				// Filter data for value= 'MainAdmin', but type= 'UserIdentifier', as target field does not contain matching data 'MainAdmin'  in 'UserName' field therefor no data will be returned 
				usersFilter.UserIdentifier = CurrentUserReportFilterType.UserIdentifier;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: UserIdentifier, because target field doesn't have any matching data");

				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);
				#endregion

				#region Test for Type: UserIdentifier, CheckAll and UserIdentifier filters, when target field contains data matching to the data stored in Filter value.

				// These warnings record the live identifier and row data so a mismatch in the next
				// assertion can be traced to the account state.
				Log.Warn($"Current User ID: {userContext.UserID}");
				// Reading the account again, not logedInUserDetails, shows what the service holds
				// after the update.
				Log.Warn($"Current User UserIdentifier: {AccountService.Instance.GetByID(userContext, "ADMINISTRATOR ACCOUNT").UserIdentifier}");

				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForFolderFilter_With_NonDefaultValue_2, reportForFilter);

				// will have to find filter, by name "Current User Filter" because in list of filters, we have Entity Filters and Current Folder Filter present
				usersFilter = reportViewContext.Filters.FirstOrDefault(item => item.Name == "Current User Filter") as CurrentUserReportFilter;

				// Logged before the assertion so the actual first-column values survive in the log
				// when it fails.
				Log.Warn($"Total number of rows for Current UserIdentifier Filter: '{reportViewContext.ReportViewResult.Rows.Length}'");
				Log.Warn("Current UserIdentifier first row data : '" + string.Join(" ,", reportViewContext.ReportViewResult.Rows.Select(x => x.Data).Select(x => x[0]).Select(x => x.OutputValue.ToString()).ToArray()) + "'");

				// Filter Type: UserIdentifier, Expected value for: FirstName must be: 'MainAdmin', 'MainAdmin'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "MainAdmin", "MainAdmin" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: UserIdentifier");

				// Filter data for value= 'MainAdmin' (i.e. Stored in Target), but type= 'AccountID', as target field does not contain matching data 'MainAdmin'  in 'AccountID' or 'ID' field therefor no data will be returned 
				usersFilter.UserIdentifier = CurrentUserReportFilterType.AccountID;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: AccountID, because target field doesn't have any matching data");

				// Filter Type: CheckAll, as the target stored in filter have matching data in target field i.e. filter value= 'MainAdmin' and target field contains data 'MainAdmin' in AccountID field therefor following will return data stored in target field 'FirstName'.
				usersFilter.UserIdentifier = CurrentUserReportFilterType.CheckAll;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				// Expected value for: FirstName must be: 'MainAdmin' and 'MainAdmin'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "MainAdmin", "MainAdmin" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: CheckAll, because target field data will at least match with 'UserIdentifier'");

				// EmailAddress returns nothing here because this report's data matches only on
				// UserIdentifier.
				usersFilter.UserIdentifier = CurrentUserReportFilterType.EmailAddress;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: PrimaryEmailAddress, because target field doesn't have any matching data");

				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);
				#endregion

				#region Test for Type: AutoDetect filter.


				// Test for Entity Filters
				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForFolderFilter_With_NonDefaultValue_3, reportForFilter);

				// will have to find filter, by name "Current User Filter" because in list of filters, we have Entity Filters and Current Folder Filter present
				usersFilter = reportViewContext.Filters.FirstOrDefault(item => item.Name == "Current User Filter") as CurrentUserReportFilter;
				// Test for PrimaryEmailAddress user identifier: 'Baleno' and 'Aria', Users will be filtered based on PrimaryEmailAddress
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Baleno", "Aria" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: PrimaryEmailAddress");

				// In the AutoDetect case the default matched by PrimaryEmailAddress, so forcing
				// AccountID must clear the result.
				usersFilter.UserIdentifier = CurrentUserReportFilterType.AccountID;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: AccountID, because target field doesn't have any matching data");

				// CheckAll returns the same two rows as the default, consistent with the default
				// picking the identifier that matches.
				usersFilter.UserIdentifier = CurrentUserReportFilterType.CheckAll;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				// Test for PrimaryEmailAddress user identifier: 'Baleno' and 'Aria', Users will be filtered based on PrimaryEmailAddress because it's available and highest in priority
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "Baleno", "Aria" }, "Fail: Report Data is not matching, when filtered with Current User Filter with Type: CheckAll, because target field data will at least match with 'PrimaryEmailAddress'");

				usersFilter.UserIdentifier = CurrentUserReportFilterType.UserIdentifier;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current User Filter with Type: UserIdentifier, because target field doesn't have any matching data");

				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);

				#endregion
			}

			#region Post-Condition & Cleanup

			finally
			{
				// Cleanup order mirrors setup in reverse: remove the data first, then restore the
				// account identifier captured before the try.
				FlowEngine.StartSyncFlow("04799749-e153-11ea-9520-1c1b0d5450bd", new DataPair("Add Or Remove", false));
				// Restoring runs even when an assertion fails, so later tests see the
				// administrator's original identifier.
				logedInUserDetails.UserIdentifier = logedInUserIdentifier;
				AccountService.Instance.UpdateAccount(userContext, logedInUserDetails);
			}

			#endregion
		}

		// CurrentFolderFilter Test
		public void CurrentFolderFilter()
		{
			#region Pre-Conditions

			string reportForEntityFilter = "b4ddda41-e871-11ea-9536-1c1b0d5450bd"; // ReportWith_CurrentFolderFilter
			string reportForEntityFilter_with_NonDefaultValue = "c6c2e02b-eb6e-11ea-9544-1c1b0d5450bd"; // ReportNotInFolderBut_CurrentFolderFilter

			string reportForFilter = "9b3489d3-e1ed-11ea-9521-1c1b0d5450bd"; // ReportWith_CurrentFolderFilter_and_CurrentEntityFilter

			#endregion

			try
			{
				// This preparation flow takes "Check To Add" rather than "Add Or Remove"; the
				// finally block calls it with false.
				FlowEngine.StartSyncFlow("23bdac42-ea7d-11ea-9541-1c1b0d5450bd", new DataPair("Check To Add", true));

				#region Test to see if filter gets default value of Folder ID, the folder containing the report (report will start from this folder).

				// With the report's own ID as the folder argument, the filter falls back to the
				// folder that contains the report, which yields these three rows.
				ReportViewContext reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForEntityFilter, reportForFilter); // Reports Folder / '/Public/My Filters Folder'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "AMCA", "P-1", "P-8 Poseidon" }, "Fail: Report is expected to have data from Folder with ID:707c579a-e685-11e9-9c41-e0d55e923878");
				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);

				#endregion

				#region Test for Type: CheckAll, FolderId and FolderName filters, when target folder contains data.

				// Test data is in folder, created by 'Folder' flow: 34a82ea0-d2ec-11e8-aec1-806e6f6e6963
				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForEntityFilter, "a9f2d049-ac9a-11ea-94f1-1c1b0d5450bd"); // Folder 'Reportin UnitTest Directory' / '/Public/My Folder/ABC'
				// A different folder argument yields different rows from the same report, showing
				// the filter follows the folder passed in.
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "C-295", "Tu-160" }, "Fail: Report is expected to have data from Folder with ID:a9f2d049-ac9a-11ea-94f1-1c1b0d5450bd");
				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);

				// Test data is in folder, created by 'Folder' flow: 4b19c10c-e2e0-11e8-ae4c-806e6f6e6963
				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForEntityFilter, IN_FOLDER_FILTER_TEST_FOLDER_ID); // Folder 'Reportin UnitTest Directory' / '/Public/My Folder/Reporting UnitTest Directory'
				// Two later sections reuse this folder so that switching the filter type compares
				// against the same two rows.
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "B-2 Spirit", "F-117 Nighthawk" }, "Fail: Report is expected to have data from Folder with ID:707c579a-e685-11e9-9c41-e0d55e923878");

				// will have to find filter, by name "Current Folder Filter" because in list of filters, we have Entity Filters and Current Folder Filter present
				CurrentFolderReportFilter currentFolderFilter = reportViewContext.Filters.FirstOrDefault(item => item.Name == "Current Folder Filter") as CurrentFolderReportFilter;

				// below test CurrentFolderReportFilterType.FolderName, so it should not include data from folder with this name i.e. '/Public/My Folder/Reporting UnitTest Directory/ForSQLBasedReportFilters'
				currentFolderFilter.FilterType = CurrentFolderReportFilterType.FolderName;
				// FolderName yields zero here because the rows in this folder are stored by folder
				// ID, not by name.
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current Folder Filter with Type: FolderName, because target field doesn't have any matching data");

				// CheckAll brings back both rows, so it must match on folder ID when the name does
				// not match.
				currentFolderFilter.FilterType = CurrentFolderReportFilterType.CheckAll;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				// Target folder is getting matched with data stored using 'FolderID', following data confirms same
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "B-2 Spirit", "F-117 Nighthawk" }, "Fail: Report Data is not matching, when filtered with Current Folder Filter with Type: CheckAll, because target field data will at least match with 'Folder ID'");

				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);

				#endregion

				#region Test for Type: CheckAll, FolderId and FolderName filters, when target folder contains data.

				// This report is not inside a folder, yet it returns the same rows as the
				// in-folder report for the same arguments.
				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForEntityFilter_with_NonDefaultValue, reportForFilter); // Reports Folder / '/Public/My Filters Folder'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "AMCA", "P-1", "P-8 Poseidon" }, "Fail: Report is expected to have data from Folder with Name: SQL Based Report Filters");
				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);

				// Test data is in folder, created by 'Folder' flow: 34a82ea0-d2ec-11e8-aec1-806e6f6e6963
				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForEntityFilter_with_NonDefaultValue, "a9f2d049-ac9a-11ea-94f1-1c1b0d5450bd"); // Folder 'Reportin UnitTest Directory' / '/Public/My Folder/ABC'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "C-295", "Tu-160" }, "Fail: Report is expected to have data from Folder with Name: DB-Query Sourced Report");
				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);

				// Test data is in folder, created by 'Folder' flow: 4b19c10c-e2e0-11e8-ae4c-806e6f6e6963
				reportViewContext = runtimeService.BuildReportViewInfo((AbstractUserContext)userContext, reportForEntityFilter_with_NonDefaultValue, IN_FOLDER_FILTER_TEST_FOLDER_ID); // Folder 'Reportin UnitTest Directory' / '/Public/My Folder/Reporting UnitTest Directory'
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "B-2 Spirit", "F-117 Nighthawk" }, "Fail: Report is expected to have data from Folder with ID: EntityFilter");

				// will have to find filter, by name "Current Folder Filter" because in list of filters, we have Entity Filters and Current Folder Filter present
				currentFolderFilter = reportViewContext.Filters.FirstOrDefault(item => item.Name == "Current Folder Filter") as CurrentFolderReportFilter;

				// below test for CurrentFolderReportFilterType.FolderID, so it should not include data from folder with this ID i.e. '/Public/My Folder/Reporting UnitTest Directory/ForSQLBasedReportFilters'
				currentFolderFilter.FilterType = CurrentFolderReportFilterType.FolderId;
				// The reverse of the earlier case: this data is stored by folder name, so FolderId
				// matches nothing.
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				FrameworkUnitTestAssertion.Assert((int)reportViewContext.ReportViewResult.RowCount == 0, "Fail: No Data is expected, when filtered with Current Folder Filter with Type: FolderId, because target field doesn't have any matching data");

				// CheckAll must match through the folder name here, where earlier it matched
				// through the ID.
				currentFolderFilter.FilterType = CurrentFolderReportFilterType.CheckAll;
				ExecuteActionForReReadingActiveReportModel(ref reportViewContext);
				// Target folder is getting matched with data stored using 'FolderName', following data confirms same
				AssertColumnValuesByIndex(0, reportViewContext.ReportViewResult, new string[] { "B-2 Spirit", "F-117 Nighthawk" }, "Fail: Report Data is not matching, when filtered with Current Folder Filter with Type: CheckAll, because target field data will at least match with 'Folder Name'");

				runtimeService.ReleaseReportContext((AbstractUserContext)userContext, reportViewContext.ContextId);

				#endregion
			}

			#region Post-Condition & Cleanup

			finally
			{
				FlowEngine.StartSyncFlow("23bdac42-ea7d-11ea-9541-1c1b0d5450bd", new DataPair("Check To Add", false));
			}

			#endregion
		}

		public void URLAwareTextFieldFilter()
		{
			#region Pre-Condition

			string reportId = "d2d253b6-3f04-11e8-9bd3-902b34bb47a3"; // ReportWith_URLAwareTextFieldFilter

			#endregion

			#region Data Preparation & Execution

			// Keys follow "<filter name>.Value"; an empty string leaves that filter without a
			// constraint, as the next call shows.
			Dictionary<string, object> URLParameters = new Dictionary<string, object>();
			URLParameters.Add("outputtype", "Json");
			URLParameters.Add("First Name Contains.Value", "Sam");
			URLParameters.Add("Last Name Equals.Value", string.Empty);

			JArray arrayFromResponceStream = MakeReportAPICallAndGetRowsData(reportId, URLParameters);
			AssertColumnDataFromResponceStream(arrayFromResponceStream, "first_name", new string[] { "Samuel" }, "Fail: Response does not have expected rows data, when 'First Name Contains.Value' parameter has value: 'Sam'");

			// Both keys are sent every time; clearing the first one is what isolates the Last Name
			// filter.
			URLParameters["First Name Contains.Value"] = string.Empty;
			URLParameters["Last Name Equals.Value"] = "Rivera";
			arrayFromResponceStream = MakeReportAPICallAndGetRowsData(reportId, URLParameters);
			AssertColumnDataFromResponceStream(arrayFromResponceStream, "first_name", new string[] { "Alex", "Andrew" }, "Fail: Response does not have expected rows data, when 'Last Name Equals.Value' parameter has value: 'Rivera'");

			#endregion
		}

		public void URLAwareNumericFieldFilter()
		{
			#region Pre-Condition

			string reportId = "a150c18c-4181-11e8-9bd3-902b34bb47a3"; //  ReportWith_URLAwareNumericFieldFilter

			#endregion

			#region Data Preparation & Execution

			Dictionary<string, object> URLParameters = new Dictionary<string, object>();
			URLParameters.Add("outputtype", "Json");
			// The bounds are exclusive below and inclusive above: 22 to 27 returns 25 and 27, and
			// 27 counts because the upper bound is inclusive.
			URLParameters.Add("Age Greater Than.Value", 0);
			URLParameters.Add("Age Less Than Or Equal To.Value", 50);

			JArray arrayFromResponceStream = MakeReportAPICallAndGetRowsData(reportId, URLParameters);
			// Five rows is the full set the report returns when the bounds are 0 and 50.
			FrameworkUnitTestAssertion.Assert(arrayFromResponceStream.Count == 5, $"Fail: Response does not have expected rows data, when parameter 'Age Greater Than.Value' set to '0' and 'Age Less Than Or Equal To.Value' set to 50 , Expected : 5, Actual : {arrayFromResponceStream.Count}");

			URLParameters["Age Greater Than.Value"] = 22;
			URLParameters["Age Less Than Or Equal To.Value"] = 27;
			arrayFromResponceStream = MakeReportAPICallAndGetRowsData(reportId, URLParameters);
			AssertColumnDataFromResponceStream(arrayFromResponceStream, "age", new string[] { "25", "27" }, "Fail: Response does not have expected rows data, when parameter 'Age Greater Than.Value' set to '22' and 'Age Less Than Or Equal To.Value' set to 27");

			URLParameters["Age Greater Than.Value"] = 0;
			URLParameters["Age Less Than Or Equal To.Value"] = 10;
			arrayFromResponceStream = MakeReportAPICallAndGetRowsData(reportId, URLParameters);
			// No row has an age of 10 or less, so an empty array is the expected result, not a
			// failure of the call.
			FrameworkUnitTestAssertion.Assert(arrayFromResponceStream.Count == 0, $"Fail: Response does not have expected any rows data, when parameter 'Age Greater Than.Value' set to '0' and 'Age Less Than Or Equal To.Value' set to 10 , Expected : 0, Actual : {arrayFromResponceStream.Count}");

			#endregion
		}
	}
}
#pragma warning restore CS0219 // Variable is assigned but its value is never used
