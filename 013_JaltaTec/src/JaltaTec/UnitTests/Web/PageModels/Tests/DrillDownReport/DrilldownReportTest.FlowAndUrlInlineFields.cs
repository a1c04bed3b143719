/*
 * Runs three browser tests against report viewer parts on named portal pages, each checking a
 * calculated inline field in grid, matrix and drill-down views. Each test follows the same path.
 * It opens the page through HomePage and finds the report viewer part by component id. It sets
 * grid mode and checks the columns, then loads the matrix view from the configuration menu and
 * takes a fresh part. It clicks a matrix cell to open a DrillReportDialog, whose grid is checked
 * before and after a refresh. The run-flow test also drills down from an areas chart and a
 * calendar month and submits flow forms through a shared helper; the other two tests check an
 * opened URL and combined text with grouping.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using static JaltaTec.UnitTests.Web.PageModels.Report.Views.CalendarView;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using Assert = TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    internal partial class DrilldownReportTest : BaseUnitTest
    {
        /// <summary>
        /// Drills down into the same report from the matrix, an areas chart and a calendar day.
        /// Each dialog's run-flow inline column is checked before the flow runs, after one run and
        /// after a second run, so a test fails if running the flow changes the column or leaves the
        /// dialog unloaded.
        /// </summary>
        [Test]
        public void RunFlowInlineFieldTest()
        {
            // Page name passed to HomePage to open the page, and reused in the "Page not loaded"
            // messages.
            string pageName = "RunFlowInlineFieldPage";
            // Component id of the report viewer part on this page; it is used again after the
            // matrix view loads, to take a fresh part object.
            string componentId = "fdeb1970-4061-4124-bfd9-690559fd0b8f";

            // All page work runs inside the callback, which WebTestRunner gives the browser driver
            // for this test.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the named page inside the RVSP_LIST_FOLDER_ID folder, which the partial
                // class supplies.
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // Waits up to four seconds for the portal spinner, so the component lookup below
                // runs on a page that has loaded.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));

                // Arrange
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Sets grid mode on the page model before the grid checks, which all go through
                // GridView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                // Both load checks must pass before the column names are read; otherwise the
                // column failure would hide the real cause.
                Assert.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // The same expected column list is used for the main grid and for the drill-down
                // dialog's grid, before and after its refresh.
                string[] expColumnNames = new string[] { "Car Name", "Run Flow", "Created On Date" };
                // The trailing 5 is passed the same way in every AssertExpectedColumnNames call in
                // this file.
                reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expColumnNames,
                    "Fail : RVSP : Grid view Column names from loaded report viewer is not matching with expected values",
                    5);

                // Switch to Matrix View
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // After LoadView the part is looked up again by the same id and set to Matrix
                // mode, so later calls use an object built after the view change rather than the
                // grid-mode one.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                // Waits for the report spinner before the load checks, so they do not run while
                // the matrix view is still rendering.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                // The matrix must be loaded before a cell is clicked by its row and column
                // captions.
                Assert.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Matrix View");

                // Act
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                // Waits on the page spinner, because the drill-down dialog opens only after the
                // cell click has been handled.
                homePage.WaitUntilSpinnerGone();

                // Assert
                {
                    // The dialog is found by its title, which is the clicked row and column
                    // captions joined by " x " and followed by " data": row "Total" and column
                    // "All Dimension" give "Total x All Dimension data".
                    DrillReportDialog drillDialog = new DrillReportDialog(homePage, "Total x All Dimension data");

                    // The dialog has its own ReportViewerPart, whose mode is set to Grid before
                    // its GridView is used, just as for the main part.
                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Here we can open drilldown dialog for matrix view, so same amount of columns should be loaded on the drill report dialog view as opened on matrix view.
                    Assert.Assert(drillDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    // The dialog grid must show the same three columns as the main grid (checked
                    // next), which shows the drill-down keeps the report's column set.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");
                    drillDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expColumnNames,
                          "Fail : On drill down report dialog actual column does not match with the actual column",
                          5);

                    // Four rows are expected for the Total cell. The count is read again inside
                    // the message so the failure text shows the count that was found.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    // Refreshes only the dialog's report through its own header menu. The spinner
                    // wait lets it reload before the same load, column and row checks run again.
                    drillDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                    drillDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    // Grid mode is set again after the refresh, before the repeated checks, in the
                    // same order as before it.
                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Here we can open drilldown dialog for matrix view, so same amount of columns should be loaded on the drill report dialog view as opened on matrix view.
                    Assert.Assert(drillDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");
                    drillDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expColumnNames,
                          "Fail : On drill down report dialog actual column does not match with the actual column after refreshing the drill down report dialog", 5);

                    // Still four rows after the refresh, so a refresh must not add or drop rows.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog after refreshing drill down report dialog, Expected row count: '4' but Getting: '{drillDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    // One "Run Flow" value for each of the four rows checked above; the calculated
                    // column shows the same caption in every row.
                    string[] expRunFlowFieldValues = new string[] { "Run Flow", "Run Flow", "Run Flow", "Run Flow" };
                    // The column is addressed as "Run Flow Inline Field", with the same argument 1
                    // as in every AssertColumnValues call here.
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, expRunFlowFieldValues,
                        "Fail: Not getting correct values under RunFlowInlineField calculated column on drill down dialog of matrix view.");

                    // Act & Assert
                    AssertRunFlowInlineField(homePage, drillDialog);
                    // Checks that the dialog is still loaded and the column is unchanged after the
                    // form opened by the flow was submitted. The helper's default row "1" is used
                    // for the matrix dialog.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded after closing the form opened via RunFlowInlineField.");
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, expRunFlowFieldValues,
                        "Fail: Not getting correct values under RunFlowInlineField calculated column after running its flow for once on drill down dialog of matrix view.");

                    // A second run checks that the flow can be started again from the same dialog
                    // and still leaves the column values unchanged.
                    AssertRunFlowInlineField(homePage, drillDialog);
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded after closing the form opened via RunFlowInlineField.");
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, expRunFlowFieldValues,
                        "Fail: Not getting correct values under RunFlowInlineField calculated column after running its flow for twice on drill down dialog of matrix view.");

                    // Closing the dialog must return control to the main part. The matrix check
                    // uses the outer reportViewerPart, not the dialog's part.
                    drillDialog.Close();
                    Assert.Assert(drillDialog.IsDrillReportDialogClosed(), "Drill down report dialog is does not get closed even after closing it.");
                    // The matrix view must still be loaded after the dialog closes, before the
                    // shared helper switches the main part to charts.
                    Assert.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),"Matrix View is not loaded after closing the drill down report dialog.");
                }

                // Switch To Charts view and test drill down in charts view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, reportViewerPart);

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.ChartView.IsViewLoaded(),"Fail: Chart view is not loaded after switching from matrix view.");
                // Selects the areas chart type so that the Areas view model is used for the marker
                // checks and the click below.
                reportViewerPart.ReportViewer.ChartView.Type = ChartTypes.Areas;

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.ChartView.Areas.IsTypeViewLoaded(),"Fail: Areas Chart view is not loaded as default view on report viewer when no other charts type is present on the charts view.");
                // Checks the text of the marker at one series label and x value "1" against "1",
                // before the marker is clicked to drill down.
                reportViewerPart.ReportViewer.ChartView.Areas.AssertTextOfIntersectionMarker("Nissan", "1", "1", 
                    "Fail: Text on intersection marker at (Nissan,1) is not matching on Areas chart view.");

                // Clicking the marker opens a dialog titled with the chart's count measure, the
                // clicked label and " data", as built below.
                reportViewerPart.ReportViewer.ChartView.Areas.ClickOnIntersectionMarker("Nissan", "1");
                {
                    //Assert
                    DrillReportDialog drillDialog = new DrillReportDialog(homePage, "Count(car_name) x Nissan data");
                    // The chart drill-down holds one row, so the expected value arrays in this
                    // block have one element.
                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(),"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker of Areas chart view.");
                    // One "Run Flow" value is expected, matching the single row behind the clicked
                    // marker.
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, new string[] { "Run Flow" }, 
                        "Fail: Not getting correct values under RunFlowInlineField calculated column on drill down dialog of areas charts view.");

                    // Act & Assert
                    AssertRunFlowInlineField(homePage, drillDialog,"0");
                    // Here the helper is given row id "0", unlike the default "1" used for the
                    // matrix dialog; it is passed unchanged to ClickOnInlineUrlField.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded after closing the form opened via RunFlowInlineField.");
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, new string[] { "Run Flow" }, 
                        "Fail: Not getting correct values under RunFlowInlineField calculated column after running its flow for once on drill down dialog of areas charts view.");

                    // A second run on the chart dialog, with the same row id, checks that
                    // repeating the flow leaves the column unchanged.
                    AssertRunFlowInlineField(homePage, drillDialog,"0");
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded after closing the form opened via RunFlowInlineField.");
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, new string[] { "Run Flow" }, 
                        "Fail: Not getting correct values under RunFlowInlineField calculated column after running its flow for twice on drill down dialog of areas charts view.");

                    // After the chart dialog closes, the chart view of the outer part must still
                    // be loaded before the switch to the calendar.
                    drillDialog.Close();
                    Assert.Assert(drillDialog.IsDrillReportDialogClosed(), "Drill down report dialog is does not get closed even after closing it.");
                    Assert.Assert(reportViewerPart.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded after closing the drill down report dialog.");
                }

                // Switch To Calendar view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Calendar, reportViewerPart);

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.CalendarView.IsViewLoaded(), "Fail: Calendar view is not loaded after switching from charts view.");
                // Month mode is selected before the header check and before the year and month
                // navigation, which use MonthMode.
                reportViewerPart.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.ReportHeader.IsCalendarTypeEnabled(CalendarType.Month), "Fail: Calendar vies is not loaded in default mode as 'Month' mode.");
                // The year navigation runs before SetMonth, so that month 10 below is taken in
                // 2017.
                reportViewerPart.ReportViewer.CalendarView.MonthMode.NavigateToPastYear(2017); 
                // With year 2017 and month 10, the header check below expects "October 2017".
                reportViewerPart.ReportViewer.CalendarView.MonthMode.SetMonth(10);

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.CalendarView.MonthMode.HasCorrectMonthYearonHeaderDisplayed("October 2017", 10),
                    "Fail: Correct header title is not displayed on month view mode after navigating to 'October 2017'");

                // Opens the drill-down for 9 October 2017, a day inside the month shown in the
                // header just checked.
                reportViewerPart.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(new DateTime(2017, 10, 9));
                {
                    // This dialog is made without a title argument, unlike the matrix and chart
                    // dialogs above.
                    DrillReportDialog drillDialog = new DrillReportDialog(homePage);
                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on date 9 to open drill down of calendar view.");
                    // Four "Run Flow" values are expected for the records behind the chosen date.
                    string[] expRunFlowFieldValues = new string[] { "Run Flow", "Run Flow", "Run Flow", "Run Flow" };
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, expRunFlowFieldValues,
                        "Fail: Not getting correct values under RunFlowInlineField calculated column on drill down dialog of calendar view.");

                    // Act & Assert
                    AssertRunFlowInlineField(homePage, drillDialog,"3");
                    // The calendar dialog uses row id "3" for the inline field click, and the
                    // check after it must pass on each of the two runs.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded after closing the form opened via RunFlowInlineField.");
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, expRunFlowFieldValues,
                        "Fail: Not getting correct values under RunFlowInlineField calculated column after running its flow for once on drill down dialog of calendar view.");

                    // Second flow run from the calendar dialog; the grid must reload with the same
                    // four values.
                    AssertRunFlowInlineField(homePage, drillDialog,"3");
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded after closing the form opened via RunFlowInlineField.");
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Run Flow Inline Field", 1, expRunFlowFieldValues,
                        "Fail: Not getting correct values under RunFlowInlineField calculated column after running its flow for twice on drill down dialog of calendar view.");

                    // Closing the last dialog must leave the calendar view loaded, which ends the
                    // test.
                    drillDialog.Close();
                    Assert.Assert(drillDialog.IsDrillReportDialogClosed(), "Drill down report dialog is does not get closed even after closing it.");
                    Assert.Assert(reportViewerPart.ReportViewer.CalendarView.IsViewLoaded(), "Fail: Calendar view is not loaded after closing the drill down report dialog.");
                }
            });
        }

        /// <summary>
        /// Starts the flow from one row's inline field in the drill-down grid and submits the form
        /// it opens. The click goes through ClickOnInlineUrlField, the same method the URL test
        /// uses. The page spinner must clear before FormDialog is built, and the button is clicked
        /// only after it has been visible within five seconds. The method returns after
        /// WaitForFormSubmit, so callers can check the dialog grid at once. It asserts only that
        /// the button is visible; callers check the grid afterwards.
        /// </summary>
        private static void AssertRunFlowInlineField(HomePage homePage, DrillReportDialog drillDialog,  string rowID = "1")
        {
            drillDialog.ReportViewerPart.GridView.ClickOnInlineUrlField(rowID);
            homePage.WaitUntilSpinnerGone();
            FormDialog formDialog = new FormDialog(homePage);

            SilverButton doneButton = formDialog.GetComponentByID<SilverButton>("0c674c72-cf8e-4153-9959-d72d6a1dc2f1");
            Assert.Assert(doneButton.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Fail: Done button is not visible on form.");
            doneButton.Click();
            formDialog.WaitForFormSubmit();
        }

        /// <summary>
        /// Drills down from the matrix Total cell and clicks an inline URL field in the dialog
        /// grid. It checks that the window opened by the click has the expected address, then
        /// returns to the original window.
        /// </summary>
        [Test]
        public void OpenUrlInlineFieldTest()
        {
            // Name and component id of a separate page that holds a report with a URL inline
            // column.
            string pageName = "OpenUrlInlineFieldPage";
            string componentId = "34c8cf05-a62e-48d6-96fb-ab5aa31dc9bd";

            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));

                // Arrange
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Grid mode is set first, as in the run-flow test, before the load and column
                // checks.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                Assert.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Report View not loaded with Grid View");

                // Two columns are expected in the main grid, and the same two in the drill-down
                // dialog before and after its refresh.
                string[] expColumnNames = new string[] { "Car Name", "OpenUrlInLineField" };
                reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expColumnNames,
                    "Fail : RVSP : Grid view Column names from loaded report viewer is not matching with expected values",
                    5);

                // Switch to Matrix View
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // After LoadView a fresh part is taken by the same id and set to Matrix mode, then
                // the spinner wait runs before the load checks.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                Assert.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Matrix View");

                // Act
                homePage.WaitUntilSpinnerGone();
                // A page spinner wait runs both before and after the cell click, so the click does
                // not hit a matrix that is still loading.
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                homePage.WaitUntilSpinnerGone();

                // Assert
                {
                    // The Total row and All Dimension column give the title "Total x All Dimension
                    // data".
                    DrillReportDialog drillDialog = new DrillReportDialog(homePage, "Total x All Dimension data");

                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Here we can open drilldown dialog for matrix view, so same amount of columns should be loaded on the drill report dialog view as opened on matrix view.
                    Assert.Assert(drillDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                    drillDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expColumnNames, "Fail : On drill down report dialog actual column does not match with the actual column",
                        5);

                    // Four rows are expected in the dialog before its refresh and, below, after
                    // it.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    // Refreshes the dialog report through its own menu, then waits for its spinner
                    // before repeating the load, column and row checks.
                    drillDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                    drillDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Here we can open drilldown dialog for matrix view, so same amount of columns should be loaded on the drill report dialog view as opened on matrix view.
                    Assert.Assert(drillDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");
                    drillDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expColumnNames, 
                        "Fail : On drill down report dialog actual column does not match with the actual column after refreshing the drill down report dialog",
                        5);

                    // After the refresh the row count must still be four before the inline URL
                    // field is clicked.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog after refreshing drill down report dialog, Expected row count: '4' but Getting: '{drillDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    // Act & Assert
                    drillDialog.ReportViewerPart.GridView.ClickOnInlineUrlField("1");

                    // The click opens a new browser window, and SwitchToNextWindow moves the
                    // driver to it and returns it as a NewWindowPage.
                    NewWindowPage newWindow = homePage.SwitchToNextWindow();
                    // Expected part of the opened address; the check below only needs the current
                    // URL to contain it, so longer paths or query strings also pass.
                    string expectedUrl = "https://vendor.example/";
                    // The failure message reads the current URL again so the received address
                    // appears in the text.
                    Assert.Assert(newWindow.GetCurrentURL().Contains(expectedUrl),
                        "Fail : Clicking on the OpenUrlLinkField from the drill down report dialog does not open expected url. Expected URL - '" + expectedUrl + "', Received URL - '" + newWindow.GetCurrentURL() + "'");
                    // Moves the driver back to the original window, so later page-model calls act
                    // on the report page and not on the opened window.
                    homePage.SwitchBack();
                }
            });
        }


        /// <summary>
        /// Checks that the "Combine Text Fields" column joins the first-name and last-name values.
        /// The check runs on the main grid, then on a drill-down dialog before and after its
        /// refresh, and the dialog grid is then grouped on two levels.
        /// </summary>
        [Test]
        public void CombineTextFieldsTest()
        {
            string pageName = "CombineTextFieldsPage";
            string componentId = "f728be62-33a5-414b-8f83-34261e260b69";

            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));

                // Arrange
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                Assert.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // Values of the three columns are read from the main grid with indexes 0, 1 and 2
                // and the same false flag. They are read before the view changes and reused as the
                // expected data in every later IsColumnDataCombined call.
                string[] firstNameColumnData = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("First Name", 0, false);
                string[] lastNameColumnData = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Last Name", 1, false);
                string[] combineTextFieldColumnData = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Combine Text Fields", 2, false);

                // First checks, on the main grid, that the combined column matches the two name
                // columns.
                Assert.Assert(reportViewerPart.ReportViewer.GridView.IsColumnDataCombined(firstNameColumnData, lastNameColumnData, combineTextFieldColumnData),
                    "Fail : Combine Text Field data does not match after combining FirstNameColumnData and LastNameColumnData");

                // Switch to Matrix View
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // A fresh part is taken after the matrix loads, as in the other tests, before the
                // cell click.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Assert
                Assert.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                Assert.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Matrix View");

                // Act
                homePage.WaitUntilSpinnerGone();
                // Drills down on the cell at row "All Dimension" and a first-name column, which
                // opens a dialog titled with both captions.
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "Jordan");
                homePage.WaitUntilSpinnerGone();

                // Assert
                {
                    // Title built as the row caption, " x ", the column caption and " data".
                    DrillReportDialog drillDialog = new DrillReportDialog(homePage, "All Dimension x Jordan data");

                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Here we can open drilldown dialog for matrix view, so same amount of columns should be loaded on the drill report dialog view as opened on matrix view.
                    Assert.Assert(drillDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                    // Using 'firstNameColumnData', 'lastNameColumnData' and 'combineTextFieldColumnData' fetched from the initial grid view,
                    // check that the drill down data is combined correctly ('combineTextFieldColumnData' equals 'firstNameColumnData' + 'lastNameColumnData').
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsColumnDataCombined(firstNameColumnData, lastNameColumnData, combineTextFieldColumnData),
                        "Fail : Combine Text Field data does not match after combining FirstNameColumnData and LastNameColumnData on report drill down dialog");

                    // Two rows are expected, the records under the clicked first-name column.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.GetDataRowsCount() == 2, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '2' but Getting: '{drillDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    drillDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                    drillDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Here we can open drilldown dialog for matrix view, so same amount of columns should be loaded on the drill report dialog view as opened on matrix view.
                    Assert.Assert(drillDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");
                    // After the refresh, the dialog grid must still match the main-grid arrays and
                    // still have two rows.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.IsColumnDataCombined(firstNameColumnData, lastNameColumnData, combineTextFieldColumnData),
                        "Fail : After refreshing report drill down dialog Combine Text Field data does not match after combining FirstNameColumnData and LastNameColumnData on report drill down dialog");

                    Assert.Assert(drillDialog.ReportViewerPart.GridView.GetDataRowsCount() == 2, $"Fail : Row data count does not match on the drill down report dialog after refreshing drill down report dialog, Expected row count: '2' but Getting: '{drillDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    // Act
                    string columnToGroup1 = "First Name";
                    // The first grouping is by the first-name column, whose two dialog rows share
                    // one value.
                    drillDialog.ReportViewerPart.GridView.AddGrouping(columnToGroup1);

                    // Checks that the group icon appears on the grouped column before the group
                    // rows are read.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.HasGroupingByColumn(columnToGroup1), "Fail : DrilDownDialog : After Grouping, Group icon on '" + columnToGroup1 + "' column has to be visible, But it is invisible here");
                    // With one grouping level, a single group row is expected, given as a plain
                    // caption array together with a false flag.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.HasGroupingRowsPresentInHierarchical(new[] { "Jordan" }, false), "Fail : DrilDownDialog : After grouping applied on '" + columnToGroup1 + "' column, Grouping rows text not matching with expected texts");

                    string columnToGroup2 = "Combine Text Fields";
                    // A second grouping under the first one splits the shared first name into one
                    // group for each combined full name.
                    drillDialog.ReportViewerPart.GridView.AddGrouping(columnToGroup2);

                    Assert.Assert(drillDialog.ReportViewerPart.GridView.HasGroupingByColumn(columnToGroup2),
                        "Fail : DrilDownDialog : After Grouping, Group icon on '" + columnToGroup2 +
                        "' column has to be visible, But it is invisible here");

                    // Each GroupRow pairs an inner group caption with the caption of its parent
                    // group. Each caption is the value followed by the column name in brackets, so
                    // both full-name groups sit under the same first-name group.
                    List<GroupRow> caption = new List<GroupRow>()
                        {
                            new  GroupRow("Jordan Ellis [Combine Text Fields]", "Jordan [First Name]"),
                            new  GroupRow("Jordan Brooks [Combine Text Fields]", "Jordan [First Name]"),
                        };
                    // The GroupRow overload checks the two-level hierarchy, in contrast to the
                    // single-level string check above.
                    Assert.Assert(drillDialog.ReportViewerPart.GridView.HasGroupingRowsPresentInHierarchical(caption.ToArray()),
                        "Fail : RVSP : After grouping on '" + columnToGroup2 +
                        "' column, Grouping rows text not matching with expected values");
                }
            });
        }
    }
}
