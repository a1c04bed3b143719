/*
 * Runs two browser tests through WebTestRunner that check drill-down from a report viewer into a
 * DrillReportDialog. The first test reaches the same report two ways: through a run-report dialog
 * opened from a grid row, and through a report viewer page. In each case it drills from the
 * Matrix, Tiles and Calendar views and checks the overridden dialog title and report header title.
 * The second test drills from a tile on a page whose grid shows Account Id and Flow Inline Field,
 * then checks that the computed column follows the Account Id values, both before and after a
 * refresh. Each step waits for spinners and asserts the view is loaded before it reads or clicks,
 * so the order of calls inside each lambda matters.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    internal partial class DrilldownReportTest : BaseUnitTest 
    {
        /// <summary>
        /// Covers two drill-title paths. The run-report dialog path expects titles with the "RD - "
        /// prefix, and the report viewer page path expects titles with the "RV - " prefix. Each
        /// path checks both the dialog title and the header title shown inside the dialog.
        /// </summary>
        [Test]
        public void OverrideDrillDownDialogTitleAndDrillDownReportTitleTest() //Not Assert Title with Report Viewer View (RVSP - Description)
        {
            // The driver handed to the lambda is the only browser handle. Every page model below
            // is built from it, directly or through homePage.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, GRID_VIEW_LIST_PAGE);
                // The portal spinner must be gone before the component lookup, or the component
                // may not be in the page yet.
                homePage.WaitForPortalSpinner(null);
                // The component is found by the fixed ID string. That ID must match the report
                // viewer component placed on the list page.
                ReportViewerPart rvSPReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is forced so that the GridView calls that follow, including the row
                // action, act on the grid rather than another view.
                rvSPReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                rvSPReportViewerPart.WaitUntilSpinnerGone();

                //Report Viewer Component
                FrameworkUnitTestAssertion.Assert(rvSPReportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                // Finds the row by the report's name and fires its "Run Report" action. That
                // action is what opens the RunReportDialog built next.
                rvSPReportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ReportWithOverrideDrillDownDialogAndReportTitle", "Run Report");
                homePage.WaitUntilSpinnerGone();
                // The dialog model is keyed by the same report name that was used to pick the row.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, "ReportWithOverrideDrillDownDialogAndReportTitle");
                FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogDisplayed(), "Fail: Report dialog is not displayed after performing Run Report action");
                runReportDialog.WaitUntilSpinnerGone();

                // The dialog's own viewer is set to Grid separately from the page viewer, because
                // the column check below reads the dialog's grid.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Fail: 'ReportWithOverrideDrillDownDialogAndReportTitle' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail: Report not loaded with Grid View");

                // The column list must match exactly these three headers. The timeout argument
                // gives the grid time to render before the check fails.
                runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Account Id", "Email Address", "User Type" }, $"Fail: Column Names does not match.", timeout: 5);
                // The same load, close, switch sequence through the configuration icon repeats for
                // Tiles and Calendar. The report viewer page later uses
                // CommonReportViewTest.SwitchViewMode instead.
                runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix); //This methat wilL initializes the matrix view
                runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon(); //To close the configuration dialog
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix; // This will switch to matrix view mode
                // Matrix must be loaded before the cell click below. Otherwise the drill target
                // may not exist.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.MatrixView.IsViewLoaded(), "Report View not loaded with Matrix View");
                runReportDialog.WaitUntilSpinnerGone();

                // Clicks the cell where the "Total" row meets the "Total" column. The dialog it
                // opens is expected to carry the overridden titles.
                runReportDialog.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("Total", "Total"); //Here we are trying to drill down the report.
                // The drill dialog model is built with the expected override title. The same
                // string is then compared against GetTitle.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "RD - DrillDownDialogTitle"); //Drill Down Dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogDisplayed(), $"Fail: Drill down dialog does not displayed when drill down from the Matrix View.");
                drillReportDialog.WaitUntilSpinnerGone();

                // Each drill dialog is set back to Grid before the load checks, matching the
                // "default view mode" wording of the assertion.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded on Drill down Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                // Checks the dialog's window title, which comes from GetTitle. The next assertion
                // checks a separate value, the report header title inside the dialog, so the two
                // overrides are verified independently.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.GetTitle().Equals("RD - DrillDownDialogTitle"), "Fail: Override Drill Down Dialog Title setting not working correctly on report dialog. Drill down dialog title does not match when drilling from the Matrix View. Expected: \'RD - DrillDownDialogTitle\' but Getting: " + drillReportDialog.GetTitle());
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle == "RD - DrillDownReportTitle", "Fail: Override Drill Down Report Title setting not working correctly on report dialog. Drill down Report title does not match when drilling from the Matrix View. Expected: \'RD - DrillDownReportTitle\' but Getting: " + drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle);
                // The drill dialog is closed and confirmed closed before the next view switch.
                // That leaves the run-report dialog's header as the next element clicked.
                drillReportDialog.Close();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(), $"Fail: Drill down dialog does not get closed after clicking on the cross icon.");

                // The Tiles view is loaded the same way as Matrix, and the run-report dialog stays
                // open throughout.
                runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles); //This methat wilL initializes the tiles view
                runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon(); //To close the configuration dialog
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Tiles; // This will switch to tiles view mode
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TilesView.IsViewLoaded(), "Report View not loaded with Tiles View");
                runReportDialog.WaitUntilSpinnerGone();

                // Index 0 is the first tile. Clicking it is the drill action for the Tiles view.
                runReportDialog.ReportViewerPart.TilesView.ClickOnTileByIndex(0); //Here we are trying to drill down the report.
                // The variable is reassigned to a new model for the newly opened dialog. The
                // previous dialog was already closed.
                drillReportDialog = new DrillReportDialog(homePage, "RD - DrillDownDialogTitle"); //Drill Down Dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogDisplayed(), $"Fail: Drill down dialog does not displayed when drill down from the Tiles View.");
                drillReportDialog.WaitUntilSpinnerGone();

                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded on Drill down Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                // Same title pair as the Matrix case. Only the view named in the failure message
                // differs.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.GetTitle().Equals("RD - DrillDownDialogTitle"), "Fail: Override Drill Down Dialog Title setting not working correctly on report dialog. Drill down dialog title does not match when drilling from the Tiles View. Expected: \'RD - DrillDownDialogTitle\' but Getting: " + drillReportDialog.GetTitle());
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle == "RD - DrillDownReportTitle", "Fail: Override Drill Down Report Title setting not working correctly on report dialog. Drill down Report title does not match when drilling from the Tiles View. Expected: \'RD - DrillDownReportTitle\' but Getting: " + drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle);
                drillReportDialog.Close();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(), $"Fail: Drill down dialog does not get closed after clicking on the cross icon.");

                // The Calendar view is loaded the same way as Matrix and Tiles before switching to
                // it.
                runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Calendar); //This methat wilL initializes the calendar view
                runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon(); //To close the configuration dialog
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Calendar; // This will switch to Calendar view mode
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CalendarView.IsViewLoaded(), "Report View not loaded with Calendar View");
                runReportDialog.WaitUntilSpinnerGone();

                // Drilling from the calendar uses the current date's cell, so the click target
                // depends on the day the test runs.
                runReportDialog.ReportViewerPart.CalendarView.ClickOnCurrentDate(); //Here we are trying to drill down the report.
                drillReportDialog = new DrillReportDialog(homePage, "RD - DrillDownDialogTitle"); //Drill Down Dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogDisplayed(), $"Fail: Drill down dialog does not displayed when drill down from the Calendar View.");
                drillReportDialog.WaitUntilSpinnerGone();

                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded on Drill down Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                // The dialog title is checked again, this time for a drill that started in the
                // Calendar view.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.GetTitle().Equals("RD - DrillDownDialogTitle"), "Fail: Override Drill Down Dialog Title setting not working correctly on report dialog. Drill down dialog title does not match when drilling from the Calendar View. Expected: \'RD - DrillDownDialogTitle\' but Getting: " + drillReportDialog.GetTitle());
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle == "RD - DrillDownReportTitle", "Fail: Override Drill Down Report Title setting not working correctly on report dialog. Drill down Report title does not match when drilling from the Calendar View. Expected: \'RD - DrillDownReportTitle\' but Getting: " + drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle);
                drillReportDialog.Close();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(), $"Fail: Drill down dialog does not get closed after clicking on the cross icon.");

                // The run-report dialog is closed only after all three drill paths are done,
                // because each drill path read its header and viewer.
                runReportDialog.CloseReportDialog();
                FrameworkUnitTestAssertion.Assert(runReportDialog.IsDialogClosed(), $"Fail: Report dialog does not get closed after clicking on the cross icon.");
                // The spinner wait lets the close finish before homePage is replaced by a new
                // page.
                homePage.WaitUntilSpinnerGone();


                //Report Viewer Page
                //For None assert  the view mode will selected per default view modes
                homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, "ReportViewerWithOverrideDrillDownDialogAndReportTitle"); //Launch Report Viewer Page
                // From here on, homePage refers to the report viewer page. Every DrillReportDialog
                // below is built from this new instance.
                homePage.WaitForPortalSpinner(null);
                // A different component ID is used here, for the viewer placed on the report
                // viewer page.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("9e6d14d9-1181-43d2-830a-fa36fcffeb9a");
                // The page viewer is forced to Grid before its grid assertions and column check.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report viewer not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer not loaded with Grid View");
                // This page viewer must show the same three columns as the run-report dialog.
                reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new string[] { "Account Id", "Email Address", "User Type" }, $"Fail: Column Names does not match.", timeout: 5);
                // On the page, a single helper call switches the view mode, unlike the three-step
                // configuration sequence used in the dialog.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, reportViewerPart); // This will switch to matrix view mode
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report viewer not loaded with Matrix View");
                reportViewerPart.WaitUntilSpinnerGone();

                // Same Matrix drill target as in the dialog path. The expected titles switch to
                // the "RV - " prefix.
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "Total"); //Here we are trying to drill down the report.
                // The model is built with the page's expected dialog title.
                drillReportDialog = new DrillReportDialog(homePage, "RV - DrillDownDialogTitle"); //Drill Down Dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogDisplayed(), $"Fail: Drill down dialog does not displayed when drill down from the Matrix View.");
                drillReportDialog.WaitUntilSpinnerGone();

                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded on Drill down Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                // The "RV - " titles confirm that the page's own override settings apply, rather
                // than the run-report dialog's settings.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.GetTitle().Equals("RV - DrillDownDialogTitle"), "Fail: Override Drill Down Dialog Title setting not working correctly on report viewer. Drill down dialog title does not match when drilling from the Matrix View. Expected: \'RV - DrillDownDialogTitle\' but Getting: " + drillReportDialog.GetTitle());
                // The header title inside the drill dialog must also carry the page's override.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle == "RV - DrillDownReportTitle", $"Fail: Override Drill Down Report Title setting not working correctly on report viewer. Drill down Report title does not match when drilling from the Matrix View. Expected: \'RV - DrillDownReportTitle\' but Getting: " + drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle);
                // The dialog is closed and confirmed closed before the page view is switched to
                // Tiles.
                drillReportDialog.Close();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(), $"Fail: Drill down dialog does not get closed after clicking on the cross icon.");

                // The helper switches the page viewer to Tiles. The load assertion and spinner
                // wait follow before the tile click.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Tiles, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TilesView.IsViewLoaded(), "Report Viewer not loaded with Tiles View");
                reportViewerPart.WaitUntilSpinnerGone();

                // The first tile is clicked to drill from the page's Tiles view.
                reportViewerPart.ReportViewer.TilesView.ClickOnTileByIndex(0); //Here we are trying to drill down the report.
                drillReportDialog = new DrillReportDialog(homePage, "RV - DrillDownDialogTitle"); //Drill Down Dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogDisplayed(), $"Fail: Drill down dialog does not displayed when drill down from the Tiles View.");
                drillReportDialog.WaitUntilSpinnerGone();

                // The drill dialog is set to Grid before its load checks, as in every other drill.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded on Drill down Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                // For the Tiles drill on the page, the dialog title is compared against "RV -
                // DrillDownDialogTitle".
                FrameworkUnitTestAssertion.Assert(drillReportDialog.GetTitle().Equals("RV - DrillDownDialogTitle"), "Fail: Override Drill Down Dialog Title setting not working correctly on report viewer. Drill down dialog title does not match when drilling from the Tiles View. Expected: \'RV - DrillDownDialogTitle\' but Getting: " + drillReportDialog.GetTitle());
                drillReportDialog.Close();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(), $"Fail: Drill down dialog does not get closed after clicking on the cross icon.");

                // The helper switches the page viewer to Calendar for the last drill.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Calendar, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CalendarView.IsViewLoaded(), "Report Viewer not loaded with Calendar View");
                reportViewerPart.WaitUntilSpinnerGone();

                // The current date cell is clicked, so the result depends on the run date, as in
                // the dialog path.
                reportViewerPart.ReportViewer.CalendarView.ClickOnCurrentDate(); //Here we are trying to drill down the report.
                drillReportDialog = new DrillReportDialog(homePage, "RV - DrillDownDialogTitle"); //Drill Down Dialog
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogDisplayed(), $"Fail: Drill down dialog does not displayed when drill down from the Calendar View.");
                drillReportDialog.WaitUntilSpinnerGone();

                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded on Drill down Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                // Both titles are checked for the Calendar drill from the page.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.GetTitle().Equals("RV - DrillDownDialogTitle"), "Fail: Override Drill Down Dialog Title setting not working correctly on report viewer. Drill down dialog title does not match when drilling from the Calendar View. Expected: \'RV - DrillDownDialogTitle\' but Getting: " + drillReportDialog.GetTitle());
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle == "RV - DrillDownReportTitle", $"Fail: Override Drill Down Report Title setting not working correctly on report viewer. Drill down Report title does not match when drilling from the Calendar View. Expected: \'RV - DrillDownReportTitle\' but Getting: " + drillReportDialog.ReportViewerPart.ReportHeader.ReportHeaderTitle);
                drillReportDialog.Close();
                // Confirming the close ends the test with no drill dialog left open.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(), $"Fail: Drill down dialog does not get closed after clicking on the cross icon.");
            });
        }


        /// <summary>
        /// Checks a computed "Flow Inline Field" column. Its values are expected to track Account
        /// Id in a drill-down dialog, both before and after a refresh.
        /// </summary>
        [Test]
        public void FlowInlineFieldTest()
        {
            // The page name is used both to open the page and in the load failure messages.
            string reportViewerPageName = "FlowInlineFieldPage";
            // The ID is used twice: once for the first lookup, and again to fetch the component
            // after the Tiles view is loaded.
            string reportViewerComponentId = "8aff64ed-62d4-450b-ab5a-7ff2999072cc";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, reportViewerPageName);
                // Passes a four-second TimeSpan to the spinner wait, where the other test passes
                // null.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerComponentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{reportViewerPageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // The same two-column list is asserted three times: on the page grid, on the drill
                // dialog grid, and on that grid after a refresh.
                string[] columnNames = new string[] { "Account Id", "Flow Inline Field" };
                reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(columnNames,
                    "Fail : RVSP : Grid view Column names from loaded report viewer is not matching with expected values");


                ////Switching to Tiles view
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);
                // After LoadView the component is looked up again by the same ID. The following
                // calls use this fresh instance, not the one fetched before the switch.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(reportViewerComponentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Tiles; // Switching to Tiles view
                // Waits on the viewer's spinner before the load checks, so the Tiles view has
                // finished rendering.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{reportViewerPageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TilesView.IsViewLoaded(), "Report View not loaded with Tiles View");

                // Clicking the first tile opens the drill dialog whose title is "Data".
                reportViewerPart.ReportViewer.TilesView.ClickOnTileByIndex(0);

                // The dialog is found by the title "Data". Unlike the other test, this one does
                // not assert IsDialogDisplayed before using the dialog's viewer.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drilldown Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View as it is default view mode");
                // The drill dialog must show the same two columns as the page grid.
                drillReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(columnNames, "Fail : On drill down report dialog actual column does not match with the actual column");

                // The string holds the header of the column under test. It is passed as the first
                // argument of the value check below.
                string expectedValueForInvalidDataField = "Flow Inline Field";
                // The Account Id values are captured once, here. They serve as the expected values
                // for both the first check and the check after the refresh.
                string[] cellValues = drillReportDialog.ReportViewerPart.GridView.GetCellValuesByColumnName("Account Id");
                // Going by the failure message, the Flow Inline Field column must hold the same
                // values as Account Id. The call compares them as a set, with the set flag on and
                // the exact-equality flag off. For example, Account Id values {A, B} pass if the
                // column shows {B, A}.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(expectedValueForInvalidDataField, 1, cellValues, isVerifyExpectedValuesEqual: false, isVerifyExpectedValuesEqualAsSet: true),
                    $"Fail: Calculated column data field - FlowInlineField not working correctly." +
                    $"Value on the AccountId and flowInlineField column does not match on drill down report dialog.");


                // Refresh is reached through the configuration icon of the dialog's header. The
                // dialog stays open, so the same dialog model is reused.
                drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // Grid mode is set again after the refresh, before the grid is read a second time.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");
                // The column headers must survive the refresh unchanged.
                drillReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(columnNames, "Fail : On drill down report dialog actual column does not match with the actual column after refreshing the drill down report");
                // The Account Id values read before the refresh are reused here. The computed
                // column must therefore still match the values shown before the refresh.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(expectedValueForInvalidDataField, 1, cellValues, isVerifyExpectedValuesEqual: false, isVerifyExpectedValuesEqualAsSet: true),
                    $"Fail: Calculated column data field - FlowInlineField not working correctly." +
                    $"Value on the AccountId and flowInlineField column does not match on drill down report dialog after refreshing drill down report dialog.");
                });
        }
    }
}
