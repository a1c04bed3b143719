/*
 * Browser tests for a report viewer's grid view, each run through WebTestRunner with a
 * RemoteWebDriver and page objects that wrap the UI. Every test opens a HomePage for a folder and
 * page name, looks up the report viewer part by its component id, switches it to grid mode, and
 * asserts that the part and the grid have loaded. The tests then drive the grid through
 * ReportHeader (refresh, grid filter layer) and GridView (row selection, header sort icons), and
 * assert on what the grid shows. Expected cell values are built from the accounts returned by
 * AccountService, so the checks follow the stored data rather than fixed strings.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {
        private const string NEW_GRID_VIEW_FOLDER_ID = "c60483b5-8ed7-11ea-94a5-1c1b0d5450bd";

        /// <summary>
        /// Checks the column headers and their tooltips and the email column values. It then checks
        /// that a single selected row and a two-row multi-selection both survive a report refresh,
        /// and that the group actions dialog stays open.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "BasicTestPage";
            // Accounts are read through the service layer with the current user context, before
            // the browser session starts, and are used only to build the expected email list.
            var accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner();
                // SetMode returns the part, so the lookup and the switch to grid mode fit in one
                // expression.
                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("38408125-b2f4-42c9-b87a-044635f82576").SetMode(ReportViewMode.Grid);

                // The assertions below read the grid, so they only hold once the loading spinner
                // has cleared.
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.IsReportViewerPartLoaded(), "Basic Test Report Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                #region Verifying Column Name

                // Headers are compared in upper case here, while the tooltips below use mixed
                // case, so each check must keep its own casing.
                string[] expectedColNames = new[] { "ACCOUNT ID", "EMAIL ADDRESS", "ACCOUNT TYPE", "CREATED ON DATE" };
                reportViewerPart1.ReportViewer.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : RVSP : Grid view Column names from loaded report viewer is not matching with expected values");
                #endregion

                #region Verifying column header tooltips
                // The second argument is the zero-based column position, so 0 to 3 follow the same
                // order as the expected column names.
                reportViewerPart1.ReportViewer.GridView.AssertColumnHeaderHasTooltip("Account Id", 0);
                reportViewerPart1.ReportViewer.GridView.AssertColumnHeaderHasTooltip("Email Address", 1);
                reportViewerPart1.ReportViewer.GridView.AssertColumnHeaderHasTooltip("Account Type", 2);
                reportViewerPart1.ReportViewer.GridView.AssertColumnHeaderHasTooltip("Created On Date", 3);
                #endregion

                #region Single Selection
                // On this page Email Address is column 1, and its values are expected in email
                // order. For example, emails c, a, b in the data must appear as a, b, c.
                var expectedEmails = accounts.OrderBy(t => t.EmailAddress).Select(t => t.EmailAddress).ToArray();
                reportViewerPart1.ReportViewer.GridView.AssertColumnValues("Email Address", 1, expectedEmails,
                    "Fail : RVSP : Specified Column data values not matching with expected values");

                // Row ids are zero-based strings, so id "1" is the second row, as the failure text
                // says.
                reportViewerPart1.ReportViewer.GridView.SelectRowById("1");
                // The selection state is read with a wait of up to two seconds, because the
                // highlight may appear after the click returns.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(2)),
                    "Fail: second row is not selected, after selecting it");

                // After a refresh the grid reloads, so each check that follows comes after the
                // spinner wait.
                reportViewerPart1.ReportViewer.ReportHeader.Refresh();
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                // On this page a single selection is kept across a refresh: row "1" must still be
                // selected.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(2)),
                    "Fail: RVSP: Expecting second row should be selected after refresh, but it is not selected.");
                #endregion

                #region Multi Selection
                // ClickOnGridFilter opens the filter layer, and its methods chain. Multi-select
                // takes effect only when Apply is called.
                reportViewerPart1.ReportViewer.ReportHeader.ClickOnGridFilter()
                    .ToggleMultiSelect()
                    .Apply();

                // Multi-select mode is confirmed on the header before the per-row selection icons
                // are used.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, "Fail: RVSP: MultiSelectMode is not enabled, even after enabling it.");

                // Multi-select rows are addressed by integer index, so 1 and 3 are the second and
                // fourth rows.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectionIconVisible(1), "Fail: RVSP: Multi-Selection Icon for second row is not visible");
                reportViewerPart1.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(1),
                    "Fail: RVSP: Multi-Selection Icon for second row is not checked after clicking on it");

                reportViewerPart1.ReportViewer.ReportHeader.Refresh();
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();
                // The checked icon on row 1 must survive a refresh before a second row is added.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(1),
                        "Fail: RVSP:  Multi-Selection Icon for second row is expected to be checked even after report refresh");


                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectionIconVisible(3), "Fail: RVSP: Multi-Selection Icon for fourth row is not visible");
                reportViewerPart1.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(3);
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(3),
                    "Fail: RVSP: Multi-Selection Icon for fourth row is not checked after clicking on it");

                // After rows 1 and 3 are clicked, the grid must report exactly two selected rows.
                var count = reportViewerPart1.ReportViewer.GridView.GetSelectedRowsCount();
                FrameworkUnitTestAssertion.Assert(count == 2, $"Fail: RVSP: After multi-selection expected two row to be selected but getting selected row count as : {count}");

                // With more than one row selected, the group actions dialog is expected. A single
                // selected row gets a context menu instead, as the reset test shows.
                GroupActions groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(), "Group actions dialog not get opened after multiple selection.");
                #endregion

                // Refresh scenario
                reportViewerPart1.ReportViewer.ReportHeader.Refresh();
                // A third refresh checks that the two-row selection, and the dialog it opens, are
                // both kept.
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                // CHECK SELECTION SHOULD BE PRESERVED AFTER REFRESH
                count = reportViewerPart1.ReportViewer.GridView.GetSelectedRowsCount();
                FrameworkUnitTestAssertion.Assert(count == 2, $"Fail: RVSP: After Refreshing grid view selected rows should be selected , but getting selected row count as : {count}");

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(1),
                    "Fail: RVSP: Expecting second row should be selected after refresh, but it is not selected.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(3),
                    "Fail: RVSP: Expecting fourth row should be selected after refresh, but it is not selected.");

                // A new GroupActions object is built after the refresh instead of reusing the one
                // made before it.
                groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(), "Group actions dialog expected to be displayed even on report refresh");
            });
        }

        /// <summary>
        /// Repeats the selection steps of BasicTest on a different page, where a refresh is
        /// expected to clear selections. A single selection falls back to row "0", a
        /// multi-selection drops to zero rows and its group actions dialog closes, and multi-select
        /// mode itself stays enabled.
        /// </summary>
        [Test]
        public void ResetSelectionOnRefresh()
        {
            string pageName = "BasicGridViewTestPage";
            string componentId = "f82b7275-9285-41a6-96e2-7877b6d98994";
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Uses the shared folder id constant and the same component id as
                // BasicSortingTest.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>(componentId).SetMode(ReportViewMode.Grid);
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                #region Single Selection Test
                reportViewerPart1.ReportViewer.GridView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(2)),
                    "Fail: RVSP: Second row is not selected after selecting it.");

                reportViewerPart1.ReportViewer.ReportHeader.Refresh();
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();
                // The spinner wait is called twice before the selection check.
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();
                // After the refresh the selection moves back to row "0", not row "1" that was
                // selected before it.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(2)),
                    "Fail: RVSP: Expecting first row (default selected row) should be selected after refresh, but it is not selected.");
                #endregion

                #region Multi Selection Test
                // The filter layer is held in a variable before toggling, unlike the chained call
                // in BasicTest.
                var gridViewFilterLayer = reportViewerPart1.ReportViewer.ReportHeader.ClickOnGridFilter();
                gridViewFilterLayer.ToggleMultiSelect().Apply();
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, "Fail: RVSP: MultiSelectMode is not enabled, even after enabling it.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectionIconVisible(1), "Fail: RVSP: Multi-Selection Icon for second row is not visible");
                reportViewerPart1.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(1),
                    "Fail: RVSP: Multi-Selection Icon for second row is not checked after clicking on it");

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectionIconVisible(3), "Fail: RVSP: Multi-Selection Icon for fourth row is not visible");
                reportViewerPart1.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(3);
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(3),
                    "Fail: RVSP: Multi-Selection Icon for fourth row is not checked after clicking on it");

                var count = reportViewerPart1.ReportViewer.GridView.GetSelectedRowsCount();
                // Two rows are selected here, matching BasicTest, so the refresh below is what
                // differs between the two pages.
                FrameworkUnitTestAssertion.Assert(count == 2, $"Fail: RVSP: After multi-selection expected two row to be selected but getting selected row count as : {count}");
                GroupActions groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(), "Group actions dialog not get opened after multiple selection on textViewWithDontShowActions.");
                #endregion

                // Refresh scenario
                reportViewerPart1.ReportViewer.ReportHeader.Refresh();
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                // CHECK SELECTION SHOULD BE REMOVED AFTER REFRESH
                groupActions = new GroupActions(driver);
                // The group actions menu must be gone once the selection is cleared.
                FrameworkUnitTestAssertion.Assert(groupActions.IsActionMenuNotDisplayed(), "Fail: RVSP: Group Action List dialog box is still visible after refresh operation is performed");
                count = reportViewerPart1.ReportViewer.GridView.GetSelectedRowsCount();
                // All selections must be dropped, so the count is zero, not two.
                FrameworkUnitTestAssertion.Assert(count == 0, $"Fail: RVSP: After Refreshing grid view all selected row should be deselcted , but getting selected row count as : {count}");

                // Multi-select mode must stay on after the refresh, so the row icon can be clicked
                // again without reopening the filter layer.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, "Fail: RVSP: MultiSelectMode is not enabled, even after enabling it.");
                reportViewerPart1.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(1),
                    "Fail: RVSP: Multi-Selection Icon for second row is not checked after clicking on it");
                var contextMenu = new ContextMenu(driver);
                // With only one row checked, a context menu is expected rather than the group
                // actions dialog.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Context menu for only one selected row is expected to be displayed");
                reportViewerPart1.ReportViewer.ReportHeader.Refresh();
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();
                // Passing false expects the icon to be unchecked, as the failure text shows. A
                // refresh clears even a single multi-select check.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.HasRowSelectIconChecked(1, false),
                    "Fail: RVSP: Multi-Selection Icon for second row is checked even after report refresh");
                contextMenu = new ContextMenu(driver);
                // A new ContextMenu object confirms the menu closed along with the selection.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsActionMenuNotDisplayed(), "Fail: Context menu for only one selected is not expected to be displayed after report refresh");
            });
        }

        /// <summary>
        /// Sorts the email column through the grid filter layer (ascending, reset button,
        /// descending, None option) and through the header sort icon. After each step it compares
        /// the column against lists built from the account data.
        /// </summary>
        [Test]
        public void BasicSortingTest()
        {

            // The same folder and page as ResetSelectionOnRefresh, so Email Address sits at column
            // index 2 here, not 1 as in BasicTest.
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "BasicGridViewTestPage";
            var accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
            //This will be initial order because by default its 'Account ID'
            var expectedInitialEmailId = accounts.OrderBy(t => t.AccountID).Select(t => t.EmailAddress).ToArray();
            
            // The expected lists are computed once, before the browser starts, and are reused by
            // every sort check inside the delegate.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                string componentId = "f82b7275-9285-41a6-96e2-7877b6d98994";
                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Grid mode is set through the property here, instead of the chained SetMode call
                // used in the other tests.
                reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.IsReportViewerPartLoaded(), "Basic Test Report Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // The column is found by this name together with index 2 in every grid call below.
                var columnName = "Email Address";

                // The sort steps run inside try so that the header dialog cleanup in finally runs
                // whether the assertions pass or throw.
                try
                {
                    reportViewerPart1.ReportViewer.GridView.AssertSortingOrder(columnName, 2, SortingOrder.None); // because by default table is ordered by 'Account ID'

                    // Before any sort is applied, the column must match the account-id order.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, expectedInitialEmailId,
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values");

                    reportViewerPart1.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(columnName, SortingOrder.Ascending)
                        .Apply();
                    // The ascending list is the initial list re-sorted with LINQ's default string
                    // ordering. For example, c, a, b becomes a, b, c, and the grid's own sort must
                    // agree with that ordering.
                    var ascOrderExpectedDataValues = expectedInitialEmailId.OrderBy(x => x).ToArray();
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, ascOrderExpectedDataValues,
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after applying ascending sort on it.");

                    //Reset Using reset button from sort filter dialog box
                    reportViewerPart1.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    // Reset in the filter layer must bring back the unsorted account-id order.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, expectedInitialEmailId,
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after resetting sorting by reset button.");

                    //Check for descending order
                    reportViewerPart1.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting(columnName, SortingOrder.Descending)
                        .Apply();
                    // The descending list is the same data in reverse sort order. For example, c,
                    // a, b becomes c, b, a.
                    var descOrderExpectedDataValues = expectedInitialEmailId.OrderByDescending(x => x).ToArray();
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, descOrderExpectedDataValues,
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after applying descending sort on it");

                    //Reset Using 'None' value from 'Order' dropdown and clicking on apply button.

                    reportViewerPart1.ReportViewer.ReportHeader.ClickOnGridFilter()
                       .AddSorting(columnName, SortingOrder.None, true)
                        .Apply();
                    // Choosing None in the filter layer must give the same order as the reset
                    // button.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, expectedInitialEmailId,
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after resetting sorting from dropdown.");

                    //Check using sorting icons from grid header
                    reportViewerPart1.ReportViewer.GridView.AssertSortingOrder(columnName, 2, SortingOrder.None);
                    // Each header toggle moves the sort state one step: None, then Ascending, then
                    // Descending, then back to None, as the three state asserts show.
                    reportViewerPart1.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(columnName, 2);
                    reportViewerPart1.ReportViewer.GridView.AssertSortingOrder(columnName, 2, SortingOrder.Ascending);
                    // The header icon must produce the same ascending order as the filter layer,
                    // so the list built earlier is reused.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, ascOrderExpectedDataValues,
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after applying ascending sort on it.");

                    reportViewerPart1.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(columnName, 2);
                    reportViewerPart1.ReportViewer.GridView.AssertSortingOrder(columnName, 2, SortingOrder.Descending);
                    // The second toggle must match the descending list from the filter layer.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, descOrderExpectedDataValues,
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after applying descending sort on it");

                    reportViewerPart1.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(columnName, 2);
                    reportViewerPart1.ReportViewer.GridView.AssertSortingOrder(columnName, 2, SortingOrder.None);
                    // The third toggle removes the sort, so the column returns to the account-id
                    // order it started with.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues(columnName, 2, expectedInitialEmailId,
                        $"Fail : RVSP : '{columnName}' column data values not matching after removing sorting from sorting icon on column header");
                }
                finally
                {
                    // allow the report header to close if it still has first a reset exposed
                    reportViewerPart1.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
