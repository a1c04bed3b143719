/*
 * Two NUnit browser tests drive a report viewer's grid view through its multi-selection mode,
 * using page-object classes over a Selenium driver handed to each test by WebTestRunner.
 * MultiSelectionTest selects rows by their selection icons, by select-all and by turning
 * multi-select off and on, and checks the selected-row count and which action UI appears.
 * MultiSelectionByKeysTest builds selections with Shift-click, Shift plus arrow keys and a
 * keyboard select-all, and takes its expected total from the accounts read through the service
 * layer. Each test resets the report header in a finally block so the grid's selection settings do
 * not carry into later tests.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using GroupActions = JaltaTec.UnitTests.Web.PageModels.Action.GroupActions;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Runs on a report page that shows 500 rows, so select-all and the group action label can
        /// be checked against a known total.
        /// </summary>
        [Test]
        public void MultiSelectionTest()
        {
            string pageName = "LargeDataReport";

            // Id of the report viewer part to locate on the page; both the test body and the
            // finally block look it up by this value.
            string componentId = "a374bd4f-6a3d-42cb-9622-48ac9911e204";

            // The lambda receives the live driver; every page object below is built from it, and
            // all checks run inside this callback.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                // SetMode returns the part itself, so the grid mode is applied and the result kept
                // in one statement; the spinner wait lets the grid render before it is queried.
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId).SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // Everything after loading sits in try so that the finally block resets the header
                // even when an assertion throws midway.
                try
                {
                    // Waits up to 30 seconds for exactly 500 data rows, because each later count
                    // (3, 2, 1, 500, 0) is checked against this starting state.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(500, TimeSpan.FromSeconds(30)), $"Fail: Not getting expected number of rows on report viewer, expected number of rows as '500' but getting '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'.");

                    GridViewFilterLayer filterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Turning multi-select on through the filter layer is what makes the per-row
                    // selection icons and the select-all icon appear.
                    filterLayer.ToggleMultiSelect().Apply();
                    reportViewerPart.WaitUntilSpinnerGone();

                    int firstRow = 0;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisibleWithWait(firstRow), "Fail: RVSP: Multi-Selection Icon for first row is not visible");

                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(firstRow);

                    // The boolean argument is the expected checked state and the number is the
                    // wait, so this waits up to 10 seconds for the icon to become checked.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(firstRow, true, 10), "Fail: RVSP: Multi-Selection Icon for first row is not checked after clicking on it");

                    int secondRow = 1;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisibleWithWait(secondRow), "Fail: RVSP: Multi-Selection Icon for second row is not visible");

                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(secondRow);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(secondRow, true, 10), "Fail: RVSP: Multi-Selection Icon for second row is not checked after clicking on it");

                    int thirdRow = 2;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisibleWithWait(thirdRow), "Fail: RVSP: Multi-Selection Icon for third row is not visible");

                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(thirdRow);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(thirdRow, true, 2), "Fail: RVSP: Multi-Selection Icon for third row is not checked after clicking on it");

                    // Three separate icon clicks must add up to three selected rows, which shows
                    // that clicks add to the selection and do not replace it.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(3, 5), $"Fail: RVSP: After multi-selection action performed it is expected that 3 rows will be selected but they are not selected here. Actual selected row count: {reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}");

                    // The group action dialog is expected once more than one row is selected.
                    GroupActions groupActionDialog = new GroupActions(driver);

                    FrameworkUnitTestAssertion.Assert(groupActionDialog.IsVisibleWithWait(5), "Fail: RVSP: Group Action List dialog box is not visible after multi - selection operation performed");

                    // The expected action label changes with the selection size, here 3/3; later
                    // steps expect 2/2 and 500/500.
                    FrameworkUnitTestAssertion.Assert(groupActionDialog.HasActionPresent("Change Title 3/3", 5), "Group actions dialog not showing correct actions.");

                    // A second click on an already checked icon clears it, so the count drops from
                    // 3 to 2 and the dialog label has to follow.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(secondRow);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(secondRow, false, 10), "Fail: RVSP: Multi-Selection Icon for second row (which is already checked) is not un-checked after clicking on it ");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(2, 5), $"Fail: RVSP: After 1 row deselected form 3 selected rows, it is expected that 2 rows are be selected. But here count is {reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}.");

                    FrameworkUnitTestAssertion.Assert(groupActionDialog.HasActionPresent("Change Title 2/2", 5), "Group actions dialog not showing correct actions.");

                    // Clearing the third row leaves only the first row selected, which is the case
                    // that swaps the group dialog for a single-entity context menu.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(thirdRow);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(1, 5), $"Fail: RVSP: After 2 rows deselected form 3 selected rows, it is expected that 1 row is selected. But here count is {reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}.");

                    // With one row selected the context menu, not the group action dialog, is
                    // expected to offer the plain "Change Title" action.
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: RVSP: Single Entity action Context Menu is not visible after only selecting one row");

                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Change Title", 5), "Fail: RVSP: Single Entity action Context Menu is does not have expected action");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasSelectAllIconVisible(), "Fail: RVSP: After multi- selection enabled, Select all icon not visible");

                    // Select-all covers all 500 loaded rows, so the wait is widened to 30 seconds,
                    // as for the first load.
                    reportViewerPart.ReportViewer.GridView.SelectAllRows();
                    reportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(500, 30), $"Fail: RVSP: After selecting all rows by clicking select all button, It is expected that all '500' rows should be selected, but selected row count is '{reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}'.");

                    // A fresh page object is built for the dialog that appears after select-all
                    // rather than reusing the earlier instance.
                    groupActionDialog = new GroupActions(driver);

                    FrameworkUnitTestAssertion.Assert(groupActionDialog.IsVisibleWithWait(5), "Fail: RVSP: Group Action  dialog box is not visible after selecting all row via 'Select All Row' icon");

                    FrameworkUnitTestAssertion.Assert(groupActionDialog.HasActionPresent("Change Title 500/500", 5), "Group actions dialog not showing correct actions.");

                    // Waits up to 5 seconds for an error dialog; a null result means none appeared
                    // while all 500 rows were selected.
                    ErrorDialog errorActionDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                    FrameworkUnitTestAssertion.AssertIsNull(errorActionDialog, "Error dialog is displayed when selecting all row together via 'Select All Row' icon when report viewer displays 500 rows per page");

                    // The same select-all control clears the selection when every row is already
                    // selected, so the next check expects zero.
                    reportViewerPart.ReportViewer.GridView.SelectAllRows();
                    reportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(0, 5), "Fail: RVSP: After De-selecting all rows by clicking De-select all button, It is expected that 0 rows will be selected, but selected row count is not 0.");

                    filterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Toggling a second time turns multi-select off; the two assertions after it
                    // confirm that the select-all icon and the row icons are gone.
                    filterLayer.ToggleMultiSelect().Apply();
                    reportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasSelectAllIconVisible(), "Fail: RVSP: After Single- selection enabled, select all icon should not be visible");

                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisibleWithWait(firstRow), "Fail: RVSP: Multi-Selection Icon for first row is visible is still visible when Single-Select is enabled");

                    // Multi-select is turned back on through the header rather than the filter
                    // layer, so both ways of enabling it are covered.
                    reportViewerPart.ReportViewer.ReportHeader.EnableMultiSelectMode();
                    reportViewerPart.WaitUntilSpinnerGone();

                    reportViewerPart.ReportViewer.GridView.SelectAllRows();
                    reportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(500, 30), $"Fail: RVSP: After selecting all rows by clicking select all button, It is expected that all '500' rows should be selected, but selected row count is '{reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}'.");

                    groupActionDialog = new GroupActions(driver);

                    FrameworkUnitTestAssertion.Assert(groupActionDialog.IsVisibleWithWait(5), "Fail: RVSP: Group Action List dialog box is not visible after multi - selection operation performed");

                    // Moving to another page must close the group action dialog; this also leaves
                    // the browser off the report page, which the finally block has to undo.
                    homePage.TopBar.NavigationBar.ClickOnPage("List");

                    FrameworkUnitTestAssertion.Assert(!groupActionDialog.IsVisibleWithWait(5), "Fail: RVSP: Group Action List dialog box is still visible after changing page");
                }
                finally
                {
                    // The page is rebuilt and the report part looked up again because the try
                    // block may have ended on another page; only then can the header be reset.
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId).SetMode(ReportViewMode.Grid);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // Restores the header settings changed above, including the multi-select mode,
                    // so later tests start from the default grid state.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                }
            });
        }

        /// <summary>
        /// Checks selections made with Shift-click, Shift plus arrow keys and the keyboard
        /// select-all, on a page whose grid lists the accounts.
        /// </summary>
        [Test]
        public void MultiSelectionByKeysTest()
        {
            string pageName = "BasicGridViewTestPage";

            string componentId = "f82b7275-9285-41a6-96e2-7877b6d98994";

            // Read before the browser starts; its count becomes the expected total for the
            // keyboard select-all at the end, so the grid is expected to list one row per account.
            var accounts = ((IBaseEntityService<Account>)AccountService.Instance).GetAll(UserContextHolder.GetCurrent());

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID ,pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Sets the view mode through the property instead of the chained SetMode call,
                // with no spinner wait here.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    // Filter, toggle and apply are chained in one statement to turn multi-select
                    // on before any row is touched.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();

                    int firstRow = 0;
                    int secondRow = 1;
                    int thirdRow = 2;
                    int forthRow = 3;
                    int fifthRow = 4;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisible(firstRow), "Fail: RVSP: Multi-Selection Icon for first row is not visible");

                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(firstRow);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(firstRow, true, 2), "Fail: RVSP: Multi-Selection Icon for first row is not checked after clicking on it");

                    // With row 0 as the anchor, Shift-selecting row 2 covers rows 0 to 2: 3 rows,
                    // which is why rows 1 and 2 are checked and the count is 3.
                    reportViewerPart.ReportViewer.GridView.DoMultipleSelectionByShiftKey(thirdRow);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(secondRow, true, 2), "Fail: RVSP: Multi-Selection Icon for second row is not checked after performing multi-select action by using shift key");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(thirdRow, true, 2), "Fail: RVSP: Multi-Selection Icon for third row is not checked after performing multi-select action by using shift key");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount() == 3, "Fail: RVSP: After performing multi-select action by using shift key, It is expected that 3 rows will be selected");

                    // Extending from the same anchor to row 4 covers rows 0 to 4, so the expected
                    // count grows from 3 to 5.
                    reportViewerPart.ReportViewer.GridView.DoMultipleSelectionByShiftKey(fifthRow);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(5, 5), $"Fail: Selected row count does not match when 3 rows was already selected and than selecting 5th row using shift key. Expected selected row count is 5 and actual is {reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}");

                    // Toggling multi-select off and straight back on clears the previous
                    // selection; the later count of 3 relies on the earlier 5 rows being gone.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();
                    
                    int row = 2;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisible(row), "Fail: RVSP: Multi-Selection Icon for third row is not visible");

                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(row);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(row, true, 2), "Fail: RVSP: Multi-Selection Icon for third row is not checked after clicking on it");

                    // From row 2 as the anchor, two Shift plus Down presses extend the range to
                    // rows 2 to 4: rows 3 and 4 checked, 3 selected in total.
                    reportViewerPart.ReportViewer.GridView.DoMultipleRowsSelectionByNavigationKeys("down", 2);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(forthRow, true, 2), "Fail: RVSP: Multi-Selection Icon for forth row is not checked after performing multi-select action by using shift + ArrowDown key");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(fifthRow, true, 2), "Fail: RVSP: Multi-Selection Icon for fifth row is not checked after performing multi-select action by using + ArrowDown key");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount() == 3, "Fail : After performing multi-select action by using shift+ArrowDown keys, It is expected that 3 rows will be selected");

                    // Four Shift plus Up presses move the end of the range from row 4 to row 0
                    // while the anchor stays at row 2, so the range becomes rows 0 to 2, still 3
                    // rows.
                    reportViewerPart.ReportViewer.GridView.DoMultipleRowsSelectionByNavigationKeys("up", 4);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(secondRow, true, 2), "Fail: RVSP: Multi-Selection Icon for second row is not checked after performing multi-select action by using shift+ArrowUp key");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(firstRow, true, 2), "Fail: RVSP: Multi-Selection Icon for first row is not checked after performing multi-select action by using shift+ArrowUp key");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount() == 3,
                        "Fail: RVSP: After performing multi-select action by using shift+ArrowUp keys, It is expected that 3 rows will be selected");

                    // The same off-and-on toggle pair clears the arrow-key selection before the
                    // keyboard select-all is tested.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();

                    // Clicking one icon first puts focus in the grid, so the keyboard select-all
                    // that follows acts on it.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(firstRow);

                    reportViewerPart.ReportViewer.GridView.SelectAllRowsByKeys();

                    var count = accounts.Count();

                    // Every account should end up selected, with up to 5 seconds for the count to
                    // reach the total.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(count, 5), $"Fail: RVSP: After selecting all rows by Ctrl+A, It is expected that all '{count}' rows should be selected, but selected row count is '{reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}'.");
                }
                finally
                {
                    // Unlike the first test, the page is not reloaded here because this test never
                    // navigates away; only the header settings are reset.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
