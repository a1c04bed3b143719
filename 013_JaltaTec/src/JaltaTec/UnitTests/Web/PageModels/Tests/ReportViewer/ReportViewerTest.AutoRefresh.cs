using System;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using TorveNor.ServiceLayer.Services.ContextData;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    /// <summary>
    /// This category places the fixture with the other page report tests.
    /// </summary>
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        [Test]
        public void AutoRefreshTest()
        {
            // Each test runs inside WebTestRunner.RunTest, which supplies the browser driver.
            // Every page and part object here is built on that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The home page is opened by page ID and name. The part IDs used below are looked
                // up on that page.
                var homePage = new HomePage(driver, "84551e9f-5153-11e9-9c74-902b34b3f4ae", "BasicTestOnAllViews");

                // Parts are looked up only after the page spinner is gone, so each
                // GetComponentByID call sees a loaded page.
                homePage.WaitUntilSpinnerGone();

                // Each part is put into one view mode, its spinner is waited out, and then the
                // view is asserted as loaded. The later checks read the view that matches the mode
                // set here.
                var part = homePage.GetComponentByID<ReportViewerPart>("e0ff3ac5-38eb-4ed8-adf6-3956d3ebd8d6");
                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                part.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                var part2 = homePage.GetComponentByID<ReportViewerPart>("438a4287-8f63-48f1-b3cc-e7aaefde3f42");
                part2.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                part2.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part2.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                var part3 = homePage.GetComponentByID<ReportViewerPart>("f73055e3-b5e0-4086-a3d7-680a251039da");
                part3.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                part3.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part3.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                var part4 = homePage.GetComponentByID<ReportViewerPart>("4452023f-778a-4bda-894c-921b684bed01");
                part4.ReportViewer.ReportViewMode = ReportViewMode.Text;
                part4.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part4.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                var part5 = homePage.GetComponentByID<ReportViewerPart>("720d2f8c-54ff-4d6d-9f7b-3b55b16a94ca");
                part5.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                part5.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part5.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                var part6 = homePage.GetComponentByID<ReportViewerPart>("bd4a2cd6-73bc-4b27-a157-e92287e51d27");
                part6.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                part6.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                // Month mode has to be set here. Later checks read CalendarView.MonthMode to count
                // events on DateTime.Now.
                part6.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // The calendar is expected to report its data as loaded within the wait passed
                // here, even though the event count on today's date is still zero at this point.
                FrameworkUnitTestAssertion.Assert(part6.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                var part7 = homePage.GetComponentByID<ReportViewerPart>("7a271694-2ce3-4438-a921-70c52ce18efb");
                part7.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                part7.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                //Validation of no data to display on report
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                // Each empty check waits in the same way as the grid check above. All of them come
                // after every view has been switched and loaded.
                FrameworkUnitTestAssertion.Assert(part2.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                FrameworkUnitTestAssertion.Assert(part3.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                FrameworkUnitTestAssertion.Assert(part4.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                FrameworkUnitTestAssertion.Assert(part5.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                // In month mode, "no data" means zero events on today's date, because the calendar
                // has no HasNoDataWithWait check like the other views.
                FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {part6.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");

                // The try starts only after the empty-state checks. If one of those checks fails,
                // the cleanup flow in finally never runs, because no data has been added yet.
                try
                {
                    // This flow is started synchronously, so it has finished before the checks
                    // below run. The views still refresh on their own in the browser, which is why
                    // the checks that follow poll or wait.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    // This page-level wait lets any reload started by the flow finish before the
                    // calendar count is read.
                    homePage.WaitUntilSpinnerGone();
                    // The calendar is checked straight after the flow and again further down. Both
                    // checks count events on today's date, so the flow's record has to fall on the
                    // current day.
                    FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '1' , but getting {part6.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    //Validation of data gets refreshed on grid view even though the folder is different when 'Auto Refresh' property is enabled on report viewer.
                    FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data does not get refresh after adding new data when 'Auto Refresh' property on report viewer is set to true. Expected: '1' and Actual: '{part.ReportViewer.GridView.GetDataRowsCount()}'.");
                    //Validation of data gets refreshed on rich text view even though the folder is different when 'Auto Refresh' property is enabled on report viewer.
                    FrameworkUnitTestAssertion.Assert(part2.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh after adding new data when 'Auto Refresh' property on report viewer is set to true. Expected: '1' and Actual: '{part2.ReportViewer.BlurbView.NumberOfRows}'.");
                    //Validation of data gets refreshed on layout based view even though the folder is different when 'Auto Refresh' property is enabled on report viewer.
                    FrameworkUnitTestAssertion.Assert(part3.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data does not get refresh after adding new data when 'Auto Refresh' property on report viewer is set to true. Expected: '1' and Actual: '{part3.ReportViewer.CellView.NumberOfRows}'.");
                    //Validation of data gets refreshed on text view even though the folder is different when 'Auto Refresh' property is enabled on report viewer.
                    FrameworkUnitTestAssertion.Assert(part4.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data does not get refresh after adding new data when 'Auto Refresh' property on report viewer is set to true. Expected: '1' and Actual: '{part4.ReportViewer.TextView.NumberOfRows}'.");
                    //Validation of data gets refreshed on matrix view even though the folder is different when 'Auto Refresh' property is enabled on report viewer.
                    FrameworkUnitTestAssertion.Assert(part5.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding new data when 'Auto Refresh' property on report viewer is set to true. Expected:'1' and Actual :'" + part5.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    //Validation of data gets refreshed on calendar view even though the folder is different when 'Auto Refresh' property is enabled on report viewer.
                    FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '1' , but getting {part6.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    //Validation of pies chart type on report viewer
                    part7.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The chart type is switched to Pies before the label check. The pie label
                    // lookup below goes through ChartView.Pies, so this switch has to come first.
                    FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), $"Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    //Validation of data gets refreshed on charts view even though the folder is different when 'Auto Refresh' property is enabled on report viewer.
                    FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10), $"Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding new data when 'Auto Refresh' property on report viewer is set to true.");

                }
                finally
                {
                    // This runs even when a refresh assertion throws. Both tests begin by
                    // asserting that every view is empty, so whatever this flow leaves behind has
                    // to let those first checks pass on the next run.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);

                }

            });

        }

        [Test]
        public void OnCurrentFolderChange()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // This page ID differs from the one in AutoRefreshTest, while the page name and
                // most of the part IDs are the same.
                var homePage = new HomePage(driver, "37fa1bba-5154-11e9-9c74-902b34b3f4ae", "BasicTestOnAllViews");
                // This test waits on the portal spinner here, while AutoRefreshTest uses
                // WaitUntilSpinnerGone. Another page-level wait follows once all views are set up.
                homePage.WaitForPortalSpinner();

                var part = homePage.GetComponentByID<ReportViewerPart>("e0ff3ac5-38eb-4ed8-adf6-3956d3ebd8d6");
                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                part.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

                var part2 = homePage.GetComponentByID<ReportViewerPart>("438a4287-8f63-48f1-b3cc-e7aaefde3f42");
                part2.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                part2.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part2.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with Rich Text View");

                var part3 = homePage.GetComponentByID<ReportViewerPart>("f73055e3-b5e0-4086-a3d7-680a251039da");
                part3.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                part3.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part3.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with Layout Based View");

                var part4 = homePage.GetComponentByID<ReportViewerPart>("4452023f-778a-4bda-894c-921b684bed01");
                part4.ReportViewer.ReportViewMode = ReportViewMode.Text;
                part4.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part4.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with Text List View");

                var part5 = homePage.GetComponentByID<ReportViewerPart>("720d2f8c-54ff-4d6d-9f7b-3b55b16a94ca");
                part5.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                part5.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part5.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix View");

                var part6 = homePage.GetComponentByID<ReportViewerPart>("bd4a2cd6-73bc-4b27-a157-e92287e51d27");
                part6.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                part6.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar View");
                part6.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // The calendar has to report loaded data after month mode is set and before the
                // empty-date count is read.
                FrameworkUnitTestAssertion.Assert(part6.ReportViewer.IsDataLoaded(5), "Fail : Data is not loaded on Report viewer with Calendar View");

                // All the other part IDs are the same in both tests, but the chart part here is a
                // different one from the chart in AutoRefreshTest.
                var part7 = homePage.GetComponentByID<ReportViewerPart>("dddbfef2-729b-49c6-b409-24c86f7d8d90");
                part7.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                part7.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report viewer not loaded with Charts View");

                // This wait comes after all seven views have switched mode, so the empty checks
                // below don't run while a view is still loading.
                homePage.WaitUntilSpinnerGone();
                //Validation of no data to display on report
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when no data is present");
                FrameworkUnitTestAssertion.Assert(part2.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on rich text view when no data is present");
                FrameworkUnitTestAssertion.Assert(part3.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on layout based view when no data is present");
                FrameworkUnitTestAssertion.Assert(part4.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on text list view when no data is present");
                FrameworkUnitTestAssertion.Assert(part5.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on matrix view when no data is present");
                // As in AutoRefreshTest, an empty calendar is checked as zero events on today's
                // date in month mode.
                FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0), $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {part6.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no data is present");

                try
                {
                    // This flow is different from the one AutoRefreshTest uses. The checks that
                    // follow expect each view to go from empty to one row, so this flow must add
                    // exactly one record that the current-folder refresh picks up.
                    FlowEngine.StartSyncFlow("ed91aca4-516e-11e9-9c74-902b34b3f4ae", null);
                    // This wait has to finish before the first view is read after the data is
                    // added.
                    homePage.WaitUntilSpinnerGone();
                    //Validation of data get refreshed on grid view when report viewer refresh - 'On Current Folder' property is set to true.
                    FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data does not get refresh after adding new data on the current folder when on report viewer refresh - 'On Current Folder' property is set to true. Expected: '1' and Actual: '{part.ReportViewer.GridView.GetDataRowsCount()}'.");
                    //Validation of data get refreshed on rich text view when report viewer refresh - 'On Current Folder' property is set to true.
                    FrameworkUnitTestAssertion.Assert(part2.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data does not get refresh after adding new data on the current folder when on report viewer refresh - 'On Current Folder' property is set to true. Expected: '1' and Actual: '{part2.ReportViewer.BlurbView.NumberOfRows}'.");
                    //Validation of data get refreshed on layout based view when report viewer refresh - 'On Current Folder' property is set to true.
                    FrameworkUnitTestAssertion.Assert(part3.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data does not get refresh after adding new data on the current folder when on report viewer refresh - 'On Current Folder' property is set to true. Expected: '1' and Actual: '{part3.ReportViewer.CellView.NumberOfRows}'.");
                    //Validation of data get refreshed on text view when report viewer refresh - 'On Current Folder' property is set to true.
                    FrameworkUnitTestAssertion.Assert(part4.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data does not get refresh after adding new data on the current folder when on report viewer refresh - 'On Current Folder' property is set to true. Expected: '1' and Actual: '{part4.ReportViewer.TextView.NumberOfRows}'.");
                    //Validation of data get refreshed on matrix view when report viewer refresh - 'On Current Folder' property is set to true.
                    FrameworkUnitTestAssertion.Assert(part5.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data does not get refresh after adding new data on the current folder when on report viewer refresh - 'On Current Folder' property is set to true. Expected:'1' and Actual :'" + part5.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    //Validation of data get refreshed on calendar view when report viewer refresh - 'On Current Folder' property is set to true.
                    FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1), $" Number of Event is not matching on current date of reportViewerPartAsCalendar after adding new data on the current folder when on report viewer refresh - 'On Current Folder' property is set to true. Expected '1' , but getting {part6.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    //Validation of pies chart type on report viewer
                    part7.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The switch to Pies has to come before the label check below, which goes
                    // through ChartView.Pies.
                    FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), $"Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    //Validation of data get refreshed on charts view when report viewer refresh - 'On Current Folder' property is set to true.
                    FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10), $"Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view does not get refresh after adding new data on the current folder when on report viewer refresh - 'On Current Folder' property is set to true.");

                    // This is the same flow AutoRefreshTest starts before its refresh checks. Here
                    // every expected value stays at the 1 left by the flow at 167. A view that
                    // showed more would have refreshed on a change outside the current folder,
                    // which this part of the test rejects.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae", null);
                    // This wait lets any reload caused by the other folder's change finish, so a
                    // wrong refresh would show up in the counts below.
                    homePage.WaitUntilSpinnerGone();
                    //Validation of does not data get refreshed on grid view when changes are made on the different folder other than current folder and report viewer 'On Current Folder' property is set to true which is not expected.
                    FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Grid View: Report data gets refresh after adding new data on the different folder which is not expected when report viewer should refresh only when changes are made on the current folder. Expected: '1' and Actual: '{part.ReportViewer.GridView.GetDataRowsCount()}'.");
                    //Validation of does not data get refreshed on rich text view when changes are made on the different folder other than current folder and report viewer 'On Current Folder' property is set to true which is not expected.
                    FrameworkUnitTestAssertion.Assert(part2.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Rich Text View: Report data gets refresh after adding new data on the different folder which is not expected when report viewer should refresh only when changes are made on the current folder. Expected: '1' and Actual: '{part2.ReportViewer.BlurbView.NumberOfRows}'.");
                    //Validation of does not data get refreshed on layout based view when changes are made on the different folder other than current folder and report viewer 'On Current Folder' property is set to true which is not expected.
                    FrameworkUnitTestAssertion.Assert(part3.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: Layout Based View: Report data gets refresh after adding new data on the different folder which is not expected when report viewer should refresh only when changes are made on the current folder. Expected: '1' and Actual: '{part3.ReportViewer.CellView.NumberOfRows}'.");
                    //Validation of does not data get refreshed on text view when changes are made on the different folder other than current folder and report viewer 'On Current Folder' property is set to true which is not expected.
                    FrameworkUnitTestAssertion.Assert(part4.ReportViewer.TextView.NumberOfRowsWithWait(1), $"Fail: Text List View: Report data gets refresh after adding new data on the different folder which is not expected when report viewer should refresh only when changes are made on the current folder. Expected: '1' and Actual: '{part4.ReportViewer.TextView.NumberOfRows}'.");
                    //Validation of does not data get refreshed on matrix view when changes are made on the different folder other than current folder and report viewer 'On Current Folder' property is set to true which is not expected.
                    FrameworkUnitTestAssertion.Assert(part5.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail : Matrix View: Report data gets refresh after adding new data on the different folder which is not expected when report viewer should refresh only when changes are made on the current folder. Expected:'1' and Actual :'" + part5.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    //Validation of does not data get refreshed on calendar view when changes are made on the different folder other than current folder and report viewer 'On Current Folder' property is set to true which is not expected.
                    FrameworkUnitTestAssertion.Assert(part6.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1),
                        $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. Report data gets refresh after adding new data on the different folder which is not expected when report viewer should refresh only when changes are made on the current folder, Expected '1' , but getting {part6.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");
                    //Validation of does not data get refreshed on charts view when changes are made on the different folder other than current folder and report viewer 'On Current Folder' property is set to true which is not expected.
                    FrameworkUnitTestAssertion.Assert(part7.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10), $"Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence pie charts view gets refresh when report viewer should refresh only when changes are made on the current folder.");
                }
                finally
                {
                    // This is the same cleanup flow as in AutoRefreshTest. It runs after both data
                    // flows, whether the assertions passed or failed.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae", null);
                }

            });
        }
    }
}
