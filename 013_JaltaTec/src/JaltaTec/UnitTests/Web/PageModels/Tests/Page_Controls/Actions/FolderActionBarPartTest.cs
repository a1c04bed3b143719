/*
 * Three browser tests open configured pages in one folder, fetch FolderActionBarPart components by
 * fixed IDs and check how they render and behave. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the driver. The lambda builds a HomePage for a named page,
 * waits for the portal spinner, looks up the parts, then asserts on them and clicks their actions.
 * Clicks open a ContextMenu built from the same driver, or a PropertyGridDialog built from the
 * page. Each menu object is created after the click that shows it, and each dialog is closed
 * before the next part is used.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Actions
{
    /// <summary>
    /// Puts every test in this fixture under both category names, so a run filtered by either
    /// category includes them.
    /// </summary>
    [FrameworkUnitTestCategory(new string[] { "Page Controls", "Page Action Controls" })]
    [TestFixture]
    public class FolderActionBarPartTest : BaseUnitTest
    {
        // All three tests load their pages from this folder, so every part ID used below must
        // exist on a page stored in it.
        private const string FolderID = "da5714eb-ee53-11e8-b138-e0d55e9239a6";

        // Checks part type, help text, visibility, enablement, the "All" button and its menu,
        // custom button and menu styles, and title bar settings. It then reloads a second page to
        // check styling from a custom CSS class.
        [Test]
        public void BasicPropertyTest()
        {
            // Every step runs inside the lambda, so it uses the driver that RunTest hands in.
            WebTestRunner.RunTest(driver =>
            {
                // The positional constructor takes the folder and page name, and the page is
                // opened before any part is fetched.
                HomePage homePage = new HomePage(driver, FolderID, "BasicPropertyTestPage");
                // Waits up to five seconds for the spinner so that part lookups run against a
                // loaded page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Each part on this page is configured for one property under test, and the
                // variable name says which one. This ID is reused later on the custom CSS page and
                // in TranslationTest.
                FolderActionBarPart folderActionBarWithShowAllButton = homePage.GetComponentByID<FolderActionBarPart>("ec187982-cef5-4b6f-9393-2522e2027e2a");
                FolderActionBarPart folderActionBarWithNotShowAllButton = homePage.GetComponentByID<FolderActionBarPart>("9d0c515c-b6b7-45c2-963b-a50a4cec8352");
                FolderActionBarPart folderActionBarInitiallyHidden = homePage.GetComponentByID<FolderActionBarPart>("63c48b69-1c9c-4998-8b01-72cf22ff0f15");
                FolderActionBarPart folderActionBarInitiallyDisable = homePage.GetComponentByID<FolderActionBarPart>("b949124c-4868-46b6-bfb3-88d517b872b2");
                FolderActionBarPart folderActionBarWithCSSStyle = homePage.GetComponentByID<FolderActionBarPart>("411884a5-bc4b-4a70-8344-3120ee97f763");
                FolderActionBarPart folderActionBarWithShowActionOptions = homePage.GetComponentByID<FolderActionBarPart>("2597f18b-96cf-40cf-a8e4-bbb5ecf1d5d6");
                FolderActionBarPart folderActionBarWithHiddenTitleBar = homePage.GetComponentByID<FolderActionBarPart>("66817e3a-bbd2-407d-be78-32567184649c");

                // Only four of the seven parts have their type checked, each against the type
                // string it was set up with on the page.
                FrameworkUnitTestAssertion.Assert(folderActionBarWithShowAllButton.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for folderActionBarWithShowAllButton");
                FrameworkUnitTestAssertion.Assert(folderActionBarWithNotShowAllButton.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for folderActionBarWithNotShowAllButton");
                FrameworkUnitTestAssertion.Assert(folderActionBarInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for folderActionBarInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(folderActionBarWithCSSStyle.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for folderActionBarWithChromolessType");

                // Only the disabled part has its help message checked. The failure text includes
                // both the expected and the actual value, so a mismatch is readable in the log.
                FrameworkUnitTestAssertion.Assert(folderActionBarInitiallyDisable.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on folderActionBarInitiallyDisable. Expected '{WebTestConstants.HelpMessage}' and actual is '{folderActionBarInitiallyDisable.HelpMessage}'");

                // Visibility and enablement are each tested as a pair, one part set to true and
                // one set to false, so a property that is ignored fails one side of the pair.
                FrameworkUnitTestAssertion.Assert(folderActionBarWithShowAllButton.IsVisible, "Fail: folderActionBarWithShowAllButton is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!folderActionBarInitiallyHidden.IsVisible, "Fail: folderActionBarInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                FrameworkUnitTestAssertion.Assert(folderActionBarWithNotShowAllButton.IsEnable, "Fail: folderActionBarWithNotShowAllButton is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!folderActionBarInitiallyDisable.IsEnable, "Fail: folderActionBarInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // The "All" button is looked up among the Secondary actions. It must be present
                // when Show All is on and absent when it is off.
                FrameworkUnitTestAssertion.Assert(folderActionBarWithShowAllButton.ActionBar.HasActionByCategory(ActionCategory.Secondary, "All"), "Fail : 'All' action button is not displayed on folderActionBarWithShowAllButton, after making its 'Show All Action' property as True.");
                FrameworkUnitTestAssertion.Assert(!folderActionBarWithNotShowAllButton.ActionBar.HasActionByCategory(ActionCategory.Secondary, "All"), "Fail : 'All' action button is displayed on folderActionBarWithNotShowAllButton, after making its 'Show All Action' property as False.");

                // Clicking "All" opens the action menu. The ContextMenu is created only after the
                // click, once the menu has been requested.
                folderActionBarWithShowAllButton.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                ContextMenu contextMenu = new ContextMenu(driver);

                // Passes 5 as the wait, so a menu that appears shortly after the click still
                // counts as visible.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'All' button of folderActionBarWithShowAllButton.");
                // The menu must list exactly 14 actions. The count is read again for the message,
                // so the logged value comes from a second read.
                FrameworkUnitTestAssertion.Assert(contextMenu.GetActionCount() == 14, $"Fail : RVSP : Number of actions present on action menu is not matching to expected number of actions, expected '14' but getting '{contextMenu.GetActionCount()}' ");

                // Picking "Create Rule" opens a property grid dialog with that title. The dialog
                // is located by title, with the translation-file flag passed as true.
                contextMenu.ClickOnAction("Create Rule");
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Create Rule", isTranslationFileDecision: true);
                // Closes the dialog and then queries the grid's closed state before the style
                // checks on other parts.
                propertyGridDialog.Close();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();


                // Each call names a category, a button label, a CSS property and the expected
                // value string. Color values are written in rgba form, and labels are written in
                // the case the buttons display.
                folderActionBarWithShowActionOptions.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE FLOW", "background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on 'EDIT' Primary Action of folderActionBarWithCSSStyle");
                folderActionBarWithShowActionOptions.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE FORM", "border-style", "solid", "Fail: Expected border-style is not applied on 'DEPENDENCIES' Primary Action of folderActionBarWithCSSStyle");
                folderActionBarWithShowActionOptions.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "Other", "border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on 'Add' Secondary Action of folderActionBarWithCSSStyle");
                folderActionBarWithShowActionOptions.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "Manage", "border-width", "4px", "Fail: Expected border-width is not applied on 'Manage' Secondary Action of folderActionBarWithCSSStyle");

                // Opens the "All" menu of the styled part. A fresh ContextMenu replaces the
                // earlier one, because that object belonged to the menu opened before.
                folderActionBarWithShowActionOptions.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                contextMenu = new ContextMenu(driver);

                // Menu styles are checked on the open menu itself, using the same
                // property-and-value format as the button checks.
                contextMenu.AssertActionMenuStyle("background-color", "rgba(0, 128, 0, 1)", "Fail: Expected background-color is not applied on action menu of folderActionBarWithCSSStyle");
                contextMenu.AssertActionMenuStyle("border-style", "solid", "Fail: Expected border-style is not applied on action menu of folderActionBarWithCSSStyle");
                contextMenu.AssertActionMenuStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on action menu of folderActionBarWithCSSStyle");
                contextMenu.AssertActionMenuStyle("border-width", "2px", "Fail: Expected border-width is not applied on action menu of folderActionBarWithCSSStyle");

                // Each title bar setting is checked twice: through the boolean property and
                // through a style assertion against the expected size.
                FrameworkUnitTestAssertion.Assert(folderActionBarWithShowAllButton.Header.IsTitleBarSmall, "Fail: folderActionBarWithShowAllButton does not obey 'Use Small TitleBar' property as true");
                folderActionBarWithShowAllButton.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!folderActionBarWithNotShowAllButton.Header.IsTitleBarSmall, "Fail: folderActionBarWithNotShowAllButton does not obey 'Use Small TitleBar' property as false");
                folderActionBarWithNotShowAllButton.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // Hide TitleBar is tested as a pair: the part with it off must show a title bar,
                // and the dedicated part must hide it.
                FrameworkUnitTestAssertion.Assert(!folderActionBarWithShowAllButton.Header.IsTitleBarHidden, "Fail: TitleBar on folderActionBarWithShowAllButton is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(folderActionBarWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on folderActionBarWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                #region Page With Custom CSS Class

                // Loads a second page through the options object instead of the positional
                // constructor. From here on, homePage refers to this page.
                homePage = new HomePage(driver, new HomePageOptions
                {
                    FolderId = FolderID,
                    PageName = "CustomCSSClassTestPage"
                });
                // Called with no argument, so the wait uses the method's default timeout rather
                // than the five seconds used above.
                homePage.WaitForPortalSpinner();

                // Same ID as the first part above, but fetched again from the new page. The
                // earlier part objects belong to the page that was replaced.
                FolderActionBarPart folderActionBarPartWithCustomCSSClass = homePage.GetComponentByID<FolderActionBarPart>("ec187982-cef5-4b6f-9393-2522e2027e2a");

                // The primary buttons take their styles from a custom CSS class, and each button
                // is checked for one property.
                folderActionBarPartWithCustomCSSClass.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE FLOW", "background-color", "rgba(124, 252, 0, 1)", "Fail: Expected background-color is not applied on 'Create Flow' Primary Action of folderActionBarPartWithCustomCSSClass");
                folderActionBarPartWithCustomCSSClass.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE REPORT", "border-style", "dotted", "Fail: Expected border-style is not applied on 'Create Report' Primary Action of folderActionBarPartWithCustomCSSClass");
                folderActionBarPartWithCustomCSSClass.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE RULE", "border-color", "rgba(210, 105, 30, 255)", "Fail: Expected border-color is not applied on 'CREATE RULE' Primary Action of folderActionBarPartWithCustomCSSClass");

                // The "All" secondary button is checked for three properties from the class:
                // background, border style and border color.
                folderActionBarPartWithCustomCSSClass.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on 'All' Secondary Action of folderActionBarPartWithCustomCSSClass");
                folderActionBarPartWithCustomCSSClass.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-style", "dashed", "Fail: Expected border-style is not applied on 'All' Secondary Action of folderActionBarPartWithCustomCSSClass");
                folderActionBarPartWithCustomCSSClass.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on 'All' Secondary Action of folderActionBarPartWithCustomCSSClass");

                #endregion Page With Custom CSS Class
            });
        }

        // Checks that action filters limit which primary actions appear, and that overridden names
        // and categories show on buttons and in menus. Selected actions are opened and their
        // dialogs are closed.
        [Test]
        public void ActionFilterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Loads the filter page and waits up to five seconds before looking up the four
                // parts.
                HomePage homePage = new HomePage(driver, FolderID, "FilterFolderActionPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                FolderActionBarPart folderActionWithNoFilter = homePage.GetComponentByID<FolderActionBarPart>("98292915-beff-4cee-82d6-013e5152334d");
                FolderActionBarPart folderActionWithCreateFormActionFilter = homePage.GetComponentByID<FolderActionBarPart>("d60b6dc4-f63d-42e2-97b4-99cfba22f458");
                FolderActionBarPart folderActionWithCreateFlowCreateFromActionFilter = homePage.GetComponentByID<FolderActionBarPart>("aa6c33c5-98bc-4491-872c-09684d62858b");
                FolderActionBarPart folderActionWithOverrideDisplayInfo = homePage.GetComponentByID<FolderActionBarPart>("3cf60fe8-50fd-4fdb-8279-c4da6a7dba79");

                // With no filter the part shows no primary actions and exactly one secondary
                // action, which must be "All".
                int actionCount = folderActionWithNoFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                FrameworkUnitTestAssertion.Assert(actionCount == 0, $"Fail : folderActionWithNoFilter does not have expected number of action. Expected count as '0' , but getting action count as '{actionCount}'");
                actionCount = folderActionWithNoFilter.ActionBar.GetActionCountByCategory(ActionCategory.Secondary);
                FrameworkUnitTestAssertion.Assert(actionCount == 1, $"Fail : folderActionWithNoFilter does not have expected number of action. Expected count as '1' , but getting action count as '{actionCount}'");
                folderActionWithNoFilter.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new[] { "All" }, "Fail : Expected primary action is not shown on folderActionWithNoFilter");

                // A one-action filter must leave exactly one primary button, labelled "CREATE
                // FORM".
                actionCount = folderActionWithCreateFormActionFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                FrameworkUnitTestAssertion.Assert(actionCount == 1, $"Fail : Action on folderActionWithCreateFormActionFilter filtered by only single action. but getting action count as '{actionCount}'");
                folderActionWithCreateFormActionFilter.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new[] { "CREATE FORM" }, "Fail : Expected primary action is not shown on folderActionWithCreateFormActionFilter");

                // A two-action filter must leave two primary buttons, whose labels are "CREATE
                // FLOW" and "CREATE REPORT".
                actionCount = folderActionWithCreateFlowCreateFromActionFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                FrameworkUnitTestAssertion.Assert(actionCount == 2, $"Fail : Action on folderActionWithCreateFlowCreateFromActionFilter filtered by two action. but getting action count as '{actionCount}'");
                folderActionWithCreateFlowCreateFromActionFilter.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new[] { "CREATE FLOW", "CREATE REPORT" }, "Fail : Expected primary action is not shown on folderActionWithCreateFlowCreateFromActionFilter");

                // Clicking "CREATE REPORT" opens a dialog found by the title "Create Report". The
                // label and the title differ in case, and each is matched as written.
                folderActionWithCreateFlowCreateFromActionFilter.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "CREATE REPORT");
                PropertyGridDialog closeReportDialog = new PropertyGridDialog(homePage, "Create Report", isTranslationFileDecision: true);
                closeReportDialog.Close();


                // Overridden names replace the default labels. The secondary list mixes action
                // buttons with two category buttons, "New Action Category" and "Action Category".
                folderActionWithOverrideDisplayInfo.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new[] { "FORM ORIGINAL 0", "ADD D FOLDER PRIMARY 1" }, "Fail : Expected primary action name which is overriden is not shown on folderActionWithOverrideDisplayInfo with overridden property.");
                folderActionWithOverrideDisplayInfo.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new[] { "Flow Secondary 0", "New Action Category", "Create DataType Secondary 1", "Action Category" }, "Fail : Expected Secondary action name which is overriden is not shown on folderActionWithOverrideDisplayInfo with overridden property.");

                // The button is clicked by its overridden label, but its dialog is located by the
                // title "Create DataTypes/Integration".
                folderActionWithOverrideDisplayInfo.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Create DataType Secondary 1");
                PropertyGridDialog closeDataTypeIntegrationDialog = new PropertyGridDialog(homePage, "Create DataTypes/Integration", isTranslationFileDecision: true);
                closeDataTypeIntegrationDialog.Close();

                // Clicking a category button opens a menu listing the actions in that category.
                folderActionWithOverrideDisplayInfo.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Action Category");
                ContextMenu contextMenuOnActionCategory = new ContextMenu(driver);
                // The menu must show both overridden action names of this category.
                contextMenuOnActionCategory.AssertExpectedActions(new[] { "Copy D Folder Secondary 0", "Rule Secondary 1" }, "Fail: Action menu of Action Category does not contain expected override actions name.");

                contextMenuOnActionCategory.ClickOnAction("Copy D Folder Secondary 0");
                // Unlike the data type dialog above, this dialog is located by the overridden name
                // itself.
                PropertyGridDialog closeCreateCopyDFolderDialog = new PropertyGridDialog(homePage, "Copy D Folder Secondary 0", isTranslationFileDecision: true);
                closeCreateCopyDFolderDialog.Close();

                // The second category gets its own new ContextMenu. It must list the single action
                // "Create Design Pattern", whose dialog is then opened and closed.
                folderActionWithOverrideDisplayInfo.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "New Action Category");
                contextMenuOnActionCategory = new ContextMenu(driver);
                contextMenuOnActionCategory.AssertExpectedActions(new[] { "Create Design Pattern" }, "Fail: Action menu of New Action Category does not contain expected actions");
                contextMenuOnActionCategory.ClickOnAction("Create Design Pattern");
                PropertyGridDialog closeCreateDesignPatternDialog = new PropertyGridDialog(homePage, "Create Design Pattern", isTranslationFileDecision: true);
                closeCreateDesignPatternDialog.Close();
            });
        }

        // Opens the basic property page under a translation account and checks that action labels
        // appear translated. The checks cover the bar, the "All" menu, a submenu and a nested
        // sub-category.
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The extra arguments select the account and a further setting for the session.
                // The page is the same one as in BasicPropertyTest.
                HomePage homePage = new HomePage(driver, FolderID, "BasicPropertyTestPage", "TRANSLATION ACCOUNT", "decisions");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Same part as the first one checked in BasicPropertyTest, now read under the
                // translated session.
                FolderActionBarPart folderActionBarWithShowAllButton = homePage.GetComponentByID<FolderActionBarPart>("ec187982-cef5-4b6f-9393-2522e2027e2a");

                // Expected labels are kept as literal strings, and the trailing comments give the
                // source text of each. The button checks match these strings exactly.
                String createReportTranslatedText = "SOZDAT' OTCHET"; // "CREATE REPORT"
                string manageTranslatedText = "upravlyat'"; // "MANAGE"

                // Both a primary button and a secondary button must carry translated labels.
                FrameworkUnitTestAssertion.Assert(folderActionBarWithShowAllButton.ActionBar.HasActionByCategory(ActionCategory.Primary, createReportTranslatedText), $"Fail: 'CREATE REPORT' primary action expected to be translated to '{createReportTranslatedText}'");
                FrameworkUnitTestAssertion.Assert(folderActionBarWithShowAllButton.ActionBar.HasActionByCategory(ActionCategory.Secondary, manageTranslatedText), $"Fail: 'Manage' primary action expected to be translated to '{manageTranslatedText}'");

                // "All" is still clicked by its untranslated label here.
                folderActionBarWithShowAllButton.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                string addTranslatedText = "Dobavlyat'"; // "Add"
                string importTranslatedText = "Importirovat'"; // "Import"
                string setupTranslatedText = "Nastroit'"; // "Setup"
                string notificationTranslatedText = "uvedomleniye"; // "Notification"
                string createFolderTranslatedText = "Sozdat' papku"; // "Create Folder"

                // The menu is located after the click. HasActionPresent is given a wait of 5, so
                // the items can render before the check fails.
                ContextMenu actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent(addTranslatedText, 5), $"Fail: 'Add' action expected to have translated text, Expected text: {addTranslatedText}");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent(createFolderTranslatedText, 5), $"Fail: 'Create Folder' action expected to have translated text, Expected text: {createFolderTranslatedText}");

                // Hovering opens the submenu of a parent category, which is named here without
                // translation. The sub-action check must come after the hover.
                actionMenu.HoverOnAction("Import/Export");                                              // "Import/Export" parent action category
                FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent(importTranslatedText), $"Fail: 'Import' sub action expected to have translated text, Expected text: {importTranslatedText}");

                // This parent is hovered by its translated label, and the hover opens its submenu
                // before "Setup" is checked.
                actionMenu.HoverOnAction(addTranslatedText);                                            // "Add" parent action category
                FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent(setupTranslatedText), $"Fail: 'Setup' sub-category expected to have translated text, Expected text: {setupTranslatedText}");

                // Hovering "Setup" inside the submenu opens a third level, where the translated
                // "Notification" action must appear.
                actionMenu.HoverOnSubAction(setupTranslatedText);                                       // "Setup" parent sub-category
                FrameworkUnitTestAssertion.Assert(actionMenu.HasSubCategoryActionPresent(notificationTranslatedText), $"Fail: 'Notification' sub-category action expected to have translated text, Expected text: {notificationTranslatedText}");
            });
        }
    }
}
