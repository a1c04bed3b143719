/*
 * A browser-driven test of a page that holds two report viewers, each filtered by a rule. The left
 * viewer is only checked once, in grid mode, for its filtered names. The right viewer carries one
 * paged session through several stages. It first pages through the grid, text, cells and rich-text
 * (Blurb) views under the rule. It then swaps the rule through nested edit dialogs and expects
 * paging to disappear. Next it clears the rule from the grid filter layer and expects three pages,
 * then resets and expects two pages again. A finally block restores both report headers so that a
 * failed assertion does not leave the page changed for later tests.
 */
#region

using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;

#endregion

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {
        #region Test Constant


        #endregion

        /// <summary>
        /// NUnit runs this as one long test, so any failed assertion stops it at that point; only
        /// the finally block below still runs.
        /// </summary>
        [Test]
        public void RuleFilter()
        {
            // The lambda is handed a WebDriver by the runner, and every page model below is built
            // on that one driver session. All waits and clicks therefore run in order on the same
            // browser page.
            WebTestRunner.RunTest(
                driver =>
                {
                    // open the page
                    HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "RuleFilterPage");
                    // Waits for the portal spinner before any component is looked up by ID.
                    // Without this wait, the viewers may not exist yet when GetComponentByID
                    // searches for them.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                    // Viewer parts are found by their component IDs on the page, not by position.
                    // The "left" and "right" names here are only labels used by this test.
                    ReportViewerPart leftReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(
                        "a93d7783-1409-4313-9926-aec324d62b9b");
                    // Both viewers are put in grid mode before any check, because the column-based
                    // assertions below only apply to GridView.
                    leftReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    ReportViewerPart rightReportViewer =
                        homePage.GetComponentByID<ReportViewerPart>("09c262e0-b314-4b82-9cf9-e683d93f580b");
                    // The right viewer starts in grid mode, and every later view switch for it
                    // begins from this state.
                    rightReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Verify that default grid is loaded with rule filter.
                    leftReportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0,
                        new string[] {"Alice", "Bob", "Carol", "Carol"},
                        "First Name Column values are not matching according to set rule filter");

                    // Everything that changes the right viewer's state runs inside try, so the
                    // finally block can reset both headers even when an assertion throws part way
                    // through.
                    try
                    {
                        // VErify that default grid get loaded with default top 5 ecords and pagination bar is displayed with two pages.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.GridView.IsViewLoaded(),
                            "Fail: Report viewer with runtime editable rule filter is not loaded with default grid view.");

                        // The left viewer lists all four filtered rows at once, while the right
                        // viewer splits the same rows two per page. Page 1 holds Alice and Bob and
                        // page 2 holds Carol and Carol, which gives the two pages checked here.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.HasPagingControlsDisplayed(2),
                            "Fail: Pagination bar is not diaplayed on grid view of reportViewer with RuntimeEditable RuleFilter.");

                        rightReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0,
                            new string[] {"Alice", "Bob"},
                            "Fail: Not getting expected values on first page of reportViewer with RuntimeEditable RuleFilter");

                        // Go to Second page.
                        rightReportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Each navigation click reloads the grid, so the spinner must be gone
                        // before the next page's values are read. Otherwise the old page's cells
                        // could be asserted.
                        rightReportViewer.WaitUntilSpinnerGone();

                        // Page 2 shows the last two of the four filtered rows, which confirms two
                        // rows per page.
                        rightReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0,
                            new string[] {"Carol", "Carol"},
                            "Fail: Not getting expected values on Second pagd of reportViewer with RuntimeEditable RuleFilter");

                        // Next is clicked while already on the last page, page 2 of 2.
                        rightReportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Waits for any reload that the Next click may trigger before checking
                        // which page is active.
                        rightReportViewer.WaitUntilSpinnerGone();


                        // The assertion expects the grid to stay on page 2 when Next is clicked
                        // there. In other words, Next on the last page must not move past it or
                        // wrap round to page 1.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.HasPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on second page of reportViewer with RuntimeEditable RuleFilter's grid view.");

                        // Go to text view and verify pagination for text view.
                        // Step 3 : Go to Text Mode.
                        CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, rightReportViewer);

                        // The view switch happens while the grid is on page 2, so the text view is
                        // checked against that page and not against page 1.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.TextView.IsViewLoaded(),
                            "Fail: Report viewer with runtime editable rule filter is not loaded with textlist view when switching from grid view.");

                        // The true argument is passed to each IsPaginationBarDisaplyed call. Later
                        // in the test the same call is negated to check that the bar is absent.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.TextView.Pagination.IsPaginationBarDisaplyed(true),
                            "Fail: Pagination bar is not diaplayed on textlist view of reportViewer with RuntimeEditable RuleFilter.");

                        // Carol, Carol is page 2's content, which shows the text view kept the
                        // grid's current page across the mode switch.
                        rightReportViewer.ReportViewer.TextView.AssertExpectedRowValues(new string[] {"Carol", "Carol"},
                            "Fail: Not getting expected value on second row on second page of report viewer with RuntimeEditable RuleFilter's textlist view ",
                            2);

                        // Go to second page and verify page button active.
                        rightReportViewer.ReportViewer.TextView.Pagination.ClickOnNavigationButton(
                            NavigationButton.Next);
                        // Waits for the reload after the Next click before reading the active
                        // page.
                        rightReportViewer.WaitUntilSpinnerGone();

                        // Because the view is already on its last page, the Next click is expected
                        // to leave page 2 active, just as in the grid.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.TextView.Pagination.IsPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on second page of reportViewer with RuntimeEditable RuleFilter's textlist view.");

                        // Go to Cells mode and perform paging.
                        CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, rightReportViewer);
                        // The Cells view is entered from the text view while still on page 2. The
                        // same three checks follow: the view loads, the pagination bar shows, and
                        // page 2 holds Carol, Carol.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.CellView.IsViewLoaded(),
                            "Fail: Report viewer with runtime editable rule filter is not loaded with layoutBased view when switching from text view.");
                        // Checks that the Cells view shows its pagination bar after the switch.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.CellView.Pagination.IsPaginationBarDisaplyed(true),
                            "Fail: Pagination bar is not diaplayed on layoutBased view of reportViewer with RuntimeEditable RuleFilter.");

                        // Checks that the Cells view is still on page 2 after switching from the
                        // text view.
                        rightReportViewer.ReportViewer.CellView.AssertExpectedRowValues(new string[] {"Carol", "Carol"},
                            "Fail: Not getting expected value on second row on second page of report viewer with RuntimeEditable RuleFilter's layoutBased view ",
                            2);

                        // Go to second page and verify page button active.
                        rightReportViewer.ReportViewer.CellView.Pagination.ClickOnNavigationButton(
                            NavigationButton.Next);
                        // Waits for the reload after the Next click before reading the active
                        // page.
                        rightReportViewer.WaitUntilSpinnerGone();

                        // As in the grid and text views, Next on the final page must keep page 2
                        // active.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.CellView.Pagination.IsPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on second page of reportViewer with RuntimeEditable RuleFilter's layoutBased view.");

                        // Go to RichText mode and perform paging.
                        // Step 7: Get into RichText mode.
                        CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, rightReportViewer);

                        // verify that report is loaded with default view mode and grid per page.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.BlurbView.IsViewLoaded(),
                            "Fail: Report viewer with runtime editable rule filter is not loaded with RichText view when switching from layoutBased view.");
                        // The rich-text mode is ReportViewMode.Blurb here. Its pagination bar is
                        // checked the same way as in the other views.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.BlurbView.Pagination.IsPaginationBarDisaplyed(true),
                            "Fail: Pagination bar is not diaplayed on RichText view of reportViewer with RuntimeEditable RuleFilter.");

                        // The Blurb view is also expected to open on page 2, so the page position
                        // has survived three view switches in a row.
                        rightReportViewer.ReportViewer.BlurbView.AssertExpectedRowValues(new string[] {"Carol", "Carol"},
                            "Fail: Not getting expected value on second row on second page of report viewer with RuntimeEditable RuleFilter's RichText view ",
                            2);

                        // Go to second page and verify page button active.
                        rightReportViewer.ReportViewer.BlurbView.Pagination.ClickOnNavigationButton(
                            NavigationButton.Next);
                        // Waits for the reload after the Next click before reading the active
                        // page.
                        rightReportViewer.WaitUntilSpinnerGone();

                        // This ends the pre-edit paging checks. The rule is changed next, and its
                        // effect is checked while still in Blurb mode.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.BlurbView.Pagination.IsPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on second page of reportViewer with RuntimeEditable RuleFilter's RichText view.");


                        // Edit rule and edit input from runtime filter and verify that paging bar gets displayed by resetting view.


                        // Edit rule and verify changes reflected, Paging bar displayed.
                        // Step 9: Click on Edit link on runtime editable filters.
                        rightReportViewer.ReportViewer.RuntimeFilter.ClickOnEditLink();


                        // The outer dialog is found by its title text after the Edit link is
                        // clicked. It stays open while two more dialogs are stacked on top of it.
                        PropertyGridDialog editFiltersDialog = rightReportViewer.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                        //Step 10: dialog get loaded with elements
                        // verify that rule editor is displayed.
                        // change rule.
                        var ruleEditor =
                            editFiltersDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>("Rule");
                        // PickValue on the Rule editor opens a second dialog titled "Edit". That
                        // dialog is built by title just below, after a longer spinner wait.
                        ruleEditor.PickValue();

                        // A 5-second wait is used here and after opening the input editor, longer
                        // than the 2 seconds at page load, because these steps load a new dialog.
                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                        //Step 10.1: Edit rule dialog open.
                        PropertyGridDialog editRuleDialog =
                            new PropertyGridDialog(homePage, "Edit", true, true);
                        //Step 10.2: rule fields editor is get loaded with all the elements and is filled with value.
                        var ruleIdEditor = editRuleDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>(
                            "[Rule Information,RuleId]");
                        // Picks an existing BinaryDecision element named HeightRule instead of
                        // creating one. The result is checked right after with a waiting match,
                        // because the editor updates asynchronously.
                        ruleIdEditor.CreatePickOrEditEntity(EntityAction.Pick,
                            ElementType.BinaryDecision, "HeightRule", null, true);

                        // verify that entity gets picked and editors gets updated.
                        FrameworkUnitTestAssertion.Assert(
                            ruleIdEditor.MatchSelectedEntityWithWait("HeightRule"),
                            "Fail: Not getting expected entity as selected on selectElementRegistration editor, expected 'HeightRule' as selected but getting '" +
                            ruleIdEditor.SelectedEntity + "'.");

                        // The UpdateRuleDataTrigger editor is looked up by data path in the same
                        // Rule Information group as RuleId.
                        var updateRuleDataTrigger =
                            editRuleDialog.PropertyGrid.GetEditorByDataPath<UpdateRuleDataTriggerEditor>(
                                "[Rule Information,UpdateRuleDataTrigger]");

                        // Runs after the new rule is picked and before the Rule Inputs editor is
                        // used, so the input edited next belongs to the rule just chosen.
                        updateRuleDataTrigger.UpdateInput();

                        // Gets the Rule Inputs list editor; its entry at index 0 is the one that
                        // will be edited.
                        var ruleInputEditor =
                            editRuleDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(
                                "Rule Inputs");
                        // Open edit input dialog.
                        ruleInputEditor.Edit(0);
                        // Edit(0) opens the first rule input in a third dialog, which is found by
                        // its title once the spinner has cleared.
                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                        // Builds the page model for the third dialog by its title.
                        PropertyGridDialog editRuleInputDialog =
                            new PropertyGridDialog(homePage, "Edit Rule Inputs", true, true);

                        // The Report Field combo is opened with its drop-down button before an
                        // item is selected from its list.
                        var fieldEditor =
                            editRuleInputDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Report Field");
                        // Opens the drop-down so that the height item can be chosen.
                        fieldEditor.ClickOnDropDownButton();
                        // Maps the first rule input to the height field.
                        fieldEditor.SelectItem("height");
                        // The column-editor flag is set before submitting each nested dialog, but
                        // not for the outer filters dialog submitted later.
                        editRuleInputDialog.IsColumnPropertyEditorDialog = true;
                        // Submits the innermost dialog first. Dialogs are closed from the
                        // innermost outward, and each submit is followed by a check that its
                        // property grid has closed.
                        editRuleInputDialog.SubmitValueOnPropertyGrid();

                        // verify that editRuleInputDialog gets closed.
                        FrameworkUnitTestAssertion.Assert(editRuleInputDialog.PropertyGrid.IsPropertyGridClosed(),
                            "Fail: 'Edit Rule Input' dialog does not get closed, after clicking on its ok button. ");

                        // Sets the column-editor flag on the Edit dialog before it is submitted.
                        editRuleDialog.IsColumnPropertyEditorDialog = true;
                        // Submits the Edit dialog once the rule input dialog above it has closed.
                        editRuleDialog.SubmitValueOnPropertyGrid();

                        // Checks that the Edit dialog has closed before the outer dialog is
                        // submitted.
                        FrameworkUnitTestAssertion.Assert(editRuleDialog.PropertyGrid.IsPropertyGridClosed(),
                            "Fail: 'Edit' dialog does not get closed, after clicking on its ok button. ");

                        // Submitting the outer dialog applies the edited rule to the report. The
                        // checks that follow rely on the viewer having reloaded with the new rule.
                        editFiltersDialog.SubmitValueOnPropertyGrid();

                        // verify that editFiltersDialog gets closed.
                        FrameworkUnitTestAssertion.Assert(editFiltersDialog.PropertyGrid.IsPropertyGridClosed(),
                            "Fail: 'Runtime Editable Filters' dialog does not get closed, after clicking on its Filter button. ");


                        // Verify that paging bar is not displayed, but reflects new changes.
                        FrameworkUnitTestAssertion.Assert(!rightReportViewer.ReportViewer.BlurbView.Pagination.IsPaginationBarDisaplyed(true),
                            "Fail:After changing rule, expected pagination bar to not diaplayed on RichText view of reportViewer with RuntimeEditable RuleFilter, but its displayed.");

                        // With the new rule, only two Carol rows remain. Two rows fit on one page,
                        // so no pagination bar is expected, yet the rows are still shown.
                        rightReportViewer.ReportViewer.BlurbView.AssertExpectedRowValues(new string[] { "Carol", "Carol"},
                            "Fail: After changing rule, not getting expected value on report viewer with RuntimeEditable RuleFilter's RichText view ",
                            2);


                        // Go to grid view and verify changes.
                        CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, rightReportViewer);
                        // Switching back to grid is checked the same way as the earlier switches,
                        // but here paging is expected to be absent.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.GridView.IsViewLoaded(),
                            "Fail: Report viewer with runtime editable rule filter is not loaded with grid view when switching from RichText view.");
                        // The paging controls check is negated here, so it passes only when the
                        // two-page controls are not shown.
                        FrameworkUnitTestAssertion.Assert(!rightReportViewer.ReportViewer.HasPagingControlsDisplayed(2),
                            "Fail:After changing rule, expected pagination bar to not diaplayed on grid view of reportViewer with RuntimeEditable RuleFilter, but its displayed.");

                        // The grid shows the same two rows as the Blurb view, so the rule change
                        // applies to every view mode.
                        rightReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0,
                            new string[] { "Carol", "Carol"},
                            "Fail: After changing rule, Not getting expected value on report viewer with RuntimeEditable RuleFilter's grid view ");

                        // Step 10.4: Remove rule and verify pagination gets applied.
                        GridViewFilterLayer gridViewFilterDialog =
                            rightReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();

                        // Remove the rule with the clear button and apply the changes.
                        ruleEditor =
                            gridViewFilterDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>("Rule");
                        // Clear empties the Rule editor in the grid filter layer, which removes
                        // the rule without going through the edit dialogs.
                        ruleEditor.Clear();

                        // Applying the filter layer reloads the report without the rule, so the
                        // spinner wait must follow before paging is checked.
                        gridViewFilterDialog.Apply();
                        // Waits for the reload after the filter is applied.
                        rightReportViewer.WaitUntilSpinnerGone();

                        // then verify that it has first and second page and clicking on next button  go to second page.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.HasPagingControlsDisplayed(2),
                            "Fail:After removing rule, expected pagination bar to diaplayed on grid view of reportViewer with RuntimeEditable RuleFilter, but its not displayed.");
                        // Go to Second page.
                        rightReportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Waits for the reload after moving to page 2.
                        rightReportViewer.WaitUntilSpinnerGone();


                        // After clearing the rule, the rows are again split two per page, so page
                        // 2 is no longer the last page.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.HasPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on reportViewer with RuntimeEditable RuleFilter's grid view.");

                        // Go to third page and verify page button active.
                        rightReportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Waits for the reload after moving to page 3.
                        rightReportViewer.WaitUntilSpinnerGone();


                        // Page 3 is active, so without the rule there are three pages. With two
                        // rows per page and one row on page 3, that is 2 + 2 + 1 = 5 rows.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.HasPageActive(3, 5),
                            "Fail: Expected third page to be active when clicked on next button on reportViewer with RuntimeEditable RuleFilter's grid view.");

                        // The final page holds the single leftover Carol row.
                        rightReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0,
                            new string[] { "Carol" },
                            "Fail: After removing rule, Not getting expected value on report viewer with RuntimeEditable RuleFilter's grid view ");

                        // Go to layout based mode and perform paging.
                        CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, rightReportViewer);
                        // The Cells view is entered from grid while on page 3, and it keeps that
                        // page.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.CellView.IsViewLoaded(),
                            "Fail: Report viewer with runtime editable rule filter is not loaded with layoutBased view when switching from grid view.");
                        // Checks that the Cells view shows its pagination bar after the rule is
                        // removed.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.CellView.Pagination.IsPaginationBarDisaplyed(true),
                            "Fail:After removing rule, expected pagination bar to diaplayed on layout based view of reportViewer with RuntimeEditable RuleFilter, but its not displayed.");

                        // Confirms that the page position carries over from grid to Cells here
                        // too.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.CellView.Pagination.IsPageActive(3, 5),
                            "Fail: Expected third page to be active when switched from grid view on reportViewer with RuntimeEditable RuleFilter's cell view.");

                        // Checks that page 3 of the Cells view holds only the single Carol row.
                        rightReportViewer.ReportViewer.CellView.AssertExpectedRowValues(new string[] { "Carol" },
                            "Fail: After removing rule, Not getting expected value on third page of report viewer with RuntimeEditable RuleFilter's layoutBased view ",
                            2);

                        // Remain on same page and click on reset link and verify first page is displayed.
                        rightReportViewer.ReportViewer.RuntimeFilter.ClickOnResetLink();
                        // Reset reloads the viewer, so the spinner must clear before the active
                        // page is read.
                        rightReportViewer.WaitUntilSpinnerGone();
                        // Reset returns the viewer to page 1 even though it was on page 3 before.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.CellView.Pagination.IsPageActive(1, 5),
                            "Fail: Expected first page to be active after resetting rule filter on reportViewer with RuntimeEditable RuleFilter's cell view.");

                        // Go to second page and verify page button active.
                        rightReportViewer.ReportViewer.CellView.Pagination.ClickOnNavigationButton(
                            NavigationButton.Next);
                        // Waits for the reload after moving to page 2.
                        rightReportViewer.WaitUntilSpinnerGone();
                        // Checks that page 2 is active after the first Next click in the Cells
                        // view.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.CellView.Pagination.IsPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on reportViewer with RuntimeEditable RuleFilter's layout based view.");

                        // A second Next click from page 2 checks where the last page is after the
                        // reset.
                        rightReportViewer.ReportViewer.CellView.Pagination.ClickOnNavigationButton(
                            NavigationButton.Next);
                        // Waits for any reload that the second Next click may trigger.
                        rightReportViewer.WaitUntilSpinnerGone();

                        // Expecting page 2 to stay active means there are only two pages now. That
                        // implies the reset brought back the rule-filtered four rows instead of
                        // the five unfiltered ones.
                        FrameworkUnitTestAssertion.Assert(
                            rightReportViewer.ReportViewer.CellView.Pagination.IsPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on second page of reportViewer with RuntimeEditable RuleFilter's layout based view.");

                        // Carol, Carol on page 2 matches the filtered data seen at the start of
                        // the test.
                        rightReportViewer.ReportViewer.CellView.AssertExpectedRowValues(new string[] {"Carol", "Carol"},
                            "Fail:After resetting rule filter, Not getting expected value on second row on second page of report viewer with RuntimeEditable RuleFilter's layout based view ",
                            2);

                        // Go to grid view and verify that second page is still active.
                        CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, rightReportViewer);
                        // Checks that the grid view loads after switching from the Cells view.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.GridView.IsViewLoaded(),
                            "Fail: Report viewer with runtime editable rule filter is not loaded with grid view when switching from layout based view.");

                        // Whether the grid keeps page 2 from the Cells view or starts at page 1,
                        // clicking Next here should land on page 2. That is because page 2 is the
                        // last page.
                        rightReportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Waits for the reload after the Next click.
                        rightReportViewer.WaitUntilSpinnerGone();

                        // Checks that page 2 is active in the grid view.
                        FrameworkUnitTestAssertion.Assert(rightReportViewer.ReportViewer.HasPageActive(2, 5),
                            "Fail: Expected second page to be active when clicked on next button on second page of reportViewer with RuntimeEditable RuleFilter's grid view.");

                        // Checks that the grid shows the same two filtered rows as the Cells view
                        // on page 2.
                        rightReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0,
                            new string[] { "Carol", "Carol" },
                            "Fail: After changing rule, Not getting expected value on report viewer with RuntimeEditable RuleFilter's grid view ");

                    }
                    finally
                    {
                        // Restores the right viewer first, since it is the one this test changed.
                        // This runs whether or not the assertions above passed.
                        rightReportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        // The left viewer is reset too, although it was only put into grid mode.
                        // This leaves both viewers on the page in their reset state.
                        leftReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }
                });
        }
    }
}
