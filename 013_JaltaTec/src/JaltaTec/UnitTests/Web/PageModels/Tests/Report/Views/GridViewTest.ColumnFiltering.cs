/*
 * Runs browser tests against report viewer parts shown in Grid mode, covering how grouping rows
 * are labelled, how sorting works alongside grouping, and how column filters are added, combined
 * and removed. Each test opens a portal page by name through WebTestRunner, looks up one or more
 * viewer parts by component id, switches them to Grid and waits for the view to load before acting
 * on it. In-grid actions go through GridView, and dialog actions go through the report header's
 * grid filter object, whose calls chain and end in Apply, Reset, Search or CloseLayer. Results are
 * checked with FrameworkUnitTestAssertion against hard-coded cell text, so the tests depend on the
 * fixed data behind those pages. Every test resets the viewer in a finally block, so a failed
 * assertion does not leave grouping, sorting or filters on the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using FrameworkUnitTestAssertion = TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System.Globalization;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest:BaseUnitTest
    {

        /// <summary>
        /// Checks grouping-row text on three viewer parts of one page. Going by the assertion
        /// messages, they differ in their 'Show Grouping Field Name' setting: never, not on single
        /// grouping, and on all grouping. The first part is grouped on two levels and must show
        /// bare values. The second must show bare values with one level and bracketed field names
        /// once a second level is added. The third must show bracketed names with a single level.
        /// </summary>
        [Test]
        public void GroupingRowFieldNameTest()
        {
            string pageName = "GroupingFieldNameOptionTest";
            // Grouping is added on this column first and on the second column next, so the order
            // of the two AddGrouping calls decides which column is the outer level.
            string firstLevelColumn = "Is Married";
            string secoundLevelColumn = "Last Name";

            WebTestRunner.RunTest(driver => 
            {
                // Opens the named page inside the grid view folder and waits up to five seconds
                // for the portal spinner before any component lookup.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                #region Portal It Page
                // Each of the three parts is found by its own component id on the same page and
                // switched to Grid mode. Waiting for its spinner after the mode change keeps the
                // grouping steps from running against a view that is still loading.
                ReportViewerPart reportViewerPart_PortalIt = homePage.GetComponentByID<ReportViewerPart>("b4565f73-73df-41f3-b882-40f13510025b");
                reportViewerPart_PortalIt.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart_PortalIt.ReportViewer.WaitUntilSpinnerGone();
                #endregion

                #region Portal It Page
                ReportViewerPart reportViewerPart_OnSingleGrouping = homePage.GetComponentByID<ReportViewerPart>("06a8d031-b3a0-4a80-a6a2-5d4cd8212be7");
                reportViewerPart_OnSingleGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart_OnSingleGrouping.ReportViewer.WaitUntilSpinnerGone();
                #endregion

                #region Portal It Page
                ReportViewerPart reportViewerPart_OnAllGrouping = homePage.GetComponentByID<ReportViewerPart>("10314be3-1d6f-4aed-8d9e-710b2d646a1b");
                reportViewerPart_OnAllGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart_OnAllGrouping.ReportViewer.WaitUntilSpinnerGone();
                #endregion

                // Everything that changes grouping sits in this try, so the finally block resets
                // all three parts even when an assertion throws.
                try
                {
                    #region Playing with Portal It "GroupingFieldNameOptionTest" Page - Set 'Show Grouping Field Name' set to 'Never'
                    reportViewerPart_PortalIt.ReportViewer.GridView.AddGrouping(firstLevelColumn);
                    reportViewerPart_PortalIt.ReportViewer.GridView.AddGrouping(secoundLevelColumn);
                    // The expected list is flat. It names the two top-level values first, then
                    // every second-level row with the top-level value it belongs to as a second
                    // argument. One surname appears under both False and True and is listed twice,
                    // once for each.
                    List<GroupRow> expectedHierarchyWithGroup2 = new List<GroupRow>();
                    expectedHierarchyWithGroup2.Add(new GroupRow("False"));
                    expectedHierarchyWithGroup2.Add(new GroupRow("True"));
                    expectedHierarchyWithGroup2.Add(new GroupRow("Smith", "False"));
                    expectedHierarchyWithGroup2.Add(new GroupRow("Jones", "False"));
                    expectedHierarchyWithGroup2.Add(new GroupRow("Brown", "False"));
                    expectedHierarchyWithGroup2.Add(new GroupRow("Brown", "True"));
                    expectedHierarchyWithGroup2.Add(new GroupRow("Taylor", "True"));
                    // Passes only if the grid shows these labels with no field name attached. Any
                    // label with a bracketed suffix would fail the match against the bare values.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_PortalIt.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedHierarchyWithGroup2.ToArray()), "Fail : RVSP : After grouping on '" + secoundLevelColumn + "' column, field name expected to be not shown on grouping row but it is shown, when 'Show Grouping Field Name' set to 'Never'.");
                    #endregion


                    #region Playing with Portal It "On Single Grouping Only" -
                    // One level of grouping on the second part. With this setting the two
                    // top-level rows are expected as bare values.
                    reportViewerPart_OnSingleGrouping.ReportViewer.GridView.AddGrouping(firstLevelColumn);
                    List<GroupRow> expectedHierarchy = new List<GroupRow>();
                    expectedHierarchy.Add(new GroupRow("False"));
                    expectedHierarchy.Add(new GroupRow("True"));
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_OnSingleGrouping.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedHierarchy.ToArray()), "Fail : RVSP : After grouping on '" + firstLevelColumn + "' column, field name expected to be not shown on grouping row but it is shown, when 'Show Grouping Field Name' set to 'Not On Single Grouping and single level grouping is applied.");


                    // Adding the second level changes the outer labels to carry the field name.
                    // The list is cleared and refilled with only the two top-level rows, now in
                    // the "value [Is Married]" form.
                    reportViewerPart_OnSingleGrouping.ReportViewer.GridView.AddGrouping(secoundLevelColumn);
                    expectedHierarchy.Clear();
                    expectedHierarchy.Add(new GroupRow("False [Is Married]"));
                    expectedHierarchy.Add(new GroupRow("True [Is Married]"));
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_OnSingleGrouping.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedHierarchy.ToArray()), "Fail : RVSP : After grouping on '" + firstLevelColumn + "' column, Grouping rows text not matching with expected values, When 'Show Grouping Field Name' set to 'Not On Single Grouping");
                    #endregion

                    #region Playing with Portal It "On All Grouping" -
                    // The third part gets one level only, yet it is checked against
                    // expectedHierarchy, which still holds the bracketed labels from the step
                    // above. So with this setting even a single grouping must show the field name.
                    reportViewerPart_OnAllGrouping.ReportViewer.GridView.AddGrouping(firstLevelColumn);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_OnAllGrouping.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedHierarchy.ToArray()), "Fail : RVSP : After grouping on '" + firstLevelColumn + "' column, Grouping rows text not matching with expected values, When 'Show Grouping Field Name' set to 'Not On Single Grouping");
                    #endregion
                }
                finally
                {
                    #region Cleaning Up
                    // Resets the header dialog of each part, removing the grouping added above.
                    // The order of the three resets does not matter, because each acts on its own
                    // part.
                    reportViewerPart_PortalIt.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart_OnAllGrouping.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart_OnSingleGrouping.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // As the final cleanup step, after the reset, the second part is looked up
                    // again by the same id and put back into Grid mode.
                    reportViewerPart_OnSingleGrouping = homePage.GetComponentByID<ReportViewerPart>("06a8d031-b3a0-4a80-a6a2-5d4cd8212be7");
                    reportViewerPart_OnSingleGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    #endregion
                }
            });
        }

        /// <summary>
        /// Checks that a default ascending sort on 'Is Married' survives adding grouping on that
        /// column. It then checks that switching to descending through the grid filter dialog flips
        /// both the sort indicator and the row order, while the grouping icon stays.
        /// </summary>
        [Test]
        public void SortingWithGroupingTest()
        {
            string pageName = "DefaultSortedGroupedReportsPage";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Same page and component id as DisabledColumnFilteringTest, so both tests run
                // against one configured viewer.
                ReportViewerPart reportViewerPart_D = homePage.GetComponentByID<ReportViewerPart>("7a54e2f2-b919-4ceb-8480-37c5f24c984a");
                reportViewerPart_D.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                
                // Fails early with a page-specific message if the part or its grid view did not
                // load, before any sorting or grouping is attempted.
                FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    string groupingColumn = "Is Married";
                    // The span value travels with its column. 'Is Married' is passed with 4 here
                    // and in the other tests.
                    int userProvidedColumnSpan = 4;
                    // Five rows in ascending order, three False then two True. The same array is
                    // reused after grouping because grouping by the sorted column must not change
                    // the row order.
                    string[] expectedColumnDataValues = { "False", "False", "False", "True", "True" };
                    // Asks for SortingOrder.None on 'Height', so the check that follows sees only
                    // the default ordering on 'Is Married'.
                    reportViewerPart_D.ReportViewer.GridView.DoSortingByColumn("Height", SortingOrder.None,true);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.CheckSortingOrder("Is Married", SortingOrder.Ascending), "Fail : RVSP : default sorting not working on " + groupingColumn + " Column, expected sorting order is ascending but it is not.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(groupingColumn, userProvidedColumnSpan, expectedColumnDataValues), "Fail : RVSP : " + groupingColumn + " Column data values not matching with expected values when default sorting applied on it with ascending order");
                    // Grouping is added on the column that is already sorted. The next two checks
                    // confirm that both the ascending indicator and the grouping icon are present
                    // together.
                    reportViewerPart_D.ReportViewer.GridView.AddGrouping(groupingColumn);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.CheckSortingOrder(groupingColumn, SortingOrder.Ascending), "Fail : RVSP : After adding grouping on " + groupingColumn + " column, it default ascended sorting icon is not working properly");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.HasGroupingByColumn(groupingColumn), "Fail : RVSP : After adding grouping on " + groupingColumn + " column, expected sorting order is ascending but it is not.");
                    // Only the two top-level group values are expected, with no field name
                    // attached.
                    List<GroupRow> expectedHierarchy = new List<GroupRow>();
                    expectedHierarchy.Add(new GroupRow("False"));
                    expectedHierarchy.Add(new GroupRow("True"));
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedHierarchy.ToArray()), "Fail : RVSP : After grouping on '" + groupingColumn + "' column, Grouping rows not matching with expected rows");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(groupingColumn, userProvidedColumnSpan, expectedColumnDataValues), "Fail : RVSP : After grouping on '" + groupingColumn + "' column, column data rows and their order is not as expected");

                    // For descending sorting order
                    reportViewerPart_D.ReportViewer.ReportHeader.ClickOnGridFilter().AddSorting(groupingColumn, SortingOrder.Descending,true).Apply();
                    // Sorting is now changed through the dialog rather than the column header, and
                    // the column must keep its grouping icon alongside the descending indicator.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.CheckSortingOrder(groupingColumn, SortingOrder.Descending), "Fail : RVSP : After changing sorting order to descending on column " + groupingColumn + ", expected sorting order is descending but it is not.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.HasGroupingByColumn(groupingColumn), "Fail : RVSP : After changing sorting order to descending on column " + groupingColumn + " which already having grouping on it, Its grouping icon expected to be visible, But it is invisible here");
                    // The expected order is built by sorting the ascending array in reverse. For
                    // example, { False, False, False, True, True } becomes { True, True, False,
                    // False, False }, which keeps the hard-coded data in one place.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart_D.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(groupingColumn, userProvidedColumnSpan, expectedColumnDataValues.OrderByDescending(x => x).ToArray()), "Fail : RVSP :  After changing sorting order to descending on column " + groupingColumn + ", column data rows and their order is not as expected");

                }
                finally
                {
                    #region Cleaning Up
                    // Resetting through the grid filter dialog undoes both the descending sort and
                    // the grouping, even if an assertion above threw.
                    reportViewerPart_D.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    #endregion
                }
            });
        }

        /// <summary>
        /// Filters one column at a time through the dialog's Search: a true/false column, a date
        /// column and a numeric column. After each one it checks the visible rows, the filter text
        /// on the header, and that removing the filter leaves none behind.
        /// </summary>
        [Test]
        public void BasicColumnFilteringTest()
        {
            string pageName = "ReportViewerWithCustomDataType";
            // Shared with MultiLevelColumnFilteringTest. The id is reused later to look the part
            // up again after a reset.
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // Resets the filter dialog before the try, so the test starts from default state
                // whatever an earlier run left behind. The first assertion inside the try then
                // confirms that no filter is present.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                try
                {
                    string userProvidedColumn = "Is Married";
                    int userProvidedColumnSpan = 4;

                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");
                    // Expects filtering to be enabled on this column here.
                    // DisabledColumnFilteringTest makes the same call on another page and expects
                    // false.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().IsColumnFilterable(userProvidedColumn, true), "Fail: RVSP : It is expected that column '" + userProvidedColumn + "' has filtering option enabled, but here it is disabled.");
                    // Search takes the filter text first and the column second. On this data three
                    // of the five rows are False, as the full column listed in
                    // MultiLevelColumnFilteringTest shows.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Search("False", userProvidedColumn);
                    string[] expectedFilteredRowsData = { "False", "False", "False" };
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn, userProvidedColumnSpan, expectedFilteredRowsData), "Fail : RVSP : After filter is applied to '" + userProvidedColumn + "' column, It's values are not matching with expected values");
                    // Confirms that the filter text "False" is shown for the column, separately
                    // from the row check above.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(userProvidedColumn, "False"), "Fail : RVSP : After filter is applied to '" + userProvidedColumn + "' column, filtering text has to be shown if filter dialog");
                    // Called with no column, this removes all filtering. The next assertion checks
                    // that nothing remains.
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering();
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : After removing all filtering, it is expected that report viewer does not have any filtering, but here it does have.");

                    // Switches to the date column. The span is reassigned along with the column
                    // name.
                    userProvidedColumn = "Date of Birth";
                    userProvidedColumnSpan = 3;

                    // The same formatted string is used as the search text and as the expected
                    // header filter text, so the two checks agree whatever format the helper
                    // produces for that date.
                    string filterValue = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(1992,1,1), "d", new CultureInfo("en-US"));
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Search(filterValue, userProvidedColumn);
                    // Rows are verified on 'First Name', with span 0, not on the date column
                    // itself. Two rows match the date.
                    string[] expectedFilteredRowsData_2 = { "Alice", "Bob" };
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("First Name", 0, expectedFilteredRowsData_2), "Fail : RVSP : After filter is applied to 'Date of Birth' column, 'First Name' column values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(userProvidedColumn, filterValue), "Fail : RVSP : After filter is applied to '" + userProvidedColumn + "' column, filtering text has to be shown in column header cell but it is not shown.");
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering();
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : After removing all filtering, it is expected that report viewer does not have any filtering, but here it does have.");

                    // Filters 'Age' on 30. Only the header filter text is asserted for this case,
                    // not the resulting rows.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Search("30", "Age");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering("Age", "30"), "Fail: RVSP : After filtering, it is expected that column 'Age' does have filter applied");

                    // Refreshing the page to let auto filtering on Age column get removed
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    // Reset brings the viewer back to its default. The page-level spinner wait
                    // keeps the lookup below from running while the page is still reloading.
                    homePage.WaitUntilSpinnerGone();

                    // The part is looked up again by its id and put in Grid mode, as in the setup
                    // above, before the check that no filter remains.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : After removing all filtering, it is expected that report viewer does not have any filtering, but here it does have.");
                }
                finally
                {
                    // Resets the report header dialog whether or not the try block completed.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Stacks filters on two columns and removes them one at a time, checking the rows after
        /// each change. This is done first with GridView's in-grid filtering, then again through
        /// the dialog's AddColumnFilter and RemoveColumnFilter chain, using row counts as
        /// checkpoints.
        /// </summary>
        [Test]
        public void MultiLevelColumnFilteringTest()
        {
            string pageName = "ReportViewerWithCustomDataType";
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    string userProvidedColumn1 = "Is Married";
                    // Each span is paired with its column name and passed with it: 4 for 'Is
                    // Married', 2 for 'Age'.
                    int userProvidedColumn1Span = 4;
                    string userProvidedColumn2 = "Age";
                    int userProvidedColumn2Span = 2;

                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");
                    // Filtering 'Is Married' on False leaves three of the five rows.
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(userProvidedColumn1, "False");
                    string[] expectedFilteredRowsData = { "False", "False", "False" };
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn1, userProvidedColumn1Span, expectedFilteredRowsData), "Fail : RVSP : After filter is applied to '" + userProvidedColumn1 + "' column, It's values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(userProvidedColumn1, "False"), "Fail : RVSP : After filter is applied to '" + userProvidedColumn1 + "' column, filtering text has to be shown in column header cell but it is not shown.");

                    // Filters stack. Of the three False rows, only one has age 25, as the
                    // unfiltered data further down shows (False with 25 is the first row). So both
                    // columns must now show a single value.
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(userProvidedColumn2, "25");
                    string[] expectedFilteredRowsData_2 = { "25" };
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn2, userProvidedColumn2Span, expectedFilteredRowsData_2), "Fail : RVSP : After filter is applied to '" + userProvidedColumn2 + "' column, It's values are not matching with expected values");
                    string[] expectedFilteredRowsData_1 = { "False" };
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn1, userProvidedColumn1Span, expectedFilteredRowsData_1), "Fail : RVSP : After filter is applied to '" + userProvidedColumn2 + "' column, column '" + userProvidedColumn1 + "' values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(userProvidedColumn2, "25"), "Fail : RVSP : After filter is applied to '" + userProvidedColumn2 + "' column, filtering text has to be shown in column header cell but it is not shown.");

                    // Removes the filter from this one column only. The 'Age' filter still
                    // applies, so the same single row must remain in both columns.
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering(userProvidedColumn1);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn2, userProvidedColumn2Span, expectedFilteredRowsData_2), "Fail : RVSP : After removing first level filter from '" + userProvidedColumn1 + "' column, column " + userProvidedColumn2 + " values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn1, userProvidedColumn1Span, expectedFilteredRowsData_1), "Fail : RVSP : After removing first level filter from '" + userProvidedColumn1 + "' column, It's values are not matching with expected values");

                    // Removing the last filter brings back all five rows in their default order.
                    // The two arrays below are aligned by row, so row one is False with age 25 and
                    // rows three and four are True with age 30.
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering(userProvidedColumn2);
                    string[] expectedFilteredRowsData_3 = { "False", "False", "True", "True", "False" };
                    string[] expectedFilteredRowsData_Age = { "25", "22", "30", "30", "27" };
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn2, userProvidedColumn2Span, expectedFilteredRowsData_Age), "Fail : RVSP : After removing all filters, column '" + userProvidedColumn2 + "' values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(userProvidedColumn1, userProvidedColumn1Span, expectedFilteredRowsData_3), "Fail : RVSP : After removing all filters, '" + userProvidedColumn1 + "' column values are not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : After removing all filtering, it is expected that report viewer does not have any filtering, but here it does have.");


                    string userProvidedColumnOne = "Is Married";
                    string userProvidedColumnTwo = "First Name";

                    // Records the unfiltered baseline before the dialog-based steps, using the
                    // same five values as the in-grid steps ended with.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(userProvidedColumnOne, 4,
                        new string[]{"False", "False", "True", "True", "False"},
                        "Fail: Default data of '"+ userProvidedColumnOne + "' column not matching", 5, false);

                    // The dialog first reports 5 rows. Then two filters are added and sent in a
                    // single Apply, so both take effect together.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().AssertRowsCount(5)
                        .AddColumnFilter(userProvidedColumnOne,"False")
                        .AddColumnFilter(userProvidedColumnTwo, "Bob")
                        .Apply();
                        

                    // False on 'Is Married' plus the 'First Name' filter leaves one row, checked
                    // in each column.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(userProvidedColumnOne, 4,
                        new string[] { "False"},"Fail: '" + userProvidedColumnOne + "' column data not matching",5, false);

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(userProvidedColumnTwo, 0,
                        new string[] { "Bob" }, "Fail: '" + userProvidedColumnTwo + "' column data not matching", 5, false);


                    // The dialog now reports 1 row. Removing only the 'First Name' filter widens
                    // the result back to the three False rows.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().AssertRowsCount(1)
                        .RemoveColumnFilter(userProvidedColumnTwo)
                        .Apply();

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(userProvidedColumnOne, 4,
                        new string[] { "False","False","False" }, "Fail: '" + userProvidedColumnOne + "' column data not matching", 5, false);

                    // Starting from 3 rows, adding the same 'First Name' filter again narrows the
                    // result to one row. This shows that a removed filter can be re-added.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().AssertRowsCount(3)
                        .AddColumnFilter(userProvidedColumnTwo,"Bob").Apply();

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(userProvidedColumnOne, 4,
                        new string[] { "False"}, "Fail: '" + userProvidedColumnOne + "' column data not matching", 5, false);

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(userProvidedColumnTwo, 0,
                        new string[] { "Bob" }, "Fail: '" + userProvidedColumnTwo + "' column data not matching", 5, false);


                    // Both filters are removed in one Apply, so the grid goes straight from 1 row
                    // back to 5.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().AssertRowsCount(1)
                        .RemoveColumnFilter(userProvidedColumnTwo)
                        .RemoveColumnFilter(userProvidedColumnOne)
                        .Apply();

                    // The count of 5 confirms that nothing is still filtered. The dialog is closed
                    // with CloseLayer instead of Apply, because this step changes no filter.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().AssertRowsCount(5)
                        .CloseLayer();

                    // The final grid must match the baseline asserted before the dialog steps
                    // began.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(userProvidedColumnOne, 4,
                        new string[] { "False", "False", "True", "True", "False" },
                        "Fail: Default data of '" + userProvidedColumnOne + "' column not matching", 5, false);
                }
                finally
                {
                    // Resets the report header dialog, so filters from a failed step do not stay
                    // on the shared page.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Uses the page and part from SortingWithGroupingTest. There, filtering is expected to be
        /// off: no filter is present and 'Is Married' reports as not filterable.
        /// </summary>
        [Test]
        public void DisabledColumnFilteringTest()
        {
            string pageName = "DefaultSortedGroupedReportsPage";
            string componentId = "7a54e2f2-b919-4ceb-8480-37c5f24c984a";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    string userProvidedColumn = "Is Married";
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : It is expected that no filtering is present on report viewer as filtering is disabled by default but it has some filtering.");
                    // This is the negated form of the check in BasicColumnFilteringTest. It passes
                    // only when the dialog reports the column as not filterable.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().IsColumnFilterable(userProvidedColumn, true), "Fail: RVSP : It is expected that column '" + userProvidedColumn + "' has filtering option disable, but here it is enable.");
                }
                finally
                {
                    // Resets the header dialog, since the IsColumnFilterable call above opened the
                    // grid filter dialog.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

    }
}
