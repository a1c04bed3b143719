/*
 * Two Selenium UI tests for the report viewer part, run through WebTestRunner.RunTest with a
 * RemoteWebDriver. WrongValueSearchTest searches with a term that should match nothing and checks
 * that the Grid, Text, Blurb and Cells views show the no-data message. It then clears the search
 * and checks that the views list every account ID again. Its finally block puts the part back in
 * Grid view and resets the header. DefaultViewTest walks several report parts on two pages and
 * sets a different view mode for each one. For each part it asserts that the view loaded, and for
 * some it checks the data against accounts ordered by email. Expected values always come from
 * AccountService for the current user context, not from the page.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
    
        /// <summary>
        /// The search runs on the Grid view. The Text, Blurb and Cells views are then checked while
        /// the search is still applied, and after clearing it the Cells, Text, Grid and Blurb views
        /// are checked.
        /// </summary>
        [Test]
        public void WrongValueSearchTest()
        {
            // The folder ID and page name together tell HomePage which portal page to open.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "SearchTestPage";
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Fetches all accounts visible to the current user, so the expected rows match
                // whatever data the environment holds.
                var accountArray = AccountService.Instance.GetAll(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent());

                // Expected rows are the account IDs sorted ascending by string, for example
                // "B2","A1","C3" becomes "A1","B2","C3". The view checks after the search is
                // cleared compare against this array.
                string[] accountList = accountArray.Select(t => t.AccountID).OrderBy(x => x).ToArray();

                HomePage page = new HomePage(driver, folderID, pageName);
                page.WaitForPortalSpinner();

                // This GUID selects the report viewer component on the page, and the finally block
                // uses it again to get a fresh reference after the reset.
                var reportViewerPart = page.GetComponentByID<ReportViewerPart>("4192a958-3e1d-4929-8b61-6c571a488800");

                // Sets the page model's mode to Grid so the GridView accessor is the one checked,
                // since Grid is the view the checks start from.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //* Verify that Grid View is Loaded 
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with GridView");

                //* Report Header Verification
                var reportHeader = reportViewerPart.ReportViewer.ReportHeader;
                // Every later step drives the header, so the test stops here if the header never
                // rendered.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderLoaded(), "Fail : Report header is not loaded");
                // try/finally ensures the view and header settings are restored even when an
                // assertion inside fails, so later tests on the same page start from Grid.
                try
                {
                    // Perform Search with WorngValue in header
                    reportViewerPart.ReportViewer.ReportHeader.SearchAndEnter("WorngValue");
                    // Column caption that the Grid check at the end of the try block looks up.
                    string accountIdRow = "Account Id";

                    // The search term should match no account, so the grid must show its no-data
                    // message within the wait passed as 5.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail : RVSP : No data Message is not displayed when search operation is performed with wrong value on GridView");
                    
                    // Mode : "Text"
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    // The configuration icon is clicked once before this first switch. The Blurb
                    // and Cells switches that follow do not click it again.
                    reportHeader.LoadView(global::JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Text);
                    // Each LoadView call is paired with setting ReportViewMode, which keeps the
                    // page model's mode in step with the view the header just loaded.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    // Wait Until View Is Loaded
                    reportViewerPart.WaitUntilSpinnerGone();
                    // The view must finish loading first, or the no-data check below could read
                    // the previous view's content.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), "Fail : Report data not loaded with 'Text View' after clicking Text View Button");
                    // The search term still applies after switching views, so Text view must also
                    // show no data.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.HasNoDataWithWait(5), "Fail : RVSP : No data Message is not displayed when search operation is performed with wrong value on TextView");

                    // Mode : "Blurb"
                    reportHeader.LoadView(global::JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Blurb);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    // Wait Until View Is Loaded
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Same pattern as Text view: confirm Blurb loaded, then confirm the search
                    // still yields no rows.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report data not loaded with 'Rich Text View' after clicking Rich Text View Button");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.HasNoDataWithWait(5), "Fail : RVSP : No data Message is not displayed when search operation is performed with wrong value on RichText View");


                    // Cells is the last view checked under the search, so the search is cleared
                    // while Cells is showing and the first post-clear check is on Cells.
                    reportHeader.LoadView(global::JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Cells);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    // Wait Until View Is Loaded
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail : Report data not loaded with 'Rich Text View' after clicking Rich Text View Button");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.HasNoDataWithWait(5), "Fail : RVSP : No data Message is not displayed when search operation is performed with wrong value on LayoutView");
                                  

                    // Clear the Search Operation
                    reportViewerPart.ReportViewer.ReportHeader.ClearSearch();
                    // Clearing reloads the data, so the wait keeps the row check from reading the
                    // stale empty result.
                    reportViewerPart.WaitUntilSpinnerGone();

                    // After clearing, Cells view should list every account ID from the sorted list
                    // built at the start.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.HasExpectedRowsValue(accountList), "Fail : Layout Based view don't have expected row values after clear search operation performed");

                    // The icon is clicked again before the second round of view switches, just as
                    // before the first round.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    // Mode : "Text"
                    reportHeader.LoadView(global::JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Text);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    // Wait Until View Is Loaded
                    reportViewerPart.WaitUntilSpinnerGone();
                    // AssertExpectedRowValues carries its own failure message instead of returning
                    // a bool to FrameworkUnitTestAssertion.Assert.
                    reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(accountList, "Fail: Text view don't have expected row values after clear search operation performed");


                    reportHeader.LoadView(global::JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Wait Until View Is Loaded
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Negated check: it passes only when the grid is not showing the no-data
                    // message after the clear.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail : RVSP : Some data is expected in grid view but it is showing no data message");
                    // Compares the "Account Id" column at index 0 with the sorted account IDs.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(accountIdRow, 0, accountList, false), "Fail : RVSP : '" + accountIdRow + "' don't have expected row values after search operation performed");

                    // Mode : "Blurb"
                    reportHeader.LoadView(global::JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Blurb);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    // Wait Until View Is Loaded
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Blurb view is checked last with the same sorted account ID list.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.HasExpectedRowsValue(accountList), "Fail : Rich Text view don't have expected row values after clear search operation performed");
                }
                finally
                {
                    // Cleanup: return to Grid view whatever view the try block stopped in.
                    reportHeader.LoadView(global::JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Wait Until View Is Loaded
                    reportViewerPart.WaitUntilSpinnerGone();

                    // Resets the header dialog settings, then fetches the part again so later
                    // steps do not use the reference taken before the reset.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart = page.GetComponentByID<ReportViewerPart>("4192a958-3e1d-4929-8b61-6c571a488800");

                    // The fresh reference starts with its mode set to Grid again.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Each part is fetched by its GUID and given a different view mode: Tiles, Text, Blurb and
        /// Cells on the first page, then Matrix, Charts, Calendar and Grid on the second. The
        /// failure messages treat each of these as the part's default view.
        /// </summary>
        [Test]
        public void DefaultViewTest()
        {
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageNameOne = "DefaultViewTestPageOne";
            // The second page holds the Matrix, Chart, Calendar and Grid parts.
            string pageNameTwo= "DefaultViewTestPageTwo";
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var page = new HomePage(driver, folderID, pageNameOne);
                // Waits for the portal spinner with a 5 second timeout before any component
                // lookup.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = page.GetComponentByID<ReportViewerPart>("306fa150-129b-4db8-83ba-7a27f1cb7ba7");
                // One account fetch serves every expected-value array in this test.
                var accountArray = AccountService.Instance.GetAll(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent());

                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                //Verify Part Is Loaded 
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //Verify That Tiles View is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TilesView.IsViewLoaded(), "Fail : Report data not loaded with TilesView");
            
                // Verify Data inside Drill Dialog after clicking on Tile
                reportViewerPart.ReportViewer.TilesView.ClickOnTileByIndex(0);
                // Clicking the first tile opens a drill dialog, and its own report viewer part is
                // switched to Grid for the data check.
                var accountEmailActorTileDrillDialog = new DrillReportDialog(page, "Data");
                accountEmailActorTileDrillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                accountEmailActorTileDrillDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // Account IDs ordered by email address. For example, A1 with z@x and B2 with a@x
                // give "B2","A1".
                string[] accountEmailListOne = accountArray.OrderBy(x => x.EmailAddress).Select(t => t.AccountID).ToArray();
                // Compares column "Account Id" at index 0 of the drill grid with the email-ordered
                // IDs.
                accountEmailActorTileDrillDialog.ReportViewerPart.GridView.AssertColumnValues("Account Id",0, accountEmailListOne,"Fail: Data inside Tiles View Does not Match, when Tiles view loaded as default view.");

                // The dialog is closed before the next part is looked up on the page.
                accountEmailActorTileDrillDialog.Close();
                // Each later part on the page follows the same steps: wait for its spinner, set
                // the mode, assert the part and view loaded.
                reportViewerPart = page.GetComponentByID<ReportViewerPart>("7343b2a0-1106-4188-880c-5c715b537d5d");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // Verify that Part is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //Verify Text View is loaded 
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), "Fail : Report data not loaded with 'Text View'");
                //Verify Data inside Account Id Field
                string[] accountEmail = accountArray.OrderBy(x => x.EmailAddress).Select(t => t.AccountID).ToArray();
                // Text view rows should be the account IDs in email order.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.HasExpectedRowsValue(accountEmail), "Fail : Data inside Text View Does not Match, when Text view loaded as default view.");

                reportViewerPart = page.GetComponentByID<ReportViewerPart>("cf5b7c75-e204-4424-9557-756dd96378f6");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                // Verify that Part is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //Verify Rich Text View is loaded 
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report data not loaded with 'Rich Text View'");
                //Verify Data inside Account Id Field
                string[] accountEmailOne = accountArray.OrderBy(x => x.EmailAddress).Select(t => string.Format("This is Account ID : {0}", t.AccountID)).ToArray();
                // Blurb rows wrap each ID in a sentence. For example, account A1 is expected as
                // "This is Account ID : A1", in email order.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.HasExpectedRowsValue(accountEmailOne), "Fail : Data inside rich text View Does not Match, when rich text view loaded as default view..");

                reportViewerPart = page.GetComponentByID<ReportViewerPart>("d7e7776f-5d9c-4f51-b0d8-47c6e57c6eb7");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                // Verify that Part is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //Verify Layout Based View is loaded 
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail : Report data not loaded with 'Layout Based View'");
                //Verify Data inside Account Id and Account Email Fields
                string[] accountEmailTwo = accountArray.OrderBy(x => x.EmailAddress).Select(t => string.Format("{0}\r\n{1}", t.AccountID, t.EmailAddress)).ToArray();
                // Each expected cell holds the ID and the email on two lines joined by CRLF, for
                // example "A1\r\na@x".
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.HasExpectedRowsValue(accountEmailTwo), "Fail : Data inside cell View Does not Match,  when cell view loaded as default view.");

                // Reassigns page to the second page, and all lookups after this use the new page.
                page = new HomePage(driver, folderID, pageNameTwo);
                // Same 5 second spinner wait as for the first page.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                reportViewerPart = page.GetComponentByID<ReportViewerPart>("687202ee-bf19-47f3-a447-96726f3e7d20");
                // Here the mode is set before the spinner wait, which is the reverse of the order
                // used for the other parts.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                //Verify Part Is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //Verify Matrix View Is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report data not loaded with Matrix View");
                //Verify Data inside MatrixView
                var accountOne = accountArray.OrderBy(x => x.EmailAddress).Select(t => t.AccountID).First();
                // Only the first account ID in email order is checked against the matrix data.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsDataMatching(accountOne), "Fail :Data inside MatrixView Does not Match, when MatrixView view loaded as default view.");

                reportViewerPart = page.GetComponentByID<ReportViewerPart>("a7635bec-74ff-4b92-a4b0-e2ddb522767b");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // The chart part is checked only for loading, with no data comparison.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                //Verify Chart View Is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.IsViewLoaded(), "Fail : Report data not loaded with 'Chart View'");

                reportViewerPart = page.GetComponentByID<ReportViewerPart>("91e05ce7-8356-4de7-9a45-96b5bbdbf0f0");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // The calendar part is checked for part and view loading only.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                // Verify that Part is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //Verify Calendar View is loaded 
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report data not loaded with 'Calendar View'");

                reportViewerPart = page.GetComponentByID<ReportViewerPart>("b2a2ce0c-a40e-4f72-9e6c-50213fe11294");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // The last part is checked in Grid view, again for loading only.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Verify that Part is Loaded
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");
                //Verify Grid View is loaded 
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with 'Grid View'");
            });
        }
    }
}
