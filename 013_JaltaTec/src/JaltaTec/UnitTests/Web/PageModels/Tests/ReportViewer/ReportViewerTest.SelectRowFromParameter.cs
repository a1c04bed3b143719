/*
 * Selenium-driven UI tests that open portal pages or report run pages, switch each report viewer
 * to grid mode, and check row counts, column values and which row is selected. Three tests chain
 * report viewers through a selection bus: selecting a row in one viewer changes the rows a
 * dependent viewer shows, and that viewer's selection in turn feeds the next one. One test clicks
 * action bars tied to those selections and reads a label in the form dialog that opens. Three
 * tests load a report with a named parameter and check which row starts out selected. Each test
 * runs its steps inside WebTestRunner.RunTest, which supplies the driver, and every step relies on
 * the page state left by the steps before it.
 */
using System;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Checks a three-level selection bus chain. The parent shows 5 rows, and the child and
        /// grand child start empty. Selecting parent row "1" fills the child with 3 rows (Alice,
        /// Bruno, Carmen). Selecting child row "1" (Bruno, the second child row) narrows the grand
        /// child to the single row Bruno.
        /// </summary>
        [Test]
        public void SelectionBusOnCalculatedColumn()
        {
            // All page work happens inside this lambda, so the driver it receives is the only
            // browser session the test touches.
            WebTestRunner.RunTest((driver) =>
            {
                // The page is opened by its ID and title, and the portal spinner must clear before
                // components are looked up by ID below.
                HomePage homePage = new HomePage(driver, "ecaa2118-9d97-11e9-9c91-902b34b3f4ae", "SelectionBusOnCalculatedColumns");
                homePage.WaitForPortalSpinner();

                /* General data Setting of parent report -
                 * Data source: Custom File: spec files/SelectionBus-ParentReport-Data.xlsx
                 * toFilter = False
                 */
                ReportViewerPart parentReport = homePage.GetComponentByID<ReportViewerPart>("48c48556-47e8-47ce-aa5c-152943f13c9f");
                // The viewer is given time to finish loading before its view mode is changed, so
                // the mode switch acts on a loaded viewer.
                parentReport.ReportViewer.WaitUntilSpinnerGone();
                // Grid mode is required because every later check reads rows and columns through
                // GridView.
                parentReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Two separate checks must both pass: the grid view itself and the whole viewer
                // part must report loaded.
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on parent report viewer.");
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the parent report viewer.");

                /* General data Setting of child report -
                 * Data source: Selection bus
                 * toFilter = True
                 * Calculated Columns: 
                 *    First Name = ISBLANK('[SelectionBusData[Last Name]]') ? ['First Name'] : '[SelectionBusData[Last Name]]'
                 * Filters:
                 *     First Name = First Name    
                 */
                ReportViewerPart childReport = homePage.GetComponentByID<ReportViewerPart>("ee2c4cd2-04ab-4164-a738-ecee62a91316");
                // The child viewer follows the same wait, grid switch and load checks as the
                // parent before any data assertions.
                childReport.ReportViewer.WaitUntilSpinnerGone();
                childReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on child report viewer.");
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                /* General data Setting of grand child report -
                 * Data source: Custom File: spec files/SelectionBus-GChildReport-Data.xlsx
                 * toFilter = False
                 */
                ReportViewerPart grandChildReport = homePage.GetComponentByID<ReportViewerPart>("6f9a4d5f-263b-4650-bc38-9b04f76e0e2e");
                // The grand child is prepared the same way, so all three viewers are in grid mode
                // before the first data check.
                grandChildReport.ReportViewer.WaitUntilSpinnerGone();
                grandChildReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on grand child report viewer.");
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                // Case -  Initial state, before valid selection
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.GridView.MatchDataRowsCountWithWait(5,TimeSpan.FromSeconds(10)), "Fail: Row data count count does not match on parent report viewer when report uses custom data source using excel file");
                // Column names are checked against the full list of four, including the inline
                // yes/no field.
                parentReport.ReportViewer.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name", "Is Married", "yes_no_inline_field" }, "Fail: Columns value does not match for the parent report viewer", 5);
                // Values are compared as a list in row order, so the repeated "Carmen" in the
                // fifth position must be matched exactly.
                parentReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Alice", "Bruno", "Carmen", "Dmitri", "Carmen" }, "Fail: Values of 'First Name' column does not match of the parent report.", 10);

                // As not a single row is selected initially, Both child and grand child report should display 'No Data To Display' message
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No Data To Display' message is expected to be displayed on child report as no row is selected on the parent report");
                // The grand child depends on the child, so with nothing selected upstream it must
                // also be empty.
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No Data To Display' message is expected to be displayed on grand child report as no row is selected on the parent report viewer and no data is present on the child report viewer");

                // Case-  After a valid selection
                parentReport.ReportViewer.GridView.SelectRowById("1");
                // The child reloads after the selection, so its spinner must clear before its rows
                // are counted.
                childReport.ReportViewer.WaitUntilSpinnerGone();
                // The interpolated message is built before the assertion call, so the row count it
                // reports is read before MatchDataRowsCountWithWait starts waiting.
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)), $"Fail: Selection bus not working when using calculated column to filter report. Data row count does not match on the child report viewer after selecting a row on the parent report viewer via selection bus where calculated column is used filter report, Expected: '3' but Getting: '{childReport.ReportViewer.GridView.GetDataRowsCount()}'");
                // The three names confirm that the calculated First Name falls back to the row's
                // own value when the bus value is blank, as the trailing comment notes.
                childReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Alice", "Bruno", "Carmen" }, "Fail: 'First Name' column values are not matching with expected values on child report viewer when child report viewer gets data from master report viewer via selection bus."); // Data source and calculated column (Null check) working

                // Case: Selection rule and filter using calculated column
                childReport.ReportViewer.GridView.SelectRowById("1");
                // The grand child reloads in response, so it is waited on before counting.
                grandChildReport.ReportViewer.WaitUntilSpinnerGone();
                // Exactly 1 row must remain once the calculated-column filter is applied to the
                // grand child data.
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Selection bus not working when using calculated column to filter report. Data row count does not match on the grand child report viewer after selecting a row on the child report viewer, Expected: '1' but Getting: '{grandChildReport.ReportViewer.GridView.GetDataRowsCount()}'");
                // The single remaining row must carry the first name that was selected in the
                // child.
                grandChildReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Bruno" }, "Fail: 'First Name' column values are not matching with expected values on grand child report viewer when grand child report viewer gets data from child report viewer via selection bus where calculated column is used filter report.");
            });
        }

        /// <summary>
        /// Checks that action bars on both a parent and a child report viewer act on the bus
        /// selection. After parent row "1" is selected, the child shows one row named First Entity.
        /// The primary action on each bar then opens a form whose label names that entity.
        /// </summary>
        [Test]
        public void SelectionBusWithReportActionBar()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This page is given a 10-second spinner timeout before components are looked up.
                HomePage page = new HomePage(driver, "6a790d4f-ec33-11e5-97e9-902b34b80ee3", "Action Bar Page");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The parent viewer goes through the same wait, grid switch and load checks as in
                // the other tests.
                ReportViewerPart reportViewer = page.GetComponentByID<ReportViewerPart>("2f264a9f-7968-4e7b-b3cb-3181ded26355");
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),"Fail: Report Viewer not loaded with Grid View on parent report viewer.");
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the parent report viewer.");
                // The parent action bar is located by its own component ID and must report loaded
                // before the test continues.
                ReportViewActionBar parentViewerActionBar = page.GetComponentByID<ReportViewActionBar>("de090476-378e-444a-8ef2-1a42de358016");
                FrameworkUnitTestAssertion.Assert(parentViewerActionBar.IsLoaded, "Fail: Report Viewer Action Bar is not loaded.");

                // The second viewer is the child that receives the parent's selection.
                ReportViewerPart reportViewer2 = page.GetComponentByID<ReportViewerPart>("2ed5c346-3392-4537-ad88-5267402299b1");
                reportViewer2.ReportViewer.WaitUntilSpinnerGone();
                reportViewer2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on child report viewer.");
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");
                // The child action bar is fetched here but is only used after it is looked up
                // again further down.
                ReportViewActionBar childViewerActionBar = page.GetComponentByID<ReportViewActionBar>("34190b39-a895-4dd1-817c-f83e5eaf1ffe");

                // Selection on parent report
                reportViewer.ReportViewer.GridView.SelectRowById("1");
                // The wait here is called on the part itself rather than on its inner
                // ReportViewer.
                reportViewer2.WaitUntilSpinnerGone();
                // The child must show exactly 1 row for the selected entity.
                FrameworkUnitTestAssertion.Assert(reportViewer2.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on the child report viewer after selecting a row on the parent report viewer via selection bus, Expected: '1' but Getting: '{reportViewer2.ReportViewer.GridView.GetDataRowsCount()}'");
                // That row's Entity Name is what the action bar forms are expected to show.
                reportViewer2.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, new string[] { "First Entity" }, "Fail: 'Entity Name' column value is not matching with expected values on child report viewer when child report viewer gets data from parent report viewer via selection bus.");

                // Trigger parent action bar work
                page.WaitUntilSpinnerGone();
                // The action bar is looked up again here instead of reusing the reference obtained
                // before the selection.
                parentViewerActionBar = page.GetComponentByID<ReportViewActionBar>("de090476-378e-444a-8ef2-1a42de358016");
                // The action is found by its Primary category and its label "ACTION BAR".
                parentViewerActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "ACTION BAR");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The dialog that the action opened is wrapped so its components can be found by
                // ID.
                FormDialog formDialog = new FormDialog(page);
                SilverLabel identifierLabel = formDialog.GetComponentByID<SilverLabel>("8ebc8e29-fdff-4bc4-94a1-d9f60d8d16b6");
                // The expected text contains escaped quotes, so the label must read Entity is
                // "First Entity" exactly, and the assertion retries until it matches.
                identifierLabel.AssertUntilTextMatch("Entity is \"First Entity\"", "Fail: Expected label text on the form does not match");
                // The dialog is closed and its closing waited out before the child action bar
                // opens a dialog of its own.
                formDialog.CloseFormDialog();
                formDialog.WaitForFormDialogClosed();

                // Trigger child action bar work
                page.WaitUntilSpinnerGone();
                // The child action bar is looked up fresh in the same way as the parent one was.
                childViewerActionBar = page.GetComponentByID<ReportViewActionBar>("34190b39-a895-4dd1-817c-f83e5eaf1ffe");
                childViewerActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "ACTION BAR");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                formDialog = new FormDialog(page);
                identifierLabel = formDialog.GetComponentByID<SilverLabel>("8ebc8e29-fdff-4bc4-94a1-d9f60d8d16b6");
                // The child's selected row is the same entity, so the same label text is expected
                // as from the parent action.
                identifierLabel.AssertUntilTextMatch("Entity is \"First Entity\"", "Fail: Expected label text on the form does not match");
                formDialog.CloseFormDialog();
                // Waiting for the close leaves the page with no open dialog when the test ends.
                formDialog.WaitForFormDialogClosed();
            });
        }
        /// <summary>
        /// Checks a selection bus where flows supply both data and filters. With no click, the
        /// parent auto-selects row "0" (Martina), so the child and grand child each show 2 Martina
        /// rows. Selecting row "2" (Shane) cuts both down to a single Shane row.
        /// </summary>
        [Test]
        public void SelectionBusWhenFlowIsUsedAsDataSourceAndFilters()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The page ID and title here differ from the other selection bus tests, so each
                // test works on its own page.
                HomePage homePage = new HomePage(driver, "2c201da3-a07a-11eb-9d14-902b34b3f4ae", "TestPage");
                homePage.WaitForPortalSpinner();

                /* General data Setting of parent report -
                 * Data source: Flow (Map Data)
                 * toFilter = False
                 */
                ReportViewerPart parentReport = homePage.GetComponentByID<ReportViewerPart>("cc80a7ce-ed27-4d12-a368-2957abe2d53c");
                // Only the parent viewer gets a spinner wait before its mode is set.
                parentReport.ReportViewer.WaitUntilSpinnerGone();
                parentReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on parent report viewer.");
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the parent report viewer.");

                /* General data Setting of child report -
                 * Data source: Flow (Map Data)
                 * toFilter = True
                 * Filters - FirstName = First Name 
                 */
                ReportViewerPart childReport = homePage.GetComponentByID<ReportViewerPart>("70b00abb-739a-4557-8bf7-0c4290cb503e");
                // The child is switched to grid mode straight away and then checked for load.
                childReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on child report viewer.");
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                /* General data Setting of grand child report -
                 * Data source: Custom Flow (Step: Map Data)
                 * toFilter = True
                 * Custom Filters - FirstName = @[FirstName]
                 */
                ReportViewerPart grandChildReport = homePage.GetComponentByID<ReportViewerPart>("a3f32d30-e9be-4b97-9460-d22873b1de59");
                // The grand child is prepared the same way as the child.
                grandChildReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on grand child report viewer.");
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded of the child report viewer.");

                // Case-  After a valid selection
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match on parent report viewer. Expected: '6' and Actual: '{parentReport.ReportViewer.GridView.GetDataRowsCount()}'.");
                // Only two column names are expected on the flow-fed parent.
                parentReport.ReportViewer.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name" }, "Fail: Columns value does not match for the parent report viewer", 5);
                // Martina appears in the first two rows, which is why the child later shows two
                // Martina rows.
                parentReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Martina", "Martina", "Shane", "Smith", "Mike", "Steve" }, "Fail: Values of 'First Name' column does not match of the parent report.");
                // Row "0" must become selected on its own, and that automatic selection is what
                // feeds the child and grand child checks that follow.
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(10)), "Fail: First row is not displayed as selected on page load even 'Auto Select First Row' is set to true for the parent report viewer.");
                // The child filters on First Name, so both Martina rows match the auto-selected
                // value.
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match on child report viewer which uses filters as flow. Expected: '2' and Actual: '{childReport.ReportViewer.GridView.GetDataRowsCount()}'.");
                // Both child rows must read Martina, in that order.
                childReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Martina", "Martina" }, "Fail: Values of 'First Name' column does not match of the child report which uses filters as flow.");
                // The grand child applies its custom filter to its own flow data and must also
                // show 2 rows.
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match on child report viewer which uses data source and filters as flow. Expected: '2' and Actual: '{grandChildReport.ReportViewer.GridView.GetDataRowsCount()}'.");
                // The grand child's column is named FirstName without a space, matching the field
                // name used in its custom filter.
                grandChildReport.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[] { "Martina", "Martina" }, "Fail: Values of 'First Name' column does not match of the child report which uses data source and filters as flow.", 10, true);

                // Case-  After other selection
                parentReport.ReportViewer.GridView.SelectRowById("2");
                // The selection must be confirmed before the downstream viewers are checked.
                FrameworkUnitTestAssertion.Assert(parentReport.ReportViewer.GridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(10)), $"Fail: Third row of parent report viewer does not selected, after clicking on it.");
                // A page-level wait is used here so that both downstream viewers have finished
                // reloading.
                homePage.WaitUntilSpinnerGone();
                // Only one parent row is named Shane, so the child drops to 1 row.
                FrameworkUnitTestAssertion.Assert(childReport.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match on child report viewer which uses filters as flow. Expected: '1' and Actual: '{childReport.ReportViewer.GridView.GetDataRowsCount()}'.");
                childReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Shane" }, "Fail: Values of 'First Name' column does not match of the child report which uses filters as flow.");
                // The grand child must follow the same change through its flow filter.
                FrameworkUnitTestAssertion.Assert(grandChildReport.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match on child report viewer which uses data source and filters as flow. Expected: '1' and Actual: '{grandChildReport.ReportViewer.GridView.GetDataRowsCount()}'.");
                // Its single row must read Shane in the FirstName column.
                grandChildReport.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[] { "Shane" }, "Fail: Values of 'First Name' column does not match of the child report which uses data source and filters as flow.", 10, true);
            });
        }

        /// <summary>
        /// Checks row selection driven by a string parameter. With no value, 5 rows load and row
        /// "0" is selected. With "Dmitri", row "3" is selected. After another row is clicked, a
        /// report refresh brings the selection back to row "3".
        /// </summary>
        [Test]
        public void SelectRowFromStringTypeParameterTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The tuple gives the parameter name and its value, and a null value loads the
                // report with no parameter value.
                RunReportPage page = new RunReportPage(driver, "8a655a52-1801-11ea-97e1-902b34399dbf", new Tuple<string, string>("Fname", null));
                // The run page spinner must clear before the view mode is set.
                page.WaitUntilSpinnerGone();
                page.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report is not loaded with default grid view");
                // The report is expected to hold 5 rows within 10 seconds.
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5,TimeSpan.FromSeconds(10)), "Fail: Not getting expected number of rows on report when running it via URL.");
                // With no parameter value, the first row is selected by default.
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(5)), "Fail: First row is not selected on report load when running it via URL.");

                // Assigning a new page reloads the same report with the parameter set to Dmitri.
                page = new RunReportPage(driver, "8a655a52-1801-11ea-97e1-902b34399dbf", new Tuple<string, string>("Fname", "Dmitri"));
                page.WaitUntilSpinnerGone();
                page.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report is not loaded with default grid view after passing parameter");
                // Dmitri's row is the fourth one, so ID "3" must be the selected row.
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(5)), "Fail: Fourth row is not selected on report when passing parameter as 'Dmitri'.");
                // A manual click moves the selection away from the parameter row.
                page.ReportViewerPart.ReportViewer.GridView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(5)), "Fail: Second row is not selected on report when clicking on it.");
                // The refresh is triggered from the report header, and the spinner must clear
                // before selection is checked again.
                page.ReportViewerPart.ReportViewer.ReportHeader.Refresh();
                page.WaitUntilSpinnerGone();
                // After the refresh, the selection returns to the row chosen by the parameter
                // rather than staying on the clicked row.
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(5)), "Fail: Fourth row is not selected on report when the URL has parameter as 'Dmitri' and refreshing report.");
            });
        }

        /// <summary>
        /// Checks row selection driven by an integer parameter. With no value, row "0" is selected.
        /// "22" selects row "1" and "30" selects row "3".
        /// </summary>
        [Test]
        public void SelectRowFromIntTypeParameterTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The integer value still travels as a string in the tuple, and null again means
                // no value.
                RunReportPage page = new RunReportPage(driver, "90f57aa9-1801-11ea-97e1-902b34399dbf", new Tuple<string, string>("Age", null));
                page.WaitUntilSpinnerGone();
                page.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report is not loaded with default grid view");
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5,TimeSpan.FromSeconds(10)), "Fail: Not getting expected number of rows on report when running it via URL.");
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(5)), "Fail: First row is not selected on report load when running it via URL.");

                // Age 22 must map to the second row.
                page = new RunReportPage(driver, "90f57aa9-1801-11ea-97e1-902b34399dbf", new Tuple<string, string>("Age", "22"));
                page.WaitUntilSpinnerGone();
                page.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report is not loaded with default grid view after passing parameter");
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(5)), "Fail: Second row is not selected on report when passing parameter as '22'.");

                // Age 30 must map to the fourth row.
                page = new RunReportPage(driver, "90f57aa9-1801-11ea-97e1-902b34399dbf", new Tuple<string, string>("Age", "30"));
                page.WaitUntilSpinnerGone();
                page.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report is not loaded with default grid view after passing parameter");
                // A second spinner wait follows the load check, and the selection check below
                // allows 20 seconds.
                page.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(20)), "Fail: Fourth row is not selected on report when passing parameter as '30'.");
            });
        }

        /// <summary>
        /// Checks row selection driven by a Boolean parameter. With no value, row "0" is selected.
        /// "false" selects row "4", the fifth row.
        /// </summary>
        [Test]
        public void SelectRowFromBoolAndDateTimeTypeParameterTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The parameter name is lowercase "married", exactly as the report expects it.
                RunReportPage page = new RunReportPage(driver, "f8fb687f-1801-11ea-97e1-902b34399dbf", new Tuple<string, string>("married", null));
                page.WaitUntilSpinnerGone();
                page.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report is not loaded with default grid view");
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5,TimeSpan.FromSeconds(10)), "Fail: Not getting expected number of rows on report when running it via URL.");
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(5)), "Fail: First row is not selected on report load when running it via URL.");

                // Checking row selection using parameter which is Boolean type
                page = new RunReportPage(driver, "f8fb687f-1801-11ea-97e1-902b34399dbf", new Tuple<string, string>("married", "false"));
                page.WaitUntilSpinnerGone();
                page.ReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report is not loaded with default grid view after passing parameter");
                // The fifth row, ID "4", must become selected for the value false.
                FrameworkUnitTestAssertion.Assert(page.ReportViewerPart.ReportViewer.GridView.HasRowSelectedWithWait("4", TimeSpan.FromSeconds(5)), "Fail: Fifth row is not selected on report when passing parameter as 'False'.");
            });
        }
    }
}
