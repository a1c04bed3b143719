/*
 * Four NUnit browser tests check how the report viewer's grid view behaves: expanding and
 * collapsing group rows, keeping that state across a refresh, adding grouping at run time, row
 * numbering, and grid settings. Each test runs inside WebTestRunner.RunTest with a driver and
 * follows the same setup. It opens the home page at the shared folder id, waits for spinners, gets
 * the report viewer part in grid mode, runs a named report from its grid row, wraps the opened
 * RunReportDialog, and forces grid mode on it. Load checks come first. The remaining checks sit in
 * try/finally so CheckReportHeaderDialogAndReset always runs once a report has loaded.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Every test in this file passes this folder id to its HomePage, so changing it moves
        /// where all four tests look for their reports.
        /// </summary>
        private const string GRID_VIEW_FOLDER_ID = "39305ddc-e3dc-11e7-b04a-902b34bb47a3"; //Report Viewer/Grid View

        /// <summary>
        /// Create Report "Location/DefaultGroupedReport" , which has Grouping enabled causing RowGroup1 is already grouped by 'false' value on 'Is Married' Column.
        /// </summary>

        [Test]
        public void RowCollapseExpandTest()
        {
            // RunTest supplies the Selenium driver, and every page model built inside the lambda
            // works against that one browser session.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                // The portal spinner must be gone before the component lookup below, or the report
                // viewer part may not be in the page yet.
                homePage.WaitForPortalSpinner();
                // SetMode returns the part, so the chained call leaves part already in grid mode.
                // The same component id literal is used by all four tests.
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                // ExecuteActionForRow below clicks a row in this grid, so the viewer's own spinner
                // has to clear first.
                part.ReportViewer.WaitUntilSpinnerGone();

                // This name has to match the row label in the folder's grid and the title
                // RunReportDialog looks for. The summary above describes the grouping this report
                // is expected to carry.
                string reportName ="DefaultGroupedReport";
                // Running the row's run-report action opens the report in a dialog, which the next
                // line wraps.
                part.ReportViewer.GridView.ExecuteActionForRow(reportName, GridView.REPORT_VIEWER_NORMAL_ACTION_LIST_RUN_REPORT);
                // The dialog is found from homePage and the same reportName, so a renamed report
                // breaks both this call and the row action above.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                // Grid mode is set on the dialog's own viewer part, separately from the outer part
                // set on entry.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // These two load checks sit before the try. If either fails, the finally reset is
                // not reached, because the report never opened properly.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                // From here on, every check is in the try, so the header dialog reset in the
                // finally runs whether the checks pass or one of them throws.
                try
                {
                    //  validations on report created in Report Designer
                    // Non Grouping Rows - Have an expand action
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, true), "Fail : Report : Report loaded in GridView expanded mode, still first row is collapsed");

                    // Collapse all and expand all are reached through the report header dialog.
                    // The configuration icon opens that dialog, and the assertion confirms it is
                    // shown before CollapseAllGroupings is called.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail : Report : Report Header dialog box is not opened after clicking on configuration icon on header");
                    runReportDialog.ReportViewerPart.ReportHeader.CollapseAllGroupings();
                    // Row index 0 is the first data row. After collapse all, it must be hidden,
                    // because its group row is collapsed.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed, first row need to be in collapse mode");

                    // Expand all brings back the fully expanded state. The single group-row clicks
                    // below start from this state.
                    runReportDialog.ReportViewerPart.ReportHeader.ExpandAllGroupings();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, true), "Fail : Report : After grid expand action performed, first row need to be in expanded mode");

                    //Grouping rows expand/collapse
                    GroupRow groupRow = new GroupRow("False");
                    // preform Collapse operation
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    //validation
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    // ClickOnGropingRow toggles the group each time, so the call just above
                    // collapsed the expanded "False" group. Both the data row and the group row's
                    // icon are checked, so a mismatch between them fails the test.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    // perform expand operation
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    //validation
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, true), "Fail : Report : after expanded first grouping row, its data rows has to be visible, but they are not.");
                    // A second click on the same group row flips it back to expanded, and row 0
                    // and the icon must both show that.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, true), "Fail : Report : After grid expand action performed on first grouping row, its Expand/Collapse icon has to be in expanded mode");

                    //peform colapse state 
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    // A third click leaves the "False" group collapsed. This is the state the
                    // following Refresh must keep.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //Pefrom refresh and check for mismatch on grouping rows expand/collapse changes.
                    runReportDialog.ReportViewerPart.ReportHeader.Refresh();

                    // These repeat the pre-refresh checks. The collapsed state set by the user
                    // must survive ReportHeader.Refresh rather than return to the report's default
                    // expanded layout.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    // "True" is the second group at the first level. In this report the test
                    // treats row index 3 as a data row under it, while indices 0 and 2 are treated
                    // as rows under "False".
                    GroupRow groupRow2 = new GroupRow("True");
                    //Do collapse operation on second group
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow2);
                    // Index 3 must be hidden once the "True" group is collapsed. This uses the
                    // same HasRowExpanded check as for the first group.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(3, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow2, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //Pefrom refresh and check for mismatch on grouping rows expand/collapse changes.
                    runReportDialog.ReportViewerPart.ReportHeader.Refresh();

                    // After the second refresh, both groups must still be collapsed. Each group
                    // gets one data-row check and one icon check: indices 0 and 3, and the "False"
                    // and "True" group rows.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After refresh action performed, Data rows under collapsed 'First' grouping row has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After refresh action performed, First grouping row Expand/Collapse icon has to be in collapsed mode");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(3, false), "Fail : Report : After refresh action performed, Data rows under collapsed 'Second' grouping row has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow2, false), "Fail : Report : After refresh action performed, Second grouping row Expand/Collapse icon has to be in collapsed mode");

                    //Do expand operation on first  group
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    // Clicking "False" again expands it while "True" stays collapsed. The icon
                    // check confirms only the clicked group changed.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, true), "Fail : False group does not expanded, even after clicking on it.");
                    // Index 2 is a data row under "False", so it must be visible again once that
                    // group is expanded, even though the "True" group is still collapsed.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(2, true), "Fail : Thired row under False group is not visible, even after first group is in expanded mode");

                    //-----------------------------------------------------
                    // ADD NEW RUN TIME GROUPING ON 'AGE' COLUMN
                    //-----------------------------------------------------

                    runReportDialog.ReportViewerPart.GridView.AddGrouping(GridView.COLUMN_AGE);
                    // Adding Age grouping at run time nests it under the designer's "Is Married"
                    // grouping. HasGroupingByColumn checks that the column header now shows the
                    // grouping icon.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(GridView.COLUMN_AGE),"Fail : After doing Grouping on '"+GridView.COLUMN_AGE+"' column, grouping icon is not visible on it.");

                    // With two grouping levels, group labels carry their column in brackets. The
                    // nested Age row is therefore identified by its own label "22 [Age]" together
                    // with the "False [Is Married]" label. The Age text is literal, while the Is
                    // Married name comes from the GridView constant.
                    GroupRow age22_falseGroupRow = new GroupRow("22 [Age]", "False [" + GridView.COLUMN_IS_MARRIED + "]");
                    // groupRow is reassigned because the plain "False" label used earlier no
                    // longer matches once the labels include the column name.
                    groupRow = new GroupRow("False [" + GridView.COLUMN_IS_MARRIED + "]");
                    //validation
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(age22_falseGroupRow, true),"Fail : After doing Grouping on 'Age' column, 22 Age Group is not in expanded mode.");
                    // From here the checks use HasRowExpandedByRowIndex instead of HasRowExpanded.
                    // Row 0 is the first data row, which sits under the 22 Age group inside the
                    // False group.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, true), "Fail : First row under Age Group is not visible, even after 22 Age Group is in expanded mode");


                    //Pefrom operation on first  false group  - COLLAPSE
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    // Collapsing the parent "False" group must hide row 0 even though its own 22
                    // Age group was never collapsed.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : False group is still in expanded mode, even after clicking on it to collapse it.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, false), "Fail : Row under first 'False and 22 Age' Group is visible, even after Parent Group 'False Group 'is in collapse mode.");

                    //Pefrom operation on first  false group  - EXPAND
                   
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    // Re-expanding the parent brings the child back in its earlier expanded state,
                    // so the 22 Age icon and row 0 are checked as well.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, true), "Fail : False group is still in collapsed mode, even after clicking on it to expand it.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(age22_falseGroupRow, true),"Fail : After expanding parent node 'False' group, 22 Age Group is not in expanded mode.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, true), "Fail : Row under first 'False and 22 Age' Group is not visible, even after Parent Group 'False' and '22 Age' Group is in expanded mode.");
                    
                    //Pefrom operation on first  age22 group  - COLLAPSE
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(age22_falseGroupRow);
                    // Only the child 22 Age group is collapsed here, so row 0 is hidden while the
                    // parent "False" group stays expanded.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(age22_falseGroupRow, false), "Fail : 22 Age group is still in expanded mode, even after clicking on it to collapse it");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, false), "Fail : First row under 22 Age Group is visible, even after 22 Age Group is in collapsed mode");

                    //Pefrom operation on first group - COLLAPSE
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                   // The parent is now collapsed while its child is already collapsed, which sets
                   // up the check that each level keeps its own state.
                   FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : False group is still in expanded mode, even after clicking on it to collapse it.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, false), "Fail : Row under first 'False and 22 Age' Group is visible, even after Parent Group 'False Group 'is in collapse mode.");


                    //Pefrom operation on first group - EXPAND
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    // Worked case: the parent is expanded again, but 22 Age keeps its own
                    // collapsed state. Row 0 (22 Age) stays hidden, while rows 1 and 2, which the
                    // messages place under 25 and 27 Age, are visible because those child groups
                    // were never collapsed.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, true), "Fail : False group is still in collapsed mode, even after clicking on it to expand it.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(age22_falseGroupRow, false), "Fail : After expanding parent node 'False' group, 22 Age Group is not in expanded mode.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, false), "Fail : Row under 'False and 22 Age' Group is visible, even after Parent Group 'False' is expanded and sub group '22 Age' is in collapsed mode.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(1, true), "Fail : Row under 'False and 25 Age' Group is not visible, even after Parent Group 'False' is expanded and sub group '25 Age' is in Expaned mode.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(2, true), "Fail : Row under 'False and 27 Age' Group is not visible, even after Parent Group 'False' is expanded and sub group '27 Age' is in Expaned mode.");
                   
                }
                finally
                {
                    // Always runs once the report has loaded, so header dialog and grouping
                    // changes made above are reset for later tests that use the same report
                    // viewer.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Create Report "Location/ReportWithCustomDataType" , which has no grouping it is just plain report created with some data but without grouping
        /// </summary>
        [Test]
        public void RowCollapseExpandWithRuntimeGrouping()
        {
            // Same setup as the test above, but the report named below has no designer grouping,
            // so every group row here comes from grouping added at run time.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                part.ReportViewer.WaitUntilSpinnerGone();

                // Per the summary, this report has data but no grouping of its own.
                string reportName = "ReportWithCustomDataType";
                part.ReportViewer.GridView.ExecuteActionForRow(reportName, GridView.REPORT_VIEWER_NORMAL_ACTION_LIST_RUN_REPORT);
                // The dialog is looked up by the same name used for the row action, exactly as in
                // the other tests.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // As in the first test, the load checks are outside the try, so the reset is
                // skipped if the report never opens.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                // The try/finally guarantees the header reset after the run-time grouping and
                // collapse changes below.
                try
                {
                    // -----------------------------------------------------------
                    // GROUPING ON 'Is Married'
                    // -----------------------------------------------------------

                    string gridColumnTitle = "Is Married"; // title of the column on Note Viewer

                    // perform Run Time Grouping
                    runReportDialog.ReportViewerPart.GridView.AddGrouping(gridColumnTitle);
                    // The grouping is added by the column's display title string. The header icon
                    // check confirms the grid accepted it before any group rows are inspected.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingByColumn(gridColumnTitle), "Fail : Report : After Grouping, Group icon on '" + gridColumnTitle + "' column has to be visible, But it is invisible here");

                    // validation : Check on Grouping row values
                    string[] boolValues = new string[] { "False", "True" };
                    // The first-level group rows are compared with {"False", "True"}. The call
                    // waits up to two seconds for the rows to appear after grouping, since they
                    // are built after AddGrouping returns.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, boolValues, TimeSpan.FromSeconds(2)), "Fail : Report : After grouping on '" + gridColumnTitle + "' column, Grouping rows data not matching with expected values");


                    // A new run-time grouping starts expanded, so the first data row must be
                    // visible.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, true), "Fail : Report : Report loaded in GridView expanded mode, still first row is collapsed");


                    // As before, the header dialog has to be opened and confirmed before its
                    // collapse-all and expand-all actions can be used.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail : Report : Report Header dialog box is not opened after clicking on configuration icon on header");
                    runReportDialog.ReportViewerPart.ReportHeader.CollapseAllGroupings();
                    // Collapse all must hide row 0 under the run-time groups in the same way as
                    // under designer grouping.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed, first row need to be in collapse mode");

                    runReportDialog.ReportViewerPart.ReportHeader.ExpandAllGroupings();
                    // Expand all restores visibility. This is the starting state for the group-row
                    // toggles that follow.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, true), "Fail : Report : After grid expand action performed, first row need to be in expanded mode");

                    // -----------------------------------------------------------
                    // Run Time Grouping rows expand/collapse
                    // -----------------------------------------------------------
                    GroupRow groupRow = new GroupRow("False");
                    // perform Collapse operation
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    //validation
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    // The first click on "False" collapses it. The row and the icon are checked
                    // together.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    // perform expand operation
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    //validation
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, true), "Fail : Report : after expanded first grouping row, its data rows has to be visible, but they are not.");
                    // The second click expands it again, so row 0 and the icon must both show
                    // expanded.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, true), "Fail : Report : After grid expand action performed on first grouping row, its Expand/Collapse icon has to be in expanded mode");

                    //peform colapse state 
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow);
                    // The third click leaves "False" collapsed before the refresh.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //Pefrom refresh and check for mismatch on grouping rows expand/collapse changes.
                    runReportDialog.ReportViewerPart.ReportHeader.Refresh();

                    // The collapsed state of a run-time group must survive Refresh, just like a
                    // designer group in the first test.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpanded(0, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    // In this report the test treats row index 4 as under "True" and checks it
                    // with HasRowExpandedByRowIndex, rather than index 3 with HasRowExpanded as in
                    // the first test.
                    GroupRow groupRow2 = new GroupRow("True");
                    //Do collapse operation on second group
                    runReportDialog.ReportViewerPart.GridView.ClickOnGropingRow(groupRow2);
                    // Collapsing "True" must hide row 4. Its icon is checked next.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(4, false), "Fail : Report : After grid collapse action performed first grouping row, its data rows with value as 'Sam Carter' has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow2, false), "Fail : Report : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //Pefrom refresh and check for mismatch on grouping rows expand/collapse changes.
                    runReportDialog.ReportViewerPart.ReportHeader.Refresh();

                    // After the second refresh, both run-time groups must still be collapsed: row
                    // 0 and the "False" icon, then row 4 and the "True" icon.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, false), "Fail : Report : After refresh action performed, Data rows with value as 'Lee Morgan' under collapsed 'First' grouping row has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow, false), "Fail : Report : After refresh action performed, First grouping row Expand/Collapse icon has to be in collapsed mode");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(4, false), "Fail : Report : After refresh action performed, Data rows with value as 'Sam Carter' under collapsed 'Second' grouping row has to be hidden");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(groupRow2, false), "Fail : Report : After refresh action performed, Second grouping row Expand/Collapse icon has to be in collapsed mode");
                }
                finally
                {
                    // Resets the header dialog and grouping state even if a check above failed.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
        /// <summary>
        ///  Create Report "Location/ReportWithPersonEntity", which has less number of columns
        /// </summary>
        [Test]
        public void DefaultGridTypeReportTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                part.ReportViewer.WaitUntilSpinnerGone();

                // Per the summary, this report has few columns and is expected to show row
                // numbering.
                string reportName = "ReportWithPersonEntity";
                part.ReportViewer.GridView.ExecuteActionForRow(reportName, GridView.REPORT_VIEWER_NORMAL_ACTION_LIST_RUN_REPORT);
                // This is the dialog wrapper for the run report, looked up by name as in the other
                // tests.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // The numbering checks sit in the try so the finally cleanup runs after them.
                try
                {
                    //Row numbering
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasNumberingColumn(), "Fail : Report : Row numbering is not visible on report viewer even when Show Row Numbering setting is enabled on Designer Settings.");
                    // This value is used only to build the failure message text.
                    string Column = "No";
                    // The expected numbers are 1 to 5 for the first five rows. AssertRowNumbers
                    // receives the message and reports the mismatch itself, instead of returning a
                    // bool to FrameworkUnitTestAssertion.Assert.
                    string[] numbers = new string[] { "1", "2", "3", "4", "5" };
                    runReportDialog.ReportViewerPart.GridView.AssertRowNumbers(numbers, "Fail : Report : Row numeration not working on report viewer, column : " + Column + " values does not match with expected values.");

                }
                
                finally
                {
                    // After the header reset, the finally creates a fresh RunReportDialog for the
                    // same report name and sets it back to grid mode. This happens whether or not
                    // the try passed.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                }
                
            });
        }

        /// <summary>
        ///  Create Report "Location/IconFlowTestReport" , which has Scrollable grid portion, having more than 100 rows.
        /// </summary>
        [Test]
        public void ExpandedGridTypeReportTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                part.ReportViewer.WaitUntilSpinnerGone();

                // Per the summary, this report has a scrollable grid with more than 100 rows.
                string reportName = "IconFlowTestReport";
                part.ReportViewer.GridView.ExecuteActionForRow(reportName, GridView.REPORT_VIEWER_NORMAL_ACTION_LIST_RUN_REPORT);
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // If the report does not load, the settings checks below and the finally are not
                // reached.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {
                    // The check is negated: the numbering column must be absent, because the
                    // report's settings turn row numbering off.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.HasNumberingColumn(), "Fail : Report : Row numbering is visible on report viewer even when Show Row Numbering setting is disabled on Report Settings.");
                    // Also negated: grouping must not be available, because it is disabled in the
                    // report's settings.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.HasGroupingEnabled(), "Fail : Report : In Report Settings- Grouping is disabled, still grouping is enabled.");

                    // CheckIconByIconType asserts by itself, with the given message, that the row
                    // with id "2" uses the Image icon style set in the report settings.
                    runReportDialog.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.Image, "Fail : Report : In Report Settings- Row Icon set to Image, still row with ID 2 does not have Image icon style.");
                }
                finally
                {
                    // This is the same cleanup as the previous test: reset the header dialog, then
                    // wrap the report's dialog again and put it back in grid mode.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

    }

}
