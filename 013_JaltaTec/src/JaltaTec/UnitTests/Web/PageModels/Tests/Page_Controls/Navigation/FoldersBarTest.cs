/*
 * Drives a folders bar page control in a browser through WebTestRunner. The tests check that its
 * actions show under the expected primary or secondary category, open a context menu, carry the
 * configured styles, honour their visible and enabled settings, and navigate to a target folder.
 * Each test opens a HomePage for FOLDER_ID under a named page, waits on the portal spinner, then
 * fetches FoldersBarPart objects by fixed component ids. Navigation checks follow one order: click
 * an action, wait, then compare the URL with the target folder id. New-window actions switch
 * windows before that comparison.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using FoldersBarPart = JaltaTec.UnitTests.Web.PageModels.PageControls.Action.FoldersBarPart;
using ActionCategory = JaltaTec.UnitTests.Web.PageModels.PageControls.ActionCategory;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Navigation
{
    /// <summary>
    /// Groups the fixture under the framework's page control categories so it can be picked out
    /// with the other navigation control tests.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Navigation Controls")]
    [TestFixture]
    public class FoldersBarTest : BaseUnitTest
    {
        /// <summary>
        /// Shared by all four tests: each HomePage is opened with this folder plus a page name, so
        /// every test relies on that folder holding the named pages.
        /// </summary>
        private const string FOLDER_ID = "059a5f11-e9be-11e9-9ca0-902b34b3f4ae";

        [Test]
        public void BasicPropertiesTest()
        {
            // Every step runs inside the delegate that RunTest calls with its driver, so the
            // driver is only in scope within this lambda.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, FOLDER_ID, "BasicPropertiesTestPage");
                // The wait comes before any component look-up, so the parts are fetched only after
                // WaitForPortalSpinner returns under its ten-second limit.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Six parts are fetched up front, and each id must match a component on this page.
                // The first id recurs in every test as the main bar, which the later navigation
                // checks also use.
                var foldersBarPart = homePage.GetComponentByID<FoldersBarPart>("e587f8ca-2649-479c-8f78-03dc6ba801b0");
                var invisibleFoldersBarPart = homePage.GetComponentByID<FoldersBarPart>("0580ae09-e691-46d0-9340-d1032a04109c");
                var disabledFoldersBarPart = homePage.GetComponentByID<FoldersBarPart>("cdadeaec-51bc-4dd7-bc97-e8c0b9810f58");
                var primaryButtonTestPart = homePage.GetComponentByID<FoldersBarPart>("30b4692e-1bd8-484a-add0-4ce4c301b5e2");
                var secondaryButtonTestPart = homePage.GetComponentByID<FoldersBarPart>("75aaa3f8-424d-4968-a1cc-0a9120592161");
                var menuButtonTestPart = homePage.GetComponentByID<FoldersBarPart>("33ecedc9-5057-4268-b6b8-f6ab210b55af");

                // The label mixes quotes, backslashes, brackets and symbols so that exact text
                // matching is tested. The same variable drives the style checks further down, so a
                // changed label must still equal the configured text in both places.
                var trimedDataWithSpecialCharacters = "DisplayTypeAsPrimary \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // HasActionByCategory returns a bool, so only Assert decides pass or fail here.
                // The message embeds the expected text to show what was searched for.
                FrameworkUnitTestAssertion.Assert(primaryButtonTestPart.ActionBar.HasActionByCategory(ActionCategory.Primary, trimedDataWithSpecialCharacters),
                    "Fail : Given Button text with special character is not displayed on runActionButtonPart, expected '" + trimedDataWithSpecialCharacters + "'");

                // Same idea as the primary label, but the text is checked under the Secondary
                // category on a different part.
                var secondaryDataWithSpecialCharacters = "DisplayTypeAsSecondary \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(secondaryButtonTestPart.ActionBar.HasActionByCategory(ActionCategory.Secondary, secondaryDataWithSpecialCharacters),
                    "Fail : Given Button text with special character is not displayed on runActionButtonPart, expected '" + secondaryDataWithSpecialCharacters + "'");
                // Primary expectations here are written in upper case, while secondary ones keep
                // the configured casing; the other tests follow the same pattern.
                foldersBarPart.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new[] { "DISPLAYTYPEASPRIMARY" }, "Fail: Expected 'Display Type as Primary' is not shown on folder bar as primary action");
                // The secondary list includes "All", the trigger that holds the menu-typed action
                // rather than an action of its own.
                foldersBarPart.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new[] { "DisplayTypeAsSecondary", "All" }, "Fail: Expected 'Display Type as Secondary and Menu' is not shown on folder bar as secondary action");

                // Clicking "All" is what opens the menu. The ContextMenu object is created only
                // after the click, and IsVisibleWithWait(5) gives the menu time to appear.
                foldersBarPart.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                var contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'All' button of folders bar.");
                // The count must be exactly 1, so the menu may hold only the menu-typed action and
                // nothing else.
                FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 1, $"Fail: Number of actions present on action menu is not matching to expected number of actions, Expected '1' but Getting '{contextMenu.GetActionCount()}'");
                contextMenu.AssertExpectedActions(new[] { "DisplayTypeAsMenu" }, "Fail: Provided custom text is not shown to the action which has display type as menu");

                // The help text is compared with the shared WebTestConstants.HelpMessage, so the
                // page configuration must use that exact string.
                FrameworkUnitTestAssertion.Assert(foldersBarPart.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + foldersBarPart.HelpMessage + "'");

                // Visibility is checked as a pair: the main bar must be visible and a separately
                // configured part must not be. Enabled state is checked the same way below.
                FrameworkUnitTestAssertion.Assert(foldersBarPart.IsVisible, "Fail: Control with text as 'DISPLAYTYPEASPRIMARY' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!invisibleFoldersBarPart.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                FrameworkUnitTestAssertion.Assert(foldersBarPart.IsEnable, "Fail: Control with text as 'DISPLAYTYPEASPRIMARY' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!disabledFoldersBarPart.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Five CSS properties are checked per display type with identical expected values,
                // so the three parts must share one style setup. The values are compared as the
                // strings given, so formats such as "2px" and the rgba spacing matter.
                primaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, trimedDataWithSpecialCharacters, "background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on Action of which has display type as primary");
                primaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, trimedDataWithSpecialCharacters, "border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on Action of which has display type as primary");
                primaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, trimedDataWithSpecialCharacters, "border-width", "2px", "Fail: Expected border-width is not applied on Action of which has display type as primary");
                primaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, trimedDataWithSpecialCharacters, "color", "rgba(255, 0, 0, 1)", "Fail: Expected text color is not applied on Action of which has display type as primary");
                primaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, trimedDataWithSpecialCharacters, "font-size", "16px", "Fail: Expected font-size is not applied on Action of which has display type as primary");

                secondaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, secondaryDataWithSpecialCharacters, "background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on Action of which has display type as secondary");
                secondaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, secondaryDataWithSpecialCharacters, "border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on Action of which has display type as secondary");
                secondaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, secondaryDataWithSpecialCharacters, "border-width", "2px", "Fail: Expected border-width is not applied on Action of which has display type as secondary");
                secondaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, secondaryDataWithSpecialCharacters, "color", "rgba(255, 0, 0, 1)", "Fail: Expected text color is not applied on Action of which has display type as secondary");
                secondaryButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, secondaryDataWithSpecialCharacters, "font-size", "16px", "Fail: Expected font-size is not applied on Action of which has display type as secondary");

                // The menu display type is styled through its "All" trigger, looked up under
                // Secondary, because the menu action itself does not sit in the bar.
                menuButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on Action of which has display type as menu");
                menuButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on Action of which has display type as menu");
                menuButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-width", "2px", "Fail: Expected border-width is not applied on Action of which has display type as menu");
                menuButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "color", "rgba(255, 0, 0, 1)", "Fail: Expected text color is not applied on Action of which has display type as menu");
                menuButtonTestPart.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "font-size", "16px", "Fail: Expected font-size is not applied on Action of which has display type as menu");

            });
        }

        [Test]
        public void DisplayTypeAsPrimary()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The page name selects a different page in the same folder, one whose parts are
                // set to the primary display type.
                var homePage = new HomePage(driver, FOLDER_ID, "Display Type As Primary");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var foldersBarPart = homePage.GetComponentByID<FoldersBarPart>("e587f8ca-2649-479c-8f78-03dc6ba801b0");
                var evenIndex = homePage.GetComponentByID<FoldersBarPart>("2b5b33bb-6dea-4ab9-bf16-b10054b8b85c");
                var oddIndex = homePage.GetComponentByID<FoldersBarPart>("aac854e8-304c-4baf-ad03-38b32e668b03");

                // The expected labels are listed in sort order, so this part's two actions must
                // appear as index 0 then index 1.
                oddIndex.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new[] { "SORT INDEX 0", "SORT INDEX 1" }, "Fail: Controls are not displayed as per the provided sort index.");

                // Same-window navigation: after the click and the spinner wait, IsURLMatched
                // compares the current URL against the target folder id.
                foldersBarPart.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "OPEN FOLDER IN SAME WINDOW");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(foldersBarPart.IsURLMatched(homePage.GetCurrentURL(), "efed01ea-b460-11e5-892c-902b34cd2d01"),
                    "Fail: Navigation not done to the folder when clicking on the control. Expected Url should have folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01'," +
                    " Getting Url as: '" + homePage.GetCurrentURL() + "'.");

                // The page is opened again after navigating away, and evenIndex is fetched anew so
                // the click below acts on the reloaded page rather than the earlier reference.
                homePage = new HomePage(driver, FOLDER_ID, "Display Type As Primary");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                evenIndex = homePage.GetComponentByID<FoldersBarPart>("2b5b33bb-6dea-4ab9-bf16-b10054b8b85c");

                evenIndex.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "OPEN FOLDER IN NEW WINDOW");

                // SwitchToNextWindow returns an object for the newly opened window. The folder id
                // is then checked with Contains on that window's URL.
                var newWindow = evenIndex.SwitchToNextWindow();

                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains("efed01ea-b460-11e5-892c-902b34cd2d01"),
                    "Navigation not done to the folder on new window when clicking on the control. " +
                    "Expected Url should have folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01'," +
                    " Getting Url as: '" + newWindow.GetCurrentURL() + "'");

            });
        }

        [Test]
        public void DisplayTypeAsSecondary()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Follows the same flow as DisplayTypeAsPrimary on a page set to the secondary
                // display type, with labels in their configured casing.
                var homePage = new HomePage(driver, FOLDER_ID, "Display Type As Secondary");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var foldersBarPart = homePage.GetComponentByID<FoldersBarPart>("e587f8ca-2649-479c-8f78-03dc6ba801b0");
                var evenIndex = homePage.GetComponentByID<FoldersBarPart>("2b5b33bb-6dea-4ab9-bf16-b10054b8b85c");
                var oddIndex = homePage.GetComponentByID<FoldersBarPart>("aac854e8-304c-4baf-ad03-38b32e668b03");

                // Sort order is checked the same way as for primary, this time under the Secondary
                // category.
                oddIndex.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new[] { "Sort Index 0", "Sort Index 1" }, "Fail: Controls are not displayed as per the provided sort index.");

                foldersBarPart.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Open Folder In Same Window");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(foldersBarPart.IsURLMatched(homePage.GetCurrentURL(), "efed01ea-b460-11e5-892c-902b34cd2d01"),
                    "Fail: Navigation not done to the folder when clicking on the control. Expected Url should have folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01'," +
                    " Getting Url as: '" + homePage.GetCurrentURL() + "'.");

                // Reloaded for the same reason as in the primary test, before the new-window
                // action is clicked.
                homePage = new HomePage(driver, FOLDER_ID, "Display Type As Secondary");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                evenIndex = homePage.GetComponentByID<FoldersBarPart>("2b5b33bb-6dea-4ab9-bf16-b10054b8b85c");

                evenIndex.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Open Folder In New Window");

                var newWindow = evenIndex.SwitchToNextWindow();
                // The new window's spinner is awaited before its URL is read.
                newWindow.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains("efed01ea-b460-11e5-892c-902b34cd2d01"), "Navigation not done to the folder on new window when clicking on the control. " +
                    "Expected Url should have folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01'," +
                    " Getting Url as: '" + newWindow.GetCurrentURL() + "'");
            });
        }

        [Test]
        public void DisplayTypeAsMenu()
        {
            WebTestRunner.RunTest(driver =>
            {
                // On this page the parts use the menu display type, so their actions show up only
                // inside the context menu opened from "All".
                var homePage = new HomePage(driver, FOLDER_ID, "Display Type As Menu");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var foldersBarPart = homePage.GetComponentByID<FoldersBarPart>("e587f8ca-2649-479c-8f78-03dc6ba801b0");
                var evenIndex = homePage.GetComponentByID<FoldersBarPart>("2b5b33bb-6dea-4ab9-bf16-b10054b8b85c");
                var oddIndex = homePage.GetComponentByID<FoldersBarPart>("aac854e8-304c-4baf-ad03-38b32e668b03");

                // The bar is expected to show just the "All" trigger, confirming the two sorted
                // actions are not placed in the bar itself.
                oddIndex.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new[] { "All" }, "Fail: Control does not rendered as Display Type as Menu");

                oddIndex.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                // Waiting for the spinner after the click gives the menu a settled page before the
                // ContextMenu is created.
                homePage.WaitUntilSpinnerGone();

                var contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'All' button.");
                // Exactly two entries are expected, and AssertExpectedActions then checks their
                // labels.
                FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 2, $"Fail: Number of actions present on action menu is not matching to expected number of actions, expected '2' but getting '{contextMenu.GetActionCount()}' ");
                contextMenu.AssertExpectedActions(new[] { "Sort Index 0", "Sort Index 1" }, "Fail: Action menu does not contain expected actions.");
                // Choosing "Sort Index 0" from the menu triggers the same-window navigation, which
                // is then checked against the target folder id.
                contextMenu.ClickOnAction("Sort Index 0");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(foldersBarPart.IsURLMatched(homePage.GetCurrentURL(), "efed01ea-b460-11e5-892c-902b34cd2d01"),
                    "Fail: Navigation not done to the folder when clicking on the control from the action menu. " +
                    "Expected Url should have folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01'," +
                    " Getting Url as: '" + homePage.GetCurrentURL() + "'.");


                // The page is reopened with a twenty-second spinner limit, twice the value used
                // elsewhere in this file.
                homePage = new HomePage(driver, FOLDER_ID, "Display Type As Menu");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(20));
                evenIndex = homePage.GetComponentByID<FoldersBarPart>("2b5b33bb-6dea-4ab9-bf16-b10054b8b85c");

                // Each opened menu needs its own ContextMenu created after the click, so the
                // earlier object is replaced here.
                evenIndex.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'All' button.");
                // This part's menu must hold exactly one entry, the new-window action.
                FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 1, $"Fail: Number of actions present on action menu is not matching to expected number of actions, expected '1' but getting '{contextMenu.GetActionCount()}' ");
                contextMenu.AssertExpectedActions(new[] { "Open Folder In New Window" }, "Fail: Action menu does not contain expected action.");

                contextMenu.ClickOnAction("Open Folder In New Window");

                // The window switch happens after the menu click, and the spinner wait follows
                // before the URL check, matching the secondary test's order.
                var newWindow = evenIndex.SwitchToNextWindow();
                newWindow.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains("efed01ea-b460-11e5-892c-902b34cd2d01"), "Navigation not done to the folder on new window when clicking on the control. " +
                    "Expected Url should have folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01'," +
                    " Getting Url as: '" + newWindow.GetCurrentURL() + "'");
            });
        }
    }
}
