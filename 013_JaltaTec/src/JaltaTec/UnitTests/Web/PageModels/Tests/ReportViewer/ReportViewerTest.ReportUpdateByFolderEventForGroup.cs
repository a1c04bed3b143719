/*
 * An NUnit browser test that opens a portal page holding seven report viewer components and
 * switches each one into a different view mode. It confirms that each view loads and that all
 * seven start with no data. It then runs two flows, the second taking the new group's id as input,
 * and asserts that the views still show no data. A third flow follows, after which each view must
 * show exactly one record: one row, a matrix cell of "1", one calendar event today, or a pie
 * label. A group created at the start is removed in a finally block, so cleanup runs whether the
 * assertions pass or throw.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using Decisions.UnitTests;
using TorveNor.ServiceLayer.Services.Accounts;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest :BaseUnitTest
    {
        [Test]
        public void ReportUpdateByFolderEventForGroup()
        {
            // WebTestRunner.RunTest supplies the Selenium driver, and all page work and cleanup
            // happen inside this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The group is created before the try, so the finally block only runs once there
                // is a group to delete; if creation throws, the try is never entered.
                var group = WebElementHelper.CreateNewGroup("TestGroupForReportViewer","MY__DESIGNS__FOLDER__ID");
                String groupId = group.GroupId;
                // groupId is passed as the input named "GroupId" to the second flow only; the
                // other flows in this test receive null.
                DataPair[] dataFlow2 = new[]
                {
                        new DataPair("GroupId",groupId)
                };
                // The try/finally ties cleanup to the group's lifetime: the cleanup flow and the
                // group deletion run even when an assertion below throws partway through.
                try
                {
                    // The page is waited on through WaitForPortalSpinner before any component
                    // lookup, so components are fetched only after the portal's loading indicator
                    // has cleared.
                    var homePage = new HomePage(driver, "d964a180-1b3e-11ea-9ca5-902b34b3f4ae",
                        "FolderEventForGroupTestPage");
                    homePage.WaitForPortalSpinner();

                    // Each viewer block follows the same order: look the component up by id, set
                    // ReportViewMode, wait for that viewer's spinner, then assert that the
                    // matching view reports itself loaded. Asserting before the spinner wait could
                    // check a view that is still rendering.
                    ReportViewerPart reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("ed2e3840-1476-4b8c-9f17-9594b492823b");
                    reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with GridView");

                    // Layout-based view, reached through ReportViewMode.Cells and checked through
                    // CellView.
                    ReportViewerPart reportViewerPartAsCell = homePage.GetComponentByID<ReportViewerPart>("a7fba642-560f-4284-be13-c17560364aba");
                    reportViewerPartAsCell.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    reportViewerPartAsCell.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Layout Based View");

                    // Rich text view, reached through ReportViewMode.Blurb and checked through
                    // BlurbView.
                    ReportViewerPart reportViewerPartAsBlurb = homePage.GetComponentByID<ReportViewerPart>("14eb59f5-f5f6-4a0a-a54b-bf9cec31bdb1");
                    reportViewerPartAsBlurb.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    reportViewerPartAsBlurb.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Rich Text View");

                    // Text list view, reached through ReportViewMode.Text and checked through
                    // TextView.
                    ReportViewerPart reportViewerPartAsText = homePage.GetComponentByID<ReportViewerPart>("7cf8e36d-384e-4e5c-91f0-fa62702d53f4");
                    reportViewerPartAsText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    reportViewerPartAsText.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Text List View");

                    // Matrix view; its later data check reads a cell value directly instead of
                    // counting rows.
                    ReportViewerPart reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("326772f7-05fa-40bc-adea-54ffc552f039");
                    reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Matrix View");

                    // The calendar viewer gets an extra step after loading: its calendar mode is
                    // changed, and data loading is checked again.
                    ReportViewerPart reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("ade67da8-4d92-465a-884a-a3051eeaf73a");
                    reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Calendar View");
                    // Month mode must be set here because every later calendar check goes through
                    // MonthMode, counting events on DateTime.Now within the month grid.
                    reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5),
                        "Fail : Data is not loaded on Report viewer with Calendar View");

                    // Chart viewer; its chart type is only chosen at the end, before the pie
                    // check.
                    ReportViewerPart reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("c15d1f9d-7268-4062-8913-5d1cf35d96e8");
                    reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(),
                        "Fail : Report viewer not loaded with Charts View");

                    // Baseline before any flow runs: each view must show its no-data message, with
                    // 5 passed as the wait to HasNoDataWithWait. Without this baseline, the single
                    // records expected later could not be told apart from data that was already
                    // there.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on grid view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on text list view when no data is present");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                    // The calendar has no no-data message check; instead it expects 0 events on
                    // today's date. The failure text calls GetNumberOfEventOnDate eagerly, because
                    // C# evaluates the message argument before Assert runs, even when the
                    // assertion passes.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                        " Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting " +
                        reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on charts view when no data is present");

                    // StartSyncFlow is synchronous, so both flows have finished before the
                    // assertions below read the page. The second flow gets dataFlow2, which
                    // carries the group id created above.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    FlowEngine.StartSyncFlow("d964a194-1b3e-11ea-9ca5-902b34b3f4ae", dataFlow2);

                    // The baseline checks are repeated after the two flows, and every view must
                    // still show no data. A failure here means a view displayed data at this
                    // point, which the failure messages treat as an unwanted refresh.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and Group as 'TestGroupForReportViewer' which is a new group.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and Group as 'TestGroupForReportViewer' which is a new group.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and Group as 'TestGroupForReportViewer' which is a new group.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and Group as 'TestGroupForReportViewer' which is a new group.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and Group as 'TestGroupForReportViewer' which is a new group.");
                    // Same calendar check as the baseline: 0 events today, with the actual count
                    // read for the message.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                        " Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and Group as 'TestGroupForReportViewer' which is a new group, Expected '0' , but getting " +
                        reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now));
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5),
                        "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh when running a flow which has RefreshReportByFolderEvent with folder Id of current folder and Group as 'TestGroupForReportViewer' which is a new group.");

                    // The third flow runs, and then the page-level spinner wait lets any refresh
                    // that follows settle before the views are read.
                    FlowEngine.StartSyncFlow("d964a1cd-1b3e-11ea-9ca5-902b34b3f4ae", null);
                    homePage.WaitUntilSpinnerGone();

                    // Grid and rich text pass an explicit 10-second TimeSpan and expect exactly 1
                    // row. The interpolated message reads the actual count when the assertion is
                    // built, not when the wait ends.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                        $"Fail: Grid View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and Group as 'ADMINISTRATOR'. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)),
                        $"Fail: Rich Text View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and Group as 'ADMINISTRATOR''. Expected: '1' and Actual: '{reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRows}'.");
                    // Layout-based and text list views call NumberOfRowsWithWait(1) without a
                    // timeout, so they rely on that method's default wait instead of the 10
                    // seconds used above.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.NumberOfRowsWithWait(1),
                        $"Fail: Layout Based View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and Group as 'ADMINISTRATOR''. Expected: '1' and Actual: '{reportViewerPartAsCell.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsText.ReportViewer.TextView.NumberOfRowsWithWait(1),
                        $"Fail: Text List View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and Group as 'ADMINISTRATOR''. Expected: '1' and Actual: '{reportViewerPartAsText.ReportViewer.TextView.NumberOfRows}'.");
                    // The matrix check has no wait of its own. It compares cell (0, 0) as the
                    // string "1" right away, relying on the earlier waits having let the refresh
                    // finish. GetCellValue is called a second time only to build the message.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                        "Fail : Matrix View: Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and Group as 'ADMINISTRATOR''. Expected:'1' and Actual :'" +
                        reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    // Exactly one event must now appear on today's date in month mode, where the
                    // baseline expected zero.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1),
                        $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and Group as 'ADMINISTRATOR''. Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // The chart type is set to Pies before the type view is checked. The pie
                    // assertion then looks for the "Martin 1" label, passing 10 as the second
                    // argument to HasPieLabel.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                        "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10),
                        "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding data and running a flow which has RefreshReportByFolderEvent with folder Id of Current Folder and Group as 'ADMINISTRATOR''.");
                }
                finally
                {
                    // Cleanup order: the cleanup flow runs first with null input, and then the
                    // group created at the start is deleted through the ORM. Both steps run even
                    // when an assertion above has failed.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                    new ORM<Group>().Delete(group, true);
                }
            });
        }                                
    }
}
