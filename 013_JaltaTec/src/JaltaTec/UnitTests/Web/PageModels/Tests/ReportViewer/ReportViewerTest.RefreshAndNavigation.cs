/*
 * Selenium-driven NUnit tests check how report viewer parts on portal pages react to server-side
 * data changes, row selection and row navigation. Each test runs inside WebTestRunner.RunTest,
 * opens a HomePage by folder id and page name, and waits for the portal spinner. It then looks up
 * ReportViewerPart components by id, switches them into a view mode and asserts on the rendered
 * view. Data is changed outside the browser through FlowEngine flows, WebElementHelper and ORM
 * calls, and the assertions poll with timeouts until the page shows the change. Where a test
 * changes shared data or folder settings, a finally block runs a restoring flow or an ORM delete
 * so later tests start from the same state.
 */
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Interactions;
using System;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Seven viewer parts on one page, each in a different view mode, are checked three times:
        /// empty, after a refresh event tied to a newly created group, and after an entry is added.
        /// Only the last stage is expected to show data.
        /// </summary>
        [Test]
        public void ReportUpdateByFolderAndKeyEventForGroup()
        {
            // The driver passed in is shared by every page model built inside this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The group is created before the try, so the finally block only deletes a group
                // that was actually created.
                Group group = WebElementHelper.CreateNewGroup("TestGroupForReportViewer", "MY__DESIGNS__FOLDER__ID", null, null);
                string groupId = group.GroupId;
                // The single GroupId pair is the input of the refresh-event flow below, so that
                // event carries the new group's id.
                DataPair[] data = new DataPair[]{
                    new DataPair("GroupId", groupId)
                };

                // Everything after group creation is wrapped, so the undo flow and the group
                // delete run even when an assertion fails partway through.
                try
                {
                    // Components are looked up only after the portal spinner wait.
                    HomePage homePage = new(driver, "47289385-1bed-11ea-9ca5-902b34b3f4ae", "FolderAndKeyEventForGroupTestPage");
                    homePage.WaitForPortalSpinner();
                    // Each part goes through the same steps in order: look it up by component id,
                    // set its view mode, wait for its spinner, then assert that the matching view
                    // object reports itself loaded.
                    var reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("fb9e3868-7d47-421e-b2d6-06114cadc1ab");
                    reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                    // The layout-based view is checked through the CellView object.
                    var reportViewerPartAsCell = homePage.GetComponentByID<ReportViewerPart>("90b173a8-accc-4b74-8c2e-ce7de4f78b42");
                    reportViewerPartAsCell.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    reportViewerPartAsCell.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                    // Blurb mode is checked as the rich text view.
                    var reportViewerPartAsRichText = homePage.GetComponentByID<ReportViewerPart>("675f2b44-7ddd-4065-8a5b-4669c874c8d2");
                    reportViewerPartAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                    // Text mode is checked as the text list view.
                    var reportViewerPartAsText = homePage.GetComponentByID<ReportViewerPart>("8d45cd41-2f13-4201-a495-8977060dfa06");
                    reportViewerPartAsText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    reportViewerPartAsText.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                    // Matrix mode; its top-left cell is read later to check the added entry.
                    var reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("a6531385-eb0c-4777-bba7-5630ae028280");
                    reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                    // After loading, the calendar is switched to month layout, whose MonthMode is
                    // used for the event counts on today's date below.
                    var reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("21fe4805-73bc-4dac-9f97-344ba08a5be1");
                    reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                    reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                    // Data loading is checked after the month switch, so the assertion covers the
                    // month layout and not the calendar's starting type.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                    // Chart mode; the chart type is set to pies only at the end, once there is
                    // data to draw.
                    var reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("44ff9f1d-87f2-4a03-a0a3-98b39eb5e88f");
                    reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                    // Since Report is empty, assert that "No Data" message by report view.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                    // Each no-data check passes 5 to its wait-taking method, so a view that is
                    // still settling is not judged too early.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                    // The calendar has no no-data check; emptiness is asserted as zero events on
                    // DateTime.Now, and the failure text reads the actual count again for the
                    // message.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now,0), " Number of Event is not matching on current date of reportViewerPartAsCalendar, "+$"Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");

                    // The removal runs before the group-scoped refresh event is sent, so the views
                    // are checked against an empty report after both flows.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");   // deleted report entry
                    FlowEngine.StartSyncFlow("4728938a-1bed-11ea-9ca5-902b34b3f4ae", data); // send refresh event for the new group.

                    // After the event for the new group, every view is still expected to show no
                    // data. The long failure messages describe the event parameters being
                    // exercised.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but GroupId on the step is of the new created group ");

                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but GroupId on the step is of the new created group ");

                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but GroupId on the step is of the new created group ");

                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but GroupId on the step is of the new created group ");

                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but GroupId on the step is of the new created group ");

                        // The same zero-event check on today's date that ran before the event.
                        FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now,0), " Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but GroupId on the step is of the new created group, "+$"Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but GroupId on the step is of the new created group ");

                    // Add an entry.
                    FlowEngine.StartSyncFlow("47289387-1bed-11ea-9ca5-902b34b3f4ae");  // Updated report entry.

                    // The page-wide spinner wait comes before the per-view checks, which then poll
                    // for the new row with their own timeouts.
                    homePage.WaitUntilSpinnerGone();
                    // The one added entry must appear as exactly one grid row within 10 seconds.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data does not get refresh via via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and GroupId as 'ADMINISTRATORS GROUP'. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // The rich text and grid checks take an explicit 10-second timeout, while the
                    // layout and text list checks below use the method's own wait.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh via via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and GroupId as 'ADMINISTRATORS GROUP'. Expected: '1' and Actual: '{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");

                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.NumberOfRowsWithWait(1),
                        $"Fail: Layout Based View: Report data does not get refresh via via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and GroupId as 'ADMINISTRATORS GROUP'. Expected: '1' and Actual: '{reportViewerPartAsCell.ReportViewer.CellView.NumberOfRows}'.");

                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.NumberOfRowsWithWait(1),
                        $"Fail: Text List View: Report data does not get refresh via via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and GroupId as 'ADMINISTRATORS GROUP'. Expected: '1' and Actual: '{reportViewerPartAsText.ReportViewer.TextView.NumberOfRows}'.");

                    // The matrix is read once with no wait argument. It relies on the polling
                    // checks above having given the refresh time, and its top-left cell must read
                    // "1".
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh via via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and GroupId as 'ADMINISTRATORS GROUP'. Expected:'1' " + $"and Actual :'{reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0)}'");

                    // The calendar now expects exactly one event on today's date, up from zero
                    // before the update flow.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now,1), "Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh via via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and GroupId as 'ADMINISTRATORS GROUP'. "+ $"Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // The chart type is switched to pies, and that view must report itself loaded
                    // before its labels are inspected.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = JaltaTec.UnitTests.Web.PageModels.Report.Views.ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // The added entry must appear as a "Martin 1" pie label.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 20), $"Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh via via 'ReportKeyUpdateForFolder' property, " +
                                                                                                                                                                      $"when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and GroupId as 'ADMINISTRATORS GROUP'.");
                }
                finally
                {
                    // The undo flow runs before the group is deleted, and both run whether or not
                    // the assertions passed.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae"); // undo changes.
                    new ORM<Group>().Delete(group, true);
                }
            });
        }

        /// <summary>
        /// Selecting a row in one auto-refreshing grid must filter two other grids to that row's
        /// email. Adding an account must then grow the first grid while the two filtered grids keep
        /// their selection-driven data.
        /// </summary>
        [Test]
        public void AutoRefreshWithSelectionBusTest()
        {
            // This folder and page name identify the page opened below; the folder id is reused by
            // the folder-change test.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageNameOfReportListenerWithAutoRefresh = "ReportListenerWithAutoRefresh";

            WebTestRunner.RunTest(driver =>
            {
                // Here the portal spinner wait is capped at 5 seconds.
                HomePage homePage = new(driver, folderID, pageNameOfReportListenerWithAutoRefresh);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                var reportViewerPart_AutoRefreshAndSearchBox = homePage.GetComponentByID<ReportViewerPart>("410e5672-b3d3-4793-86e2-d92ebc9ba532"); // auto refresh is 'true' and searchbox is 'enable'
                // In this test the spinner wait comes before the mode switch, the reverse of the
                // order used in the first test.
                reportViewerPart_AutoRefreshAndSearchBox.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart_AutoRefreshAndSearchBox.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                var reportViewerPart_AutoRefreshAndSearchBoxDisabled = homePage.GetComponentByID<ReportViewerPart>("4ff0063a-e167-4d93-aa47-8da8afb70158"); // auto refresh is true and searchbox is 'disabled'
                reportViewerPart_AutoRefreshAndSearchBoxDisabled.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart_AutoRefreshAndSearchBoxDisabled.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                var reportViewerPart_AutoRefreshFalseAndSearchBoxEnabled = homePage.GetComponentByID<ReportViewerPart>("57e1fb9f-49f4-4ef8-9af0-5758e361035c"); // auto refresh is false and searchbox is 'enabled'
                reportViewerPart_AutoRefreshFalseAndSearchBoxEnabled.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart_AutoRefreshFalseAndSearchBoxEnabled.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Selecting the "GUEST" row in the first grid is what drives the other two grids.
                reportViewerPart_AutoRefreshAndSearchBox.ReportViewer.GridView.SelectRowByText("GUEST");

                string[] expectedColumnValue_GUEST = new string[] { "GUEST" };
                // Both child grids must show "GUEST" in the Email Address column within 10,
                // whether auto refresh is on or off for that child.
                reportViewerPart_AutoRefreshAndSearchBoxDisabled.ReportViewer.GridView.AssertColumnValues("Email Address", 0, expectedColumnValue_GUEST, failMessage: "Fail : RVSP : 'Email Address' column values are not matching with expected values after selecting Guest row in Parent report on the child report viewer which has auto-refresh and disabled search box as true.", timeOut: 10);
                reportViewerPart_AutoRefreshFalseAndSearchBoxEnabled.ReportViewer.GridView.AssertColumnValues("Email Address", 0, expectedColumnValue_GUEST, failMessage: "Fail : RVSP : 'Email Address' column values are not matching with expected values after selecting Guest row in Parent report on the child report viewer which has auto-refresh as false and enable search box as true.", timeOut: 10);

                // The row count is captured before the account exists. For example, 4 rows here
                // means 5 are expected after the account is added.
                int numberOfRowsBeforeAdd = reportViewerPart_AutoRefreshAndSearchBox.ReportViewer.GridView.GetDataRowsCount();
                // add new account
                //New account must be non-system account.
                Account account = WebElementHelper.CreateNewAccount(isSystemLevelAccount: false, accountName: "decisions");
                // The account is created before the try, so the finally block only deletes an
                // account that exists.
                try
                {
                    // The test triggers no refresh itself, so the grid gets up to 30 seconds,
                    // longer than the other waits, to pick up the new row through its own auto
                    // refresh.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_AutoRefreshAndSearchBox.ReportViewer.GridView.MatchDataRowsCountWithWait(Math.Abs(numberOfRowsBeforeAdd + 1), TimeSpan.FromSeconds(30)), "Fail: Report data does not get auto-refresh after adding new account when auto refresh report viewer is set to true.");

                    // After the parent refreshes, each child must still be filtered to "GUEST".
                    // This shows the parent's selection survives its own refresh.
                    reportViewerPart_AutoRefreshAndSearchBoxDisabled.ReportViewer.GridView.AssertColumnValues("Email Address", 0, expectedColumnValue_GUEST, failMessage: "Fail : Child report does not show data when parent report refreshes via auto refresh property", timeOut: 10);

                    // The same check for the child whose auto refresh is off.
                    reportViewerPart_AutoRefreshFalseAndSearchBoxEnabled.ReportViewer.GridView.AssertColumnValues("Email Address", 0, expectedColumnValue_GUEST, failMessage: "Fail : Child report does not show data when parent report refreshes via auto refresh property", timeOut: 10);
                }
                finally
                {
                    // The account is removed even when an assertion above fails.
                    new ORM<Account>().Delete(account, true);
                }
            });
        }

        /// <summary>
        /// A flow switches the folder shown by a list viewer, and a report is run from that list.
        /// An item is then renamed through a row context action, and the report dialog's grid must
        /// show the new value.
        /// </summary>
        [Test]
        public void UpdateExisitingDataOnFolderChangeEvent()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opened on the same folder as the auto-refresh test, but on the "List" page.
                HomePage homePage = new(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "List");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                var reportViewerPart_ListFolder = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e"); // Keep Current Data On Folder Change : true
                reportViewerPart_ListFolder.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The grid must be loaded before the folder change, so the change happens against
                // a populated view.
                FrameworkUnitTestAssertion.Assert(reportViewerPart_ListFolder.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // The folder switch uses FlowEngine.Start and sits outside the try, so the
                // restoring flow runs only once this flow has been started.
                FlowEngine.Start("5607a765-7654-11e9-9ea6-902b34b80ee3");   // change folderId to "Admin Reports".
                try
                {
                    string reportName = "SnacksTypeReport";
                    // The "Run Report" action on the row named after the report opens the dialog
                    // that RunReportDialog wraps, found by that same name.
                    reportViewerPart_ListFolder.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                    // run report
                    RunReportDialog dialog_SnacksTypeReport = new RunReportDialog(homePage, reportName);
                    // The dialog holds its own viewer part, which is switched to grid separately
                    // from the page's part.
                    dialog_SnacksTypeReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(dialog_SnacksTypeReport.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                    FrameworkUnitTestAssertion.Assert(dialog_SnacksTypeReport.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                    // Before the action, the first Item value reads "Burger".
                    dialog_SnacksTypeReport.ReportViewerPart.GridView.AssertColumnValues("Item", 0, new string[] { "Burger" }, failMessage: "Column data value does not matcehde.", timeOut: 5);

                    // Right-clicking row "0" opens an action menu. That menu is then built from
                    // the driver, not from the grid.
                    dialog_SnacksTypeReport.ReportViewerPart.GridView.ContextClickOnRow("0");

                    PageModels.Action.ContextMenu contextMenu = new(driver);
                    // The menu must be visible within 5 before its action is clicked.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail : Action menu is not visible after right click on selected row");
                    contextMenu.ClickOnAction("Change Item Name");

                    dialog_SnacksTypeReport.ReportViewerPart.GridView.WaitUntilSpinnerGone();
                    // Once the action's spinner clears, the same column must read "Vada Pav", so
                    // the dialog grid shows the change without being reopened.
                    dialog_SnacksTypeReport.ReportViewerPart.GridView.AssertColumnValues("Item", 0, new string[] { "Vada Pav" }, failMessage: "Column data value does not matcehde.", timeOut: 5);
                }
                finally
                {
                    // Restores the folder whether or not the dialog checks passed.
                    FlowEngine.Start("df1f81ef-76e2-11e9-9ea6-902b34b80ee3");   // change folderId to "Designs".
                }
            });
        }

        /// <summary>
        /// A row's default action opens a navigation-in-layer dialog. The test checks that it
        /// opens, closes through its close button, opens again, and that a row inside it can be
        /// clicked.
        /// </summary>
        [Test]
        public void ReportNavigationInLayerTest()
        {
            string componentId = "e4e9bd47-c5ba-44be-a8fe-d09ffa6732f5";
            string pageName = "ReportNavigationInLayerPage";
            // The same folder id is used by the new-window test below, with a different page and
            // component.
            string folderId = "16d42b3e-6262-11e8-9bd8-902b34b3ba25";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new(driver, folderId, pageName);
                homePage.WaitForPortalSpinner();

                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Only the part's loaded state is checked before the row is clicked.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report with row numeration disable not loaded");

                // The default row action is clicked with argument 1, and the dialog must appear
                // within 5.
                reportViewerPart.ReportViewer.GridView.ClickOnDefaultRowAction(1);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5), "Fail: After clicking on row, NavigationInLayerDialog should open but dialog is not open");
                // The layer's spinner is waited out before the close button is used.
                reportViewerPart.ReportViewer.GridView.WaitForNavigationLayerSpinner();
                reportViewerPart.ReportViewer.GridView.NavigationInLayerDialogCloseButton();
                // The same 5 wait is used, negated, to confirm the dialog is gone after closing.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5), "Fail: After clicking on close button, NavigationInLayerDialog should be close but dialog is open");

                // Reopening checks that the dialog can be opened again after it was closed.
                reportViewerPart.ReportViewer.GridView.ClickOnDefaultRowAction(1);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsNavigationInLayerDialogDisplayed(5), "Fail: After clicking on row, NavigationInLayerDialog should open but dialog is not open");
                reportViewerPart.ReportViewer.GridView.WaitForNavigationLayerSpinner();
                // The header call and the part's spinner wait come before row "0" inside the
                // dialog is clicked.
                reportViewerPart.ReportViewer.GridView.NavigationInLayerDialogHeader();

                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.ClickOnRowOfNavigationInLayerDialog("0");
            });
        }

        /// <summary>
        /// A row's default action opens a new window, where a folder id is checked. A row action in
        /// that window's viewer is then used, and the folder id must change to a second value.
        /// </summary>
        [Test]
        public void ReportNavigationInNewWindowTest()
        {
            string componentId = "09f36218-0791-4478-98d6-768f6622dfd9";
            string pageName = "ReportNavigationInNewWindow";
            string folderId = "16d42b3e-6262-11e8-9bd8-902b34b3ba25";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new(driver, folderId, pageName);
                homePage.WaitForPortalSpinner();

                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report with row numeration disable not loaded");

                // The click is expected to open another browser window, which the next call
                // switches to.
                reportViewerPart.ReportViewer.GridView.ClickOnDefaultRowAction(1);

                NewWindowPage newWindowPage = homePage.SwitchToNextWindow();
                var newWindowViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                // After the portal spinner wait, the first folder id is asserted with a timeout of
                // 10.
                homePage.WaitForPortalSpinner();
                reportViewerPart.ReportViewer.GridView.AssertFolderId("30aab2df-6262-11e8-9bd8-902b34b3ba25", 10);

                // The part is looked up again after the spinner wait and the folder check, and
                // this instance is the one switched to grid.
                newWindowViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                newWindowViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                homePage.WaitUntilSpinnerGone();
                // The new window's grid must hold exactly one row within 10 seconds before its
                // default action is clicked.
                FrameworkUnitTestAssertion.Assert(newWindowViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match. Expected: '1' and Actual '{newWindowViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");
                // Row argument 0 is used here, where the first page used 1.
                newWindowViewerPart.ReportViewer.GridView.ClickOnDefaultRowAction(0);

                homePage.WaitUntilSpinnerGone();
                // After the navigation in the new window, a folder id different from the first one
                // must be reported.
                reportViewerPart.ReportViewer.GridView.AssertFolderId("16c20be8-6267-11e8-9bd8-902b34b3ba25", 10);
            });
        }
    }
}
