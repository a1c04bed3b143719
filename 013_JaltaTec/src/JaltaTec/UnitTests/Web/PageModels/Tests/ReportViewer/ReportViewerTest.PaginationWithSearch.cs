/*
 * Browser tests check the report viewer's paging bar when a search term filters the rows. They
 * also check that the active page holds when the view mode changes among grid, rich text, text
 * list and layout views. One test walks the pages of a report fed by a report data source. Another
 * checks that each page keeps its own search term when the user moves between pages. Each test
 * runs its steps inside WebTestRunner.RunTest with the driver it supplies. The tests find report
 * viewers by component ID on a HomePage and put back search and header state before leaving.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Interactions.Internal;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using NUnit.Framework;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    public partial class ReportViewerTest:BaseUnitTest
    {
        /// <summary>
        /// Searches one report for "as" and then "@". It checks the paging bar, the active page and
        /// the row text in all four view modes, then resets the report header. The assertion
        /// messages record the expected row counts.
        /// </summary>
        [Test]
        public void SearchWithPaginationBarOnAllViewsTest()
        {
            // Every step runs inside the lambda, so it uses the driver that RunTest creates.
            WebTestRunner.RunTest(driver =>
            {
                // The same page ID and page name appear in PageNavigationWithSearchTest, which
                // later reaches this page by clicking it by name.
                var homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "PageHavingReportWithPaginationOnAllViews");
                // The component is fetched by its ID. It is fetched again after a header reset so
                // later calls act on the viewer the page renders after the reset.
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("129d2dac-4bf2-44f6-837b-a29ffefbfb16");
                // Grid is set explicitly so the first checks run against the grid view, whatever
                // mode the report opened in.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),"Fail : Report viewer with data view is not loaded, by default");
                // The try starts only after the viewer has been found and loaded. That way the
                // finally block always has a non-null reportViewer whose header it can reset.
                try
                {
                    // Before any search, the unfiltered report already has enough rows to need a
                    // paging bar.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPagingControlsDisplayed(2),"Fail : Pagination Bar is not displayed on data view.");
                    // The first-page Character values before searching are ")", "*" and "Sp ace".
                    // They confirm the starting row order that the search later narrows.
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Character", 1, new[] { ")", "*", "Sp ace" }, "FAil : Not getting expected values for column Character on report viewer with grid view.", 5, false);
                    // The search runs from the report header. The spinner wait that follows keeps
                    // the next assertions from reading the old, unfiltered rows.
                    reportViewer.ReportViewer.ReportHeader.SearchAndEnter("as");
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPagingControlsDisplayed(2),"Fail: Report has total 4 rows then also pagination bar is not displayed on report viewer with grid view when search for 'as' on report ");
                    // "Showing 1-3 of 4" means four rows match "as" and three show per page. The
                    // four rows therefore take two pages: rows 1–3 on page 1 and row 4 on page 2.
                    reportViewer.ReportViewer.AssertPagingText("Showing 1-3 of 4","Fail:Expected pagination text is not showing on page 1 of pagination bar after search.");
                    // These three values are the matching rows on page 1 of the filtered result,
                    // in grid order.
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Character", 1, new[] { "*", "/", "\\" },"Fail : Not getting expected values for column Character on report viewer with grid view on first page when search for 'as' on report.", 10, false);
                    // LastPage should land on page 2 of the filtered result, not the last page of
                    // the unfiltered report.
                    reportViewer.ReportViewer.NavigateGridPage(GridNavigation.LastPage);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPagingControlsDisplayed(2),"Fail: report has total 23 rows then also pagination bar is not displayed on report viewer with grid view which has 'Char Name Contains: a' runtime filter");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPageActive(2,5),"Fail: On pagination second page is not active on report viewer when search for 'as' on report on clicked on last navigation button.");
                    // Worked from the four matches with three per page, the last page holds only
                    // row 4, so the text reads "Showing 4-4 of 4".
                    reportViewer.ReportViewer.AssertPagingText("Showing 4-4 of 4","Fail:Expected pagination text is not showing on page 2 of pagination bar when navigating to last page after search.");
                    // Only "#" is left on page 2, which matches the single row the paging text
                    // reports.
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Character", 1, new[] { "#" },"Fail : Not getting expected values for column Character on report viewer with grid view on second page when search for 'as' on report.", 10, false);
                    // Switching to rich text view happens while page 2 of the search result is
                    // active. The next two checks expect that page, not page 1, to stay active
                    // after the switch.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewer);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer with rich text view is not loaded, after changing made at run time from data view.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.BlurbView.Pagination.IsPageActive(2,5),"Fail : 2nd page on pagination bar is not active on report viewer with rich text view when switching mode from data view.");
                    // Rich text view shows the row as "Hash #", so the name and the character
                    // appear on one line separated by a space.
                    reportViewer.ReportViewer.BlurbView.AssertExpectedRowValues(new []{"Hash #"},"Fail : Not getting expected values for column Character on report viewer with Richtext view on second page when search for 'as' on report and switchong view at runtime.", 10);
                    // Text list view is checked the same way: page 2 stays active and the same
                    // single row shows.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewer);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer with  text list view is not loaded, after changing made at run time from rich text view.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.TextView.Pagination.IsPageActive(2,5),"Fail : 2nd page on pagination bar is not active on report viewer with  text list view when switching mode from rich text view.");
                    reportViewer.ReportViewer.TextView.AssertExpectedRowValues(new []{"Hash #"},"Fail : Not getting expected values for column Character on report viewer with text list view on second page when search for 'as' on report and switchong view at runtime.", 10);
                    // Layout view is the last of the four modes visited with the "as" search still
                    // in effect.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewer);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer with layout based view is not loaded, after changing made at run time from text list view.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.CellView.Pagination.IsPageActive(2,5),"Fail : 2nd page on pagination bar is not active on report viewer with layout based view when switching mode from text list view.");
                    // Layout view puts the name and the character on separate lines, so the
                    // expected text holds a CRLF ("Hash\r\n#"). The rich text and text list views
                    // use a space instead.
                    reportViewer.ReportViewer.CellView.AssertExpectedRowValues(new []{"Hash\r\n#"},"Fail : Not getting expected values for column Character on report viewer with layout based view on second page when search for 'as' on report and switchong view at runtime.", 10);

                    // The "as" term is cleared first so that only the "@" term applies to the next
                    // search.
                    reportViewer.ReportViewer.ReportHeader.ClearSearch();
                    reportViewer.WaitUntilSpinnerGone();
                    // The "@" search is made while layout view is still active, so the next checks
                    // start in that view.
                    reportViewer.ReportViewer.ReportHeader.SearchAndEnter("@");
                    reportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer with layout based view is not loaded, when search for '@' on report.");
                    // Only one row matches "@", and layout view shows it over two lines, as with
                    // "Hash".
                    reportViewer.ReportViewer.CellView.AssertExpectedRowValues(new []{"At sign\r\n@"},"Fail : Not getting expected values for column Character on report viewer with layout based view when search for '@' on report.", 10);
                    // With one matching row and three rows per page, the result fits on one page,
                    // so the paging bar is expected to be hidden.
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.CellView.Pagination.IsPaginationBarDisaplyed(true),"Fail: Report has only one row then also pagination bar is displayed on report viewer with layout based view when search for '@' on report ");
                    // The grid, rich text and text list views are each checked in turn for the
                    // same single "@" row with no paging controls.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewer);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),"Fail : Report viewer with data view is not loaded, after changing made at run time from layout based view.");
                    // Grid view checks paging through HasPagingControlsDisplayed rather than
                    // through its Pagination object. Here it is negated because one row needs no
                    // paging.
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.HasPagingControlsDisplayed(2),"Fail: Report has only one row then also pagination bar is displayed on report viewer with data view when search for '@' on report ");
                    // In the grid the Character column holds the bare "@". The rich text and text
                    // list views show "At sign @".
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Character", 1, new[] { "@" },"Fail : Not getting expected values for column Character on report viewer with data view when search for '@' on report and switching view at runtime.", 10, false);
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewer);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.BlurbView.IsViewLoaded(),"Fail : Report viewer with rich text view is not loaded, after changing made at run time from data view.");
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.BlurbView.Pagination.IsPaginationBarDisaplyed(true),"Fail: Report has only one row then also pagination bar is displayed on report viewer with rich text view when search for '@' on report ");
                    reportViewer.ReportViewer.BlurbView.AssertExpectedRowValues(new []{"At sign @"},"Fail : Not getting expected values for column Character on report viewer with rich text view on when search for '@' on report and switching view at runtime.", 10);
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewer);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer with text list view is not loaded, after changing made at run time from Data view.");
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.TextView.Pagination.IsPaginationBarDisaplyed(true),"Fail: Report has only one row then also pagination bar is displayed on report viewer with text list view when search for '@' on report ");
                    reportViewer.ReportViewer.TextView.AssertExpectedRowValues(new []{"At sign @"},"Fail : Not getting expected values for column Character on report viewer with text list view when search for '@' on report and switching view at runtime.", 10);
                   
                    // Opening the configuration dialog and asserting that it shows must come
                    // before Reset, which is called on the header dialog.
                    reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(),"Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");
                    // Reset clears the "@" search. The report then returns to its full row set,
                    // which again spans more than one page.
                    reportViewer.ReportViewer.ReportHeader.Reset();
                    // The spinner wait sits on homePage because the reset reloads the report.
                    homePage.WaitUntilSpinnerGone();
                    // After the reset reloads the report, the viewer is looked up again, so the
                    // next mode change and assertions use the rendered component, not the one
                    // found before the reset.
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("129d2dac-4bf2-44f6-837b-a29ffefbfb16");
                    // Text view is chosen here, so the reset state is checked in a mode other than
                    // the grid the test started in.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.TextView.IsViewLoaded(),"Fail : After resetting report, Report viewer with text view is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.TextView.Pagination.IsPaginationBarDisaplyed(true), "Fail : After resetting report, Pagination Bar is not displayed on text view.");
                    // After the reset the paging bar shows again and page 1 is active. This shows
                    // that both the search and the page-2 position from earlier were dropped.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.TextView.Pagination.IsPageActive(1,5),"Fail: After resetting report, On pagination first page is not active on report viewer.");
                }
                finally
                {
                    // The header is reset even when an assertion fails. The search term must not
                    // carry over to other tests that use this page, and
                    // PageNavigationWithSearchTest shows that search terms persist across page
                    // visits.
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Case: Report viewer with report datasource flow on page
        /// </summary>
        [Test]
        public void ReportDataSourceFlowWithPaginationTest()
        {
            // Walks the grid pages in the order page number 2, Next, LastPage, Previous,
            // FirstPage. After each move it checks the active page and the first three Char Name
            // values.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, "a24e0b3a-814e-11e9-b1b8-e0d55e9239a6", "PageWithReportDataSourceFlow");
                // The wait for the portal spinner is given a ten-second timeout before the
                // component is looked up. The other tests call it with no argument or wait on
                // homePage's spinner.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var reportViewer = homePage.GetComponentByID<ReportViewerPart>("500bef36-bc5c-41e0-b37e-c5d144794a4e");
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),"Fail : Report viewer with data view is not loaded, by default");
                // The column headers "Char Name" and "Character" are checked before any values, so
                // a wrong column layout fails here, not at a value check.
                reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(new[] { "Char Name", "Character" }, "Fail: Not getting expected column values on report viewer when using report data source flow on report.", 5);
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPagingControlsDisplayed(2),"Fail: Pagination bar is not displayed on report viewer when using report data source flow on report.");
                // On first load page 1 is expected to be active before any navigation.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPageActive(1,5),"Fail: On pagination bar by default first page is not active on report viewer when using report data source flow on report.");
                // The values are read from "CharName" at index 0. The search test reads
                // "Character" at index 1, so the arguments differ from there.
                reportViewer.ReportViewer.GridView.AssertColumnValues("CharName", 0, new []{"Right parenthesis", "Asterisk", "Space"}, "Fail: Not getting expected values under 'Char Name' column on first page of report viewer when using report data source flow on report.", 10, true);
                // Page 2 is reached by clicking its number directly. Each later move uses the
                // First, Previous, Next and Last buttons.
                reportViewer.ReportViewer.NavigateToGridPageNumber(2);
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPageActive(2,5),"Fail: On pagination bar second page is not active when cliked on second page naumber on pagination on report viewer when using report data source flow on report.");
                // Page 2 holds the fourth to sixth rows: "Plus", "Exclamation" and "Comma".
                reportViewer.ReportViewer.GridView.AssertColumnValues("CharName", 0, new []{"Plus", "Exclamation", "Comma"}, "Fail: Not getting expected values under 'Char Name' column on second page of report viewer when using report data source flow on report.", 10, true);
                // Next from page 2 must activate page 3.
                reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPageActive(3,5),"Fail: On pagination bar third page is not active when cliked on next navigation button on pagination on report viewer when using report data source flow on report.");
                reportViewer.ReportViewer.GridView.AssertColumnValues("CharName", 0, new []{"Minus", "Full stop", "Slash"}, "Fail: Not getting expected values under 'Char Name' column on third page of report viewer when using report data source flow on report.", 10, true);
                // LastPage activates page 4, so this report has four pages of three rows. Page 4
                // holds "Colon", "Semicolon" and "Less than".
                reportViewer.ReportViewer.NavigateGridPage(GridNavigation.LastPage);
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPageActive(4,5),"Fail: On pagination bar fourth page is not active when cliked on last navigation button on pagination on report viewer when using report data source flow on report.");
                reportViewer.ReportViewer.GridView.AssertColumnValues("CharName", 0, new []{"Colon", "Semicolon", "Less than"}, "Fail: Not getting expected values under 'Char Name' column on fourth page of report viewer when using report data source flow on report.", 10, true);
                // Previous from page 4 goes back to page 3. Its expected values equal those
                // checked after the Next step, which shows a revisited page shows the same rows.
                reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Previous);
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPageActive(3,5),"Fail: On pagination bar third page is not active when cliked on Previous navigation button on pagination on report viewer when using report data source flow on report.");
                reportViewer.ReportViewer.GridView.AssertColumnValues("CharName", 0, new []{"Minus", "Full stop", "Slash"}, "Fail: Not getting expected values under 'Char Name' column on third page of report viewer when using report data source flow on report.", 10, true);
                // FirstPage ends the walk on page 1, whose expected values equal the values on
                // first load.
                reportViewer.ReportViewer.NavigateGridPage(GridNavigation.FirstPage);
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.HasPageActive(1,5),"Fail: On pagination bar First page is not active when cliked on First navigation button on pagination on report viewer when using report data source flow on report.");
                // Values are checked again after the jump back to page 1, so a wrong page reached
                // by FirstPage shows up even if the active marker is correct.
                reportViewer.ReportViewer.GridView.AssertColumnValues("CharName", 0, new []{"Right parenthesis", "Asterisk", "Space"}, "Fail: Not getting expected values under 'Char Name' column on first page of report viewer when using report data source flow on report.", 10, true);
                }
            );
        }

        /// <summary>
        /// Case: Report viewer with search to check pagination works correctly with onpage navigation when it has search value.
        /// </summary>
        [Test]
        public void PageNavigationWithSearchTest()
        {
            // Sets a different search term on the report viewers of two pages, moves back and
            // forth between them, and checks each keeps its own filtered row count. It then resets
            // both pages.
            WebTestRunner.RunTest(driver =>
            {
                // The "List" page uses the same page ID as the search test's page but a different
                // page name. It hosts its own report viewer, and the test compares it with the
                // viewer on the other page.
                var homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "List");
                homePage.WaitForPortalSpinner();
                // Both viewer variables are declared outside the try and set to null so the
                // finally block can refer to them. The finally block assigns both again before
                // using them.
                ReportViewerPart reportViewer = null;
                ReportViewerPart reportViewerOnOtherPage=null;
                try
                {
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    // Data must load before the search, so the row count after searching reflects
                    // the filter and not an empty grid.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsDataLoaded(5), "Data is not loaded on report viewer of Report Viewer folder's list page.");
                    reportViewer.ReportViewer.ReportHeader.SearchAndEnter("Calendar View");
                    reportViewer.WaitUntilSpinnerGone();
                    // C# evaluates the arguments left to right. So the interpolated message calls
                    // GetDataRowsCount after the five-second wait returns, on every call, even
                    // when the count matches.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected rows count on reportviewer after searching for 'Calendar View'. expected '1' but getting '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // Leaving "List" with the "Calendar View" term still set is what lets the
                    // later return to this page check whether that term was kept.
                    homePage.TopBar.NavigationBar.ClickOnPage("PageHavingReportWithPaginationOnAllViews");
                    homePage.WaitUntilSpinnerGone();
                    reportViewerOnOtherPage = homePage.GetComponentByID<ReportViewerPart>("129d2dac-4bf2-44f6-837b-a29ffefbfb16");
                    reportViewerOnOtherPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerOnOtherPage.ReportViewer.IsDataLoaded(5), "Data is not loaded on report viewer of PageHavingReportWithPaginationOnAllViews.");
                    // With no search set, this viewer's grid shows three rows, which is one page's
                    // worth in the search test.
                    FrameworkUnitTestAssertion.Assert(reportViewerOnOtherPage.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected rows count on reportviewer of PageHavingReportWithPaginationOnAllViews. expected '3' but getting '{reportViewerOnOtherPage.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // Searching "sp" on this page narrows its grid to one row and leaves the
                    // "List" viewer's "Calendar View" term untouched.
                    reportViewerOnOtherPage.ReportViewer.ReportHeader.SearchAndEnter("sp");
                    reportViewerOnOtherPage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerOnOtherPage.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected rows count on reportviewer of PageHavingReportWithPaginationOnAllViews after searching for 'sp'. expected '1' but getting '{reportViewerOnOtherPage.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // The wait that follows the page click is called on the viewer from the page
                    // being left.
                    homePage.TopBar.NavigationBar.ClickOnPage("List");
                    reportViewerOnOtherPage.WaitUntilSpinnerGone();
                    // Each page visit means the viewer must be looked up again, and Grid set
                    // again, before its rows are counted.
                    reportViewer= homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // One row here means the "Calendar View" term survived the round trip and was
                    // not replaced by the "sp" term from the other page.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected rows count on reportviewer when navigating back to 'List' page and search textbox has value as 'Calendar View'. expected '1' but getting '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // Changing the List term to "ReportListenerTest" (two rows) sets up a second
                    // round trip with different terms on each page.
                    reportViewer.ReportViewer.ReportHeader.SearchAndEnter("ReportListenerTest");
                    reportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected rows count on reportviewer of list page after searching for 'ReportListenerTest'. expected '2' but getting '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
                    homePage.TopBar.NavigationBar.ClickOnPage("PageHavingReportWithPaginationOnAllViews");
                    homePage.WaitUntilSpinnerGone();
                    reportViewerOnOtherPage=homePage.GetComponentByID<ReportViewerPart>("129d2dac-4bf2-44f6-837b-a29ffefbfb16");
                    reportViewerOnOtherPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerOnOtherPage.ReportViewer.IsDataLoaded(5), "Data is not loaded on report viewer of PageHavingReportWithPaginationOnAllViews.");
                    // One row again means the other page kept "sp" while the List page's term
                    // changed.
                    FrameworkUnitTestAssertion.Assert(reportViewerOnOtherPage.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected rows count on reportviewer when navigating back to 'PageHavingReportWithPaginationOnAllViews' page and search textbox has value as 'sp'. expected '1' but getting '{reportViewerOnOtherPage.ReportViewer.GridView.GetDataRowsCount()}'.");
                    //To reset search field value for further test cases.
                    reportViewerOnOtherPage.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    // The wait lets the reset finish reloading the report before the component is
                    // looked up again.
                    reportViewerOnOtherPage.WaitUntilSpinnerGone();
                    reportViewerOnOtherPage= homePage.GetComponentByID<ReportViewerPart>("129d2dac-4bf2-44f6-837b-a29ffefbfb16");
                    reportViewerOnOtherPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Three rows after the reset match the unfiltered count from the first visit
                    // to this page.
                    FrameworkUnitTestAssertion.Assert(reportViewerOnOtherPage.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail:After reset, not getting expected rows count on reportviewer of PageHavingReportWithPaginationOnAllViews. expected '3' but getting '{reportViewerOnOtherPage.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // Going back to "List" after resetting only the other page checks that the
                    // reset did not clear the List page's "ReportListenerTest" term.
                    homePage.TopBar.NavigationBar.ClickOnPage("List");
                    reportViewerOnOtherPage.WaitUntilSpinnerGone();
                    reportViewer= homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Two rows means the List search stayed in effect after the other page was
                    // reset.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Not getting expected rows count on reportviewer when navigating back to 'List' page and search textbox has value as 'ReportListenerTest'. expected '2' but getting '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
                    //To reset search field value for further test case.
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // After the reset, the wait comes before the component is looked up again, for
                    // the same reason as on the other page.
                    reportViewer.WaitUntilSpinnerGone();
                    reportViewer= homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Once the search is cleared, the List grid should show more than the two
                    // "ReportListenerTest" matches.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.GetDataRowsCount()>2, $"Fail:After reset, not getting expected rows count on reportviewer of PageHavingReportWithPaginationOnAllViews. expected more then 2 rows but getting '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
                }
                finally
                {
                    // The finally block builds a new HomePage and does not reuse the current page
                    // object, so cleanup starts from the List page wherever a failure stopped the
                    // test.
                    homePage= new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "List");
                    homePage.WaitUntilSpinnerGone();
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The List search is reset first. Then the test moves to the other page and
                    // resets it too, since each page keeps its own search term.
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    homePage.TopBar.NavigationBar.ClickOnPage("PageHavingReportWithPaginationOnAllViews");
                    homePage.WaitUntilSpinnerGone();
                    reportViewerOnOtherPage=homePage.GetComponentByID<ReportViewerPart>("129d2dac-4bf2-44f6-837b-a29ffefbfb16");
                    reportViewerOnOtherPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The second page's search term ("sp" if the test stopped before its reset) is
                    // cleared last, so both pages are left unfiltered for the search test that
                    // uses them.
                    reportViewerOnOtherPage.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
