/*
 * Runs a browser test that places seven report viewers on one portal page, each switched to a
 * different view mode, and checks how they react to refresh events sent by flows. Every viewer
 * must first load its view and show an empty state. Two flows are then started, after which the
 * views must still be empty. A third flow follows, after which each view must show one record. The
 * part objects found at the top are reused by every later check, and a final flow in the finally
 * block runs even when an assertion throws.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using Decisions.Logging;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// NUnit test. All browser work happens inside the lambda given to WebTestRunner.RunTest,
        /// which hands it the Selenium driver used by every page object below.
        /// </summary>
        [Test]
        public void ReportUpdateByFolderAndKeyEventForUser()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the page by its id and name. Waiting for the portal spinner first means
                // the component lookups below search a page that has finished rendering.
                HomePage homePage = new HomePage(driver, "2edab952-1bec-11ea-9ca5-902b34b3f4ae", "FolderAndKeyEventForUserTestPage");
                homePage.WaitForPortalSpinner();

                // Each viewer part is looked up by component id and kept in a local, because the
                // same instance is asserted on again after each flow runs. Every block follows the
                // same order: set the view mode, wait for the spinner, then assert that the
                // matching view reports itself loaded.
                ReportViewerPart reportViewerPartAsGrid = homePage.GetComponentByID<ReportViewerPart>("fb9e3868-7d47-421e-b2d6-06114cadc1ab");
                reportViewerPartAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartAsGrid.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                // Layout based view. The mode is Cells, and the check reads CellView.
                ReportViewerPart reportViewerPartAsCell = homePage.GetComponentByID<ReportViewerPart>("a39955dd-4a73-4a3e-a51a-4e62b77b9e05");
                reportViewerPartAsCell.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPartAsCell.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                // Rich text view. The mode is Blurb, and later checks read BlurbView.
                ReportViewerPart reportViewerPartAsBlurb = homePage.GetComponentByID<ReportViewerPart>("b9b6e245-8cd8-4109-ae03-693e0912da88");
                reportViewerPartAsBlurb.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPartAsBlurb.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                // The variable is named for the text list, but the mode set is Text and later
                // checks read TextView.
                ReportViewerPart reportViewerPartAsList = homePage.GetComponentByID<ReportViewerPart>("ffcaa5e1-4a57-4506-9b43-da01c7739a72");
                reportViewerPartAsList.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPartAsList.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsList.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                // Matrix view. After the last flow its first cell is compared as a string rather
                // than by counting rows.
                ReportViewerPart reportViewerPartAsMatrix = homePage.GetComponentByID<ReportViewerPart>("173ee3b2-2ae6-4c34-a68e-af1609a2c565");
                reportViewerPartAsMatrix.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPartAsMatrix.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                // The calendar viewer is the only one whose data checks count events on a date
                // instead of looking for an empty-data message.
                ReportViewerPart reportViewerPartAsCalendar = homePage.GetComponentByID<ReportViewerPart>("eb9eac54-619b-47cd-ae4c-30d6a1c27734");
                reportViewerPartAsCalendar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                reportViewerPartAsCalendar.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                // Month mode is chosen here because every later calendar check goes through
                // CalendarView.MonthMode.
                reportViewerPartAsCalendar.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // The data-loaded wait is done only for the calendar, after its mode changes, so
                // the month grid is filled before events are counted.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                // Chart view. Its chart type is left alone until after the final flow, when it is
                // set to Pies.
                ReportViewerPart reportViewerPartAsChart = homePage.GetComponentByID<ReportViewerPart>("4fb51848-802f-41f5-b056-9ad177ca099d");
                reportViewerPartAsChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPartAsChart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                // Baseline before any flow runs: each view must show its empty-data message within
                // the given wait. This proves that the one record seen later comes from the
                // refresh.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                // The calendar baseline is zero events on today's date. The count in the failure
                // message is a second read, evaluated after the check, so it can differ from the
                // value that failed.
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");

                // The try/finally makes the flow in the finally block run whether the assertions
                // pass or throw.
                try
                {
                    // Both flows run synchronously, so they have finished before the checks below.
                    // Each view is expected to still show no data. As the assertion messages
                    // state, the event sent here matches the viewer key and folder but names a
                    // different user. A refresh here would make these checks fail.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");
                    FlowEngine.StartSyncFlow("2edab992-1bec-11ea-9ca5-902b34b3f4ae");
                    // The same empty-data checks as the baseline are repeated across the six
                    // message-based views, with the calendar again checked for zero events.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but UserId on the step is 'GERMAN ACCOUNT' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but UserId on the step is 'GERMAN ACCOUNT' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but UserId on the step is 'GERMAN ACCOUNT' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsList.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but UserId on the step is 'GERMAN ACCOUNT' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but UserId on the step is 'GERMAN ACCOUNT' ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but UserId on the step is 'GERMAN ACCOUNT', Expected '0' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view, hence report data gets refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step but UserId on the step is 'GERMAN ACCOUNT' ");

                    // The third flow is the one after which data must appear. Waiting on the page
                    // spinner lets the refresh it triggers settle before rows are counted.
                    FlowEngine.StartSyncFlow("2edab999-1bec-11ea-9ca5-902b34b3f4ae");
                    homePage.WaitUntilSpinnerGone();

                    // Grid and rich text wait up to an explicit 10 seconds for exactly one row.
                    // Layout based and text list rely on the default wait of NumberOfRowsWithWait.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data does not get refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and UserId as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{reportViewerPartAsGrid.ReportViewer.GridView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and UserId as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{reportViewerPartAsBlurb.ReportViewer.BlurbView.NumberOfRows}'.");
                    // The failure messages read NumberOfRows again. That value is taken after the
                    // wait ended, not at the moment of failure.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCell.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data does not get refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and UserId as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{reportViewerPartAsCell.ReportViewer.CellView.NumberOfRows}'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsList.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data does not get refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and UserId as 'ADMINISTRATOR ACCOUNT'. Expected: '1' and Actual: '{reportViewerPartAsList.ReportViewer.TextView.NumberOfRows}'.");
                    // The matrix is read once, with no wait of its own, so this check depends on
                    // the earlier waits having given the refresh time to arrive. The cell must
                    // hold exactly the text "1".
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", $"Fail : Matrix View: Report data does not get refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and UserId as 'ADMINISTRATOR ACCOUNT'. Expected:'1' and Actual :'{reportViewerPartAsMatrix.ReportViewer.MatrixView.GetCellValue(0, 0)}'");
                    // After the refresh, the calendar must show exactly one event on today's date,
                    // counted the same way as the earlier zero checks.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data does not get refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and UserId as 'ADMINISTRATOR ACCOUNT'. Expected '1' , but getting {reportViewerPartAsCalendar.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // Switching the chart type to Pies comes before the pie checks, which read
                    // ChartView.Pies.
                    reportViewerPartAsChart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The pie sub-view must report itself loaded before its labels are inspected.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    // Passes only if the pie chart shows the expected label from the refreshed
                    // data. The second argument goes to HasPieLabel unchanged.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartAsChart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 20), "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh via 'ReportKeyUpdateForFolder' property, when Report viewer key is same to the key given on 'SendRefreshReportByFolderAndKeyEventForUser' step along with the folderId on the step and UserId as 'ADMINISTRATOR ACCOUNT'.");
                }
                finally
                {
                    // Runs after success or failure. If this flow throws, its exception replaces
                    // any assertion failure from the try block, and that failure is lost.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }
    }
}
