/*
 * Two NUnit browser tests check when seven report viewer parts on one portal page refresh. Each
 * test runs inside WebTestRunner, which supplies a Selenium driver: it opens a HomePage, switches
 * every part to its own view mode (grid, rich text, layout based, text list, matrix, calendar and
 * charts) and checks that each view loads and starts empty. It then runs one synchronous flow and
 * checks that every view is still empty, runs a second flow and checks that each view now shows
 * exactly one item. A third flow always runs in a finally block, and the second test also deletes
 * matching Folder records there. The step order matters: baseline empty, no refresh after the
 * first flow, refresh after the second flow.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the report viewer parts against the refresh setting the messages call 'On Tree
        /// Change': the first flow must leave every view unchanged and the second must make each
        /// view show one item.
        /// </summary>
        [Test()]
        public void OnTreeChange()
        {
            // RunTest passes the browser driver into the lambda; every page object below is built
            // from that driver, so all steps must stay inside this block.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the portal page by the given id and name, then waits up to five seconds
                // for the portal spinner so the parts exist before they are looked up.
                var homePage = new HomePage(driver, "f8382a2d-7582-11e9-9c78-902b34b3f4ae", "BasicTestOnAllViews");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Each part follows the same three steps: find it by component id, set its view
                // mode, and wait for its spinner. IsViewLoaded is only asserted after that wait,
                // because asserting while the new mode is still rendering could fail even when the
                // view would load.
                var reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("e0ff3ac5-38eb-4ed8-adf6-3956d3ebd8d6"); //id of reportViewerPartAsGrid
                reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                // The rich text view is selected with ReportViewMode.Blurb and read back through
                // BlurbView.
                var reportViewerPartAsRichText = homePage.GetComponentByID<ReportViewerPart>("438a4287-8f63-48f1-b3cc-e7aaefde3f42"); //id of reportViewerPartAsRichText
                reportViewerPartAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                // The layout based view is selected with ReportViewMode.Cells and read back
                // through CellView.
                var reportViewerPartAsLayoutBased = homePage.GetComponentByID<ReportViewerPart>("f73055e3-b5e0-4086-a3d7-680a251039da");//id of reportViewerPartAsLayoutBased for Layout Based view
                reportViewerPartAsLayoutBased.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                var reportViewerPartAsText = homePage.GetComponentByID<ReportViewerPart>("4452023f-778a-4bda-894c-921b684bed01");//id of reportViewerPartAsText for Text view
                reportViewerPartAsText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPartAsText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                // The matrix part is checked later through the cell at row 0, column 0, not
                // through a row count.
                var reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("720d2f8c-54ff-4d6d-9f7b-3b55b16a94ca"); //id of reportViewerPartAsMatrix
                reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                var reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("bd4a2cd6-73bc-4b27-a157-e92287e51d27"); //id of reportViewerPartAsCalendar
                reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                // Month mode is set before the data check, and all later calendar assertions read
                // events through MonthMode, so this must stay set before them.
                reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // IsDataLoaded is given 5 here. The calendar part is the only one with this extra
                // data check before the baseline assertions.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                var reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("440f2545-3fbe-4a9d-8556-a21ef4a1a3ab"); //id of reportViewerPartAsChart
                reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");
                // Waits for the page-level spinner after all seven mode switches, so the
                // empty-state checks do not run against views that are still loading.
                homePage.WaitUntilSpinnerGone();
                // Baseline: every view must show its empty-data message before any flow runs.
                // Without this, the later "still empty" checks could not tell an absent refresh
                // from data that was there from the start.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                // The calendar has no empty-data check, so emptiness is tested as zero events on
                // today's date. The interpolated message is built before Assert is called, so
                // GetNumberOfEventOnDate reads the page even when the check passes.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");
                // The try starts just before the first flow, so the finally flow only runs once a
                // flow has been started. A failure in the setup assertions above skips it.
                try
                {
                    // Runs the first flow synchronously. The assertions that follow expect every
                    // view to still show no data, so any view that refreshed at this point fails
                    // its check.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view as report data get refresh after adding new data when report viewer should refresh only on tree change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view as report data get refresh after adding new data when report viewer should refresh only on tree change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view as report data get refresh after adding new data when report viewer should refresh only on tree change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view as report data get refresh after adding new data when report viewer should refresh only on tree change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view as report data get refresh after adding new data when report viewer should refresh only on tree change");
                    // Same zero-event check on today's date as the baseline, now run after the
                    // first flow.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar as report data get refresh after adding new data when report viewer should refresh only on tree change, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data get refresh after adding new data when report viewer should refresh only on tree change");

                    // Runs the second flow. The page spinner wait after it lets any refresh it
                    // triggers finish before the row-count checks start.
                    FlowEngine.StartSyncFlow("afdc07bc-7586-11e9-9c78-902b34b3f4ae");
                    homePage.WaitUntilSpinnerGone();

                    // Polls the grid for up to ten seconds until it shows exactly one data row.
                    // The failure message reads the current count again with GetDataRowsCount.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data does not get refresh after adding new sub folder within the folder when on report viewer refresh - 'On Tree Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // The rich text check also passes an explicit ten-second TimeSpan.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1,TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh after adding new sub folder within the folder when on report viewer refresh - 'On Tree Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");
                    // The layout based and text list checks call NumberOfRowsWithWait with only
                    // the expected count, so no TimeSpan is given here, unlike the grid and rich
                    // text checks.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data does not get refresh after adding new sub folder within the folder when on report viewer refresh - 'On Tree Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data does not get refresh after adding new sub folder within the folder when on report viewer refresh - 'On Tree Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsText.ReportViewer.TextView.NumberOfRows}'.");
                    // Compares the text of matrix cell (0, 0) with the string "1". The cell is
                    // read once for the comparison and again for the message, so the two reads can
                    // differ if the view is still changing.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding new sub folder within the folder when on report viewer refresh - 'On Tree Change' property is set to true. Expected:'1' and Actual :'" + reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    // Today's date must now show exactly one calendar event, where the baseline
                    // expected zero.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding new sub folder within the folder when on report viewer refresh - 'On Tree Change' property is set to true. Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    // Switches the chart part to its pie type before asserting, because the label
                    // check goes through ChartView.Pies.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The pie type view must be loaded before its chart labels are read.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // Looks for a fixed pie label on the chart and passes 10 as the second
                    // argument. Finding the label is taken as proof that the chart refreshed.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10), "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding new sub folder within the folder when on report viewer refresh - 'On Tree Change' property is set to true.");
                }
                finally
                {
                    // The finally block runs this third flow whether the assertions in the try
                    // block pass or throw.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae");

                }
            });
        }

        /// <summary>
        /// Same three-flow sequence as OnTreeChange, but for the refresh setting the messages call
        /// 'On Any Folder Change'. It opens a different page id, looks up a different chart part
        /// id, and adds a database delete to the cleanup.
        /// </summary>
        [Test()]
        public void OnAnyFolderChange()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Uses a different page id from OnTreeChange but the same name string. The part
                // ids that follow match OnTreeChange for every view except charts.
                var homePage = new HomePage(driver, "d9044fe9-516d-11e9-9c74-902b34b3f4ae", "BasicTestOnAllViews");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("e0ff3ac5-38eb-4ed8-adf6-3956d3ebd8d6"); //id of reportViewerPartAsGrid
                reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                // The mode, wait and assert steps for each part are the same as in OnTreeChange;
                // only the assertion messages differ.
                var reportViewerPartAsRichText = homePage.GetComponentByID<ReportViewerPart>("438a4287-8f63-48f1-b3cc-e7aaefde3f42"); //id of reportViewerPartAsRichText
                reportViewerPartAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");
                var reportViewerPartAsLayoutBased = homePage.GetComponentByID<ReportViewerPart>("f73055e3-b5e0-4086-a3d7-680a251039da");//id of reportViewerPartAsLayoutBased for Layout Based view
                reportViewerPartAsLayoutBased.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");
                var reportViewerPartAsText = homePage.GetComponentByID<ReportViewerPart>("4452023f-778a-4bda-894c-921b684bed01");//id of reportViewerPartAsText for Text view
                reportViewerPartAsText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPartAsText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");
                var reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("720d2f8c-54ff-4d6d-9f7b-3b55b16a94ca"); //id of reportViewerPartAsMatrix
                reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                var reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("bd4a2cd6-73bc-4b27-a157-e92287e51d27"); //id of reportViewerPartAsCalendar
                reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                // The chart part is found by an id that is not used in OnTreeChange; the other six
                // part ids are shared between the two tests.
                var reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("c38ffdbd-8e08-4740-905d-c9cf5a3e3306"); // id of reportViewerPartAsChart in reportviewer at front-end
                reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");
                
                // Baseline empty checks, the same as in OnTreeChange. Here there is no
                // homePage.WaitUntilSpinnerGone call before them, so they rely on each part's
                // spinner wait and on the waits inside HasNoDataWithWait.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");

                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");
                // As in the first test, only failures after this point reach the cleanup in
                // finally.
                try
                {
                    // Runs the same first flow as OnTreeChange. Every view must again still report
                    // no data right after it.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view as report data get refresh after adding new data when report viewer should refresh only on any folder change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view as report data get refresh after adding new data when report viewer should refresh only on folder change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view as report data get refresh after adding new data when report viewer should refresh only on folder change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view as report data get refresh after adding new data when report viewer should refresh only on folder change");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view as report data get refresh after adding new data when report viewer should refresh only on folder change");

                    // Checks again for zero events on today's date, using the month mode set
                    // during setup.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar as report data get refresh after adding new data when report viewer should refresh only on tree change, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view as report data get refresh after adding new data when report viewer should refresh only on folder change");
                    // Runs the same second flow, then waits for the page spinner before checking
                    // the refreshed counts.
                    FlowEngine.StartSyncFlow("afdc07bc-7586-11e9-9c78-902b34b3f4ae");
                    homePage.WaitUntilSpinnerGone();
                    // The expected results match OnTreeChange: one grid row, one rich text row,
                    // one layout and one text row, matrix cell "1", one event today and the pie
                    // label.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data does not get refresh after adding new sub folder via flow, when on report viewer refresh - 'On Any Folder Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh after adding new sub folder via flow, when on report viewer refresh - 'On Any Folder Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data does not get refresh after adding new sub folder via flow, when on report viewer refresh - 'On Any Folder Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data does not get refresh after adding new sub folder via flow, when on report viewer refresh - 'On Any Folder Change' property is set to true. Expected: '1' and Actual: '{reportViewerPartAsText.ReportViewer.TextView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding new sub folder via flow, when on report viewer refresh - 'On Any Folder Change' property is set to true. Expected:'1' and Actual :'" + reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding new sub folder via flow, when on report viewer refresh - 'On Any Folder Change' property is set to true. Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    // The pie type must be selected before Pies.IsTypeViewLoaded and the label
                    // lookup.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10), "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding new sub folder via flow, when on report viewer refresh - 'On Any Folder Change' property is set to true.");
                }
                finally
                {
                    // Runs the third flow first, then deletes records through the ORM. Both run
                    // however the try block ends.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                    // Deletes Folder records that match three field conditions: entity_folder_id
                    // equals the id OnTreeChange uses for its page, entity_name starts with
                    // "Temp", and created_by starts with a fixed prefix. This runs only after the
                    // third flow has returned without an exception.
                    new ORM<Folder>().Delete(
                      new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "f8382a2d-7582-11e9-9c78-902b34b3f4ae"),
                      new FieldWhereCondition("entity_name", QueryMatchType.StartsWith, "Temp"),
                      new FieldWhereCondition("created_by", QueryMatchType.StartsWith, "admin@vendor.example"));
                }
            });

        }
    }
}
