using System;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PageControls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Actions
{
    /// <summary>
    /// Test fixture for testing operations on the Report View Control Module
    /// </summary>
    [FrameworkUnitTestCategory(new string[] { "Page Controls", "Page Action Controls" })]
    [NUnit.Framework.TestFixture]
    public class ReportViewActionBarTest : BaseUnitTest
    {
        // Every test opens its page from this one folder, so the page names passed to HomePage
        // must exist inside it.
        private const string FolderID = "53ce3946-bccf-11e8-9bed-e0d55e923878";

        /// <summary>
        /// Verify:
        /// -Include all actions flag is working properly
        /// -Order of the action in action bar are in specified order.
        /// -Help messages is properly displayed(Configured in resource file) on hover
        /// -Tool tip and display name are properly displayed
        /// -When clicking on the actions menu is appearing and Performing the expected operation
        /// </summary>
        [NUnit.Framework.Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FolderID, "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // The IDs are component IDs on the page designer, not DOM IDs; an ID that changes
                // on the page breaks only the lookup that uses it.
                ReportViewActionBar reportActionBarWithShowAllButton = homePage.GetComponentByID<ReportViewActionBar>("02c4613c-18d9-480d-9e3a-fb5f16fb740f");
                ReportViewActionBar reportActionBarWithNotShowAllButton = homePage.GetComponentByID<ReportViewActionBar>("3e1bab35-41c7-406b-b6a0-de5d3a549e6c");
                ReportViewActionBar reportActionBarInitiallyHidden = homePage.GetComponentByID<ReportViewActionBar>("af5ab3ba-21b2-4188-a899-b1234914260b");
                ReportViewActionBar reportActionBarInitiallyDisable = homePage.GetComponentByID<ReportViewActionBar>("70d352b4-5d9a-4afd-aadf-f7b62ad26b46");
                ReportViewActionBar reportActionBarWithCSSStyle = homePage.GetComponentByID<ReportViewActionBar>("530953e7-d57c-4543-8401-766c67bf6a42");
                ReportViewActionBar reportActionBarWithGivenNumberOfAction = homePage.GetComponentByID<ReportViewActionBar>("ec57b423-57c2-4f01-a869-aa620188c723");

                // Step 1: check reportActionBarWithShowAllButton is visible and reportActionBarInitiallyHidden is not visible
                FrameworkUnitTestAssertion.Assert(reportActionBarWithShowAllButton.IsVisible, "Fail: reportActionBarWithShowAllButton is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(reportActionBarInitiallyHidden.IsVisible == false, "Fail: reportActionBarInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                // Step 2: check reportActionBarWithNotShowAllButton is enable and reportActionBarInitiallyDisable is not enable
                FrameworkUnitTestAssertion.Assert(reportActionBarWithNotShowAllButton.IsEnable == true, "Fail: reportActionBarWithNotShowAllButton is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(reportActionBarInitiallyDisable.IsEnable == false, "Fail: reportActionBarInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // Step 3: hover over help message icon and assert the configured message on report is properly displayed for reportActionBarWithNotShowAllButton
                FrameworkUnitTestAssertion.Assert(reportActionBarWithNotShowAllButton.HelpMessage== WebTestConstants.HelpMessage, "Fail: Help message does not matched on reportActionBarWithNotShowAllButton. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + reportActionBarWithNotShowAllButton.HelpMessage + "'");

                // Step 4: Verify that the All button appears only on reportActionBarWithShowAllButton and not on reportActionBarWithNotShowAllButton
                FrameworkUnitTestAssertion.Assert(reportActionBarWithShowAllButton.ActionBar.HasActionByCategory(ActionCategory.Secondary, "All") == true, "Fail : 'All' action button is not displayed on reportActionBarWithNotShowAllButton, after making its 'Show All Action' property as True.");
                FrameworkUnitTestAssertion.Assert(reportActionBarWithNotShowAllButton.ActionBar.HasActionByCategory(ActionCategory.Secondary, "All") == false, "Fail : 'All' action button is displayed on reportActionBarWithNotShowAllButton, after making its 'Show All Action' property as False.");

                // Step 5: Click on All button of reportActionBarWithShowAllButton make sure menu of all action appears
                reportActionBarWithShowAllButton.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                // A fresh ContextMenu is built after each click because the menu element is
                // rendered only once an action is clicked; an earlier instance would point at a
                // menu that is gone.
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'All' button of reportActionBarWithShowAllButton.");
                // Six is the full action set of the report; an extra or removed action on the
                // report changes this count and the filter test's count of 6 alike.
                FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 6, "Fail : RVSP : Number of actions present on action menu is not matching to expected number of actions, expected '6' but getting '" + contextMenu.GetActionCount() + "' ");

                // Step 6: Verify reportActionBarWithGivenNumberOfAction shows only configured number of actions e.g. 4 actions
                FrameworkUnitTestAssertion.Assert(reportActionBarWithGivenNumberOfAction.ActionBar.GetActionCountByCategory(ActionCategory.Primary) == 4,
                   "Fail: Number of Primary Action shown on reportActionBarWithGivenNumberOfAction is not matching to expected number of primary actions, expected '4' but getting '" + reportActionBarWithGivenNumberOfAction.ActionBar.GetActionCountByCategory(ActionCategory.Primary) + "' ");
                // Zero primary actions is the default count when no number is configured, so this
                // also guards against a default that shows actions.
                FrameworkUnitTestAssertion.Assert(reportActionBarWithNotShowAllButton.ActionBar.GetActionCountByCategory(ActionCategory.Primary) == 0,
                  "Fail: Default number of Primary Action shown on reportActionBarWithNotShowAllButton is not matching to expected number of primary actions, expected '0' but getting '" + reportActionBarWithNotShowAllButton.ActionBar.GetActionCountByCategory(ActionCategory.Primary) + "' ");

                // Step 7: Verify configured action for Primary are shown
                reportActionBarWithGivenNumberOfAction.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "DEPENDENCIES", "MANAGE", "DELETE", "EDIT" }, "Fail : Expected primary action is not shown on reportActionBarWithGivenNumberOfAction");

                // Step 8: Verify on clicking over MANAGE primary action of reportActionBarWithGivenNumberOfAction a menu is displayed
                // contained with add comment action
                reportActionBarWithGivenNumberOfAction.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "MANAGE");
                // Reassigned instead of reused so the lookup targets the MANAGE menu, not the
                // 'All' menu opened in Step 5.
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Add Comment About [PersonInfo]", 5), "Fail: 'Add Comment About [PersonInfo]' Action is not displayed after clicking on 'Manage' action. ");

                // Step 9: Verify add comment dialog is popped up on clicking over Add Comment About [PersonInfo] an dhow expected title
                contextMenu.ClickOnAction("Add Comment About [PersonInfo]");
                // The dialog is located by its title and the ".ui-dialog-content" selector; the
                // title must match the action label exactly, brackets included.
                AddCommentDialog commentDialoginSampleArea = new AddCommentDialog(homePage, "Add Comment About [PersonInfo]", ".ui-dialog-content", false, false);
                FrameworkUnitTestAssertion.Assert(commentDialoginSampleArea.GetTitle() == "Add Comment About [PersonInfo]", "Fail: Title of Comment Dialog does not matched, Expected 'Add Comment About [PersonInfo]', but getting '" + commentDialoginSampleArea.GetTitle() + "' ");
                // The dialog is closed before Step 10 so that it does not cover the action bar
                // while its secondary actions are counted.
                commentDialoginSampleArea.Close();

                // Step 10: Verify reportActionBarWithGivenNumberOfAction shows only configured number of Secondary actions e.g. 2 actions
                FrameworkUnitTestAssertion.Assert(reportActionBarWithGivenNumberOfAction.ActionBar.GetActionCountByCategory(ActionCategory.Secondary) == 2,
                   "Fail: Number of Secondary Action shown on reportActionBarWithGivenNumberOfAction is not matching to expected number of primary actions, expected '2' but getting '" + reportActionBarWithGivenNumberOfAction.ActionBar.GetActionCountByCategory(ActionCategory.Secondary) + "' ");
                FrameworkUnitTestAssertion.Assert(reportActionBarWithNotShowAllButton.ActionBar.GetActionCountByCategory(ActionCategory.Secondary) == 0,
                  "Fail: Default number of Secondary Action shown on reportActionBarWithNotShowAllButton is not matching to expected number of secondary actions, expected '0' but getting '" + reportActionBarWithNotShowAllButton.ActionBar.GetActionCountByCategory(ActionCategory.Secondary) + "' ");

                // Step 11: Verify set secondary actions for are available on report
                reportActionBarWithGivenNumberOfAction.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new string[] { "Import/Export", "Add" }, "Fail : Expected secondary action is not shown on reportActionBarWithGivenNumberOfAction");

                // Step 12: Verify clicking on Import/Export action secondary action shows menu with export options
                reportActionBarWithGivenNumberOfAction.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Import/Export");
                ContextMenu importExportContextmenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(importExportContextmenu.IsVisibleWithWait(5), "Action Menu is not visible when clicked on Import/Export");
                FrameworkUnitTestAssertion.Assert(importExportContextmenu.HasActionPresent("Export", 5), "Action menu displayed but does not contain 'Export' action ");

                // Step 13: Verify export dialog is popped up on clicking on Export, from action menu of Import/Export action
                importExportContextmenu.ClickOnAction("Export");
                // The dialog title carries the report's data type name, so renaming that type on
                // the test page breaks this lookup.
                PropertyGridDialog exportDialog = new PropertyGridDialog(homePage, "Export PersonInfoSecondData");
                FrameworkUnitTestAssertion.Assert(exportDialog.IsDialogDisplayed(), "Fail: Export dialog is not displayed");
                exportDialog.Close();
                // Checked after Close so that a dialog left open cannot block the style checks
                // that follow.
                FrameworkUnitTestAssertion.Assert(exportDialog.IsDialogClosed(), "Export dialog is still visible even after closing the dialog by clicking on the cross icon.");

                // Step 14: Verify CSS style is applied on all the action on clicking of which show a context menu
                reportActionBarWithCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "DEPENDENCIES", "background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on 'DEPENDENCIES' Primary Action of reportActionBarWithCSSStyle");
                reportActionBarWithCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "DEPENDENCIES", "border-style", "solid", "Fail: Expected border-style is not applied on 'DEPENDENCIES' Primary Action of reportActionBarWithCSSStyle");
                // The alpha here is 255 while the background colors use 1; each string must match
                // what the browser reports for that property, so keep them as they stand.
                reportActionBarWithCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on 'All' Secondary Action of reportActionBarWithCSSStyle");
                reportActionBarWithCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-width", "4px", "Fail: Expected border-width is not applied on 'All' Secondary Action of reportActionBarWithCSSStyle");
                // Clicking 'All' opens the menu whose style Step 15 checks; the click must come
                // before the menu assertions.
                reportActionBarWithCSSStyle.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                contextMenu = new ContextMenu(driver);

                // Step 15: Verify CSS style is applied on any action menu of any button to which CSS is applied
                contextMenu.AssertActionMenuStyle("background-color", "rgba(0, 128, 0, 1)", "Fail: Expected background-color is not applied on action menu of reportActionBarWithCSSStyle");
                contextMenu.AssertActionMenuStyle("border-style", "solid", "Fail: Expected border-style is not applied on action menu of reportActionBarWithCSSStyle");
                contextMenu.AssertActionMenuStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on action menu of reportActionBarWithCSSStyle");
                contextMenu.AssertActionMenuStyle("border-width", "2px", "Fail: Expected border-width is not applied on action menu of reportActionBarWithCSSStyle");
            });
        }

        /// <summary>
        /// Verify:
        /// -Action filter is functioning properly when no filter, primary action only filter and primary action only filter
        /// -Action display info override is working properly
        /// -Override action display type for primary and secondary buttons is properly displayed
        /// </summary>
        [NUnit.Framework.Test]
        public void ActionFilterTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This test uses its own page, so the same component ID below points at a
                // different component than in BasicPropertyTest.
                HomePage homePage = new HomePage(driver, FolderID, "FilterReportActionPage");
                // Waits until the spinner is gone instead of for a fixed span, since this page
                // holds more report bars to load.
                homePage.WaitUntilSpinnerGone();

                // Same ID as the show-all bar on BasicPropertyTestPage; IDs are only unique within
                // a page.
                ReportViewActionBar reportActionBarWithNoFilter = homePage.GetComponentByID<ReportViewActionBar>("02c4613c-18d9-480d-9e3a-fb5f16fb740f");
                ReportViewActionBar reportActionBarWithDeleteActionFilter = homePage.GetComponentByID<ReportViewActionBar>("cb51005e-f5d2-4fc7-9780-03774b8722ad");
                ReportViewActionBar reportActionBarWithDeleteEditActionFilter = homePage.GetComponentByID<ReportViewActionBar>("5b86892b-b4b5-4efa-90d5-299148296ad1");
                ReportViewActionBar reportActionBarWithManageCommentActionFilter = homePage.GetComponentByID<ReportViewActionBar>("34e80578-e559-41d4-b167-e2ed2780c3f2");
                ReportViewActionBar reportActionBarWithOverrideDisplayInfo = homePage.GetComponentByID<ReportViewActionBar>("5f9e5b4b-ae30-4fff-abb7-4ed8e36b71fc");
                ReportViewActionBar reportActionBarWithOverrideDisplayType = homePage.GetComponentByID<ReportViewActionBar>("b48f1a66-92fd-4658-b416-c19bdd05a8d6");

                // Step 1: Verify reportActionBarWithNoFilter has all its actions i.e. 6 actions
                int actionCount = reportActionBarWithNoFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                // With no filter all six actions appear as primary, in line with the six entries
                // of the 'All' menu in BasicPropertyTest.
                FrameworkUnitTestAssertion.Assert(actionCount == 6, "Fail : reportActionBarWithNoFilter does not have expected number of action. Expected count as '6' , but getting action count as '" + actionCount + "'");

                // Step 2: Verify action on reportActionBarWithDeleteActionFilter only shows an action which is set in its filter
                actionCount = reportActionBarWithDeleteActionFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                FrameworkUnitTestAssertion.Assert(actionCount == 1, "Fail : Action on reportActionBarWithDeleteActionFilter filtered by only single action. but getting action count as '" + actionCount + "'");

                // Step 3: Verify reportActionBarWithDeleteActionFilter has expected action Delete 
                reportActionBarWithDeleteActionFilter.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "DELETE" }, "Fail : Expected primary action is not shown on reportActionBarWithDeleteActionFilter");

                // Step 4: Verify action on reportActionBarWithDeleteEditActionFilter only shows two action which are configured
                actionCount = reportActionBarWithDeleteEditActionFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                FrameworkUnitTestAssertion.Assert(actionCount == 2, "Fail : Action on reportActionBarWithDeleteEditActionFilter filtered by two action. but getting action count as '" + actionCount + "'");

                // Step 5: Verify reportActionBarWithDeleteEditActionFilter has two expected action
                reportActionBarWithDeleteEditActionFilter.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "DELETE", "EDIT" }, "Fail : Expected primary action is not shown on reportActionBarWithDeleteEditActionFilter");

                // Step 6: Verify reportActionBarWithManageCommentActionFilter has actions as per its filter 
                reportActionBarWithManageCommentActionFilter.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "MANAGE" }, "Fail : Expected primary action is not shown on reportActionBarWithManageCommentActionFilter");

                // Step 7: Verify context menu of "Manage" action is as expected
                reportActionBarWithManageCommentActionFilter.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "MANAGE");
                ContextMenu contextmenu = new ContextMenu(driver);
                // No visibility wait comes before this click, so it relies on ClickOnAction
                // finding the menu once it is rendered.
                contextmenu.ClickOnAction("Add Comment About [PersonInfo]");
                AddCommentDialog commentDialoginSampleArea = new AddCommentDialog(homePage, "Add Comment About [PersonInfo]", ".ui-dialog-content", false, false);
                FrameworkUnitTestAssertion.Assert(commentDialoginSampleArea.GetTitle() == "Add Comment About [PersonInfo]", "Fail: Title of Comment Dialog does not matched, Expected 'Add Comment About [PersonInfo]', but getting '" + commentDialoginSampleArea.GetTitle() + "' ");
                commentDialoginSampleArea.Close();


                // Step 8: Verify display info is properly overriden
                reportActionBarWithOverrideDisplayInfo.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "NEW EDIT ACTION" }, "Fail : Expected primary action name which is overriden is not shown on reportActionBarWithOverrideDisplayInfo");
                // Overridden names are compared as shown, casing included, so the upper-case and
                // mixed-case labels come from the override settings, not from the original
                // actions.
                reportActionBarWithOverrideDisplayInfo.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new string[] { "ADD COMMENT", "New Category Action" }, "Fail : Expected Secondary action name which is overriden is not shown on reportActionBarWithOverrideDisplayInfo");

                reportActionBarWithOverrideDisplayInfo.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "New Category Action");
                ContextMenu contextAction = new ContextMenu(driver);
                // Actions grouped under the new category appear only in its menu, not on the bar
                // itself.
                contextAction.AssertExpectedActions(new string[] { "Delete", "Get Person Info ID" }, "Fail: Action menu of New Category Action does not contain expected actions");

                // Step 9: Verify the display type is properly overriden
                reportActionBarWithOverrideDisplayType.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "ADD COMMENT", "CATEGORY" }, "Fail :Overridem Disaplay Type, Expected primary action is not shown on reportActionBarWithOverrideDisplayType");
                // Delete is moved to the secondary group by the override, the reverse of its
                // default place in the filter steps above.
                reportActionBarWithOverrideDisplayType.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new string[] { "Delete" }, "Fail :Overridem Disaplay Type, Expected primary action is not shown on reportActionBarWithOverrideDisplayType");

                reportActionBarWithOverrideDisplayType.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "CATEGORY");
                ContextMenu conetxtMenuSecondCategory = new ContextMenu(driver);
                // Menu entries keep their original casing, unlike the upper-case labels on primary
                // buttons.
                conetxtMenuSecondCategory.AssertExpectedActions(new string[] { "Edit", "Move To" }, "Fail: Action menu of 'CATEGORY' primary action does not contain expected actions");
            });
        }

        /// <summary>
        /// Verify translation on report action buttons
        /// </summary>
        [NUnit.Framework.Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Step 1: Open desired page with report view component
                HomePage homePage = new HomePage(driver, FolderID, "BasicPropertyTestPage", "TRANSLATION ACCOUNT", "PASSWORD_PLACEHOLDER");
                // A longer wait than in BasicPropertyTest, since this login loads translated
                // resources first.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Despite the variable name, this is the bar with the configured number of
                // actions, which holds both MANAGE and Add.
                ReportViewActionBar reportActionBarInitiallyHidden = homePage.GetComponentByID<ReportViewActionBar>("ec57b423-57c2-4f01-a869-aa620188c723");

                // Step 2: Verify actions of report view are translated to current user language
                string manageTranslation = "UPRAVLYAT'";
                string addTranslation = "Dobavlyat'";

                // The bar and its actions are awaited first because the translated labels arrive
                // after the bar renders; checking at once could miss them.
                FrameworkUnitTestAssertion.Assert(reportActionBarInitiallyHidden.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Action bar not loaded");
                FrameworkUnitTestAssertion.Assert(reportActionBarInitiallyHidden.ActionBar.IsActionsLoadedWithWait(), "Fail: Actions within the action bar is not loaded");
                FrameworkUnitTestAssertion.Assert(reportActionBarInitiallyHidden.ActionBar.HasActionByCategory(ActionCategory.Primary, manageTranslation), "Fail: 'MANAGE' primary action expected to be translated to '" + manageTranslation + "'");
                // Add is a secondary action on this bar, so it is looked up in the secondary
                // category.
                FrameworkUnitTestAssertion.Assert(reportActionBarInitiallyHidden.ActionBar.HasActionByCategory(ActionCategory.Secondary, addTranslation), "Fail: 'Add' primary action expected to be translated to '" + addTranslation + "'");
            });
        }
    }
}
