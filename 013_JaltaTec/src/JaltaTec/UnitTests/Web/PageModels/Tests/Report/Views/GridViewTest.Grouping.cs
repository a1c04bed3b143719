/*
 * Browser tests for grouping in the grid view of a report viewer part. Each test runs inside
 * WebTestRunner.RunTest: it opens a page in GRID_VIEW_FOLDER_ID, finds the ReportViewerPart by
 * component ID, and switches it to Grid mode. Only then does it assert that both the part and the
 * grid view are loaded. It then groups, sorts or removes grouping, either directly on GridView or
 * through the grid filter dialog from ReportHeader, and checks grouping rows, sort state and
 * column values after each step. Each test does this work inside try/finally so that a reset runs
 * even when an assertion throws.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {
        #region Variables


        #endregion

        #region NUnit Test Methods

        /// <summary>
        /// Groups by Is Married, then sorts Age ascending, descending and back to none through the
        /// grid filter. After each step it checks the sort state and the Age values, which shows
        /// that sorting reorders rows only inside their group.
        /// </summary>
        [Test]
        public void SortingAfterGrouping()
        {
            // Arrange variables
            string folderID = GRID_VIEW_FOLDER_ID;
            // The same page and component ID are used by the next two tests, so each of them
            // starts from whatever state the previous reset left.
            string pageName = "ReportViewerWithCustomDataType";
            WebTestRunner.RunTest(driver =>
            {
                // Arrange                
                HomePage home = new HomePage(driver, folderID, pageName);
                // The timeout passed here is two seconds, while the other tests in this file pass
                // five.
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart rvp = home.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
                // Grid mode is set before the load assertions, so they check the grid view and not
                // whatever mode the part opened in.
                rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.IsReportViewerPartLoaded(), $"Basic Test Report Page not loaded");
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // The finally block runs CheckReportHeaderDialogAndReset even if an assertion
                // below throws, so the grouping and sorting added here are not left on the part.
                try
                {
                    // Variables
                    string ageColumn = "Age";
                    string isMaried = "Is Married";
                    // Check No grouping applied
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");
                    // Do some grouping
                    rvp.ReportViewer.GridView.AddGrouping(isMaried);
                    // Each group value is checked with its own one-element array, one call for
                    // False and one for True.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(new string[] { "False" }), $"Fail : RVSP : After grouping on '{isMaried}' column, Grouping rows data not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(new string[] { "True" }), $"Fail : RVSP : After grouping on '{isMaried}' column, Grouping rows data not matching with expected values");
                    // Grouping on Is Married must leave Age sortable and unsorted (None) before
                    // any sort is applied.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckSortingOptionForColumn(ageColumn), $"Fail : RVSP : Sorting icon not found on '{ageColumn}' column.");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckSortingOrder(ageColumn, SortingOrder.None), $"Fail : RVSP : sorting order expected to be none on '{ageColumn}' column, but it is not.");

                    // Values
                    string[] columnValues = new string[] { "25", "22", "27", "30", "30" };
                    // The second argument plays the same role as isMarriedColumnIndex in
                    // BasicGroupingTest. The expected order is the grouped order: the False
                    // group's rows come first and the two 30s come last, in the True group.
                    rvp.ReportViewer.GridView.AssertColumnValues(ageColumn, 2, columnValues, $"Fail : RVSP : '{ageColumn}' column data values not matching with expected values");

                    // Do some sorting on individual column
                    // Apply ascending sorting
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().AddSorting(ageColumn, SortingOrder.Ascending).Apply();
                    // The state check comes before the values check, so a failure separates "sort
                    // not registered" from "rows not reordered".
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckSortingOrder(ageColumn, SortingOrder.Ascending), $"Fail : RVSP : sorting order expected to be ascending on '{ageColumn}' column after click on sorting icon, but it is not.");
                    // Worked trace: the False group's 25, 22, 27 becomes 22, 25, 27, and the True
                    // group's 30, 30 stays after it. A sort across all rows would give the same
                    // list here only because the 30s are already last.
                    columnValues = new string[] { "22", "25", "27", "30", "30" };
                    rvp.ReportViewer.GridView.AssertColumnValues(ageColumn, 2, columnValues, $"Fail : RVSP : '{ageColumn}' column data values not matching with expected values after applying ascending sort on it.");
                    // Apply descending sorting
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().AddSorting(ageColumn, SortingOrder.Descending, true).Apply();
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckSortingOrder(ageColumn, SortingOrder.Descending), $"Fail : RVSP : sorting order expected to be descending on '{ageColumn}' column after click on sorting icon, but it is not.");
                    // Descending reverses only the False group, 22, 25, 27 becoming 27, 25, 22,
                    // while 30, 30 stays at the end. This shows that group order is not changed by
                    // the Age sort.
                    columnValues = new string[] { "27", "25", "22", "30", "30" };
                    rvp.ReportViewer.GridView.AssertColumnValues(ageColumn, 2, columnValues, $"Fail : RVSP : '{ageColumn}' column data values not matching with expected values after applying descending sort on it");
                    // Nullify sorting
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().AddSorting(ageColumn, SortingOrder.None, true).Apply();
                    // After clearing the sort, only the None state is checked, not the row order.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckSortingOrder(ageColumn, SortingOrder.None), $"Fail : RVSP : sorting order expected to be none on '{ageColumn}' column, but it is not.");
                }
                finally
                {
                    // This test resets through CheckReportHeaderDialogAndReset, while the other
                    // tests in this file call ClickOnGridFilter().Reset().
                    rvp.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks single-column grouping on Is Married. It covers the default state with no
        /// grouping, the ascending sort that grouping puts on the grouped column, and the
        /// expand/collapse header button, which appears only while grouping exists. It also removes
        /// the grouping, then re-adds it both directly and by search in the grid filter after a
        /// reset.
        /// </summary>
        [Test]
        public void BasicGroupingTest()
        {
            // Arrange variables
            string pageName = "ReportViewerWithCustomDataType";
            // componentId is kept in a variable because the part is looked up again after the
            // mid-test reset.
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            WebTestRunner.RunTest(driver =>
            {
                // Arrange                
                HomePage home = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart rvp = home.GetComponentByID<ReportViewerPart>(componentId);
                rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // Grid Filter options layer testing
                rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.ReportHeader.IsResetSettingEnabled(), $"Fail : Reset setting option is enable");
                rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Try-Finally block will override any exception just in case if there is some problem with tests or having any failed tests
                // it will ensure that the reset button will get triggered anyways and report viewer will be set back to original state before
                // testing.
                try
                {
                    // Variables
                    string isMaried = "Is Married";
                    // Passed to AssertColumnValues in the same position as the 2 used for Age in
                    // SortingAfterGrouping.
                    int isMarriedColumnIndex = 4;
                    // Check No grouping applied 
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckSortingOptionForColumn(isMaried), $"Fail : RVSP : '{isMaried}' column is not shown for grouping in drop down");
                    // The dialog is opened only for the button check and closed again right after,
                    // so the next grid actions work on the grid and not the dialog.
                    rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse), $"Fail : RVSP : As no grouping is applied, All grouping collapse-expand button should not be displayed on Header Dialog.");
                    rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    // Do some grouping
                    rvp.ReportViewer.GridView.AddGrouping(isMaried);
                    // Grouping on a column also puts an ascending sort on it, so the sort state of
                    // Is Married is checked here although no sort was requested.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckSortingOrder(isMaried, SortingOrder.Ascending),$"Fail: Not getting expected sorting order on {isMaried} column after applying grouping on it. Expected 'Ascending'");
                    // The ascending order groups the three False rows before the two True rows,
                    // five values in all.
                    rvp.ReportViewer.GridView.AssertColumnValues(isMaried, isMarriedColumnIndex, new string[] { "False", "False", "False", "True", "True" },
                        $"Fail : Values of {isMaried} column is not sorted in ascending order when applying grouping on it.", 5);
                    // With grouping in place, the same dialog check as before now expects the
                    // expand/collapse button to be present.
                    rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse), $"Fail : RVSP : As grouping is applied, All grouping collapse-expand button should be displayed on Header Dialog.");
                    rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(new string[] { "False" }), $"Fail : RVSP : After grouping on '{isMaried}' column, Grouping rows data not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(new string[] { "True" }), $"Fail : RVSP : After grouping on '{isMaried}' column, Grouping rows data not matching with expected values");

                    // Remove grouping
                    rvp.ReportViewer.GridView.RemoveGrouping(isMaried);
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by now, But still it is showing some grouping on report viewer part.");
                    // This opens the dialog, and it stays open through the button check until the
                    // click on the configuration icon below closes it.
                    rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse), $"Fail : RVSP : As grouping is removed, All grouping collapse-expand button should not be displayed on Header Dialog.");

                    // Check no grouping row present after clicking on remove grouping button
                    rvp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : grouping removed, But still it is showing some grouping on report viewer.");

                    // Reset the report and click on grouping 
                    // if it work properly it should hover a layer on clicking of grouping and then clicking on grouping should
                    // apply grouping and layer should get removed.
                    rvp.ReportViewer.GridView.AddGrouping(isMaried);
                    // Only the presence of some grouping row is checked here, not the row labels.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : Grouping Applied on column '{isMaried}', But not found any grouping row");

                    // After the reset the test waits for the spinner, looks the part up again by
                    // its ID and sets Grid mode again. rvp is reassigned, so the finally block and
                    // later steps use the new lookup.
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    home.WaitUntilSpinnerGone();
                    rvp = home.GetComponentByID<ReportViewerPart>(componentId);
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The reset must remove the grouping added just before it.
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : Report Viewer reseted, But still have some grouping on it");
                    // A second way to group: the column is found by search in the grid filter
                    // dialog and applied there, instead of being grouped from the grid.
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().AddGroupingBySearch(isMaried).Apply();
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingByColumn(isMaried), $"Fail: Grouping not found for column '{isMaried}'");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : Grouping Applied on column '{isMaried}', But not found any grouping row");
                }
                finally
                {
                    // Resetting through the grid filter here undoes whatever grouping is left,
                    // including the one added by search just above.
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                }
            });
        }

        /// <summary>
        /// Builds and removes two- and three-level grouping, both one column at a time and several
        /// at once through the grid filter. It checks the hierarchy of group rows and the number of
        /// group headers after each change.
        /// </summary>
        [Test]
        public void MulitLevelGroupingTest()
        {
            // Arrange variables
            string pageName = "ReportViewerWithCustomDataType";
            string reportID = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            WebTestRunner.RunTest(driver =>
            {
                // Arrange                
                HomePage home = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart rvp = home.GetComponentByID<ReportViewerPart>(reportID);
                rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");
                // Try-Finally block will override any exception just in case if there is some problem with tests or having any failed tests
                // it will ensure that the reset button will get triggered anyways and report viewer will be set back to original state before
                // testing.
                try
                {
                    // Variables
                    string isMaried = "Is Married";
                    // Order matters: HasGroupingRowsPresentInHierarchical is given False before
                    // True, matching the ascending order of the grouped column.
                    string[] isMarriedValues = new string[] { "False", "True" };
                    // Check No grouping applied
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part");
                    // The dialog object is kept in gridFilter so that the groupable check and
                    // AddGrouping act on the same opened dialog.
                    var gridFilter = rvp.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(gridFilter.IsColumnGroupable(isMaried), $"Fail : RVSP : Grouping icon not found on '{isMaried}' column.");
                    // Do some grouping
                    gridFilter.AddGrouping(isMaried).Apply();
                    // A fresh dialog is opened just to confirm that Is Married is listed as
                    // grouped; the true flag is passed to HasGrouping as shown.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping(isMaried, true), $"Fail : RVSP : After Grouping, Group icon on '{isMaried}' column has to be visible, But it is invisible here");
                    // With only one level of grouping, group rows carry the bare value with no
                    // column suffix.
                    List<GroupRow> isMarriedGroupRow = new List<GroupRow>()
                    {
                        new GroupRow(isMarriedValues[0]),
                        new GroupRow(isMarriedValues[1])
                    };
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(isMarriedGroupRow.ToArray()), $"Fail : RVSP : After grouping applied on '{isMaried}' column, Grouping rows text not matching with expected texts");

                    string ageColumn = "Age";
                    string[] ageValues = new string[] { "22", "25", "27", "30" };
                    // Once there is a second level, first-level labels carry the column name in
                    // brackets, so "False" becomes "False [Is Married]".
                    string[] isMarriedWithGroupValues = new string[] { "False [Is Married]", "True [Is Married]" };
                    // gridFilter is reassigned because the earlier dialog was closed by Apply.
                    gridFilter = rvp.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(gridFilter.IsColumnGroupable(ageColumn), $"Fail : RVSP : Grouping icon not found on '{ageColumn}' column.");
                    gridFilter.AddGrouping(ageColumn).Apply();
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingByColumn(ageColumn), $"Fail : RVSP : After Grouping, Group icon on '{ageColumn}' column has to be visible, But it is invisible here");
                    // Second-level rows name their parent. Ages 22, 25 and 27 sit under False and
                    // 30 under True, which gives 2 + 4 = 6 group rows. This matches the grouped
                    // Age values in SortingAfterGrouping.
                    List<GroupRow> isMarriedAndAgeGroupRow = new List<GroupRow>()
                    {
                        new GroupRow(isMarriedWithGroupValues[0]),
                        new GroupRow(isMarriedWithGroupValues[1]),
                        new GroupRow(ageValues[0] + " [Age]", isMarriedWithGroupValues[0]),
                        new GroupRow(ageValues[1] + " [Age]", isMarriedWithGroupValues[0]),
                        new GroupRow(ageValues[2] + " [Age]", isMarriedWithGroupValues[0]),
                        new GroupRow(ageValues[3] + " [Age]", isMarriedWithGroupValues[1])
                    };
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(isMarriedAndAgeGroupRow.ToArray()), $"Fail : RVSP : After adding 2nd level grouping on '{ageColumn}' column, " +
                        $"column '{isMaried}' Grouping rows text not matching with expected values");

                    // Remove grouping from age column
                    rvp.ReportViewer.GridView.RemoveGrouping(ageColumn);
                    // Only the Age grouping is gone at this point; Is Married is still grouped
                    // until the next call.
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.HasGroupingByColumn(ageColumn), $"Fail : RVSP : After Ungrouping, Group icon on '{ageColumn}' column has to be invisible, But it is visible here");
                    // Remove grouping from isMaried column
                    rvp.ReportViewer.GridView.RemoveGrouping(isMaried);
                    // Check no grouping row present
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part");

                    // Add 2 grouping at a time with help of grid filter layer
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().AddGrouping(isMaried).AddGrouping(ageColumn).Apply();
                    // Two Is Married headers plus four Age headers gives 6, the same rows as
                    // listed in isMarriedAndAgeGroupRow. Here both levels were added in one Apply.
                    rvp.ReportViewer.GridView.AssertTotalGroupHeaders(6);
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(isMarriedAndAgeGroupRow.ToArray()), $"Fail : RVSP : Grouping rows not matching after applying 2 grouping at a time from grid filter");

                    // Replace 'Age' column with 'First Name' column
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().ReplaceGrouping(isMaried, "First Name").Apply();
                    // Checks only the header count after the replacement, not the labels.
                    rvp.ReportViewer.GridView.AssertTotalGroupHeaders(9);

                    // Remove grouping of first name
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().RemoveGrouping("First Name").Apply();
                    // With Age as the only remaining grouping, its rows go back to plain values
                    // with no "[Age]" suffix and no parent.
                    List<GroupRow> ageGroupRow = new List<GroupRow>()
                    {
                        new GroupRow(ageValues[0]),
                        new GroupRow(ageValues[1]),
                        new GroupRow(ageValues[2]),
                        new GroupRow(ageValues[3])
                    };
                    // Expects the four Age groups in ascending order.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(ageGroupRow.ToArray()), $"Fail : RVSP : Grouping rows not matching after removing first added grouping");

                    // Add back 'is married' & 'First Name' grouping
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().AddGrouping(isMaried).AddGrouping("First Name").Apply();
                    // Three grouping levels are now active, and the test asserts 13 headers for
                    // them.
                    rvp.ReportViewer.GridView.AssertTotalGroupHeaders(13);

                    // Remove all groupings from grid filter
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().RemoveGrouping(ageColumn).RemoveGrouping(isMaried).RemoveGrouping("First Name").Apply();
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied, But still it is showing some grouping on report viewer part");
                }
                finally
                {
                    // The reset runs whether or not the removals above succeeded.
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                }
            });
        }

        /// <summary>
        /// Uses a different page, whose report starts with grouping on Is Married and Grouping
        /// disabled on First Name. It checks that this default grouping shows, that a second level
        /// added on top leaves it in place and can be taken off again, and that the default
        /// grouping itself can be removed.
        /// </summary>
        [Test]
        public void DefaultGroupingTest()
        {
            // Arrange variables
            string pageName = "DefaultSortedGroupedReportsPage";
            // A different component from the other tests, on its own page.
            string reportID = "d5cd386b-f1ba-4171-a361-23ffe89c1afc";
            WebTestRunner.RunTest(driver =>
            {
                // Arrange                
                HomePage home = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart rvp = home.GetComponentByID<ReportViewerPart>(reportID);
                rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // Try-Finally block will override any exception just in case if there is some problem with tests or having any failed tests
                // it will ensure that the reset button will get triggered anyways and report viewer will be set back to original state before
                // testing.
                try
                {
                    // Check default grouping applied
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : Grouping is applied by default, But still it is not showing any grouping.");
                    string isMaried = "Is Married";
                    // HasGroupingByColumn confirms the default grouping column, while the next
                    // assertion checks the rows it produces.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingByColumn(isMaried), $"Fail : RVSP : Default grouping not working, Grouping for '{isMaried}' column has to be visible on grid filter, But it is invisible here");
                    List<GroupRow> isMarriedGroupRow = new List<GroupRow>()
                    {
                        new GroupRow("False"),
                        new GroupRow("True")
                    };
                    // With only the default level, labels are plain "False" and "True".
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(isMarriedGroupRow.ToArray()), $"Fail : RVSP : Default grouping not working on '{isMaried}' column, Grouping rows text not matching with expected values");

                    // Do som second level grouping
                    string ageColumn = "Age";
                    rvp.ReportViewer.GridView.AddGrouping(ageColumn);
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingByColumn(ageColumn), $"Fail : RVSP : After Grouping, Group icon on '{ageColumn}' column has to be visible, But it is invisible here");
                    // Only the first-level rows are listed: with Age added they must gain the "[Is
                    // Married]" suffix, and the Age rows themselves are not checked.
                    List<GroupRow> isMarriedAndAgeGroupRow = new List<GroupRow>()
                    {
                        new GroupRow("False [Is Married]"),
                        new GroupRow("True [Is Married]")
                    };
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(isMarriedAndAgeGroupRow.ToArray()), $"Fail : RVSP : After adding second level grouping on '{ageColumn}' column, Grouping rows of default grouping " +
                        $"for '{isMaried}' column should not get affected but it is getting affected.");
                    // Removing Age must bring the first-level labels back to plain values, so the
                    // original isMarriedGroupRow list is reused.
                    rvp.ReportViewer.GridView.RemoveGrouping(ageColumn);
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(isMarriedGroupRow.ToArray()), $"Fail : RVSP : After removing second level grouping on '{ageColumn}' column, Grouping rows of default grouping " +
                        $"for '{isMaried}' column should not get affected but it is getting affected.");

                    // Check disable grouping on first name column
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.IsColumnGroupable("First Name"), $"Fail : RVSP : Grouping is disabled on 'First Name' column, Still grouping icon found on it.");
                    // Remove default grouping and make sure that its working by checking no grouping row present on report viewer
                    rvp.ReportViewer.GridView.RemoveGrouping(isMaried);
                    // The default grouping is removed like a user-added one, and no grouping row
                    // may remain.
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : Default grouping on '{isMaried}' is not getting removed after clicking on remove grouping icon");
                }
                finally
                {
                    // The grid filter reset runs even if an assertion above failed.
                    rvp.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                }
            });
        }

        #endregion

    }
}
