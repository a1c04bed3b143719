/*
 * Drives browser-based UI tests of a report viewer fed by a custom data source, in grid view, on
 * three test pages in one folder. Each test passes a lambda to WebTestRunner.RunTest, which
 * supplies the driver. The lambda builds a HomePage, finds the report viewer parts by component ID
 * and switches them to grid view before checking anything else. Each check pairs an action on a
 * page-model object with an assertion whose message describes the failure. The grouping and
 * sorting tests undo their header changes in finally blocks, so later tests start from the
 * design-time state even when an assertion throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    //Class containing tests related to Report viewer (RVSP) core functionalities.
    public partial class ReportViewerTest:BaseUnitTest
    {
        #region Basic

        //this test is to verify below mention scenarios
        // Loading CustomDataSource on report viewer
        // Selection Bus On Report viewer for First Row
        // Show Column Title as specified in Report viewer's Column property
        // Show Column Visibility as specified in Report viewer's Column property
        // Show Column Sorting as specified in Report viewer's Column property
        // Show Column Grouping as specified in Report viewer's Column property
        // Show Column Filtering as specified in Report viewer's Column property
        // Selection Bus On Report viewer for Fourth Row
        // Show Background color & Forground color as specified in Report viewer's Column property configuraton.
        [Test]
        public void BasicPropertyForCustomDataSourceTest()
        {
            // All page interaction happens inside this callback, so the driver it receives is the
            // only handle on the browser for the whole test.
            WebTestRunner.RunTest((driver) =>
            {
                // The page is opened from the shared CSV/Excel folder constant by its page name,
                // and the portal spinner is awaited so that component lookups do not run against a
                // half-loaded page.
                HomePage homePage = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner();

                //Grid View Testing
                ReportViewerPart rvPart = homePage.GetComponentByID<ReportViewerPart>("0705ee83-a040-4cdd-91ca-6e7aa9725656");
                // Grid mode is set before the load checks below, because both of them, and every
                // later GridView call, read the grid rendering of the report.
                rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part-level load check comes first and the grid-level check second; if the
                // part itself failed to load, the first message names that cause rather than a
                // grid problem.
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report is not Loaded on report viewer.");
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.IsViewLoaded(), "Fail :Report is not Loaded in default grid view on report viewer.");

                //Searching
                rvPart.WaitUntilSpinnerGone();
                // A term that appears in no row must leave the grid with no data rows; the spinner
                // wait before the check keeps the assertion from reading rows left over from
                // before the search.
                rvPart.ReportViewer.ReportHeader.SearchAndEnter("Maruti");
                rvPart.ReportViewer.WaitUntilSpinnerGone();
                // HasNoDataWithWait polls for up to the given wait rather than checking once, so a
                // slow search response is not read as a failure.
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: Searching for the value which is not present in the report, Expected no data, but Getting Some Data");
                // The search is cleared before the next term is entered, so the 'doe' search
                // starts from the full data set and not from the empty result.
                rvPart.ReportViewer.ReportHeader.ClearSearch();

                // Waiting here lets the reload caused by ClearSearch finish before the next search
                // text is typed.
                rvPart.ReportViewer.WaitUntilSpinnerGone();
                // 'doe' is expected to match exactly two rows; the failure message calls
                // GetDataRowsCount again, so it shows the count at the moment of failure.
                rvPart.ReportViewer.ReportHeader.SearchAndSubmit("doe");
                rvPart.ReportViewer.WaitUntilSpinnerGone();
                // The count check polls for up to 5 seconds until the grid shows 2 data rows,
                // which covers the delay between submitting the search and the grid redrawing.
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2,TimeSpan.FromSeconds(5)), $"Fail: Searching for the value 'doe' which is present in the report, expected row count as : '2', but Getting : '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");

                //Refreshing
                rvPart.ReportViewer.ReportHeader.Refresh();
                // After a refresh the count is checked once with no polling; the spinner wait just
                // before it is what makes a single read enough.
                rvPart.ReportViewer.WaitUntilSpinnerGone();
                // Still expecting 2 rows after Refresh shows that the active search term is kept
                // across a refresh rather than reset.
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.GetDataRowsCount()==2, $"Fail: Refreshing after Searching for the value 'doe' which is present in the report, expected row count as : '2', but Getting : '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");

                // The filtered FirstName values must be John then Jane in that order, which checks
                // the row order as well as the row count.
                rvPart.ReportViewer.GridView.AssertColumnValues("FirstName",0,new []{"John","Jane"}, "Fail : Refreshing after Searching for the value 'doe' which is present in the report, FirstName Column values not matching ", columnValueDataStartsFromRowIndex: 2);

                //Clear Search
                rvPart.ReportViewer.ReportHeader.ClearSearch();
                // With the search cleared, the grid is back to its full row set, so the
                // selection-bus check below sees the default first row.
                rvPart.WaitUntilSpinnerGone();

                //Selection Bus
                FlowRunSilverPart flowRunPart = homePage.GetComponentByID<FlowRunSilverPart>("524f6fa5-6160-444f-918e-f8a36c7294bd");
                SilverTextBox silverTextBoxPart = flowRunPart.GetComponentByID<SilverTextBox>("88e128f6-24ca-4fce-92d8-493a2e731aed");
                silverTextBoxPart.AssertUntilTextMatch("john@doe.com", "First row's Email is not sent to textbox via Selection Bus on default load of report.");

                // Row IDs count from zero here: the message treats "3" as the fourth row, whose
                // Email must reach the textbox.
                rvPart.ReportViewer.GridView.SelectRowById("3");
                flowRunPart.WaitUntilSpinnerGone();
                // The textbox is looked up again after the flow's spinner clears rather than
                // reusing the earlier reference, so the assertion reads the control as it stands
                // after the flow re-ran.
                silverTextBoxPart = flowRunPart.GetComponentByID<SilverTextBox>("88e128f6-24ca-4fce-92d8-493a2e731aed");
                silverTextBoxPart.AssertUntilTextMatch("paul.walker", " Fourth row's Email is not sent to textbox via Selection Bus.");

                //Visibility
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.AssertColumnTitle("FirstName", 0, "New FirstName", headerRowIndex: 2), "Fail: FirstName column is not visible after changing its title to 'New FirstName'. ");
                // Visible is false for Email, so the visibility check is negated; the checks on
                // the next three lines are negated in the same way for LastName sorting, Salary
                // grouping and DOB filtering.
                FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.HasColumnVisibleWithWait("Email", 2, 2), "Fail: Email column is visible, Even after passing false to its 'Visible' property.");
                FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.IsColumnSortable("LastName",-1), "Fail: Sorting icon is visible on 'LastName' column, Even after passing false to its 'Can Sort' property.");
                FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.IsColumnGroupable("Salary"), "Fail: Grouping icon is visible on 'Salary' column, Even after passing false to its 'Can Group' property.");
                FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.IsColumnFilterable("DOB"), "Fail: Filtering option is visible on 'DOB' column, Even after passing disable to its filer mode");

                // Row "2" is selected and confirmed first, so that the unselected colour checks on
                // row "3" just below run while a different row holds the selection.
                rvPart.ReportViewer.GridView.SelectRowById("2");
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasRowSelectedWithWait("2",TimeSpan.FromSeconds(10)), "Fail: Third row is not selected on report load when clicking on it");
                // The two AssertCellColor calls differ only in the first argument and the expected
                // colour; the failure messages pair false with background colour and true with
                // foreground colour.
                rvPart.ReportViewer.GridView.AssertCellColor(false,"3","FirstName",0,"rgba(96, 0, 0, 1)", "Fail : First cell of 4th row of FirstName column does not have expected background color when it is not selected.");
                rvPart.ReportViewer.GridView.AssertCellColor(true,"3","FirstName",0,"rgba(173, 173, 173, 1)", "Fail : First cell of 4th row of FirstName column does not have expected foreground color when it is not selected.");
                // Clicking one cell of row "3" must select the whole row. After that, the same
                // cell's background is expected to change from rgba(96, 0, 0, 1) to rgba(192, 0,
                // 0, 1).
                rvPart.ReportViewer.GridView.ClickOnSpecificColumnOfRow("3", "FirstName", 0);
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(10)), "Fail: 4th row is not selected on report load when clicking on it");
                rvPart.ReportViewer.GridView.AssertCellColor(false,"3","FirstName",0,"rgba(192, 0, 0, 1)", "Fail : First cell of 4th row of FirstName column does not have expected background color when it is selected.");

                //Conditional Properties
                homePage.TopBar.NavigationBar.RefreshPage();
                // The part is looked up again and grid mode set again because the earlier object
                // was obtained from the page before the reload.
                rvPart = homePage.GetComponentByID<ReportViewerPart>("0705ee83-a040-4cdd-91ca-6e7aa9725656");
                rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Row "1" is expected to show an Image row icon from the conditional settings; its
                // unselected colours, rgba(112, 48, 160, 1) and rgba(255, 191, 191, 1), serve as
                // the baseline for the deselection check further down.
                rvPart.ReportViewer.GridView.CheckIconByIconType("1", RowIconType.Image, "Fail : RVSP : second row does not have Image icon even when it is set in studio setting.");
                rvPart.ReportViewer.GridView.AssertRowBackgroundColor("1", "rgba(112, 48, 160, 1)", "Fail : 2nd row does not have expected background color when it is not selected.");
                rvPart.ReportViewer.GridView.AssertRowForegroundColor("1", "rgba(255, 191, 191, 1)", "Fail : 2nd row does not have expected Foreground color when it is not selected.");

                // Selecting row "0" must switch it to the selected colour pair: rgba(255, 255, 0,
                // 1) background and rgba(255, 0, 0, 1) foreground.
                rvPart.ReportViewer.GridView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(10)), "Fail: Expected first row is not selected.");
                rvPart.ReportViewer.GridView.AssertRowBackgroundColor("0", "rgba(255, 255, 0, 1)", "Fail : 1st row does not have expected background color when it is selected.");
                rvPart.ReportViewer.GridView.AssertRowForegroundColor("0", "rgba(255, 0, 0, 1)", "Fail : 1st row does not have expected Forground color when it is selected.");

                // Selecting row "3" moves the selection away from row "0". The checks that follow
                // expect row "0" to take the same purple background and light foreground that row
                // "1" showed unselected, so deselecting must restore the base conditional colours.
                rvPart.ReportViewer.GridView.SelectRowById("3");
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(10)), "Fail: Fourth row is not selected on report load when clicking on it");
                rvPart.ReportViewer.GridView.AssertRowBackgroundColor("0", "rgba(112, 48, 160, 1)", "Fail : 1st row does not have expected background color when it is DeSelected.");
                rvPart.ReportViewer.GridView.AssertRowForegroundColor("0", "rgba(255, 191, 191, 1)", "Fail : 1st row does not have expected Forground color when it is DeSelected.");
            });
        }
        #endregion

        #region Grouping
        //this test is to verify below mention scenarios
        // Loading CustomDataSource on report viewer
        // Run-time Grouping
        // Design-time Grouping
        // Multiple Grouping
        // Removing Groupings
        // Grouping Header
        [Test]
        public void GroupingForCustomDataSourceTest()
        {
            // Two viewers on the grouping page are tested side by side: one with no grouping at
            // load, which gets grouping added at run time, and one grouped by LastName at design
            // time.
            WebTestRunner.RunTest((driver) =>
            {
                // Both parts are fetched and switched to grid mode first, and both load checks
                // pass before the try block begins. A failure before that point therefore skips
                // the reset in the finally block.
                HomePage homePage = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "GroupingTestPage");;

                //Grid View Testing
                ReportViewerPart reportViewerWithRunTimeGrouping = homePage.GetComponentByID<ReportViewerPart>("4f335961-cce8-4593-abb3-06c329b87222");
                reportViewerWithRunTimeGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerWithDesignTimeGrouping= homePage.GetComponentByID<ReportViewerPart>("e65d25de-9e07-40f1-b763-868b6f672036");
                reportViewerWithDesignTimeGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeGrouping.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report is not Loaded on reportViewerWithRunTimeGrouping.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report is not Loaded on reportViewerWithDesignTimeGrouping.");

                FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeGrouping.ReportViewer.GridView.IsViewLoaded(), "Fail :Report is not Loaded in default grid view on reportViewerWithRunTimeGrouping.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.GridView.IsViewLoaded(), "Fail :Report is not Loaded in default grid view on reportViewerWithDesignTimeGrouping.");

                try
                {
                    // The run-time viewer must start with no group rows; otherwise the header
                    // checks after AddGrouping could match groups left over from earlier.
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithRunTimeGrouping.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on reportViewerWithRunTimeGrouping.");

                    reportViewerWithRunTimeGrouping.ReportViewer.GridView.AddGrouping("Salary");
                    // ClickOnGridFilter opens the grid filter layer, and HasGrouping confirms the
                    // grouping was registered there, separately from the group rows drawn in the
                    // grid.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("Salary"), "Fail: After Applying grouping on salary column, Grouping is not present on grid filter layer");
                    // With a single grouping, level-0 headers are bare values. The leading empty
                    // string expects a group whose header text is empty, ahead of the four salary
                    // values.
                    var salaryGroupHeader = new[] { "", "$100", "$150", "$200", "$4164" };
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeGrouping.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, salaryGroupHeader,TimeSpan.FromSeconds(2)), "Fail: After Applying grouping on salary column,group header is not matching to expected group header on level 1.");
                    reportViewerWithRunTimeGrouping.ReportViewer.GridView.AddGrouping("PhoneNumber");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("PhoneNumber"), "Fail: After Applying grouping on PhoneNumber column, Grouping is not present on grid filter layer");
                    // Each GroupRow pairs a second-level header with its parent. The first
                    // argument is the header of the grouping added later (PhoneNumber) and the
                    // second is the outer Salary header, each tagged with its column name in
                    // brackets.
                    var salaryPhoneGroupHeader = new List<GroupRow>()
                    {
                        new GroupRow(" [PhoneNumber]", " [Salary]"),
                        new GroupRow("123456789 [PhoneNumber]", "$100 [Salary]"),
                        new GroupRow("612345678 [PhoneNumber]", "$150 [Salary]"),
                        new GroupRow("9876543210 [PhoneNumber]", "$200 [Salary]"),
                        new GroupRow("48525476 [PhoneNumber]", "$4164 [Salary]"),
                    };
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeGrouping.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(salaryPhoneGroupHeader.ToArray()), "Fail: After Applying grouping on PhoneNumber column,group header is not matching to expected group header on level 2.");

                    // Groupings are removed one at a time, and the filter layer is checked after
                    // each removal; the final check must then find no group rows at all in the
                    // grid.
                    reportViewerWithRunTimeGrouping.ReportViewer.GridView.RemoveGrouping("Salary");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithRunTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("Salary"), "Fail: Removed grouping from salary column, Grouping is still present on grid filter layer");
                    reportViewerWithRunTimeGrouping.ReportViewer.GridView.RemoveGrouping("PhoneNumber");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithRunTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("PhoneNumber"), "Fail: Removed grouping from PhoneNumber column, Grouping is still present on grid filter layer");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithRunTimeGrouping.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : ALl grouping from report is removed, But still it is showing some grouping on reportViewerWithRunTimeGrouping.");

                    // design-time check
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : Initial grouping is applied on LastName column, then also no grouping is shown on report");
                    // The design-time viewer must already show LastName grouping on load, both in
                    // the grid and on the filter layer, with no user action.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("LastName"), "Fail: After Applying grouping at designTime on LastName column,Grouping is not present on grid filter layer");
                    var lastNameGroupHeader = new[] { "Bond", "Doe", "Walker" };
                    // The three single-level headers Bond, Doe and Walker show that rows sharing a
                    // last name fall into one group.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, lastNameGroupHeader, TimeSpan.FromSeconds(2)), "Fail: After Applying grouping on LastName column,group header is not matching to expected group header on level 1.");

                    reportViewerWithDesignTimeGrouping.ReportViewer.GridView.AddGrouping("DOB");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("DOB"), "Fail: After Applying grouping on DOB column, Grouping is not present on grid filter layer");
                    // Doe appears twice here because two Doe rows have different DOB values, which
                    // gives two DOB subgroups under one LastName group. Bond and Walker share the
                    // 17/9/2018 DOB but sit under different parents.
                    var lastNameDobGroupHeader = new List<GroupRow>()
                    {
                        new GroupRow("17/9/2018 [DOB]", "Bond [LastName]"),
                        new GroupRow("12/02/1900 [DOB]", "Doe [LastName]"),
                        new GroupRow("25/7/1985 [DOB]", "Doe [LastName]"),
                        new GroupRow("17/9/2018 [DOB]", "Walker [LastName]"),
                    };
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(lastNameDobGroupHeader.ToArray()), "Fail: After Applying grouping on DOB column,group header is not matching to expected group header on level 2.");

                    // Once a second grouping exists, the level-0 headers also carry the bracketed
                    // column name ("Bond [LastName]"), unlike the bare "Bond" expected with one
                    // grouping.
                    var dobGroupHeader = new[] { "Bond [LastName]", "Doe [LastName]", "Walker [LastName]" };
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeGrouping.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, dobGroupHeader,TimeSpan.FromSeconds(2)), "Fail: After Applying grouping on DOB column (i.e. Multiple Grouping),group header is not matching to expected group header on level 1.");

                    // The design-time grouping can be removed like any run-time one, after which
                    // the grid must show no group rows.
                    reportViewerWithDesignTimeGrouping.ReportViewer.GridView.RemoveGrouping("LastName");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDesignTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("LastName"), "Fail: Removed grouping from LastName column, Grouping is still present on grid filter layer");
                    reportViewerWithDesignTimeGrouping.ReportViewer.GridView.RemoveGrouping("DOB");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDesignTimeGrouping.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("DOB"), "Fail: Removed grouping from DOB column, Grouping is still present on grid filter layer");
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDesignTimeGrouping.ReportViewer.GridView.CheckAnyGroupingRowPresent(), "Fail : RVSP : ALl grouping from report is removed, But still it is showing some grouping on reportViewerWithDesignTimeGrouping.");
                }
                finally
                {
                    // The finally block resets both viewers' header state even when an assertion
                    // throws, so the grouping changes made here do not carry over.
                    reportViewerWithRunTimeGrouping.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithDesignTimeGrouping.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    // After the reset, the design-time viewer is looked up again and put back in
                    // grid mode.
                    reportViewerWithDesignTimeGrouping = homePage.GetComponentByID<ReportViewerPart>("e65d25de-9e07-40f1-b763-868b6f672036");
                    reportViewerWithDesignTimeGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
        #endregion

        #region Sorting
        //this test is to verify below mention scenarios
        // Loading CustomDataSource on report viewer
        // Run-time Sorting
        // Design-time Sorting
        // Sub Sorting
        [Test]
        public void SortingForCustomDataSourceTest()
        {
            // The sorting test follows the same layout as the grouping test, using the same two
            // component IDs on the sorting page: one viewer unsorted at load and one with sorting
            // set at design time.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "SortingTestPage"); ;

                //Grid View Testing
                ReportViewerPart reportViewerWithRunTimeSorting = homePage.GetComponentByID<ReportViewerPart>("4f335961-cce8-4593-abb3-06c329b87222");
                reportViewerWithRunTimeSorting.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerWithDesignTimeSorting= homePage.GetComponentByID<ReportViewerPart>("e65d25de-9e07-40f1-b763-868b6f672036");
                reportViewerWithDesignTimeSorting.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeSorting.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report is not Loaded on reportViewerWithRunTimeSorting.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeSorting.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report is not Loaded on reportViewerWithDesignTimeSorting.");

                FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeSorting.ReportViewer.GridView.IsViewLoaded(), "Fail :Report is not Loaded in default grid view on reportViewerWithRunTimeSorting.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeSorting.ReportViewer.GridView.IsViewLoaded(), "Fail :Report is not Loaded in default grid view on reportViewerWithDesignTimeSorting.");

                try
                {
                    // The run-time viewer must show no sorted column at load, so the ascending
                    // state checked after the first sort can only come from that action.
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithRunTimeSorting.ReportViewer.GridView.CheckAnySortedColumnPresent(), "Fail : RVSP : No Sorting is applied by default, But still it is showing some Sorting on column of reportViewerWithRunTimeSorting.");

                    // Each sort is followed by a spinner wait before the order is read, so the
                    // check does not see the grid before it is re-sorted.
                    reportViewerWithRunTimeSorting.ReportViewer.GridView.DoSortingByColumn("Email", SortingOrder.Ascending);
                    reportViewerWithRunTimeSorting.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeSorting.ReportViewer.GridView.CheckSortingOrder("Email",SortingOrder.Ascending), "Fail : After Applying Ascending sorting on Email column. Expected sorting order as ascending, but it is not sorted in ascending order.");
                    var emailSortedValue = new[] { "", "james.bond@.com", "jane@doe.com", "john@doe.com", "paul.walker" };
                    reportViewerWithRunTimeSorting.ReportViewer.GridView.AssertColumnValues("Email",2, emailSortedValue,"Fail : After Applying sorting on Email column, values are not matching.", columnValueDataStartsFromRowIndex: 2);

                    reportViewerWithRunTimeSorting.ReportViewer.GridView.DoSortingByColumn("Email", SortingOrder.Descending,true);
                    reportViewerWithRunTimeSorting.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRunTimeSorting.ReportViewer.GridView.CheckSortingOrder("Email", SortingOrder.Descending), "Fail : After Applying Descending sorting on Email column. Expected sorting order as Descending, but it is not sorted in Descending order.");

                    reportViewerWithRunTimeSorting.ReportViewer.GridView.AssertColumnValues("Email", 2, emailSortedValue.OrderByDescending(d=>d).ToArray(), "Fail : After Applying Descending sorting on Email column, values are not matching.", columnValueDataStartsFromRowIndex: 2);

                    reportViewerWithRunTimeSorting.ReportViewer.GridView.DoSortingByColumn("FirstName", SortingOrder.Ascending);
                    // From here the checks read the design-time viewer, which must show sorting on
                    // load with Age ascending as the primary sort.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeSorting.ReportViewer.GridView.CheckAnySortedColumnPresent(), "Fail : RVSP : Sorting is applied by default, But still No Sorting on any column of reportViewerWithDesignTimeSorting is shown.");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeSorting.ReportViewer.GridView.CheckSortingOrder("Age", SortingOrder.Ascending), "Fail : After Applying Ascending sorting on Age column. Expected sorting order as ascending, but it is not sorted in ascending order.");
                    // Age values 1, 20, 23, 30 are expected in the rows from index 2 onward, each
                    // value compared with the row in the same position.
                    var ageSortedValue = new[] { "1", "20", "23", "30" };
                    reportViewerWithDesignTimeSorting.ReportViewer.GridView.AssertColumnValues("Age",5, ageSortedValue, "Fail : After Applying sorting on Age column, values are not matching.", columnValueDataStartsFromRowIndex: 2);

                    FrameworkUnitTestAssertion.Assert(reportViewerWithDesignTimeSorting.ReportViewer.GridView.CheckSortingOrder("LastName", SortingOrder.Descending), "Fail : After Applying Descending sub sorting on LastName column. Expected sorting order as Descending, but it is not sorted in Descending order.");
                    // The LastName list lines up row by row with the Age list above, so the row
                    // aged 1 is expected to be Walker and the row aged 30 a Doe. LastName must
                    // also report a descending sub sort on its column.
                    var lastNameSortedValue = new[] { "Walker", "Doe", "Bond", "Doe" };
                    reportViewerWithDesignTimeSorting.ReportViewer.GridView.AssertColumnValues("LastName",1, lastNameSortedValue, "Fail : After Applying Sub sorting on Email column, values are not matching.", columnValueDataStartsFromRowIndex: 2);
                }
                finally
                {
                    // As in the grouping test, both viewers are reset in the finally block, and
                    // the design-time one is fetched again and set back to grid mode, so the
                    // run-time sorts do not persist past the test.
                    reportViewerWithRunTimeSorting.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithDesignTimeSorting.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    reportViewerWithDesignTimeSorting = homePage.GetComponentByID<ReportViewerPart>("e65d25de-9e07-40f1-b763-868b6f672036");
                    reportViewerWithDesignTimeSorting.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
        #endregion
    }
}
