/*
 * Two NUnit browser tests open a saved page by folder id and page name through
 * WebTestRunner.RunTest and switch report viewer parts to grid mode. They apply column filters
 * through a property grid dialog, then check that each filter shows up in the runtime filter panel
 * and that the grid holds the expected rows. The first test filters one viewer and checks it
 * through page refresh, reset, paging, report refresh, an added column filter, editing through the
 * runtime filter edit link and a switch to text view. It then checks a second viewer whose filter
 * is set at design time. The second test does the same on a calculated column. Each test resets
 * the viewer in a finally block, because the filter outlives a page refresh and would otherwise
 * break the next run's "no filter applied" checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Test class to test report viewer grid view
    /// </summary>
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {
        #region Tests

        /// <summary>
        /// Drives one report viewer through a full cycle of column filtering shown as runtime
        /// filters. A second viewer on the same page is only read at the end.
        /// </summary>
        [Test]
        public void ShowColumnFilterAsRuntimeFilter()
        {
            // The folder id and page name together select the page that HomePage opens. The second
            // test uses the same folder id with a different page name.
            string folderId = "3bb0a8d1-6d85-11e9-a39e-902b34bb47a3";
            string pageName = "ShowRuntimeFilterAsColumnFilter";
            // Everything inside the lambda runs against the driver that RunTest supplies. homePage
            // and both viewer parts are captured so the finally block can reach them.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, folderId, pageName);
                // Waiting for the page spinner first keeps the component lookups below from
                // running against a page that is still loading.
                homePage.WaitUntilSpinnerGone();

                // Both parts are found by fixed component ids. Part 1 is filtered interactively,
                // and part 2 is only checked at the end for its design-time filter.
                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("b7bf763c-a7e6-4f58-aa57-0ae98fc5fd55");
                reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerPart2 = homePage.GetComponentByID<ReportViewerPart>("ea7e9376-c790-4919-bc62-3bca74600ee8");
                reportViewerPart2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Every step that changes filter state sits inside try, so the finally block
                // resets the viewer even when an assertion throws partway through.
                try
                {
                    // Both viewers must be loaded in grid view before any filter work. Otherwise
                    // the later grid and runtime filter reads have nothing to act on.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.IsReportViewerPartLoaded(),
                        "Report viewer is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.IsViewLoaded(),
                        "Report Viewer not loaded with Grid View");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.IsReportViewerPartLoaded(),
                        "Report viewer is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.GridView.IsViewLoaded(),
                        "Report Viewer is not loaded with Grid View");

                    // Sets the baseline: no column filter and an empty runtime filter panel. The
                    // first Status filter below is judged against this state.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart1.ReportViewer.GridView.CheckAnyFilterPresent(),
                        "Fail : No column filtering is applied by default, But still it is showing some filtering on column.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsLoaded(),
                        "Fail: Filter holder is not displayed on form load");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.HasNoFilterApplied(),
                        "Fail: 'No Filter Is Applied On Report' message is not displayed on runtime filter container when no filter is applied");

                    //Filter by status

                    PropertyGridDialog filterEditorDialog = new PropertyGridDialog(".report-column-filter-dialog", homePage);
                    // The column filter dialog is found by the CSS selector
                    // ".report-column-filter-dialog", and its flag is set before its property grid
                    // is used.
                    filterEditorDialog.IsColumnPropertyEditorDialog = true;

                    // The editor label is the column name plus its operator. The same text
                    // followed by a colon is the key GetFilterValue reads back from the runtime
                    // panel.
                    ComboEditor comboEditorOnDialog = filterEditorDialog.PropertyGrid
                        .GetEditorByDataLabel<ComboEditor>("Status Equals");

                    // Clear runs before the dropdown is opened, so "Out" replaces whatever value
                    // the editor held rather than joining it.
                    comboEditorOnDialog.Clear().ClickOnDropDownButton().SelectItem("Out");
                    // Submitting closes the dialog, and the next assertion checks exactly that
                    // before the viewer reloads.
                    filterEditorDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: FilterEditorDialog is still open even after close it");
                    // The viewer spinner must be gone before the runtime panel is read. An earlier
                    // read could see the panel as it was before the filter.
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),
                        "Fail: After doing runtime filtering filter holder is not displayed");

                    // GetFilterValue is called a second time inside the message, so a failure
                    // reports the value actually shown.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") == "Out",
                            "Filter value does not match on the runtime filter panel. Expected: 'Out' and Actual: '" +
                            reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") + "'");

                    // These are the expected first-page DVD Title values for Status = Out. The
                    // same array is reused after the page refresh, after reapplying the filter and
                    // for the design-time viewer.
                    string[] DVD_Titles = new string[] { "24: Season 6 / Premiere", "Country Dancing Advanced With Teresa Mason",
                    "Brother Against Brother: The English Civil War", "Latin Dancing Advanced With Teresa Mason",
                    "Terror Firmer (Special Edition/ R-Rated Version)" };
                    // The first page of the filtered grid must list exactly these five titles.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, DVD_Titles, "Fail: DVD Title Column values are not matching, After filtering Status column with value as 'Out'. ", 10);

                    //Filter by Title

                    reportViewerPart1.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    // The reset setting in the configuration menu must be enabled once a column
                    // filter has been applied.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ReportHeader.IsResetSettingEnabled(),
                        "Fail: Reset icon does not get enable after applying column filtering.");

                    // A fresh dialog object is built for each new filter, and its column editor
                    // flag is set each time.
                    filterEditorDialog = new PropertyGridDialog(".report-column-filter-dialog", homePage);
                    filterEditorDialog.IsColumnPropertyEditorDialog = true;

                    StringEditor textEditorOnDialog = filterEditorDialog.PropertyGrid
                        .GetEditorByDataLabel<StringEditor>("DVD Title Equals");
                    // The text editor is cleared before its Text is set, so the title replaces any
                    // earlier value.
                    textEditorOnDialog.Clear();
                    textEditorOnDialog.Text = "Tapeheads (Anchor Bay/ Special Edition)";

                    // The title filter is submitted while the Status = Out filter from above is
                    // still in place.
                    filterEditorDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: FilterEditorDialog is still open even after close it");
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),
                        "Fail: After doing runtime filtering filter holder is not displayed");

                    // The runtime panel must show the title under the "DVD Title Equals:" key.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("DVD Title Equals:") == "Tapeheads (Anchor Bay/ Special Edition)",
                            "Filter value does not match on the runtime filter panel. Expected: 'Tapeheads (Anchor Bay/ Special Edition)' and Actual: '" +
                            reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("DVD Title Equals:") + "'");

                    // An empty expected array means the grid must show no DVD Title values for
                    // this filter state.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, new string[0],
                        "Fail: DVD Title Column values are not matching, After filtering Status column with value as " +
                        "'Tapeheads (Anchor Bay/ Special Edition)'. ", 10);

                    // A full page refresh is used to prove the filter state outlives a reload.
                    // Every page object below is fetched again afterwards.
                    homePage.TopBar.NavigationBar.RefreshPage();
                    homePage.WaitUntilSpinnerGone();

                    // The component is looked up again after the refresh, and its view mode is set
                    // to Grid again on the new object.
                    reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("b7bf763c-a7e6-4f58-aa57-0ae98fc5fd55");
                    reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // The reset link is still present after the refresh, which shows the filter
                    // survived. Clicking it clears the filter before the paging sequence starts.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsResetLinkDisplayed(),
                        "Fail: Reset Link is not displaying after refreshing page");
                    reportViewerPart1.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // The part is fetched again after the reset, as it is after each refresh.
                    reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("b7bf763c-a7e6-4f58-aa57-0ae98fc5fd55");
                    reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Doing Filtering again to test filtering of data also when page is refreshed

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.IsReportViewerPartLoaded(),
                        "Report viewer is not loaded");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.GridView.IsViewLoaded(),
                        "Report Viewer not loaded with Grid View");

                    // Status = Out is reapplied on the reset viewer with the same dialog steps as
                    // the first filter.
                    filterEditorDialog = new PropertyGridDialog(".report-column-filter-dialog", homePage);
                    filterEditorDialog.IsColumnPropertyEditorDialog = true;

                    comboEditorOnDialog = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Status Equals");

                    comboEditorOnDialog.Clear().ClickOnDropDownButton().SelectItem("Out");
                    filterEditorDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: FilterEditorDialog is still open even after close it");
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // Moving to the next page checks that paging respects the filter. DVD_Titles1
                    // holds the expected second-page titles.
                    reportViewerPart1.ReportViewer.GridView.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // These five titles are the expected second page of Status = Out.
                    string[] DVD_Titles1 = new string[] { "Bloody Mary", "Basketball Skills & Drills: Individual Defense",
                    "Pitching Mechanics And Fundamentals", "Private Moments (2005)", "1-3-1 Half-Court Trap" };
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, DVD_Titles1,
                        "Fail : After filtering Status column with value as 'Out' and navigating on next page, " +
                        "DVD Title Column values are not matching ", 10);

                    // The last page holds only two titles, so it is a partial page of the filtered
                    // set.
                    reportViewerPart1.ReportViewer.GridView.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    string[] DVD_Titles2 = new string[] { "Catching Fundamentals And Techniques", "Basketball Skills & Drills: Post Play" };
                    // This check passes no trailing numeric argument, unlike the other column
                    // checks.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, DVD_Titles2,
                        "Fail : After filtering Status column with value as 'Out and navigating on last page', DVD Title Column values are not matching");

                    //Doing report refresh

                    reportViewerPart1.ReportViewer.ReportHeader.Refresh();
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),
                        "Fail: After refreshing report runtime filter holder is not displayed");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") == "Out",
                            "After refreshing report filter value on runtime filter panel does not match. Expected : 'Out' and Actual : '" +
                            reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") + "'");

                    // DVD_Titles2 is expected here, so the last page stays selected across the
                    // report refresh.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, DVD_Titles2,
                        "Fail : After filtering Status column with value as 'Out' and refreshing report, DVD Title Column values are not matching on Last Page ", 10);

                    //Close notification
                    homePage.CheckAndCloseNotification(3);

                    //Page Refresh
                    homePage.TopBar.NavigationBar.RefreshPage();
                    // After this page refresh both parts are fetched again. Part 2 is reused at
                    // the very end, so it must point at the reloaded page.
                    homePage.WaitUntilSpinnerGone();

                    reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("b7bf763c-a7e6-4f58-aa57-0ae98fc5fd55");
                    reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // Part 2 gets the same fetch, set-to-Grid and wait steps as part 1.
                    reportViewerPart2 = homePage.GetComponentByID<ReportViewerPart>("ea7e9376-c790-4919-bc62-3bca74600ee8");
                    reportViewerPart2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart2.ReportViewer.WaitUntilSpinnerGone();

                    // The filter must still appear in the runtime panel after the page refresh.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),
                        "Fail: After refreshing page filter holder is not displayed");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") == "Out",
                            "After refreshing page Filter value is not matched. Expected : 'Out' and Actual : '" +
                            reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") + "'");

                    // After a page refresh the grid returns to the first page (DVD_Titles), while
                    // the Status = Out filter stays in force.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, DVD_Titles, "Fail : After filtering Status column with value as 'Out' and refreshing page, " +
                        "DVD Title Column values are not matching ", 10);

                    // The first page must be the active one after the page refresh.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.HasPageActive(1, 5),
                        "Fail : RVSP : First page is not active after page refreshing");

                    // The viewer settles before the column filter below is applied on top of the
                    // runtime filter.
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    //Doing column filtering along with runtime filter

                    reportViewerPart1.ReportViewer.GridView.DoColumnFiltering("Genre", "Comedy");
                    // A Genre = Comedy column filter is layered over the runtime Status filter.
                    // The expected Genre values all contain "Comedy", including "Action/Comedy".
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // This check reads the Genre column with 3 as its second argument, where the
                    // DVD Title checks pass 0.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("Genre", 3, new string[] { "Comedy", "Action/Comedy", "Comedy", "Comedy", "Comedy" },
                        "Fail : After filtering DVD Title column with value as '1-900 (1994)', DVD Title Column values are not matching ", 10);

                    // Only the column filter is removed here, so the Status runtime filter still
                    // applies to the steps below.
                    reportViewerPart1.ReportViewer.GridView.RemoveColumnFiltering();
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    //Doing Column Filter by editing filters contained by runtime filter

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsDisplayed(), "Runtime editable filters not Displayed when there are runtime filters attached to report");
                    // The runtime panel must be displayed with an edit link before it is used to
                    // change the Status filter.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsEditLinkDisplayed(), "Runtime Filter edit link is not displayed");

                    // Opening the edit link brings up a dialog found by its title, not by the
                    // column filter selector used elsewhere.
                    reportViewerPart1.ReportViewer.RuntimeFilter.ClickOnEditLink();

                    // The editor is cleared as soon as it is fetched and then given the value
                    // "sd".
                    filterEditorDialog = reportViewerPart1.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

                    comboEditorOnDialog = filterEditorDialog.PropertyGrid
                        .GetEditorByDataLabel<ComboEditor>("Status Equals").Clear();

                    comboEditorOnDialog.ClickOnDropDownButton().SelectItem("sd");
                    // The dialog must close and the viewer must finish reloading before the panel
                    // is read.
                    filterEditorDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: FilterEditorDialog is still open even after close it");
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),
                        "Fail: After doing runtime filtering filter holder is not displayed");

                    // The runtime panel must now show "sd" as the Status value.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") == "sd",
                            "Filter value is not matched. Expected : 'Out' and Actual : '" + reportViewerPart1.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") + "'");

                    // With Status = sd the grid must hold two DVD Title values, both "a".
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, new string[] { "a", "a" },
                        "Fail : After filtering Status column with value as 'sd', DVD Title Column values are not matching ", 10);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsResetLinkDisplayed(), "Runtime Filter edit link is not displayed");
                    // Reset clears the runtime filter and returns to page 1, bringing the viewer
                    // back to the baseline checked at the start.
                    reportViewerPart1.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // The first page must be active again after the reset.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.HasPageActive(1, 5),
                        "Fail : RVSP : First page is not active after page refreshing");

                    // The panel must again be loaded and empty after the reset.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.IsLoaded(),
                        "Fail: Filter holder is not displayed on form load");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.RuntimeFilter.HasNoFilterApplied(), "Fail: 'No Filter Is Applied On Report' message is not displayed on runtime filter container when no filter is applied");

                    // Status = Out is applied once more so the following text view switch starts
                    // from a known filtered state.
                    filterEditorDialog = new PropertyGridDialog(".report-column-filter-dialog", homePage);
                    filterEditorDialog.IsColumnPropertyEditorDialog = true;

                    comboEditorOnDialog = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Status Equals");

                    comboEditorOnDialog.Clear().ClickOnDropDownButton().SelectItem("Out");
                    // The dialog is submitted and must close before the grid is read.
                    filterEditorDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: FilterEditorDialog is still open even after close it");
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // The grid must match DVD_Titles again for the reapplied filter.
                    reportViewerPart1.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, DVD_Titles,
                        "Fail : After filtering Status column with value as 'Out', DVD Title Column values are not matching ", 10);

                    //Doing grid to text mode switching test

                    reportViewerPart1.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Text);
                    // After Text is loaded, the configuration icon is clicked again and the page
                    // model is switched to Text before waiting.
                    reportViewerPart1.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Text;

                    // The viewer finishes reloading before the text view is checked.
                    reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();

                    // The text view must load after the switch from grid.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.TextView.IsViewLoaded(),
                        "Fail : Unable to switch from 'Grid' to 'Text List' mode even after click on 'Text List' button.");

                    // The expected text of row 0 begins with "24: Season 6 / Premiere", the first
                    // title in DVD_Titles. This shows the grid's filter carries over into text
                    // view.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.TextView.RowHasValue(
                        0, "24: Season 6 / Premiere14.00Out", 10),
                        "Fail : After filtering in grid view and then switch in text view rows value does't matched");

                    //Do column filtering at design time replaced by runtime filter property

                    FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),
                        "Fail: Filter holder is not displayed when doing column runtime filtering at design time");

                    // Part 2 had no interaction. Its Status = Out filter was set at design time,
                    // yet it must appear in the runtime panel like an interactive one.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") == "Out",
                            "Filter value does not match when doing column runtime filtering at design time. Expected : 'Out' and Actual : '" +
                            reportViewerPart2.ReportViewer.RuntimeFilter.GetFilterValue("Status Equals:") + "'");

                    // Part 2 must also show DVD_Titles, the same rows part 1 shows for Status =
                    // Out.
                    reportViewerPart2.ReportViewer.GridView.AssertColumnValues("DVD Title", 0, DVD_Titles,
                        "Fail : After filtering Status column with value as 'Out' at design time, DVD Title Column values are not matching ", 10);

                }
                finally
                {
                    // This runs on success and on failure. It resets the report header state, then
                    // fetches the part again and leaves it in grid mode.
                    reportViewerPart1.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("b7bf763c-a7e6-4f58-aa57-0ae98fc5fd55");
                    reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }


        /// <summary>
        /// Checks that a column filter on a calculated column shows as a runtime filter and narrows
        /// the grid to the matching row.
        /// </summary>
        [Test]
        public void ColumnFilterAsRunTimeFilterOnCalculatedColumns()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same folder id as the first test, but a page whose viewer has a calculated
                // column.
                HomePage homePage = new HomePage(driver, "3bb0a8d1-6d85-11e9-a39e-902b34bb47a3",
                    "RunTimeFilterAsColumnFilterOnCalculatedColumns");
                // This page waits on the portal spinner with a 10 second limit before the
                // component lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The viewer is found by its fixed component id and put in grid mode before
                // waiting.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("d12a0f4e-fd2d-442f-b304-cc440d2ee874");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // These load checks sit outside try. No filter has been applied yet, so a failure
                // here leaves nothing for the finally block to reset.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        "Report viewer is not loaded when replace column filter with runtime filter is set to true");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5),
                    "Fail: Report data is not loaded when it has calculated column");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Report Viewer not loaded with Grid View");
                try
                {
                    // "combine_text_fields" is the calculated column, and it must appear alongside
                    // the five data columns in this order.
                    string[] expectedColumnNames = new string[] { "First Name", "Last Name", "Age", "Height", "Date of Birth", "combine_text_fields" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames,
                        "Fail: Grid view Column names from loaded report viewer is not matching with expected values", 5);

                    // The column filter dialog is opened the same way as in the first test.
                    PropertyGridDialog filterEditorDialog = new PropertyGridDialog(".report-column-filter-dialog", homePage);
                    filterEditorDialog.IsColumnPropertyEditorDialog = true;

                    // The calculated column uses a "Contains" operator, and its editor is not
                    // cleared before Text is set.
                    StringEditor textEditorOnDialog = filterEditorDialog.PropertyGrid
                        .GetEditorByDataLabel<StringEditor>("combine_text_fields Contains");
                    textEditorOnDialog.Text = "Alexis";

                    // The dialog is submitted, must close, and the viewer must finish reloading
                    // before rows are counted.
                    filterEditorDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(),
                        "Fail: FilterEditorDialog is still open even after closing it");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Exactly one row must remain. The count is polled for up to 3 seconds, and
                    // the message reports the count actually found.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(3)),
                        $"Fail: After applying filter on calculated column 'combine_text_fields' , row data count does not match. " +
                        $"Expected row count is 1 but getting {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");

                    // The column filter must also appear in the runtime panel.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed(),
                       "Fail: After doing column filtering runtime filter holder is not displayed when replace column filter with run time filter" +
                       " property is set to true");

                    // The panel key is the editor label plus a colon, as in the first test.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.RuntimeFilter.GetFilterValue("combine_text_fields Contains:") == "Alexis",
                       "Filtered value text does not match with the runtime filter text. Expected: 'Alexis' and Actual: '" +
                       reportViewerPart.ReportViewer.RuntimeFilter.GetFilterValue("combine_text_fields Contains:") + "'");

                    // The single remaining row must have First Name "Alexis". This call passes an
                    // extra trailing false that the other column checks omit.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Alexis" }, "Fail: Row data value does not match with the expected when applying column filtering " +
                        "on 'combine_text_fields' calculated column and column filter is replaced by runtime filter", 5, false);
                }
                finally
                {
                    // Cleanup first clears the runtime filter through the reset link and waits,
                    // then resets the configuration, then fetches the part again and leaves it in
                    // grid mode.
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("d12a0f4e-fd2d-442f-b304-cc440d2ee874");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
        #endregion
    }
}
