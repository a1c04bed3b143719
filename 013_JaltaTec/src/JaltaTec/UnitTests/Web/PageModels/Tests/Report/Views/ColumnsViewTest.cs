/*
 * Runs browser tests against a report viewer's columns view. Each test opens a page from one
 * folder through HomePage, finds report viewer parts by component ID and sets the view mode they
 * start in. It then clicks, searches, regroups, sorts, filters or drags items, and asserts column
 * titles, item counts and item order. Every test body is a lambda passed to WebTestRunner.RunTest,
 * which supplies the driver. Three of the tests put their search, group, sort or filter steps
 * inside try/finally so CheckReportHeaderDialogAndReset is always called. The expected counts and
 * orders depend on the data behind the folder's pages, so changing that data means changing these
 * numbers.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Action;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Files the fixture under the three category names given to FrameworkUnitTestCategory. The
    /// class declares no field besides the folder constant, so its six tests share only that folder
    /// and the pages in it.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    public class ColumnsViewTest : BaseUnitTest
    {
        /// <summary>
        /// Folder ID passed, together with a page name, to every HomePage constructor below. Each
        /// test picks its page by name inside this one folder, so moving the pages to another
        /// folder means changing only this value.
        /// </summary>
        private const string FOLDERID = "daa84f63-22da-11e9-b15f-e0d55e9239a6";

        /// <summary>
        /// Covers two viewers on one page. The first is checked for its column title, item count,
        /// subheading, heading navigation, action menu and unstacked layout. The second is checked
        /// for its pagination bar, which must show on the grid view and stay hidden on the columns
        /// view after a runtime switch in either direction.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest passes the lambda a driver. Every page model below is built from that
            // driver, either directly or through homePage.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "BasicTestPage");
                // Waits up to five seconds for the portal spinner before any component is looked
                // up by ID.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The same component ID is used again by the next four tests to find the viewer on
                // their own pages.
                ReportViewerPart reportViewerWithDefaulColumnView = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                // Setting ReportViewMode gives the page model the mode this viewer starts in.
                // Changes made while the page is open go through
                // CommonReportViewTest.SwitchViewMode instead, as at the end of this test.
                reportViewerWithDefaulColumnView.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                ReportViewerPart reportViewerWithPagination = homePage.GetComponentByID<ReportViewerPart>("e979e662-aa5a-4a42-a3e8-7e0419e90a17");
                reportViewerWithPagination.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                // The viewer must report its columns view as loaded before anything else is read
                // from that view.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.IsViewLoaded(),
                    "Fail: Report viewer is not loaded with default Column view.");
                // Opens the configuration dialog so the view mode button can be checked. The
                // second click on the icon, right after, comes before the column checks that
                // follow.
                reportViewerWithDefaulColumnView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithDefaulColumnView.ReportViewer.ReportHeader.IsViewModeButtonEnabled(ReportViewMode.Columns),
                    "Fail: Column View mode button is not highlighted or enabled on configuration dialog, when report loaded with default columns view.");
                reportViewerWithDefaulColumnView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // SYSTEM must be the only column title. The count below expects 11 items in it,
                // the same unfiltered total that SearchTest and RunTimeFilteringTest use as their
                // baseline.
                reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.AssertAllColumnTitles(new string[] { "SYSTEM" }, "Fail: Not getting expected column on reportViewerWithDefaulColumnView");
                // The count is read once into a local so the assertion and its message both use
                // the same value.
                int itemCountInSystem = reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM");
                FrameworkUnitTestAssertion.Assert(
                    itemCountInSystem == 11,
                    $"Fail: Not getting expected number of entities inside 'SYSTEM' column of reportViewerWithDefaulColumnView, Expected '11' but Getting '{itemCountInSystem}' ");
                // Items are addressed by column title plus item heading, the same pair taken by
                // the click, action-icon and scroll helpers below. The subheading of 'Simple
                // Account Report' must be exactly 'Report'.
                string subHeading = reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.GetSubHeading("SYSTEM", "Simple Account Report");
                FrameworkUnitTestAssertion.Assert(subHeading == "Report", "Fail: Subheading for 'Simple Account Report' heading is not matching, Expected 'Report', Getting '" + subHeading + "'");
                // Clicking the heading of a flow item opens that flow. The ten-second spinner wait
                // gives the designer time to load before the page model for it is built.
                reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.ClickOnColumnItemHeading("SYSTEM", "Simple Test Flow");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // FlowDesignerPage is built with the flow's name, which matches the clicked
                // heading. Closing its header returns to the page so the next column actions can
                // run.
                FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, "Simple Test Flow");
                flowDesignerPage.Header.ClickOnCloseIcon();
                // Opens the action menu of the ImageFlow item. ContextMenu is then built from the
                // driver and waits up to five seconds for the menu to show.
                reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.ClickOnActionIconOfItem("SYSTEM", "ImageFlow");
                ContextMenu actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(
                    actionMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not opening after clicking on action icon of 'ImageFlow' entity");
                FrameworkUnitTestAssertion.Assert(
                    actionMenu.HasActionPresent("Delete Flow", 5),
                    "Fail : Delete Flow action is not present on action menu which opens after clicking on action icon of 'ImageFlow' entity ");
                // Scrolling the columns view to another item must dismiss the open menu. The check
                // allows five seconds for the menu to go away.
                reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.ScrollToColumnItem("SYSTEM", "SimpleTextboxRule");
                FrameworkUnitTestAssertion.Assert(
                   actionMenu.IsActionMenuNotDisplayed(5),
                   "Fail: Action menu is open even after scrolling the page.");
                // The menu is opened a second time because the scroll closed it. A new ContextMenu
                // is created for it instead of reusing the earlier instance, whose menu was
                // dismissed.
                reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.ClickOnActionIconOfItem("SYSTEM", "ImageFlow");
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(
                    actionMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not opening after clicking on action icon of 'ImageFlow' entity");
                FrameworkUnitTestAssertion.Assert(
                    actionMenu.HasActionPresent("Delete Flow", 5),
                    "Fail : Delete Flow action is not present on action menu which opens after clicking on action icon of 'ImageFlow' entity ");
                // Choosing Delete Flow must bring up the 'Confirm Delete' dialog. The test calls
                // Close on that dialog and makes no confirming step.
                actionMenu.ClickOnAction("Delete Flow");
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Confirm Delete", isDialog: true);
                propertyGridDialog.Close();
                // This page's report must not stack its columns. ColumnStackTest checks the
                // opposite case on a page with stacking turned on.
                FrameworkUnitTestAssertion.Assert(
                    !reportViewerWithDefaulColumnView.ReportViewer.ColumnsView.HasColumnStack(),
                    "Fail: 'Is Stack' property of report is marked as false then also column of reportViewerWithDefaulColumnView gets stack.");
                // The second viewer has to load in columns view and, in that mode, must show no
                // pagination bar.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithPagination.ReportViewer.ColumnsView.IsViewLoaded(), 
                    "Fail: reportViewerWithPagination is not loaded with default Column view.");
                FrameworkUnitTestAssertion.Assert(
                    !reportViewerWithPagination.ReportViewer.ColumnsView.Pagination.IsPaginationBarLoaded(), 
                    "Fail: Pagination bar is loaded on columns view of reportViewerWithPagination, expected not to load.");
                // After a runtime switch to grid, the pagination bar must appear. Switching back
                // to columns must hide it again, so the bar follows the current mode and not the
                // mode the viewer loaded in.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithPagination);
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithPagination.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: reportViewerWithPagination is not loaded with data view on, after changing mode at runtime from columns to data view.");
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithPagination.ReportViewer.GridView.Pagination.IsPaginationBarLoaded(),
                    "Fail: Pagination bar is not loaded on grid view of reportViewerWithPagination.");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportViewerWithPagination);
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithPagination.ReportViewer.ColumnsView.IsViewLoaded(), 
                    "Fail: reportViewerWithPagination is not loaded with columns view on, after changing mode at runtime from data to columns view.");
                FrameworkUnitTestAssertion.Assert(
                    !reportViewerWithPagination.ReportViewer.ColumnsView.Pagination.IsPaginationBarLoaded(), 
                    "Fail: Pagination bar is loaded on columns view of reportViewerWithPagination, expected not to load,after changing mode at runtime from columns to data view.");
            });
        }

        /// <summary>
        /// Starts a report in grid view, switches it to columns at runtime, and checks that the
        /// default group (State) and default sort (Name ASC) shape the columns. It then changes the
        /// group and each sort option in turn. Every check is wrapped in a search and a clear, to
        /// show that searching neither loses the chosen group or sort nor leaves items filtered
        /// out.
        /// </summary>
        [Test]
        public void SortingAndGroupingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "PageWithDeaultSortingAndGrouping");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithDefaulSortingGrouping = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                // This viewer starts in grid view, so the first switch to columns below happens at
                // runtime.
                reportViewerWithDefaulSortingGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithDefaulSortingGrouping.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report viewer is not loaded with default grid view.");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportViewerWithDefaulSortingGrouping);
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.IsViewLoaded(), 
                    "Fail: reportViewer as Columns view is not loaded , after Changing mode at runtime. ");
                // Every step from here changes the header's search, group or sort, so the finally
                // block can reset the report even if an assertion throws partway through.
                try
                {
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(
                       reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.IsGroupOptionDisplayed(),
                       "Fail: Group option is not displayed under Configure Box of reportViewer");
                    // The interpolated message is built before Assert runs, so
                    // GetSelectedGroupByField is called a second time on every pass, not only when
                    // the check fails.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() == "State",
                        "Given group is not shown under group option of configuration dialog, Selected 'State', but Getting '" + reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() + "'. ");
                    // Searching 'imageFlow' must leave one item, in the column whose title is the
                    // empty string; that empty title is how the test addresses the State group for
                    // items with no value. The spinner wait lets the filtered result load before
                    // anything is counted.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SearchAndEnter("imageFlow");
                    reportViewerWithDefaulSortingGrouping.WaitUntilSpinnerGone();
                    // As with every interpolated message here, the GetTotalItemsInColumn call
                    // inside it runs right after MatchTotalItemsInColumn, so the count shown on
                    // failure is a second reading.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.MatchTotalItemsInColumn(string.Empty, 1),
                        $"Fail: Not getting expected number of entities under null state group after searching by 'imageFlow' value , Expected '1' but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn(string.Empty)}'.");
                    // Clearing the search must restore every item: 10 in the empty-title group
                    // plus 1 in INVALID, 11 in total, spread over exactly 2 columns.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerWithDefaulSortingGrouping.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                       reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.MatchTotalColumnsWithWait(2),
                       $"Fail: After removing search value, not getting expected number of groups/column, Expected '2', but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.TotalColumns}'");
                    // AssertAllColumnTitles takes the titles in order, so the empty-title group
                    // must come before INVALID.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.AssertAllColumnTitles(new string[] { string.Empty, "INVALID" }, "Fail: Not getting expected Group/column on reportViewer");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.MatchTotalItemsInColumn(string.Empty, 10),
                        $"Fail: Not getting expected number of entities under null state group, Expected '10' but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn(string.Empty)}'.");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.MatchTotalItemsInColumn("INVALID", 1),
                        $"Fail: Not getting expected number of entities under Invalid state group, Expected '1' but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn("INVALID")}'.");
                    // The group is read again after the search and clear, to show that searching
                    // leaves the grouping unchanged.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() == "State",
                        "After removing searched value, selected default group is not shown under group option of configuration dialog, Selected 'State', but Getting '" + reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() + "'. ");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Opens the group combo's drop-down. IsLayerDisplayed checks that its list is
                    // showing before a field is picked from it.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.IsLayerDisplayed(),
                        "Fail: combo list is not displayed, after clicking on arrow icon of group option combo box.");
                    // Grouping by 'Entity Type Short Name' gives one column per entity type
                    // instead of the two State groups.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SelectGroupByField("Entity Type Short Name");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() == "Entity Type Short Name",
                        "Selected group is not shown under group option of configuration dialog, Selected 'Entity Type Short Name', but Getting '" + reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() + "'. ");
                    // With this grouping, 'pagi' must leave one item, in REPORT.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SearchAndEnter("pagi");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.MatchTotalItemsInColumn("REPORT", 1),
                        $"Fail: Not getting expected number of entities under 'REPORT' group after searching by 'pagi' value , Expected '1' but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn("REPORT")}'.");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerWithDefaulSortingGrouping.ReportViewer.WaitUntilSpinnerGone();
                    // After clearing, there must be 4 columns, REPORT must hold 3 items, and FORM
                    // must hold the three forms in the order listed.
                    FrameworkUnitTestAssertion.Assert(
                      reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.MatchTotalColumnsWithWait(4),
                      $"Fail: After selecting 'Entity Type Short Name' as group, not getting expected number of groups/column, Expected '4', but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.TotalColumns}'");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.MatchTotalItemsInColumn("REPORT", 3),
                        $"Fail: Not getting expected number of entities under null REPORT group/column, Expected '3' but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn("REPORT")}'.");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                        "FORM",
                        new string[3] { "Textbox Form", "Advanced Masked Form", "Image Form" },
                        "Fail: Not getting expected entities under FORM group/column of report viewer.");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() == "Entity Type Short Name",
                        "After removing searched value, selected group is not shown under group option of configuration dialog, Selected 'Entity Type Short Name', but Getting '" + reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.GetSelectedGroupByField() + "'. ");
                    // Opens the dialog again to read the sort combo. Its default text must be
                    // 'Name ASC', and the column order checked below follows from it.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.IsSortingOptionDisplayed(),
                        "Fail: Sort option is not displayed under Configure Box of reportViewer");
                    string selectedSortby = reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text;
                    FrameworkUnitTestAssertion.Assert(
                        selectedSortby == "Name ASC",
                        "Given sort is not shown under sort option of configuration dialog, Selected 'Name ASC', but Getting '" + selectedSortby + "'. ");
                    // Under the entity-type grouping, 'imageFlow' must now fall in the FLOW column
                    // instead of the empty State group.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SearchAndEnter("imageFlow");
                    reportViewerWithDefaulSortingGrouping.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn("FLOW") == 1,
                        $"Fail: Not getting expected number of entities under 'FLOW' group after searching by 'imageFlow' value , Expected '1' but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn("FLOW")}'.");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerWithDefaulSortingGrouping.WaitUntilSpinnerGone();
                    // Name ASC orders the columns alphabetically: FLOW, FORM, REPORT, RULE.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.AssertAllColumnTitles(
                        new string[4] { "FLOW", "FORM", "REPORT", "RULE" },
                        "Fail: Groups/columns are not sorted according to given sort option i.e. Name ASC. ");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text == "Name ASC",
                        "After removing searched value, selected default sort is not shown under sorting option of configuration dialog, Selected 'Name ASC', but Getting '" +
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text +
                        "'. ");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Opens the sort combo's list. The option is then picked with
                    // SelectGroupByField, passing the sort text, and SortingOption.Text is read
                    // back to confirm the combo holds 'Count ASC'.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.ClickOnArrowButton();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.IsListOpen(),
                        "Fail: combo list is not displayed, after clicking on arrow icon of sort option combo box.");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SelectGroupByField("Count ASC");
                    selectedSortby = reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text;
                    FrameworkUnitTestAssertion.Assert(
                        selectedSortby == "Count ASC",
                        "Selected sort is not shown under sort option of configuration dialog, Selected 'Count ASC', but Getting '" + selectedSortby + "'. ");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SearchAndEnter("pagi");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn("REPORT") == 1,
                        $"Fail: Not getting expected number of entities under 'REPORT' group after searching by 'pagi' value , Expected '1' but Getting '{reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.GetTotalItemsInColumn("REPORT")}'.");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerWithDefaulSortingGrouping.ReportViewer.WaitUntilSpinnerGone();
                    // Count ASC puts the smallest column first. FORM and REPORT hold 3 each and
                    // all 11 items are split over the four columns, so FLOW plus RULE is 11 − 6 =
                    // 5. Putting RULE first and FLOW last then needs RULE ≤ 3 ≤ FLOW, for example
                    // RULE 1 and FLOW 4.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.AssertAllColumnTitles(
                        new string[4] { "RULE", "FORM", "REPORT", "FLOW" },
                        "Fail: Groups/columns are not sorted according to given sort option i.e. Count ASC. ");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text == "Count ASC",
                        "After removing searched value, selected sort is not shown under sorting option of configuration dialog, Selected 'Count ASC', but Getting '" + reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text + "'. ");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.ClickOnArrowButton();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.IsListOpen(),
                        "Fail: combo list is not displayed, after clicking on arrow icon of sort option combo box.");
                    // Picks 'Count DESC' the same way, through SelectGroupByField, and confirms it
                    // through SortingOption.Text.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SelectGroupByField("Count DESC");
                    selectedSortby = reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text;
                    FrameworkUnitTestAssertion.Assert(
                        selectedSortby == "Count DESC",
                        "Selected sort is not shown under sort option of configuration dialog, Selected 'Count DESC', but Getting '" + selectedSortby + "'. ");
                    // Count DESC swaps FLOW and RULE but still lists FORM before REPORT, so the
                    // order between those two equal counts is the same in both directions.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.AssertAllColumnTitles(
                        new string[4] { "FLOW", "FORM", "REPORT", "RULE" },
                        "Fail: Groups/columns are not sorted according to given sort option i.e. Count DESC. ");
                    // Unlike the two sort changes above, no configuration icon click comes before
                    // this arrow click; the combo is reached in the dialog already opened for
                    // 'Count DESC'.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.ClickOnArrowButton();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.IsListOpen(),
                        "Fail: combo list is not displayed, after clicking on arrow icon of sort option combo box.");
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SelectGroupByField("Name DESC");
                    selectedSortby = reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.SortingOption.Text;
                    FrameworkUnitTestAssertion.Assert(
                        selectedSortby == "Name DESC",
                        "Selected sort is not shown under sort option of configuration dialog, Selected 'Name DESC', but Getting '" + selectedSortby + "'. ");
                    // Name DESC must be the exact reverse of Name ASC: RULE, REPORT, FORM, FLOW.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ColumnsView.AssertAllColumnTitles(
                        new string[4] { "RULE", "REPORT", "FORM", "FLOW" },
                        "Fail: Groups/columns are not sorted according to given sort option i.e. Name DESC. ");

                }
                finally
                {
                    // Runs whether or not an assertion above threw, so
                    // CheckReportHeaderDialogAndReset is called even when the test stops partway
                    // through its group and sort changes. The part is then looked up again by its
                    // ID.
                    reportViewerWithDefaulSortingGrouping.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithDefaulSortingGrouping = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                }
            });
        }

        /// <summary>
        /// Uses a page whose report has its 'Is Stack' setting turned on. The columns view must
        /// report stacking, and the pair of columns passed to AreColumnStacked changes with each
        /// sort picked from the configuration dialog.
        /// </summary>
        [Test]
        public void ColumnStackTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "PageWithColumnStack");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithColumnStack = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                // The page model is told the viewer starts in columns view, since stacking is read
                // from that view.
                reportViewerWithColumnStack.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithColumnStack.ReportViewer.ColumnsView.HasColumnStack(),
                    "Fail: 'Is Stack' property of report is marked as true then also column of reportViewer not getting stack.");
                // REPORT then RULE is the pair passed for the starting sort, the same pair passed
                // again after Name ASC further down.
                reportViewerWithColumnStack.ReportViewer.ColumnsView.AreColumnStacked(new string[2] { "REPORT", "RULE" });
                reportViewerWithColumnStack.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Opens the dialog and the sort combo's list. Each later sort change reopens only
                // the list, with no new click on the configuration icon.
                reportViewerWithColumnStack.ReportViewer.ReportHeader.SortingOption.ClickOnArrowButton();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithColumnStack.ReportViewer.ReportHeader.SortingOption.IsListOpen(),
                    "Fail: combo list is not displayed, after clicking on arrow icon of sort option combo box.");
                // After Name DESC the pair is passed in the reverse order, RULE then REPORT.
                reportViewerWithColumnStack.ReportViewer.ReportHeader.SelectGroupByField("Name DESC");
                reportViewerWithColumnStack.ReportViewer.ColumnsView.AreColumnStacked(new string[2] { "RULE", "REPORT" });
                reportViewerWithColumnStack.ReportViewer.ReportHeader.SortingOption.ClickOnArrowButton();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithColumnStack.ReportViewer.ReportHeader.SortingOption.IsListOpen(),
                    "Fail: combo list is not displayed, after clicking on arrow icon of sort option combo box.");
                // Going back to Name ASC must give the starting pair again, which shows the
                // stacked pair follows the current sort.
                reportViewerWithColumnStack.ReportViewer.ReportHeader.SelectGroupByField("Name ASC");
                reportViewerWithColumnStack.ReportViewer.ColumnsView.AreColumnStacked(new string[2] { "REPORT", "RULE" });
                reportViewerWithColumnStack.ReportViewer.ReportHeader.SortingOption.ClickOnArrowButton();
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithColumnStack.ReportViewer.ReportHeader.SortingOption.IsListOpen(),
                    "Fail: combo list is not displayed, after clicking on arrow icon of sort option combo box.");
                // Under Count ASC the pair changes to RULE and FORM. Which columns are passed
                // depends on the sort, not on a fixed pair of names.
                reportViewerWithColumnStack.ReportViewer.ReportHeader.SelectGroupByField("Count ASC");
                reportViewerWithColumnStack.ReportViewer.ColumnsView.AreColumnStacked(new string[2] { "RULE", "FORM" });
            });
        }

        /// <summary>
        /// Checks that a search carries over between the columns and grid views and survives both a
        /// refresh and a regroup. It also checks that clearing the search, searching for a term
        /// with no match, and using Reset each leave the report in the expected state.
        /// </summary>
        [Test]
        public void SearchTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "BasicTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerOfPage = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                reportViewerOfPage.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                FrameworkUnitTestAssertion.Assert(
                    reportViewerOfPage.ReportViewer.ColumnsView.IsViewLoaded(), 
                    "Fail: Report viewer is not loaded with default Column view.");
                // Sets the baseline before any search: 11 items in SYSTEM.
                FrameworkUnitTestAssertion.Assert(
                    reportViewerOfPage.ReportViewer.ColumnsView.MatchTotalItemsInColumn("SYSTEM", 11), 
                    $"Fail: Not getting expected number of entities inside 'SYSTEM' column of reportViewer., Expected '11' but Getting '{reportViewerOfPage.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM")}' ");
                try
                {
                    // 'test' must leave one item in SYSTEM, 'Simple Test Flow'. The spinner wait
                    // comes before the count is read.
                    reportViewerOfPage.ReportViewer.ReportHeader.SearchAndSubmit("test");
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.MatchTotalItemsInColumn("SYSTEM", 1),
                        $"Fail: Not getting expected number of entities inside 'SYSTEM' column of reportViewer, when searching for 'test' valid value on report., Expected '1' but Getting '{reportViewerOfPage.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM")}' ");

                    reportViewerOfPage.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                        "SYSTEM",
                        new string[1] { "Simple Test Flow" },
                        "Fail: Not getting expected entities under system column when searching with 'test'  valid value .");
                    // After Refresh the same single item must still be shown, so a refresh keeps
                    // the search term.
                    reportViewerOfPage.ReportViewer.ReportHeader.Refresh();
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerOfPage.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                        "SYSTEM", 
                        new string[1] { "Simple Test Flow" },
                        "Fail: Not getting expected entities under system column when searching with 'test' valid value  and refreshing report .");
                    // Regrouping happens while the search is still active. The group option must
                    // be visible in the dialog before its combo is opened.
                    reportViewerOfPage.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ReportHeader.IsGroupOptionDisplayed(),
                        "Fail: Group option is not displayed under Configure Box of reportViewer");
                    reportViewerOfPage.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ReportHeader.IsLayerDisplayed(),
                        "Fail: combo list is not displayed, after clicking on arrow icon of group option combo box.");
                    reportViewerOfPage.ReportViewer.ReportHeader.SelectGroupByField("Entity Type Short Name");
                    // The icon is clicked after the pick and before the column titles are read.
                    // With the search still in place, the one item must now sit in a single FLOW
                    // column.
                    reportViewerOfPage.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportViewerOfPage.ReportViewer.ColumnsView.AssertAllColumnTitles(
                        new string[1] { "FLOW" }, 
                        "Fail: Not getting expected column on reportViewer after changing group option to 'Entity Type Short Name'.");
                    reportViewerOfPage.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                        "FLOW", 
                        new string[1] { "Simple Test Flow" },
                        "Fail: Not getting expected entities under Flow column when changing group option to 'Entity Type Short Name'.");
                    reportViewerOfPage.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ReportHeader.IsGroupOptionDisplayed(),
                        "Fail: Group option is not displayed under Configure Box of reportViewer");
                    reportViewerOfPage.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ReportHeader.IsLayerDisplayed(),
                        "Fail: combo list is not displayed, after clicking on arrow icon of group option combo box.");
                    // Grouping by 'Created By' must bring back a single SYSTEM column, the title
                    // shown under the starting grouping.
                    reportViewerOfPage.ReportViewer.ReportHeader.SelectGroupByField("Created By");
                    reportViewerOfPage.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportViewerOfPage.ReportViewer.ColumnsView.AssertAllColumnTitles(
                        new string[1] { "SYSTEM" },
                        "Fail: Not getting expected column on reportViewer after changing group option to 'Created By'.");
                    // After switching to grid, the 'Entity Name' column must list only 'Simple
                    // Test Flow', so the search set in columns view carries into grid view.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerOfPage);
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded after changing mode from columns view at runtime.");
                    reportViewerOfPage.ReportViewer.GridView.AssertColumnValues(
                        "Entity Name",
                        0,
                        new string[1] { "Simple Test Flow" },
                        "Fail: Not getting expected entities under Entity Name column on data view of report viewer when searching with 'test' valid value on columns view and then switching to data view.",
                        5, false);
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportViewerOfPage);
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.IsViewLoaded(),
                        "Fail: Columns view is not loaded after changing mode from grid view at runtime.");
                    // Refresh, then clear, then a new term. 'Rule' must leave only
                    // SimpleTextboxRule in SYSTEM.
                    reportViewerOfPage.ReportViewer.ReportHeader.Refresh();
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerOfPage.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerOfPage.ReportViewer.ReportHeader.SearchAndSubmit("Rule");
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.MatchTotalItemsInColumn("SYSTEM", 1),
                        $"Fail: Not getting expected number of entities inside 'SYSTEM' column of reportViewer, when searching for 'Rule'  valid value  after report refresh, Expected '1' but Getting '{reportViewerOfPage.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM")}' ");
                    reportViewerOfPage.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                        "SYSTEM",
                        new string[1] { "SimpleTextboxRule" },
                        "Fail: Not getting expected entities under system column when searching with 'Rule' valid value after report refresh.");
                    // This time the search is set in grid view: the search is cleared and 'text'
                    // is submitted there, and the grid must list SimpleTextboxRule and Textbox
                    // Form.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerOfPage);
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded after changing mode from columns view at runtime.");
                    reportViewerOfPage.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerOfPage.ReportViewer.ReportHeader.SearchAndSubmit("text");
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerOfPage.ReportViewer.GridView.AssertColumnValues(
                        "Entity Name",
                        0,
                        new string[2] { "SimpleTextboxRule", "Textbox Form" },
                        "Fail: Not getting expected entities under Entity Name column on data view of report viewer when searching with 'text' valid value .",
                        5, false);
                    // Back in columns view, SYSTEM must list the same two items, so a search set
                    // in grid view carries back into columns view.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportViewerOfPage);
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.IsViewLoaded(),
                        "Fail: Columns view is not loaded after changing mode from grid view at runtime.");
                    reportViewerOfPage.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                        "SYSTEM",
                        new string[2] { "SimpleTextboxRule", "Textbox Form" },
                        "Fail: Not getting expected entities under system column when searching with 'text' valid value on grid view and then switching to columns view.");
                    // Clearing the search must bring SYSTEM back to its baseline of 11.
                    reportViewerOfPage.ReportViewer.ReportHeader.ClearSearch();
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.MatchTotalItemsInColumn("SYSTEM", 11),
                        $"Fail: Not getting expected number of entities inside 'SYSTEM' column of reportViewer, when clearing search textbox on columns view after searching on grid view , Expected '11' but Getting '{reportViewerOfPage.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM")}' ");
                    // '1234' matches nothing. The columns view must show its no-data state within
                    // five seconds, and so must the grid view after a switch.
                    reportViewerOfPage.ReportViewer.ReportHeader.SearchAndSubmit("1234");
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.HasNoDataWithWait(5),
                        "Fail:'No Data To Display' Message is not displayed on columns view of report viewer, when searching for '1234' invalid value.");
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerOfPage);
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded after changing mode from columns view at runtime.");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.GridView.HasNoDataWithWait(5),
                        "Fail:'No Data To Display' Message is not displayed on grid view of report viewer, when searching for '1234' invalid value on columns view and then switching to grid view.");
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportViewerOfPage);
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.IsViewLoaded(),
                        "Fail: Columns view is not loaded after changing mode from data view at runtime.");
                    // The header dialog must be open before Reset is called on it.
                    reportViewerOfPage.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewerOfPage.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(),
                        "Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");
                    reportViewerOfPage.ReportViewer.ReportHeader.Reset();
                    reportViewerOfPage.ReportViewer.WaitUntilSpinnerGone();
                    // After Reset the part is looked up again by ID and set to Columns, the same
                    // steps as at the start, before the default columns view is checked.
                    reportViewerOfPage = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                    reportViewerOfPage.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerOfPage.ReportViewer.ColumnsView.IsViewLoaded(), 
                        "Fail : After resetting report, Report viewer with default columns view is not loaded");
                }
                finally
                {
                    // Runs even when an assertion before the Reset above throws, so
                    // CheckReportHeaderDialogAndReset is still called on this report.
                    reportViewerOfPage.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerOfPage = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                }
            });
        }

        /// <summary>
        /// Uses a report with a runtime editable filter whose starting value leaves
        /// SimpleTextboxRule and Textbox Form in SYSTEM. The test changes the filter through the
        /// edit dialog, clears it through the grid's filter layer, then resets it, and checks the
        /// counts in both views after each step.
        /// </summary>
        [Test]
        public void RunTimeFilteringTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "PageWithRunTimeFilter");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithRuntimeFilter = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                // This viewer starts in grid view. The switch to columns below happens at runtime,
                // and the header's search icon must still be present afterwards.
                reportViewerWithRuntimeFilter.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(
                    reportViewerWithRuntimeFilter.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report viewer is not loaded with default grid view.");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportViewerWithRuntimeFilter);
                FrameworkUnitTestAssertion.Assert(reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.IsViewLoaded(),
                    "Fail: Report viewer is not loaded with columns view, after changing view mode from data view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithRuntimeFilter.ReportViewer.ReportHeader.HasSearchIconPresent(),
                    "Fail: Search icon is not present on report viewer header, when switching mode from data view to columns view at runtime.");
                try
                {
                    reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                       "SYSTEM",
                       new string[2] { "SimpleTextboxRule", "Textbox Form" },
                       "Fail: Not getting expected data under 'System' group when RuntimeFiltering with 'Entity Name Contains: Text'.");
                    // The edit link must be shown in the runtime filter area before it is clicked.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithRuntimeFilter.ReportViewer.RuntimeFilter.IsEditLinkDisplayed(),
                        "Fail : Edit link is not displayed on runtime editable filter area of report viewer.");
                    reportViewerWithRuntimeFilter.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    // The edit link opens a dialog found by its 'Runtime Editable Filters' title.
                    // Its string editor is found by the data label 'Entity Name Contains'.
                    PropertyGridDialog filterEditorDialog =
                        reportViewerWithRuntimeFilter.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    StringEditor entityNameContainsEditor = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Entity Name Contains");
                    // Clear comes before the text is set so the new value replaces the starting
                    // one instead of being added to it.
                    entityNameContainsEditor.Clear();
                    entityNameContainsEditor.Text = "test";
                    // Submitting must close the dialog's property grid. The filter 'test' then
                    // leaves one item, 'Simple Test Flow', in SYSTEM.
                    filterEditorDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: After submitting value on filterEditorDialog, filterEditorDialog does not get closed");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.MatchTotalItemsInColumn("SYSTEM", 1),
                        $"Fail: Not getting expected number of under 'System' group when RuntimeFiltering with 'Entity Name Contains: Test', Expected '1' but Getting '{reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM")}'.");
                    reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                       "SYSTEM",
                       new string[1] { "Simple Test Flow" },
                       "Fail: Not getting expected data under 'System' group when RuntimeFiltering with 'Entity Name Contains: Test'.");
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithRuntimeFilter);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRuntimeFilter.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded with grid view, after changing view mode from columns view.");
                    // In grid view the filter must give exactly one data row; the count is given
                    // five seconds to settle.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithRuntimeFilter.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data under 'Entity Name' column when runtime filtering with 'Entity Name Contains: Test'.Expected '1', but getting '{reportViewerWithRuntimeFilter.ReportViewer.GridView.GetDataRowsCount()}'");
                    reportViewerWithRuntimeFilter.ReportViewer.GridView.AssertColumnValues(
                        "Entity Name",
                        0,
                        new string[1] { "Simple Test Flow" },
                        "Fail: Not getting expected data under 'Entity Name' column when runtime filtering with 'Entity Name Contains: Test' on columns view and then switching to data view. ",
                        5, false);
                    // The grid's filter layer holds the same 'Entity Name Contains' value.
                    // Clearing it and calling Apply removes the filter, so the grid must show 11
                    // rows, the unfiltered total.
                    GridViewFilterLayer filterLayer = reportViewerWithRuntimeFilter.ReportViewer.ReportHeader.ClickOnGridFilter();
                    entityNameContainsEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Entity Name Contains");
                    entityNameContainsEditor.Clear();
                    filterLayer.Apply();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithRuntimeFilter.ReportViewer.GridView.MatchDataRowsCountWithWait(11, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data under 'Entity Name' column when runtime filtering with empty value.Expected '11', but getting '{reportViewerWithRuntimeFilter.ReportViewer.GridView.GetDataRowsCount()}'");
                    // Back in columns view, SYSTEM must also hold 11, so clearing the filter in
                    // grid view carries back into columns view.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportViewerWithRuntimeFilter);
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded with columns view, after changing view mode from data view.");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.MatchTotalItemsInColumn("SYSTEM", 11),
                        $"Fail: Not getting expected number of entities inside 'SYSTEM' group of reportViewer, Expected '11' but Getting '{reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM")}' ");
                    // The Reset link must restore the starting filter value: SYSTEM drops back to
                    // 2 items, the same two that were listed before any edit.
                    reportViewerWithRuntimeFilter.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerWithRuntimeFilter.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.MatchTotalItemsInColumn("SYSTEM", 2),
                        $"Fail: Not getting expected number of under 'System' group when reseting Runtime Filter, Expected '2' but Getting '{reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.GetTotalItemsInColumn("SYSTEM")}'.");
                    reportViewerWithRuntimeFilter.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                       "SYSTEM",
                       new string[2] { "SimpleTextboxRule", "Textbox Form" },
                       "Fail: Not getting expected data under 'System' group when reseting RuntimeFilter.");
                }
                finally
                {
                    // Runs even if an assertion throws, so CheckReportHeaderDialogAndReset is
                    // called after the filter edits.
                    reportViewerWithRuntimeFilter.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithRuntimeFilter = homePage.GetComponentByID<ReportViewerPart>("10223be6-d3ad-44d2-90bf-1ec0fa2ba355");
                }
            });
        }

        /// <summary>
        /// Uses three viewers on one page: one with dragging turned off, one draggable viewer that
        /// starts in grid view, and one draggable viewer that starts in columns view. Items are
        /// dragged between columns and the resulting item lists are checked. On the third viewer,
        /// each drop must also show a notification naming the moved entity and its old and new
        /// column.
        /// </summary>
        [Test]
        public void ColumnDraggableTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "DraggableColumnsTestPage");
                // No timeout is passed here, so WaitForPortalSpinner uses its own default.
                homePage.WaitForPortalSpinner();
                // Each viewer has its own component ID and starting mode. Only the second viewer
                // is switched between views at runtime.
                ReportViewerPart reportWithNotDraggableColumn = homePage.GetComponentByID<ReportViewerPart>("3a728613-4d71-42ed-9fdd-a2ca77af9f4c");
                reportWithNotDraggableColumn.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                ReportViewerPart reportWithDraggableColumnAndDataView = homePage.GetComponentByID<ReportViewerPart>("f4456c0f-3769-4da8-becf-a8550e5ee8cf");
                reportWithDraggableColumnAndDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportWithDraggableColumnAndColumnView = homePage.GetComponentByID<ReportViewerPart>("23fb058f-9392-448e-bcbb-4b35b4d33e64");
                reportWithDraggableColumnAndColumnView.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                // The viewer with dragging turned off must report its items as not draggable, and
                // the draggable viewer in columns view must report them as draggable.
                FrameworkUnitTestAssertion.Assert(
                   !reportWithNotDraggableColumn.ReportViewer.ColumnsView.CommonColumnsView.AreColumnItemDraggable(),
                   "Fail: Columns on report viewer are draggable even after setting it's 'Is Draggable' property to false.");
                FrameworkUnitTestAssertion.Assert(
                    reportWithDraggableColumnAndColumnView.ReportViewer.ColumnsView.CommonColumnsView.AreColumnItemDraggable(),
                    "Fail: Columns on report viewer are not draggable even after setting it's 'Is Draggable' property to true.");
                // Switching the grid-view viewer to columns must load that view with its items
                // draggable.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Columns, reportWithDraggableColumnAndDataView);
                FrameworkUnitTestAssertion.Assert(
                   reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.IsViewLoaded(),
                   "Fail: Report viewer is not loaded with columns view, after changing mode at runtime from data to columns view.");
                FrameworkUnitTestAssertion.Assert(
                    reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.CommonColumnsView.AreColumnItemDraggable(),
                    "Fail: Columns on report viewer are not draggable after switching from data to columns view even after setting it's 'Is Draggable' property to true.");
                // Sets the starting lists the drags below change: RULE holds one item and FORM
                // holds three, in this order.
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "RULE",
                    new string[1] { "SimpleTextboxRule" },
                    "Fail: Not getting expected entities under RULE column.");
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "FORM",
                    new string[3] { "Textbox Form", "Advanced Masked Form", "Image Form" },
                    "Fail: Not getting expected entities under FORM column.");
                /*************Scenario 1***************/
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.CommonColumnsView.DragItemOfColumn(
                    "RULE",
                    "SimpleTextboxRule",
                    "FORM",
                    "Advanced Masked Form");
                // The drag above moves SimpleTextboxRule from RULE onto 'Advanced Masked Form' in
                // FORM. RULE falls from 1 item to 0 and FORM grows from 3 to 4, with the moved
                // item placed right after the item it was dropped on.
                FrameworkUnitTestAssertion.Assert(
                   reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.MatchTotalItemsInColumn("RULE", 0),
                   $"Fail: 'SimpleTextboxRule' is not moved from 'Rule' column after performing drag and drop, Expected item count under 'Rule' column as '0' but Getting '{reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.GetTotalItemsInColumn("RULE")}'.");
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "FORM",
                    new string[4] { "Textbox Form", "Advanced Masked Form", "SimpleTextboxRule", "Image Form" },
                    "Fail: 'SimpleTextboxRule' is not moved to 'Form' column after performing drag and drop.");
                /*************Scenario 2***************/
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "REPORT",
                    new string[3] { "PagingReport", "Account Group Data Report", "Simple Account Report" },
                    "Fail: Not getting expected entities under REPORT column.");
                // Drops 'Image Form' onto 'PagingReport', the first REPORT item. The lists below
                // show it leaving the end of FORM and landing second in REPORT, again right after
                // the drop target.
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.CommonColumnsView.DragItemOfColumn(
                    "FORM",
                    "Image Form",
                    "REPORT",
                    "PagingReport");
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "FORM",
                    new string[3] { "Textbox Form", "Advanced Masked Form", "SimpleTextboxRule" },
                    "Fail: 'Image Form' is not moved from 'Form' column after performing drag and drop.");
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "REPORT",
                    new string[4] { "PagingReport", "Image Form", "Account Group Data Report", "Simple Account Report" },
                    "Fail: 'Image Form' is not moved to 'Report' column after performing drag and drop.");
                /*************Scenario 3***************/
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.CommonColumnsView.DragItemOfColumn(
                    "FORM",
                    "SimpleTextboxRule",
                    "RULE");
                // The drag above takes three arguments and names only the RULE column, which has
                // been empty since the first scenario. SimpleTextboxRule becomes its only item and
                // FORM is left with two.
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "FORM",
                    new string[2] { "Textbox Form", "Advanced Masked Form" },
                    "Fail: 'SimpleTextboxRule' is not moved from 'Form' column after performing drag and drop.");
                reportWithDraggableColumnAndDataView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "RULE",
                    new string[1] { "SimpleTextboxRule" },
                    "Fail: 'SimpleTextboxRule' is not moved to 'Rule' column after performing drag and drop.");
                /*************Scenario 4***************/
                reportWithDraggableColumnAndColumnView.ReportViewer.ColumnsView.CommonColumnsView.DragItemOfColumn(
                    "FORM",
                    "Textbox Form",
                    "REPORT",
                    "Account Group Data Report");
                // On the viewer that started in columns view, the drop must show a notification
                // dialog, found by the title passed here. The test fails if the dialog does not
                // appear.
                NotificationDialog notificationDialog = new NotificationDialog(homePage, "MISSION PASSED RESPECT +99");
                FrameworkUnitTestAssertion.Assert(
                    notificationDialog.IsDialogDisplayed(),
                    "Fail: Selected Flow is not running after dragging and dropping column / Notification dialog is not displayed.");
                // The message must match exactly, including the entity ID, its type name and the
                // single spaces around each category name. Any change to the notification text or
                // to the moved entity breaks this comparison.
                string expectedMessage = "Entity Having ID As '9a9212b5-96aa-4917-8b0c-da5c10c46f7b' Of Type 'TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration' Is Moved From Column Category ' Form ' To New Category ' Report '";
                string notificationMessage = notificationDialog.Message;
                FrameworkUnitTestAssertion.Assert(
                    notificationMessage == expectedMessage,
                    "Fail: Not getting correct message on notification dialog displayed via flow running after dragging and dropping column, expected message as '" + expectedMessage + "' but getting '" + notificationMessage + "'");
                // The dialog must be dismissed and confirmed closed before this viewer's columns
                // are read.
                notificationDialog.Dismiss();
                FrameworkUnitTestAssertion.Assert(
                    notificationDialog.IsDialogClosed(),
                    "Fail: Notification dialog does not gets closed after clicking on its 'Dismiss' button.");
                // The scenarios above ran on the other viewer, yet this viewer's FORM still starts
                // with its three forms, so each viewer keeps its own column lists. FORM loses only
                // Textbox Form, and REPORT gains it right after 'Account Group Data Report', the
                // drop target.
                reportWithDraggableColumnAndColumnView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "FORM",
                    new string[2] { "Advanced Masked Form", "Image Form" },
                    "Fail: 'Textbox Form' is not moved from 'Form' column after performing drag and drop.");
                reportWithDraggableColumnAndColumnView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "REPORT",
                    new string[4] { "PagingReport", "Account Group Data Report", "Textbox Form", "Simple Account Report" },
                    "Fail: 'Textbox Form' is not moved to 'Report' column after performing drag and drop.");
                /*************Scenario 5***************/
                reportWithDraggableColumnAndColumnView.ReportViewer.ColumnsView.CommonColumnsView.DragItemOfColumn(
                    "REPORT",
                    "Account Group Data Report",
                    "RULE",
                    "SimpleTextboxRule");
                // A new NotificationDialog is built for the second drop's dialog, since the
                // earlier one was dismissed.
                notificationDialog = new NotificationDialog(homePage, "MISSION PASSED RESPECT +99");
                FrameworkUnitTestAssertion.Assert(
                    notificationDialog.IsDialogDisplayed(),
                    "Fail: Selected Flow is not running after dragging and dropping column / Notification dialog is not displayed.");
                // The second message must name a different entity ID and the move from Report to
                // Rule, with the same exact spacing.
                expectedMessage = "Entity Having ID As '3cba6fcf-9fcd-409d-bb69-24aec74aaeee' Of Type 'TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration' Is Moved From Column Category ' Report ' To New Category ' Rule '";
                notificationMessage = notificationDialog.Message;
                FrameworkUnitTestAssertion.Assert(
                    notificationMessage == expectedMessage,
                    "Fail: Not getting correct message on notification dialog displayed via flow running after dragging and dropping column, expected message as '" + expectedMessage + "' but getting '" + notificationMessage + "'");
                notificationDialog.Dismiss();
                FrameworkUnitTestAssertion.Assert(
                    notificationDialog.IsDialogClosed(),
                    "Fail: Notification dialog does not gets closed after clicking on its 'Dismiss' button.");
                // REPORT goes back to three items. RULE gains 'Account Group Data Report' right
                // after SimpleTextboxRule, the item it was dropped on.
                reportWithDraggableColumnAndColumnView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "REPORT",
                    new string[3] { "PagingReport", "Textbox Form", "Simple Account Report" },
                    "Fail: 'AdvancedMaskedFlow is not moved from 'Report' column after performing drag and drop.");
                reportWithDraggableColumnAndColumnView.ReportViewer.ColumnsView.AssertAllItemHeadingOfColumn(
                    "RULE",
                    new string[2] { "SimpleTextboxRule", "Account Group Data Report" },
                    "Fail: 'AdvancedMaskedFlow is not moved to 'Rule' column after performing drag and drop.");
            });
        }
    }
}
