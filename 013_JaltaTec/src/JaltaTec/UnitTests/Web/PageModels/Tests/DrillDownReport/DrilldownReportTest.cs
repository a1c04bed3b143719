/*
 * UI tests that drive a report viewer component on a portal page through Selenium page models.
 * Each test switches the viewer to Tiles, clicks the first tile to open a drill-down dialog, and
 * checks that dialog's contents against accounts read from AccountService at run time. Each page
 * model has ReportViewMode set whenever the browser view changes, so that later calls address the
 * view actually shown. Two tests run their UI steps inside try/finally so the viewer's header
 * configuration is reset even when an assertion fails. The third test also drills from a matrix
 * cell and follows a context-menu action to another page.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [TestFixture]
    partial class DrilldownReportTest: BaseUnitTest
    {
        /// <summary>
        /// Searches for "Guest" in the drill dialog and checks that only GUEST ACCOUNT shows in the
        /// Grid, Text, Blurb and Cells views. It then clears the search and checks that every
        /// account id shows in each view, and that the search box can still be opened after the
        /// header dialog is toggled closed.
        /// </summary>
        [Test]
        public void SearchTest()
        {
            // The folder and page name locate the test page, and the component id picks the report
            // viewer on that page that holds the tiles.
            string folderID = FOLDER_ID;
            string pageName = "SearchTestPage";
            string componentId = "4192a958-3e1d-4929-8b61-6c571a488800";

            // RunTest supplies the WebDriver, and every step and assertion of the test runs inside
            // this callback.
            WebTestRunner.RunTest(driver => {
                HomePage homePage = new HomePage(driver, folderID, pageName);

                // These accounts supply the full list expected after the search is cleared, so the
                // checks assume the report lists every account the service returns.
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());

                // The viewer is marked as Grid before the configuration icon is clicked, so that
                // the header actions work against the layout currently on screen.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Everything after the first view change is inside try, so the finally block can
                // reset the header configuration whichever assertion throws.
                try
                {
                    // The configuration icon opens the header dialog, and the chained LoadView
                    // picks Tiles from it.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon()
                     .LoadView(ReportViewMode.Tiles);
                    // The component is looked up again after the spinner clears, so the model
                    // reads the viewer as it was rendered after the view reload.
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                    // The page-loaded check comes before the Tiles check, so a failure names the
                    // page when the whole viewer is missing.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TilesView.IsViewLoaded(),
                      "Report View not loaded with Tiles View");

                    // Clicking the first tile opens the drill-down dialog. The dialog model is
                    // located by the title "Data" and has its own viewer part, separate from
                    // reportViewerPart.
                    reportViewerPart.ReportViewer.TilesView.ClickOnTileByIndex(0);
                    DrillReportDialog drillDownReport = new DrillReportDialog((BasePage)homePage,
                      "Data");
                    // The drill dialog opens in Grid, which the grid filter search below needs.
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // The search term should match only one account, so the expected row list
                    // below holds a single id.
                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnGridFilter().Search("Guest");
                    string accountIdColumnName = "Account Id";
                    string[] expectedAccountIds = new string[] { "GUEST ACCOUNT" };
                    // The ids are sorted because the final grid check uses exactOrder: true.
                    // OrderBy uses the default string comparer, so the report must sort the same
                    // way.
                    string[] accountIds = accounts.Select(t => t.AccountID).ToArray();
                    accountIds = accountIds.OrderBy(x => x).ToArray();
                    // Column index 0 is Account Id. With only one expected value, the order check
                    // here only confirms that the single row is the match.
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(accountIdColumnName, 0, expectedAccountIds, trim: false, exactOrder: true),
                      "Fail : DrillDown : '" + accountIdColumnName + "' don't have expected row values after search operation performed");

                    //Loading TextView and asserting the search performed
                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                      .LoadView(ReportViewMode.Text);
                    // Setting Text mode after LoadView lets TextView and the spinner wait target
                    // the text layout.
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.TextView.IsViewLoaded(),
                      "Fail : DrillDown : Report data not loaded with 'Text View' after clicking Text View Button");
                    // AssertExpectedRowValues throws with the given message instead of returning a
                    // bool, so it is not wrapped in an Assert call.
                    drillDownReport.ReportViewerPart.TextView.AssertExpectedRowValues(expectedAccountIds, "Fail : DrillDown : Text view don't have expected row values after search operation performed");

                    //Loading BlurbView and asserting the search performed
                    drillDownReport.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    // Here LoadView is called on the header with no icon click first, unlike the
                    // Text step above.
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.BlurbView.IsViewLoaded(),
                      "Fail : DrillDown : Report data not loaded with 'Blurb View' after clicking Blurb View Button");
                    drillDownReport.ReportViewerPart.BlurbView.AssertExpectedRowValues(expectedAccountIds, "Fail : DrillDown : Blurb view don't have expected row values after search operation performed");

                    //Loading Cell view and asserting the search performed
                    drillDownReport.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Cells);
                    // The Cells step repeats the load, wait and row check pattern, still under the
                    // "Guest" search.
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.CellView.IsViewLoaded(),
                      "Fail : DrillDown : Report data not loaded with 'LayoutBased View' after clicking Cell View Button");
                    drillDownReport.ReportViewerPart.CellView.AssertExpectedRowValues(expectedAccountIds, "Fail : DrillDown : LayoutBased View don't have expected row values after search operation performed");

                    //Clearing search and asserting all the record for all the view
                    drillDownReport.ReportViewerPart.ReportHeader.ClearSearch();
                    // After ClearSearch the view stays in Cells, so the full sorted id list is
                    // checked there before any view change.
                    drillDownReport.ReportViewerPart.CellView.AssertExpectedRowValues(accountIds, "Fail : DrillDown : LayoutBased view don't have expected row values after clear search operation performed");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                      .LoadView(ReportViewMode.Text);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    // The full list must also appear in Text view, which shows the cleared search
                    // holds across a view reload.
                    drillDownReport.ReportViewerPart.TextView.AssertExpectedRowValues(accountIds, "Fail : DrillDown : TextList view don't have expected row values after clear search operation performed");

                    //Clearing search and asserting search filter box is not hiding when performed view intent
                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // Clicking the icon here toggles the header dialog. Passing false asks whether
                    // it is no longer displayed, and the wait allows for the closing animation or
                    // delay.
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnSeachIcon();
                    // The search box must reopen on demand after a view change, and this is
                    // checked in each of the three non-grid views in turn.
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.ReportHeader.IsSearchBoxDisplayed(), "Fail: Search Box is not displayed on the TextList View after clicking on the Search icon");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Blurb);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    // Blurb is loaded through the icon again, because the header dialog was closed
                    // at the step above.
                    drillDownReport.ReportViewerPart.BlurbView.AssertExpectedRowValues(accountIds, "Fail : DrillDown : RichText view don't have expected row values after clear search operation performed");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnSeachIcon();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.ReportHeader.IsSearchBoxDisplayed(), "Fail: Search Box is not displayed on the RichText View after clicking on the Search icon");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Cells);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.CellView.IsViewLoaded(),
                      "Fail : DrillDown : Report data not loaded with 'LayoutBased View' after clicking Cell View Button");
                    // The Cells check is repeated after reloading, with the full list, before the
                    // search-box toggle for this view.
                    drillDownReport.ReportViewerPart.CellView.AssertExpectedRowValues(accountIds, "Fail : DrillDown : LayoutBased View don't have expected row values clear search operation performed");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnSeachIcon();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.ReportHeader.IsSearchBoxDisplayed(), "Fail: Search Box is not displayed on the LayoutBased View after clicking on the Search icon");

                    //Loading GridView and asserting all the record for all the view
                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                      .LoadView(ReportViewMode.Grid);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    // The test ends back in Grid with the full sorted list in exact order. This
                    // checks that clearing the search restored every row in sorted sequence.
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(accountIdColumnName, 0, accountIds, trim: false, exactOrder: true),
                      "Fail : DrillDown : '" + accountIdColumnName + "' don't have expected row values after clear search operation performed");
                }
                finally
                {
                    // The reset runs on the top-level viewer held in reportViewerPart, not on the
                    // drill dialog. If a failure happens before the lookup after the Tiles load,
                    // this is still the first instance fetched.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Searches with a value that matches no account and expects the no-data message in the
        /// Grid, Text, Blurb and Cells views. It then clears the search and expects all account ids
        /// in Cells, Text, Blurb and Grid.
        /// </summary>
        [Test]
        public void WrongValueSearchTest()
        {
            string folderID = FOLDER_ID;
            string pageName = "SearchTestPage";
            string componentId = "4192a958-3e1d-4929-8b61-6c571a488800";

            WebTestRunner.RunTest(driver =>
            {
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // The ids are sorted in one chain here, and this is the only expected list in the
                // test, used once the search is cleared.
                string[] accountIds = accounts.Select(t => t.AccountID).OrderBy(t => t).ToArray();
                HomePage homePage = new HomePage(driver, folderID, pageName);

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                try
                {
                    // The viewer switches to Tiles and is looked up again, as in SearchTest.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TilesView.IsViewLoaded(),
                      "Report View not loaded with Tiles View");

                    reportViewerPart.ReportViewer.TilesView.ClickOnTileByIndex(0);
                    DrillReportDialog drillDownReport = new DrillReportDialog((BasePage)homePage,
                      "Data");
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // The term is meant to match nothing, so every view should report no data
                    // until ClearSearch.
                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnGridFilter().Search("wrongValue");
                    // The column name is used only in the final grid check.
                    string accountIdColumnName = "Account Id";

                    // HasNoDataWithWait returns a bool after waiting, with the argument 5 bounding
                    // that wait, so it is wrapped in an Assert with its own message.
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.GridView.HasNoDataWithWait(5), "Fail : Drilldown : No data Message is not displayed when search operation is performed with wrong value on GridView");

                    //Loading TextView and asserting the search performed
                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                      .LoadView(ReportViewMode.Text);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.TextView.IsViewLoaded(),
                      "Fail : Drilldown : Report data not loaded with 'Text View' after clicking Text View Button");
                    // Each non-grid view gets the same two checks: the view loaded, then the
                    // no-data message is shown.
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.TextView.HasNoDataWithWait(5), "Fail : Drilldown : No data Message is not displayed when search operation is performed with wrong value on TextView");

                    //Loading BlurbView and asserting the search performed
                    drillDownReport.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.BlurbView.IsViewLoaded(),
                      "Fail : Drilldown : Report data not loaded with 'Blurb View' after clicking Blurb View Button");
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.BlurbView.HasNoDataWithWait(5), "Fail : Drilldown : No data Message is not displayed when search operation is performed with wrong value on RichText View");

                    //Loading Cell view and asserting the search performed
                    drillDownReport.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Cells);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.CellView.IsViewLoaded(),
                      "Fail : Drilldown : Report data not loaded with 'Blurb View' after clicking Blurb View Button");
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.CellView.HasNoDataWithWait(5), "Fail : Drilldown : No data Message is not displayed when search operation is performed with wrong value on CellView");

                    //Clearing search and asserting all the record for all the view
                    drillDownReport.ReportViewerPart.ReportHeader.ClearSearch();
                    // Cells is still the current view when the search is cleared, so it is the
                    // first to be checked against the full list.
                    drillDownReport.ReportViewerPart.CellView.AssertExpectedRowValues(accountIds, "Fail: Drilldown : Cells view don't have expected row values after clear search operation performed", 2);

                    drillDownReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Text);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    // Text and Blurb use HasExpectedRowsValue, which returns a bool, in place of
                    // the throwing AssertExpectedRowValues used for Cells.
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.TextView.HasExpectedRowsValue(accountIds), "Fail : Drilldown : Text view don't have expected row values after clear search operation performed");

                    drillDownReport.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.BlurbView.HasExpectedRowsValue(accountIds), "Fail : Drilldown : Blurb view don't have expected row values after clear search operation performed");

                    //Loading GridView and asserting all the record for all the view
                    drillDownReport.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Grid);
                    drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillDownReport.ReportViewerPart.WaitUntilSpinnerGone();
                    // The negated no-data check runs before the column check, so an empty grid
                    // fails with its own message instead of a value mismatch.
                    FrameworkUnitTestAssertion.Assert(!drillDownReport.ReportViewerPart.GridView.HasNoDataWithWait(5), "Fail : Drilldown : Some data is expected in grid view but it is showing no data message");
                    FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(accountIdColumnName, 0, accountIds, trim: false, exactOrder: true),
                      "Fail : Drilldown : '" + accountIdColumnName + "' don't have expected row values after clear search operation performed");
                }
                finally
                {
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }

            });
        }
        /// <summary>
        /// Drills from a tile into a grid and checks its column names and email values. It then
        /// switches the viewer to Matrix and drills from a single cell, expecting one matching
        /// account. Last, it runs a context-menu action from that dialog and checks that the
        /// resulting page shows the account's home folder.
        /// </summary>
        [Test]
        public void DrillOnRVSPTest()
        {
            string pageName = "BasicTestPage";
            string componentId = "38408125-b2f4-42c9-b87a-044635f82576";
            WebTestRunner.RunTest(driver => {
                Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // The email values of all accounts are the expected contents of the Email Address
                // column. They are sorted later, before the ordered comparison.
                string[] emailColValues = accounts.Select(t => t.EmailAddress).ToArray();
                // The home folder id of the account looked up by this email is the destination
                // expected once the "Go To Home Folder" action runs.
                Account account = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), "admin@decisions.com");
                string folderId = account.HomeFolderID;
                // The page is opened from FOLDER_ID. folderId is kept only for the final folder
                // assertion.
                HomePage homePage = new HomePage(driver, FOLDER_ID, pageName);
                // This waits up to five seconds for the portal spinner before the component is
                // looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                reportViewerComponent.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);

                // The component is fetched again after the Tiles load, for the same re-render
                // reason as in the other tests.
                reportViewerComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerComponent.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                FrameworkUnitTestAssertion.Assert(reportViewerComponent.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerComponent.ReportViewer.TilesView.IsViewLoaded(),
                "Report View not loaded with Tiles View");

                reportViewerComponent.ReportViewer.TilesView.ClickOnTileByIndex(0);
                DrillReportDialog drillDownReport = new DrillReportDialog((BasePage)homePage, "Data");
                drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Both assertions target the drill dialog's viewer part, not the page component.
                FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.IsReportViewerPartLoaded(), "Basic Test Report Drill dialog loaded not loaded");
                FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.GridView.IsViewLoaded(), "Drill Down report dialog is not loaded with GridView");

                // The names are listed in the order the grid shows its columns, and index 1 below
                // relies on Email Address being second.
                string[] expectedColNames = new string[]
                {
                    "Account Id",
                    "Email Address",
                    "Account Type",
                    "Created On Date"
                };
                drillDownReport.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : Drilldown : Grid view Column names from loaded report viewer is not matching with expected values", 5);
                emailColValues = emailColValues.OrderBy(x => x).ToArray();
                // The sorted emails are compared in exact order, so the drill grid must list every
                // account sorted by email.
                FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Email Address", 1, emailColValues, trim: false, exactOrder: true),
                  "Fail : Drilldown : 'Email Address' Column data values not matching with expected values for report viewer");
                // The dialog is closed first so that the page's own viewer header can be used
                // again.
                drillDownReport.Close();
                // The Matrix load uses the component fetched after the Tiles load, and the
                // component is then fetched again for the Matrix layout.
                reportViewerComponent.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                reportViewerComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerComponent.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerComponent.ReportViewer.WaitUntilSpinnerGone(); 
                FrameworkUnitTestAssertion.Assert(reportViewerComponent.ReportViewer.IsReportViewerPartLoaded(), "Basic Test Report Drill dialog loaded not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerComponent.ReportViewer.MatrixView.IsViewLoaded(), "Drill Down report dialog is not loaded with Matrix View");
                homePage.WaitUntilSpinnerGone();

                // The cell is addressed by row label "Person" and column label "ADMINISTRATOR
                // ACCOUNT". The dialog it opens is titled from both labels, as the title in the
                // next lookup shows.
                reportViewerComponent.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Person", "ADMINISTRATOR ACCOUNT");
                homePage.WaitUntilSpinnerGone();

                drillDownReport = new DrillReportDialog((BasePage)homePage, "Person x ADMINISTRATOR ACCOUNT data");
                drillDownReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                drillDownReport.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColNames, "Fail : Drilldown : Grid view Column names from loaded report viewer is not matching with expected values", 5);
                // Only one account falls in that cell, so the expected email list has a single
                // entry.
                string[] expectedEmailValues = new string[] { "admin@decisions.com" };
                FrameworkUnitTestAssertion.Assert(drillDownReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Email Address", 1, expectedEmailValues, trim: false, exactOrder: true),
                  "Fail : Drilldown : 'Email Address' Column data values not matching with expected values for report viewer");


                // The row is passed as the string "0", the first data row of the drill grid.
                drillDownReport.ReportViewerPart.GridView.ContextClickOnRow("0");
                // The context menu model is built from the driver rather than from the dialog.
                ContextMenu contextMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Show Delete Action property is not working." +
                  " Data grid with defined data structure is expected to show Delete action on form load but Delete action is not visible");

                // This checks that the action is listed before it is clicked, with 5 passed as the
                // wait bound.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To Home Folder", 5),
                           "Action menu displayed on Inline Edit grid on form load does not contain Delete action when 'Show Delete Action' property is set to true");

                contextMenu.ClickOnAction("Go To Home Folder");
                homePage.WaitUntilSpinnerGone();
                // Running the action should close the drill dialog as well as navigate.
                FrameworkUnitTestAssertion.Assert(drillDownReport.IsDrillReportDialogClosed(), "Drill down report dialog is still visile even after clicking on the 'Go To Home Folder' action.");
                // A different report viewer, on the page reached by the action, is located by its
                // own component id. Its grid must show the folder id read from the account.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer.ReportViewer.GridView.AssertFolderId(folderId);

            });
        }

    }
}
