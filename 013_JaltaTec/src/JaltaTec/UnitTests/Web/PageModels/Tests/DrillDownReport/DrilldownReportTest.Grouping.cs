/*
 * Selenium UI tests, run under NUnit, for the drill-down dialog that opens when a matrix cell of a
 * report viewer part is clicked. Each test loads a portal page through HomePage and finds a report
 * viewer part by component ID. It switches that part to Matrix view through the header's
 * configuration icon, clicks a cell, and wraps the dialog that opens in a DrillReportDialog found
 * by its title. The first test checks that the dialog opens in the part's default drill view, that
 * searching filters it, and that the filtered row count holds across view switches. The grouping
 * tests add and remove grid column groupings inside the dialog and compare the group row texts at
 * each level.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using NUnit.Framework;
using Serilog;
using System.Data.SqlClient;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [TestFixture]
    partial class DrilldownReportTest : BaseUnitTest
    {
        #region Test Data
        #endregion
        
        #region DrillDown Tests
        /// <summary>
        /// Runs the same sequence on two components of one page: open the drill dialog, check its
        /// default view, search, then step through the other views. The first component's dialog is
        /// expected to open as a Text list and the second's as Blurb (rich text), so the assertions
        /// and view order differ between the halves.
        /// </summary>
        [Test]
        public void DefaultViewInDrillTest()
        {
            string pageName = "DefaultDrillViewPage";
            // Both component IDs live on the page named above; the first is checked for a Text
            // default drill view and the second for a Blurb default.
            string componentIdTextView = "d27c77a8-e3bd-40d4-8f4a-aef318200b5d";
            string componentIdBlurbView = "0df19eb9-072c-46c9-85cc-f73e889e401c";

            // WebTestRunner.RunTest supplies the browser driver to this lambda, and every page
            // model below is built on that driver.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, pageName);
                // The portal spinner is waited out, for up to five seconds, before any component
                // lookup so the part's elements exist when searched for.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentIdTextView);

                // The part is put in Grid mode and its spinner waited out before the header's
                // configuration icon is clicked, so the click lands on a part that has finished
                // loading.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // After LoadView the part is looked up again by the same ID, so the later steps
                // use a page model taken after the switch to Matrix rather than the one obtained
                // before it.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentIdTextView);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Matrix View");

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // Clicks the cell at row "Total" and column "All Dimension"; the page spinner must
                // clear before the dialog is looked up.
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                homePage.WaitUntilSpinnerGone();

                // The dialog is located by a title formed from the clicked row and column: row
                // "Total" and column "All Dimension" give "Total x All Dimension data".
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Total x All Dimension data");
                // The dialog's part is set to Text mode so the checks that follow go through its
                // TextView model; IsViewLoaded then confirms the dialog really opened in that
                // view.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Basic Test Report Drill dialog loaded not loaded");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Drill Down report dialog is not loaded with 'Text View' when text view is set as default view");

                // Five row values are expected, with "Noah" listed twice, so names are not unique
                // across rows; the later search for "Ethan" still expects exactly one row.
                drillReportDialog.ReportViewerPart.TextView.AssertExpectedRowValues(new string[] { "Olivia", "Ethan", "Noah", "Liam", "Noah" }, "Fail : Drilldown : Data in Default TextView is not matching with expected data for report viewer", 2);

                // A search that matches nothing must produce the no-data message, which is polled
                // with a wait value of 5 because the filtered result arrives after the spinner.
                drillReportDialog.ReportViewerPart.ReportHeader.SearchAndEnter("wrongValue");
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.TextView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown when searching invalid value on drill down dialog for default data drill view as Text List");

                // Once the search is cleared, the mode is set to Text again and the dialog must
                // still show the Text list, which shows that clearing a search returns to the
                // default drill view.
                drillReportDialog.ReportViewerPart.ReportHeader.ClearSearch();
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Searching any value on Text List view and clicking on cross icon does not dislpay the set default data drill view 'Text List'.");

                drillReportDialog.ReportViewerPart.ReportHeader.SearchAndEnter("Ethan");
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // The failure message reads NumberOfRows while it is being formatted, so a failed
                // run reports the actual count next to the expected 1.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.TextView.IsNumberOfRowsMatched(1), string.Format("Fail: Report row data count does not match after searching valid value on drill down dialog when default data drill view is set as Text List, Expected row count as: '1', but Getting: '{0}'", drillReportDialog.ReportViewerPart.TextView.NumberOfRows));

                // The Cells, Blurb and Grid steps run with the "Ethan" search still in place. The
                // Cells and Blurb checks therefore expect one row, and the Grid step only checks
                // that the view loads.
                drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Cells);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.CellView.IsViewLoaded(), "Fail : Drilldown : Report data not loaded with 'Layout Based View' after clicking Layout Based View Button on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.CellView.NumberOfRows == 1, string.Format("Fail : Row data count does not match on the Layout Based View after searching any value on Text List view and switching to Cells View on drill down report dialog, Expected row count: '1' but Getting: '{0}'", drillReportDialog.ReportViewerPart.CellView.NumberOfRows));

                drillReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail : Drilldown : Report data not loaded with 'Blurb View' after clicking Blurb View Button on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.BlurbView.NumberOfRows == 1, string.Format("Fail : Row data count does not match on the Blurb Based View after searching any value on Text List view and switching to Blurb View from Cell Views on drill down report dialog, Expected row count: '1' but Getting: '{0}'", drillReportDialog.ReportViewerPart.BlurbView.NumberOfRows));

                drillReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Grid);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drilldown : Report data not loaded with 'Grid View' after clicking Grid View Button on drill down report dialog");

                // The dialog is closed before the page is built again. The new HomePage lets the
                // second half start from a page loaded afresh rather than one carrying the first
                // component's view changes.
                drillReportDialog.Close();

                homePage = new HomePage(driver, FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // The second component goes through the same Grid to Matrix switch and the same
                // re-lookup as the first before its cell is clicked.
                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>(componentIdBlurbView);
                
                reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                reportViewerPart1.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>(componentIdBlurbView);
                reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Matrix View");

                reportViewerPart1.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                // The same "Total" and "All Dimension" cell gives the same dialog title as in the
                // first half.
                DrillReportDialog drillReportDialog1 = new DrillReportDialog(homePage, "Total x All Dimension data");
                drillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;

                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.IsReportViewerPartLoaded(), "Basic Test Report Drill dialog loaded not loaded");
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.BlurbView.IsViewLoaded(), "Drill Down report dialog is not loaded with 'Rich Text View' when rich text view is set as default view");

                // HasExpectedRowsValue returns a result that is wrapped in Assert here, whereas
                // the text view's AssertExpectedRowValues above takes the failure message itself.
                // The expected five names match the first half because both components drill into
                // the same cell.
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.BlurbView.HasExpectedRowsValue(new string[] { "Olivia", "Ethan", "Noah", "Liam", "Noah" }), "Fail : Drilldown : Data in Default Rich Text is not matching with expected data for report viewer");

                drillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Searching any value on Text List view and clicking on cross icon does not dislpay the set default data drill view 'Rich Text'.");

                // The empty-search check is repeated for the Blurb default, with the same wait
                // value of 5.
                drillReportDialog1.ReportViewerPart.ReportHeader.SearchAndEnter("wrongValue");
                drillReportDialog1.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.BlurbView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown when searching invalid value on drill down dialog for default data drill view as Rich Text");

                drillReportDialog1.ReportViewerPart.ReportHeader.ClearSearch();
                drillReportDialog1.ReportViewerPart.WaitUntilSpinnerGone();
                drillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Searching any value on Blurb view and clicking on cross icon does not dislpay the set default data drill view 'Blurb'.");

                // After the "Ethan" search the Blurb view must show one row, and that count is
                // expected to carry into the Cells and Text views below.
                drillReportDialog1.ReportViewerPart.ReportHeader.SearchAndEnter("Ethan");
                drillReportDialog1.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.BlurbView.NumberOfRows == 1, string.Format("Fail: Report row data count does not match after searching valid value on drill down dialog when default data drill view is set as Rich Text, Expected row count as: '1', but Getting: '{0}'", drillReportDialog1.ReportViewerPart.BlurbView.NumberOfRows));

                drillReportDialog1.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Cells);
                drillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                drillReportDialog1.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.CellView.IsViewLoaded(), "Fail : Drilldown : Report data not loaded with 'Layout Based View' after clicking Layout Based View Button on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.CellView.NumberOfRows == 1, string.Format("Fail : Row data count does not match on the Layout Based View after searching any value on Text List view and switching to Cells View on drill down report dialog, Expected row count: '1' but Getting: '{0}'", drillReportDialog1.ReportViewerPart.CellView.NumberOfRows));
                                
                // From Cells the dialog goes to Text, the view that was the default in the first
                // half. It must show the single filtered row before the final switch to Grid.
                drillReportDialog1.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                drillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                drillReportDialog1.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.TextView.IsViewLoaded(), "Fail : Drilldown : Report data not loaded with 'Text List View' after clicking Text List View Button on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.TextView.NumberOfRows == 1, string.Format("Fail : Row data count does not match on the Text List View after searching any value on Blurb view and switching to Text List View from Cell Views on drill down report dialog, Expected row count: '1' but Getting: '{0}'", drillReportDialog1.ReportViewerPart.TextView.NumberOfRows));
                                
                drillReportDialog1.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Grid);
                drillReportDialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                drillReportDialog1.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(drillReportDialog1.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drilldown : Report data not loaded with 'Grid View' after clicking Grid View Button on drill down report dialog");

                // Closing the second dialog ends the test; no reset of the page's configuration
                // follows.
                drillReportDialog1.Close();
            });
        }
        #endregion
                
        #region Grouping Report Tests
        /// <summary>
        /// Opens the drill dialog for the "All Dimension" by "All Dimension" cell, then in its grid
        /// checks that no grouping is present. It groups by one column and compares the group rows,
        /// then removes the grouping and checks that both the icon and the group rows are gone.
        /// </summary>
        [Test]
        public void BasicGroupingOnDrillTest()
        {
            string pageName = "ReportViewerWithCustomDataType";
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                // Grid mode and a spinner wait come before the configuration icon, as in the
                // drill-view test.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // Everything after the part is found runs inside try, so the header reset in
                // finally happens whether an assertion throws or the test passes.
                try
                {
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Tiles View");
                    
                    // Row and column are both "All Dimension", so the dialog title below becomes
                    // "All Dimension x All Dimension data".
                    reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    homePage.WaitUntilSpinnerGone();
                    DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    string grpCol = "Is Married";

                    // The test requires an ungrouped grid to start with; without this check, group
                    // rows left over from earlier use could satisfy the assertion on group texts
                    // below.
                    FrameworkUnitTestAssertion.Assert(!drillReportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");
                    drillReportDialog.ReportViewerPart.GridView.AddGrouping(grpCol);

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(grpCol), "Fail : RVSP : After Grouping, Group icon on '" + grpCol + "' column has to be visible, But it is invisible here");

                    String[] expectedGroupTextsUsingFalseTrue = new string[] { "False", "True" };
                    
                    // Level 0 is the single grouping just added; the group texts "False" and
                    // "True" are awaited for up to ten seconds because the grid regroups
                    // asynchronously.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedGroupTextsUsingFalseTrue, TimeSpan.FromSeconds(10)), "Fail : RVSP : After grouping on '" + grpCol + "' column, Grouping rows data not matching with expected values");

                    drillReportDialog.ReportViewerPart.GridView.RemoveGrouping(grpCol);

                    // Both checks are needed after removal: the column's group icon must disappear
                    // and no group row may remain anywhere in the grid.
                    FrameworkUnitTestAssertion.Assert(!drillReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(grpCol), "Fail : RVSP : After Un-grouping, Group icon on '" + grpCol + "' column has to be invisible, But it is visible here");
                    FrameworkUnitTestAssertion.Assert(!drillReportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : grouping removed, But still it is showing some grouping on report viewer.");
                }
                finally
                {
                    // The reset is done through the main part's report header, the part whose view
                    // was switched to Matrix, not through the dialog's header.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Builds a two-level grouping in the drill dialog's grid, first by "Is Married" and then
        /// by "Age", and checks the group texts at both levels. It then removes only the "Age"
        /// grouping before the reset in finally.
        /// </summary>
        [Test]
        public void MulitLevelGroupingTest()
        {
            string folderID = RVSP_LIST_FOLDER_ID;
            string pageName = "ReportViewerWithCustomDataType";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner();

                // Same component ID as in BasicGroupingOnDrillTest; the part is looked up again
                // after the switch to Matrix for the same reason as there.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");

                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Data loading is confirmed before the configuration icon is used, in place of the
                // spinner wait used in the other tests.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(10), "Fail: Report data is not loaded.");

                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                homePage.WaitUntilSpinnerGone();
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Only the steps after the dialog is open sit inside try, so the finally reset
                // here runs only once the dialog exists and uses the dialog's own header.
                try
                {
                    string grpCol = "Is Married";

                    String[] expectedGroupTextsUsingFalseTrue = new string[] { "False", "True" };

                    FrameworkUnitTestAssertion.Assert(!drillReportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part");
                    // Each column is checked to be groupable and not yet grouped before
                    // AddGrouping. Without that, a failure would show up only later as mismatched
                    // group texts.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsColumnGroupable(grpCol), "Fail : RVSP : Grouping icon not found on '" + grpCol + "' column.");

                    FrameworkUnitTestAssertion.Assert(!drillReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(grpCol), "Fail : RVSP : Initially Group icon on '" + grpCol + "' column has to be invisible, But it is visible here");
                    drillReportDialog.ReportViewerPart.GridView.AddGrouping(grpCol);
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(grpCol), "Fail : RVSP : After Grouping, Group icon on '" + grpCol + "' column has to be visible, But it is invisible here");
                    // With one grouping the level-0 texts are plain "False" and "True", awaited
                    // for up to two seconds.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedGroupTextsUsingFalseTrue, TimeSpan.FromSeconds(2)), "Fail : RVSP : After grouping applied on '" + grpCol + "' column, Grouping rows text not matching with expected texts");

                    string grpCol2 = "Age";

                    // Once a second grouping is added, the expected texts carry the column name in
                    // brackets. Age groups read like "22 [Age]" and the "Is Married" groups become
                    // "False [Is Married]" and "True [Is Married]".
                    String[] expectedGroupTextsgrpCol2 = new string[] { "22 [Age]", "25 [Age]", "27 [Age]", "30 [Age]" };
                    String[] expectedGroupTextsgrpCol2Inner = new string[] { "False [Is Married]", "True [Is Married]" };

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsColumnGroupable(grpCol2), "Fail : RVSP : Grouping icon not found on '" + grpCol2 + "' column.");

                    FrameworkUnitTestAssertion.Assert(!drillReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(grpCol2), "Fail : RVSP : Initially Group icon on '" + grpCol2 + "' column has to be invisible, But it is visible here");
                    drillReportDialog.ReportViewerPart.GridView.AddGrouping(grpCol2);
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(grpCol2), "Fail : RVSP : After Grouping, Group icon on '" + grpCol2 + "' column has to be visible, But it is invisible here");
                    // The newly added "Age" grouping is expected at level 1, and the earlier "Is
                    // Married" grouping is then checked at level 0.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(1, expectedGroupTextsgrpCol2, TimeSpan.FromSeconds(2)), "Fail : RVSP : After grouping on '" + grpCol2 + "' column, Grouping rows text not matching with expected values");

                    // A zero wait is passed because the level-1 check just before has already
                    // waited for the regrouped grid.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedGroupTextsgrpCol2Inner, TimeSpan.FromSeconds(0)), "Fail : RVSP : After adding 2nd level grouping on '" + grpCol2 + "' column, column '" + grpCol + "' Grouping rows text not matching with expected values");

                    // Only the "Age" grouping is removed and verified; the "Is Married" grouping
                    // is still in place when the finally block runs.
                    drillReportDialog.ReportViewerPart.GridView.RemoveGrouping(grpCol2);

                    FrameworkUnitTestAssertion.Assert(!drillReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(grpCol2), "Fail : RVSP : After Ungrouping, Group icon on '" + grpCol2 + "' column has to be invisible, But it is visible here");
                }
                finally
                {
                    // Runs whether the assertions pass or throw, through the drill dialog's report
                    // header rather than the main part's.
                    drillReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
        #endregion
    }
}
