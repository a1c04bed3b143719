/*
 * UI tests, run through WebTestRunner with a Selenium driver, that open a report viewer on a
 * portal page and switch it between view modes through the report header. They drill down from a
 * Tiles or Matrix view into a drill dialog, then check that dialog in other modes. Each test
 * builds page models (HomePage, ReportViewerPart, RunReportDialog, DrillReportDialog) over the
 * live page and rebuilds the report model after each header view change. It then sets
 * ReportViewMode on the model so the assertions use the matching view accessor. The view-changing
 * steps sit in try/finally, so CheckReportHeaderDialogAndReset runs whether the steps pass or an
 * assertion throws.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport {
    [TestFixture]
    internal partial class DrilldownReportTest : BaseUnitTest {
        /// <summary>
        /// Folder id passed to every HomePage constructor in this file; each page is addressed by
        /// this folder plus a page name.
        /// </summary>
        private const string FOLDER_ID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
        /// <summary>
        /// Page name used by the two tests that open the report from a grid list;
        /// LoadDifferentViewOnRVSPTest opens "BasicTestPage" instead.
        /// </summary>
        private const string GRID_VIEW_LIST_PAGE = "List";

        /// <summary>
        /// Runs the report in a dialog and drills from a tile and then from a matrix cell. It
        /// checks the drill grid's column names and its Email Address values against account data
        /// read through the service layer.
        /// </summary>
        [Test]
        public void DrillOnReportTest() {
            string pageName = "BasicTestPage";
            WebTestRunner.RunTest((driver) => {
                // The expected emails come from AccountService for the current user context,
                // before any browser step, rather than from a fixed list.
                var accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                string[] accountIds = accounts.Select(t => t.EmailAddress).ToArray();

                //Load basic test page
                HomePage homePage = new HomePage(driver, FOLDER_ID, GRID_VIEW_LIST_PAGE);
                // Waits for the portal spinner to clear so GetComponentByID looks for the
                // component on a rendered page.
                homePage.WaitForPortalSpinner();
                ReportViewerPart rvsp = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                //change default view to grid
                rvsp.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                string reportName = "BasicTestReport";
                //Reset report
                rvsp.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                // The Run Report row action shows a spinner; waiting it out before building
                // RunReportDialog lets the dialog model attach to the loaded report.
                homePage.WaitUntilSpinnerGone();

                // The dialog model is found by the report name, the same name used to pick the
                // grid row above.
                RunReportDialog reportViewerPart = new RunReportDialog(homePage, reportName);
                
                // The mode set on the model decides which view the Grid assertions below address,
                // so it has to match what the dialog shows.
                reportViewerPart.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.IsReportViewerPartLoaded(), "'BasicTestPage' page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                // The try starts only after the dialog is verified, so the finally always has a
                // loaded dialog to reset. It resets whichever RunReportDialog the variable holds
                // last, which is the one rebuilt after the latest view switch.
                try {
                    //switch to Tiles View
                    reportViewerPart.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);

                    //reload the localized report content
                    reportViewerPart = new RunReportDialog(homePage, reportName);

                    // After LoadView the dialog is rebuilt just above, and the new model is told
                    // to expect Tiles before TilesView is queried.
                    reportViewerPart.ReportViewerPart.ReportViewMode = ReportViewMode.Tiles;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.TilesView.IsViewLoaded(), "Report View not loaded with Tiles View");
                    //Drill down

                    //select 1st tile, this will show Drilldown dialog
                    reportViewerPart.ReportViewerPart.TilesView.ClickOnTileByIndex(0);

                    // Clicking tile 0 opens a drill dialog that the model finds by its title
                    // "Data". The model is set to Grid because that is the mode the drill dialog
                    // is checked in.
                    DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Data");
                    
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Basic Test Report Page not loaded");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                    //verify columns
                    string[] columnNames = { "Account Id", "Email Address", "Account Type", "Created On Date" };
                    // Column order matters: index 1 in columnNames is "Email Address", which is
                    // why the value check below passes column index 1.
                    drillReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(columnNames, "Fail : Drilldown : Grid view Column names from loaded report viewer is not matching with expected values");

                    //verify 2nd column's data
                    accountIds = accountIds.OrderBy(x => x).ToArray();
                    // accountIds is sorted ascending with the default string comparer just above,
                    // e.g. {"b@x", "a@x"} becomes {"a@x", "b@x"}, then compared with column index
                    // 1 of the drill grid.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Email Address", 1, accountIds), "Fail : Drilldown : 'Email Address' Column data values not matching with expected values");
                    // Closes the tile drill dialog before the run-report dialog's header is used
                    // to switch to Matrix.
                    drillReportDialog.Close();

                    //switch to Matrix view
                    reportViewerPart.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);

                    // Rebuilt again after the Matrix load, as after the Tiles load; from here on
                    // the finally block resets this newest instance.
                    reportViewerPart = new RunReportDialog(homePage, reportName);
                    reportViewerPart.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.MatrixView.IsViewLoaded(), "Report View not loaded with Matrix View");

                    //Drill down
                    reportViewerPart.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("Person", "ADMINISTRATOR ACCOUNT");
                    // The matrix cell click is followed by a spinner wait, which the tile click
                    // path above does not have, before the drill dialog is looked up.
                    homePage.WaitUntilSpinnerGone();

                    // The drill dialog title joins the clicked row and column names with " x " and
                    // ends in "data", so a different cell needs a matching title here.
                    drillReportDialog = new DrillReportDialog(homePage, "Person x ADMINISTRATOR ACCOUNT data");
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    drillReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(columnNames, "Fail : Drilldown : Grid view Column names from loaded report viewer is not matching with expected values");
                    var values = new string[] { "admin@portal.example" };
                    // The expectation lists one email for this single row-and-column cell, checked
                    // in the same Email Address column index as the tile drill.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Email Address", 1, values), "Fail : Drilldown : 'Email Address' Column data values not matching with expected values");
                } finally {
                    // This runs on the last RunReportDialog assigned, not on the drill dialog,
                    // which is not closed on this path.
                    reportViewerPart.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Works on a report viewer placed directly on BasicTestPage rather than in a run-report
        /// dialog. It drills from a tile and cycles the drill dialog through Text, Blurb and Cells.
        /// </summary>
        [Test]
        public void LoadDifferentViewOnRVSPTest() {
            string pageName = "BasicTestPage";
            string componentId = "38408125-b2f4-42c9-b87a-044635f82576";

            WebTestRunner.RunTest((driver) => {
                // Here pageName is both the page that is opened and the name used in the
                // load-failure message.
                HomePage homePage = new HomePage(driver, FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();

                // The component id is kept in a local because the viewer is looked up twice: once
                // here and again after the Tiles load.
                ReportViewerPart rvsp = homePage.GetComponentByID<ReportViewerPart>(componentId);

                //change default view to grid
                rvsp.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // rvsp is reassigned inside the try, so the finally resets either this first
                // lookup or the one made after the Tiles load, depending on how far the steps got.
                try {
                    //switch to Tiles View
                    rvsp.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);

                    //reload the localized rvsp
                    rvsp = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    rvsp.ReportViewer.ReportViewMode = ReportViewMode.Tiles;

                    FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvsp.ReportViewer.TilesView.IsViewLoaded(), "Report View not loaded with Tiles View");

                    //Drill down
                    //select 1st tile, this will show Drilldown dialog
                    rvsp.ReportViewer.TilesView.ClickOnTileByIndex(0);

                    // Tile 0's drill dialog is again found by the title "Data" and checked in Grid
                    // before any view change.
                    DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Data");

                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : RVSP : Drill Down dialog is not loaded with GriD View as it is default view mode");

                    //switch to Text View
                    var changeViewDialog = drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // Text is loaded through the dialog returned by ClickOnConfigurationIcon,
                    // while Blurb and Cells below call LoadView on the header directly. The drill
                    // dialog model is kept across these switches and only its mode is changed.
                    changeViewDialog.LoadView(ReportViewMode.Text);

                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Fail : RVSP : Drill Down dialog is not loaded with TextView after switching view to it");

                    //switch to RichText view
                    drillReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);

                    // The mode must follow each LoadView so that the BlurbView accessor is the one
                    // asserted on.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail : RVSP : Drill Down dialog is not loaded with RichText View after switching view to it");

                    //switch to Column Layout View
                    drillReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Cells);

                    // Last switch of the cycle; the mode change lets CellView be checked.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.CellView.IsViewLoaded(), "Fail : RVSP : Drill Down dialog is not loaded with Layout View after switching view to it");
                } finally {
                    // Resets the page's own viewer, not the drill dialog, using the rvsp found
                    // after the Tiles load once that lookup has run.
                    rvsp.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Same view cycle as LoadDifferentViewOnRVSPTest, but the drill starts from a report
        /// opened in RunReportDialog from the list page.
        /// </summary>
        [Test]
        public void LoadDifferentViewOnReportTest() {
            string pageName = "BasicTestPage";

            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, FOLDER_ID, GRID_VIEW_LIST_PAGE);
                // Unlike the other tests, the portal spinner wait here is given an explicit
                // five-second TimeSpan.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart rvsp = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                //change default view to grid
                rvsp.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                string reportName = "BasicTestReport";

                //Reset report
                rvsp.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                homePage.WaitUntilSpinnerGone();

                // Built only after the spinner wait so the model attaches to the opened report,
                // then checked in Grid before the try begins.
                RunReportDialog reportViewerPart = new RunReportDialog(homePage, reportName);
                reportViewerPart.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.IsReportViewerPartLoaded(), "'BasicTestPage' page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                // As in DrillOnReportTest, the finally resets whichever RunReportDialog instance
                // was assigned last.
                try {
                    //switch to Tiles View
                    reportViewerPart.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);

                    //reload the localized report content
                    reportViewerPart = new RunReportDialog(homePage, reportName);

                    reportViewerPart.ReportViewerPart.ReportViewMode = ReportViewMode.Tiles;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewerPart.TilesView.IsViewLoaded(), "Report View not loaded with Tiles View");

                    //Drill down
                    //select 1st tile, this will show Drilldown dialog
                    reportViewerPart.ReportViewerPart.TilesView.ClickOnTileByIndex(0);

                    // The tile drill dialog is looked up by the title "Data", the same title as in
                    // the other two tests.
                    DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Data");

                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Basic Test Report Page not loaded in drill down");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Report : Drill Down dialog is not loaded with GridView as GridView is default mode");

                    //switch to Text View
                    var changeViewDialog = drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // Text goes through the configuration dialog; the later switches call LoadView
                    // on the drill dialog's header without rebuilding the model.
                    changeViewDialog.LoadView(ReportViewMode.Text);

                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Fail : Report : Drill Down dialog is not loaded with TextView after switching view to text view");

                    //switch to RichText view
                    drillReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);

                    // The model's mode is updated after each LoadView so that the view accessor
                    // asserted next matches the loaded view.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail : Report : Drill Down dialog is not loaded with RichText after switching view to rich text view");

                    //switch to Column Layout View
                    drillReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Cells);

                    // Cells is the final mode; the dialog is left in it, and only the run-report
                    // header is reset in the finally.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.CellView.IsViewLoaded(), "Fail : Report : Drill Down dialog is not loaded with Layout View after switching view to layout view");
                } finally {
                    // switch to default view mode - Grid View, also re-attaching with all report page objects
                    reportViewerPart.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
