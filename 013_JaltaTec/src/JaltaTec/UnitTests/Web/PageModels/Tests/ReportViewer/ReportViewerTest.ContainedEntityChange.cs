/*
 * Runs an end-to-end browser test of report viewers that are set to refresh when their contained
 * entities change. It opens a portal page and puts seven report viewer parts into grid, rich text,
 * layout based, text list, matrix, calendar and chart modes. It then starts synchronous flows that
 * add a record, edit it, change data in another folder and delete it. After each flow it checks
 * that every view shows the expected state without a page reload. All seven part objects are
 * created once and reused across every phase, so the phases must run in this order. The deletion
 * flow runs again in a finally block so the report is left empty for the next run.
 */
#region Using

using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using System;
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor;
using OpenQA.Selenium.Support.Extensions;

#endregion

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// NUnit test in the partial ReportViewerTest fixture. It depends on the report starting
        /// with no data, because the first checks inside the try block expect every view to show
        /// its empty state.
        /// </summary>
        [Test]
        public void OnContainedEntityChange()
        {
            // The whole scenario runs inside the lambda and uses the driver it is handed. Every
            // page object below is built from that driver, directly or through homePage, so none
            // of them can be used outside this callback.
            WebTestRunner.RunTest(driver =>
            {
                // Open the page with the report viewers
                HomePage homePage = new HomePage(driver,
                    folderId: "020af059-7654-11e9-9c78-902b34b3f4ae", pageName: "BasicTestOnAllViews");
                // Components are looked up only after the portal spinner has cleared. Looking them
                // up while the page is still loading could fail to find the viewer parts.
                homePage.WaitForPortalSpinner();

                // Grid View
                ReportViewerPart reportViewerPartAsGrid =
                    homePage.GetComponentByID<ReportViewerPart>("e0ff3ac5-38eb-4ed8-adf6-3956d3ebd8d6");
                // Changing ReportViewMode re-renders the part in the new mode. Waiting for the
                // spinner before calling IsViewLoaded stops the check from running against a view
                // that is still loading.
                reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                // Each view is asserted as loaded before its handle is stored. The later refresh
                // checks read through these same part objects and assume the mode chosen here is
                // still active.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with GridView");

                // Rich Text View
                ReportViewerPart reportViewerPartAsRichText =
                    homePage.GetComponentByID<ReportViewerPart>("438a4287-8f63-48f1-b3cc-e7aaefde3f42");
                // Blurb is the mode that BlurbView reads. The failure text calls this view Rich
                // Text, and the later phases use the same name for it.
                reportViewerPartAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPartAsRichText.ReportViewer.BlurbView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Rich Text View");

                // Layout Based View
                ReportViewerPart reportViewerPartAsLayoutBased =
                    homePage.GetComponentByID<ReportViewerPart>("f73055e3-b5e0-4086-a3d7-680a251039da");
                // Cells is the mode that CellView reads, and the messages call it the Layout Based
                // view.
                reportViewerPartAsLayoutBased.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPartAsLayoutBased.ReportViewer.CellView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Layout Based View");

                // Text List View
                ReportViewerPart reportViewerPartAsTextList =
                    homePage.GetComponentByID<ReportViewerPart>("4452023f-778a-4bda-894c-921b684bed01");
                // Text mode is the one that TextView checks, and the messages call it the Text
                // List view.
                reportViewerPartAsTextList.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPartAsTextList.ReportViewer.TextView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Text List View");

                // Matrix View
                ReportViewerPart reportViewerPartAsMatrix =
                    homePage.GetComponentByID<ReportViewerPart>("720d2f8c-54ff-4d6d-9f7b-3b55b16a94ca");
                // The matrix part is checked later through GetCellValue(0, 0). That check assumes
                // this Matrix mode is still set when each flow has finished.
                reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Matrix View");

                // Calendar View
                ReportViewerPart reportViewerPartAsCalendar =
                    homePage.GetComponentByID<ReportViewerPart>("ca5075b4-1017-4123-b7b7-89e0d004f4bc");
                // Once the calendar is loaded it is switched to Month mode on the following lines.
                // Every later calendar check goes through MonthMode, so those checks depend on
                // that switch.
                reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Calendar View");
                // Set the Calendar as Month
                reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;

                // Chart View
                ReportViewerPart reportViewerPartAsChart =
                    homePage.GetComponentByID<ReportViewerPart>("9880279d-03d7-442a-9cfb-2127f6d933a2");
                // The chart part starts in its default chart type. It is switched to pies only
                // after data exists.
                reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Charts View");

                // Every step that changes data runs inside this try block. If any assertion
                // throws, the finally block still runs the deletion flow, so stale records do not
                // break the empty-state checks of the next run.
                try
                {
                    // Assert that "No data to display" messages is displayed on the report when no data is present in the report.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on grid view when no data is present");
                    // Each view is checked for its empty state, and 5 is passed as the wait
                    // argument. A single failing view stops the test here, and the finally cleanup
                    // then runs.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on rich text view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on layout based view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on text list view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on matrix view when no data is present");
                    // The calendar has no empty message, so its empty state is checked as zero
                    // events on today's date. The interpolated failure message is built before
                    // Assert is called, so GetNumberOfEventOnDate is queried even when the check
                    // passes.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                        $" Number of Event is not matching on current date of {nameof(reportViewerPartAsCalendar)}, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on charts view when no data is present");

                    // Add the new data in report.
                    FlowEngine.StartSyncFlow("cb7e225b-7725-11e9-9c79-902b34b3f4ae",
                        null);
                    // StartSyncFlow is called just above, and then the page-level spinner is
                    // awaited. Each part's own spinner is awaited again before its checks, because
                    // a part can still be refreshing after the page spinner clears.
                    homePage.WaitUntilSpinnerGone();

                    // Assert that Reports get the refresh with new data on Report viewer
                    // Calendar View 
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Calendar View");
                    // The calendar is checked first, and it has no spinner wait of its own. The
                    // expected count moves from 0 to 1 event today, which means the calendar
                    // refreshed after the add flow.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1),
                        $" Number of Event is not matching on current date of {nameof(reportViewerPartAsCalendar)}, Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    
                    // Grid View
                    reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                    // Rechecking IsViewLoaded after the refresh confirms the part stayed in grid
                    // mode. Otherwise a row-count mismatch could hide a view that failed to
                    // render.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with GridView");
                    // A ten-second TimeSpan is passed so the grid has time to reach one row. The
                    // actual count in the message is read when the message string is built, before
                    // the assertion runs.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, System.TimeSpan.FromSeconds(10)),
                        $"Fail: Grid View: Report data does not get refresh after adding new data when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // Rich Text View
                    reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsRichText.ReportViewer.BlurbView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Rich Text View");
                    // The rich text view counts its rendered rows and gets the same ten-second
                    // wait as the grid.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, System.TimeSpan.FromSeconds(10)),
                        $"Fail: Rich Text View: Report data does not get refresh after adding new data when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");

                    // Layout Based View
                    reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsLayoutBased.ReportViewer.CellView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Layout Based View");
                    // Unlike the grid and rich text checks, no timeout is passed here. The layout
                    // view relies on the default wait of the NumberOfRowsWithWait overload.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRowsWithWait(1),
                        $"Fail: Layout Based View: Report data does not get refresh after adding new data when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRows}'.");

                    // Text List View
                    reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsTextList.ReportViewer.TextView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Text List View");
                    // The text list check uses the default wait as well. After the add flow, one
                    // rendered row counts as a refresh.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRowsWithWait(1),
                        $"Fail: Text List View: Report data does not get refresh after adding new data when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRows}'.");

                    // Matrix View
                    reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Matrix View");
                    // The matrix is checked through its first cell, which is compared as a string.
                    // For example, a cell showing "1.0" would fail even if the count is right. No
                    // wait is passed, so this check relies on the spinner wait just above.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                        $"Fail : Matrix View: Report data does not get refresh after adding new data when 'On Contained Entity Change' property on report viewer is set to true. Expected:'1' and Actual :'{reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0)}'");

                    // Chart View
                    // Make 'Pie chart' view to displayed as a default chart view, as by default 'Column Chart' will be displayed on report viewer.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // This assertion confirms that the switch to Pies on the line above took
                    // effect. Both pie label checks that follow read ChartView.Pies, so they would
                    // fail against the column chart.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                        "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // The exact label text is checked. The edit phase later expects a different
                    // label, so a chart that did not refresh would still show this one.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel(
                            "Max 1"),
                        $"Fail: 'Max 1' pie label is not displayed on {nameof(reportViewerPartAsChart)}, hence pie charts view does not get refresh after adding new data when 'On Contained Entity Change' property on report viewer is set to true.");

                    // Assert that Report gets the refresh after making changes on existing data on Report viewer
                    FlowEngine.StartSyncFlow("32bb2469-877a-11e9-9c7c-902b34b3f4ae",
                        null);
                    // StartSyncFlow is called just above to edit the existing record. The checks
                    // that follow expect the row count to stay at one while the First Name value
                    // changes.
                    homePage.WaitUntilSpinnerGone();

                    // One expected value is used because the report holds one row. The same array
                    // is passed to the grid, rich text, layout, text list, drill-down and calendar
                    // helpers.
                    string[] expectedColumnsValue = new[] { "Bob" };

                    // Grid View
                    reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, System.TimeSpan.FromSeconds(10)),
                        $"Fail: Grid View: Report data count does not match on the after editing the existing value where report viewer refreshes on contained entity change. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // AssertColumnValues compares the named column with the array and reports
                    // failure itself, so it is not wrapped in FrameworkUnitTestAssertion.Assert.
                    // The row count is checked first so a stale extra row cannot slip past.
                    reportViewerPartAsGrid.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedColumnsValue,
                        $"Fail: Grid View: Report viewer does not get refreshed after making changes on existing data  when 'On Contained Entity Change' property on report viewer is set to true. 'First Name' column values are not matching with expected values.");

                    // Rich Text View
                    reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                    // The rich text, layout and text list helpers take only the expected values
                    // and no column name. Each helper compares its own rendered rows with the
                    // array.
                    reportViewerPartAsRichText.ReportViewer.BlurbView.AssertExpectedRowValues(expectedColumnsValue,
                        $"Fail: Rich Text View: Report viewer does not get refreshed after making changes on existing data  when 'On Contained Entity Change' property on report viewer is set to true. 'First Name' column values are not matching with expected values.");
                    // Layout Based View
                    reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartAsLayoutBased.ReportViewer.CellView.AssertExpectedRowValues(expectedColumnsValue,
                        $"Fail: Layout Based View: Report viewer does not get refreshed after making changes on existing data  when 'On Contained Entity Change' property on report viewer is set to true. 'First Name' column values are not matching with expected values.");
                    // Text List View
                    reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartAsTextList.ReportViewer.TextView.AssertExpectedRowValues(expectedColumnsValue,
                        $"Text List View: Report viewer does not get refreshed after making changes on existing data  when 'On Contained Entity Change' property on report viewer is set to true. 'First Name' column values are not matching with expected values.");
                    // Matrix View
                    reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                    // The matrix has no per-row text to compare. Instead, clicking the cell at the
                    // given row and column names opens a drill-down report that lists the records
                    // behind that cell.
                    reportViewerPartAsMatrix.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Bob", "All Dimension");
                    // The dialog object is built from the page and the dialog title. The title
                    // joins the clicked row name and column name with " x ", so it must change if
                    // the cell clicked above changes.
                    DrillReportDialog drillReportDialog =
                        new DrillReportDialog(homePage, "Bob x All Dimension data");
                    // The drill-down viewer is put into grid mode and its spinner is awaited. Only
                    // then is the First Name column read, the same way as in the main grid check.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, expectedColumnsValue,
                        $"Text List View: Report viewer does not get refreshed after making changes on existing data  when 'On Contained Entity Change' property on report viewer is set to true. 'First Name' column values are not matching with expected values.");
                    // The dialog is closed and confirmed closed, so no dialog stays open over the
                    // page while the calendar and chart checks run.
                    drillReportDialog.Close();
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(),
                        "Drill down report dialog is still visile even after clicking on the cross icon");
                    // Calendar View
                    reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(DateTime.Now, expectedColumnsValue);
                    // Chart View
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Bob 1"),
                        $"Fail: 'Bob 1' pie label is not displayed on {nameof(reportViewerPartAsChart)}, hence pie charts view does not get refresh after making changes on existing data when 'On Contained Entity Change' property on report viewer is set to true.");
                    // A count of exactly one pie label shows the earlier label is gone as well as
                    // the new one being present. A chart that added a slice without refreshing
                    // would show two labels.
                    var totalPieLabelCount = reportViewerPartAsChart.ReportViewer.ChartView.Pies.TotalPieLabelsCount;
                    FrameworkUnitTestAssertion.Assert(totalPieLabelCount == 1,
                        $"Fail: Not getting expected pie label count on {nameof(reportViewerPartAsChart)} after making changes on existing data  when 'On Contained Entity Change' property on report viewer is set to true, expected count as '1' but getting '{totalPieLabelCount}'.");

                    // Assert that Grid and Matrix views are not get refreshed when modify the data in another folder where page is not present
                    FlowEngine.StartSyncFlow("37d04127-53b8-11ea-9cad-902b34b3f4ae",
                        null);
                    homePage.WaitUntilSpinnerGone();
                    // StartSyncFlow is called just above to change data outside the page's folder,
                    // and every view is expected to stay exactly as after the edit. The calendar
                    // must still show one event today, and the other views must keep one row.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1),
                        $"Fail: Calendar view gets refreshed when adding new data on another folder where page is not present when 'On Contained Entity Change' property on report viewer is set to true. Expected number of events '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // Each view gets the same wait as in the add phase. This lets any unwanted
                    // refresh show up before the unchanged count is accepted.
                    reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, System.TimeSpan.FromSeconds(10)),
                        $"Fail: Grid View: Report data does gets refresh after adding new data on another folder where page is not present when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");

                    reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, System.TimeSpan.FromSeconds(10)),
                        $"Fail: Rich Text View: Report data does gets refresh after adding new data on another folder where page is not present when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");

                    reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRowsWithWait(1),
                        $"Fail: Layout Based View: Report data does gets refresh after adding new data on another folder where page is not present when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRows}'.");

                    reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRowsWithWait(1),
                        $"Fail: Text List View: Report data does gets refresh after adding new data on another folder where page is not present when 'On Contained Entity Change' property on report viewer is set to true. Expected: '1' and Actual: " +
                        $"'{reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRows}'.");

                    reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                        $"Fail : Matrix View: Report data does gets refresh after adding new data on another folder where page is not present when 'On Contained Entity Change' property on report viewer is set to true. Expected:'1' and Actual :'{reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0)}'");

                    // The variable is reused but read fresh from the chart. It must still be one,
                    // as after the edit.
                    totalPieLabelCount = reportViewerPartAsChart.ReportViewer.ChartView.Pies.TotalPieLabelsCount;
                    FrameworkUnitTestAssertion.Assert(totalPieLabelCount == 1,
                        $"Fail: Not getting expected pie label count on {nameof(reportViewerPartAsChart)}, hence pie charts view does get refresh after adding new data on another folder where page is not present when 'On Contained Entity Change' property on report viewer is set to true.");

                    // StartSyncFlow runs here with the same flow ID as the cleanup in the finally
                    // block. The checks that follow expect every view to return to the empty state
                    // it had at the start.
                    FlowEngine.StartSyncFlow("e48991b4-77b2-11e9-9c79-902b34b3f4ae",
                        null);

                    // Assert that the views get refreshed when the data is deleted.
                    homePage.WaitUntilSpinnerGone();

                    // Grid View
                    reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                    // The empty-state checks mirror the ones before the add flow, with the same
                    // wait argument of 5. This time each one follows that part's spinner wait.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5),
                        $"Fail: Grid View: No data to display message is not displayed. Report data does not get refresh after deleting data when 'On Contained Entity Change' property on report viewer is set to true");

                    // Rich Text View
                    reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5),
                        $"Fail: Rich Text View: No data to display message is not displayed. Report data does not get refresh after deleting data when 'On Contained Entity Change' property on report viewer is set to true");

                    // Layout Based View
                    reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5),
                        $"Fail: Layout Based View: No data to display message is not displayed. Report data does not get refresh after deleting data when 'On Contained Entity Change' property on report viewer is set to true");

                    // Text List View
                    reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5),
                        $"Fail: Text View: No data to display message is not displayed. Report data does not get refresh after deleting data when 'On Contained Entity Change' property on report viewer is set to true");

                    // Matrix View
                    reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                    // The matrix now uses HasNoDataWithWait instead of the first-cell value. Once
                    // the data is deleted, no first cell is expected.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5),
                        $"Fail: Matrix View: No data to display message is not displayed. Report data does not get refresh after deleting data when 'On Contained Entity Change' property on report viewer is set to true");
                    
                    // Calendar View
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                        $" Number of Event is not matching on current date of {nameof(reportViewerPartAsCalendar)}, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // Chart View
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on charts view, hence Report data does not get refresh after deleting data when 'On Contained Entity Change' property on report viewer is set to true");
                }
                finally
                {
                    // StartSyncFlow is called here with the deletion flow ID. It runs whether the
                    // test passed or failed, so the report data is removed before the runner
                    // finishes. On a passing run it repeats the deletion that already ran inside
                    // the try block.
                    FlowEngine.StartSyncFlow("e48991b4-77b2-11e9-9c79-902b34b3f4ae",
                        null);
                }
            });
        }
    }
}
