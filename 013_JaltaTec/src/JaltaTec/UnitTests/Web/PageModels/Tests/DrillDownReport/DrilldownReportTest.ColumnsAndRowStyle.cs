/*
 * UI tests for drill-down reports. Each test opens a portal page, finds a report viewer component
 * by id, switches its view and drills into a matrix cell or a tile to get a DrillReportDialog,
 * then checks that dialog's own grid. One test groups the drilled grid and toggles its group rows,
 * one moves a column and checks that the data moves with it, one checks that the grid filter has
 * no add-column link, and one checks selected-row indicator styles across four reports. Every test
 * runs inside WebTestRunner.RunTest and puts its restore step in a finally block, so that step
 * runs even when an assertion throws.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Diagnostics;
using System.Linq;

using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Design;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [TestFixture]
    partial class DrilldownReportTest : BaseUnitTest
    {
        //RVSP Test page in our dev server folder

        [Test]
        public void RowCollapseExpandWithRuntimeGrouping()
        {
            // The page name and component id choose the report viewer part this test drives. The
            // id is passed unchanged to GetComponentByID below.
            string pageName = "ReportViewerWithCustomDataType";
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage home = new HomePage(driver, folderId: RVSP_LIST_FOLDER_ID, pageName: pageName);
                // Waits up to five seconds for the portal spinner so the component lookup does not
                // run against a page that is still loading.
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>(componentId);

                //Verify Report loaded in MatrixView
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part is first driven as a grid. Once its spinner clears, the header
                // configuration dialog loads the matrix view, which the drill-down click below
                // needs.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart
                    .ReportViewer.ReportHeader
                    .ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // The part is looked up again after LoadView, so later calls use a fresh page
                // object instead of the one taken before the view switch. ReportViewMode is then
                // set to match the matrix view just loaded.
                reportViewerPart = home.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                // Clicking the cell where the "All Dimension" row meets the "All Dimension" column
                // starts the drill-down. The dialog title on the next lines is built from those
                // same two names, so changing one means changing the other.
                reportViewerPart.ReportViewer.MatrixView
                    .ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                // Waits on the home page's spinner before the dialog is built, because the dialog
                // object is created from the page as it is after the drill request.
                home.WaitUntilSpinnerGone();

                DrillReportDialog dialog =
                    new DrillReportDialog(home, dialogTitle: "All Dimension x All Dimension data");
                // The drilled report is handled as a grid, because every grouping and row check
                // that follows goes through GridView.
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // All work on the drill dialog sits inside try, so the outer part's header reset
                // in finally runs even if a grouping assertion fails.
                try
                {
                    //Verify Report loaded in GridView
                    String groupingColumnName = "Is Married";
                    // Groups the drilled grid on "Is Married" at runtime. The assertion after it
                    // requires the grouping icon to appear on that column header before any row
                    // checks run.
                    dialog.ReportViewerPart
                        .GridView
                        .AddGrouping(groupingColumnName);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasGroupingByColumn(groupingColumnName),
                        @"Fail : RVSP : After Grouping, Group icon on '" + groupingColumnName +
                        @"' column has to be visible, But it is invisible here");

                    // The level-0 group rows are expected in this order: "False" first, then
                    // "True". The next assertion compares against that order and waits up to ten
                    // seconds for the rows to appear.
                    String[] expectedCells = { "False", "True" };
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasGroupingRowsPresentByLevelByWait(level: 0, columnDataArray: expectedCells, waitFor: TimeSpan.FromSeconds(10)),
                        @"Fail : RVSP : After grouping on '" + groupingColumnName + "' column, Grouping rows data not matching with expected values");

                    // Right after grouping, the rows are expected to be expanded. expectHidden:
                    // true is the form this test pairs with the expanded state, as the message
                    // here and the later expand-all check show.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpanded(level: 0, expectHidden: true),
                        @"Fail : RVSP : Report loaded in GridView expanded mode, still first row is collapsed");

                    //click on configuration icon and assert     
                    dialog.ReportViewerPart
                        .ReportHeader.ClickOnConfigurationIcon();

                    // Checks that the header dialog really opened before CollapseAllGroupings is
                    // called, so a failed open is reported here and not as a wrong collapse
                    // result.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .ReportHeader.IsReportHeaderDialogDisplayed(),
                        @"Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");

                    //Click on CollapseAll Grouping in header config dialog box
                    dialog.ReportViewerPart
                        .ReportHeader.CollapseAllGroupings();

                    //Assert all row groupings are Collapsed
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpanded(level: 0, expectHidden: false),
                        @"Fail : RVSP : After grid collapse action performed, first row need to be in collapse mode");

                    // Expand-all brings every group back to expanded, so the single-row toggles
                    // below start from a known state.
                    dialog
                        .ReportViewerPart.ReportHeader.ExpandAllGroupings();
                    //Assert all row groupings are Visible
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpanded(level: 0, expectHidden: true),
                        @"Fail : RVSP : After grid expand action performed, first row need to be in expanded mode");


                    //Expand and collapse only single grouping row on grid
                    dialog.ReportViewerPart
                        .GridView.ClickOnGropingRow(new GroupRow("False"));
                    // The first click on the "False" group row collapses it. The check on data row
                    // index 0 and the check on the group's icon must both report collapsed, so
                    // rows and icon have to agree.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpandedByRowIndex(index: 0, expectToBeVisible: false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");


                    // The second click on the same group row toggles it back to expanded. Both the
                    // index-0 data row and the icon are checked again.
                    dialog.ReportViewerPart
                        .GridView.ClickOnGropingRow(new GroupRow("False"));
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpandedByRowIndex(index: 0, expectToBeVisible: true),
                        @"Fail : RVSP : after expanded first grouping row, its data rows has to be visible, but they are not.");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), true),
                        @"Fail : RVSP : After grid expand action performed on first grouping row, its Expand/Collapse icon has to be in expanded mode");

                    // The third click collapses the "False" group again. This leaves it collapsed
                    // for the refresh checks that follow.
                    dialog.ReportViewerPart
                        .GridView.ClickOnGropingRow(new GroupRow("False"));
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpandedByRowIndex(index: 0, expectToBeVisible: false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");


                    //test refresh after collapsing the first
                    dialog.ReportViewerPart
                        .ReportHeader.Refresh();
                    // After a refresh and a wait for the dialog spinner, the "False" group must
                    // still be collapsed. This verifies that the collapsed state survives a reload
                    // of the drilled report.
                    dialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(index: 0, expectToBeVisible: false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");


                    // Collapses the "True" group as well. Index 4 is the data row the messages tie
                    // to that group, while index 0 belongs to "False".
                    dialog.ReportViewerPart
                        .GridView.ClickOnGropingRow(new GroupRow("True"));
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpandedByRowIndex(index: 4, expectToBeVisible: false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows its data rows with value as 'Jane Roe' has to be hidden");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasExpandedIconOnGroupingRow(new GroupRow("True"), false),
                        @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //test refresh after collapsing the first and second
                    dialog.ReportViewerPart
                        .ReportHeader.Refresh();

                    // After the second refresh both groups must stay collapsed. Data rows 0 and 4
                    // are both checked, along with both group icons.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpandedByRowIndex(index: 0, expectToBeVisible: false),
                        @"Fail : RVSP : After refresh action performed, Data rows with value as 'John Doe' under collapsed 'First' grouping row has to be hidden");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), false),
                        @"Fail : RVSP : After refresh action performed, First grouping row Expand/Collapse icon has to be in collapsed mode");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasRowExpandedByRowIndex(index: 4, expectToBeVisible: false),
                        @"Fail : RVSP : After refresh action performed, Data rows with value as 'Jane Roe' under collapsed 'Second' grouping row has to be hidden");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart
                        .GridView.HasExpandedIconOnGroupingRow(row: new GroupRow("True"), expectToBeExpanded: false),
                        @"Fail : RVSP : After refresh action performed, Second grouping row Expand/Collapse icon has to be in collapsed mode");
                }
                finally
                {
                    // Runs whether or not the assertions pass. It resets the header of the outer
                    // part, whose view was switched to the matrix view above.
                    reportViewerPart.ReportViewer.ReportHeader
                        .CheckReportHeaderDialogAndReset();
                }

            },
            driverPool: null,
            cacheLocalDriver: false);
        }

        /// <summary>
        /// Test to Verify the Change column position operation on drilled down report 
        /// to make sure that the drilled down report context passed well to new column position changed action.
        /// </summary>
        [Test]
        public void ChangeColumnPositionsTest()
        {
            // The page name and component id pick the grid report used for the column-move test.
            var pageName = "BasicGridViewTestPage";
            String componentId = "f82b7275-9285-41a6-96e2-7877b6d98994";


            WebTestRunner.RunTest((driver) =>
            {
                // Expected column data comes from AccountService for the current user context. The
                // grid is therefore compared with what the service returns, not with fixed
                // strings.
                var accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                // Account ids are sorted in ascending order to form the expected "Account Id"
                // column.
                string[] accountIDs = accounts.Select(t => { return t.AccountID; }).OrderBy(t => t).ToArray();

                // Emails are also ordered by AccountID, so position n in both arrays describes the
                // same account. For example, accounts with ids B and A give ids [A, B] and emails
                // [email of A, email of B].
                string[] accountEmails = accounts.OrderBy(t => t.AccountID)
                    .Select(t => string.Format("{0}", t.EmailAddress)).ToArray();

                // Make sure that the view is in switched to Grid Layout
                HomePage home = new HomePage(driver, folderId: RVSP_LIST_FOLDER_ID, pageName: pageName);
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>(componentId);
                // The part is first treated as a grid and then switched through the configuration
                // dialog to the tiles view, because the drill-down here starts from a tile.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                reportViewerPart
                    .ReportViewer.ReportHeader
                    .ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);
                // The part is looked up again after LoadView and marked as tiles before TilesView
                // is used.
                reportViewerPart = home.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Tiles;

                // Clicking tile 0 opens the drill dialog titled "Data", which is then handled as a
                // grid.
                reportViewerPart.ReportViewer.TilesView
                    .ClickOnTileByIndex(0);

                DrillReportDialog dialog =
                    new DrillReportDialog(home, dialogTitle: "Data");
                dialog.ReportViewerPart
                    .ReportViewMode = ReportViewMode.Grid;
                // eddressColIndex is the zero-based position of "Email Address" in colmns_Loaded:
                // "Account Id" is 0, "Account Type" is 1 and "Email Address" is 2.
                String emailAddressCol = "Email Address"; int eddressColIndex = 2;
                String[] colmns_Loaded = { "Account Id", "Account Type", "Email Address", "Entity Name" };
                // Moving "Email Address" to the front shifts "Account Id" from 0 to 1 and "Account
                // Type" from 1 to 2. "Entity Name" stays at 3.
                String[] colmns_Exp = { "Email Address", "Account Id", "Account Type", "Entity Name" }; //after change position of Email Address column to first place

                try
                {
                    // The loaded column order is asserted first, so the later order check proves
                    // the move changed it.
                    dialog.ReportViewerPart.GridView
                        .AssertExpectedColumnNames(colmns_Loaded,
                        message: "Fail : RVSP : Grid view Column names from loaded report viewer is not matching with expected values");

                    //Assert Email Address column data values and Column index 2 before moving column left
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView
                        .ColumnHasExpectedValuesWithWait(emailAddressCol, eddressColIndex, accountEmails, false, true),
                        @"Fail : RVSP : 'Email Address' Column data values not matching with expected values");

                    // Checks "Account Id" at index 0 against the sorted ids, which gives a
                    // baseline for its shift to index 1 after the move.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView
                        .ColumnHasExpectedValuesWithWait("Account Id", 0, accountIDs, false, true),
                        @"Fail : RVSP : 'Account ID' Column data values not matching with expected values");


                    //click on header configuration grid filter icon & change column position and assert column names
                    dialog.ReportViewerPart.ReportHeader
                        .ClickOnGridFilter().MoveColumnLeft(emailAddressCol, 2); //no need to wait as a wait condition available in the operation

                    // MoveColumnLeft is called on "Email Address" with 2, through the grid filter
                    // of the drill dialog. The column names are then expected to match colmns_Exp.
                    dialog.ReportViewerPart.GridView
                        .AssertExpectedColumnNames(colmns_Exp,
                        message: "Fail : RVSP : After performing move column operation, Grid view Column names not matching with expected values");


                    //Assert Email Address column data values in new index position - 0
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView
                        .ColumnHasExpectedValuesWithWait(emailAddressCol, 0, accountEmails, false, true),
                        @"Fail : RVSP : After performing move column operation, 'Email Address' Column data values not matching with expected values");
                    // "Account Id" is now expected at index 1 with the same sorted ids. This shows
                    // the data moved with the header and was not left behind.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView
                        .ColumnHasExpectedValuesWithWait("Account Id", 1, accountIDs, false, true),
                        @"Fail : RVSP : After performing move column operation, 'Account Id' Column data values not matching with expected values");

                }
                finally
                {
                    // Resets the outer part's header even if an assertion above failed, because
                    // that part was switched to the tiles view.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            },
            driverPool: null,
            cacheLocalDriver: false);
        }

        /// <summary>
        /// Test to verify the no "Add Column" link is available in "Grid filter" Configuration dialog
        /// to block country user on drilled down dialog
        /// </summary>
        [Test]
        public void NoAddColumnOnDrilledDownReport()
        {
            // The page name and component id pick the report used to check the add-column link in
            // the drill dialog.
            var pageName = "DefaultCollapseAndAddColumnTestPage";
            String componentId = "097b4928-b70a-4f78-8a9e-2df8ff03259c";


            WebTestRunner.RunTest((driver) =>
            {
                // Make sure that the view is in switched to Grid Layout
                HomePage home = new HomePage(driver, folderId: RVSP_LIST_FOLDER_ID, pageName: pageName);
                home.WaitForPortalSpinner();

                // SetMode returns the part, so the lookup and the switch to grid mode happen in
                // one expression before waiting on its spinner.
                ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>(componentId)
                    .SetMode(ReportViewMode.Grid);
                reportViewerPart.WaitUntilSpinnerGone();
                // Both the part and its grid view must report loaded before the view is switched,
                // so a page that failed to load fails here with its own message.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), String.Format("'{0}' Page not loaded", pageName));

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Report View not loaded with Grid View");

                //Switch to report viewMode to 'Title view'
                reportViewerPart
                    .ReportViewer.ReportHeader
                    .ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);
                // The part is fetched again after LoadView. The try starts here, so the finally
                // reset covers everything done after the view change.
                reportViewerPart = home.GetComponentByID<ReportViewerPart>(componentId);
                try
                {
                // Marks the part as tiles and waits, then checks that the part and its tiles view
                // both loaded before a tile is clicked.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                reportViewerPart.WaitUntilSpinnerGone();

                //Verify whether the viewmode on header is changed to Tile View
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), String.Format("'{0}' Page not loaded", pageName));
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TilesView.IsViewLoaded(),
                    "Report View not loaded with Tiles View");

                //Drill Down to report
                reportViewerPart.ReportViewer.TilesView
                    .ClickOnTileByIndex(0);
                // Clicking tile 0 opens the drill dialog titled "Data", whose report is then
                // handled as a grid.
                DrillReportDialog dialog =
                    new DrillReportDialog(home, dialogTitle: "Data");
                // The grid filter is opened on the dialog's header, and the test passes only when
                // HasAddColumnLink with columnIndex 2 returns false.
                dialog.ReportViewerPart
                    .ReportViewMode = ReportViewMode.Grid;


                //verify 'Add column' link is not available for report loaded from dialog
                FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.ReportHeader
                    .ClickOnGridFilter().HasAddColumnLink(columnIndex: 2),
                    @"Fail : Add column icon is visible on the drill report dialog grid view.");
                }
                finally
                {
                    // Resets the outer part's header after the tiles switch, whether or not the
                    // assertion passed.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }

            },
            driverPool: null,
            cacheLocalDriver: false);
        }

        [Test]
        public void SelectedRowStyleTest()
        {
            // Changes portal designer settings and puts them back in finally, so the row-click and
            // indicator settings do not leak into later tests.
            WebTestRunner.RunTest((driver) =>
            {

                // Settings are read for the current user context. The same object is changed and
                // then restored below.
                DesignerSettings designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());

                // Both original values are captured before try, so finally can restore them even
                // if the first change throws.
                Welnotec.Components.Page.ReportViewer.GridRowClickActionType oldType = designerSettings.RowLeftClickActionType;
                bool bShowSelectedRowIndicator = designerSettings.ShowSelectedRowIndicator;

                try
                {
                    // Sets left-click to select rows and turns the selected-row indicator on, then
                    // calls SaveSettings. Each report below is then opened with these settings in
                    // place.
                    designerSettings.RowLeftClickActionType = Welnotec.Components.Page.ReportViewer.GridRowClickActionType.SelectRow;
                    designerSettings.ShowSelectedRowIndicator = true;
                    TorveNor.ServiceLayer.ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    HomePage home = new HomePage(driver, folderId: RVSP_LIST_FOLDER_ID, pageName: GRID_VIEW_LIST_PAGE);
                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // One grid lists the reports under test. Each report is started from its row
                    // with the "Run Report" action.
                    ReportViewerPart reportViewerPart =
                        home.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e"); //Grid Formatting report
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report View not loaded with Grid View");

                    // "Selected Row Background (right indication)"
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ReportRowBackgroundRightIndicator", "Run Report");
                    // Starts the first report from its grid row and waits for the portal spinner.
                    // The RunReportDialog is then found by that report's name.
                    home.WaitForPortalSpinner();
                    var dialogReportViewer = new RunReportDialog(home, "ReportRowBackgroundRightIndicator");
                    dialogReportViewer.WaitUntilSpinnerGone();
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Loading the matrix view through the configuration dialog is followed by a
                    // new RunReportDialog, so MatrixView is used on an object created after the
                    // view change.
                    dialogReportViewer.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                    dialogReportViewer = new RunReportDialog(home, "ReportRowBackgroundRightIndicator");
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                    // Drilling into the "All Dimension" cell opens the drill dialog whose grid
                    // holds the selectable rows.
                    dialogReportViewer.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    home.WaitUntilSpinnerGone();

                    DrillReportDialog dialog = new DrillReportDialog(home, dialogTitle: "All Dimension x All Dimension data");
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Checks the indicator style for row 0. It then selects the row with id "1"
                    // and checks row 1. This report is expected to show RightOnly.
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.RightOnly);

                    dialog.ReportViewerPart.GridView.SelectRowById("1");

                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.RightOnly);

                    // Closes the drill dialog before its parent run dialog, in the reverse of the
                    // order they were opened. This returns to the report list grid for the next
                    // report.
                    dialog.Close();
                    dialogReportViewer.CloseReportDialog();

                    // "Selected Row Left (right indication)"
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ReportRowLeftRightIndicator", "Run Report");
                    // Same sequence for the next report. The left-and-right indicator report is
                    // expected to show BothSides on rows 0 and 1.
                    home.WaitForPortalSpinner();
                    dialogReportViewer = new RunReportDialog(home, "ReportRowLeftRightIndicator");
                    dialogReportViewer.WaitUntilSpinnerGone();
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialogReportViewer.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                    dialogReportViewer = new RunReportDialog(home, "ReportRowLeftRightIndicator");
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                    dialogReportViewer.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    home.WaitUntilSpinnerGone();

                    dialog = new DrillReportDialog(home, dialogTitle: "All Dimension x All Dimension data");
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.BothSides);

                    dialog.ReportViewerPart.GridView.SelectRowById("1");

                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.BothSides);

                    // Closes both dialogs in reverse order before the third report is run.
                    dialog.Close();
                    dialogReportViewer.CloseReportDialog();

                    // "Selected Row Background"
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ReportRowBackGround", "Run Report");
                    // Same sequence for the background report. Here the drill dialog is built
                    // straight after the matrix click, and BackGround is expected on rows 0 and 1.
                    home.WaitForPortalSpinner();
                    dialogReportViewer = new RunReportDialog(home, "ReportRowBackGround");
                    dialogReportViewer.WaitUntilSpinnerGone();
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialogReportViewer.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                    dialogReportViewer = new RunReportDialog(home, "ReportRowBackGround");
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                    dialogReportViewer.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    dialog = new DrillReportDialog(home, dialogTitle: "All Dimension x All Dimension data");
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.BackGround);

                    dialog.ReportViewerPart.GridView.SelectRowById("1");

                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.BackGround);

                    // Closes both dialogs before the last report is run.
                    dialog.Close();
                    dialogReportViewer.CloseReportDialog();

                    // "Selected Row Left (left indication)"
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ReportRowLeftIndicator", "Run Report");
                    // Same sequence for the left indicator report, which is expected to show
                    // LeftOnly on rows 0 and 1.
                    home.WaitForPortalSpinner();
                    dialogReportViewer = new RunReportDialog(home, "ReportRowLeftIndicator");
                    dialogReportViewer.WaitUntilSpinnerGone();
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialogReportViewer.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                    dialogReportViewer = new RunReportDialog(home, "ReportRowLeftIndicator");
                    dialogReportViewer.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                    dialogReportViewer.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    home.WaitUntilSpinnerGone();

                    dialog = new DrillReportDialog(home, dialogTitle: "All Dimension x All Dimension data");
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.LeftOnly);

                    dialog.ReportViewerPart.GridView.SelectRowById("1");

                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, Welnotec.Components.Page.ReportViewer.SelectedRowsStyle.LeftOnly);

                    // Closes the drill dialog and then the run dialog after the last style check.
                    dialog.Close();
                    dialogReportViewer.CloseReportDialog();
                }
                finally
                {
                    // Restores both captured settings and saves them again. This runs whether the
                    // style checks passed or threw.
                    designerSettings.ShowSelectedRowIndicator = bShowSelectedRowIndicator;
                    designerSettings.RowLeftClickActionType = oldType;

                    TorveNor.ServiceLayer.ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }

            },
           driverPool: null,
           cacheLocalDriver: false);
        }
    }
}
