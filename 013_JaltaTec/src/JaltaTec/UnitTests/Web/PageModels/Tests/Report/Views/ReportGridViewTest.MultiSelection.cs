using System;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
	[TestFixture]
	partial class ReportGridViewTest : BaseUnitTest
	{

		[Test]
		public void MultiSelectionTest()
		{
			// Accounts are read before the browser run because the select-all checks expect the
			// grid row count to equal this number of accounts.
			Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
			WebTestRunner.RunTest(driver =>
			{
				//Create HomePage object
				HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);

				//Wait for loading page dialog
				homePage.WaitForPortalSpinner();

				//Get Report Viewer component
				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
				// The spinner must be gone before the row action is run, or the report row may not
				// be present yet.
				reportViewer.ReportViewer.WaitUntilSpinnerGone();

				string reportName = "BasicGridViewTestReport";
				reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

				RunReportDialog dialog = new RunReportDialog(homePage, reportName);
				// The dialog's report part is forced into grid mode because every helper used
				// below works on the grid view.
				dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
				// Both load checks run before the try block. If they fail, the finally block is
				// skipped, since nothing has been changed yet.
				FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
				FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
				try
				{
					//Enable multi-select (OOTB) with that icon inside the Report header next the the Close Report Icon
					dialog.ReportViewerPart.ReportHeader.EnableMultiSelectMode();

					//Select by clicking on icon
					int rowIndex = 0;
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectionIconVisible(rowIndex), $"Fail: Report: Multi-Selection Icon for first row is not visible");
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(rowIndex);
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(rowIndex, true, 2), $"Fail: Report: Multi-Selection Icon for first row is not checked after clicking on it");

					rowIndex = 1;
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectionIconVisible(rowIndex), $"Fail: Report: Multi-Selection Icon for second row is not visible");
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(rowIndex);
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(rowIndex, true, 2), $"Fail: Report: Multi-Selection Icon for second row is not checked after clicking on it");

					rowIndex = 2;
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectionIconVisible(rowIndex), $"Fail: Report: Multi-Selection Icon for third row is not visible");
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(rowIndex);
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(rowIndex, true, 2), $"Fail: Report: Multi-Selection Icon for third row is not checked after clicking on it");

					//When row selection done check whether 3 rows are selected
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.GetSelectedRowsCount() == 3,
																		 "Fail: Report: After multi-selection action performed it is expected that 3 rows will be selected but they are not selected here.");

					//Also Check whether OOTB Group action dialog is visible
					GroupActions groupActionsDialog = new GroupActions(driver);
					// The group action list only appears once rows are selected in multi select
					// mode, so it is checked while three rows are still picked.
					FrameworkUnitTestAssertion.Assert(groupActionsDialog.IsVisibleWithWait(5), $"Fail: Report: Group Action List dialog box is not visible after multi-selection operation performed");

					//De-select the second row
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(1);
					FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(1, true, 2), $"Fail: Report: Multi-Selection Icon for second row (which is already checked) is not un-checked after clicking on it ");

					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.GetSelectedRowsCount() == 2,
																		 "Fail: Report: After 1 row de-selected form 3 selected rows, it is expected that 2 rows are be selected. But here count is not 2.");

					//De-selct another row
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(2);
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.GetSelectedRowsCount() == 1,
																		 "Fail: Report: After 2 rows de-selected form 3 selected rows, it is expected that 1 row is selected. But here count is not 1.");

					//To automate select all and de-select all features check whether search all icon is visible
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasSelectAllIconVisible(), $"Fail: Report: After multi- selection enabled, Select all icon not visible");

					//Select All rows to check "Select all" feature
					dialog.ReportViewerPart.GridView.SelectAllRows();

					// The expected count has no fixed number because it follows however many
					// accounts exist when the test runs.
					int accountCount = accounts.Count();
					// The wait variant is used because selecting every row can update the count
					// later than the click itself.
					FrameworkUnitTestAssertion.Assert(
						dialog.ReportViewerPart.GridView.MatchSelectedRowCountWithWait(accountCount),
						$"Fail: Report: After selecting all rows by clicking select all button, It is expected that all '{accountCount}' rows should be selected, but selected row count is '{dialog.ReportViewerPart.GridView.GetSelectedRowsCount()}'.");

					//De-select all rows to check "De-select all" feature
					dialog.ReportViewerPart.GridView.SelectAllRows();

					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.GetSelectedRowsCount() == 0,
																		 "Fail: Report: After delecting all rows by clicking de-select all button, It is expected that 0 rows will be selected, but selected row count is not 0.");

					//Now Enable Single- Select mode and after that individual rows should no contain any checkbox icon and "Select all/ De-select All" either
					dialog.ReportViewerPart.ReportHeader.EnableSingleSelectMode();
					// After switching to single select, the select-all icon and the row checkboxes
					// must both be hidden.
					FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.HasSelectAllIconVisible(), $"Fail: Report: After Single- selection enabled, select all icon should not be visible");
					FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.HasRowSelectionIconVisible(0), $"Fail: Report: Multi-Selection Icon for first row is visible is still visible when Single-Select is enabled");
				}
				finally
				{
					// Resetting the header in the finally block runs even when an assertion fails.
					// This keeps a failed run from leaving multi select on for later tests.
					dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
					// The dialog is opened again in grid mode after the reset, so the report is
					// left in the view it started in.
					dialog = new RunReportDialog(homePage, reportName);
					dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
				}
			});
		}

		[Test]
		public void MultiSelectionByKeysTest()
		{
			// Accounts are read before the browser run because the Ctrl+A check expects the grid
			// row count to equal this number of accounts.
			Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
			WebTestRunner.RunTest(driver =>
			{
				//Create HomePage object
				HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);

				//Wait for loading page dialog
				homePage.WaitForPortalSpinner();

				//Get Report Viewer component
				ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
				// The spinner must be gone before the row action is run, or the report row may not
				// be present yet.
				reportViewer.ReportViewer.WaitUntilSpinnerGone();

				string reportName = "BasicGridViewTestReport";
				reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

				RunReportDialog dialog = new RunReportDialog(homePage, reportName);
				// The dialog's report part is forced into grid mode because every helper used
				// below works on the grid view.
				dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
				// Both load checks run before the try block. If they fail, the finally block is
				// skipped, since nothing has been changed yet.
				FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
				FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
				try
				{
					//Enable multi-select (OOTB) with that icon inside the Report header next the the Close Report Icon
					dialog.ReportViewerPart.ReportHeader.EnableMultiSelectMode();
					//Select by clicking on icon
					int rowIndex = 0;
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectionIconVisible(rowIndex), $"Fail: Report: Multi-Selection Icon for first row is not visible");
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(rowIndex);
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(rowIndex, true, 2), $"Fail: Report: Multi-Selection Icon for first row is not checked after clicking on it");

					//Do multi-selection using shift key
					dialog.ReportViewerPart.GridView.DoMultipleSelectionByShiftKey(2);

					//Check [Row Selection Icon entity is checked (have Condition Selected in the Properties) for rows at index 1  and 2] is checked
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(1, true, 2)
																				,"Fail: Report: Multi-Selection Icon for second row is not checked after performing multi-select action by using shift key");
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(2, true, 2)
																				, $"Fail: Report: Multi-Selection Icon for third row is not checked after performing multi-select action by using shift key");


					//Verify same actions with Mouse and keys combined

					//Start with Single Select mode to refresh the report
					dialog.ReportViewerPart.ReportHeader.EnableSingleSelectMode();
					//Enable Multi select again
					dialog.ReportViewerPart.ReportHeader.EnableMultiSelectMode();

					//Select by mouse click
					rowIndex = 2;
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectionIconVisible(rowIndex), $"Fail: Report: Multi-Selection Icon for third row is not visible");
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(rowIndex);
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(rowIndex, true, 2), $"Fail: Report: Multi-Selection Icon for third row is not checked after clicking on it");

					//Do multi-selection using Shift and arrow down (till index 4)
					dialog.ReportViewerPart.GridView.DoMultipleRowsSelectionByNavigationKeys("down", 2); //Shift key is default

					//Check Multi-Select icon is visible for rows at index 3 and 4 after performing Multi-select selection by shift and Arrow down keys
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(3, true, 2)
																				, $"Fail: Report: Multi-Selection Icon for forth row is not checked after performing multi-select action by using shift + ArrowDown key");
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(4, true, 2)
																				, $"Fail: Report: Multi-Selection Icon for fifth row is not checked after performing multi-select action by using + ArrowDown key");

					//Check 3 rows are selected
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.GetSelectedRowsCount() == 3,
																		 $"Fail: Report: After performing multi-select action by using shift+ArrowDown keys, It is expected that 3 rows will be selected");


					//Do multi-selection using Shift and Arrow up to move upto first row
					dialog.ReportViewerPart.GridView.DoMultipleRowsSelectionByNavigationKeys("up", 4); //Shift key is default

					//Check Multi-Select icon is visible for rows at index 1 and 0 after performing Multi-select selection by shift and Arrow up keys
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(1, true, 2)
																				, $"Fail: Report: Multi-Selection Icon for second row is not checked after performing multi-select action by using shift+ArrowUp key");
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowSelectIconChecked(0, true, 2)
																				, $"Fail: Report: Multi-Selection Icon for first row is not checked after performing multi-select action by using shift+ArrowUp key");

					//Check 3 rows are selected
					FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.GetSelectedRowsCount() == 3,
																		 $"Fail: Report: After performing multi-select action by using shift+ArrowUp keys, It is expected that 3 rows will be selected");

					//To Select all and de-select all test go back and refresh current report
					dialog.ReportViewerPart.ReportHeader.EnableSingleSelectMode();
					//Enable Multi select again
					dialog.ReportViewerPart.ReportHeader.EnableMultiSelectMode();
					//Whether multi select enabled or not need to deselect current selected rows which includes por multi-select projects 3 row selection is there and current scenario for OOTB
					//where 1 row selection is there. Repor tno can be refreshed by any mode (single or multi-select to cleanup all avaialbale row selections coming from previous scenarios to make it clean)
					dialog.ReportViewerPart.GridView.ClickOnMultiSelectIconFromRow(0);

					//Select all rows by using Ctr+A key, Verify whether all account rows are selected
					dialog.ReportViewerPart.GridView.SelectAllRowsByKeys();
					// The expected count has no fixed number because it follows however many
					// accounts exist when the test runs.
					int accountCount = accounts.Count();
					FrameworkUnitTestAssertion.Assert(
						dialog.ReportViewerPart.GridView.MatchSelectedRowCountWithWait(accountCount),
						$"Fail: Report: After selecting all rows by Ctrl+A, It is expected that all '{accountCount}' rows should be selected, but selected row count is '{dialog.ReportViewerPart.GridView.GetSelectedRowsCount()}'.");
				}
				finally
				{
					// Resetting the header in the finally block runs even when an assertion fails.
					// This keeps a failed run from leaving multi select on for later tests.
					dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}
	}
}
