/*
 * Checks through a Selenium browser that report viewer parts on one portal page refresh only when
 * a folder refresh event names the page's own folder. The test opens the page and puts seven parts
 * into seven view modes: grid, cells, blurb, text, matrix, calendar and charts. It confirms each
 * part loads and first shows no data. It then starts flows through FlowEngine.StartSyncFlow whose
 * folder events aim at other folders, and checks that all seven parts stay empty. Finally it
 * starts a flow for the page's current folder and expects one row, event or label in each part,
 * with a cleanup flow in finally afterwards.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using OpenQA.Selenium.Remote;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Takes no parameters and returns nothing; pass or fail rests on the
        /// FrameworkUnitTestAssertion.Assert calls made inside the lambda handed to
        /// WebTestRunner.RunTest.
        /// </summary>
        [Test]        
        public void ReportUpdateByFolderEvent()
        {
            // Every step runs inside this lambda, which receives the RemoteWebDriver from
            // WebTestRunner.RunTest; homePage and all part variables are locals of it, so nothing
            // carries over to other tests.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // This ID and the second HomePage argument pick the page to open; every part ID
                // looked up below is resolved on this page, so those parts must belong to it.
                string id = "2008476c-1b23-11ea-9ca5-902b34b3f4ae";
                HomePage homePage = new HomePage(driver, id, "FolderEventOnly");
                // Waiting for the portal spinner before the first GetComponentByID keeps the part
                // lookups from running while the page is still loading.
                homePage.WaitForPortalSpinner();
                // The seven part variables set up here are reused in every later section, so the
                // empty-state, other-folder and current-folder checks all read the view modes
                // chosen at this point.
                var _reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("ed2e3840-1476-4b8c-9f17-9594b492823b");
                // The order is set the mode, then WaitUntilSpinnerGone, then assert IsViewLoaded,
                // so the check only runs once the viewer has finished switching; the same three
                // steps repeat for each part.
                _reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                _reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                // The cells part is read through CellView, which the messages call the layout
                // based view.
                var _reportViewerPartAsCell = homePage.GetComponentByID<ReportViewerPart>("079debf0-cd50-475b-93bb-73cf2b349107");
                _reportViewerPartAsCell.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                _reportViewerPartAsCell.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCell.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                // The blurb part is read through BlurbView, which the messages call the rich text
                // view.
                var _reportViewerPartAsBlurb = homePage.GetComponentByID<ReportViewerPart>("04c5f155-0fb9-412a-a144-c72cdc6c51df");
                _reportViewerPartAsBlurb.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                _reportViewerPartAsBlurb.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsBlurb.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                // The text part is read through TextView, the text list view in the messages.
                var _reportViewerPartAsText = homePage.GetComponentByID<ReportViewerPart>("0592f265-9d79-4dff-b262-a6839b36bf67");
                _reportViewerPartAsText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                _reportViewerPartAsText.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsText.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                // The matrix part is set up like the others, but its refresh check later reads
                // cell (0, 0) instead of a row count.
                var _reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("1c19c5a9-0556-4f5c-b025-1ccaffd1f440");
                _reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                _reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                // The calendar part needs two more steps than the others after loading: a switch
                // to month mode and a data check.
                var _reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("48f4d390-d4b5-4202-9a5c-77f2bc29363a");
                _reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                _reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                // Month mode must be chosen here because every later calendar check goes through
                // CalendarView.MonthMode and counts events on DateTime.Now, the test machine's
                // current local date.
                _reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // IsDataLoaded is called on the viewer itself, not on CalendarView, with the
                // argument 5, and only after month mode is set.
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");               

                // The charts part keeps its default chart type here; it is switched to Pies only
                // in the refresh section, after the current-folder flow has run.
                var _reportViewerPartAsCharts = homePage.GetComponentByID<ReportViewerPart>("ddb9c80b-1083-4a17-ac5b-aabe17613719");
                _reportViewerPartAsCharts.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                _reportViewerPartAsCharts.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCharts.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                #region ReportViewer when there is no data
                // Before any flow runs, each part is expected to show its empty state, with 5
                // passed as in every other empty check; the calendar has no empty-state call and
                // is instead expected to hold zero events on today's date.
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                // Arguments are evaluated left to right, so HasNumberOfEventOnDate runs first. The
                // count in the message comes from a second GetNumberOfEventOnDate call, made while
                // the string is built, whether or not the check passed.
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                // This charts check runs while the chart type is still the default, before Pies is
                // selected.
                FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCharts.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");
                #endregion

                #region  Report Viewer Component does not get refreshed when when Refresh Report By Event is fired with folder Id of 'My Apps' folder and our page is present in a different folder.
                // The empty-state checks above sit outside the try, so the cleanup flow in finally
                // runs only once execution reaches this block. From then on, finally runs however
                // the block exits, including by an exception from a flow or an assertion.
                try
                {
                    // Running a flow using Folder Id of 'My Apps' Folder.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");
                    // Two flows run back to back before the checks below, so those checks cover
                    // the state after both flows, not after each one.
                    FlowEngine.StartSyncFlow("da59aa4c-1b28-11ea-9ca5-902b34b3f4ae");

                    // Each check in this group expects the part to still be empty, so a part that
                    // refreshed and showed data after these flows fails here.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'My Apps' folder and our page is in different folder.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'My Apps' folder and our page is in different folder.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'My Apps' folder and our page is in different folder.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'My Apps' folder and our page is in different folder.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'My Apps' folder and our page is in different folder.");
                    // As before, the event count shown in the message is a second read taken after
                    // the check, not the value that was compared.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'My Apps' folder and our page is in different folder, Expected '0' , but getting {_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCharts.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'My Apps' folder and our page is in different folder.");

                    // Running a flow using Folder Id of 'Unit Tests' Folder which is a root folder of the folder where our page is present.
                    FlowEngine.StartSyncFlow("b98e967d-1b2a-11ea-9ca5-902b34b3f4ae");

                    // The same seven checks run after a flow aimed at the parent folder, so a
                    // parent-folder event must leave a page in a subfolder unrefreshed.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' folder which is a root folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' folder which is a root folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' folder which is a root folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' folder which is a root folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' folder which is a root folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has  RefreshReportByFolderEvent with folder Id of 'Unit Tests' folder which is a root folder of the folder where our page is present, Expected '0' , but getting {_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCharts.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of 'Unit Tests' folder which is a root folder of the folder where our page is present.");

                    // Running a flow using Folder Id of Child Folder which is a sub folder of the folder where our page is present.
                    FlowEngine.StartSyncFlow("5622f922-1b31-11ea-9ca5-902b34b3f4ae");

                    // The same seven checks run after a flow aimed at a subfolder of the page's
                    // folder, so a child-folder event must not refresh the page either.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of Child Folder which is a sub folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of Child Folder which is a sub folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of Child Folder which is a sub folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of Child Folder which is a sub folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of Child Folder which is a sub folder of the folder where our page is present.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has  RefreshReportByFolderEvent with folder Id of Child Folder which is a sub folder of the folder where our page is present, Expected '0' , but getting {_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCharts.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of Child Folder which is a sub folder of the folder where our page is present.");

                    #endregion

                    #region Report Viewer has refreshed on refresh report event fired by studio subflow of Portal Action Flow.
                    // Running a flow using Folder Id of Current Folder.

                    FlowEngine.StartSyncFlow("dedd9a1e-1b27-11ea-9ca5-902b34b3f4ae");
                    // Waiting on the page spinner after the current-folder flow lets the refresh
                    // settle before counts are read; only the grid and blurb checks below also
                    // pass an explicit ten-second TimeSpan.
                    homePage.WaitUntilSpinnerGone();

                    // Expects exactly one data row within the given TimeSpan; the Actual value in
                    // the message is a separate GetDataRowsCount call, made after the wait
                    // returns.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                        $"Fail: Grid View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder. Expected: '1' and Actual: '{_reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // BlurbView gets the same ten-second TimeSpan, while the cell and text checks
                    // below pass only the expected count of 1.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder. Expected: '1' and Actual: '{_reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRows}'.");
                    // Like the blurb check, the Actual count in the message is read from
                    // NumberOfRows after the wait, not from inside it.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCell.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder. Expected: '1' and Actual: '{_reportViewerPartAsCell.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsText.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder. Expected: '1' and Actual: '{_reportViewerPartAsText.ReportViewer.TextView.NumberOfRows}'.");
                    // GetCellValue(0, 0) is read with no wait method of its own and compared with
                    // the string "1". The value in the message comes from a second call, so it can
                    // differ from the one that was compared.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder. Expected:'1' and Actual :'" + _reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) +"'");
                    // Exactly one event must fall on DateTime.Now's date in month mode; an event
                    // counted on any other day leaves this count at zero and fails the check.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder. Expected '1' , but getting {_reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    // The chart type is switched to Pies before the two pie checks, since both
                    // read through ChartView.Pies.
                    _reportViewerPartAsCharts.ReportViewer.ChartView.Type = ChartTypes.Pies;

                    // IsTypeViewLoaded confirms that the pie layout is showing after the switch,
                    // before any label is looked for.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCharts.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // HasPieLabel is given the expected label text and the argument 10; if the
                    // label is missing, the charts part did not pick up the data after the
                    // current-folder flow.
                    FrameworkUnitTestAssertion.Assert(_reportViewerPartAsCharts.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Jordan 1", 10), "Fail: 'Jordan 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder.");
                    #endregion
                }
                finally
                {
                    // Call this on flow to delete the data.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }
    }
}
