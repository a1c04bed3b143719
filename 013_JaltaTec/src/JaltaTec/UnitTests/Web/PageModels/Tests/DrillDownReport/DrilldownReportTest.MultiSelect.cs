/*
 * Three browser-driven NUnit tests of the grid shown inside a report viewer's drill-down dialog.
 * Each test opens a portal page through WebTestRunner and switches the report viewer component on
 * it to Matrix view from the header configuration dialog. It then clicks the "All Dimension" by
 * "All Dimension" matrix cell to open a DrillReportDialog and puts that dialog's viewer in Grid
 * mode. Two tests check row multi-selection, by mouse clicks and by keyboard. The third checks
 * that group rows collapse and expand and that the collapsed state survives a refresh. Each test
 * resets the outer component's report header in a finally block.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [TestFixture]
    // ReSharper disable once InconsistentNaming
    internal partial class DrilldownReportTest : BaseUnitTest
    {

        /// <summary>
        /// Checks multi-selection by mouse: selecting rows one at a time, the group actions list,
        /// deselecting single rows, the select-all toggle, and hiding the selection icons when
        /// single-select mode is turned on.
        /// </summary>
        [Test]
        public void MultiSelectTest()
        {
            var pageName = "ReportViewerWithCustomDataType";
            // Identifies the report viewer component on the page; MultiSelectionByKeysTest uses
            // the same page and ID.
            var componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            WebTestRunner.RunTest(driver =>
                {
                    var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                    // Waits up to five seconds for the portal spinner before the component is
                    // looked up.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var rvspPage = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    rvspPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // The try starts once the component has been found, so the reset in finally
                    // runs for every change made from the configuration dialog onward, including
                    // when an assertion throws.
                    try
                    {
                        var header = rvspPage.ReportViewer.ReportHeader;
                        var headerDialog = header.ClickOnConfigurationIcon();
                        headerDialog.LoadView(ReportViewMode.Matrix);

                        // The component is fetched again after LoadView, so the calls below act on
                        // the component as it stands after the view change rather than on the
                        // model taken before it.
                        rvspPage = homePage.GetComponentByID<ReportViewerPart>(componentId);
                        rvspPage.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                        FrameworkUnitTestAssertion.Assert(rvspPage.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                        FrameworkUnitTestAssertion.Assert(rvspPage.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Tiles View");
                    
                        // Clicking the matrix cell opens the drill-down dialog; the title passed
                        // to DrillReportDialog below pairs the same row and column names.
                        rvspPage.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension","All Dimension");

                        // Waits for the spinner before the dialog model is built over the newly
                        // opened dialog.
                        homePage.WaitUntilSpinnerGone();
                        var drillReportDialog = new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                        var reportViewerPart = drillReportDialog.ReportViewerPart;
                        reportViewerPart.ReportViewMode = ReportViewMode.Grid;

                        // Multi-select is switched on from the grid filter of the dialog's own
                        // header; the row selection icons checked below are expected only after
                        // this is applied.
                        reportViewerPart.ReportHeader.ClickOnGridFilter()
                            .ToggleMultiSelect()
                            .Apply();

                        // Row indexes are zero-based, so firstRow, secondRow and thirdRow are rows
                        // 0, 1 and 2.
                        const int firstRow = 0;
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectionIconVisible(firstRow),
                            "Fail: Drilldown: Multi-Selection Icon for first row is not visible");
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(firstRow);
                        // The second argument is the expected state, checked; the same call with a
                        // negated result is used later to confirm that a row was unchecked.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(firstRow, true, 2),
                            "Fail: Drilldown: Multi-Selection Icon for first row is not checked after clicking on it");

                        const int secondRow = 1;
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectionIconVisible(secondRow),
                            "Fail: Drilldown: Multi-Selection Icon for second row is not visible");
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(secondRow);
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(secondRow, true, 2),
                            "Fail: Drilldown: Multi-Selection Icon for second row is not checked after clicking on it");

                        const int thirdRow = 2;
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectionIconVisible(thirdRow),
                            "Fail: Drilldown: Multi-Selection Icon for third row is not visible");
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(thirdRow);
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(thirdRow, true, 2),
                            "Fail: Drilldown: Multi-Selection Icon for third row is not checked after clicking on it");

                        // Three separate clicks on rows 0, 1 and 2 should leave exactly three rows
                        // selected.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount() == 3,
                            $"Fail: Drilldown: After multi-selection action performed it is expected that 3 rows will be selected but they are not selected here.");

                        // GroupActions is built from the driver rather than from the drill dialog,
                        // and is expected to appear once rows are selected.
                        var groupActionsDialog = new GroupActions(driver);
                        FrameworkUnitTestAssertion.Assert(groupActionsDialog.IsVisibleWithWait(), $"Fail: Drilldown: Group Action List dialog box is not visible after multi-selection operation performed");
                        // The action label carries the selection count, here 3/3 after three rows
                        // were selected.
                        FrameworkUnitTestAssertion.Assert(groupActionsDialog.HasActionPresent("Delete 3/3"), "Group actions dialog not showing correct actions.");

                        // Un-select second row
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(secondRow);
                        // A second click on an already checked row toggles it off, so the
                        // assertion is negated.
                        FrameworkUnitTestAssertion.Assert(!reportViewerPart.GridView.HasRowSelectIconChecked(secondRow, true, 2),
                            "Fail: Drilldown: Multi-Selection Icon for second row (which is already checked) is not un-checked after clicking on it ");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount() == 2,
                            "Fail: Drilldown: After 1 row deselected form 3 selected rows, it is expected that 2 rows are be selected. But here count is not 2.");

                        // Un-select third row
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(thirdRow);
                        // The count goes from 3 to 2 to 1: only row 0 remains selected.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount() == 1,
                            "Fail: Drilldown: After 2 rows deselected form 3 selected rows, it is expected that 1 row is selected. But here count is not 1.");

                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasSelectAllIconVisible(), "Fail: Drilldown: After multi- selection enabled, Select all icon not visible");

                        // With one row selected, SelectAllRows selects every row; the drill-down
                        // data is expected to hold exactly five rows.
                        reportViewerPart.GridView.SelectAllRows();
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount() == 5,
                            "Fail: Drilldown: After selecting all rows by clicking select all button, It is expected that all 5 rows will be selected, but selected row count is not 5.");

                        // The same call made while all rows are selected clears the selection, so
                        // the count drops from 5 to 0.
                        reportViewerPart.GridView.SelectAllRows();
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount() == 0,
                            "Fail: Drilldown: After deselecting all rows by clicking deselect all button, It is expected that 0 rows will be selected, but selected row count is not 0.");

                        // Switching to single-select is expected to hide both the select-all icon
                        // and the per-row selection icons.
                        reportViewerPart.ReportHeader.EnableSingleSelectMode();
                        FrameworkUnitTestAssertion.Assert(!reportViewerPart.GridView.HasSelectAllIconVisible(), "Fail: Drilldown: After Single- selection enabled, select all icon should not be visible");
                        FrameworkUnitTestAssertion.Assert(!reportViewerPart.GridView.HasRowSelectionIconVisible(firstRow), "Fail: Drilldown: Multi-Selection Icon for first row is visible is still visible when Single-Select is enabled");
                    }
                    finally
                    {
                        // Resets the outer component's header, not the drill dialog's, through the
                        // model re-fetched after the view change.
                        rvspPage.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }
                },null,false);
        }

        /// <summary>
        /// Checks multi-selection by keyboard: Shift range selection, Shift with arrow keys in both
        /// directions, and select-all by keys, clearing the selection between scenarios by
        /// switching modes.
        /// </summary>
        [Test]
        public void MultiSelectionByKeysTest()
        {
            var pageName = "ReportViewerWithCustomDataType";
            var componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            WebTestRunner.RunTest(driver =>
                {
                    var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var rvspPage = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    rvspPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    try
                    {
                        var header = rvspPage.ReportViewer.ReportHeader;
                        var headerDialog = header.ClickOnConfigurationIcon();
                        headerDialog.LoadView(ReportViewMode.Matrix);
                        rvspPage = homePage.GetComponentByID<ReportViewerPart>(componentId);
                        rvspPage.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                        FrameworkUnitTestAssertion.Assert(rvspPage.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                        FrameworkUnitTestAssertion.Assert(rvspPage.ReportViewer.MatrixView.IsViewLoaded(), "Report View not loaded with Tiles View");

                        rvspPage.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension","All Dimension");

                        homePage.WaitUntilSpinnerGone();
                        var drillReportDialog = new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                        var reportViewerPart = drillReportDialog.ReportViewerPart;
                        reportViewerPart.ReportViewMode = ReportViewMode.Grid;

                        reportViewerPart.ReportHeader.ClickOnGridFilter()
                            .ToggleMultiSelect()
                            .Apply();

                        const int firstRow = 0;
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectionIconVisible(firstRow),
                            "Fail: RVSP: Multi-Selection Icon for first row is not visible");
                        // Clicking row 0 gives the keyboard range selection below a starting row.
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(firstRow);
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(firstRow, true, 2),
                            "Fail: RVSP: Multi-Selection Icon for first row is not checked after clicking on it");

                        // The Shift selection to row 2 should cover rows 0 through 2, so rows 1
                        // and 2 become checked and the count is 3.
                        reportViewerPart.GridView.DoMultipleSelectionByShiftKey(2);
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(1, true, 2),
                            "Fail: RVSP: Multi-Selection Icon for second row is not checked after performing multi-select action by using shift key");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(2, true, 2),
                            "Fail: RVSP: Multi-Selection Icon for third row is not checked after performing multi-select action by using shift key");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount()==3,"Fail: RVSP: After performing multi-select action by using shift key, It is expected that 3 rows will be selected");

                        // Switching to single-select and back to multi-select clears the previous
                        // selection; without this the count of 3 asserted after the arrow-key step
                        // would not hold.
                        reportViewerPart.ReportHeader.EnableSingleSelectMode();
                        reportViewerPart.ReportHeader.EnableMultiSelectMode();

                        const int thirdRow = 2;
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectionIconVisible(thirdRow),
                            "Fail: RVSP: Multi-Selection Icon for third row is not visible");
                        // Row 2 becomes the starting row for the arrow-key selection.
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(thirdRow);
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(thirdRow, true, 2),
                            "Fail: RVSP: Multi-Selection Icon for third row is not checked after clicking on it");

                        // Two Shift+ArrowDown steps from row 2 extend the selection to rows 3 and
                        // 4, giving rows 2 to 4, a count of 3.
                        reportViewerPart.GridView.DoMultipleRowsSelectionByNavigationKeys("down",2);
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(3, true, 2),
                            "Fail: RVSP: Multi-Selection Icon for forth row is not checked after performing multi-select action by using shift + ArrowDown key");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(4, true, 2),
                            "Fail: RVSP: Multi-Selection Icon for fifth row is not checked after performing multi-select action by using + ArrowDown key");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount()==3,
                            "Fail : After performing multi-select action by using shift+ArrowDown keys, It is expected that 3 rows will be selected");

                        // Four Shift+ArrowUp steps from row 4 reach row 0. The asserted result,
                        // rows 0 and 1 checked and a count of 3, is a range from row 2 up to row 0
                        // rather than from row 4, which would give 5.
                        reportViewerPart.GridView.DoMultipleRowsSelectionByNavigationKeys("up", 4);
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(1, true, 2), "Fail: RVSP: Multi-Selection Icon for second row is not checked after performing multi-select action by using shift+ArrowUp key");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowSelectIconChecked(0, true, 2), "Fail: RVSP: Multi-Selection Icon for first row is not checked after performing multi-select action by using shift+ArrowUp key");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount() == 3, 
                            "Fail: RVSP: After performing multi-select action by using shift+ArrowUp keys, It is expected that 3 rows will be selected");
                        
                        // The same mode switch clears the selection again, and row 0 is clicked so
                        // that a row is selected before the select-all key shortcut is sent.
                        reportViewerPart.ReportHeader.EnableSingleSelectMode();
                        reportViewerPart.ReportHeader.EnableMultiSelectMode();
                        reportViewerPart.GridView.ClickOnMultiSelectIconFromRow(firstRow);
                       
                        reportViewerPart.GridView.SelectAllRowsByKeys();
                        // Select-all by keys, like the select-all button, should select all five
                        // rows of the drill-down data.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.GetSelectedRowsCount() == 5,
                            "Fail: RVSP: After selecting all rows by Ctrl+A, It is expected that all 5 rows will be selected, but selected row count is not 5.");
                    }
                    finally
                    {
                        // As in MultiSelectTest, the outer component's header is reset whether or
                        // not the assertions pass.
                        rvspPage.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }
                },null,false);
        }
        
        /// <summary>
        /// Checks collapsing and expanding of grouped grid rows in the drill dialog, by header
        /// commands and by clicking group rows, and that collapsed groups stay collapsed after a
        /// refresh.
        /// </summary>
        [Test]
        public void RowCollapseExpandTest()
        {
            var pageName = "DefaultSortedGroupedReportsPage";
            WebTestRunner.RunTest(driver =>
                {
                    var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var rvspPage = homePage.GetComponentByID<ReportViewerPart>("d5cd386b-f1ba-4171-a361-23ffe89c1afc");
                    rvspPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Waits for the viewer's spinner before the configuration icon is clicked.
                    rvspPage.ReportViewer.WaitUntilSpinnerGone();
                    var reportHeaderDialog = rvspPage.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportHeaderDialog.LoadView(ReportViewMode.Matrix);

                    // Fetched again after LoadView, as in the other tests, before the matrix cell
                    // is clicked.
                    rvspPage = homePage.GetComponentByID<ReportViewerPart>("d5cd386b-f1ba-4171-a361-23ffe89c1afc");
                    rvspPage.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    rvspPage.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension","All Dimension");

                    homePage.WaitUntilSpinnerGone();
                    var drillReportDialog = new DrillReportDialog(homePage,"All Dimension x All Dimension data");
                    var reportViewerPart = drillReportDialog.ReportViewerPart;
                    reportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    // All setup above runs outside the try, so the reset in finally only runs once
                    // the drill dialog has opened.
                    try
                    {
                        // The grid is expected to open with groups expanded, so data row 0 starts
                        // out visible; the second argument is the expected expanded state.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0,true,5), "Fail : RVSP : Report loaded in GridView expanded mode, still first row is collapsed");
                        // CollapseAllGroupings and ExpandAllGroupings are reached from the header
                        // dialog, so the dialog is opened and checked first.
                        reportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");
                       
                        reportViewerPart.ReportHeader.CollapseAllGroupings();
                        // After collapsing all groups, data row 0 is expected to be hidden.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0,false,5), "Fail : RVSP : After grid collapse action performed, first row need to be in collapse mode");

                        reportViewerPart.ReportHeader.ExpandAllGroupings();
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0,true,5), "Fail : RVSP : After grid expand action performed, first row need to be in expanded mode");

                        // GroupRow("False") targets the group header whose value is False; data
                        // row 0 sits under it, and clicking the header toggles that group.
                        reportViewerPart.GridView.ClickOnGropingRow(new GroupRow("False"));
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0, false, 5), "Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasExpandedIconOnGroupingRow( new GroupRow("False"), false), "Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                        // A second click on the same group header expands it again, showing row 0
                        // and switching the icon to expanded.
                        reportViewerPart.GridView.ClickOnGropingRow(new GroupRow("False"));
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0, true, 5), "Fail : RVSP : after expanded first grouping row, its data rows has to be visible, but they are not.");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), true), "Fail : RVSP : After grid expand action performed on first grouping row, its Expand/Collapse icon has to be in expanded mode");

                        // A third click leaves the False group collapsed, the state that the
                        // refresh below must keep.
                        reportViewerPart.GridView.ClickOnGropingRow(new GroupRow("False"));
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0, false, 5), "Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), false), "Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                        // After refreshing, the False group must still be collapsed, with row 0
                        // hidden and a collapsed icon.
                        reportViewerPart.ReportHeader.Refresh();
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0, false, 5), "Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), false), "Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                        // Collapses the True group; data row 3 sits under it, so after this both
                        // groups are collapsed.
                        reportViewerPart.GridView.ClickOnGropingRow(new GroupRow("True"));
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(3, false, 5), "Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("True"), false), "Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                        // A second refresh must keep both groups collapsed: rows 0 and 3 hidden
                        // and both icons in collapsed state.
                        reportViewerPart.ReportHeader.Refresh();
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(0, false, 5), "Fail : RVSP : After refresh action performed, Data rows under collapsed 'First' grouping row has to be hidden");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("False"), false), "Fail : RVSP : After refresh action performed, First grouping row Expand/Collapse icon has to be in collapsed mode");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasRowExpanded(3, false, 5), "Fail : RVSP : After refresh action performed, Data rows under collapsed 'Second' grouping row has to be hidden");
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("True"), false), "Fail : RVSP : After refresh action performed, Second grouping row Expand/Collapse icon has to be in collapsed mode");
                    }
                    finally
                    {
                        // Resets the outer component's header, not the drill dialog's, as in the
                        // other two tests.
                        rvspPage.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }
                },null,false);
        }
    }
}
