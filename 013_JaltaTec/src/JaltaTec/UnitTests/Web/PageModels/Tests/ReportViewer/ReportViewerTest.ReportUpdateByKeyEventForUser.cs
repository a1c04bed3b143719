/*
 * Checks, in a browser driven through Selenium, whether report viewers on one test page stay empty
 * after some server flows and show new data after another. The test opens the page, puts seven
 * viewer parts into grid, cell, blurb, text, matrix, calendar and chart modes, and checks that
 * each starts with no data. It then starts flows through FlowEngine and reads the same part
 * objects again, with no navigation in between. The first three flows must leave every view empty,
 * and the fourth must make each view show one row, event or label. A cleanup flow runs in a
 * finally block, so it also runs when a check or flow call throws.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
          #region Test Report Viewer

        /// <summary>
        /// NUnit test. Every step below runs inside a single browser session, so the order of steps
        /// matters: each group of checks depends on the flows started before it.
        /// </summary>
        [Test]
        public void ReportUpdateByKeyEventForUser()
        {
            // The delegate gets the RemoteWebDriver that WebTestRunner supplies. All page objects
            // below are built on that driver and live only for this run.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the test page by its ID and name. Every component lookup below goes
                // through this page object.
                HomePage homePage = new HomePage(driver, "158682df-1a83-11ea-9ca5-902b34b3f4ae", "KeyEventForUserTestPage");
                // The portal spinner must be gone before components are looked up, or the lookups
                // could run against a page that is still loading.
                homePage.WaitForPortalSpinner();

                // Each viewer part is found by its component ID, and its object is kept for the
                // rest of the test. The later checks read these same objects after the flows run,
                // which is how they detect a refresh in place.
                ReportViewerPart reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("3fcefcb7-98d6-40dd-adf7-bc9c386ece23");
                // Setting the mode switches the viewer to a grid. The wait on the next line lets
                // the switch finish before the grid is checked.
                reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                // Only checks that the grid view rendered. Whether it holds data is checked later,
                // inside the try block.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                ReportViewerPart reportViewerPartAsLayout = homePage.GetComponentByID<ReportViewerPart>("ca487c6a-84f2-4dae-9ee0-781e0cf08b87");
                // The same pattern repeats for each part: set the mode, wait for the spinner, then
                // assert that the matching view object (CellView here) has loaded.
                reportViewerPartAsLayout.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPartAsLayout.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayout.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                ReportViewerPart reportViewerPartAsRichText = homePage.GetComponentByID<ReportViewerPart>("836ce43b-712e-4376-a46e-be5a88b65e06");
                reportViewerPartAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                ReportViewerPart reportViewerPartAsTextList= homePage.GetComponentByID<ReportViewerPart>("c65bc258-708b-4bff-a1f5-75ecece4b557");
                reportViewerPartAsTextList.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                // The matrix part is later checked by reading a single cell value rather than a
                // row count.
                ReportViewerPart reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("21c3428b-0b7b-4034-b0ce-c3bf8b95cd65");
                reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                // The calendar part needs an extra step after loading, because its later checks go
                // through MonthMode.
                ReportViewerPart reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("f8c5cde2-b4ce-487f-9591-e76a8a77859d");
                reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                // Month mode has to be selected here, because every later calendar check reads
                // MonthMode and counts events on today's date.
                reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // Unlike the other parts, this check waits for data after the mode change, with a
                // limit of 5.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                // The chart part is checked for no data now. It is switched to pies only near the
                // end, after data has been added.
                ReportViewerPart reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("1ab8dfe2-8a9c-4c5f-bb8c-63360f0d4e9c");
                reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                // The try block covers every flow start and data check. The finally block then
                // runs the cleanup flow however the block exits.
                try
                {

                    // Baseline: before any flow runs, each view must show its no-data state within
                    // a wait of 5. This confirms the later checks start from an empty report.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                     FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayout.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                    // The calendar has no no-data message to check, so the baseline is zero events
                    // on today's date. The message string is built before Assert is called, so
                    // GetNumberOfEventOnDate runs even when the check passes. DateTime.Now is read
                    // separately for the check and for the message.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now,0), " Number of Event is not matching on current date of reportViewerPartAsCalendar" + $", Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");

                    // Two flows are started by ID, one after the other, each with null input. The
                    // checks that follow expect every view to stay empty after both.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    FlowEngine.StartSyncFlow("1586833c-1a83-11ea-9ca5-902b34b3f4ae", null);

                    // The same no-data checks as the baseline. A pass here means the viewers did
                    // not pick up data from the flows just started.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has Key as 'a' and User as 'GERMAN ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has Key as 'a' and User as 'GERMAN ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayout.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has Key as 'a' and User as 'GERMAN ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has Key as 'a' and User as 'GERMAN ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has Key as 'a' and User as 'GERMAN ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    // The zero-event check is repeated on today's date. It runs after the no-data
                    // waits above, so those waits also give the calendar time to update.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), " Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has Key as 'a' and User as 'GERMAN ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a, Expected '0' , but getting" + $" {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has Key as 'a' and User as 'GERMAN ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");

                    // A third flow with null input. The next seven checks expect all views to
                    // remain empty after it.
                    FlowEngine.StartSyncFlow("8fba3904-1a8d-11ea-9ca5-902b34b3f4ae", null);
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has Key as 'b' and User as 'ADMINISTRATOR ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has Key as 'b' and User as 'ADMINISTRATOR ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayout.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has Key as 'b' and User as 'ADMINISTRATOR ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has Key as 'b' and User as 'ADMINISTRATOR ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has Key as 'b' and User as 'ADMINISTRATOR ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), " Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has Key as 'b' and User as 'ADMINISTRATOR ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a, Expected '0' , but getting" + $" {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has Key as 'b' and User as 'ADMINISTRATOR ACCOUNT' while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");

                    // The fourth flow is the one after which data is expected. The page-level
                    // spinner wait on the next line lets the viewers begin reloading before any
                    // counts are read.
                    FlowEngine.StartSyncFlow("15868352-1a83-11ea-9ca5-902b34b3f4ae", null);
                    homePage.WaitUntilSpinnerGone();
                    // Grid and rich text both wait up to 10 seconds for exactly one row. The
                    // failure message reads the current count again, so it shows the value at the
                    // moment of failure.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data does not get refresh after adding data and running a flow with key event as 'a' and User as 'ADMINISTRATOR ACCOUNT', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh after adding data and running a flow with key event as 'a' and User as 'ADMINISTRATOR ACCOUNT', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");
                    // Layout and text list use the overload without a TimeSpan, so they rely on
                    // that method's own wait.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayout.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data does not get refresh after adding data and running a flow with key event as 'a' and User as 'ADMINISTRATOR ACCOUNT', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsLayout.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data does not get refresh after adding data and running a flow with key event as 'a' and User as 'ADMINISTRATOR ACCOUNT', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRows}'.");
                    // The matrix check has no wait: it compares cell (0, 0) as the string "1"
                    // right after the row checks above. The failure message reads the cell a
                    // second time.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding data and running a flow with key event as 'a' and User as 'ADMINISTRATOR ACCOUNT', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'." + " Expected:" + "'1'" + " and Actual " + ":" + "'" + reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    // One event is now expected on today's date, which means the calendar needs no
                    // mode switch after the data change, because month mode is still selected from
                    // earlier.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), "Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding data and running a flow with key event as 'a' and User as 'ADMINISTRATOR ACCOUNT', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'" + $". Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // The chart type is changed to pies only now, after data exists, and the next
                    // line checks that the pie type view has loaded.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // Checks that a pie label with the expected text appears, passing 20 as the
                    // method's second argument. This is the only data check for the chart part
                    // after the fourth flow.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1",20), "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding data and running a flow with key event as 'a' and User as 'ADMINISTRATOR ACCOUNT', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'.");
                }
                finally
                {
                    // The cleanup flow runs whether the try block finished or threw. An exception
                    // raised here replaces any exception from the try block.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                }
            });
        }
        #endregion
    }

}
