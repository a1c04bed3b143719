/*
 * Three browser tests of the report viewer's grid view, each run through WebTestRunner.RunTest,
 * which passes a driver into the lambda that holds the test body. Every test opens a named page in
 * the grid view folder with HomePage, waits for the portal spinner, finds a ReportViewerPart by
 * its component id, puts it in grid mode, and asserts that the part and its grid view are loaded
 * before anything else runs. After that, one test filters a column and then groups on another, one
 * right-clicks a row on two components and checks their action lists, and one filters a single
 * column by a series of punctuation characters. The two filtering tests put their filter and
 * grouping steps in try/finally, so the report header reset runs whether or not an assertion
 * throws.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Checks that grouping works on a grid that is already filtered. It filters "Is Married"
        /// to the text of false, checks the row values and the header, and confirms there is no
        /// grouping yet. Then it groups by "Age" and checks the group rows. The order matters
        /// because the point of the test is grouping applied on top of a live column filter.
        /// </summary>
        [Test]
        public void GroupingAfterColumnFilteringTest()
        {
            // PageName
            string pageName = "ReportViewerWithCustomDataType";

            // Find ComponentID
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";

            // The lambda receives its driver from WebTestRunner.RunTest, and every page model
            // below is built on that one driver, so all steps act on the same browser.
            WebTestRunner.RunTest((driver) =>
                {
                    // Builds the page model for pageName inside the grid view folder; the
                    // component lookup below searches this page.
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    // Waits up to five seconds for the portal spinner before the page is searched
                    // for the component.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The component id above ties the test to one report viewer on this page; if
                    // that component is replaced on the page, componentId has to change with it.
                    ReportViewerPart reportViewerPart =
                        homePage.GetComponentByID<ReportViewerPart>(componentId);
                    // Grid mode is set through the property before the load assertions, so those
                    // assertions check the grid view and not another view mode.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Both load checks sit before the try block, so if either fails the test stops
                    // without reaching CheckReportHeaderDialogAndReset in finally.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        $"Report View not loaded with Grid View");

                    // Everything from the first filter onward is inside try, so the header reset
                    // in finally runs even when an assertion throws partway through.
                    try
                    {
                        // The filtered column is given both by name and by position. The name goes
                        // to Search and HasColumnFiltering, and the name together with index 4
                        // goes to ColumnHasExpectedValuesWithWait.
                        string columnName_ByGrouping1 = "Is Married";
                        int columntIndex_ByGrouping1 = 4;
                        // This is the column grouped on later, once the filter on the first column
                        // is in place.
                        string columnName_2 = "Age";

                        // Precondition: the grid must start with no filter. Otherwise, the values
                        // checked after filtering could come from an earlier filter instead of the
                        // one applied here.
                        FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                            $"Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");
                        // Opens the grid filter from the report header and searches Is Married.
                        // $"{false}" formats the boolean, so the search text is "False", the
                        // capitalized form produced by bool.ToString.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .Search($"{false}", columnName_ByGrouping1);
                        // First check on the header: right after the search, and before any row
                        // values are read, the column must report a filter whose text is "False".
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName_ByGrouping1, $"{false}"),
                            $"Fail: RVSP : After filtering, it is expected that column '{columnName_ByGrouping1}' does have filter applied, but here it does not. As header cell filter icon is still invisible");

                        // Three copies of "False", the text the filtered Is Married column is
                        // expected to show.
                        string[] expectedValues = {$"{false}", $"{false}", $"{false}"};

                        // Compares the column's values at name "Is Married" and index 4 with
                        // expectedValues. The named arguments verifyEquals: false and
                        // retryOnMismatch: true are passed as they stand, and the call must return
                        // true for the test to continue.
                        FrameworkUnitTestAssertion.Assert(
                            reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(
                                columnName_ByGrouping1, columntIndex_ByGrouping1, expectedValues, verifyEquals: false, retryOnMismatch:true), 
                            $"Fail : RVSP : After filter is applied to '{columnName_ByGrouping1}' column, It's values are not matching with expected values");

                        // Checks the header filter text a second time, after the row values have
                        // been read, so the filter is still reported once the rows have been
                        // compared.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(
                                columnName_ByGrouping1, $"{false}"),
                            $"Fail : RVSP : After filter is applied to '{columnName_ByGrouping1}' column, filtering text has to be shown in column header cell but it is not shown.");

                        // No grouping may exist before AddGrouping below, so any group rows found
                        // at the end can only come from grouping on Age.
                        FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyGroupingRowPresent(),
                            $"Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part after filtering is applied on '{columnName_ByGrouping1}' column");

                        // Groups by Age while the Is Married filter is still applied; no step
                        // between the filter and this call clears it.
                        reportViewerPart.ReportViewer.GridView.AddGrouping(columnName_2);

                        // Reopens the grid filter from the header and asserts that Age is listed
                        // with grouping set to true. This confirms the grouping through the header
                        // dialog, separately from the group rows checked next.
                        FrameworkUnitTestAssertion.Assert(
                            reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping(columnName_2, true),
                            $"Fail : RVSP :After Column filtering and then Grouping, Grouping for '{columnName_2}' column has to be visible, But it is invisible here");

                        string[] groupingExpectedValues = { "22", "25", "27" };
                        // Group rows expected after grouping by Age, built for the ages "22" and
                        // "25" and passed as an array to HasGroupingRowsPresentInHierarchical.
                        var groupingRow = new List<GroupRow>();
                        groupingRow.Add(new GroupRow("22"));
                        groupingRow.Add(new GroupRow("25"));

                        // Last check of the test: the grid must show these group rows in its
                        // hierarchy while the Is Married filter is still active.
                        FrameworkUnitTestAssertion.Assert(
                                            reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(groupingRow.ToArray()),
                                                                                    $"Fail : RVSP : After Column filtering and then grouping on '{columnName_2}' column, Grouping rows data not matching with expected values");

                    }
                    finally
                    {
                        // Called whether the try block finished or threw, so the report header is
                        // reset after the filter on Is Married and the grouping on Age set above.
                        reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }
                }
            );
        }

        /// <summary>
        /// Checks the action list shown when a grid row is right-clicked, on two report viewers of
        /// the same page. The first viewer must list six actions and the second three, each with
        /// the exact names given. Both parts are found on the one HomePage built at the start, so
        /// the page is opened only once.
        /// </summary>
        [Test]
        public void FilterActionsTest()
        {
            // PageName
            string pageName = "ActionCategoryFilterPage";

            // The whole body runs inside the lambda on the driver supplied by
            // WebTestRunner.RunTest.
            WebTestRunner.RunTest((driver) =>
                {
                    // Opens ActionCategoryFilterPage. The spinner wait here uses the overload with
                    // no argument, not the five-second wait used by the other two tests.
                    HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homePage.WaitForPortalSpinner();
                    // Find ComponentID
                    string componentId = "d0c6fdd1-0c24-4850-a831-3ec6a17fa06e";
                    // SetMode returns the ReportViewerPart, so finding the component and switching
                    // it to grid mode happen in one expression.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId)
                        .SetMode(ReportViewMode.Grid);
                    // Waits for the viewer's spinner after the mode switch, so the load checks
                    // below run after it is gone.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // Both load messages use pageName, since both components checked by this test
                    // sit on that page.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        $"Report View not loaded with Grid View");

                    // Right-clicks the row identified by the string "0", which the next lines
                    // expect to open the row's action menu.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnRow("0");
                    // A new ContextMenu is built on the driver after the click, so it is read only
                    // after the menu has been opened.
                    var contextMenu = new ContextMenu(driver);
                    // Waits for the menu with direction: 5 before anything reads it, because the
                    // count and names below need the menu to be visible.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(direction: 5),
                        $"Fail: Action list menu does not visible after clicked on row.");
                    // The count is checked before the names, so a menu with more or fewer than six
                    // actions fails here with its own message before any name is compared.
                    FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 6,
                        $"Fail: Action list menu does not contain expected actions.");
                    // The six action names expected for the first component.
                    var expectedAction = new string[]
                    {
                        "Delete", "Edit", "Add", "Dependencies", "Import/Export", "Manage"
                    };
                    // Compares the menu's actions with the six names. Because the count was
                    // already checked, a wrong name reaches this assertion rather than the count
                    // check.
                    contextMenu.AssertExpectedActions(expectedAction,
                        $"Fail: Action list menu does not contain expected actions .");


                    // Find ComponentID
                    componentId = "2ed4a90f-c809-4a3c-bbc4-315d9846c7be";
                    // The same HomePage is reused. The second component is looked up on the
                    // already open page by its own id, and switched to grid mode the same way as
                    // the first.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId)
                        .SetMode(ReportViewMode.Grid);
                    // Same spinner wait as for the first component, before its load checks.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        $"Report View not loaded with Grid View");

                    // Right-clicks row "0" again, this time in the second component's grid.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnRow("0");
                    // The menu object is rebuilt after the second click, because the earlier one
                    // was created for the first component's menu.
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(direction: 5),
                        $"Fail: Action list menu does not visible after clicked on row.");
                    // The second component must offer exactly three actions, so the count is
                    // compared with 3.
                    FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 3,
                        $"Fail: Length of actions does not match with expected value.");
                    // All three names also appear in the six-name list above. Delete, Add and
                    // Dependencies are the names from that list that are not expected here.
                    expectedAction = new string[]
                    {
                        "Edit", "Import/Export", "Manage"
                    };
                    // Same name check as for the first component, now against the three-name list.
                    contextMenu.AssertExpectedActions(expectedAction,
                        $"Fail: Action list actionMenu does not contain expected actions .");
                }
            );
        }

        /// <summary>
        /// Filters the Character column by one punctuation character at a time. After each filter
        /// it checks the first column's values and the filter text in the header. It then filters
        /// by a single space, removes the filter, and expects 33 data rows. After every step the
        /// column is expected to show only the newest character, so each filter is treated as
        /// replacing the one before it.
        /// </summary>
        [Test]
        public void ColumnFilteringWithSpecialCharactersTest()
        {
            // The body runs inside the lambda on the driver passed in by WebTestRunner.RunTest.
            WebTestRunner.RunTest((driver) =>
                    {
                        // Find Home Page "Page Containing Report With SpecialCharacters"
                        HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "PageContainingReportWithSpecialCharacters");
                        // Waits up to five seconds for the portal spinner on the page opened
                        // above.
                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                        // Find ComponentID
                        string componentId = "74d6ddaa-e54c-4f18-aa5a-c5680681212e";
                        // Finds the report viewer by the component id above; like the first test,
                        // grid mode is then set through the property.
                        ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                        reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                        // The load checks sit outside try, so a page that fails to load ends the
                        // test before the reset in finally.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                            "Report viewer with 'PageContainingReportWithSpecialCharacters' is not loaded");

                        // The grid view must be loaded before the filter checks, because every
                        // step below acts on it.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                            "Report viewer with 'PageContainingReportWithSpecialCharacters' not loaded with Grid View as default.");
                        // Wraps all filtering so CheckReportHeaderDialogAndReset runs even if a
                        // step in the middle of the character list fails.
                        try
                        {
                            // Precondition: no filter may be present yet, so the first step's
                            // result comes only from filtering by "!".
                            FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                                $"Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");
                            // Before any filtering, the header's grid filter must report Character
                            // as filterable, since every step below filters that column.
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                                                                  .IsColumnFilterable("Character", true),
                                $"Fail: RVSP : It is expected that column 'Character' has filtering option enabled, but here it is disabled.");
                            // One column name is held in a variable and used by every step below.
                            var columnName = "Character";

                            // First of the character steps. Each step has three parts:
                            // DoColumnFiltering with the character; AssertColumnValues on position
                            // 0 expecting a one-element array with that character; and
                            // HasColumnFiltering checking that the header shows the same text.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "!");
                            // AssertColumnValues takes its own failure message and is called as a
                            // statement. HasColumnFiltering, by contrast, returns a result that
                            // goes through FrameworkUnitTestAssertion.Assert.
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] {"!"},
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '!' not getting expected values.");
                            // The header must show "!" as the filter text after this step.
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "!"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '!'");

                            // "\"" is the C# escape for one double-quote character, so both the
                            // filter value and the expected value are that single character.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "\"");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "\"" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value 'Double Quote (\")' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "\""),
                                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as 'Double Quote (\")'");

                            // Hash sign step, same three parts as above.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "#");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "#" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '#' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "#"),
                                                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '#'");

                            // The filter value "$" is an ordinary literal, so the dollar sign is
                            // passed as plain text; only the messages, which start with $", are
                            // interpolated.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "$");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "$" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '$' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "$"),
                                                                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '$'");

                            // Percent sign step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "%");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "%" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '%' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "%"),
                                                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '%'");

                            // Ampersand step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "&"); 
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "&" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '&' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "&"),
                                                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '&'");

                            // The single quote needs no escape inside a double-quoted C# literal,
                            // so "'" is one apostrophe.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "'");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "'" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '(Single Quote) not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "'"),
                                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '(Single Quote) " +
                                                $" ");

                            // Opening and closing parentheses are tested as separate steps,
                            // opening first.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "(");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "(" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '(' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "("),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as (" +
                                $" ");

                            // Closing parenthesis step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, ")");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { ")" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '(' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, ")"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as )" +
                                $" ");

                            // Asterisk step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "*");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "*" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '*' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "*"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '*'" +
                                $" ");

                            // Plus sign step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "+");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "+" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '+' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "+"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '+'" +
                                $" ");

                            // Comma step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, ",");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "," },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value ',' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, ","),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as ','" +
                                $" ");

                            // Hyphen step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "-");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "-" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '-' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "-"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '-'" +
                                $" ");

                            // Period step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, ".");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "." },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '.' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "."),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '.'" +
                                $" ");

                            // Slash step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "/");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "/" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '/' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "/"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '/'" +
                                $" ");

                            // Colon step, followed by the semicolon.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, ":");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { ":" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value ':' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, ":"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as ':'" +
                                $" ");

                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, ";");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { ";" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value ';' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, ";"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as ';'" +
                                $" ");

                            // Less-than, equals and greater-than are tested one after another.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "<");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "<" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '<' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "<"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '<'" +
                                $" ");

                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "=");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "=" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '=' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "="),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '='" +
                                $" ");

                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, ">");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { ">" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '>' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, ">"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '>'" +
                                $" ");

                            // Question mark step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "?");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "?" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '?' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "?"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '?'" +
                                $" ");

                            // At sign step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "@");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "@" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '@' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "@"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '@'" +
                                $" ");

                            // Square brackets are tested around the backslash: opening bracket,
                            // then backslash, then closing bracket.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "[");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "[" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '[' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "["),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '['" +
                                $" ");

                            // @"\" is a verbatim literal, so the backslash is not an escape and
                            // the value is a single backslash character.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, @"\");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { @"\" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '\' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, @"\"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '\'" +
                                $" ");

                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "]");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "]" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value ']' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "]"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as ']'" +
                                $" ");

                            // Caret step, then underscore.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "^");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "^" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '^' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "^"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '^'" +
                                $" ");

                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "_");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "_" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '_' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "_"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '_'" +
                                $" ");

                            // Backtick step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "`");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "`" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value ` not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "`"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as `" +
                                $" ");

                            // The filter value "{" is a plain literal holding one brace. In the
                            // interpolated messages, {{ is written so that a single brace is
                            // printed.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "{");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "{" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value {{ not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "{"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as {{" +
                                $" ");

                            // Vertical bar step.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "|");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "|" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '|' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "|"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '|'" +
                                $" ");

                            // Tilde step, placed before the closing brace.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "~");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "~" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value '~' not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "~"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as '~'" +
                                $" ");

                            // Closing brace step. As with the opening brace, the messages write }}
                            // to print a single brace.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "}");
                            reportViewerPart.ReportViewer.GridView
                                .AssertColumnValues(columnName, 0, new string[] { "}" },
                                    $"Fail : RVSP : After filtering '{columnName}' column by value }} not getting expected values.");
                            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnFiltering(columnName, "}"),
                                $"Fail : RVSP : After filter is applied to '{columnName}' column, filtering text is not matched, expected filtering text as }}" +
                                $" ");

                            // Filters by a single space. The expected first value is "Sp ace", not
                            // the space itself, and this step is not followed by a
                            // HasColumnFiltering check.
                            reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, " ");
                            reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, 0, new string[] { "Sp ace" },
                                $"Fail : RVSP : After filtering '{columnName}' column by value 'Space' not getting expected values.");

                            // Removes the column filter left by the space step.
                            reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering();
                            // The row count must return to 33 within five seconds, so 33 is the
                            // number of data rows this report shows with no filter on Character.
                            FrameworkUnitTestAssertion.Assert(
                                reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(expectedCount: 33,
                                    wait: TimeSpan.FromSeconds(5)),
                                $"Fail: RVSP : After column filtering is removed from '{columnName}' column, expected total row count as '33' not matching");
                        }
                        finally
                        {
                            // Runs after the last step or after any failed one, resetting the
                            // report header used by the filtering above.
                            reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        }
                    }
                );
        }
        
    }
}
