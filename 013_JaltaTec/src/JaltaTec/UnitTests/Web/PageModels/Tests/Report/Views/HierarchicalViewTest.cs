/*
 * Drives report viewer parts in a browser through Selenium, under NUnit, to check how the
 * hierarchical view of a report shows, pages, filters, sorts, colors and selects rows against
 * fixed test data. Each test passes a lambda to WebTestRunner.RunTest, opens a named page in the
 * FOLDERID folder, waits for the portal spinner, looks up a ReportViewerPart by component id, and
 * sets or switches its view mode before asserting. Many row methods take either a zero-based
 * visible row index (int) or a row id (string), so expanding a row moves the indexes of the rows
 * below it. Tests that change search, filters, sorting, column order or selection mode run that
 * work in try and call CheckReportHeaderDialogAndReset in finally, because several tests reuse the
 * same component and start by asserting its default row order.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using WebPageModel = JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Test Class for Report Viewer with Hierarchical View.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    [TestFixture]
    public class HierarchicalViewTest : BaseUnitTest
    {
        /// <summary>
        /// Folder identifier passed to every HomePage constructor in this class. Each page name
        /// used below is looked up inside this folder, so a page moved to another folder breaks
        /// every test that opens it.
        /// </summary>
        private const string FOLDERID = "febd56bb-1e28-11e9-b3bb-902b34b816c8";

        /// <summary>
        /// Test to check whether the normal hierarchical report is loading as expected.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Covers the hierarchical view end to end on two viewers of one page: one whose
            // default is the grid view and one whose default is the hierarchical view. It switches
            // modes back and forth, checks which rows carry expand/collapse icons, expands and
            // collapses rows, compares paging between views, reorders columns and checks that a
            // refresh keeps the new order.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "Hierarchical View Test Page");
                // The spinner wait comes before any component lookup, so that GetComponentByID
                // runs against the page after it has finished loading.
                homePage.WaitForPortalSpinner();

                // After a lookup, the ReportViewMode property is set to the mode the next
                // assertion treats as that viewer's default view. Changes of mode at runtime go
                // through CommonReportViewTest.SwitchViewMode instead.
                ReportViewerPart reportViewerWithDefaultDataView = homePage.GetComponentByID<ReportViewerPart>("8af37dd3-67d6-4d39-a0e3-46d34c0a553c");
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                ReportViewerPart reportViewerWithDefaulHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                reportViewerWithDefaulHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;

                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");

                // Row selection on load is checked by row id "0", the first top-level row, before
                // anything else on the page has been clicked.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.HasRowSelected("0", 10), $"Fail: On report load having hierarchical view, first row is not selected by default.");

                // The viewer whose default is the grid view is switched to hierarchical here,
                // outside the try block. The try block that follows covers the steps that change
                // state which the finally block then resets.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultDataView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: reportViewerWithDefaultDataView as Hierarchical view is not loaded , after Changing mode at runtime. ");

                try
                {
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithDefaultDataView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), $"Fail: reportViewerWithDefaultDataView is not loaded with data view, after changing mode at runtime from Hierarchical to data view.");
                    
                    // The configuration icon is clicked once to open the header dialog and once
                    // more to close it, so the dialog is closed again before the view is switched.
                    // The report has no grouping, so the expand/collapse action must be missing
                    // from that dialog.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse), $"Fail : RVSP : As no grouping is applied, expected collapse-expand button should not be displayed on configuration Dialog, but its displayed.");
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultDataView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: reportViewerWithDefaultDataView as Hierarchical view is not loaded , after Changing mode at runtime. ");

                    // Only top-level rows are visible at this point. Index 0 and index 2 have
                    // children and show the icon, and index 1 has no children and shows none.
                    // Together these checks pin the shape of the test data.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(0), $"Fail : Expand/Collapse icon is not present on row with index 0 'Grand Parent' of reportViewerWithDefaultDataView");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(1), $"Fail : Expand/Collapse icon is present on row with index 1 'Cousin' of reportViewerWithDefaultDataView , which don't have ant child row.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(2), $"Fail : Expand/Collapse icon is present on row with id 11 'Grand Uncle' of reportViewerWithDefaultDataView");

                    // Expanding index 0 puts its children directly below it, so the indexes of
                    // later rows move down. Index 1 now reads "Father" and index 2 reads "Uncle".
                    // The check that index 2 is not expanded therefore looks at the newly shown
                    // child row, not at the top-level row that sat at index 2 before.
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(2), $"Fail:Row with index 2 'Grand Uncle' of reportViewerWithDefaultDataViewis not in collapsed state.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:Row with index 0 'Grand Parent' is not expanded after clicking on its expand/collapse icon. ");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowVisibleWithIndex(1), $"Fail:Row with index 1 'Father' is not visible, after expanding its parent row having id 0");
                    string entityName = reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetCellValue("1", "Entity Name", 1);
                    FrameworkUnitTestAssertion.Assert(entityName == "Father", $"Fail:Row with id 2 does not have expected entity name. Expected 'Father', getting '{entityName}'");
                    entityName = reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetCellValue("2", "Entity Name", 1);
                    FrameworkUnitTestAssertion.Assert(entityName == "Uncle", $"Fail:Row with id 3 does not have expected entity name. Expected 'Uncle', getting '{entityName}'");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(2), $"Fail : Expand/Collapse icon is present on row with index 2 'Uncle' of reportViewerWithDefaultDataView");

                    // Expanding index 2 shows its children at indexes 3 and 4. The values read
                    // back are "Child 5" at "3" and "Child 4" at "4", which fixes the order of
                    // children under that parent. Index 1 keeps its icon but stays collapsed,
                    // because only index 2 was clicked.
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(2);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(2), $"Fail:Row with index 2 'Uncle' is not expanded after clicking on its expand/collapse icon. ");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowVisibleWithIndex(4), $"Fail:Row with index 4 'Child 4' is not visible, after expanding its parent row having index 2 Uncle'");
                    entityName = reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetCellValue("4", "Entity Name", 1);
                    FrameworkUnitTestAssertion.Assert(entityName == "Child 4", $"Fail:Row with id 10 does not have expected entity name. Expected 'Child 4', getting '{entityName}'");
                    entityName = reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetCellValue("3", "Entity Name", 1);
                    FrameworkUnitTestAssertion.Assert(entityName == "Child 5", $"Fail:Row with id 9 does not have expected entity name. Expected 'Child 5', getting '{entityName}'");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(3), $"Fail : Expand/Collapse icon is present on row with index 3 'Child 5' of reportViewerWithDefaultDataView");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(1), $"Fail : Expand/Collapse icon is not present on row with index 1 'Father' of reportViewerWithDefaultDataView");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(1), $"Fail:Row with index 1 'Father' is not expanded after clicking on its expand/collapse icon. ");

                    // Index 0 is collapsed and expanded again. The view must remember how its
                    // descendants were left: index 2 is still expanded and index 1 is still
                    // collapsed.
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:Row with id 0 is not collapsed after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.AssertRowsExpanded(new int[] { 0, 2 }, "Fail :- Rows are not in expanded state, when collapsing/expanding its parent row.");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(1), $"Fail:Row with index 2 'Father' is not in collapsed mode, when collapsing/expanding its parent row. ");

                    // This checks the viewer whose default is the hierarchical view. Here the page
                    // size counts only top-level rows, so with 3 parents and 6 rows per page (the
                    // figure the messages give) no paging bar is shown. In the grid view, after
                    // the switch, every data row counts: 6 rows fill the first page and a paging
                    // bar appears. The count read before each wait only feeds the failure message.
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HasPagingControlsDisplayed(2), $"Fail: Pagination bar is displayed on Hierarchical view of reportViewerWithDefaulHierarchicalView which has 3 parent rows, given 6 - Rows Per Page");
                    int count = reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on Hierarchical view of reportViewerWithDefaulHierarchicalView on report load, Expected '3' Getting '{count}'.");

                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithDefaulHierarchicalView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.IsViewLoaded(), $"Fail: reportViewerWithDefaulHierarchicalView is not loaded with data view on, after changing mode at runtime from Hierarchical to data view.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HasPagingControlsDisplayed(2), $"Fail: Pagination bar is not displayed on grid view of reportViewerWithDefaulHierarchicalView.");
                    count = reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows when pagination is applied on grid view of reportViewerWithDefaulHierarchicalView when switching from Hierarchical view, Expected '6' Getting '{count}'.");

                    // Switching back must restore the hierarchical rules: the paging bar is gone
                    // again and 3 top-level rows are shown, even though the grid view had a paging
                    // bar just before.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaulHierarchicalView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: reportViewerWithDefaulHierarchicalView is not loaded with Hierarchical view on, after changing mode at runtime from data to Hierarchical view.");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HasPagingControlsDisplayed(2), $"Fail: Pagination bar is displayed on Hierarchical view of reportViewerWithDefaulHierarchicalVie which has 3 parent rows, given 6 - Rows Per Page, after changing mode at runtime from Hierarchical to data view.");
                    count = reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on Hierarchical view of reportViewerWithDefaulHierarchicalView when switching from data view having pagination bar, Expected '3' Getting '{count}'.");

                    // The default column order is [Entity Id, Entity Name, Parent Id, Name], so
                    // Entity Id is at column index 0, Entity Name at 1, Parent Id at 2 and Name at
                    // 3. Other calls in this file pass these same column indexes next to the
                    // column names.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertExpectedColumnNames(new string[] { "Entity Id", "Entity Name", "Parent Id", "Name" }, $"Fail: Columns of reportViewerWithDefaulHierarchicalView are not in expected sequence.", 5);
                    // Read as positions moved, the two moves give the expected order. Entity Id
                    // moved right by 2 gives [Entity Name, Parent Id, Entity Id, Name]. Parent Id
                    // moved left by 1 then gives [Parent Id, Entity Name, Entity Id, Name]. Each
                    // move waits for the spinner, so the second move starts only after the first
                    // one has been applied.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.ClickOnGridFilter().MoveColumnRight("Entity Id", 2);
                    reportViewerWithDefaulHierarchicalView.WaitUntilSpinnerGone();
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.ClickOnGridFilter().MoveColumnLeft("Parent Id", 1);
                    reportViewerWithDefaulHierarchicalView.WaitUntilSpinnerGone();
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertExpectedColumnNames(new string[] { "Parent Id", "Entity Name", "Entity Id", "Name" }, $"Fail: After column interchange,columns of reportViewerWithDefaulHierarchicalView are not in expected sequence.", 5);
                    // A header refresh must keep the customized column order. The same assertion
                    // is repeated after the refresh, with only its message changed.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.Refresh();
                    reportViewerWithDefaulHierarchicalView.WaitUntilSpinnerGone();
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertExpectedColumnNames(new string[] { "Parent Id", "Entity Name", "Entity Id", "Name" }, $"Fail: Refreshing report after column interchange then columns of reportViewerWithDefaulHierarchicalView are not in expected sequence.", 5);

                    // After the reorder, Entity Id sits at column index 2 instead of 0, so the
                    // column index passed here follows the new order. The values stay "1", "3",
                    // "2", the same top-level order that ColumnFilteringTest and SortingTest check
                    // at index 0.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 2, new string[] { "1", "3", "2" }, $"Fail: After column interchange, not getting expected Values on 'Entity Id' column of reportViewerWithDefaulHierarchicalView ");
                }
                finally
                {
                    // Both viewers are reset in finally, so that the column moves and mode
                    // switches made here do not stay behind, even when an assertion in the try
                    // block throws. Later tests on the same component ids begin by asserting its
                    // default state.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }

             }, null, false);
        }

        /// <summary>
        /// Test to check color rule on hierarchical report.
        /// </summary>
        [Test]
        public void ColorRuleTest()
        {
            // Checks color rules in the hierarchical view, first on whole rows (row background and
            // the color of the circle icon) and then on cells of the Name column. Each case is
            // checked both while the row is not selected and while it is selected. Nothing here
            // changes the report's settings, so there is no try/finally reset.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "Hierarchical View Test Page");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerWithDefaulHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                reportViewerWithDefaulHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");

                // Selecting row "0" first makes sure row "2" is not selected. This way the first
                // colors read on row "2" are its not-selected colors.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.HasRowSelected("2", 2), $"Fail: Expected row with id 2 on reportViewerWithDefaulHierarchicalView should not be selected, but it is selected.");
                // Row "2" has a color rule and row "1" does not. The plain row's not-selected
                // background is used as the reference that the rule color must differ from.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(255, 0, 0, 1)", "Fail : Row with color Rule applied & rowID: 6 does not have expected background-color, when it's not selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertRowBackgroundColor("1", "rgba(255, 255, 255, 1)", "Fail : Row with color Rule not applied & rowID: 1 does not have expected background-color, when it's not selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.Circle, "Fail :Row with color Rule applied & rowID: 2 does not have default Circle icon and expected color on the icon, when it's not selected", "rgba(0, 176, 80, 1)");

                // Once row "2" is selected, the rule gives it a different background and a
                // different icon color from its not-selected state, so selection does not fall
                // back to the default selected color.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.SelectRowById("2");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.HasRowSelected("2", 2), $"Fail: Expected row with id 2 on reportViewerWithDefaulHierarchicalView to be selected after selecting it, but it's not selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(255, 255, 0, 1)", "Fail : Row with color Rule applied & rowID: 2 does not have expected background-color, when it's selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.Circle, "Fail :Row with color Rule applied & rowID: 2 does not have default Circle icon and expected color on the icon, when it's selected", "rgba(84, 36, 120, 1)");

                // Row "1" has no rule, so when it is selected it shows the plain selected
                // background. ColorFlowTest expects the same value for a selected row without a
                // rule.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.HasRowSelected("1", 2), $"Fail: Expected row with id 1 on reportViewerWithDefaulHierarchicalView to be selected after selecting it, but it's not selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertRowBackgroundColor("1", "rgba(209, 237, 255, 1)", "Fail : Row with color Rule not applied & rowID: 1 does not have expected background-color, when it's selected.");

                // Rows "4" and "5" are child rows, so index 0 and then index 2 are expanded to
                // make them visible before their cells are checked.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:Row with index 0 'GrandParent' is not expanded after clicking on its expand/collapse icon. ");

                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(2);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(2), $"Fail:Row with index 2 'Uncle' is not expanded after clicking on its expand/collapse icon. ");

                FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.HasRowSelected("5", 2), $"Fail: Expected row with id 2 on reportViewerWithDefaulHierarchicalView should not be selected, but it is selected.");
                // In the AssertCellColor calls the Name column is found by its name and its column
                // index 3. The cell of row "4" has no rule and must have a background with alpha
                // 0, so nothing shows behind it.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertCellColor(false, "5", "Name", 3, "rgba(192, 0, 0, 1)", "Fail : On cell of 'Name' column with color Rule applied & rowID: 5 does not have expected background-color when it's not selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertCellColor(false, "4", "Name", 3, "rgba(255, 255, 255, 0)", "Fail : On cell of 'Name' column with color Rule not applied & rowID: 4 does not have expected background-color when it's not selected.");
                 reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.CheckIconByIconType("5", RowIconType.Circle, "Fail : Cell of 'Name' column with color Rule applied & rowID: 5 does not have default Circle icon with expected background color on the icon, when it's not selected", "rgba(0, 67, 200, 1)", 3);

                // Clicking a data cell must also select its row. After that, the cell background
                // and the icon color are both checked again.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.SelectDataCell("5", "Name", 3);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.HasRowSelected("5", 2), $"Fail: Expected row with id 5 on reportViewerWithDefaulHierarchicalView to be selected after clicking on its column cell, but it's not selected.");
                // In the test data the selected cell background equals the icon color of the
                // not-selected state. Read each expected color with its selected or not-selected
                // state in mind.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertCellColor(false, "5", "Name", 3, "rgba(0, 67, 200, 1)", "Fail : On cell of 'Name' column with color Rule applied & rowID: 5 does not have expected background-color when it's selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.CheckIconByIconType("5", RowIconType.Circle, "Fail : Cell of 'Name' column with color Rule applied & rowID: 5 does not have default Circle icon with expected background color on the icon, when it's selected", "rgba(255, 0, 0, 1)", 3);

                // Selecting the cell of row "4", which has no rule, must leave its background with
                // alpha 0 even while selected.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.SelectDataCell("4", "Name", 3);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.HasRowSelected("4", 2), $"Fail: Expected row with id 4 on reportViewerWithDefaulHierarchicalView to be selected after clicking on its column cell, but it's not selected.");
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertCellColor(false, "4", "Name", 3, "rgba(255, 255, 255, 0)", "Fail : On cell of 'Name' column with color Rule not applied & rowID: 4 does not have expected background-color when it's selected.");

            }, null, false);
        }

        /// <summary>
        /// Test to check color adn icon flow on hierarchical report.
        /// </summary>
        [Test]
        public void ColorFlowTest()
        {
            // Checks color flow on a second page, using several viewers that differ in the icon
            // shown on a row: Circle, GhostCircle, none, plus one more viewer. Between the first
            // three viewers the background colors are the same. What changes is whether the flow
            // color ends up on the icon or on the row text.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "HierarchicalViewColorIconFlowTestPage");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerForColorFlowOnSample0Color = homePage.GetComponentByID<ReportViewerPart>("f2a1ba31-b4bb-4760-89b4-9087fe74054b");
                reportViewerForColorFlowOnSample0Color.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");

                // Row "0" has no rule. It is checked while selected and again after selecting row
                // "1", so both its selected and not-selected colors are compared with the
                // defaults, with black text in both states.
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.SelectRowById("0");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowBackgroundColor("0", "rgba(209, 237, 255, 1)", "Row with Rule not applied & rowID: 0 does not have expected background color when it is selected.");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowForegroundColor("0", "rgba(0, 0, 0, 1)", "Fail : Row with Rule not applied & rowID: 0 does not have expected foreground color when it is selected.");

                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.SelectRowById("1");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowBackgroundColor("0", "rgba(255, 255, 255, 1)", "Fail : Row with Rule not applied & rowID: 0 does not have expected background color when it is not selected.");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowForegroundColor("0", "rgba(0, 0, 0, 1)", "Fail : Row with Rule not applied & rowID: 0 does not have expected foreground color when it is not selected.");

                // Row "2" carries a Circle icon, so the flow color goes to the icon and the text
                // keeps the default black foreground.
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(171, 116, 213, 1)", "Fail : Selected row with ID 2 expected to have color applied through color flow");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)", "Fail : Non-selected row with ID 2 expected to have default color as there is Circle Icon present on row");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.Circle, "Fail: On Non-selected row with ID '2', Circle icon does not have expected color applied through color flow", "rgba(112, 48, 160, 1)");

                // When row "2" is selected the flow gives other colors: a different background,
                // and a different icon color for the same Circle icon.
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.SelectRowById("2");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(55, 255, 146, 1)", "Fail : Selected Row with ID 2 expected to have color applied through color flow");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)", "Fail : Selected row with ID 2 expected to have default color as there is Circle Icon present on row");
                reportViewerForColorFlowOnSample0Color.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.Circle, "Fail: On Selected Row with ID '2', Circle icon does not have expected color applied through color flow", "rgba(0, 176, 80, 1)");

                // The GhostCircle viewer uses the same backgrounds as the Circle viewer. Only the
                // icon type passed to CheckIconByIconType changes.
                ReportViewerPart reportViewerForColorFlowOnSample0GhostColor = homePage.GetComponentByID<ReportViewerPart>("fc1a30f3-9397-4035-9527-c8e0f0c7e25f");
                reportViewerForColorFlowOnSample0GhostColor.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerForColorFlowOnSample0GhostColor.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                reportViewerForColorFlowOnSample0GhostColor.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(171, 116, 213, 1)", "Fail : On Non-selected row with ID 2 expected to have color applied through color flow");
                // For GhostCircle icons the expected strings write the alpha as 255, while the
                // other checks in this file write it as 1. Keep this exact form when editing these
                // values.
                reportViewerForColorFlowOnSample0GhostColor.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.GhostCircle, "Fail: On Non-selected row with ID '2', Ghost Circle icon does not have expected color applied through color flow", "rgba(112, 48, 160, 255)");

                reportViewerForColorFlowOnSample0GhostColor.ReportViewer.HierarchicalView.SelectRowById("2");
                reportViewerForColorFlowOnSample0GhostColor.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(55, 255, 146, 1)", "Fail : Selected Row with ID 2 expected to have color applied through color flow");
                reportViewerForColorFlowOnSample0GhostColor.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.GhostCircle, "Fail: Selected Row with ID '2',Ghost Circle icon does not have expected color applied through color flow", "rgba(0, 176, 80, 255)");


                // This viewer has no icon on the row (RowIconType.None). The flow color that went
                // to the icon in the other viewers is therefore expected on the row text, so the
                // foreground and the value checked through CheckIconByIconType are the same color.
                ReportViewerPart reportViewerForColorFlowOnSample0NullReturn = homePage.GetComponentByID<ReportViewerPart>("290c8ed1-f52f-4413-9169-b259aa5a5787");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(171, 116, 213, 1)", "Fail : Non-selected row with ID 2 expected to have color applied through color flow");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.None, "Fail: On Non-selected row with ID '2',When there is no Icon, Color is expected to applied on row text", "rgba(112, 48, 160, 1)");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.AssertRowForegroundColor("2", "rgba(112, 48, 160, 1)", "Fail : Non-selected row with ID 2 expected to have foreground color applied as there is No Icon present on row");

                // The selected state is checked the same way: with no icon, the selected flow
                // color must show as the text foreground too.
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.SelectRowById("2");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.AssertRowBackgroundColor("2", "rgba(55, 255, 146, 1)", "Fail : Selected Row with ID 2 expected to have color applied through color flow");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.CheckIconByIconType("2", RowIconType.None, "Fail: On Selected Row with ID '2',When there is no Icon, Color is expected to applied on row text", "rgba(0, 176, 80, 1)");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.AssertRowForegroundColor("2", "rgba(0, 176, 80, 1)", "Fail : Selected row with ID 2 expected to have foreground color applied as there is No Icon present on row");

                // On this viewer the flow returns a different set of colors. Row "0" is selected
                // and gets the background the messages call the false color, while its Circle icon
                // takes the flow color and its text stays black.
                ReportViewerPart reportViewerForColorFlowOnSample1 = homePage.GetComponentByID<ReportViewerPart>("2baa41fb-d93d-4cf4-8d14-f88e26fb40cb");
                reportViewerForColorFlowOnSample1.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.SelectRowById("0");
                reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.AssertRowBackgroundColor("0", "rgba(255, 230, 153, 1)", "Fail: Selected row with ID '0' expected to have false color applied from color flow");
                reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.AssertRowForegroundColor("0", "rgba(0, 0, 0, 1)", "Fail : Selected row with ID '0' expected to have default color as there is Circle Icon present on row");
                reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.CheckIconByIconType("0", RowIconType.Circle, "Fail: On Selected Row with ID '0', Circle icon does not have expected color applied through color flow", "rgba(255, 192, 0, 1)");

                // Row "1" is not selected, and its background and Circle icon color are checked on
                // the same viewer as row "0".
                reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.AssertRowBackgroundColor("1", "rgba(255, 191, 191, 1)", "Fail : Selected row with ID '0' expected to have false color applied from color flow");
                reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.AssertRowForegroundColor("1", "rgba(0, 0, 0, 1)", "Fail : Non-selected row with ID 1 expected to have default color as there is Circle Icon present on row");
                reportViewerForColorFlowOnSample1.ReportViewer.HierarchicalView.CheckIconByIconType("1", RowIconType.Circle, "Fail: On Non-selected row with ID '1', Circle icon does not have expected color applied through color flow", "rgba(192, 0, 0, 1)");
                reportViewerForColorFlowOnSample0NullReturn.ReportViewer.HierarchicalView.AssertRowForegroundColor("1", "rgba(192, 0, 0, 1)", "Fail : Selected row with ID 1 expected to have foreground color applied as there is No Icon present on row");
                
                reportViewerForColorFlowOnSample0GhostColor.ReportViewer.HierarchicalView.CheckIconByIconType("1", RowIconType.GhostCircle, "Fail: On Selected row with ID '1', Ghost Circle icon does not have expected color applied through color flow", "rgba(192, 0, 0, 255)");
            }, null, false);
        }

        /// <summary>
        /// Test to check icon flow on hierarchical report.
        /// </summary>
        [Test]
        public void IconFlowTest()
        {
            // Checks icon flow on the color/icon flow page: row "1" of this viewer must show an
            // image icon.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "HierarchicalViewColorIconFlowTestPage");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportWithImageIconFlow = homePage.GetComponentByID<ReportViewerPart>("29cc2608-cbdd-40b9-b73e-4101b8079a0d");
                reportWithImageIconFlow.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportWithImageIconFlow.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                // An extra spinner wait after the load check, so that the icon check runs only
                // after the view has finished loading.
                reportWithImageIconFlow.WaitUntilSpinnerGone();
                reportWithImageIconFlow.ReportViewer.HierarchicalView.CheckIconByIconType("1", RowIconType.Image, $"Fail: On Row with ID '1', does not have image icon applied through Icon Flow", "");
            }, null, false);
        }

        /// <summary>
        /// Test to check column filtering on hierarchical report.
        /// </summary>
        [Test]
        public void ColumnFilteringTest()
        {
            // Checks column filtering in the hierarchical view and whether the filters carry
            // across a switch to the grid view and back. A filter on Entity Id is set in the
            // hierarchical view, a second filter on Parent Id is added in the grid view, and the
            // row counts are checked in both views.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "Hierarchical View Test Page");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerWithDefaulHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                reportViewerWithDefaulHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");

                try
                {
                    // Starting order of top-level rows: "1", "3", "2". If an earlier test leaves a
                    // sort in place, this check fails first.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "3", "2" }, $"Fail:Not getting expected Values on 'Entity Id' column of reportViewerWithDefaulHierarchicalView ");

                    // Filtering Entity Id by "11" leaves a single top-level row. Expanding it
                    // shows the Entity Id values "11", "111" and "112", so its child rows stay
                    // reachable under the filter.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.DoColumnFiltering("Entity Id", "11");
                    int count = reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when column filtering 'Entity Id' column with value as '11', Expected '1' Getting '{count}'.");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:'Father' Row is not expanded after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "11", "111", "112" }, $"Fail:Not getting expected Values on 'Entity Id' column of reportViewerWithDefaulHierarchicalView, after expanding parent row having id as '2'.");

                    // The row is collapsed again, so the hierarchy is back to one visible row
                    // before the view is switched.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:'Father' Row with id as is not collapsed after clicking on its expand/collapse icon. ");

                    // The grid view keeps the filter. It lists the same three matching rows flat
                    // (3), where the hierarchical view showed one top-level row.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithDefaulHierarchicalView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded with grid view, after changing view mode from hierarchical view.");
                    count = reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with data view when filtering with 'Entity Id' column with value as 11 on hierarchical view, Expected '3' Getting '{count}'.");

                    // A second filter, on Parent Id, is added on top of the first one. The Name
                    // column at index 3 must then hold exactly the two expected values.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.DoColumnFiltering("Parent Id", "11");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.GridView.AssertColumnValues("Name", 3, new string[] { "Methew", "Micheal" }, $"Fail:Not getting expected Values on 'Name' column of reportViewerWithDefaulHierarchicalView after multiple filtering 'Entity Id' and 'Parent Id' with value as 11.");

                    // Back in the hierarchical view both filters still apply, and 2 top-level rows
                    // remain.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaulHierarchicalView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with hierarchical view, after changing view mode from data view.");
                    count = reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when filtering with 'Entity Id' and 'Parent Id' column with value as 11 on hierarchical view, Expected '2' Getting '{count}'.");

                    // The reset inside try is checked on purpose: after it the part is looked up
                    // again and put back into hierarchical mode, and the view must load. The
                    // finally block resets once more, so the report is reset even when this step
                    // fails.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithDefaulHierarchicalView.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerWithDefaulHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail : After resetting report, Report viewer with default Hierarchical view is not loaded");
                }
                finally
                {
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
               
            }, null, false);
        }

        /// <summary>
        /// Test to check sorting on hierarchical report.
        /// </summary>
        [Test]
        public void SortingTest()
        {
            // Checks sorting on Entity Id in both directions, and that rows expanded under a
            // sorted parent show their children in sorted order. Expand indexes are chosen from
            // the row positions at each step, because expanding one row moves the rows below it.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "Hierarchical View Test Page");
                homePage.WaitForPortalSpinner();
                
                ReportViewerPart reportViewerWithDefaulHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                reportViewerWithDefaulHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");

                try
                {
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "3", "2" }, $"Fail:Not getting expected Values on 'Entity Id' column of reportViewerWithDefaulHierarchicalView ");

                    // An ascending sort turns the default order "1", "3", "2" into "1", "2", "3",
                    // and the header must report ascending for Entity Id.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.DoSortingByColumn("Entity Id", SortingOrder.Ascending);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.CheckSortingOrder("Entity Id", 0, SortingOrder.Ascending), "Fail : RVSP : sorting order expected to be ascending on 'Entity Id' column after click on sorting icon, but it is not.");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "2", "3" }, $"Fail: Not getting expected Values on 'Entity Id' column of reportViewerWithDefaulHierarchicalView after sorting with ascending order.");
                    // Index 0 is expanded first: rows become "1", "11", "12", "2", "3". Row "2"
                    // has moved from index 1 to index 3, so index 3 is expanded next, which shows
                    // "21" and gives "1", "11", "12", "2", "21", "3".
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:Row with index 0 'GrandParent' is not expanded after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(3);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(3), $"Fail:Row with index 3 'GrandUncle' is not expanded after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "11", "12", "2", "21", "3" }, $"Fail: Not getting expected Values on 'Entity Id' column of reportViewerWithDefaulHierarchicalView after sorting with ascending order and expanding all rows.");

                    // The rows are collapsed in the same order: index 0 first, which puts row "2"
                    // back at index 3, and then index 3.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:Row with index 0 'GrandParent' is not collapsed after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(3);
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(3), $"Fail:Row with index 3 'GrandUncle' is not collapsed after clicking on its expand/collapse icon. ");

                    // Descending order gives "3", "2", "1" at the top level. The extra true
                    // argument is passed only with this call.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.DoSortingByColumn("Entity Id", SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.CheckSortingOrder("Entity Id", 0, SortingOrder.Descending), "Fail : RVSP : sorting order expected to be Descending on 'Entity Id' column after click on sorting icon, but it is not.");

                    // Expanding from the bottom up keeps the indexes in place. Index 2 ("1") goes
                    // first and shows "12", "11", which does not move index 1 ("2"). Index 1 then
                    // shows "21", giving "3", "2", "21", "1", "12", "11".
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(2);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(2), $"Fail:Row with index 2 'GrandParent' is not expanded after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(1);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(1), $"Fail:Row with index 1 'GrandUncle' is not expanded after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "3", "2", "21", "1", "12", "11" }, $"Fail: Not getting expected Values on 'Entity Id' column of reportViewerWithDefaulHierarchicalView after sorting with ascending order and expanding all rows.");

                    // After both expansions, row "1" sits at index 3, so it is collapsed there,
                    // and then index 1 is collapsed.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(3);
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(3), $"Fail:Row with index 3 'GrandParent' is not collapsed after clicking on its expand/collapse icon. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(1);
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(1), $"Fail:Row with index 1 'GrandUncle' is not collapsed after clicking on its expand/collapse icon. ");
                }
                finally
                {
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
                

            }, null, false);
        }

        /// <summary>
        /// Test to check runtime filtering on hierarchical report.
        /// </summary>
        [Test]
        public void RunTimeFilteringTest()
        {
            // Checks runtime filters on a page whose viewer comes with a preset filter (Entity Id
            // contains 3). The filter value is changed, cleared and reset, while the view switches
            // between hierarchical and grid, with row counts checked at each step.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "HeirarchicalViewWithRuntimeFilterPage");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerWithDefaultHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("8af37dd3-67d6-4d39-a0e3-46d34c0a553c");
                // This viewer is first checked in the Blurb view, the rich text view, before being
                // switched to hierarchical at runtime.
                reportViewerWithDefaultHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.BlurbView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default rich text view.");
                
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultHierarchicalView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: reportViewer as Hierarchical view is not loaded , after Changing mode at runtime from default rich text view.");
                reportViewerWithDefaultHierarchicalView.WaitUntilSpinnerGone();
                try
                {
                    // The preset filter gives 2 top-level rows, and the Name column at index 3
                    // must hold two expected values.
                    int count = reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when default RuntimeFiltering with 'Entity id Contains: 3', Expected '2' Getting '{count}'.");

                    reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Name", 3, new string[] { "Josh", "Ben" }, $"Fail: Not getting expected values under 'Name' column  on report viewer with hierarchical view when default RuntimeFiltering with 'Entity id Contains: 3'. ");

                    // The filter editor is found by its data label in the property grid of the
                    // filter layer. It is cleared before typing, so that "12" replaces the preset
                    // value instead of being added to it.
                    GridViewFilterLayer gridViewFilterLayer = reportViewerWithDefaultHierarchicalView.ReportViewer.ReportHeader.ClickOnGridFilter();
                    StringEditor entityIdEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Entity Id Contains");
                    entityIdEditor.Clear();
                    entityIdEditor.Text = "12";
                    gridViewFilterLayer.Apply();
                    reportViewerWithDefaultHierarchicalView.ReportViewer.WaitUntilSpinnerGone();

                    // With "12" there are 3 top-level rows. The second row has children, and
                    // expanding it must show exactly five Name values.
                    count = reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when RuntimeFiltering with 'Entity id Contains: 12', Expected '3' Getting '{count}'.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(1), $"Fail: Expand/collapse icon is not present on second row of report viewer with hierarchical view when RuntimeFiltering with 'Entity id Contains: 12'.");
                    reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(1);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(1), $"Fail: Second row of report viewer is not expanded, after clicking on its expand/collapse icon.");
                    reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Name", 3, new string[] { "Ben", "Bob", "Steven", "David", "Micheal" }, $"Fail: Not getting expected values under 'Name' column  on report viewer with hierarchical view when RuntimeFiltering with 'Entity id Contains: 12'.");

                    // The same filter in the grid view gives 5 rows, listed flat, with the Entity
                    // Name values in the expected order.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithDefaultHierarchicalView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded with grid view, after changing view mode from hierarchical view.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with data view when RuntimeFiltering with 'Entity id Contains: 12', Expected '5' Getting '{count}'.");
                    reportViewerWithDefaultHierarchicalView.ReportViewer.GridView.AssertColumnValues("Entity Name", 1, new string[] { "Child 3", "Uncle", "Child 2", "Child 5", "Child 4" }, $"Fail: Not getting expected data under 'Entity Name' column when runtime filtering with 'Entity id Contains: 12' on hierarchical view and then switching to data view. ");

                    // Clearing the editor and applying with no value removes the filter. The grid
                    // then shows all 11 rows, and the hierarchical view shows 3 top-level rows.
                    gridViewFilterLayer = reportViewerWithDefaultHierarchicalView.ReportViewer.ReportHeader.ClickOnGridFilter();

                    entityIdEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Entity Id Contains");
                    entityIdEditor.Clear();
                    gridViewFilterLayer.Apply();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.GridView.MatchDataRowsCountWithWait(11, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data on report viewer when runtime filtering with empty value. Expected '11', but getting '{reportViewerWithDefaultHierarchicalView.ReportViewer.GridView.GetDataRowsCount()}'");

                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultHierarchicalView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with Hierarchical view, after changing view mode from data view.");

                    count = reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer when RuntimeFiltering with empty value on data view and switching to hierarchical view , Expected '3' Getting '{count}'.");

                    // ResetRunTimeFilters brings back the preset filter rather than an empty one.
                    // The count returns to 2, the same as on load.
                    reportViewerWithDefaultHierarchicalView.ReportViewer.ReportHeader.ClickOnGridFilter().ResetRunTimeFilters();
                    reportViewerWithDefaultHierarchicalView.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when reseting runtime filter, Expected '2' Getting '{reportViewerWithDefaultHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount()}'.");
                }
                finally
                {
                    // Reset in finally, so that the changed filter does not stay on the page for
                    // the next run.
                    reportViewerWithDefaultHierarchicalView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
                
            }, null, false);
        }

        /// <summary>
        /// Test to check search feature on hierarchical report.
        /// </summary>
        [Test]
        public void SearchTest()
        {
            // Checks header search in the hierarchical view, and how the search carries over to
            // the grid view, survives a refresh, clears, and shows a no-data state. The viewer is
            // opened in the grid view and switched at runtime.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "Hierarchical View Test Page");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerWithDefaultDataView = homePage.GetComponentByID<ReportViewerPart>("8af37dd3-67d6-4d39-a0e3-46d34c0a553c");
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default grid view.");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultDataView);

                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: reportViewer as Hierarchical view is not loaded , after Changing mode at runtime from default data view.");

                // Default state :-returns 3 parent rows with renderd child rows

                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer when switching to hierarchical view, Expected '3' Getting '{reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetDataRowsCount()}'.");
                try
                {
                    // Searching "12" keeps 3 rows, and the existing comment above the assertion
                    // explains why.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.SearchAndSubmit("12");
                    reportViewerWithDefaultDataView.WaitUntilSpinnerGone();

                    // Validation on searched state :- It is expected to return 3 : 1 parent row and 2 child rows, as both child rows has renderd parent column.

                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when Searching with '12', Expected '3' Getting '{reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetDataRowsCount()}'.");
                    // A refresh must keep the search applied, so the count is checked again after
                    // it.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.Refresh();
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: After report refresh, not getting expected data rows on report viewer with hierarchical view when Searching with '12', Expected '3' Getting '{reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetDataRowsCount()}'.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasExpandCollapseIconOnRow(1), $"Fail: Expand/collapse icon is not present on second row of report viewer with hierarchical view when Searching with '12'.");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(1);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(1), $"Fail: Second row of report viewer is not expanded, after clicking on its expand/collapse icon.");

                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.AssertColumnValues("Name", 3, new string[] { "Ben", "Bob", "Steven", "David", "Micheal" }, $"Fail: Not getting expected values under 'Name' column  on report viewer with hierarchical view when Searching with '12'.");

                    // The grid view shows the same search flat, as 5 rows. This wait is 20 seconds
                    // instead of the 5 used elsewhere in this file, so the grid has more time to
                    // reach its count after the switch.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithDefaultDataView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded with grid view, after changing view mode from hierarchical view.");
                    reportViewerWithDefaultDataView.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(20)), $"Fail: Not getting expected data rows on report viewer with data view when Searching with '12', Expected '5' Getting '{reportViewerWithDefaultDataView.ReportViewer.GridView.GetDataRowsCount()}'.");
                    reportViewerWithDefaultDataView.ReportViewer.GridView.AssertColumnValues("Entity Name", 1, new string[] { "Child 3", "Uncle", "Child 2", "Child 5", "Child 4" }, $"Fail: Not getting expected data under 'Entity Name' column when Searching with '12'on hierarchical view and then switching to data view. ");

                    // Clearing the search in the grid view brings back all 11 rows. Switching back
                    // then shows 3 top-level rows, the same as before the search.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.MatchDataRowsCountWithWait(11, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data on report viewer when Clearing search value. Expected '11', but getting '{reportViewerWithDefaultDataView.ReportViewer.GridView.GetDataRowsCount()}'");

                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultDataView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with Hierarchical view, after changing view mode from data view.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer when Clearing search value on data view and switching to hierarchical view , Expected '3' Getting '{reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetDataRowsCount()}'.");

                    // Searching "1234" must produce the no-data message, and the grid view must
                    // show it too after the switch.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.SearchAndSubmit("1234");
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.HasNoDataWithWait(5), $"Fail:'No Data To Display' Message is not displayed on hierarchical view of report viewer, when searching for '1234'.");

                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithDefaultDataView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded after changing mode from hierarchical view at runtime.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail:'No Data To Display' Message is not displayed on grid view of report viewer, when searching for '1234' on hierarchical view and then switching to grid view.");


                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultDataView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Hierarchical view is not loaded after changing mode from data view at runtime.");

                    // This reset inside try is checked: the part is looked up again and set to
                    // hierarchical, and it must load with 3 rows. The finally block resets again
                    // in case a step before this one fails.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerWithDefaultDataView = homePage.GetComponentByID<ReportViewerPart>("8af37dd3-67d6-4d39-a0e3-46d34c0a553c");
                    reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail : After resetting report, Report viewer with Hierarchical view is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when resetting report, Expected '3' Getting '{reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetDataRowsCount()}'.");
                }
                finally
                {
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }

            }, null, false);
        }

        /// <summary>
        /// Test to check action related actions on hierarchical report.
        /// </summary>
        [Test]
        public void ActionTest()
        {
            // Checks that a right click on a row opens the action menu, and that the chosen action
            // opens its dialog, on both top-level and child rows. Each dialog is closed before the
            // next right click.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "Hierarchical View Test Page");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerWithDefaulHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                reportViewerWithDefaulHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");

                // The ContextMenu page model is created only after the right click, and a new one
                // is created after each click, because each right click opens its own menu.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ContextClickOnRow("0");
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action Menu is not displayed after right clicking with id '0' and entity name 'Grand Parent' of HierarchicalView.");
                contextMenu.ClickOnAction("Edit");
                // The dialog is located by its title, so the title string must match the action's
                // dialog exactly, including its punctuation.
                PropertyGridDialog dialog = new PropertyGridDialog(homePage, "Edit Familly_ Structure", true, true);
                dialog.Close();

                // Row "4" is a child row, so its parent at index 0 is expanded first to make it
                // visible for the right click.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:Row with index 0 'Grand Parent' is not expanded after clicking on its expand/collapse icon. ");

                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ContextClickOnRow("4");
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action Menu is not displayed after right clicking on row with id '4' and entity name 'Uncle' of HierarchicalView.");
                // The Delete dialog is only opened and closed, never confirmed, so the data stays
                // the same for the tests that follow.
                contextMenu.ClickOnAction("Delete");
                PropertyGridDialog openDialog = new PropertyGridDialog(homePage, "Delete", true, true);
                openDialog.Close();

                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(1);
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail:Row with index 2 'Father' is not expanded after clicking on its expand/collapse icon. ");

                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ContextClickOnRow("5");
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action Menu is not displayed after right clicking with id '5' and entity name 'Uncle' of HierarchicalView.");
                contextMenu.ClickOnAction("Edit");
                dialog = new PropertyGridDialog(homePage, "Edit Familly_ Structure", true, true);
                dialog.Close();

                // The last right click only checks that the menu appears. No action is chosen.
                reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.ContextClickOnRow("1");
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action Menu is not displayed after right clicking with id '1' and entity name 'Cousin' of HierarchicalView.");

            }, null, false);
        }

        
        /// <summary>
        /// Test to check pagination bar on hierarchical report
        /// </summary>
        [Test]
        public void PaginationBarTest()
        {
            // Checks the paging bar of the hierarchical view on a page with 2 rows per page (per
            // the messages). One viewer loads in the hierarchical view by default and the other is
            // switched to it at runtime. The bar, the active page and the "Showing" text are
            // checked under search, runtime filters and navigation.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "PaginationOnHierarchicalView");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerWithDefaulHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("2b47d3a2-a50e-4fc2-a824-a38635cfbbd5");
                reportViewerWithDefaulHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;

                ReportViewerPart reportViewerWithDefaultDataView = homePage.GetComponentByID<ReportViewerPart>("c5853c7e-34e0-487f-93c1-bafabb0dc645");
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Data view.");

                try
                {
                    // With 3 top-level rows and 2 per page, page 1 holds rows 1 and 2: "Showing
                    // 1-2 of 3". The last row ends up alone on page 2: "Showing 3-3 of 3".
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.IsPaginationBarDisaplyed(true), $"Fail: Pagination bar is not displayed on reportViewer having default hierarchical view with 3 parent rows and given pagination as 2 Rows Per Page. ");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.IsPageActive(1), $"Fail: Expected first page to be active on pagination bar but it is not active on reportViewer with default hierarchical view. ");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.AssertPaginationTextWithWait("Showing 1-2 of 3", "Fail: Expected pagination text is not showing on page 1 of pagination bar on default hierarchical view.", 5);

                    // The viewer that defaults to the grid view must page the same way once it is
                    // switched to hierarchical.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithDefaultDataView);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with Hierarchical view, when switching from data view.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.IsPaginationBarDisaplyed(true), $"Fail: Pagination bar is not displayed on hierarchical view when it's not a default view and has 3 parent rows and given pagination as 2 Rows Per Page. ");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.IsPageActive(1), $"Fail: Expected first page to be active on pagination bar but it is not active on reportViewer with hierarchical view when it's not a default view. ");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.AssertPaginationTextWithWait("Showing 1-2 of 3", "Fail: Expected pagination text is not showing on page 1 of pagination bar on hierarchical view when it's not a default view. ");

                    // Expanding index 0 and then index 2 makes 6 rows visible, yet the text stays
                    // "Showing 1-2 of 3". Paging counts only top-level rows, so child rows never
                    // add to the range.
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail: Row with index 0 'Grand Parent' is not expanded after clicking on its expand/collapse icon. ");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(2);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.IsRowExpanded(2), $"Fail: Row with index 2 'Uncle' is not expanded after clicking on its expand/collapse icon. ");

                    int count = reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view after expanding rows with index 0 and 2, Expected '6' Getting '{count}'.");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.AssertPaginationTextWithWait("Showing 1-2 of 3", "Fail: Expected pagination text is not showing on page 1 of pagination bar on hierarchical view after expanding rows with index 0 and 2 ");

                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.ClickOnPageNumber(2);
                    reportViewerWithDefaultDataView.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.IsPageActive(2), $"Fail: On pagination bar second page is not active when clicked on second page number of pagination bar on report viewer with hierarchical view.");

                    // Searching "123" leaves 1 top-level row, which is fewer than the 2 rows per
                    // page, so the paging bar must not load at all.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.SearchAndSubmit("123");
                    reportViewerWithDefaulHierarchicalView.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when Searching with '123', Expected '1' Getting '{reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.GetDataRowsCount()}'.");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.IsPaginationBarLoaded(), $"Fail: Pagination bar is displayed on reportViewer with hierarchical view when it has 1 parent rows and given pagination as 2 Rows Per Page. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerWithDefaulHierarchicalView.WaitUntilSpinnerGone();

                    // Searching "12" gives 3 top-level rows again. The Last button goes to page 2,
                    // "Showing 3-3 of 3", with one Name value. Previous goes back to page 1, with
                    // two values.
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.SearchAndSubmit("12");
                    reportViewerWithDefaulHierarchicalView.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.IsPaginationBarDisaplyed(true), $"Fail: Pagination bar is not displayed on reportViewer with hierarchical view when it has 3 parent rows and given pagination as 2 Rows Per Page. ");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.IsPageActive(2), $"Fail: After navigating to last page, expected second page to be active on pagination bar but it is not active. ");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.AssertPaginationTextWithWait("Showing 3-3 of 3", "Fail: Expected pagination text is not showing on second page of pagination bar on hierarchical view when navigating to last page. ");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Name", 3, new string[] { "Micheal" }, $"Fail: Not getting expected values under 'Name' column  on report viewer with hierarchical view when navigating to last page. ");

                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.ClickOnNavigationButton(NavigationButton.Previous);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.IsPageActive(1), $"Fail: After navigating to previous page, expected first page to be active on pagination bar but it is not active. ");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.Pagination.AssertPaginationTextWithWait("Showing 1-2 of 3", "Fail: Expected pagination text is not showing on first page of pagination bar on hierarchical view when navigating to previous page. ");
                    reportViewerWithDefaulHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Name", 3, new string[] { "Ben","Bob" }, $"Fail: Not getting expected values under 'Name' column  on report viewer with hierarchical view when navigating to previous page. ");

                    // A Name filter of "J" on the other viewer leaves 2 top-level rows. That
                    // exactly fills one page, so no paging bar is shown.
                    GridViewFilterLayer gridViewFilterLayer = reportViewerWithDefaultDataView.ReportViewer.ReportHeader.ClickOnGridFilter();
                    StringEditor nameEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name Contains");
                    nameEditor.Text = "J";
                    gridViewFilterLayer.Apply();
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();

                    count = reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.GetDataRowsCount();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected data rows on report viewer with hierarchical view when RuntimeFiltering with 'Name Contains: J', Expected '2' Getting '{count}'.");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.IsPaginationBarLoaded(), $"Fail: Pagination bar is displayed on reportViewer with hierarchical view when it has 2 parent rows and given pagination as 2 Rows Per Page. ");

                    // Resetting the runtime filters brings back 3 rows and the paging bar. Next
                    // then shows page 2 with one row, and First shows page 1 with two rows.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.ClickOnGridFilter().ResetRunTimeFilters();
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.IsPaginationBarDisaplyed(true), $"Fail: Pagination bar is not displayed on reportViewer with hierarchical view when resetting RuntimeFilter. ");

                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.IsPageActive(2), $"Fail: After navigating to next page, expected second page to be active on pagination bar but it is not active. ");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.AssertPaginationTextWithWait("Showing 3-3 of 3", "Fail: Expected pagination text is not showing on second page of pagination bar on hierarchical view when navigating to next page. ");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.AssertColumnValues("Name", 3, new string[] { "Aaron" }, $"Fail: Not getting expected values under 'Name' column  on report viewer with hierarchical view when navigating to next page. ");

                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.ClickOnNavigationButton(NavigationButton.First);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.IsPageActive(1), $"Fail: After navigating to first page, expected first page to be active on pagination bar but it is not active. ");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.Pagination.AssertPaginationTextWithWait("Showing 1-2 of 3", "Fail: Expected pagination text is not showing on first page of pagination bar on hierarchical view when navigating to first page. ");
                    reportViewerWithDefaultDataView.ReportViewer.HierarchicalView.AssertColumnValues("Name", 3, new string[] { "Jack", "Josh" }, $"Fail: Not getting expected values under 'Name' column  on report viewer with hierarchical view when navigating to first page. ");
                }

                finally
                {
                    // Both viewers are reset in finally, because the test changes the search on
                    // one and the runtime filter on the other.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithDefaulHierarchicalView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            
            }, null, false);
        }

        /// <summary>
        /// Test to check multi-selection feature on hierarchical report
        /// </summary>
        [Test]
        public void MultiSelectionTest()
        {
            // These locals are set before RunTest, and the lambda reads them as captured
            // variables.
            string pageName = "MultiSelect Test";
            string componentId = "6bf879be-64a0-479b-b5e0-6334986d0f93";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerWithMultiSelection = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerWithMultiSelection.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                reportViewerWithMultiSelection.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with Hierarchical view.");
                try
                {
                    // ToggleMultiSelect switches the selection mode, so the number of calls
                    // matters. This call turns multi-select on. The calls further down turn it off
                    // and then on again.
                    GridViewFilterLayer gridViewFilterLayer = reportViewerWithMultiSelection.ReportViewer.ReportHeader.ClickOnGridFilter();

                    gridViewFilterLayer.ToggleMultiSelect().Apply();
                    reportViewerWithMultiSelection.WaitUntilSpinnerGone();

                    // Rows at indexes 0, 1 and 2 are checked one by one. Group actions must then
                    // show "Delete 3/3", where the count follows the number of selected rows.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectionIconVisible(0), $"Fail: Multi-Selection Icon for first row is not visible.");
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(0);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectIconChecked(0, true), $"Fail: Multi-Selection Icon for first row is not checked after clicking on it.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectionIconVisible(1), $"Fail: Multi-Selection Icon for second row is not visible.");
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(1);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectIconChecked(1, true), $"Fail: Multi-Selection Icon for second row is not checked after clicking on it.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectionIconVisible(2), $"Fail: Multi-Selection Icon for third row is not visible.");
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(2);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectIconChecked(2, true), $"Fail: Multi-Selection Icon for third row is not checked after clicking on it.");

                    GroupActions groupActions = new GroupActions(driver);
                    FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), $"Fail: Group Action menu is not visible after multi-selection operation performed.");
                    FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete 3/3", 5),"Group actions menu not showing correct Delete action count after selecting three rows.");

                    // Clicking a checked icon unchecks it. 3 selected minus index 1 leaves 2, and
                    // minus index 2 leaves 1 (index 0).
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(1);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectIconChecked(1, false), $"Fail: Multi-Selection Icon for second row is not unchecked after clicking on it");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.MatchSelectedRowCountWithWait(2), $"Fail: After Second row de-selection, it is expected that 2 rows are be selected. But here count is {reportViewerWithMultiSelection.ReportViewer.HierarchicalView.GetSelectedRowsCount()}.");

                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(2);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.MatchSelectedRowCountWithWait(1), $"Fail: After Third row de-selection, it is expected that 1 row is selected. But here count is {reportViewerWithMultiSelection.ReportViewer.HierarchicalView.GetSelectedRowsCount()}.");

                    // Index 0 and then index 1 are expanded, so that child rows appear at indexes
                    // 5 and 6.
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail : First Row (GrandParent Row) has not expanded after clicking on expand icon.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.IsRowVisibleWithIndex(1), $"Fail : Father Row is not Visible.");
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(1);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.IsRowExpanded(1), $"Fail : Second Row (Father Row) has not expanded.");

                    // Checking indexes 5 and 6 adds two child rows to index 0, which is still
                    // selected: 1 + 2 = 3, again "Delete 3/3".
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(5);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectIconChecked(5, true), $"Fail : Child 3 row not checked after clicking on it.");

                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(6);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectIconChecked(6, true), $"Fail : Child 1 row not checked after clicking on it.");

                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.MatchSelectedRowCountWithWait(3), $"Fail: After selecting from the collapsed row, it is expected that 3 row is selected. But here count is {reportViewerWithMultiSelection.ReportViewer.HierarchicalView.GetSelectedRowsCount()}.");
                    FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), $"Fail: Group Action menu box is not visible after multi-selection operation performed on the collapsed row.");
                    FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete 3/3", 5), "Group actions menu not showing correct Delete action count after selecting three rows.");

                    // Select all takes in child rows as well, giving 8 selected rows and "Delete
                    // 8/8".
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasSelectAllIconVisible(), $"Fail : Select All Icon has not Visible in Report Header.");
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.SelectAllRows();
                    reportViewerWithMultiSelection.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.MatchSelectedRowCountWithWait(8), $"Fail: After selecting select all icon, it is expected that 8 rows are selected. But here count is {reportViewerWithMultiSelection.ReportViewer.HierarchicalView.GetSelectedRowsCount()}.");
                    FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete 8/8", 5), "Group actions menu not showing correct delete action Count after selecting select all icon from the header.");

                    // The second toggle turns multi-select off, so the select all icon must
                    // disappear. The third toggle turns it back on for the shift selection.
                    gridViewFilterLayer = reportViewerWithMultiSelection.ReportViewer.ReportHeader.ClickOnGridFilter();
                    gridViewFilterLayer.ToggleMultiSelect().Apply();
                    reportViewerWithMultiSelection.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithMultiSelection.ReportViewer.GridView.HasSelectAllIconVisible(), $"Fail: After Single-selection enabled, select all icon is still visible");

                    gridViewFilterLayer = reportViewerWithMultiSelection.ReportViewer.ReportHeader.ClickOnGridFilter();
                    gridViewFilterLayer.ToggleMultiSelect().Apply();
                    reportViewerWithMultiSelection.WaitUntilSpinnerGone();

                    // Index 0 is checked, and a shift selection up to index 6 must end with 4
                    // selected rows whose ids are 0, 3, 5 and 6.
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.ClickOnMultiSelectIconFromRow(0);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.HasRowSelectIconChecked(0, true), $"Fail: First row 'GrandParent' is not selected after selecting it.");
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.DoMultipleSelectionByShiftKey(6);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithMultiSelection.ReportViewer.HierarchicalView.MatchSelectedRowCountWithWait(4), $"Fail: Not getting correct number of selected rows, when selecting fourth row 'Child 1' using shift key after selecting first row 'GrandParent', expected '4' but getting '{reportViewerWithMultiSelection.ReportViewer.HierarchicalView.GetSelectedRowsCount()}'.");
                    reportViewerWithMultiSelection.ReportViewer.HierarchicalView.AssertSelectedRowIDs(new int[] { 0, 3, 5, 6 }, "when selecting fourth row 'Child 1' using shift key after selecting first row 'GrandParent'");
                }
                finally
                {
                    // Reset in finally, so that the selection mode and the selections made here do
                    // not stay on the component.
                    reportViewerWithMultiSelection.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
               
            }, null, false);
        }

        /// <summary>
        /// Test to check refresh on current folder event change
        /// </summary>
        [Test]
        public void RefreshOnCurrentFolderChangeTest()
        {
            // Checks that when the report refreshes on a current folder change event, the sort
            // order and the expanded rows are kept and the added data appears.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "RefereshOnCurrentFolderChangeEventTestPage");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerWithHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                reportViewerWithHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                try
                {
                    // After the ascending sort, expanding index 0 and then index 3 gives "1",
                    // "11", "12", "2", "21", "3", the same trace as in SortingTest.
                    reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.DoSortingByColumn("Entity Id", SortingOrder.Ascending);
                    reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "2", "3" }, $"Fail:Not getting expected Values on 'Entity Id' column of report viewer.");
                    reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail: Row with index 0 'Grand Parent' is not expanded after clicking on its expand/collapse icon. ");

                    reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(3);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(3), $"Fail:Row with index 3 'GrandUncle' is not expanded after clicking on its expand/collapse icon. ");

                    reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "11", "12", "2", "21", "3" }, $"Fail: Not getting expected Values on 'Entity Id' column of report viewer.");

                    // The flow is started synchronously, and the test waits for the spinner before
                    // looking at the page again. The expected values afterwards include a new row
                    // "13".
                    FlowEngine.StartSyncFlow("73c07e71-565c-11eb-9b43-0c9d9266b5e4", null);
                    reportViewerWithHierarchicalView.WaitUntilSpinnerGone();
                    // After the refresh, row "2" sits at index 4 instead of 3, because "13" now
                    // comes after "12" under the expanded row "1". Both parents must still be
                    // expanded, and the order must be "1", "11", "12", "13", "2", "21", "3".
                    reportViewerWithHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                    reportViewerWithHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                    FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail: Row with index 0 'Grand Parent' gets collapsed when report viewer refreshes on current folder change event.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(4), $"Fail: Row with index 4 'GrandUncle' gets collapsed when report viewer refreshes on current folder change event.");
                    reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "1", "11", "12", "13", "2", "21", "3" }, $"Fail: Not getting expected Values on 'Entity Id' column of report viewer when adding data and report viewer refreshes on current folder change event.");
                }
                finally
                {
                    // After the reset, the second flow is started in finally, so it runs even when
                    // an assertion in the try block throws.
                    reportViewerWithHierarchicalView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    FlowEngine.StartSyncFlow("982100bf-565d-11eb-9b43-0c9d9266b5e4", null);
                }
            }, null, false);
        }

        /// <summary>
        /// Test to check src connection feature 
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            // Checks that selecting a row in a parent viewer (grid view) decides which rows a
            // child viewer shows in the hierarchical view, and that the child keeps following the
            // selection while it switches views.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "SelectionBusTestPage");
                homePage.WaitForPortalSpinner();

                ReportViewerPart reportViewerWithDefaultDataView = homePage.GetComponentByID<ReportViewerPart>("8af37dd3-67d6-4d39-a0e3-46d34c0a553c");
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default grid view.");

                ReportViewerPart reportViewerWithHierarchicalView = homePage.GetComponentByID<ReportViewerPart>("e3fecdd7-892f-4f30-88e7-766f3be4024c");
                reportViewerWithHierarchicalView.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: Report viewer is not loaded with default Hierarchical view.");
                // The child must show the no-data message until a row with matching children is
                // selected in the parent.
                FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.HasNoDataWithWait(5), $"Fail: No data message is not displayed on the child report when row which does not has parent ID is selected on the parent report.");

                // Selecting parent row "2" gives the child two top-level rows, both with Parent Id
                // 1 at column index 2.
                reportViewerWithDefaultDataView.ReportViewer.GridView.SelectRowById("2");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.HasRowSelected("2", 2), $"Fail: Expected father row having id 2 on parentReportViewer to be selected after selecting it, but it's not selected.");
                reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Parent Id", 2, new string[] { "1", "1" }, $"Fail: After selecting row having parent id as 1 on the parent report, not getting expected values on the childReportViewer.");
                // Expanding index 0 ("11") shows its three children "123", "111" and "112". This
                // moves the second top-level row, "12", from index 1 to index 4, so index 4 is
                // expanded next, which shows "121" and "122".
                reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(0);
                FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(0), $"Fail: Row with index 0 'Father' of childReportViewer is not expanded.");

                reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.ClickOnExpandCollapseIconOfRow(4);
                FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsRowExpanded(4), $"Fail: Row with index 4 'Uncle' of childReportViewer is not expanded.");
                reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "11", "123", "111", "112", "12", "121", "122" }, $"Fail: After selecting row having parent id as 1 on the parent report and expanding all the collapsed row, not getting expected values on the childReportViewer.");

                // Selecting parent row "8" replaces the child's rows with "21", "121", "122". The
                // grid view must show the same rows after the switch.
                reportViewerWithDefaultDataView.ReportViewer.GridView.SelectRowById("8");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.HasRowSelected("8", 2), $"Fail: Expected Sibling row having id 8 on parentReportViewer to be selected after selecting it, but it's not selected.");
                reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "21", "121", "122" }, $"Fail: After selecting row having parent id as 8 on the parent report, not getting expected values on the childReportViewer.");

                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithHierarchicalView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.GridView.IsViewLoaded(), $"Fail: childReportViewer is not loaded with data view, after changing mode at runtime from Hierarchical to data view.");

                reportViewerWithHierarchicalView.ReportViewer.GridView.AssertColumnValues("Entity Id", 0, new string[] { "21", "121", "122" }, $"Fail: After selecting row having parent id as 8 on the parent report, not getting expected values on the childReportViewer after switching to the grid view.");

                // The selection still drives the child while it is in the grid view: parent row
                // "7" gives "123", "111", "112", and these stay the same after switching back to
                // hierarchical.
                reportViewerWithDefaultDataView.ReportViewer.GridView.SelectRowById("7");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.HasRowSelected("7", 2), $"Fail: Expected Child 2 row having id 7 on parentReportViewer to be selected after selecting it, but it's not selected.");
                reportViewerWithHierarchicalView.ReportViewer.GridView.AssertColumnValues("Entity Id", 0, new string[] { "123", "111", "112" }, $"Fail: After selecting row having parent id as 7 on the parent report, not getting expected values on the childReportViewer.");

                CommonReportViewTest.SwitchViewMode(ReportViewMode.Hierarchical, reportViewerWithHierarchicalView);
                FrameworkUnitTestAssertion.Assert(reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.IsViewLoaded(), $"Fail: childReportViewer is not loaded with data view, after changing mode at runtime from data to HierarchicalView view.");
                reportViewerWithHierarchicalView.ReportViewer.HierarchicalView.AssertColumnValues("Entity Id", 0, new string[] { "123", "111", "112" }, $"Fail: After selecting row having parent id as 7 on the parent report, not getting expected values on the childReportViewer after switching to the grid view.");
            }, null, false);
        }
    }
}
