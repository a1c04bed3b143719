/*
 * Drives a browser through one form page to check how several dynamic data grids sort, group, and
 * expand or collapse grouping rows, comparing what they show with values computed here from
 * account records or written out as literals. Account records are read through the account service
 * before anything starts and serve as the expected data for the first grids. Then a flow is
 * started, the browser test runs, and a second flow is started in the finally block whatever the
 * outcome. Inside the browser callback, grids are taken from the page by component ID and each is
 * given the shared Culture. Button clicks submit the form to bring further grids into view, so
 * later lookups depend on earlier clicks. Sorting is driven by repeated calls on a column, and
 * each call's effect depends on how many came before it, so the order of steps matters throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Account = TorveNor.ServiceLayer.Services.Accounts.Account;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// One long scenario on a single page and browser session, in which later sections rely on
        /// state left by earlier ones. Examples are the runtime sorting left on the default-grouped
        /// grid, which is later given a second grouping level, and the column names declared in one
        /// section and reused in the last.
        /// </summary>
        [Test]
        public void GroupingAndSortingTest()
        {
            // Reads all accounts for the current user context by calling GetAll through the
            // IBaseEntityService<Account> interface. The call sits outside the try, so if it fails
            // neither flow is started. Its EmailAddress, CreatedBy and AccountID values are sorted
            // with LINQ below to build the expected contents of the first grids, so those grids
            // are expected to show these same accounts.
            var accounts = ((IBaseEntityService<Account>)AccountService.Instance).GetAll(UserContextHolder.GetCurrent());
            // The try/finally pairs the flow started first with the one started in finally, so the
            // second flow still runs when the browser run or any step inside it throws.
            try
            {
                // Started before the browser session begins, with null as its second argument; it
                // is matched by the flow started in the finally block.
                FlowEngine.StartSyncFlow("97f31d69-f413-11ea-9b07-0c9d9266b5e4", null);
                // The lambda receives the web driver, and every page interaction and assertion
                // below happens inside it, in order, against one page instance.
                WebTestRunner.RunTest((driver) =>
                {
                    // Opens the run-flow page for the given ID and signs in with the class's
                    // UserId and Password; all grids and buttons below are looked up on this one
                    // page object.
                    RunFlowPage page = new RunFlowPage(driver, "7f95fa1d-ab6a-11e7-9c20-902b34b3b5cb", UserId, Password);
                    // Waits for the portal spinner before any component lookup, so the grids are
                    // searched for only once the page has finished its initial load.
                    page.WaitForPortalSpinner();
                    // The test treats these two grids as the single-select and multi-select
                    // versions with sorting and grouping enabled. The single-select one goes
                    // through the sort cycle and then grouping, and the multi-select one is used
                    // to check a sub-sort across two columns.
                    var singleSelectGroupingAndSortingGrid =
                        page.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28");
                    var multiSelectGroupingAndSortingGrid =
                        page.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a");

                    // These two grids are never clicked; they are only checked for what they show
                    // on load, namely AccountID values in ascending order on the single-select one
                    // and a grouping icon on AccountID on both.
                    var singleSelectDefaultGroupingAndSortingGrid = page.GetComponentByID<SilverDynamicDataGrid>
                        ("3fcc48c6-1bed-4dbc-9fda-66c2012f4dd8");

                    var multiSelectDefaultGroupingAndSortingGrid = page.GetComponentByID<SilverDynamicDataGrid>
                        ("9cd81127-3e09-44d9-b5aa-d529757f77c7");

                    // One grid is checked only for whether its AccountID column offers sorting and
                    // grouping. The other is checked for a grouping icon on EmailAddress, a column
                    // the test's message describes as hidden.
                    var gridWithGroupingAndSortingDisabled = page
                        .GetComponentByID<SilverDynamicDataGrid>("8f9a745f-940d-41fb-987b-8a10b701ce85");
                    var infoOnlyGridWithGroupedColumnHidden = page
                        .GetComponentByID<SilverDynamicDataGrid>("722e7451-ab35-4396-8a3e-1e846214ef79");

                    // Clicking this button later submits the form and brings up a further grid;
                    // the button is looked up now while the first page state is loaded.
                    var btnEditDataInSource =
                        page.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

                    // Each grid object gets the class's Culture before any value is read or
                    // compared. Every grid this test looks up receives it, so a grid added here
                    // should be given it the same way.
                    singleSelectGroupingAndSortingGrid.Culture = Culture;
                    multiSelectGroupingAndSortingGrid.Culture = Culture;
                    singleSelectDefaultGroupingAndSortingGrid.Culture = Culture;
                    multiSelectDefaultGroupingAndSortingGrid.Culture = Culture;
                    gridWithGroupingAndSortingDisabled.Culture = Culture;
                    infoOnlyGridWithGroupedColumnHidden.Culture = Culture;

                    // All six grids are checked as loaded before any interaction, so a later
                    // failure points to grid behaviour rather than a component missing from the
                    // page.
                    FrameworkUnitTestAssertion.Assert(singleSelectGroupingAndSortingGrid.IsLoaded,
                        "Fail: Data grid with grouping and sorting on SingleSelect mode is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(multiSelectGroupingAndSortingGrid.IsLoaded,
                        "Fail: Data grid with grouping and sorting on Multi-Select mode is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(singleSelectDefaultGroupingAndSortingGrid.IsLoaded,
                        "Fail: Data grid with default grouping and sorting on SingleSelect mode is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(multiSelectDefaultGroupingAndSortingGrid.IsLoaded,
                        "Fail: Data grid with default grouping and sorting on Multi-Select mode is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(gridWithGroupingAndSortingDisabled.IsLoaded,
                        "Fail: Data grid with disabled grouping and sorting is not loaded on form");
                    FrameworkUnitTestAssertion.Assert(infoOnlyGridWithGroupedColumnHidden.IsLoaded,
                        "Fail: Data grid with grouped column as hidden on InfoOnly mode is not loaded on form");
                    
                    #region sorting
                    //adding sorting on EmailAddress column
                    var columnName = "EmailAddress";
                    // First sorting call on this column; the test expects ascending order after
                    // it. The same call is repeated below to move on to descending and then to no
                    // sort, so the number of calls made on a column decides what state the next
                    // assertion expects.
                    singleSelectGroupingAndSortingGrid.AddSortingOnColumn(columnName);
                    // The 5-second TimeSpan bounds how long the check waits for the sorting icon
                    // to appear after the click.
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid
                            .IsSortingIconGetVisibleWithWait(columnName, TimeSpan.FromSeconds(5)),
                        $"Sorting icon does not get highlited after added sorting on '{columnName}' column of 'Single Select' data grid");

                    // grid is expected to be sort by email address in ascending order, as we have clicked once
                    // Ascending order
                    var expectedEmailAddressValues = accounts.OrderBy(d => d.EmailAddress).Select(t => t.EmailAddress)
                        .ToArray();
                    // The expected array comes from LINQ OrderBy on the account emails with the
                    // default string comparer, so the grid's ascending order has to agree with
                    // that comparison. For example, values "b" and "a" give the array ["a", "b"],
                    // and the grid must list them in that order.
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid.HasCellsValueMatchedByColumnNameWithWait("EmailAddress",
                            expectedEmailAddressValues),
                        "Data Grid: data not sort according to ascending order on single select data grid");

                    // Descending order
                    singleSelectGroupingAndSortingGrid.AddSortingOnColumn(columnName);
                    // Re-sorting the already ascending array in descending order reverses it,
                    // matching the state after the second call on the column: ["a", "b"] becomes
                    // ["b", "a"].
                    expectedEmailAddressValues =
                        expectedEmailAddressValues.OrderByDescending(d => d).ToArray();
                    // The column cells are compared with the descending array; the WithWait form
                    // gives the grid time to redraw after the click.
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid.HasCellsValueMatchedByColumnNameWithWait("EmailAddress",
                            expectedEmailAddressValues),
                        $"Data Grid: data not sort according to descending order on '{columnName}' column of single select data grid");

                    //Assert sorting getting removed
                    singleSelectGroupingAndSortingGrid.AddSortingOnColumn(columnName);
                    // The third call on the same column is expected to clear its sorting.
                    // IsSortingRemovedWithWait gets a shorter 2-second bound than the 5 seconds
                    // used for the icon checks.
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid.IsSortingRemovedWithWait(columnName,
                            TimeSpan.FromSeconds(2)),
                        $"Sorting is still present for '{columnName}' column even after removing it for single select data grid");

                    //adding grouping on EmailAddress column
                    var groupingColumnName = "EmailAddress";
                    // Grouping is added on the same column whose sorting was just removed. The
                    // next checks expect both the grouping icon and a sorting icon on it, with
                    // ascending order, so adding grouping is expected to sort the column as well.
                    singleSelectGroupingAndSortingGrid.AddGroupingOnColumn(groupingColumnName);
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid
                            .IsGroupedIconVisibleWithWait(groupingColumnName, TimeSpan.FromSeconds(5)),
                        $"Grouping icon does not get highlited after added grouping on '{groupingColumnName}' column of 'Single Select' data grid");
                    // A sorting icon must show here even though no sorting call was made after the
                    // sort was removed above; it comes from the grouping alone.
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid
                            .IsSortingIconGetVisibleWithWait(groupingColumnName, TimeSpan.FromSeconds(5)),
                        $"Sorting icon does not get displayed, after doing grouping on '{groupingColumnName}' column of 'Single Select' data grid");

                    // grid is expected to be sort by email address in ascending order, after applying grouping on it
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid.GetSortingOrder(groupingColumnName) ==
                        SortingOrder.Ascending,
                        $"Fail: Not getting expected sorting order on {groupingColumnName} column after applying grouping on it. Expected 'Ascending', Getting '{singleSelectGroupingAndSortingGrid.GetSortingOrder(groupingColumnName)}'");

                    // Ascending order
                    expectedEmailAddressValues =
                        expectedEmailAddressValues.OrderBy(d => d).ToArray();
                    // The previous step left the array in descending order; sorting it ascending
                    // again restores the order, and the grouped column's cells are expected to
                    // match that order.
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectGroupingAndSortingGrid.HasCellsValueMatchedByColumnNameWithWait(
                            groupingColumnName,
                            expectedEmailAddressValues),
                        "Fail : Values of EmailAddress column is not sorted in ascending order when applying grouping on it.");
                    
                    //In multi-select mode each column can have data sort in either ascending or descending order
                    // adding sorting on 'CreatedBy' column
                    multiSelectGroupingAndSortingGrid.AddSortingOnColumn("CreatedBy");
                    // On the multi-select grid, a first sorting call on CreatedBy is expected to
                    // sort the grid ascending on that column alone.
                    FrameworkUnitTestAssertion.Assert(
                        multiSelectGroupingAndSortingGrid
                            .IsSortingIconGetVisibleWithWait("CreatedBy", TimeSpan.FromSeconds(5)),
                        "Sorting icon does not get highlited after added sorting on 'CreatedBy' column of 'Multi Select' data grid");
                    // Holds CreatedBy values, not emails, sorted ascending for comparison with the
                    // CreatedBy column.
                    var expectedEmailValues =
                        accounts.OrderBy(d => d.CreatedBy).Select(t => t.CreatedBy).ToArray();
                    FrameworkUnitTestAssertion.Assert(
                        multiSelectGroupingAndSortingGrid.HasCellsValueMatchedByColumnNameWithWait("CreatedBy",
                            expectedEmailValues), "Data Grid: data not sort according to ascending order for 'CreatedBy' column on Multi select data grid");

                    // adding sorting on 'EmailAddress' column, which will work as sub-sort
                    multiSelectGroupingAndSortingGrid.AddSortingOnColumn("EmailAddress");
                    // A second sorting call on another column keeps CreatedBy as the primary key;
                    // the test expects EmailAddress to act as a sub-sort rather than replace the
                    // first sort.
                    FrameworkUnitTestAssertion.Assert(
                        multiSelectGroupingAndSortingGrid
                            .IsSortingIconGetVisibleWithWait("EmailAddress", TimeSpan.FromSeconds(5)),
                        "Sorting icon does not get highlited after added sorting on 'EmailAddress' column of 'Multi Select' data grid");
                    // ThenBy orders rows that share a CreatedBy value by EmailAddress, and only
                    // the EmailAddress column is compared. Example: rows (creator X, email "c"),
                    // (creator W, email "d") and (creator X, email "a") give W/"d", X/"a", X/"c",
                    // so the expected array is ["d", "a", "c"].
                    expectedEmailValues =
                        accounts.OrderBy(d => d.CreatedBy).ThenBy(e => e.EmailAddress).Select(t => t.EmailAddress)
                            .ToArray();
                    FrameworkUnitTestAssertion.Assert(
                        multiSelectGroupingAndSortingGrid.HasCellsValueMatchedByColumnNameWithWait("EmailAddress",
                            expectedEmailValues),
                        "Data Grid:sub sort not working, data not sort according to ascending order for 'EmailAddress' column on Multi select data grid");
                    //Assert sorting AccountId column on SingleSelect Grid

                    var expectedValues =
                        accounts.OrderBy(d => d.AccountID).Select(t => t.AccountID)
                            .ToArray();
                    // This grid is not clicked, so the expected AccountID order is the default
                    // ascending sort it applies on load; OrderBy here uses AccountID's own
                    // comparison, which the displayed order is expected to follow.
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectDefaultGroupingAndSortingGrid.HasCellsValueMatchedByColumnNameWithWait(
                            "AccountID",
                            expectedValues), "Data Grid: Default sorting applied on single select mode on Account Id column as asscending order is not applied");

                    //Asserting grouping icon on first layer of AccountId column
                    FrameworkUnitTestAssertion.Assert(
                        singleSelectDefaultGroupingAndSortingGrid.IsGroupedIconVisibleWithWait("AccountID",
                            TimeSpan.FromSeconds(5)),
                        "Single Select: Default grouping not working on data grid, grouping icon of 'AccountID' column expected to be highligted but it is not");

                    //Asserting grouping icon on first layer of AccountId column on multiselect grid
                    FrameworkUnitTestAssertion.Assert(
                        multiSelectDefaultGroupingAndSortingGrid.IsGroupedIconVisibleWithWait(
                            "AccountID", TimeSpan.FromSeconds(5)),
                        "Multi Select: Default grouping not working on data grid, grouping icon of 'AccountID' column expected to be highligted but it is not");

                    //Assert default Grouping on EmailAddress column
                    FrameworkUnitTestAssertion.Assert(
                        infoOnlyGridWithGroupedColumnHidden.IsGroupedIconVisibleWithWait("EmailAddress",
                            TimeSpan.FromSeconds(5)),
                        "Info Only: Default grouping applied on the hidden column 'Email Address' is not displayed as highlighted");

                    // Assertion for sorting/grouping not available
                    FrameworkUnitTestAssertion.Assert(
                        gridWithGroupingAndSortingDisabled.IsSortingEnable("AccountID"),
                        "Sorting icon is still present on 'AccountID' column even if 'Can Sort' option is set to false");
                    // On the grid with sorting and grouping turned off, grouping on AccountID is
                    // expected to be unavailable, so the check passes only when IsGroupingEnable
                    // returns false.
                    FrameworkUnitTestAssertion.Assert(
                        !gridWithGroupingAndSortingDisabled.IsGroupingEnable("AccountID"),
                        "Grouping icon is still present on 'AccountID' column even if 'Can Group' option is set to false");

                    #endregion sorting

                    #region Apply default grouping
                    // Submits the form through the button. WaitForFormSubmit has to finish before
                    // the next lookup, because the grid fetched next is checked only after the
                    // submit.
                    btnEditDataInSource.Click();
                    page.WaitForFormSubmit();

                    // Fetched after the submit and given the Culture like the others; only its
                    // loading is checked. The test's message describes it as a grid whose default
                    // group column is not among its columns.
                    var grid_Of_Grouping =
                        page.GetComponentByID<SilverDynamicDataGrid>("cdd8b906-6133-4544-883a-8deac81aa66e");

                    grid_Of_Grouping.Culture = Culture;

                    FrameworkUnitTestAssertion.Assert(
                        grid_Of_Grouping.IsLoaded,
                        "Unable to find info only data grid which has 'CreatedBy' column as 'DefaultGroupColumn' but same not present on Columns");

                    #endregion Apply default grouping

                    #region Null values sorting test

                    // A grid holding null cells in string, int, double and bool columns, and the
                    // expected arrays write a null cell as an empty string. Each column gets three
                    // sorting calls (ascending, descending, then cleared) before the next column
                    // is checked, so each column starts unsorted.
                    var grid_nullValuesSortingTest =
                        page.GetComponentByID<SilverDynamicDataGrid>("12d7178a-58e0-4b0a-8683-6c0e1395e939");

                    grid_nullValuesSortingTest.Culture = Culture;

                    // Ascending Order
                    // Check string type
                    grid_nullValuesSortingTest.AssertColumnValues("StringType", new string[] { "Bob", "Alice", ""},
                        "Fail: Correct values are not displayed for string type column containing null values when no sorting is applied.");
                    // The first call sorts ascending, which is expected to put the empty null cell
                    // first and the two names after it in alphabetical order.
                    grid_nullValuesSortingTest.AddSortingOnColumn("StringType");
                    grid_nullValuesSortingTest.AssertColumnValues("StringType", new string[] { "", "Alice", "Bob" },
                        "Fail: Correct values are not displayed for string type column containing null values when ascending sorting is applied.");

                    // Decending order
                    grid_nullValuesSortingTest.AddSortingOnColumn("StringType");
                    // Descending puts the empty cell last. The expected array happens to be the
                    // same as the unsorted order checked before the first call.
                    grid_nullValuesSortingTest.AssertColumnValues("StringType", new string[] { "Bob", "Alice", ""},
                         "Fail: Correct values are not displayed for string type column containing null values when descending sorting is applied.");
                    // Removing sorting
                    grid_nullValuesSortingTest.AddSortingOnColumn("StringType");

                    // Check int type
                    // No sorting applied
                    grid_nullValuesSortingTest.AssertColumnValues("IntType", new string[] { "454", string.Empty, "189" },
                        "Fail: Correct values are not displayed for int type column containing null values when no sorting is applied.");

                    // Ascending order
                    grid_nullValuesSortingTest.AddSortingOnColumn("IntType");
                    // Ints follow the same rule: unsorted 454, empty, 189 becomes empty, 189, 454
                    // when ascending, so the null cell is expected below every number.
                    grid_nullValuesSortingTest.AssertColumnValues("IntType", new string[] { string.Empty, "189", "454" },
                         "Fail: Correct values are not displayed for int type column containing null values when ascending sorting is applied.");

                    // Decending order
                    grid_nullValuesSortingTest.AddSortingOnColumn("IntType");
                    // Descending gives 454, 189, then empty. The next call clears the sort, so the
                    // double column starts unsorted.
                    grid_nullValuesSortingTest.AssertColumnValues("IntType", new string[] { "454", "189", string.Empty },
                        "Fail: Correct values are not displayed for int type column containing null values when descending sorting is applied.");
                    // Removing sorting
                    grid_nullValuesSortingTest.AddSortingOnColumn("IntType");

                    // Check double type
                    // No sorting applied
                    double[] doubleValues = new double[] { 12.46, 123.567 };
                    // Each double is formatted with cultureInfo, so the expected text follows that
                    // culture's number format, and Prepend adds the empty null cell at the front.
                    // With a period separator this gives ["", "12.46", "123.567"]; in a comma
                    // culture the middle entry reads "12,46".
                    string[] doubleValuesString = doubleValues.Select(d => d.ToString(cultureInfo)).Prepend(string.Empty).ToArray();
                    grid_nullValuesSortingTest.AssertColumnValues("DoubleType", doubleValuesString,
                         "Fail: Correct values are not displayed for double type column containing null values when no sorting is applied.");

                    // Ascending order
                    grid_nullValuesSortingTest.AddSortingOnColumn("DoubleType");
                    // Ascending is expected to leave this column's order unchanged, since the
                    // unsorted order is already the empty cell, then the smaller value, then the
                    // larger one.
                    grid_nullValuesSortingTest.AssertColumnValues("DoubleType", doubleValuesString,
                         "Fail: Correct values are not displayed for double type column containing null values when ascending sorting is applied.");

                    // Decending order
                    grid_nullValuesSortingTest.AddSortingOnColumn("DoubleType");
                    // For descending, the values are listed largest first; the next line formats
                    // them the same way.
                    doubleValues = new double[] { 123.567, 12.46 };
                    // Append puts the empty null cell last this time, giving ["123.567", "12.46",
                    // ""] in a period-separator culture.
                    doubleValuesString = doubleValues.Select(d => d.ToString(cultureInfo)).Append(string.Empty).ToArray();
                    grid_nullValuesSortingTest.AssertColumnValues("DoubleType", doubleValuesString,
                         "Fail: Correct values are not displayed for double type column containing null values when descending sorting is applied.");
                    // Removing sorting
                    grid_nullValuesSortingTest.AddSortingOnColumn("DoubleType");

                    // Check bool type
                    // No sorting applied
                    grid_nullValuesSortingTest.AssertColumnValues("BoolType", new string[] { "false", string.Empty, "true" },
                         "Fail: Correct values are not displayed for bool type column containing null values when no sorting is applied.");

                    // Ascending order
                    grid_nullValuesSortingTest.AddSortingOnColumn("BoolType");
                    // Bool cells are compared as the lowercase text "false" and "true", with the
                    // null cell as an empty string; this ascending expectation is the same array
                    // as the unsorted one above.
                    grid_nullValuesSortingTest.AssertColumnValues("BoolType", new string[] { "false", string.Empty, "true" },
                         "Fail: Correct values are not displayed for bool type column containing null values when ascending sorting is applied.");

                    // Decending order
                    grid_nullValuesSortingTest.AddSortingOnColumn("BoolType");
                    // Descending expects "true", then "false", then the empty null cell; the next
                    // call clears the sort on this last column of the section.
                    grid_nullValuesSortingTest.AssertColumnValues("BoolType", new string[] { "true", "false", string.Empty },
                         "Fail: Correct values are not displayed for bool type column containing null values when descending sorting is applied.");
                    // Removing sorting
                    grid_nullValuesSortingTest.AddSortingOnColumn("BoolType");

                    #endregion

                    #region Default grouping and sorting

                    // Clicking this button and waiting for the submit brings up the default-sort
                    // grids. They are looked up only after the wait.
                    var showGroupingSortingGridButton =
                        page.GetComponentByID<SilverButton>("b0a160e3-c90e-464e-ab53-2e97a97ef3af");
                    showGroupingSortingGridButton.Click();

                    page.WaitForFormSubmit();

                    // Four grids whose sorting is set by default. Each is checked on load, and
                    // only the info-only grid is then sorted at runtime.
                    var defaultSort_infoOnlyGrid =
                        page.GetComponentByID<SilverDynamicDataGrid>("dc4af28c-b427-4a01-94a9-5a4b6348bbb3");

                    var defaultSort_singleSelectGrid =
                        page.GetComponentByID<SilverDynamicDataGrid>("9405b0e2-5560-446d-a9da-6b338f8c8980");

                    var defaultSort_outputAllGrid =
                        page.GetComponentByID<SilverDynamicDataGrid>("946db534-51af-4770-bc6d-a8dac31cfefd");

                    var defaultSort_multipleSelectGrid =
                        page.GetComponentByID<SilverDynamicDataGrid>("0bc78374-6942-4283-9186-1f638ec4e74e");

                    // Looked up now but clicked only after the runtime sorting checks on the
                    // info-only grid are done.
                    var buttonLoadGridWithDefaultGroupingAndSortingOnMultipleColumn =
                        page.GetComponentByID<SilverButton>("693c941d-eb65-4b90-9798-47b427af1957");

                    // Only the info-only grid's loading is asserted, and that happens before the
                    // Culture assignments below.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.IsLoaded,
                        "Fail: Info Only Grid not loaded");

                    defaultSort_infoOnlyGrid.Culture = Culture;
                    defaultSort_singleSelectGrid.Culture = Culture;
                    defaultSort_outputAllGrid.Culture = Culture;
                    defaultSort_multipleSelectGrid.Culture = Culture;

                    // Info Only grid: default descending sorting on 'LastName' column
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.IsSortingIconGetVisibleWithWait("LastName", TimeSpan.FromSeconds(5)),
                        "Info Only Grid: Default sorting provided on 'LastName' column is expected to has sorting icon as highligted but it is not");
                    // The values are read before the waiting check and serve only the failure
                    // message, which shows what the grid held at that moment. The expected last
                    // names run in descending order, with the repeated name in the second and
                    // third rows.
                    var actualValues = defaultSort_infoOnlyGrid.GetCellValuesFromAllrowsByColumnName("LastName");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.HasCellsValueMatchedByColumnNameWithWait("LastName",
                            new string[] { "Reed", "Moss", "Moss", "Mace", "Kent" }),
                        $"Default Sorting as Descending order provided to LastName column is not working. Expected: 'Reed,Moss,Moss,Mace,Kent' But Getting: $'{string.Join(",", actualValues)}'");

                    // Single Select grid: default ascending sorting on 'DateOfBirth' column
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_singleSelectGrid.IsSortingIconGetVisibleWithWait("DateOfBirth", TimeSpan.FromSeconds(5)),
                        "Single Select Grid: Default sorting provided on 'DateOfBirth' column is expected to has sorting icon as highligted but it is not");
                    // The default sort is on DateOfBirth, but FirstName is compared: the expected
                    // names are the first names in ascending birth-date order, so a change to the
                    // row data means updating this array.
                    actualValues = defaultSort_singleSelectGrid.GetCellValuesFromAllrowsByColumnName("FirstName");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_singleSelectGrid.HasCellsValueMatchedByColumnNameWithWait("FirstName",
                            new string[] { "Alan", "Maria", "Samuel", "Adam" }),
                        $"Default Sorting as Ascending order provided to DateTime column is not working, As FirstName column is not displayed as per the sorting. Expected: 'Alan,Maria,Samuel,Adam' But Getting: $'{string.Join(",", actualValues)}'");

                    // OutputAll grid: default sorting on 'LastName' with 'Age' as sub-sort
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_outputAllGrid.IsSortingIconGetVisibleWithWait("LastName", TimeSpan.FromSeconds(5)),
                        "OutputAll Grid: Default sorting provided on 'LastName' column is expected to has sorting icon as highligted but it is not");
                    // Both LastName and Age carry sorting icons on this grid: LastName is the
                    // primary sort and Age the sub-sort.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_outputAllGrid.IsSortingIconGetVisibleWithWait("Age", TimeSpan.FromSeconds(5)),
                        "OutputAll Grid: Default sorting provided on 'Age' column is expected to has sorting icon as highligted but it is not");
                    // The expected LastName order matches the info-only grid, since both grids
                    // have the same descending default sort on that column.
                    actualValues = defaultSort_outputAllGrid.GetCellValuesFromAllrowsByColumnName("LastName");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_outputAllGrid.HasCellsValueMatchedByColumnNameWithWait("LastName",
                            new string[] { "Reed", "Moss", "Moss", "Mace", "Kent" }),
                        $"For multi-level default sorting, Descending default sorting provided on LastName column is not working. Expected: 'Reed,Moss,Moss,Mace,Kent' But Getting: $'{string.Join(",", actualValues)}'");

                    // Ages under the descending LastName sort: rows 2 and 3 share a last name, so
                    // the ascending Age sub-sort orders them 27 then 30, giving 30, 27, 30, 25,
                    // 22.
                    var expectedAges = new int[] { 30, 27, 30, 25, 22 };
                    // One list is reused for every expected Age array below. It is cleared before
                    // each refill, and each age is formatted with cultureInfo to match the cell
                    // text.
                    var expectedAgeValues = new List<string>();
                    expectedAgeValues.AddRange(expectedAges.Select(d => d.ToString(cultureInfo)));
                    actualValues = defaultSort_outputAllGrid.GetCellValuesFromAllrowsByColumnName("Age");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_outputAllGrid.HasCellsValueMatchedByColumnNameWithWait("Age",
                            expectedAgeValues.ToArray()),
                        $"For multi-level default sorting, Ascending default sorting provided on Age column as sub-sort of LastName column is not working. Expected: '30,27,30,25,22' But Getting: $'{string.Join(",", actualValues)}'");

                    // MultipleSelect grid: default sorting on 'Age', 'Height' and 'LastName' columns
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_multipleSelectGrid.IsSortingIconGetVisibleWithWait("Age", TimeSpan.FromSeconds(5)),
                        "MultipleSelect Grid: Default sorting provided on 'Age' column is expected to has sorting icon as highligted but it is not");
                    // Three sorting icons are expected on this grid, for Age, Height and LastName.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_multipleSelectGrid.IsSortingIconGetVisibleWithWait("Height", TimeSpan.FromSeconds(5)),
                        "MultipleSelect Grid: Default sorting provided on 'Height' column is expected to has sorting icon as highligted but it is not");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_multipleSelectGrid.IsSortingIconGetVisibleWithWait("LastName", TimeSpan.FromSeconds(5)),
                        "MultipleSelect Grid: Default sorting provided on 'LastName' column is expected to has sorting icon as highligted but it is not");

                    // With Age as the primary descending sort, the two rows aged 30 come first:
                    // 30, 30, 27, 25, 22.
                    expectedAges = new int[] { 30, 30, 27, 25, 22 };
                    expectedAgeValues.Clear();
                    expectedAgeValues.AddRange(expectedAges.Select(d => d.ToString(cultureInfo)));
                    actualValues = defaultSort_multipleSelectGrid.GetCellValuesFromAllrowsByColumnName("Age");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_multipleSelectGrid.HasCellsValueMatchedByColumnNameWithWait("Age",
                            expectedAgeValues.ToArray()),
                        $"For multi-level default sorting, Descending default sorting provided on Age column is not working. Expected: '30,30,27,25,22' But Getting: $'{string.Join(",", actualValues)}'");

                    actualValues = defaultSort_multipleSelectGrid.GetCellValuesFromAllrowsByColumnName("Height");
                    actualValues = defaultSort_multipleSelectGrid.GetCellValuesFromAllrowsByColumnName("LastName");
                    // The two rows aged 30 are not expected in descending last-name order, which
                    // fits Height being applied between Age and LastName. The other rows already
                    // differ in Age, so LastName does not move them.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_multipleSelectGrid.HasCellsValueMatchedByColumnNameWithWait("LastName",
                            new string[] { "Moss", "Reed", "Moss", "Mace", "Kent" }),
                        $"For multi-level default sorting, Descending default sorting provided on LastName column as sub-sort of Age column is not working. Expected: 'Moss,Reed,Moss,Mace,Kent' But Getting: $'{string.Join(",", actualValues)}'");

                    // Runtime sorting on 'Age' column as sub-sort of default sorted 'LastName' column
                    defaultSort_infoOnlyGrid.AddSortingOnColumn("Age");
                    // The first runtime call on Age adds it as an ascending sub-sort under the
                    // default descending LastName sort, rather than replacing that sort.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.IsSortingIconGetVisibleWithWait("Age", TimeSpan.FromSeconds(5)),
                        "Info Only Grid: Sorting provided at runtime on 'Age' column is expected to has sorting icon as highligted but it is not");
                    // Same result as the output-all grid: the two rows that share a last name are
                    // ordered 27 then 30, giving 30, 27, 30, 25, 22.
                    expectedAges = new int[] { 30, 27, 30, 25, 22 };
                    expectedAgeValues.Clear();
                    expectedAgeValues.AddRange(expectedAges.Select(d => d.ToString(cultureInfo)));
                    actualValues = defaultSort_infoOnlyGrid.GetCellValuesFromAllrowsByColumnName("Age");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.HasCellsValueMatchedByColumnNameWithWait("Age",
                            expectedAgeValues.ToArray()),
                        $"Sorting done at runtime as Ascending on Age column as sub-sort of default sorted LastName column is not working. Expected: '30,27,30,25,22' But Getting: $'{string.Join(",", actualValues)}'");

                    // A second call on Age turns the runtime sub-sort descending.
                    defaultSort_infoOnlyGrid.AddSortingOnColumn("Age");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.IsSortingIconGetVisibleWithWait("Age", TimeSpan.FromSeconds(5)),
                        "Info Only Grid: Sorting provided at runtime on 'Age' column is expected to has sorting icon as highligted but it is not");
                    // The descending sub-sort swaps the two rows that share a last name, so 30
                    // comes before 27: 30, 30, 27, 25, 22. Rows with distinct last names keep
                    // their places.
                    expectedAges = new int[] { 30, 30, 27, 25, 22 };
                    expectedAgeValues.Clear();
                    expectedAgeValues.AddRange(expectedAges.Select(d => d.ToString(cultureInfo)));
                    actualValues = defaultSort_infoOnlyGrid.GetCellValuesFromAllrowsByColumnName("Age");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.HasCellsValueMatchedByColumnNameWithWait("Age",
                            expectedAgeValues.ToArray()),
                        $"Sorting done at runtime as Descending on Age column as sub-sort of default sorted LastName column is not working. Expected: '30,30,27,25,22' But Getting: $'{string.Join(",", actualValues)}'");

                    // Removing sorting
                    defaultSort_infoOnlyGrid.AddSortingOnColumn("Age");
                    // A third call removes the runtime Age sort; only the removal is checked here,
                    // not the remaining LastName order.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.IsSortingRemovedWithWait("Age", TimeSpan.FromSeconds(2)),
                        "Sorting is still present for 'Age' column even after removing it");

                    // A fourth call starts the cycle over, and ascending is expected again, so a
                    // runtime sort can be reapplied after it was removed.
                    defaultSort_infoOnlyGrid.AddSortingOnColumn("Age");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.IsSortingIconGetVisibleWithWait("Age", TimeSpan.FromSeconds(5)),
                        "Info Only Grid: Sorting provided at runtime on 'Age' column is expected to has sorting icon as highligted but it is not");
                    expectedAges = new int[] { 30, 27, 30, 25, 22 };
                    expectedAgeValues.Clear();
                    expectedAgeValues.AddRange(expectedAges.Select(d => d.ToString(cultureInfo)));
                    actualValues = defaultSort_infoOnlyGrid.GetCellValuesFromAllrowsByColumnName("Age");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_infoOnlyGrid.HasCellsValueMatchedByColumnNameWithWait("Age",
                            expectedAgeValues.ToArray()),
                        $"Sorting done at runtime as Ascending on Age column as sub-sort of default sorted LastName column is not working for the second time. Expected: '30,27,30,25,22' But Getting: $'{string.Join(",", actualValues)}'");

                    // Submits the form to bring up the grids with default sorting and grouping on
                    // several columns; they are looked up after the wait.
                    buttonLoadGridWithDefaultGroupingAndSortingOnMultipleColumn.Click();
                    page.WaitForFormSubmit();

                    var defaultSort_gridDefaultSortedOnMultipleColumn =
                        page.GetComponentByID<SilverDynamicDataGrid>("54111173-849a-4f2e-9507-0c784dee4bba");

                    var defaultSort_gridWithColumnWiseSubSorting =
                        page.GetComponentByID<SilverDynamicDataGrid>("51bf8903-bbf8-48a1-a295-257e5e2b9bca");

                    var defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle =
                        page.GetComponentByID<SilverDynamicDataGrid>("5d707127-a477-4004-82bb-048563f803ed");

                    var gridWithDefaultGroupingAndCustomColumnHeader =
                       page.GetComponentByID<SilverDynamicDataGrid>("71a3d8a2-e9c1-4d62-87c9-da6ee05ba41b");

                    var defaultGroupingWithGridToTestSorting =
                        page.GetComponentByID<SilverDynamicDataGrid>("063e3862-8042-4ac6-af64-abb8cf96d293");

                    buttonLoadGridWithDefaultGroupingAndSortingOnMultipleColumn =
                        page.GetComponentByID<SilverButton>("ff1fb515-77fc-4923-9e70-f8a8085d9995");

                    // Assertion on info only grid with grouping sorting on multiple columns
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn.IsLoaded,
                        "Fail: Default sorted grid not loaded");

                    // Culture is set only after the first of these grids is confirmed loaded.
                    defaultSort_gridDefaultSortedOnMultipleColumn.Culture = Culture;
                    defaultSort_gridWithColumnWiseSubSorting.Culture = Culture;
                    defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.Culture = Culture;
                    gridWithDefaultGroupingAndCustomColumnHeader.Culture = Culture;
                    defaultGroupingWithGridToTestSorting.Culture = Culture;

                    #region E2E-5697 start

                    // -- E2E-5697
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn
                            .GetColumnHeaderValue("FirstName") ==
                        "First Name",
                        $"FirstName column header value/Title does not match. Expected:'First Name' but Getting: '{defaultSort_gridDefaultSortedOnMultipleColumn.GetColumnHeaderValue("FirstName")}'.");
                    // This column's header shows a custom title, but the column is still addressed
                    // as FirstName; both default sorting and default grouping are expected on it
                    // as soon as it loads.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn.IsSortingIconGetVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "'FirstName' column with custom title as 'First Name' does not have Default sorting on it.");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn.IsGroupedIconVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "'FirstName' column with custom title as 'First Name' does not have Default grouping on it.");

                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn.IsGroupedIconVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "'First Name' column with Default Grouping does not have grouping icon as highlighted at runtime");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn.IsSortingIconGetVisibleWithWait(
                            "FirstName",
                            TimeSpan.FromSeconds(2)),
                        "'First Name' column with Default Sorting as descending does not have sorting icon as highlighted at runtime");
                    // Grouping row text follows the pattern "Column: value   [Column]  (n item)"
                    // for one row, with "items" for more than one. Level 0 is the first grouping
                    // level. With a descending default sort the groups appear in reverse
                    // alphabetical order, and the repeated first name forms a single group of 2
                    // items.
                    var expectedFirstNameValuesInGroupingRows = new string[]
                    {
                        "FirstName: Samuel   [FirstName]  (1 item)",
                        "FirstName: Maria   [FirstName]  (1 item)",
                        "FirstName: Adam   [FirstName]  (2 items)",
                        "FirstName: Aaron   [FirstName]  (1 item)"
                    };
                    // Compares the level-0 grouping rows with the array within 2 seconds; the
                    // failure message reads the actual rows through GetGroupingRowsTextByLevel(0).
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn.HasGroupingRowsPresentByLevelByWait(0,
                            expectedFirstNameValuesInGroupingRows
                            , TimeSpan.FromSeconds(
                                2)),
                        $"Fail : Default grouping and default sorting as descending in not obeyed on the column 'First Name', Grouping rows text does not match with the expected values. Expected: $'{string.Join(",", expectedFirstNameValuesInGroupingRows)}' But Getting: $'{string.Join(",", defaultSort_gridDefaultSortedOnMultipleColumn.GetGroupingRowsTextByLevel(0))}'");

                    // The data cells follow the group order, so the repeated name appears twice in
                    // a row, matching the group with 2 items. The same array is reused later for
                    // the descending runtime sort on another grid.
                    var expectedValuesForFirstNameColumn = new string[] { "Samuel", "Maria", "Adam", "Adam", "Aaron" };
                    actualValues = defaultSort_gridDefaultSortedOnMultipleColumn.GetCellValuesFromAllrowsByColumnName("FirstName");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridDefaultSortedOnMultipleColumn.HasCellsValueMatchedByColumnNameWithWait(
                            "FirstName",
                            expectedValuesForFirstNameColumn),
                        $"Default sorting as descending is not obeyed on the column 'First Name' which also has default grouping on it. Expected: '{string.Join(",", expectedValuesForFirstNameColumn)}' But Getting: $'{string.Join(",", actualValues)}'");

                    // --- E2E-5697 ends

                    #endregion

                    #region E2E-5699 start

                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithColumnWiseSubSorting.IsGroupedIconVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "'FirstName' column with Default Grouping does not have grouping icon as highlighted at runtime");
                    // This grid's default sort on the grouped column is ascending, so its groups
                    // and cells are expected in alphabetical order, the reverse of the grid above.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithColumnWiseSubSorting.IsSortingIconGetVisibleWithWait(
                            "FirstName",
                            TimeSpan.FromSeconds(2)),
                        "'FirstName' column with Default Sorting as ascending does not have sorting icon as highlighted at runtime");
                    // Same groups and item counts as the descending array, listed in reverse
                    // order.
                    var expectedFirstNameValuesInGroupingRowsAlphabeticallySorted = new string[]
                    {
                        "FirstName: Aaron   [FirstName]  (1 item)",
                        "FirstName: Adam   [FirstName]  (2 items)",
                        "FirstName: Maria   [FirstName]  (1 item)",
                        "FirstName: Samuel   [FirstName]  (1 item)"
                    };
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithColumnWiseSubSorting.HasGroupingRowsPresentByLevelByWait(0,
                            expectedFirstNameValuesInGroupingRowsAlphabeticallySorted, TimeSpan.FromSeconds(2)),
                        $"Fail : Default grouping and default sorting as ascending in not obeyed on the column 'First Name', Grouping rows text does not match with the expected values. Expected: $'{string.Join(",", expectedFirstNameValuesInGroupingRowsAlphabeticallySorted)}' But Getting: $'{string.Join(",", defaultSort_gridWithColumnWiseSubSorting.GetGroupingRowsTextByLevel(0))}'");

                    // Reused below for two more grids whose FirstName column is expected in
                    // ascending order.
                    var expectedValuesForFirstNameColumnInAscendingOrder = new string[] { "Aaron", "Adam", "Adam", "Maria", "Samuel" };
                    actualValues = defaultSort_gridWithColumnWiseSubSorting.GetCellValuesFromAllrowsByColumnName("FirstName");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithColumnWiseSubSorting.HasCellsValueMatchedByColumnNameWithWait(
                            "FirstName",
                            expectedValuesForFirstNameColumnInAscendingOrder),
                        $"Default sorting as ascending is not obeyed on the column 'First Name' which also has default grouping on it. Expected: '{string.Join(",", expectedValuesForFirstNameColumnInAscendingOrder)}' But Getting: $'{string.Join(",", actualValues)}'");

                    #endregion

                    #region  E2etestslist-01513, E2E-5701 start

                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle
                            .GetColumnHeaderValue("FirstName") ==
                        "First Name",
                        $"FirstName column header value/Title does not match. Expected:'First Name' but Getting: '{defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.GetColumnHeaderValue("FirstName")}'.");
                    // This grid's FirstName column has a custom title and a default ascending
                    // sort; grouping on it is added at runtime below.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle
                            .IsSortingIconGetVisibleWithWait(
                                "FirstName", TimeSpan.FromSeconds(2)),
                        "'FirstName' column with custom title as 'First Name' does not have Default sorting on it.");

                    // 'FirstName' Column with custom title has default Sorting enabled on it (ascending)
                    var resultDataGrid18 =
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle
                            .GetCellValuesFromAllrowsByColumnName("FirstName");
                    // resultDataGrid18 holds the cells read before the check, and is used only in
                    // the failure message.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle
                            .HasCellsValueMatchedByColumnNameWithWait(
                                "FirstName",
                                expectedValuesForFirstNameColumnInAscendingOrder),
                        $"Default Sorting as ascending order is not working when FirstName column has custom Title. Expected: '{string.Join(",", expectedValuesForFirstNameColumnInAscendingOrder)}' But Getting: $'{string.Join(",", resultDataGrid18)}'");

                    // Adding grouping on the column that already has the default sort is expected
                    // to keep that sort: both icons stay visible and the groups come out in
                    // ascending order.
                    defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.AddGroupingOnColumn(
                        "FirstName");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.IsSortingIconGetVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "On default sorted 'FirstName' column, Sorting icon gets hidden after providing grouping on the same column");
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.IsGroupedIconVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "Grouping icon is not displayed as highlighted after providing grouping on the default sorted 'FirstName' column");

                    // The expected groups after runtime grouping equal the ascending groups of the
                    // grid with default grouping and ascending default sort.
                    var expectedGroupingRowsValuesInAscendingOrder = new string[]
                    {
                        "FirstName: Aaron   [FirstName]  (1 item)",
                        "FirstName: Adam   [FirstName]  (2 items)",
                        "FirstName: Maria   [FirstName]  (1 item)",
                        "FirstName: Samuel   [FirstName]  (1 item)"
                    };
                    // The level-0 grouping rows must match the ascending array, showing that the
                    // default sort now orders the groups themselves.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.HasGroupingRowsPresentByLevelByWait(0,
                            expectedGroupingRowsValuesInAscendingOrder, TimeSpan.FromSeconds(2)),
                        $"Fail : After grouping on 'FirstName' column which has default sorting on it, Grouping rows text not matching with expected values. Expected: $'{string.Join(",", expectedGroupingRowsValuesInAscendingOrder)}' But Getting: $'{string.Join(",", defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.GetGroupingRowsTextByLevel(0))}'");

                    var resultDataGrid23 =
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.GetCellValuesFromAllrowsByColumnName("FirstName");

                    // The data cells are expected in the same ascending order as before grouping
                    // was added.
                    FrameworkUnitTestAssertion.Assert(
                        defaultSort_gridWithMultipleColumnSortingWithCustomColumnHeaderTitle.HasCellsValueMatchedByColumnNameWithWait(
                            "FirstName",
                            expectedValuesForFirstNameColumnInAscendingOrder),
                        $"Default Sorting as ascending order provided to FirstName column is not working after adding grouping on the same column at runtime. Expected: '{string.Join(",", expectedValuesForFirstNameColumnInAscendingOrder)}' But Getting: $'{string.Join(",", resultDataGrid23)}'");

                    #endregion

                    #region  E2etestslist-01514, E2E-5700 start

                    // 'FirstName' Column with custom title and Default Grouping enabled
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.GetColumnHeaderValue(
                            "FirstName") ==
                        "First Name",
                        $"FirstName column header value/Title does not match. Expected:'First Name' but Getting: '{gridWithDefaultGroupingAndCustomColumnHeader.GetColumnHeaderValue("FirstName")}'.");

                    // Grouping works on 'FirstName' column as it has default grouping on it
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsGroupedIconVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "'FirstName' column with custom title as 'First Name' does not have Default grouping on it.");

                    // This grid starts with default grouping on FirstName, and its groups are
                    // expected in ascending order before any sorting call.
                    var expectedFirstNameValuesInGroupingRowsAscendionOrder = new string[]
                    {
                        "FirstName: Aaron   [FirstName]  (1 item)",
                        "FirstName: Adam   [FirstName]  (2 items)",
                        "FirstName: Maria   [FirstName]  (1 item)",
                        "FirstName: Samuel   [FirstName]  (1 item)"
                    };
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader
                            .HasGroupingRowsPresentByLevelByWait(0,
                                expectedFirstNameValuesInGroupingRowsAscendionOrder,
                                TimeSpan.FromSeconds(2)),
                        $"Fail : Grouping rows text does not match with the expected values when column has default grouping and custom title. Expected: $'{string.Join(",", expectedFirstNameValuesInGroupingRowsAscendionOrder)}' But Getting: $'{string.Join(",", gridWithDefaultGroupingAndCustomColumnHeader.GetGroupingRowsTextByLevel(0))}'");

                    // A first sorting call on the grouped column is expected to keep the grouping
                    // icon and leave the ascending group order unchanged.
                    gridWithDefaultGroupingAndCustomColumnHeader.AddSortingOnColumn(
                        "FirstName");
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsGroupedIconVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "On default grouped 'FirstName' column, Grouping icon gets hidden after providing sorting on the same column");
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsSortingIconGetVisibleWithWait(
                            "FirstName", TimeSpan.FromSeconds(2)),
                        "Sorting icon is not displayed as highlighted after providing sorting on the column 'FirstName' which has default grouping on it");
                    // The grouping rows are checked again after the call and are expected to equal
                    // the ascending array from before.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasGroupingRowsPresentByLevelByWait(0,
                            expectedFirstNameValuesInGroupingRowsAscendionOrder, TimeSpan.FromSeconds(2)),
                        $"Fail : After ascending sorting on 'FirstName' column which has default grouping on it, Grouping rows text does not match with the expected values. Expected: $'{string.Join(",", expectedFirstNameValuesInGroupingRowsAscendionOrder)}' But Getting: $'{string.Join(",", gridWithDefaultGroupingAndCustomColumnHeader.GetGroupingRowsTextByLevel(0))}'");

                    var resultDataGrid24 =
                        gridWithDefaultGroupingAndCustomColumnHeader
                            .GetCellValuesFromAllrowsByColumnName("FirstName");
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasCellsValueMatchedByColumnNameWithWait(
                            "FirstName",
                            expectedValuesForFirstNameColumnInAscendingOrder),
                        $"Runtime Sorting as ascending order not working when provided to FirstName column which has default grouping. Expected: '{string.Join(",", expectedValuesForFirstNameColumnInAscendingOrder)}' But Getting: $'{string.Join(",", resultDataGrid24)}'");

                    // A second call turns the sort descending. The group rows are then expected to
                    // equal the descending array from the first multi-column grid.
                    gridWithDefaultGroupingAndCustomColumnHeader.AddSortingOnColumn(
                        "FirstName");
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasGroupingRowsPresentByLevelByWait(0,
                            expectedFirstNameValuesInGroupingRows, TimeSpan.FromSeconds(2)),
                        $"Fail : After descending sorting on 'FirstName' column which has default grouping on it, Grouping rows text does not match with the expected values. Expected: $'{string.Join(",", expectedFirstNameValuesInGroupingRows)}' But Getting: $'{string.Join(",", gridWithDefaultGroupingAndCustomColumnHeader.GetGroupingRowsTextByLevel(0))}'");

                    var resultDataGrid25 =
                        gridWithDefaultGroupingAndCustomColumnHeader
                            .GetCellValuesFromAllrowsByColumnName(
                                "FirstName");
                    // expectedValuesForFirstNameColumn was built for the descending default grid
                    // and is reused because the descending result here is the same list of names.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasCellsValueMatchedByColumnNameWithWait(
                            "FirstName",
                            expectedValuesForFirstNameColumn),
                        $"Runtime Sorting as descending order not working when provided to FirstName column which has default grouping. Expected: '{string.Join(",", expectedValuesForFirstNameColumn)}' But Getting: $'{string.Join(",", resultDataGrid25)}'");

                    #endregion

                    #region E2E-5702 start

                    // These three column names are reused by the nested grouping checks at the end
                    // of the test, which run on a different grid.
                    var firstColumn = "FirstName";
                    var secondColumn = "LastName";
                    var thirdColumn = "Age";
                    // Grouping is added one level at a time: FirstName becomes level 0, LastName
                    // level 1 and Age level 2. Each level is checked through
                    // HasGroupingRowsPresentByLevelByWait with its level index.
                    defaultGroupingWithGridToTestSorting.AddGroupingOnColumn(firstColumn);

                    // Grouping icon on 'FirstName' column gets highlighted
                    FrameworkUnitTestAssertion.Assert(
                        defaultGroupingWithGridToTestSorting.IsGroupedIconVisibleWithWait(firstColumn,
                            TimeSpan.FromSeconds(5)),
                        $"Fail: Grouping icon does not get highlited after applying first level grouping on '{firstColumn}' column.");

                    var expectedGroupingValues = new string[]
                    {
                        "FirstName: Aaron   [FirstName]  (1 item)",
                        "FirstName: Adam   [FirstName]  (2 items)",
                        "FirstName: Maria   [FirstName]  (1 item)",
                        "FirstName: Samuel   [FirstName]  (1 item)"
                    };

                    FrameworkUnitTestAssertion.Assert(
                        defaultGroupingWithGridToTestSorting.HasGroupingRowsPresentByLevelByWait(
                            0, expectedGroupingValues,
                            TimeSpan.FromSeconds(2)),
                        $"Fail: After applying grouping on '{firstColumn}' column at runtime, Grouping rows text does not match with the expected values. Expected: $'{string.Join(", ", expectedGroupingValues)}' But Getting: $'{string.Join(", ", defaultGroupingWithGridToTestSorting.GetGroupingRowsTextByLevel(0))}'");

                    // The second grouping call nests LastName groups inside each FirstName group
                    // rather than replacing the first level.
                    defaultGroupingWithGridToTestSorting.AddGroupingOnColumn(secondColumn);

                    // Grouping icon on 'LastName' column gets highlighted
                    FrameworkUnitTestAssertion.Assert(
                        defaultGroupingWithGridToTestSorting.IsGroupedIconVisibleWithWait(secondColumn,
                            TimeSpan.FromSeconds(5)),
                        $"Fail: Grouping icon does not get highlited after applying second level grouping on '{secondColumn}' column.");
                    // Each level-1 group holds one row, so there is one LastName group row per
                    // data row. The repeated last name appears twice because its two rows fall
                    // under different first-name groups, and the order follows the first-name
                    // groups, not the last names.
                    var expectedLastNameGrouping = new string[]
                    {
                        "LastName: Moss   [LastName]  (1 item)",
                        "LastName: Moss   [LastName]  (1 item)",
                        "LastName: Reed   [LastName]  (1 item)",
                        "LastName: Mace   [LastName]  (1 item)",
                        "LastName: Kent   [LastName]  (1 item)"
                    };

                    FrameworkUnitTestAssertion.Assert(
                        defaultGroupingWithGridToTestSorting.HasGroupingRowsPresentByLevelByWait(
                            1, expectedLastNameGrouping,
                            TimeSpan.FromSeconds(2)),
                        $"Fail: After applying grouping on '{secondColumn}' column at runtime, Grouping rows text does not match with the expected values. Expected: $'{string.Join(", ", expectedLastNameGrouping)}' But Getting: $'{string.Join(", ", defaultGroupingWithGridToTestSorting.GetGroupingRowsTextByLevel(1))}'");

                    // The third grouping call nests Age groups inside each LastName group.
                    defaultGroupingWithGridToTestSorting.AddGroupingOnColumn(thirdColumn);

                    // Grouping icon on 'Age' column gets highlighted
                    FrameworkUnitTestAssertion.Assert(
                        defaultGroupingWithGridToTestSorting.IsGroupedIconVisibleWithWait(thirdColumn,
                            TimeSpan.FromSeconds(5)),
                        $"Fail: Grouping icon does not get highlited after applying third level grouping on '{thirdColumn}' column.");
                    // At level 2 each age is its own group of one item, and the order follows the
                    // groups above it, so age 30 appears in two separate group rows.
                    var expectedAgeGrouping = new string[]
                    {
                        "Age: 30   [Age]  (1 item)",
                        "Age: 27   [Age]  (1 item)",
                        "Age: 30   [Age]  (1 item)",
                        "Age: 25   [Age]  (1 item)",
                        "Age: 22   [Age]  (1 item)"
                    };

                    FrameworkUnitTestAssertion.Assert(
                        defaultGroupingWithGridToTestSorting.HasGroupingRowsPresentByLevelByWait(
                            2, expectedAgeGrouping,
                            TimeSpan.FromSeconds(2)),
                        $"Fail: After applying grouping on '{thirdColumn}' column at runtime, Grouping rows text does not match with the expected values. Expected: $'{string.Join(", ", expectedAgeGrouping)}' But Getting: $'{string.Join(", ", defaultGroupingWithGridToTestSorting.GetGroupingRowsTextByLevel(2))}'");

                    #endregion

                    #endregion Default grouping and sorting

                    #region E2E-5796

                    // A grid with two columns addressed as FirstName_0 and FirstName_1, both
                    // referred to as 'FirstName' in the assertion messages; grouping is added on
                    // each so that both keys are checked separately.
                    var testColumnWithCustomHeaderTitle = page
                        .GetComponentByID<SilverDynamicDataGrid>("2671bed2-3d58-4a34-bf1d-223b129f8fda");

                    testColumnWithCustomHeaderTitle.Culture = Culture;

                    // The 4-second bound here sits between the 2 and 5 seconds used elsewhere for
                    // icon checks.
                    testColumnWithCustomHeaderTitle.AddGroupingOnColumn("FirstName_0");
                    FrameworkUnitTestAssertion.Assert(
                        testColumnWithCustomHeaderTitle.IsGroupedIconVisibleWithWait("FirstName_0", TimeSpan.FromSeconds(4)),
                        $"Fail : Grouping icon does not get highlited after applying grouping on first column 'FirstName'");

                    // The second key is grouped after the first, and its own grouping icon is
                    // expected to become highlighted.
                    testColumnWithCustomHeaderTitle.AddGroupingOnColumn("FirstName_1");
                    FrameworkUnitTestAssertion.Assert(
                        testColumnWithCustomHeaderTitle.IsGroupedIconVisibleWithWait("FirstName_1", TimeSpan.FromSeconds(4)),
                        $"Fail : Grouping icon does not get highlited after applying grouping on second column 'FirstName'");

                    #endregion

                    #region Test default grouping nested grouping

                    // Add a second level grouping
                    gridWithDefaultGroupingAndCustomColumnHeader.AddGroupingOnColumn(secondColumn);
                    // This grid still has its default grouping on FirstName and the sorting added
                    // by the two calls above; LastName now becomes a second grouping level under
                    // it.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader
                            .IsGroupedIconVisibleWithWait(secondColumn, TimeSpan.FromSeconds(5)),
                        $"Fail: Grouping icon is not visible on '{secondColumn}' column of gridWithDefaultGroupingToTestSorting data grid, after applying grouping.");

                    // The argument pairs 1 and 1, and 0 and 0, pick the grouping row checked here;
                    // both the nested row and the top-level row are expected expanded right after
                    // grouping.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(1, true, 1),
                        $"Fail : Expected '{secondColumn}' group to be in expanded mode, but {secondColumn} Group is not in expanded mode.");

                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(0, true, 0),
                        $"Fail : Expected '{firstColumn}' group to be in expanded mode, but {firstColumn} Group is not in expanded mode.");

                    // IsRowVisible(1, true) expects the data row under the nested groups to be
                    // visible while both of its groups are expanded.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsRowVisible(1, true),
                        $"Fail : First row under Moss {secondColumn} Group is not visible, even afterMoss {secondColumn} Group is in expanded mode");

                    //Collapsing Parent node should collapse child node as well
                    gridWithDefaultGroupingAndCustomColumnHeader.ClickOnGropingRow(0, 0);
                    // Clicking the top-level grouping row collapses it, and the data row under it
                    // is expected to be hidden along with its nested group.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(0, false, 0),
                        $"Fail : Aaron {firstColumn} group is still in expanded mode, even after clicking on it to collapse it.");

                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsRowVisible(1, false),
                        $"Fail : Row under first 'Aaron {firstColumn} and Moss {secondColumn}' Group is visible, even after Parent Group 'Aaron {firstColumn} Group 'is in collapse mode.");

                    //Expanding Parent node should only toggle the parent node, child node should remain in same expanded /collapse mode as before
                    gridWithDefaultGroupingAndCustomColumnHeader.ClickOnGropingRow(0, 0);
                    // A second click on the same row expands it again. The nested group keeps its
                    // own expanded state, so the data row is expected to show again.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(0, true, 0),
                        $"Fail : Aaron {firstColumn} group is still in collapsed mode, even after clicking on it to expand it.");

                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(1, true, 1),
                        $"Fail : After expanding parent node 'Aaron {firstColumn}' group, Moss {secondColumn} Group is not in expanded mode.");

                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsRowVisible(1, true),
                        $"Fail : Row under first 'Aaron {firstColumn} and Moss {secondColumn}' Group is not visible, even after Parent Group 'Aaron {firstColumn}' and 'Moss {secondColumn}' Group is in expanded mode.");

                    //Collapsing sub-child should toggle sub-child only
                    gridWithDefaultGroupingAndCustomColumnHeader.ClickOnGropingRow(1, 1);
                    // Clicking the nested group row collapses only that group, which hides the
                    // data row while the parent stays expanded.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(1, false, 1),
                        $"Fail : Moss {secondColumn} group is still in expanded mode, even after clicking on it to collapse it");

                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsRowVisible(1, false),
                        $"Fail : First row under Moss {secondColumn} Group is visible, even after Moss {secondColumn} Group is in collapsed mode");

                    //Collapse parent node should still collapse child node as before
                    gridWithDefaultGroupingAndCustomColumnHeader.ClickOnGropingRow(0, 0);
                    // Collapsing the parent while the child is already collapsed is expected to
                    // hide the row as before.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(0, false, 0),
                        $"Fail :  Aaron {firstColumn} group is still in expanded mode, even after clicking on it to collapse it.");
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsRowVisible(1, false),
                        $"Fail : Row under first 'Aaron {firstColumn} and Moss {secondColumn}' Group is visible, even after Parent Group 'Aaron {firstColumn} Group 'is in collapse mode.");

                    //Expanding parent node should still toggle the parent node, child node should remain in same expanded /collapse mode as before
                    gridWithDefaultGroupingAndCustomColumnHeader.ClickOnGropingRow(0, 0);
                    // Re-expanding the parent does not expand the child: the child stays
                    // collapsed, so the data row remains hidden. These checks rely on the exact
                    // click sequence above, so adding or removing a click changes every expected
                    // state after it.
                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(0, true, 0),
                        $"Fail : Aaron {firstColumn} group is still in collapsed mode, even after clicking on it to expand it.");

                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.HasExpandedIconOnGroupingRow(1, false, 1),
                        $"Fail : After expanding parent node 'Aaron {firstColumn}' group, Moss {secondColumn} Group is not in expanded mode.");

                    FrameworkUnitTestAssertion.Assert(
                        gridWithDefaultGroupingAndCustomColumnHeader.IsRowVisible(1, false),
                        $"Fail : Row under first 'Aaron {firstColumn} and Moss {secondColumn}' Group is visible, even after Parent Group 'Aaron {firstColumn}' is expanded and sub group 'Moss {secondColumn}' is in collapsed mode.");

                    #endregion
                }, null, false);
            }
            finally
            {
                // Runs in the finally block whether or not the browser test passed, pairing with
                // the flow started before the try.
                FlowEngine.StartSyncFlow("115d62e9-5601-11e9-b17e-e0d55e9239a6", null);
            }
        }
    }
}
