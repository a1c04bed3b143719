/*
 * Checks, through a browser driver, whether the report viewers on one test page refresh after
 * flows that raise folder events, as the assertion messages describe them. Seven viewer parts are
 * fetched by component ID. Each is switched to a different view mode (grid, layout cells, blurb,
 * text list, matrix, calendar, charts) and confirmed loaded. All are then asserted empty, and
 * three event flows run in order: after the first two the views must stay empty, and after the
 * third they must show one record. A finally block runs a cleanup flow once the try block is
 * entered, and the same part objects are reused for every check.
 */
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// NUnit runs this as one test in one browser session. A failed assertion stops every later
        /// check. A failure before the try block below also skips the cleanup flow.
        /// </summary>
        [Test]
        public void ReportUpdateByFolderEventForUser()
        {
            // The runner hands the driver to this lambda, and every page object below is built
            // from it, so they all act on the same browser.
            WebTestRunner.RunTest((driver) => 
            {
                // This identifier goes to the HomePage constructor together with the page name.
                // The page it selects must hold all seven components fetched by ID below.
                string testPageWorkingDirectory = "6f2b4389-1b3a-11ea-9ca5-902b34b3f4ae";
                HomePage homePage = new HomePage(driver, testPageWorkingDirectory, "FolderEventForUserTestPage");
                // Waits for the portal spinner to go before any component lookup, since the parts
                // are found by ID on the rendered page.
                homePage.WaitForPortalSpinner();

                // Each viewer part is located by a fixed component ID, one per view mode exercised
                // here. A changed ID on the test page breaks the lookup for that view.
                ReportViewerPart reportViewerPartAsDataGridView = homePage.GetComponentByID<ReportViewerPart>("ed2e3840-1476-4b8c-9f17-9594b492823b");
                // The order is: set the mode, wait for this viewer's spinner, then check that the
                // view loaded. The same three steps repeat for each part below.
                reportViewerPartAsDataGridView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartAsDataGridView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsDataGridView.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                ReportViewerPart reportViewerPartAsLayoutBasedView = homePage.GetComponentByID<ReportViewerPart>("3ed60d46-5e3f-4ea5-881d-5b56bc1f3c34");
                // Cells mode is the view the messages call the layout based view.
                reportViewerPartAsLayoutBasedView.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPartAsLayoutBasedView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBasedView.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                ReportViewerPart reportViewerPartAsBlurb = homePage.GetComponentByID<ReportViewerPart>("8944e490-616c-4708-b677-0b0d22f0c49e");
                // Blurb mode is the view the messages call the rich text view.
                reportViewerPartAsBlurb.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPartAsBlurb.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                ReportViewerPart reportViewerPartAsTextList = homePage.GetComponentByID<ReportViewerPart>("44a1bdf9-7e83-4574-878d-c17f0995b2d0");
                reportViewerPartAsTextList.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPartAsTextList.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                ReportViewerPart reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("6341215f-22ee-43a4-8d6b-6f87c31d7403");
                reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                ReportViewerPart reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("fc4131f1-6345-4c12-bf6e-cd7e0fe75429");
                reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                // Month mode must be selected here because every later calendar check goes through
                // MonthMode and counts events on today's date.
                reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // Checked after the month switch, so the event counts below run against a loaded
                // month view.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                ReportViewerPart reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("aaffe2bf-3baf-46ab-a243-59f8cdfa3b61");
                reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                // Baseline: every view must show its empty state before any flow runs, so the
                // single row expected at the end can only have arrived after that point. The
                // calendar has no empty-state check and is instead asserted to hold zero events on
                // the current date.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsDataGridView.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBasedView.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                // The message argument is built before Assert is called. GetNumberOfEventOnDate
                // therefore runs on every pass, not only on failure, and its count is a second
                // read taken after HasNumberOfEventOnDate.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), String.Format(" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {0}",reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)));
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");

                // Everything that runs flows sits in this try, so the cleanup flow in the finally
                // block runs even when a flow throws or an assertion fails.
                try
                {
                    // The first flow of the sequence runs synchronously. The later failure
                    // messages speak of data added before the refreshing flow, and the finally
                    // block removes the added record.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");

                    // Per its failure messages, this flow raises the folder event for the current
                    // folder but for a different user. Every view must stay empty afterwards, so a
                    // refresh here fails the test.
                    FlowEngine.StartSyncFlow("6f2b43d5-1b3a-11ea-9ca5-902b34b3f4ae");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsDataGridView.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and User as 'GERMAN ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and User as 'GERMAN ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBasedView.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and User as 'GERMAN ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and User as 'GERMAN ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and User as 'GERMAN ACCOUNT'.");
                    // For the calendar, "still empty" means zero events on today's date, the same
                    // count as the baseline.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), String.Format(" Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and User as 'GERMAN ACCOUNT', Expected '0' , but getting {0}", reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and User as 'GERMAN ACCOUNT'.");

                    // Per its failure messages, this flow raises the event for the parent folder
                    // with the administrator user. The views must again stay empty, so an event on
                    // the parent folder is expected not to refresh these reports.
                    FlowEngine.StartSyncFlow("0a0028ae-1b3d-11ea-9ca5-902b34b3f4ae");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsDataGridView.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' which is parent folder of current folder and User as 'ADMINISTRATOR ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' which is parent folder of current folder and User as 'ADMINISTRATOR ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBasedView.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' which is parent folder of current folder and User as 'ADMINISTRATOR ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' which is parent folder of current folder and User as 'ADMINISTRATOR ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' which is parent folder of current folder and User as 'ADMINISTRATOR ACCOUNT'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), String.Format(" Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' which is parent folder of current folder and User as 'ADMINISTRATOR ACCOUNT', Expected '0' , but getting {0}", reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' which is parent folder of current folder and User as 'ADMINISTRATOR ACCOUNT'.");

                    // Per its failure messages, this flow raises the event for the current folder
                    // with the administrator user. This is the one case where the views must
                    // refresh and show the added record.
                    FlowEngine.StartSyncFlow("2353d1dc-1b3b-11ea-9ca5-902b34b3f4ae");
                    // The page-wide spinner wait gives the refresh time to finish before any row
                    // count is read.
                    homePage.WaitUntilSpinnerGone();
                    // The grid and rich text checks pass an explicit ten-second window, while the
                    // layout and text list checks below use the single-argument overload. Each
                    // message string is built before Assert runs, so the actual count is read
                    // again on every pass.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsDataGridView.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), String.Format("Fail: Grid View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and User as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{0}'.", reportViewerPartAsDataGridView.ReportViewer.GridView.GetDataRowsCount()));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), String.Format("Fail: Rich Text View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and User as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{0}'.", reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRows));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBasedView.ReportViewer.CellView.NumberOfRowsWithWait(1), String.Format("Fail: Layout Based View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and User as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{0}'.", reportViewerPartAsLayoutBasedView.ReportViewer.CellView.NumberOfRows));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRowsWithWait(1), String.Format("Fail: Text List View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and User as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{0}'.", reportViewerPartAsTextList.ReportViewer.TextView.NumberOfRows));
                    // The matrix check reads cell (0, 0) directly, with no wait of its own, and
                    // compares it with the text "1". It depends on the waits above having given
                    // the matrix time to refresh as well.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and User as 'ADMINISTRATOR ACCOUNT'. Expected:'1' and Actual :'" + reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    // Exactly one event is now expected on today's date, against the zero asserted
                    // before and between the earlier flows.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), String.Format("Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and User as 'ADMINISTRATOR ACCOUNT'. Expected '1' , but getting {0}", reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)));

                    // The chart type is switched to pies first because the label check below goes
                    // through the Pies view.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The message treats pies as the default view when the report defines no other
                    // chart type.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // A visible 'Sample Person' label is taken as proof that the chart refreshed
                    // with the added record. The 10 is passed straight through to HasPieLabel.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Sample Person", 10), "Fail: 'Sample Person' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and User as 'ADMINISTRATOR ACCOUNT'.");
                }
                finally
                {
                    // Clean up the added test record
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }
    }
}
