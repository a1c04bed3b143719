/*
 * NUnit browser tests, run through WebTestRunner, check column filtering, grouping and sorting in
 * the Grid view of a report opened from a report viewer part on the home page. Each test takes the
 * same path: open the GRID_VIEW_FOLDER_ID folder in List mode, switch the viewer part with a fixed
 * component id to Grid, run a named report from its row action, and put the resulting
 * RunReportDialog into Grid mode. Assertions then drive the grid's filter, group and sort controls
 * and compare visible column values with hard-coded arrays that depend on the report's data. Every
 * test resets the report header in a finally block, and all but the sorting test on
 * BasicGridViewTestReport also reopen the dialog in Grid mode.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    using TorveNor.Utilities.FrameworkUnitTests;
    partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Applies a single filter and clears it, then applies another filter and checks that a
        /// header reset clears it too.
        /// </summary>
        [Test]
        public void BasicColumnFilteringTest()
        {
            // RunTest supplies the browser driver; every step below runs inside this callback.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                // The portal spinner must be gone before the viewer part is looked up, or the
                // component may not be on the page yet.
                homePage.WaitForPortalSpinner();
                // The viewer part is found by its fixed component id and switched to Grid, so that
                // GridView.ExecuteActionForRow can find the report by its name among the listed
                // reports.
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ReportWithCustomDataType";
                // Running the report opens a dialog; the RunReportDialog object is built only
                // after the action so it can bind to that dialog by report name.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog dialog = new RunReportDialog(homePage, reportName);
                // The dialog's own viewer part must also be set to Grid, because every later step
                // works through its GridView.
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // These load checks sit before the try block, so if either fails, the finally
                // reset does not run.
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), string.Format("'{0}' report not loaded",reportName));
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {
                    string lastColumnName = "Is Married";
                    int lastColumnNumber = 4;
                    // Guards the starting state: a leftover filter from an earlier run would
                    // change which rows the later value checks see.
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(), "Fail: Report : It is expected that no filtering is present on report viewer but it has some filtering.");
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsColumnFilterable(lastColumnName), $"Fail: Report : It is expected that column '{lastColumnName}' has filtering option enabled, but here it is disabled.");
                    // In this report's five rows, Is Married reads False, False, True, True, False
                    // in the unfiltered order, so filtering on False leaves three rows, all False.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering(lastColumnName, "False");
                    string[] lastColumnValues = new string[] { "False", "False", "False" };
                    // The WithWait check gives the grid time to redraw after the filter before
                    // comparing the column values.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(lastColumnName, lastColumnNumber, lastColumnValues), $"Fail : Report : After filter is applied to '{lastColumnName}' column, It's values are not matching with expected values");
                    // The overload with no column name is expected to clear every column filter,
                    // which the next assertion confirms.
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering();
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(), "Fail: Report : After removing all filtering, it is expected that report viewer does not have any filtering, but here it does have.");

                    string thirdColumnName = "Age";
                    // The Age filter is left in place with no check of its rows; the steps after
                    // it check that a header reset removes it.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering(thirdColumnName, "30");

                    // After the reset, the portal spinner is awaited and a new RunReportDialog is
                    // built and set back to Grid before the filter state is read again.
                    dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    homePage.WaitForPortalSpinner();
                    dialog = new RunReportDialog(homePage, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(), "Fail: Report : After clicking on the reset, it is expected that report viewer does not have any filtering, but here it does have.");
                }
                finally
                {
                    // Runs even when an assertion above throws: resets the header, then rebuilds
                    // the dialog in Grid mode, so the report is not left filtered.
                    dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    dialog = new RunReportDialog(homePage, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Stacks filters on two columns, checks the rows after each one, then removes them one at
        /// a time and checks the rows again.
        /// </summary>
        [Test]
        public void MultiLevelColumnFilteringTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ReportWithCustomDataType";
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog dialog = new RunReportDialog(homePage, reportName);
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), string.Format("'{0}' report not loaded", reportName));
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {
                    string firstColumnName = "Is Married";
                    int firstColumnNumber = 4;
                    string secondColumnName = "Age";
                    int secondColumnNumber = 2;
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(), "Fail: Report : It is expected that no filtering is present on report viewer but it has some filtering.");
                    // Is Married = False leaves the three rows whose ages are 25, 22 and 27.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering(firstColumnName, "False");
                    string[] firstColumnValues = new string[] { "False", "False", "False" };
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, firstColumnNumber, firstColumnValues), $"Fail : Report : After filter is applied to '{firstColumnName}' column, It's values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsColumnFilterable(secondColumnName), $"Fail: Report : It is expected that column '{secondColumnName}' has filtering option enabled, but here it is disabled.");
                    // Within those three rows only one has Age 25, so the second filter narrows
                    // the grid to a single row.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering(secondColumnName, "25");
                    string[] secondColumnValues = new string[] { "25" };
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(secondColumnName, secondColumnNumber, secondColumnValues), $"Fail : Report : After filter is applied to '{secondColumnName}' column, It's values are not matching with expected values");
                    string[] firstColumnBothFilterApplyValues = new string[] { "False" };
                    // Both filters together must leave that one row, whose Is Married value is
                    // False.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, firstColumnNumber, firstColumnBothFilterApplyValues), $"Fail : Report : After filter is applied to '{secondColumnName}' column, column '{firstColumnName}' values are not matching with expected values");
                    // Removing only the Is Married filter keeps the Age = 25 filter active, so the
                    // grid should still show the same single row, 25 and False.
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering(firstColumnName);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(secondColumnName, secondColumnNumber, secondColumnValues), $"Fail : Report : After removing first level filter from '{firstColumnName}' column, column {secondColumnName} values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, firstColumnNumber, firstColumnBothFilterApplyValues), $"Fail : Report : After removing first level filter from '{firstColumnName}' column, It's values are not matching with expected values");
                    // Removing the Age filter as well should bring back all five rows in their
                    // unfiltered order.
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering(secondColumnName);

                    // Unfiltered order of the five rows: ages 25, 22, 30, 30, 27 paired with Is
                    // Married False, False, True, True, False.
                    string[] firstColumnOrginalValues = new string[] { "False", "False", "True", "True", "False" };
                    string[] secondColumnOriginalValues = new string[] { "25", "22", "30", "30", "27" };
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(secondColumnName, secondColumnNumber, secondColumnOriginalValues), $"Fail : Report : After removing all filters, column '{secondColumnName}' values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, firstColumnNumber, firstColumnOrginalValues), $"Fail : Report : After removing all filters, '{firstColumnName}' column values are not matching with expected values");
                   
                    // Removing each filter by column name must leave no filter at all, just as the
                    // parameterless removal does in the basic test.
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(), "Fail: Report : After removing all filtering, it is expected that report viewer does not have any filtering, but here it does have.");
                }
                finally
                {
                    dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    dialog = new RunReportDialog(homePage, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Filters on Is Married, then groups the remaining rows by Age and checks the group rows.
        /// </summary>
        [Test]
        public void GroupingAfterColumnFilteringTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ReportWithCustomDataType";
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog dialog = new RunReportDialog(homePage, reportName);
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // This test and SortingAfterGrouping also wait for the dialog's own spinner after
                // setting Grid mode, before the load checks.
                dialog.WaitUntilSpinnerGone();
                
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), string.Format("'{0}' report not loaded", reportName));
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {

                    string firstColumnName = "Is Married";
                    int firstColumnNumber = 4;                    
                    string secondColumnName = "Age";
                   
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(), "Fail: Report : It is expected that no filtering is present on report viewer but it has some filtering.");
                    dialog.ReportViewerPart.GridView.DoColumnFiltering(firstColumnName, "False");
                    // The filter reloads the grid, so the spinner wait comes before the three
                    // False rows are compared.
                    dialog.WaitUntilSpinnerGone();
                    string[] firstColumnValues = new string[] { "False", "False", "False" };
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, firstColumnNumber, firstColumnValues), $"Fail : Report : After filter is applied to '{firstColumnName}' column, It's values are not matching with expected values");
                    // No grouping is set by default; a group row here would mean filtering added
                    // grouping on its own.
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(), $"Fail : Report : No grouping is applied by default, But still it is showing some grouping on report viewer part after filtering is applied on '{firstColumnName}' column");

                    // Grouping is added on Age, which is not the filtered column, so the group
                    // rows come from the filtered rows only.
                    dialog.ReportViewerPart.GridView.AddGrouping(secondColumnName);
                    dialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasGroupingByColumn(secondColumnName), $"Fail : Report :After Column filtering and then Grouping, Group icon on '{secondColumnName}' column has to be visible, But it is invisible here");                    
                    // The rows left by the False filter have ages 25, 22 and 27, so three level-0
                    // group rows are expected, listed as 22, 25, 27.
                    string[] secondColumnBothFilterApplyValues = new string[] { "22", "25", "27" };
                    // Level 0 is the top grouping level; the check waits up to two seconds for the
                    // group rows to appear.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, secondColumnBothFilterApplyValues, TimeSpan.FromSeconds(2)), $"Fail : Report : After Column filtering and then grouping on '{secondColumnName}' column, Grouping rows data not matching with expected values");

                }
                finally
                {
                    dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    dialog = new RunReportDialog(homePage, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Cycles the sort on Email Address through none, ascending, descending and back to none,
        /// checking the grid values at each step against data read from AccountService.
        /// </summary>
        [Test]
        public void BasicSortingTest()
        {
            // The expected values come from the account service, read before the browser starts,
            // using the current user context.
            AccountService accountService=AccountService.Instance;
            Account[] allAccounts = accountService.GetAll(UserContextHolder.GetCurrent());
            // With no sort applied, the grid is expected to list the email addresses in AccountID
            // order, so that order is the baseline.
            string[] expectedInitialEmailId = allAccounts.OrderBy(t => t.AccountID).Select(t => t.EmailAddress).ToArray();
            

            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "BasicGridViewTestReport";
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog dialog = new RunReportDialog(homePage, reportName);
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), string.Format("'{0}' report not loaded", reportName));
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {
                    string columnName = "Email Address";
                    // Sorting must start at None, or the baseline comparison would fail.
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(columnName, SortingOrder.None), "Fail : Report : sorting order expected to be none on '" + columnName + "' column, but it is not.");
                    dialog.ReportViewerPart.GridView.AssertColumnValues(columnName, 2, expectedInitialEmailId, "Fail : Report : '" + columnName + "' column data values not matching with expected values", 5, false);
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(columnName, SortingOrder.Ascending, false);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(columnName, SortingOrder.Ascending), "Fail : Report : sorting order expected to be ascending on '" + columnName + "' column after click on sorting icon, but it is not.");
                    // The ascending expectation uses LINQ OrderBy with the default string
                    // comparer, so the grid's sort must agree with that comparison for these
                    // addresses.
                    string[] expectedEmailIdAtPageCtrlAToZ = expectedInitialEmailId.OrderBy(x=>x).ToArray();
                    dialog.ReportViewerPart.GridView.AssertColumnValues(columnName, 2, expectedEmailIdAtPageCtrlAToZ, "Fail : Report : '" + columnName + "' column data values not matching with expected values after applying ascending sort on it.", 5, false);
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(columnName, SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(columnName, SortingOrder.Descending), "Fail : Report : sorting order expected to be descending on '" + columnName + "' column after click on sorting icon, but it is not.");
                    // Descending is the reverse under the same comparer, built again from the
                    // AccountID-ordered list.
                    string[] expectedEmailAtPageCtrlZToA= expectedInitialEmailId.OrderByDescending(x => x).ToArray();                    
                    dialog.ReportViewerPart.GridView.AssertColumnValues(columnName, 2, expectedEmailAtPageCtrlZToA, "Fail : Report : '" + columnName + "' column data values not matching with expected values after applying descending sort on it.", 5, false);
                    // Ending at None checks that the sort can be turned off as well as set.
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(columnName, SortingOrder.None, true);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(columnName, SortingOrder.None), "Fail : Report : sorting order expected to be none on '" + columnName + "' column, but it is not.");
                    
                }
                finally
                {
                    // This test only resets the header and does not reopen the dialog.
                    dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
                
            });
        }     

        /// <summary>
        /// Groups by Is Married, then sorts Age within the grouped grid and checks the row order
        /// for each sort state.
        /// </summary>
        [Test]
        public void SortingAfterGrouping()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ReportWithCustomDataType";
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog dialog = new RunReportDialog(homePage, reportName);
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                dialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), string.Format("'{0}' report not loaded", reportName));
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {

                    string firstColumnName = "Age";
                    string secondColumnName = "Is Married";
                    // No grouping is present by default; this confirms the starting state before
                    // grouping is added.
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(), $"Fail : Report : No grouping is applied by default, But still it is showing some grouping on report viewer part.");
                    dialog.ReportViewerPart.GridView.AddGrouping(secondColumnName);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasGroupingByColumn(secondColumnName), $"Fail : Report : After Grouping, Group icon on '{secondColumnName}' column has to be visible, But it is invisible here");
                    // Grouping on Is Married gives two level-0 group rows, False before True.
                    string[] secondColumnFilterApplyValues = new string[] { "False", "True" };
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, secondColumnFilterApplyValues, TimeSpan.FromSeconds(2)), $"Fail : Report : After grouping on '{secondColumnName}' column, Grouping rows data not matching with expected values");

                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(firstColumnName, SortingOrder.None), "Fail : Report : sorting order expected to be none on '" + firstColumnName + "' column, but it is not.");
                    // Grouped, the False rows (ages 25, 22, 27) come before the True rows (30,
                    // 30), each keeping its unfiltered order, which gives 25, 22, 27, 30, 30.
                    string[] firstColumnOrginalValues = new string[] { "25", "22", "27", "30", "30" };
                    dialog.ReportViewerPart.GridView.AssertColumnValues(firstColumnName, 2, firstColumnOrginalValues, "Fail : Report : '" + firstColumnName + "' column data values not matching with expected values", 5, false);
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(firstColumnName, SortingOrder.Ascending, false);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(firstColumnName, SortingOrder.Ascending), "Fail : Report : sorting order expected to be ascending on '" + firstColumnName + "' column after click on sorting icon, but it is not.");
                    // The ascending sort reorders rows only inside each group: False becomes 22,
                    // 25, 27, while True stays 30, 30 after it.
                    string[] fristColumnValuesAtPageCtrlAToZ = new string[] { "22", "25", "27", "30", "30" };
                    dialog.ReportViewerPart.GridView.AssertColumnValues(firstColumnName, 2, fristColumnValuesAtPageCtrlAToZ, "Fail : Report : '" + firstColumnName + "' column data values not matching with expected values after applying ascending sort on it.", 5, false);
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(firstColumnName, SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(firstColumnName, SortingOrder.Descending), "Fail : Report : sorting order expected to be descending on '" + firstColumnName + "' column after click on sorting icon, but it is not.");
                    // The descending sort keeps the groups in the same order and reverses only
                    // within them, so False gives 27, 25, 22 and True still gives 30, 30.
                    string[] firstColumnValuesAtPageCtrlZToA = new string[] { "27", "25", "22", "30", "30" };
                    dialog.ReportViewerPart.GridView.AssertColumnValues(firstColumnName, 2, firstColumnValuesAtPageCtrlZToA, "Fail : Report : '" + firstColumnName + "' column data values not matching with expected values after applying descending sort on it", 5, false);
                    // Returning the sort to None must clear the sort indicator on Age while the Is
                    // Married grouping remains.
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(firstColumnName, SortingOrder.None, true);
                    FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.CheckSortingOrder(firstColumnName, SortingOrder.None), "Fail : Report : sorting order expected to be none on '" + firstColumnName + "' column, but it is not.");
                   
                }
                finally
                {
                    // Resets the header, which is expected to drop the grouping and sort, then
                    // reopens the dialog in Grid mode, even when an assertion above has thrown.
                    dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    dialog = new RunReportDialog(homePage, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }

            });
        }


    }
}
