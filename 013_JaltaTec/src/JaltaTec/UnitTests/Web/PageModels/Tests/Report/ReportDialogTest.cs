using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report
{
    [FrameworkUnitTestCategory("Report Dialog")]
    [TestFixture]
    class ReportDialogTest : BaseUnitTest
    {
        private const string GRID_VIEW_LIST_PAGE = "List";
        private const string GRID_VIEW_FOLDER_ID = "a2f90638-e183-11e7-b04a-902b34bb47a3";

        [Test]
        public void SearchTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Page Initialization
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, GRID_VIEW_LIST_PAGE);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                // Set Grid View
                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                string reportName = "CustomDataReportForSearchTest";

                //Open Report
                part.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                string firstNameColumnName = "First Name";
                string[] firstNameExpectedValuesSearch = new string[] { "Peter" };
                string[] firstNameExpectedValuesClearSearch = new string[] { "Laura", "Peter", "Oscar", "Ethan", "Oscar" };
                try
                {

                    runReportDialog.ReportViewerPart.ReportHeader.SearchAndEnter(value: "Peter");

                    //Report Header view(s)
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues(columnName: firstNameColumnName,
                                                                       expectedColumnValues: firstNameExpectedValuesSearch, errorMessage: $"Fail : '{firstNameColumnName}' don't have expected row values after search operation performed");
                    
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsViewLoaded(), $"Fail : Report data not loaded with 'Text View' after clicking Text View Button");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.HasExpectedRowsValue(firstNameExpectedValuesSearch), $"Fail : Text view don't have expected row values after search operation performed");

                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), $"Fail : Report data not loaded with 'Blurb View' after clicking Blurb View Button");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.HasExpectedRowsValue(firstNameExpectedValuesSearch), $"Fail : Blurb view don't have expected row values after search operation performed");

                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Cells);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CellView.IsViewLoaded(), $"Fail : Report data not loaded with 'Blurb View' after clicking Blurb View Button");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CellView.HasExpectedRowsValue(firstNameExpectedValuesSearch), $"Fail : Cells view don't have expected row values after search operation performed");
                    
                    runReportDialog.ReportViewerPart.ReportHeader.ClearSearch();
                    runReportDialog.ReportViewerPart.CellView.AssertExpectedRowValues(firstNameExpectedValuesClearSearch, $"Fail : Cells view don't have expected row values after clear search operation performed", 2);
                    
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    homePage.WaitUntilSpinnerGone();
                    runReportDialog.ReportViewerPart.TextView.AssertExpectedRowValues(firstNameExpectedValuesClearSearch, $"Fail : Text view don't have expected row values after clear search operation performed", 2);

                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Grid);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(columnHeader: firstNameColumnName,
                                                                                                expectedColumnValues: firstNameExpectedValuesClearSearch),
                                                                                                $"Fail : RVSP : '{firstNameColumnName}' don't have expected row values after search operation performed");

                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.HasExpectedRowsValue(firstNameExpectedValuesClearSearch), $"Fail : Blurb view don't have expected row values after clear search operation performed");
                }
                finally
                {
                    //Invoke CheckReportHeaderDialogAndReset method to remove leftover search value if any from the report header after test method execution.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();

                    //Closing existing Report Dialog and reopening it again to reset the report data here.
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        [Test]
        public void DefaultViewTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Navigate to a page using FolderId and PageId.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, GRID_VIEW_LIST_PAGE);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                part.ReportViewer.GridView.ExecuteActionForRow("CalendarViewReport", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "CalendarViewReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Calendar;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'CalendarViewReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CalendarView.IsViewLoaded(), "Report not loaded with Calendar View");
                runReportDialog.CloseReportDialog();
                homePage.WaitUntilSpinnerGone();

                part.ReportViewer.GridView.ExecuteActionForRow("ChartViewReport", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                runReportDialog = new RunReportDialog(homePage, "ChartViewReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Charts;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'ChartViewReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.IsViewLoaded(), "Report not loaded with Chart View");
                runReportDialog.CloseReportDialog();

                part.ReportViewer.GridView.ExecuteActionForRow("LayoutViewReport", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                runReportDialog = new RunReportDialog(homePage, "LayoutViewReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'LayoutViewReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CellView.IsViewLoaded(), "Report not loaded with Layout View");
                runReportDialog.CloseReportDialog();
                homePage.WaitUntilSpinnerGone();

                part.ReportViewer.GridView.ExecuteActionForRow("MatrixViewReport", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                runReportDialog = new RunReportDialog(homePage, "MatrixViewReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'MatrixViewReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.MatrixView.IsViewLoaded(), "Report not loaded with Matrix View");
                runReportDialog.CloseReportDialog();
                homePage.WaitUntilSpinnerGone();

                part.ReportViewer.GridView.ExecuteActionForRow("ReportAsTextView", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                runReportDialog = new RunReportDialog(homePage, "ReportAsTextView");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'ReportAsTextView' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Report not loaded with Text View");
                runReportDialog.CloseReportDialog();
                homePage.WaitUntilSpinnerGone();

                part.ReportViewer.GridView.ExecuteActionForRow("RichTextViewReport", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                runReportDialog = new RunReportDialog(homePage,"RichTextViewReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'RichTextViewReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), "Report not loaded with Rich Text View");
                runReportDialog.CloseReportDialog();
                homePage.WaitUntilSpinnerGone();

                part.ReportViewer.GridView.ExecuteActionForRow("SearchTestReport", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                runReportDialog = new RunReportDialog(homePage, "SearchTestReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'SearchTestReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                runReportDialog.CloseReportDialog();
                homePage.WaitUntilSpinnerGone();

                part.ReportViewer.GridView.ExecuteActionForRow("TilesViewReport", "Run Report");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                runReportDialog = new RunReportDialog(homePage, "TilesViewReport");
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Tiles;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'TilesViewReport' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TilesView.IsViewLoaded(), "Report not loaded with Tiles View");
                runReportDialog.CloseReportDialog();
                homePage.WaitUntilSpinnerGone();
            });
        }

        [Test]
        public void WrongValueSearchTest()
        {
            WebTestRunner.RunTest(driver => {

                //Page Initialization
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, GRID_VIEW_LIST_PAGE);
                homePage.WaitForPortalSpinner();

                // Grid View
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                string reportName = "CustomDataReportForSearchTest";

                part.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                var runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                
                string firstNameColumnName = "First Name";
                string[] expectedColumnValues = new string[] { "Laura", "Peter", "Oscar", "Ethan", "Oscar" };
                try
                {
                    runReportDialog.ReportViewerPart.ReportHeader.SearchAndEnter(value: "WorngValue");

                    //Report Header view(s)
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(5), $"Fail : Report : No data Message is not displayed when search operation is performed with wrong value on GridView");
                    
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsViewLoaded(), $"Fail : Report data not loaded with 'Text View' after clicking Text View Button");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.HasNoDataWithWait(5), $"Fail : Report : No data Message is not displayed when search operation is performed with wrong value on TextView");

                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), $"Fail : Report data not loaded with 'Blurb View' after clicking Blurb View Button");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.HasNoDataWithWait(5), $"Fail : Report : No data Message is not displayed when search operation is performed with wrong value on RichText View");
                    
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Cells);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CellView.IsViewLoaded(), $"Fail : Report data not loaded with 'Blurb View' after clicking Blurb View Button");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CellView.HasNoDataWithWait(5), $"Fail : Report : No data Message is not displayed when search operation is performed with wrong value on Layout View");
                    
                    runReportDialog.ReportViewerPart.ReportHeader.ClearSearch();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CellView.HasExpectedRowsValue(expectedColumnValues), $"Fail : Cells view don't have expected row values after clear search operation performed");

                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    homePage.WaitUntilSpinnerGone();
                    runReportDialog.ReportViewerPart.TextView.AssertExpectedRowValues(expectedColumnValues, $"Fail: Text view don't have expected row values after clear search operation performed", 10);

                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Grid);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    homePage.WaitUntilSpinnerGone();
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues(columnName: firstNameColumnName,
                                                                       expectedColumnValues: expectedColumnValues, 
                                                                       errorMessage: $"Fail : Report : '{firstNameColumnName}' don't have expected row values after clear search operation performed",
                                                                       isExactMatch:false);

                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(5), $"Fail : Report : Some data is expected in grid view but it is showing no data message");

                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.HasExpectedRowsValue(expectedColumnValues), $"Fail : Blurb view don't have expected row values after clear search operation performed");
                }
                finally
                {
                    //Invoke CheckReportHeaderDialogAndReset method to remove leftover search value if any from the report header after test method execution.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();

                    //Closing existing Report Dialog and reopening it again to reset the report data here.
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        [Test]
        public void IncludeDeletedRowsTest()
        {
            WebTestRunner.RunTest(driver => {
                string reportName = "ReportWithDeletedRows";
                FlowEngine.Start("1b5030fe-c6f9-11e8-9c49-902b34b3f4ae");

                //Create a Page using Page Id and verify report on that page
                HomePage homePage = new HomePage(driver, "b6f59e3c-c6f8-11e8-9c49-902b34b3f4ae", GRID_VIEW_LIST_PAGE);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                part.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] {"Brand", "Launch Year", "Deleted"}, $"Fail: Column Names does not match.");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail : Row data count does not match, Expected: '1' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.GetCellValue(rowIndex: "0", columnHeader: "Deleted", timeout: 2) == "False", $"Fail: Expected value for Deleted Column does not match, Expected: 'False' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetCellValue(rowIndex: "0", columnHeader: "Deleted", timeout: 2)}'");
                runReportDialog.CloseReportDialog();

                FlowEngine.Start("81a70915-c710-11e8-9c49-902b34b3f4ae");
                homePage = new HomePage(driver, "b6f59e3c-c6f8-11e8-9c49-902b34b3f4ae", GRID_VIEW_LIST_PAGE);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                part.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Brand", "Launch Year", "Deleted" }, $"Fail: Column Names does not match.");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail : 'Include Deleted Row' report setting not working correctly. Row data count does not match, Expected: '1' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.GetCellValue(rowIndex: "0", columnHeader: "Deleted", timeout: 2) == "True", $"Fail: Expected value for Deleted Column does not match, Expected: 'True' but Getting: '{runReportDialog.ReportViewerPart.GridView.GetCellValue(rowIndex: "0", columnHeader: "Deleted", timeout: 2)}'");
            });
        }

        [Test]
        public void MultipleDataSourceOnReportTest()
        {
            WebTestRunner.RunTest(driver => {
                //Page Initialization
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "TableRelationTestPage");
                homePage.WaitUntilSpinnerGone();
                
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("402f693c-7335-40d4-b2cd-5a5ebdfe5307");
                //Report Setup
                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.IsReportViewerPartLoaded(), "'tableRelationTestReport' is not loaded");
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                //Grid View Assertions
                part.ReportViewer.GridView.AssertExpectedColumnNames(new string[] { "Name", "Model", "Color", "Tablerelation Bike Name","Tablerelation Bike Model","Tablerelation Bike Color" }, $"Fail: Column Names does not match.");
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail : Row data count does not match, Expected: '2' but Getting: '{part.ReportViewer.GridView.GetDataRowsCount()}'");
                part.ReportViewer.GridView.AssertColumnValues("Color", 2, new string[] { "Black", "Blue" }, "Expected value for 'Color' Column does not match.", 5,false);
                part.ReportViewer.GridView.AssertColumnValues("TableRelation Bike color", 5, new string[] {"Black", "Blue" }, "Expected value for 'TableRelation Bike Color' Column does not match.", 5, true);
                part.ReportViewer.GridView.AssertColumnValues("Model", 1, new string[] { "Ertiga", "Swift" }, "Expected value for 'Model' Column does not match.", 5, false);
                part.ReportViewer.GridView.AssertColumnValues("TableRelation Bike model", 4, new string[] { "Pulsar 150", "FZ" }, "Expected value for 'TableRelation Bike Model' Column does not match.", 5, true);

            }, null);
        }

        [Test]
        public void RunReportUsingCaseEntityDataSourceOnNewWindow()
        {
            WebTestRunner.RunTest(driver => {
                try
                {
                    FlowEngine.StartSyncFlow("48812f4e-40f2-11ea-9ca9-902b34b3f4ae", new DataPair(nameof(CreateEmployeesCaseAction.IsAddData), true));

                    RunReportPage runReport = new RunReportPage(driver, "305ac05f-40f7-11ea-9ca9-902b34b3f4ae");

                    runReport.WaitUntilSpinnerGone();

                    runReport.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(runReport.ReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $" Report viewer part is not loaded on 'Basic Test Report Page'.");
                    FrameworkUnitTestAssertion.Assert(runReport.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report Viewer is not loaded with grid view.");

                    runReport.ReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    runReport.ReportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Age" }, $"Fail: Column Names does not match.");

                    runReport.ReportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Sam" }, "Fail : 'First Name' column don't have expected row value", 5, false);
                    runReport.ReportViewerPart.ReportViewer.GridView.ClickOnDefaultRowAction(0);

                    NewWindowPage newWindow = runReport.SwitchToNextWindow();
                    newWindow.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    string pageName = WebTestsHelper.GetUrlParameterValue(newWindow.GetCurrentURL(), "pageName");
                    FrameworkUnitTestAssertion.Assert(pageName == "Case View", $"Fail: New open window via Grid View does not have page name on URL. Expected Url should have page id as: '{"Case View"}', but getting: '{pageName}'");
                    var reportId = WebTestsHelper.GetUrlParameterValue(newWindow.GetCurrentURL(), "ReportId");
                    FrameworkUnitTestAssertion.Assert(reportId == "305ac05f-40f7-11ea-9ca9-902b34b3f4ae", $"Fail: New open window via Grid View does not have report id on URL. Expected Url should have page id as: '{"305ac05f-40f7-11ea-9ca9-902b34b3f4ae"}', but getting: '{reportId}'");

                    FolderTimelineSilverPart timeline = runReport.GetComponentByID<FolderTimelineSilverPart>("50e9c3dd-3315-4d85-9adf-3d597edc157b");
                    FrameworkUnitTestAssertion.Assert(timeline.IsLoaded(), $"Fail : Folder time line not loaded on the new window");

                    runReport.SwitchBack();

                    runReport.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(runReport.ReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $" Report viewer part is not loaded on 'Basic Test Report Page'.");
                    FrameworkUnitTestAssertion.Assert(runReport.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report Viewer is not loaded with grid view.");

                    runReport.ReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                     
                    runReport.ReportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    runReport.ReportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                    runReport.WaitUntilSpinnerGone();

                    runReport.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(runReport.ReportViewerPart.ReportViewer.TextView.IsViewLoaded(), $"Fail : Report data not loaded with 'Text View' after clicking Text View Button");
                    FrameworkUnitTestAssertion.Assert(runReport.ReportViewerPart.ReportViewer.TextView.HasExpectedRowsValue(new string[] { "Sam" }), $"Fail : Text view don't have expected row values after search operation performed");

                    runReport.ReportViewerPart.ReportViewer.TextView.ClickOnTextOfRow("0");

                    newWindow = runReport.SwitchToNextWindow(); 
                    newWindow.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    pageName = WebTestsHelper.GetUrlParameterValue(newWindow.GetCurrentURL(), "pageName"); 
                    FrameworkUnitTestAssertion.Assert(pageName == "Case View" , $"Fail: New open window via Text List View does not have page name on URL. Expected Url should have page id as: '{"Case View"}', but getting: '{pageName}'");
                     reportId = WebTestsHelper.GetUrlParameterValue(newWindow.GetCurrentURL(), "ReportId");
                    FrameworkUnitTestAssertion.Assert(reportId == "305ac05f-40f7-11ea-9ca9-902b34b3f4ae", $"Fail: New open window via Text List View does not have report id on URL. Expected Url should have page id as: '{"305ac05f-40f7-11ea-9ca9-902b34b3f4ae"}', but getting: '{reportId}'");

                }
                finally
                {
                    FlowEngine.StartSyncFlow("48812f4e-40f2-11ea-9ca9-902b34b3f4ae", new DataPair(nameof(CreateEmployeesCaseAction.IsAddData), false));
                }
            });
        }

        [Test]
        public void ContainsEncryptedOrPIIDataPropertyTest()
        {
            string[] expectedColumnNames = new string[] { "First Name", "Last Name", "Address", "Profession", "Age", "DOB", "Is Married", "Height" };
            WebTestRunner.RunTest(driver => {

                //Navigate to a page using FolderId and PageId.
                HomePage homePage = new HomePage(driver, "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "TestPageForEncryptedOrPIIData");
                homePage.WaitForPortalSpinner();

                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("efbd6d28-e02b-4158-bb68-a717c4d0d08b");

                part.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                part.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.IsViewLoaded(), $"Fail: Not loaded with grid view on report viewer");
                FrameworkUnitTestAssertion.Assert(part.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer when report has 'Contains Encrypted Or PII Data' property as True. Expected: '1' and Actual: '{part.ReportViewer.GridView.GetDataRowsCount()}'.");
                part.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: Column names is not matching with expected values", 10);

                part.ReportViewer.GridView.AssertColumnValues("Address", 2, new string[] { "Vegas" }, $"Fail: String type - 'Address' column value does not match, when report has 'Contains Encrypted Or PII Data' property as True for the field, here it should show the actual value.", 10, false);
                part.ReportViewer.GridView.AssertColumnValues("Profession", 3, new string[] { "DJ" }, $"Fail: String type - 'Profession' column value does not match, when report has 'Contains Encrypted Or PII Data' property as True for the field, here it should show the actual value.", 10, false);
                part.ReportViewer.GridView.AssertColumnValues("Age", 4, new string[] { "28" }, $"Fail: Integer type - 'Age' column value does not match, when report has 'Contains Encrypted Or PII Data' property as True for the field, here it should show the actual value.", 10, false);
                part.ReportViewer.GridView.AssertColumnValues("DOB", 5, new string[] { "4/4/2021 10:10 AM" }, $"Fail: DateTime type - 'DOB' column value does not match, when report has 'Contains Encrypted Or PII Data' property as True for the field, here it should show the actual value.", 10, false);
                part.ReportViewer.GridView.AssertColumnValues("Is Married", 6, new string[] { "False" }, $"Fail: Boolean type - 'Is Married' column value does not match, when report has 'Contains Encrypted Or PII Data' property as True for the field, here it should show the actual value.", 10, false);
                part.ReportViewer.GridView.AssertColumnValues("Height", 7, new string[] { "5.8" }, $"Fail: Decimal type - 'Height' column value does not match, when report has 'Contains Encrypted Or PII Data' property as True for the field, here it should show the actual value.", 10, false);

                ReportViewerPart part2 = homePage.GetComponentByID<ReportViewerPart>("af4ea003-d08a-464c-b88c-3698959ba400");

                part2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                part2.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(part2.ReportViewer.GridView.IsViewLoaded(), $"Fail: Not loaded with grid view on report viewer");
                FrameworkUnitTestAssertion.Assert(part2.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer when report has 'Contains Encrypted Or PII Data' property as False. Expected: '1' and Actual: '{part2.ReportViewer.GridView.GetDataRowsCount()}'.");
                part2.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: Column names is not matching with expected values", 10);
                
                part2.ReportViewer.GridView.AssertColumnValues("Address", 2, new string[] { "String-Encrypted Data" }, $"Fail: String type - 'Address' column value does not match, when report has 'Contains Encrypted Or PII Data' property as False for the field, here it should show the encrypted value.", 10, false);
                part2.ReportViewer.GridView.AssertColumnValues("Profession", 3, new string[] { "String-Encrypted Data" }, $"Fail: String type - 'Profession' column value does not match, when report has 'Contains Encrypted Or PII Data' property as False for the field, here it should show the actual value.", 10, false);
                part2.ReportViewer.GridView.AssertColumnValues("Age", 4, new string[] { "Int32-Encrypted Data" }, $"Fail: Integer type - 'Age' column value does not match, when report has 'Contains Encrypted Or PII Data' property as False for the field, here it should show the encrypted value.", 10, false);
                part2.ReportViewer.GridView.AssertColumnValues("DOB", 5, new string[] { "DateTime-Encrypted Data" }, $"Fail: DateTime type - 'DOB' column value does not match, when report has 'Contains Encrypted Or PII Data' property as False for the field, here it should show the encrypted value.", 10, false);
                part2.ReportViewer.GridView.AssertColumnValues("Is Married", 6, new string[] { "Boolean-Encrypted Data" }, $"Fail: Boolean type - 'Is Married' column value does not match, when report has 'Contains Encrypted Or PII Data' property as False for the field, here it should show the encrypted value.", 10, false);
                part2.ReportViewer.GridView.AssertColumnValues("Height", 7, new string[] { "Decimal-Encrypted Data" }, $"Fail: Decimal type - 'Height' column value does not match, when report has 'Contains Encrypted Or PII Data' property as False for the field, here it should show the encrypted value.", 10, false);
            });
        }
    }
}
