/*
 * UI tests for the drill-down dialog of a report viewer part, driven in a browser through
 * WebTestRunner.RunTest. Each test opens a portal page and switches the report part into Tiles or
 * Matrix view through the configuration dialog. It then clicks a tile or matrix cell to open a
 * DrillReportDialog and drives that dialog's grid through sorting, multi-level sorting, sorting
 * with grouping and column filtering. Expected cell values are either computed from AccountService
 * data or written out to match the fixed rows behind the page. Each test resets the report header
 * in a finally block so that the view change does not carry into later tests.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport {
    [TestFixture]
    internal partial class DrilldownReportTest: BaseUnitTest {

        /// <summary>
        /// Checks the sort cycle on the Email Address column of the dialog opened from the first
        /// tile: no sort, ascending, descending, then no sort again. At each step it verifies both
        /// the sort indicator and the cell order.
        /// </summary>
        [Test]
        public void BasicSortingOnDrillTest() {
            string pageName = "BasicGridViewTestPage";
            // ID of the report part on the page; it is looked up again after the view switch
            // below.
            string componentId = "f82b7275-9285-41a6-96e2-7877b6d98994";

            WebTestRunner.RunTest(driver => {
                // The expected emails come from the accounts fetched for the current user context;
                // ordering them by AccountID gives the sequence the grid is expected to show while
                // no sort is applied.
                var accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
                accounts = accounts.OrderBy(x =>
                    x.AccountID).ToArray();

                // emails keeps the AccountID order, and ascEmails and descEmails are derived from
                // it later, so all three expectations share one source.
                var emails = accounts.Select(t => t.EmailAddress).ToArray();
                HomePage page = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // Waits up to five seconds for the portal spinner, so the component lookup below
                // runs against a loaded page.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var rvspComponent = page.GetComponentByID<ReportViewerPart>(componentId);
                rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                rvspComponent.ReportViewer.WaitUntilSpinnerGone();

                // LoadView sits inside try, so the finally reset still runs if switching to Tiles
                // fails part-way.
                try {
                    rvspComponent.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Tiles);
                    // The part is looked up again after LoadView and its mode set to Tiles, so
                    // later calls go through TilesView on the part as rendered after the switch,
                    // not on the object fetched before it.
                    rvspComponent = page.GetComponentByID<ReportViewerPart>(componentId);
                    rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                    
                    FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.TilesView.IsViewLoaded(),
                        "Report View not loaded with Tiles View");
                    // Index 0 is the first tile; clicking it opens the drill dialog whose title is
                    // passed on the next line.
                    rvspComponent.ReportViewer.TilesView.ClickOnTileByIndex(0);
                    // make sure the dialog has the report viewer part
                    DrillReportDialog dialog = new DrillReportDialog(page, "Data");
                    // The dialog holds its own report viewer part; it is set to Grid so that its
                    // GridView is the view the sorting calls below work on.
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    var emailColumnName = "Email Address";
                    // Before any click the column must show no sort indicator and rows in
                    // AccountID order; every value check in this file passes false as the last
                    // argument in the same way.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(emailColumnName, 2, SortingOrder.None),
                        $"Fail : RVSP : sorting order expected to be none on '{emailColumnName}' column, but it is not.");
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(emailColumnName, 2, emails,
                            false),
                        $"Fail : RVSP : '{emailColumnName}' column data values not matching with expected values");

                    // Ascending is applied without the third argument, while the descending and
                    // reset steps below pass true.
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(emailColumnName, SortingOrder.Ascending);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(emailColumnName, 2, SortingOrder.Ascending),
                        $"Fail : RVSP : sorting order expected to be ascending on '{emailColumnName}' column after click on sorting icon, but it is not.");
                    // OrderBy on strings uses the default string comparer, so the grid's ascending
                    // order must agree with it; for example "a1" comes before "b1".
                    var ascEmails = emails.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(emailColumnName, 2, ascEmails,
                            false),
                        $"Fail : RVSP : '{emailColumnName}' column data values not matching with expected values after applying ascending sort on it.");

                    dialog.ReportViewerPart.GridView.DoSortingByColumn(emailColumnName, SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(emailColumnName, 2, SortingOrder.Descending),
                        $"Fail : RVSP : sorting order expected to be descending on '{emailColumnName}' column after click on sorting icon, but it is not.");
                    // Expected descending order, computed with the same comparer as ascEmails.
                    var descEmails = emails.OrderByDescending(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(emailColumnName, 2, descEmails,
                            false),
                        $"Fail : RVSP : '{emailColumnName}' column data values not matching with expected values after applying descending sort on it");

                    // Going to None should return the column to the unsorted state checked at the
                    // start, AccountID order included.
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(emailColumnName, SortingOrder.None, true);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(emailColumnName, 2, SortingOrder.None),
                        $"Fail : RVSP : sorting order expected to be none on '{emailColumnName}' column, but it is not.");
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(emailColumnName, 2, SortingOrder.None),
                        "Fail : RVSP : After reset Sort icon has to be invisible, But it is visible here");
                } finally {
                    // Resets the page's report header, undoing the Tiles view loaded above.
                    rvspComponent.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }

            });
        }

        /// <summary>
        /// Checks sub-sorting: with Age sorted ascending, an added Last Name sort may only reorder
        /// rows whose ages tie, and the Age column must not change.
        /// </summary>
        [Test]
        public void MultiLevelSortingTest() {
            var folderID = RVSP_LIST_FOLDER_ID;
            var pageName = "ReportViewerWithCustomDataType";
            WebTestRunner.RunTest(driver => {
                HomePage page = new HomePage(driver, folderID, pageName);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var rvspComponent = page.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
                rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The view switch and the dialog opening happen before try, so a failure in these
                // steps skips the finally reset.
                rvspComponent.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                rvspComponent = page.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
                rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                // Clicking the cell where the two "All Dimension" headers meet opens a drill
                // dialog over the whole data set.
                rvspComponent.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                page.WaitUntilSpinnerGone();
                // make sure the dialog has the report viewer part
                DrillReportDialog dialog = new DrillReportDialog(page, "All Dimension x All Dimension data");
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                try {
                    var ageColumnName = "Age";
                    var lastNameColumnName = "Last Name";

                    // The two last-name arrays differ only in the last two positions, where both
                    // ages are 30. The filtering test on this same part shows the unfiltered rows
                    // with ages 25, 22, 30, 30, 27. Sorting Age ascending leaves the two age-30
                    // rows in their unsorted order. The Last Name sub-sort then orders only that
                    // pair, and descending flips only that pair back, which reproduces
                    // seniorLastNames.
                    string[] seniorLastNames = new[] { "Alder", "Birch", "Cedar", "Dover", "Cedar" };
                    string[] juniorLastNames = new[] { "Alder", "Birch", "Cedar", "Cedar", "Dover" };
                    var ages = new[] { "22", "25", "27", "30", "30" };

                    //Apply ascending sort on Age column
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(ageColumnName, SortingOrder.Ascending);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(ageColumnName, 2, ages,
                            false),
                        $"Fail : RVSP : {ageColumnName} Column data values not matching with expected 'Ascending' values when after Ascending sort is applied");
                    // Checks the tie order right after the Age sort: the age-30 pair is still in
                    // its unsorted order.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(lastNameColumnName, 1, seniorLastNames,
                            false),
                        $"Fail : RVSP : After applying sort on column '{ageColumnName}', {lastNameColumnName} Column data values not matching with expected values");

                    //Apply sub-sorting on lastname column
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(lastNameColumnName, SortingOrder.Ascending);
                    // Re-checking Age after the Last Name click shows that a second sort level was
                    // added; if the Age sort had been replaced, the ages would have been
                    // reordered.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(ageColumnName, 2, ages,
                            false),
                        $"Fail : RVSP : After Applying ascending sub-sort on column '{lastNameColumnName}', It is expected that values of already sorted column {ageColumnName} does not change, but here values changed");
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(lastNameColumnName, 1, juniorLastNames,
                            false),
                        $"Fail : RVSP : {lastNameColumnName} Column data values not matching with expected 'Ascending' values when after Ascending sort is applied");

                    //Apply descending sub-sort on lastname column
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(lastNameColumnName, SortingOrder.Descending, true);
                    // The descending click passes true, as the descending step in
                    // BasicSortingOnDrillTest does.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(ageColumnName, 2, ages,
                            false),
                        $"Fail : RVSP : After Applying descending sub-sort on column '{lastNameColumnName}', It is expected that values of already sorted column {ageColumnName} does not change, but here values changed");
                    // Descending on the second level flips only the age-30 pair, so the expected
                    // order is the same as the one seen after the Age sort alone.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(lastNameColumnName, 1, seniorLastNames,
                            false),
                        $"Fail : RVSP : {lastNameColumnName} Column data values not matching with expected 'Descending' values when after Descending sort is applied");

                } finally {
                    // The dialog's header is reset because the dialog was opened before the try
                    // block and is the part whose sorting changed; the page's report part is reset
                    // because Matrix view was loaded on it.
                    dialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    rvspComponent.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks a report whose drill grid opens with an ascending sort on Is Married. Grouping on
        /// that column must keep the sort, and switching to descending must reorder both the group
        /// rows and the cells.
        /// </summary>
        [Test]
        public void SortingWithGroupingTest() {
            var pageName = "DefaultSortedGroupedReportsPage";
            WebTestRunner.RunTest(driver => {
                HomePage page = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var rvspComponent = page.GetComponentByID<ReportViewerPart>("7a54e2f2-b919-4ceb-8480-37c5f24c984a");
                rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.IsReportViewerPartLoaded(), "'DefaultSortedGroupedReportsPage' Page not loaded");
                FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.GridView.IsViewLoaded(),
                    "Report View not loaded with Grid View");

                try {
                    var colName = "Is Married";
                    // The number 4 goes with Is Married in every call here, as in
                    // MultiLevelColumnFilteringOnDrillTest.
                    var columnNumber = 4;
                    // The five rows in ascending order: the three False rows before the two True
                    // rows.
                    var colExpValues = new[] { "False", "False", "False", "True", "True" };

                    // Load the Matrix view
                    rvspComponent.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                    // Looked up again after the Matrix switch, for the same reason as in
                    // BasicSortingOnDrillTest.
                    rvspComponent = page.GetComponentByID<ReportViewerPart>("7a54e2f2-b919-4ceb-8480-37c5f24c984a");
                    rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Report View not loaded with Tiles View");

                    rvspComponent.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    page.WaitUntilSpinnerGone();

                    // make sure the dialog has the report viewer part
                    DrillReportDialog dialog = new DrillReportDialog(page, "All Dimension x All Dimension data");
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    // By default No sorting to be applied no Grid view, Applying and verifing the sorting.
                    dialog.ReportViewerPart.GridView.DoSortingByColumn("Height", SortingOrder.None, true);

                    // The Height call above sets Height to no sort, yet Is Married is expected to
                    // be ascending already without any click on it, so this order must come from
                    // the report's own default sort.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(colName, columnNumber,
                            SortingOrder.Ascending),
                        $"Fail : DrillDown : default sorting not working on {colName} Column, expected sorting order is ascending but it is not.");
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(colName, columnNumber,
                            colExpValues, false),
                        $"Fail : DrillDown : {colName} Column data values not matching with expected values when default sorting applied on it with ascending order");

                    // Apply group on 'ISMarried' column, expected to have ascending order
                    dialog.ReportViewerPart.GridView.AddGrouping(colName);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(colName, columnNumber,
                            SortingOrder.Ascending),
                        $"Fail : DrillDown : After adding grouping on {colName} column, it default ascended sorting icon is not working properly");
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.HasGroupingByColumn(colName),
                        $"Fail : DrillDown : After adding grouping on {colName} column, expected sorting order is ascending but it is not.");
                    // One group row per distinct value at level 0, with False before True under
                    // the ascending sort.
                    var expectedGroupRows = new[] { "False", "True" };

                    // Waits up to two seconds for the level-0 group rows to match.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedGroupRows, TimeSpan.FromSeconds(2)),
                        $"Fail : DrillDown : After grouping on '{colName}' column, Grouping rows not matching with expected rows");
                    // Grouping must not change the cell order: the same five values as before
                    // grouping.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(colName, columnNumber,
                            colExpValues, false),
                        $"Fail : DrillDown : After grouping on '{colName}' column, column data rows and their order is not as expected");

                    // Chnage the sorting order to Descending, Group icon should be retain
                    dialog.ReportViewerPart.GridView.DoSortingByColumn(colName, SortingOrder.Descending);
                    // Switching only the sort direction of the grouped column; the grouping itself
                    // has to stay.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.CheckSortingOrder(colName, columnNumber,
                            SortingOrder.Descending),
                        $"Fail : DrillDown : After changing sorting order to descending on column {colName}, expected sorting order is descending but it is not.");
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.HasGroupingByColumn(colName),
                        $"Fail : DrillDown : After changing sorting order to descending on column {colName} which already having grouping on it, Its grouping icon expected to be visible, But it is invisible here");
                    // Reversing the groups gives True then False.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0,
                            expectedGroupRows.OrderByDescending(x => x).ToArray(), TimeSpan.FromSeconds(2)),
                        $"Fail : DrillDown : After changing sorting order to descending on column {colName}, Grouping rows not matching with expected rows");
                    // The reversed cells are True, True, False, False, False.
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(colName, columnNumber,
                            colExpValues.OrderByDescending(x => x).ToArray(), false),
                        $"Fail : DrillDown :  After changing sorting order to descending on column {colName}, column data rows and their order is not as expected");

                } finally {
                    // Resets the page's report header, undoing the Matrix view loaded above.
                    rvspComponent.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks stacked column filters in the drill grid: a second filter narrows the first one's
        /// result, removing the first keeps the second, and removing both brings back all rows.
        /// Single filters on text, number and date columns are then applied and removed one at a
        /// time.
        /// </summary>
        [Test]
        public void MultiLevelColumnFilteringOnDrillTest() {
            var pageName = "ReportViewerWithCustomDataType";
            var componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";

            WebTestRunner.RunTest(driver => {
                HomePage page = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var rvspComponent = page.GetComponentByID<ReportViewerPart>(componentId);
                rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                try {
                    rvspComponent.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                    rvspComponent = page.GetComponentByID<ReportViewerPart>(componentId);
                    rvspComponent.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                    FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvspComponent.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Report View not loaded with matrix View");

                    rvspComponent.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    page.WaitUntilSpinnerGone();

                    // make sure the dialog has the report viewer part
                    DrillReportDialog dialog = new DrillReportDialog(page, "All Dimension x All Dimension data");
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    var isMarriedColumnName = "Is Married";
                    var isMarriedColumnNumber = 4;

                    var ageColumnName = "Age";
                    var ageColumnNumber = 2;

                    // Starts from a state with no filter; the last assertion checks the same
                    // condition after every filter is removed.
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(),
                        "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    dialog.ReportViewerPart.GridView.DoColumnFiltering(isMarriedColumnName, "False");
                    // Filtering Is Married to "False" keeps three of the five rows.
                    string[] marriedFalse = { "False", "False", "False" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(isMarriedColumnName,
                            isMarriedColumnNumber, marriedFalse, false),
                        $"Fail : RVSP : After filter is applied to '{isMarriedColumnName}' column, It's values are not matching with expected values");

                    // Of the three False rows the ages are 25, 22 and 27, so adding Age = 25
                    // leaves one row.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering(ageColumnName, "25");
                    string[] age25 = { "25" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(ageColumnName, ageColumnNumber,
                            age25, false),
                        $"Fail : RVSP : After filter is applied to '{ageColumnName}' column, It's values are not matching with expected values");

                    // That one remaining row is still False, which shows both filters apply
                    // together.
                    string[] falseVals = { "False" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(isMarriedColumnName,
                            isMarriedColumnNumber, falseVals, false),
                        $"Fail : RVSP : After filter is applied to '{ageColumnName}' column, column '{isMarriedColumnName}' values are not matching with expected values");

                    // Removing the first filter must not bring rows back: only Age = 25 remains,
                    // and that row is False, so both columns still show one value each.
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering(isMarriedColumnName);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(ageColumnName, ageColumnNumber,
                            age25, false),
                        $"Fail : RVSP : After removing first level filter from '{isMarriedColumnName}' column, column {ageColumnName} values are not matching with expected values");

                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(isMarriedColumnName,
                            isMarriedColumnNumber, falseVals, false),
                        $"Fail : RVSP : After removing first level filter from '{isMarriedColumnName}' column, It's values are not matching with expected values");
                    // After this second removal no filter is left.
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering(ageColumnName);

                    // The unfiltered rows in grid order; position i in each array is the same row,
                    // so the first row is age 25 and False.
                    string[] allTrueFalseVals = { "False", "False", "True", "True", "False" };
                    string[] allAgeVals = { "25", "22", "30", "30", "27" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(ageColumnName, ageColumnNumber,
                            allAgeVals, false),
                        $"Fail : RVSP : After removing all filters, column '{ageColumnName}' values are not matching with expected values");

                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(isMarriedColumnName,
                            isMarriedColumnNumber, allTrueFalseVals, false),
                        $"Fail : RVSP : After removing all filters, '{isMarriedColumnName}' column values are not matching with expected values");

                    // A text filter that matches exactly one row.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering("Last Name", "Birch");
                    string[] lastNameBirch = { "Birch" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Last Name", 1, lastNameBirch,
                            false),
                        $"Fail : RVSP : After filter is applied to 'Last Name' column, It's values are not matching with expected values");
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering("Last Name");
                    // With the filter removed, the last names come back in the same row order as
                    // allAgeVals.
                    var lastNames = new[] { "Birch", "Alder", "Dover", "Cedar", "Cedar" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Last Name", 1, lastNames,
                            false),
                        $"Fail : RVSP : After removing filter from 'Last Name' column, It's values are not matching with expected values");

                    // The filter is typed as "5.8", but the matching cell is rendered with nine
                    // decimal places, so the expected value is that rendered text.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering("Height", "5.8");
                    string[] height5dot8 = { "5.800000000" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Height", 5, height5dot8,
                            false),
                        $"Fail : RVSP : After filter is applied to 'Height' column, It's values are not matching with expected values");
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering("Height");
                    // The unfiltered heights, in the same row order as the other columns.
                    var height = new[] { "5.500000000", "6.200000000", "5.800000000", "5.100000000", "6.000000000" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Height", 5, height,
                            false),
                        $"Fail : RVSP : After removing filter from 'Height' column, It's values are not matching with expected values");


                    // The filter text has no time part, yet it matches a cell that shows date and
                    // time; the expected value is the full rendered cell text.
                    dialog.ReportViewerPart.GridView.DoColumnFiltering("Date of Birth", "11/11/1995");
                    string[] date11Nov95 = { "11/11/1995 5:42 PM" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Date of Birth", 3,
                            date11Nov95, false),
                        $"Fail : RVSP : After filter is applied to 'Date of Birth' column, It's values are not matching with expected values");
                    dialog.ReportViewerPart.GridView.RemoveColumnFiltering("Date of Birth");
                    // The unfiltered dates of birth, in the same row order as the other columns.
                    var datesOfBirth = new[] { "1/1/1992 5:34 PM", "11/11/1995 5:42 PM", "12/26/2017 5:37 PM", "3/17/1987 5:29 PM", "1/1/1992 5:40 PM" };
                    FrameworkUnitTestAssertion.Assert(
                        dialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Date of Birth", 3,
                            datesOfBirth, false),
                        $"Fail : RVSP : After removing filter from 'Last Name' column, It's values are not matching with expected values");

                    // After every filter has been removed, the grid must report no filter at all.
                    FrameworkUnitTestAssertion.Assert(!dialog.ReportViewerPart.GridView.CheckAnyFilterPresent(),
                        "Fail: RVSP : After removing all filtering, it is expected that report viewer does not have any filtering, but here it does have.");
                } finally {
                    // Resets the page's report header, undoing the Matrix view loaded above.
                    rvspComponent.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });

        }
    }
}
