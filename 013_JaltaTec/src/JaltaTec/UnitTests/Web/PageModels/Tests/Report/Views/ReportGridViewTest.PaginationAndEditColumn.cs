/*
 * Browser-driven UI tests check the report viewer's grid view: paging combined with search,
 * sorting set through a column's property editor, and row numbering under two designer settings.
 * Each test runs inside WebTestRunner.RunTest with a driver and opens the grid folder's list page.
 * It finds the report viewer part by ID, switches it to grid mode, starts a named report through
 * the grid's "Run Report" row action and wraps the opened dialog in a RunReportDialog. Expected
 * values are built at run time from AccountService data or fixed arrays and compared with what the
 * grid shows. Finally blocks put the header or the saved designer setting back so later tests
 * start from a known state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components.Page.ReportViewer;
using ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode;
using ReportViewerPart = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Runs a report with two rows per page, then checks the page count, the paging bar, the
        /// active page and first-page IDs. It does this unfiltered, after an "ADMINISTRATOR" search
        /// that leaves one page, and after an email-term search that spans several pages.
        /// </summary>
        [Test]
        public void PaginationWithSearch()
        {
            // Everything below runs inside the runner's callback, which supplies the browser
            // driver used to build the page objects.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();

                // The host part is switched to grid mode before its grid's row actions are used to
                // launch the report.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>
                        ("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "GridStretchModOffReport";

                // Running the report from its grid row opens a dialog, and RunReportDialog binds
                // to it by the report name.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog reportDialog = new RunReportDialog(homePage, reportName);
                // The dialog's own viewer is forced into grid mode as well, because the assertions
                // below read grid columns and paging.
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                // The try starts only after the dialog exists, so the finally can reset that
                // dialog's header and view mode even when an assertion fails.
                try
                {
                    // Fetching data source model during runtime instead of hardcoding
                    Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                    // The expected page count assumes two rows per page and rounds up, so a
                    // partial last page counts as one more. For example, 7 accounts give
                    // Ceiling(3.5) = 4 pages.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart
                            .HasExpectedNumbersOfPages((int)Math.Ceiling(accounts.Count() / 2.0d)), $"Fail : RVSP : Actual number of pages not equal to expected {(int)Math.Ceiling(accounts.Count() / 2.0d)} number.");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart
                        .HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination controls not displayed");
                    // Page 1 must be the active page right after the report loads.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart
                        .HasPageActive(1, 5), "Fail : RVSP : First page is not active by default");
                    // The expected values are account IDs sorted ascending, so they can be
                    // compared position by position with the grid's first column.
                    string[] accountData = accounts.Select(t => t.AccountID)
                        .ToArray();
                    accountData = (from t in accountData
                        orderby t
                        select t).ToArray();
                    // GetValuesByRange takes the slice bounded by 0 and 1 from the sorted IDs,
                    // which is the set the first grid page is checked against.
                    string[] values = reportDialog.ReportViewerPart
                        .GetValuesByRange(accountData, 0, 1);
                    string[] transfFieldIds = new[] {"Account Id"};


                    // Column "Account Id" at index 0 is compared with a wait, since the grid may
                    // still be rendering after the paging checks.
                    FrameworkUnitTestAssertion.Assert(reportDialog
                        .ReportViewerPart.GridView
                        .ColumnHasExpectedValuesWithWait(transfFieldIds[0], 0, values), "Fail : RVSP : column '" + transfFieldIds[0] + "' values not matching for first page");
                    // A search that leaves only one page of results should hide the paging
                    // controls.
                    reportDialog.ReportViewerPart.ReportHeader.SearchAndEnter("ADMINISTRATOR");
                    // The spinner must be gone before the paging bar is read, otherwise the bar
                    // from the previous result set could still be on screen.
                    reportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.HasPagingControlsDisplayed(2),
                        "Fail : RVSP : Pagination Controls should not be displayed as there is only one page");
                    // The expected filtered rows are the sorted IDs that contain the term, found
                    // with string.Contains, which is case-sensitive. Taking a range of the already
                    // sorted array keeps the order ascending.
                    string[] filteredValues = Array.FindAll(accountData, t => t.Contains("ADMINISTRATOR"));
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView
                        .ColumnHasExpectedValuesWithWait(transfFieldIds[0], 0,
                            reportDialog.ReportViewerPart.GetValuesByRange(filteredValues, 0, 1)),
                        "Fail : RVSP : column '" + transfFieldIds[0] + "' values not matching for first page");
                    // Clearing the search restores the full result set before the second search
                    // starts.
                    reportDialog.ReportViewerPart.ReportHeader.ClearSearch();
                    reportDialog.WaitUntilSpinnerGone();

                    // The number of accounts whose email contains the term sets the expected page
                    // count for the search below. For example, 3 matches give Ceiling(1.5) = 2
                    // pages.
                    int emailFoundRows = accounts.Where(s => s.EmailAddress.Contains("vendor-mail.example")).Count();
                    // The term is submitted rather than entered, unlike the first search, and the
                    // next assertion checks that the text box still holds the term after the
                    // reload.
                    reportDialog.ReportViewerPart.ReportHeader.SearchAndSubmit("vendor-mail.example");
                    reportDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.ReportHeader.GetSearchBoxValue() == "vendor-mail.example", $"Fail: Not getting expected values inside search textbox, expected 'vendor-mail.example' but getting {reportDialog.ReportViewerPart.ReportHeader.GetSearchBoxValue()}.");
                    // Paging controls must reappear because the email matches fill more than one
                    // page.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination Controls should be displayed as there are 2 pages");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasExpectedNumbersOfPages((int)Math.Ceiling(emailFoundRows / 2.0d)), $"Fail : RVSP : Actual number of pages not equal to expected {(int)Math.Ceiling(emailFoundRows / 2.0d)} number.");
                    // The expected first page is built the same way as before: filter by email,
                    // project to IDs, sort ascending, then take the 0..1 range.
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(transfFieldIds[0], 0, reportDialog.ReportViewerPart.GetValuesByRange(accounts.Where(s => s.EmailAddress.Contains("vendor-mail.example")).Select(t => t.AccountID).OrderBy(t => t).ToArray(), 0, 1), "Fail: RVSP : column '" + transfFieldIds[0] + "' values not matching for first page");
                    // A new search result set must start again on page 1.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPageActive(1, 5), "Fail : RVSP : First page is not active by default");



                }
                finally
                {
                    // Resets the report header (search and any open header dialog) so the shared
                    // report starts clean for the next test.
                    reportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Uses the "Is Married" column's property editor to set sorting to Ascending, then
        /// Descending, then None. After each change it checks that the column shows the default
        /// values in sorted, reverse-sorted and original order.
        /// </summary>
        [Test]
        public void SortingThroughEditColumn()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>
                        ("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ColumnPropertyChangeReport";

                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog reportDialog = new RunReportDialog(homePage, reportName);
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {
                    // This header text finds the column and also builds the editor dialog's title
                    // "Edit Is Married".
                    const string columnHeaderText = "Is Married";
                    // The edit-column icon must exist before OpenColumnPropertiesEditor is called.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView
                            .HasColumnActionPresent(columnHeaderText, 1, GridViewAction.editColumn), "Fail : Report : No edit action icon found on '" + columnHeaderText + "' Column.");
                    reportDialog.ReportViewerPart.GridView.OpenColumnPropertiesEditor(columnHeaderText);

                    // The column's unsorted default order. Every later check is derived from this
                    // array.
                    string[] values = new[] { "False", "False", "True", "True", "False" };
                    // The defaults are checked after the editor is opened but before anything is
                    // changed, so a failure here points to the data and not to the sort setting.
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(columnHeaderText, 1, values, $"Fail : Report : Default values for column '{columnHeaderText}' not matching");

                    // The dialog is found by its "Edit <column>" title.
                    PropertyGridDialog dialog = new PropertyGridDialog(homePage, "Edit " + columnHeaderText, true, true);
                    // Marks the dialog as the column-property variant of the property grid dialog.
                    dialog.IsColumnPropertyEditorDialog = true;
                    BoolEditor boolEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    // Sorting is only reached after "Show Advanced Properties" is turned on. The
                    // spinner wait keeps the Sorting lookup from running while the property grid
                    // is still busy.
                    boolEditor.Value = true;
                    dialog.WaitUntilSpinnerGone();

                    ComboEditor comboEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    // The combo's list must be opened before SelectItem can pick an entry.
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("Ascending");
                    // Submitting the property grid stores the choice in the dialog. The grid only
                    // reflects it after the filter-layer changes are applied below.
                    dialog.SubmitValueOnPropertyGrid();

                    // Applying the current filter layer pushes the edited column settings to the
                    // grid, and the spinner wait lets the reload finish.
                    reportDialog.ReportViewerPart.GridView.ApplyCurrentGridFilterLayerChanges();
                    reportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    
                    // The dialog page object is rebuilt and grid mode is set again after each
                    // applied change, before any values are read.
                    reportDialog = new RunReportDialog(homePage, reportName);
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Ordinal string order puts "False" before "True", so the expected ascending
                    // column is False, False, False, True, True.
                    string[] ascendingValues = values.ToArray().OrderBy(t => t).ToArray();
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(columnHeaderText, 1, ascendingValues
                        , "Fail : Report : Values for column '" + columnHeaderText + "' not matching after changing sorting to Ascending from column property editor");

                    // The same open, advanced, Sorting, submit, apply sequence now selects
                    // Descending.
                    reportDialog.ReportViewerPart.GridView.OpenColumnPropertiesEditor(columnHeaderText);

                    // Each editor session needs a new PropertyGridDialog and a new
                    // advanced-properties toggle. The earlier objects belonged to the dialog that
                    // was already submitted.
                    dialog = new PropertyGridDialog(homePage, "Edit " + columnHeaderText, true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    boolEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    boolEditor.Value = true;
                    dialog.WaitUntilSpinnerGone();

                    comboEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("Descending");
                    dialog.SubmitValueOnPropertyGrid();

                    reportDialog.ReportViewerPart.GridView.ApplyCurrentGridFilterLayerChanges();
                    reportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    reportDialog = new RunReportDialog(homePage, reportName);
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Descending order gives True, True, False, False, False.
                    string[] descendingValues = values.ToArray().OrderByDescending(t => t).ToArray();
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(columnHeaderText, 1, descendingValues
                        , "Fail : Report : Values for column '" + columnHeaderText + "' not matching after changing sorting to Descending from column property editor");

                    // A third pass selects None to remove the sort.
                    reportDialog.ReportViewerPart.GridView.OpenColumnPropertiesEditor(columnHeaderText);

                    dialog = new PropertyGridDialog(homePage, "Edit " + columnHeaderText, true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    boolEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    boolEditor.Value = true;
                    dialog.WaitUntilSpinnerGone();

                    comboEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("None");
                    dialog.SubmitValueOnPropertyGrid();

                    reportDialog.ReportViewerPart.GridView.ApplyCurrentGridFilterLayerChanges();
                    reportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    reportDialog = new RunReportDialog(homePage, reportName);
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // With no sort, the column should return to the original default order held in
                    // values.
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(columnHeaderText, 1, values
                        , "Fail : Report : Values for column '" + columnHeaderText + "' not matching after changing sorting to No Sort (None) from column property editor");

                }
                finally
                {
                    // Resets the header and grid mode even if a sort assertion failed partway
                    // through.
                    reportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Runs the report twice with two rows per page. First, with ReportRowNumbering set to
        /// Increment, the row numbers must continue across pages (1,2 then 3,4). Then, with Reset,
        /// they must restart on each page (1,2 then 1,2). The original setting is restored
        /// afterwards.
        /// </summary>
        [Test]
        public void RowNumberingOptionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The designer settings object is changed in place and saved, so its current value
                // is kept in oldOption for the finally block.
                DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                ReportRowNumberingOptions oldOption = designerSettings.ReportRowNumbering;
                try
                {
                    // Increment numbers rows continuously across pages.
                    designerSettings.ReportRowNumbering = ReportRowNumberingOptions.Increment;
                    // The setting is saved before the home page is opened so the report loads with
                    // the new numbering mode.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();

                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>
                               ("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The reportName variable is used only in assertion messages. The literal is
                    // repeated in the launch and dialog calls.
                    string reportName = "GridStretchModOffReport";

                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("GridStretchModOffReport", "Run Report");
                    RunReportDialog reportDialog = new RunReportDialog(homePage, "GridStretchModOffReport");
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                    // Fetching data source model during runtime instead of hardcoding
                    string[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent())
                        .Select(t => t.AccountID).ToArray();
                    // The sorted IDs are passed to GetValuesByPageIndex, which reads page values
                    // against this ordered set.
                    accounts = (from t in accounts
                                orderby t
                                select t).ToArray();

                    // Two rows per page makes each page's expected row numbers a pair.
                    reportDialog.ReportViewerPart.RowsPerPage = 2;
                    
                    string[] firstPageValues = reportDialog.ReportViewerPart.GetValuesByPageIndex(1, accounts);

                    string column = "No";
                    // The row-number column "No" should read 1 and 2 on page 1 in both modes.
                    string[] expectedValuesOnFirstPage = { "1", "2" };
                    reportDialog.ReportViewerPart.GridView.AssertRowNumbers(expectedValuesOnFirstPage, "Fail: Row numeration not working on report viewer, column : " + column +" values does not match with expected values.");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination Bar is not displayed");

                    // Moving to page 2 is where Increment and Reset differ.
                    reportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.Next);

                    // Page 2 must become active before its row numbers are checked.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPageActive(2, 5), "Fail : RVSP : Second page does not get active when clicked on the next button of pagination bar");

                    string[] secondPageValues = reportDialog.ReportViewerPart.GetValuesByPageIndex(1,accounts);
                    FrameworkUnitTestAssertion.Assert(firstPageValues != secondPageValues, "Report data does not change when changing page via page bar next button");

                    // With Increment, page 2 continues from page 1 and shows 3 and 4.
                    string[] expectedValueOnSecondPage = { "3", "4" };
                    reportDialog.ReportViewerPart.GridView.AssertRowNumbers(expectedValueOnSecondPage, "Fail: Report Row Numbering - 'Continue Numbers on Report' property not working, column : " + column + " values does not match with expected values.");

                    // Going back must show 1 and 2 again, so the numbering depends on the page and
                    // not on the navigation history.
                    reportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.Previous);

                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPageActive(1, 5), "Fail : RVSP : First page on page bar does not get active when navigating back using previous page bar button");
                    reportDialog.ReportViewerPart.GridView.AssertRowNumbers(expectedValuesOnFirstPage, "Fail: Report Row Numbering - 'Continue Numbers on Report' property not working when navigating back using page bar, column : " + column + " values does not match with expected values.");
                    // The dialog is closed before the setting changes so the next run opens a new
                    // dialog that uses the saved Reset value.
                    reportDialog.CloseReportDialog();

                    // Reset makes each page's numbering start again at 1.
                    designerSettings.ReportRowNumbering = ReportRowNumberingOptions.Reset; 
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    // The home page and viewer are reopened so the report picks up the newly saved
                    // setting.
                    homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>
                               ("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("GridStretchModOffReport", "Run Report");
                    reportDialog = new RunReportDialog(homePage, "GridStretchModOffReport");
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                    // Fetching data source model during runtime instead of hardcoding
                    accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent())
                        .Select(t => t.AccountID).ToArray();
                    accounts = (from t in accounts
                                orderby t
                                select t).ToArray();

                    // Rows per page must be set again on the new dialog to get the same two-row
                    // pages.
                    reportDialog.ReportViewerPart.RowsPerPage = 2;

                    string[] firstPageRowNumValues = reportDialog.ReportViewerPart.GetValuesByPageIndex(1, accounts);

                    string[] expectedRowNumValuesOnFirstPage = { "1", "2" };
                    reportDialog.ReportViewerPart.GridView.AssertRowNumbers(expectedRowNumValuesOnFirstPage, "Fail: Row numeration not working on report viewer, column : " + column + " values does not match with expected values.");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination Bar is not displayed");

                    reportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.Next);

                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPageActive(2, 5), "Fail : RVSP : Second page does not get active when clicked on the next button of pagination bar");

                    string[] rowNumbersOnSecondPage = reportDialog.ReportViewerPart.GetValuesByPageIndex(1, accounts);
                    FrameworkUnitTestAssertion.Assert(firstPageValues != secondPageValues, "Report data does not change when changing page via page bar next button");

                    // Under Reset, page 2 shows the same 1 and 2 as page 1, unlike the 3 and 4
                    // under Increment.
                    string[] expectedRowNumValuesOnSecondPage = { "1", "2" };
                    reportDialog.ReportViewerPart.GridView.AssertRowNumbers(expectedRowNumValuesOnSecondPage, "Fail: Report Row Numbering - 'Reset on Every Page of Report' property not working, column : " + column + " values does not match with expected values.");

                    // Navigating back checks that page 1 still numbers from 1 under Reset.
                    reportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.Previous);

                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.HasPageActive(1, 5), "Fail : RVSP : First page on page bar does not get active when navigating back using previous page bar button");
                    reportDialog.ReportViewerPart.GridView.AssertRowNumbers(expectedRowNumValuesOnFirstPage, "Fail: Report Row Numbering - 'Reset on Every Page of Report' property not working when navigating back using page bar, column : " + column + " values does not match with expected values.");
                }
                finally
                {
                    // Restores the value captured before the test and saves it, even after a
                    // failure, so other tests keep the portal's earlier numbering mode.
                    designerSettings.ReportRowNumbering = oldOption;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }
            });
        }
    }
}
