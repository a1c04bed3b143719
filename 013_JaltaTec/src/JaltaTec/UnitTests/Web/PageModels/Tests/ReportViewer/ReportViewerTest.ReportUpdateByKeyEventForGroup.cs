/*
 * Runs one browser test that loads seven report viewer parts on a single page, each switched to a
 * different view mode, and checks how their displayed data changes as server flows are started. A
 * temporary group is created first, and its id is passed as a data pair to one of the flows. The
 * order of steps matters. Every view is loaded and confirmed empty before any flow runs. The views
 * are then checked again after each flow, so each assertion describes the state left by the flows
 * started before it. The finally block starts one more flow and deletes the group, even when an
 * assertion throws.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Test case to check that ReportViewerPart should be refresh when running a flow with Key which has specified Group.
        /// </summary>
        [Test]
        public void ReportUpdateByKeyEventForGroup()
        {
            // RunTest supplies the RemoteWebDriver used by every page object below, and the whole
            // test body runs inside this lambda, including group creation and the finally block.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                //  Create new Group.
                Group newGroup = WebElementHelper.CreateNewGroup("TestGroupForReportViewer", "MY__DESIGNS__FOLDER__ID", null, null);
                // Only the id of the new group reaches the flows. The group object itself is kept
                // for deletion in the finally block.
                String GroupId = newGroup.GroupId;

                // This pair, named GroupId, is passed to only one flow start below. Every other
                // StartSyncFlow call gets null, so only that run receives the new group.
                DataPair groupIdDataPair = new DataPair("GroupId", GroupId);
                // The group is created before the try. If CreateNewGroup throws, the finally block
                // never runs, so no clean-up flow or deletion is attempted for a group that was
                // not made.
                try
                {
                    // Every component lookup below goes through this page object, which is opened
                    // with an id and a page name.
                    HomePage homePage = new HomePage(driver, "8ac8f48e-1b1a-11ea-9ca5-902b34b3f4ae", "KeyEventForGroupTestPage");

                    // Waiting for the portal spinner first means component lookups happen after
                    // the page has stopped loading.
                    homePage.WaitForPortalSpinner();

                    // Each of the seven blocks follows the same order: find the part by component
                    // id, set its view mode, wait for its spinner, then assert that the matching
                    // view is loaded. The wait comes after the mode change, so the load check sees
                    // the view that the mode selected.
                    ReportViewerPart reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("3fcefcb7-98d6-40dd-adf7-bc9c386ece23");
                    // Grid mode is paired with the GridView property. Every later grid check reads
                    // GridView on this same part object.
                    reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                    // Cells mode is checked through CellView. The failure messages call this the
                    // layout based view.
                    ReportViewerPart reportViewerPartAsLayoutBased = homePage.GetComponentByID<ReportViewerPart>("0662f847-d9e5-40fd-a3c9-f17d7bdf02ef");
                    reportViewerPartAsLayoutBased.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    reportViewerPartAsLayoutBased.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                    // Blurb mode is checked through BlurbView. The messages call this the rich
                    // text view.
                    ReportViewerPart reportViewerPartAsBlurb = homePage.GetComponentByID<ReportViewerPart>("45a61272-1c51-4969-a61b-a85f3825ff32");
                    reportViewerPartAsBlurb.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    reportViewerPartAsBlurb.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                    // Text mode is checked through TextView, named the text list view in the
                    // messages.
                    ReportViewerPart reportViewerPartAsText = homePage.GetComponentByID<ReportViewerPart>("7683cfa4-cd6a-4b52-b1a6-a7f96ae33f54");
                    reportViewerPartAsText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    reportViewerPartAsText.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                    // Matrix mode is checked through MatrixView. Its later data check reads a cell
                    // value rather than a row count.
                    ReportViewerPart reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("d66c8d98-7c9a-4525-809b-f8efebd08ced");
                    reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                    // The calendar part needs two extra steps after its load check: choosing month
                    // mode and waiting for data.
                    ReportViewerPart reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("dc808f10-725a-4c5f-b688-803b90c8b931");
                    reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                    // Month mode is set because every later calendar check goes through MonthMode
                    // and counts events on DateTime.Now. IsDataLoaded with a timeout of 5 then
                    // waits for the calendar's data after the mode change.
                    reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(timeout: 5), "Fail : Data is not loaded on Report viewer with Calendar View");

                    // The charts part is loaded last. Its chart type is not set until after the
                    // flow that is expected to add data.
                    ReportViewerPart reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("2aeaa56d-3bc7-4368-855a-59e1f2d1f078");
                    reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");
                    // Test for checking empty data message on report viewer for all views.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                    
                    // These empty-state checks wait up to 5 each for the no-data message, so a
                    // view may still be loading when the check starts and pass once it settles
                    // empty.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                    // The calendar has no no-data message check. Instead it must show zero events
                    // on today's date. The String.Format argument calls GetNumberOfEventOnDate
                    // before Assert runs, so the count is read even when the check passes.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), String.Format(" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '{0}' , but getting {1}", 0, reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");
                    //  This testcase is added to make sure that report viewer refresh after running a flow with key as a and Group as New Group while logged in as ADMIN.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    // StartSyncFlow is called synchronously, so both the earlier flow (started
                    // with null data) and this one (with the group pair) finish before the checks
                    // below begin. After them, every view must still be empty, including zero
                    // calendar events for today.
                    FlowEngine.StartSyncFlow("8ac8f4e6-1b1a-11ea-9ca5-902b34b3f4ae", groupIdDataPair);

                    // The same HasNoDataWithWait(5) calls used before any flow ran are repeated
                    // here. The views may reload after the flows and still pass, as long as they
                    // end up showing the no-data message.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has Key as 'a' and Group as New Group while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has Key as 'a' and Group as New Group while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has Key as 'a' and Group as New Group while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has Key as 'a' and Group as New Group while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has Key as 'a' and Group as New Group while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");
                    // The expected count here stays 0, unlike the check after the next flow, which
                    // expects 1 event on today's date.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), String.Format(" Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has Key as 'a' and Group as New Group while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a, Expected '{0}' , but getting {1}", 0, reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has Key as 'a' and Group as New Group while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a' ");

                    // This flow also runs with no data pair. After it, each view must show exactly
                    // one item, so it is the first flow whose result the views are expected to
                    // display.
                    FlowEngine.StartSyncFlow("8ac8f4e9-1b1a-11ea-9ca5-902b34b3f4ae", null);
                    // The page spinner is awaited before the count checks, so reading starts after
                    // the page stops loading. Each check still has its own wait.
                    homePage.WaitUntilSpinnerGone();
                    //  This test cases are added to make sure that report viewer refresh after running a flow with key as 'a' and Group as New Group while logged in as ADMIN and data gets added to a Table.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), String.Format("Fail: Grid View: Report data does not get refresh after adding data and running a flow with key event as 'a' and Group as 'ADMINISTRATOR', while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '{0}' and Actual: '{1}'.", 1, reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), String.Format("Fail: Rich Text View: Report data does not get refresh after adding data and running a flow with key event as 'a' and Group as 'ADMINISTRATOR, while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '{0}' and Actual: '{1}'.", 1, reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRows));
                    // NumberOfRows in the message is read when the message string is built, which
                    // happens before Assert runs, whatever the outcome.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRowsWithWait(1), String.Format("Fail: Layout Based View: Report data does not get refresh after adding data and running a flow with key event as 'a' and Group as 'ADMINISTRATOR, while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '{0}' and Actual: '{1}'.", 1, reportViewerPartAsLayoutBased.ReportViewer.CellView.NumberOfRows));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.NumberOfRowsWithWait(1), String.Format("Fail: Text List View: Report data does not get refresh after adding data and running a flow with key event as 'a' and Group as 'ADMINISTRATOR, while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected: '{0}' and Actual: '{1}'.", 1, reportViewerPartAsText.ReportViewer.TextView.NumberOfRows));
                    // The matrix is checked by its top-left cell, (0, 0), which must equal the
                    // string "1". GetCellValue is called once for the comparison and again for the
                    // message text, so the two reads are separate.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding data and running a flow with key event as 'a' and Group as 'ADMINISTRATOR, while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected:'1' and Actual :'" + reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    // The calendar now must show one event on the date of DateTime.Now, where the
                    // earlier checks expected 0.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), String.Format("Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding data and running a flow with key event as 'a' and Group as 'ADMINISTRATOR, while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'. Expected '{0}' , but getting {1}", 1, reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)));
                    // This testcases are added to make sure that Charts is refresh after running a flow with key as 'a' and Group as New Group while logged in as ADMIN and data gets added to a Table.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // IsTypeViewLoaded confirms that the pie view exists before the label is
                    // looked up on it.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // The only chart data check waits up to a timeout of 20 for one specific pie
                    // label text. That is longer than the waits used for the other views.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", timeout: 20), "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding data and running a flow with key event as 'a' and Group as 'ADMINISTRATOR, while logged in as 'ADMINISTRATOR ACCOUNT' and Report Viewer has Report Key as 'a'.");
                }
                finally
                {
                    // This cleanup runs whether the test body passes or throws. The flow is
                    // started with no data pair, and it is started before the group deletion.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                    // The group created before the try is deleted through the ORM after the
                    // clean-up flow. If that flow throws, this line does not run.
                    new ORM<Group>().Delete(newGroup, true);
                }
            });
        }
    }
}
