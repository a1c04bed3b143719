/*
 * Drives a browser through the 'KeyEventOnlyWithAllViews' portal page to check that seven report
 * viewer parts, each in a different view mode, refresh only on the key event they are configured
 * for. The test first switches each part to its view mode and confirms it loaded, then confirms
 * every view starts out empty. It runs server flows with FlowEngine and reads the views again:
 * after the flow for key 'a' every view must show one row, and after the flow for key 'b' the same
 * single-row results must still hold. A cleanup flow in a finally block runs whether the data
 * checks pass or fail.
 */
using System;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Report;
using System.Collections.Generic;
using OpenQA.Selenium.Remote;
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// One test method that covers all seven views, so the views share one page load and one
        /// run of each flow instead of repeating the setup per view.
        /// </summary>
        [Test]
        public void ReportUpdateByKeyEventOnAllViews()
        {
            // The delegate receives the remote browser driver from WebTestRunner; reuseDriver:
            // false asks the runner not to reuse an existing driver for this test.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                //1. Open the page 'KeyEventOnlyWithAllViews'
                HomePage homePage = new HomePage(driver, "5e51e8ba-1a5c-11ea-9ca5-902b34b3f4ae", "KeyEventOnlyWithAllViews");
                // The portal spinner has to be gone before components are looked up by ID, or the
                // lookups below could run against a page that is still loading.
                homePage.WaitForPortalSpinner();

                //1.1. Verify that each view is loaded
                ReportViewerPart reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("3fcefcb7-98d6-40dd-adf7-bc9c386ece23");
                // Setting ReportViewMode picks which view the part shows, and the matching view
                // property (GridView here) is then queried; each part below follows the same set
                // mode, wait for spinner, assert loaded order.
                reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Switching mode starts a reload, so IsViewLoaded is checked only after this
                // part's own spinner is gone.
                reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                // These load checks sit outside the try block, so if one of them stops the test,
                // the cleanup flow in the finally block is not run; nothing has been changed on
                // the server yet at that point.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                ReportViewerPart reportViewerPartAsCellView = homePage.GetComponentByID<ReportViewerPart>("0f06228d-a6f5-4b16-85f3-d12aa128c129");
                reportViewerPartAsCellView.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPartAsCellView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCellView.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                ReportViewerPart reportViewerPartAsRichText = homePage.GetComponentByID<ReportViewerPart>("1f26cec6-fe62-42b2-a457-d61dabc51792");
                reportViewerPartAsRichText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPartAsRichText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                ReportViewerPart reportViewerPartAsTextList = homePage.GetComponentByID<ReportViewerPart>("75ed0346-092a-48c1-8bf4-1b8c8c4ce582");
                reportViewerPartAsTextList.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                ReportViewerPart reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("9073457e-aa9f-4b95-95a4-cc54e3dc46db");
                reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                ReportViewerPart reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("18c799cb-02da-42df-a6ac-eff1ceb050c1");
                reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                // The calendar is put into month mode here because the event counts later read
                // CalendarView.MonthMode, which counts events per date in the month grid.
                reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // Only the calendar part gets an extra IsDataLoaded check with argument 5, made
                // after its mode change to month.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                ReportViewerPart reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("201c8b40-b05f-437e-b791-387af9971427");
                reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                // From here on the test starts flows that change server data, so everything that
                // follows sits in a try block whose finally runs the cleanup flow.
                try
                {
                    //1.2. Verify that response message is displayed when data isn't available on a report for all views
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                    // The empty-state checks run in a different order from the load checks above
                    // (rich text before layout based); each waits on its own view, so the order
                    // does not affect the result.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCellView.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                    // The calendar has no 'No data' message check; its empty state is asserted as
                    // zero events on today's local date, and the failure message reads the count
                    // again to show the actual value.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.
                       HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");

                    // The same flow ID is started again at the start of step 1.4, so each key
                    // check is preceded by one run of this flow.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    // StartSyncFlow is called with a null second argument and returns before the
                    // page checks below; the views must then pick up the change on their own,
                    // which is what the waits in the following asserts allow for.
                    FlowEngine.StartSyncFlow("741523f0-1a5f-11ea-9ca5-902b34b3f4ae", null);

                    //1.3. Verify that data gets refresh after adding data and running a flow with key event as 'a'
                    homePage.WaitUntilSpinnerGone();
                    // The grid and rich text checks pass an explicit ten-second TimeSpan, while
                    // the layout based and text list checks below rely on the method's default
                    // wait, so a slow refresh can behave differently per view.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10))
                        , $"Fail: Grid View: Report data does not get refresh after adding data and running a flow with key event as 'a', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10))
                                                , $"Fail: Rich Text View: Report data does not get refresh after adding data and running a flow with key event as 'a', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");
                    // Layout based and text list views count rendered rows; the message reads
                    // NumberOfRows a second time, so the reported actual value can differ from
                    // what the wait saw.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCellView.ReportViewer.CellView.NumberOfRowsWithWait(1),
                                                $"Fail: Layout Based View: Report data does not get refresh after adding data and running a flow with key event as 'a', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsCellView.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRowsWithWait(1),
                                                $"Fail: Text List View: Report data does not get refresh after adding data and running a flow with key event as 'a', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRows}'.");
                    // The matrix has no row count, so its refresh is judged by the text of cell
                    // (0, 0) being exactly "1"; this is a string comparison, so the text must
                    // match with no formatting added.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding data and running a flow with key event as 'a', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected:'1' and Actual :'" + reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.
                        HasNumberOfEventOnDate(DateTime.Now, 1), $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding data and running a flow with key event as 'a', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    // Choosing Pies makes the chart view render as a pie chart before its label is
                    // checked; the IsTypeViewLoaded message describes pies as the default type.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // HasPieLabel is given a label name and the argument 10; finding that label is
                    // treated as proof that the chart picked up the change made after the 'a'
                    // flow.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10), "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding data and running a flow with key event as 'a', when on report viewer 'Report Key Update' property is set to true with key as 'a'.");

                    //1.4. Verify that data gets refresh after adding data and running a flow with key event as 'b'
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    // This flow raises key event 'b' while the parts are set to refresh on 'a';
                    // every assertion below expects the same values as step 1.3, so any view that
                    // re-reads its data and shows a different count fails.
                    FlowEngine.StartSyncFlow("551e31d3-1a5f-11ea-9ca5-902b34b3f4ae", null);
                    // The failure messages in step 1.4 say the data 'gets refresh', because here a
                    // refresh is the unwanted outcome that makes the row count differ from 1.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10))
                       , $"Fail: Grid View: Report data gets refresh after adding data and running a flow with key event as 'b', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10))
                                                , $"Fail: Rich Text View: Report data gets refresh after adding data and running a flow with key event as 'b', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsRichText.ReportViewer.BlurbView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCellView.ReportViewer.CellView.NumberOfRowsWithWait(1),
                                                $"Fail: Layout Based View: Report data gets refresh after adding data and running a flow with key event as 'b', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsCellView.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRowsWithWait(1),
                                                $"Fail: Text List View: Report data gets refresh after adding data and running a flow with key event as 'b', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected: '1' and Actual: '{reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data gets refresh after adding data and running a flow with key event as 'b', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected:'1' and Actual :'" + reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.
                        HasNumberOfEventOnDate(DateTime.Now, 1), $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data gets refresh after adding data and running a flow with key event as 'b', when on report viewer 'Report Key Update' property is set to true with key as 'a'. Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    // The chart type is set to Pies again before the label check, which keeps the
                    // chart check in the same state as step 1.3 whatever the chart shows after the
                    // 'b' flow.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10), "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view gets refresh after adding data and running a flow with key event as 'b', when on report viewer 'Report Key Update' property is set to true with key as 'a'.");
                }
                finally
                {
                    // The finally block runs this flow whether the try block finishes or exits
                    // with an exception, so later runs of the page start from the same server
                    // state this test expects at step 1.2.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                }

            }, reuseDriver: false);
        }


    }
}
