/*
 * Runs a browser test of row links in several dynamic data grids on one flow form. It opens the
 * form by its flow ID, waits for the spinner and fetches each grid by component ID. It then
 * asserts, per grid, which columns render row links and that clicking a link opens the expected
 * URL in a new window. Finally it switches a sixth grid to info-only mode and checks its header
 * names, cell values and links. Every check goes through FrameworkUnitTestAssertion, so the first
 * false result ends the test.
 */
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls {
    public partial class SilverDynamicDataGridTest : BaseUnitTest {
        /// <summary>
        /// STEPS:
        /// 1. Load the data grid form.
        /// 2. Check that the data grids are loaded.
        /// 3. Check that row links are present in the expected columns and navigate to URL in new window.
        /// </summary>
        [Test]
        public void RowLinkTest() {
            // The whole scenario runs inside this callback, which receives the browser driver, so
            // every page object below is built on that driver.
            WebTestRunner.RunTest(driver => {
                // data grid form FlowID
                string FlowID = "0c8269e5-b0e1-11e7-9c21-902b34b3b5cb";
                // Opening the run page with the flow ID and the test's credentials must come
                // first, because every grid lookup below goes through this page object.
                var runFlowPage = new RunFlowPage(driver, FlowID, UserId, Password);
                // Waiting for the portal spinner here keeps the grid lookups from running while
                // the form is still loading.
                runFlowPage.WaitForPortalSpinner();

                // Data Grid locators
                SilverDynamicDataGrid singleSelectDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef");
                // Each grid is located by its component ID, so renaming a grid on the form does
                // not affect these lookups, but recreating it does.
                SilverDynamicDataGrid multiSelectDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930");
                SilverDynamicDataGrid inLineEditDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("c90b37db-de12-4255-88c8-a4f476131ca4");
                SilverDynamicDataGrid infoOnlyDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651");
                SilverDynamicDataGrid propertyGridDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("4dcd171e-bc2d-417a-8b3c-d621dcf21a73");

                // Each grid's Culture is set from the test before any query, so all five grids use
                // the same culture as the test.
                singleSelectDataGrid.Culture = this.Culture;
                multiSelectDataGrid.Culture = this.Culture;
                inLineEditDataGrid.Culture = this.Culture;
                infoOnlyDataGrid.Culture = this.Culture;
                propertyGridDataGrid.Culture = this.Culture;

                // checking the data grids loaded on form load (loader icon disappeared)
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsLoaded, "Fail: SingleSelect data grid with first column as link is not loaded on form load");                                      
                // These load checks run before any link check, so a grid that failed to load is
                // reported as a load failure and not as a missing link.
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.IsLoaded, "Fail: Multi-Select data grid with last column as link is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(inLineEditDataGrid.IsLoaded, "Fail: InLineEdit data grid with each column as link is not loaded on form load");  
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.IsLoaded, "Fail: InfoOnly data grid with add column as link is not loaded on form load");  
                FrameworkUnitTestAssertion.Assert(propertyGridDataGrid.IsLoaded, "Fail: PropertyGridEdit data grid with add column as link is not loaded on form load");  

                // All click checks compare the opened window against this one URL, so a change to
                // the link target on the form only needs a change here.
                string expectedURL = "https://vendor.example/";
                // single Select Data Grid : checking the link is present for first column only                
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsRowLinkPresentInGivenColumn(rowId: 1, "AccountID", 0), "SingleSelect Data Grid: row link is not present for 'AccountID' (First) column");                                                          // this should be a link
                // Together with the previous positive check, this negative check on the same row
                // confirms that only the first column is linked in the single-select grid; an
                // extra link in "EmailAddress" fails here.
                FrameworkUnitTestAssertion.Assert(!singleSelectDataGrid.IsRowLinkPresentInGivenColumn(rowId: 1, "EmailAddress", 0), "SingleSelect Data Grid: row link is expected to be present only for first column only, but it is present for other columns also."); // this should not be a link
                // The click check runs last for this grid, after presence is confirmed, so a
                // failure here points at navigation rather than at the link being absent.
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(1, "AccountID", 0, expectedURL), "SingleSelect Data Grid: Unable to open new window by click on row link for first column.");

                // Multi-Select Data Grid : checking the link is present for last column only
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.IsRowLinkPresentInGivenColumn(rowId: 2, "EmailAddress", 0), "Multi-Select Data Grid: row link is not present for 'EmailAddress' (Last) column");
                // The multi-select grid uses row 2 rather than row 1, and mirrors the
                // single-select case: "EmailAddress" must be a link and "AccountID" must not.
                FrameworkUnitTestAssertion.Assert(!multiSelectDataGrid.IsRowLinkPresentInGivenColumn(rowId: 2, "AccountID", 0), "Multi-Select Data Grid: row link is expected to be present only for last column only, but it is present for other columns also.");                                                    // this should not be a link
                // The click uses the same row and column that the presence check just confirmed as
                // a link.
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(rowId: 2, "EmailAddress", 0, expectedURL), "Multi-Select Data Grid: Unable to open new window by click on row link for last column.");

                // InLineEdit Data Grid: checking row link is present for both columns
                FrameworkUnitTestAssertion.Assert(inLineEditDataGrid.IsRowLinkPresentInGivenColumn(1, "EmailAddress", 0), "InLineEdit Data Grid: row link is not present for 'EmailAddress' (each) column");    
                // The inline-edit grid is expected to link both columns, so both checks are
                // positive and no negative check follows.
                FrameworkUnitTestAssertion.Assert(inLineEditDataGrid.IsRowLinkPresentInGivenColumn(1, "AccountID", 0), "InLineEdit Data Grid: row link is not present for 'AccountID' (each) column");                                                    
                // Only the "EmailAddress" link is clicked here, even though both columns were
                // confirmed as links.
                FrameworkUnitTestAssertion.Assert(inLineEditDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(1, "EmailAddress", 0,expectedURL), "InLineEdit Data Grid: Unable to open new window by click on row link for each column.");

                // infoOnly Data Grid: checking row link is present for newly added column and may not be present for any other column
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.IsRowLinkPresentInGivenColumn(1, "RowLink", 0), "InfoOnly Data Grid: row link is not present for add column scenario");               
                // In the info-only grid the link lives in the separate "RowLink" column, so both
                // data columns are asserted not to be links.
                FrameworkUnitTestAssertion.Assert(!infoOnlyDataGrid.IsRowLinkPresentInGivenColumn(1, "AccountID", 0), "InfoOnly Data Grid: Row link is present for 'AccountID' when added column should be only displayed as link");
                FrameworkUnitTestAssertion.Assert(!infoOnlyDataGrid.IsRowLinkPresentInGivenColumn(1, "EmailAddress", 0), "InfoOnly Data Grid: Row link is present for 'EmailAddress' when added column should be only displayed as link");
                // The text of the added link column must read "Open Decisions" in row 1.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.IsCellValueMatched(1, "RowLink", "Open Decisions"), "InfoOnly Data Grid: Text provided to the Row Link Type as Add Column does not match.");
                // The last check for the info-only grid clicks the "RowLink" cell in row 1.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(rowId: 1,"RowLink",0,expectedURL), "InfoOnly InLineEdit Data Grid: Unable to open new window by click on row link for add column.");

                // PropertyGridData Grid: checking the link is present for first column only                
                FrameworkUnitTestAssertion.Assert(propertyGridDataGrid.IsRowLinkPresentInGivenColumn(rowId: 1, "AccountID", 0), "PropertyGridEdit Data Grid: row link is not present for 'AccountID' (First) column");                                                          // this should be a link
                // The property grid uses "UserType" as its unlinked column, unlike the other
                // grids, which use "EmailAddress".
                FrameworkUnitTestAssertion.Assert(!propertyGridDataGrid.IsRowLinkPresentInGivenColumn(rowId: 1, "UserType", 0), "PropertyGridEdit Data Grid: row link is expected to be present only for first column only, but it is present for other columns also."); // this should not be a link
                // The click is made on the first column, the only one expected to carry a link.
                FrameworkUnitTestAssertion.Assert(propertyGridDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(1, "AccountID", 0, expectedURL), "PropertyGridEdit Data Grid: Unable to open new window by click on row link for first column.");

                // On switching the data grid mode to info only, checking Row links are still same for both the cell values displayed in each columns of Middle_Name & First Name columns.
                SilverDynamicDataGrid infoOnlyDataGridMiddleNameDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("c1f73d25-311b-4b90-a50c-dbc0f7c5a75b").SetDataGridMode(DataGridMode.InfoOnly);
                // SetDataGridMode returns the grid, so the chained call yields this grid already
                // in info-only mode; its culture is set afterwards, before any query.
                infoOnlyDataGridMiddleNameDataGrid.Culture = this.Culture;
                // The expected second header contains quotes, angle brackets, an apostrophe and
                // other symbols; in the C# literal each quote is escaped with a backslash.
                infoOnlyDataGridMiddleNameDataGrid.AssertColumnNames(expectedColumns: new string[] { "Middle_Name", "<\"#*&?/F'irst}Name2%\">" }, failMessage: "Fail: Not getting expected column names containing special characters on data grid.");
                // The second row's Middle_Name cell is expected to show the literal text
                // "undefined", and the two expected values line up with row IDs 1 and 2 used
                // below.
                infoOnlyDataGridMiddleNameDataGrid.AssertColumnValues(columnName: "Middle_Name", expectedValues: new string[] { "Akbar", "undefined" }, failMessage: "Fail: NOt getting correct values under for Middle_Name' column.");
                // Values for the special-character column are looked up with the key "FirstName",
                // and the same key is used in the link checks below.
                infoOnlyDataGridMiddleNameDataGrid.AssertColumnValues(columnName: "FirstName", expectedValues: new string[] { "Amar", "Sa" }, failMessage: "Fail: Not getting correct values under '<\"#*&?/F'irst}Name2%\">' column.");

                // All four cells (rows 1 and 2 of both columns) are checked for links, because
                // with the link type set to each column every cell should be a link.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGridMiddleNameDataGrid.IsRowLinkPresentInGivenColumn(rowId: 1, "Middle_Name", 0), "Fail: First Cell value of 'Middle_Name' column is not displayed as link when selected 'Row Link Type' as 'Each Column'.");
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGridMiddleNameDataGrid.IsRowLinkPresentInGivenColumn(rowId: 2, "Middle_Name", 0), "Fail: Second Cell value of 'Middle_Name' column is not displayed as link when selected 'Row Link Type' as 'Each Column'.");
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGridMiddleNameDataGrid.IsRowLinkPresentInGivenColumn(rowId: 1, "FirstName", 0), "Fail: First Cell value of '<\"#*&?/F'irst}Name2%\">' column is not displayed as link when selected 'Row Link Type' as 'Each Column'.");
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGridMiddleNameDataGrid.IsRowLinkPresentInGivenColumn(rowId: 2, "FirstName", 0), "Fail: Second Cell value of '<\"#*&?/F'irst}Name2%\">' column is not displayed as link when selected 'Row Link Type' as 'Each Column'.");

                // checking URL links are navigating to correct/expected URL or not.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGridMiddleNameDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(rowId: 1, columnName: "Middle_Name", order: 0, url: expectedURL), "Fail: Not navigates to correct URL after clicking on First Cell value of 'Middle_Name' column.");
                // Clicks go through rows 1 and 2 of Middle_Name and then row 2 of the FirstName
                // column, each expected to open the shared URL.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGridMiddleNameDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(rowId: 2, columnName: "Middle_Name", order: 0, url: expectedURL), "Fail: Not navigates to correct URL after clicking on Second Cell value of 'Middle_Name' column.");
                // For FirstName only the row 2 cell is clicked, and this is the final assertion of
                // the test.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGridMiddleNameDataGrid.ClickOnRowLinkAndCheckURLGetOpenedInNewWindowOrNot(rowId: 2, columnName: "FirstName", order: 0, url: expectedURL), "Fail: Not navigates to correct URL after clicking on Second Cell value of '<\"#*&?/F'irst}Name2%\">' column.");
            }, null, false);
        }
    }
}
