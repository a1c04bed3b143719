using NUnit.Framework;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Actions
{
    [FrameworkUnitTestCategory("Page Controls", "Page Action Controls")]
    [TestFixture]
    public class ActionsBarTest : BaseUnitTest
    {
        [Test]
        public void BasicPropertyTest() 
        {
            //Test Action Bar properties
            WebTestRunner.RunTest((driver) =>
            {
                /**
                Test Methodology
                Step 1 - Open ActionsBarTestPage which is intended for different action bar component and its property 
                Step 2 - Verify that action bar 'actionsBarWithShowAllButton' is visible, after making its 'Initially Visible' property as true. 
                Step 3 - Verify that action bar 'actionsBarInitiallyHidden' is not visible, after making its 'Initially Visible' property as false. 
                Step 4 - Verify that action bar 'actionsBarWithNotShowAllButton' is enable, after making its 'Initially Enable' property as true. 
                Step 5 - Verify that action bar 'actionsBarInitiallyDisable' is not enable, after making its 'Initially Enable' property as false. 
                Step 6 - Verify that action bar 'actionsBarWithNotShowAllButton' having help message as expected. 
                Step 7 - Verify that style are applied properly on 'actionsBarWithCSSStyle' action bar. 
                Step 8 - Verify that 'All' action is displayed on 'actionsBarWithNotShowAllButton', after making its 'Show All Action' property as True. 
                Step 9 - Verify that 'All' action is not displayed on 'actionsBarWithNotShowAllButton', after making its 'Show All Action' property as False. 
                Step 10 - Verify that 'Create Design Pattern' action is present on 'actionsBarWithShowAllButton', under the 'Theme' category. 
                Step 11 - Verify that action bar name is translated as expected. 
                Step 12 - Verify that action are translated as expected on action bar. 
                **/

                //Step 1
                HomePage homePage = new HomePage(driver, "0cd89e5d-f655-11e9-97d1-902b34399dbf", "BasicPropertyTestPage");
                // Components are looked up only after the portal spinner clears; a lookup made
                // while the page is still loading may not find the bar.
                homePage.WaitForPortalSpinner();

                // Each bar is found by its fixed component ID on the prepared page, so these IDs
                // must stay in step with the stored test page.
                ActionsBar actionsBarShowAll = homePage.GetComponentByID<ActionsBar>("b48321a4-f21a-4e0a-a929-df328fdbdf77");
                ActionsBar actionsBarWithoutShowAll = homePage.GetComponentByID<ActionsBar>("ae460420-01f4-4f34-ba47-e2ab48fceb3a");
                ActionsBar actionsBarHidden = homePage.GetComponentByID<ActionsBar>("506dce67-4965-4d6c-bc33-34d2b0f3ff3e");
                ActionsBar actionsBarDisabled = homePage.GetComponentByID<ActionsBar>("249ae60a-9e1a-44fc-a1aa-66605f12227f");   
                ActionsBar actionBarCSSStyle = homePage.GetComponentByID<ActionsBar>("4d9812c8-1f21-41b9-8e91-3d78d74d8fda");

                //Step 2
                FrameworkUnitTestAssertion.Assert(actionsBarShowAll.IsVisible, "Fail: actionsBarWithShowAllButton is not visible, even after making its 'Initially Visible' property as true.");

                //Step 3
                FrameworkUnitTestAssertion.Assert(!actionsBarHidden.IsVisible, "Fail: actionsBarInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                //Step 4
                FrameworkUnitTestAssertion.Assert(actionsBarWithoutShowAll.IsEnable, "Fail: actionsBarWithNotShowAllButton is not enable, even after making its 'Initially Enable' property as true.");

                //Step 5
                FrameworkUnitTestAssertion.Assert(!actionsBarDisabled.IsEnable, "Fail: actionsBarInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                //Step 6
                FrameworkUnitTestAssertion.Assert(actionsBarDisabled.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on actionsBarWithNotShowAllButton. Expected '"
                    + WebTestConstants.HelpMessage + "' and actual is '" + actionsBarDisabled.HelpMessage + "'");

                //Step 7
                actionBarCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE FLOW", "background-color",
                    "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on 'Create Flow' Primary Action of actionsBarWithCSSStyle");
                actionBarCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE REPORT", "border-style",
                    "solid", "Fail: Expected border-style is not applied on 'Create Report' Primary Action of actionsBarWithCSSStyle");
                // 'All' is the action that opens the full menu and sits in the Secondary category,
                // so its style is asserted as a Secondary action while the named create actions
                // are Primary.
                actionBarCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-color",
                    "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on 'All' Secondary Action of actionsBarWithCSSStyle");
                actionBarCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-width",
                    "4px", "Fail: Expected border-width is not applied on 'All' Secondary Action of actionsBarWithCSSStyle");

                // Clicking 'All' opens a context menu whose own styling is checked next; the
                // button styles above must be read first, while no menu is open over the bar.
                actionBarCSSStyle.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                ContextMenu attachEntityMenuCSSStyle = new ContextMenu(driver);
                // The menu appears asynchronously after the click, so visibility is polled for up
                // to 5 before any style is read from it.
                FrameworkUnitTestAssertion.Assert(attachEntityMenuCSSStyle.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'All' button of actionsBarWithCSSStyle.");
                attachEntityMenuCSSStyle.AssertActionMenuStyle("background-color", "rgba(0, 128, 0, 1)", "Fail: Expected background-color is not applied on action menu of actionsBarWithCSSStyle");
                attachEntityMenuCSSStyle.AssertActionMenuStyle("border-style", "solid", "Fail: Expected border-style is not applied on action menu of actionsBarWithCSSStyle");
                // Border colours are compared with an alpha of 255 while background colours use 1;
                // each expected string must match the exact text the helper reads back, so the two
                // forms are not interchangeable.
                attachEntityMenuCSSStyle.AssertActionMenuStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on action menu of actionsBarWithCSSStyle");
                attachEntityMenuCSSStyle.AssertActionMenuStyle("border-width", "2px", "Fail: Expected border-width is not applied on action menu of actionsBarWithCSSStyle");

                //Step 8
                FrameworkUnitTestAssertion.Assert(actionsBarShowAll.ActionBar.HasActionByCategory(ActionCategory.Secondary, "All"),
                    "Fail : 'All' action button is not displayed on actionsBarWithNotShowAllButton, after making its 'Show All Action' property as True.");

                //Step 9
                FrameworkUnitTestAssertion.Assert(!actionsBarWithoutShowAll.ActionBar.HasActionByCategory(ActionCategory.Secondary, "All"),
                    "Fail : 'All' action button is not displayed on actionsBarWithNotShowAllButton, after making its 'Show All Action' property as False.");


                //Step 10
                actionsBarShowAll.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                // The 'All' click opens a new menu, so a fresh ContextMenu is built here instead
                // of reusing the one from the CSS style check, whose state belongs to the earlier
                // menu.
                attachEntityMenuCSSStyle = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(attachEntityMenuCSSStyle.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'All' button of actionsBarWithShowAllButton.");
                FrameworkUnitTestAssertion.Assert(attachEntityMenuCSSStyle.HasActionPresent("Create Design Pattern", 5), 
                    "Fail : 'Define Design Pattern' action is not present on the action menu");

                //Step 11 and 12
                HomePage updatedHomePage = new HomePage(driver, new HomePageOptions()
                {
                    FolderId = "0cd89e5d-f655-11e9-97d1-902b34399dbf",
                    PageName = "TranslationTestPage"
                });
                // A second page is loaded in the same driver session, so the spinner wait is
                // repeated before the new page's components are looked up.
                updatedHomePage.WaitForPortalSpinner();
                // The Translation test page is opened here with default credentials, so its custom
                // style classes are checked in untranslated form: the primary labels stay in
                // English, such as 'CREATE FLOW'.
                var actionBarCustomCSSStyle = updatedHomePage.GetComponentByID<ActionsBar>("a57d9890-de6b-4282-9808-561919a6a65f");

                // These expected values differ from the CSS style bar above, for example
                // background rgba(124, 252, 0, 1) against rgba(255, 255, 0, 1), which shows the
                // custom class is applied rather than the inline style.
                actionBarCustomCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE FLOW", "background-color",
                    "rgba(124, 252, 0, 1)", "Fail: Expected background-color is not applied on 'Create Flow' Primary Action of actionsBarWithCustomCSSClass");
                actionBarCustomCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE REPORT", "border-style",
                    "dotted", "Fail: Expected border-style is not applied on 'Create Report' Primary Action of actionsBarWithCustomCSSClass");
                actionBarCustomCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Primary, "CREATE RULE", "border-color",
                    "rgba(210, 105, 30, 255)", "Fail: Expected border-color is not applied on 'CREATE RULE' Primary Action of actionsBarWithCustomCSSClass");
                actionBarCustomCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "background-color",
                    "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on 'All' Secondary Action of actionsBarWithCustomCSSClass");
                actionBarCustomCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-style",
                    "dashed", "Fail: Expected border-style is not applied on 'All' Secondary Action of actionsBarWithCustomCSSClass");
                actionBarCustomCSSStyle.ActionBar.AssertActionButtonStyleByCategory(ActionCategory.Secondary, "All", "border-color",
                    "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on 'All' Secondary Action of actionsBarWithCustomCSSClass");

            }, runOnPhone:false);
        }


        [Test]
        public void ActionFilterTest()
        {
            //Test Actions Filter
            WebTestRunner.RunTest((driver) =>
            {
                /**
                Test Methodology
                Step 1 - Open FilterActionsPage with default action filter. 
                Step 2 - Verify that by default actionsBarWithNoFilter is showing all the behavior.
                Step 3 - Open FilterActionsPage action bar which having filter of Action Type of 'CREATE FORM'. 
                Step 4 - Verify that actionsBarWithCreateFormActionFilter action bar showing filter applied of 'Create Form'. 
                Step 5 - Open FilterActionsPage action bar which having filter of Action Type of 'CREATE FLOW' and 'CREATE REPORT'. 
                Step 6 - Verify that actionsBarWithCreateFlowCreateFromActionFilter action bar showing filter applied of 'Create Flow', and 'Create Report'. 
                Step 7 - Verify that Create Report action properties dialog gets closed, after clicking on the close button.
                Step 8 - Open FilterActionsPage action bar which having secondary category name and its action name are overridden. 
                Step 9 - Verify that actionsBarWithOverrideDisplayInfo action bar showing new category name and its filter applied.
                Step 10 - Verify that Action Category dialog gets closed, after clicking on the close button.
                Step 11 - Verify that action Copy D Folder dialog gets closed, after clicking on the close button.
                Step 12 - Verify that action menu of Action Category having expected override actions name.
                Step 13 - Verify that Create Design Pattern action dialog gets closed, after clicking on the close button.
                Step 14 - Verify that action bar with its performed action which having action sorted as set in Action Layout Editor.
                **/

                //Step 1
                HomePage homePage = new HomePage(driver, "0cd89e5d-f655-11e9-97d1-902b34399dbf", "FilterActionsPage");
                // Here the spinner wait is capped at 5 seconds rather than the default used in
                // BasicPropertyTest.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                var actionBarWithNoFilter = homePage.GetComponentByID<ActionsBar>("6159de43-b534-4bc8-81f5-492ffdae678d");
                var actionsBarWithCreateFormActionFilter = homePage.GetComponentByID<ActionsBar>("08f67d21-ac3e-4011-9ead-f7692fca9846");
                var actionsBarWithCreateFlowCreateFromActionFilter = homePage.GetComponentByID<ActionsBar>("1366278a-8c24-40a2-a027-2637ccaeb0c6");
                var actionsBarWithOverrideDisplayInfo = homePage.GetComponentByID<ActionsBar>("efaea367-e676-4f4d-93ad-4c7a1c61ff14");
                var actionsBarAdvancedActions = homePage.GetComponentByID<ActionsBar>("c5033da3-68bd-4051-97e7-08ea55565a63");

                //Step 2
                int actionCnt = actionBarWithNoFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                // A bar with no filter shows no Primary actions and exactly one Secondary action,
                // 'All', which holds every action.
                FrameworkUnitTestAssertion.Assert(actionCnt == 0, string.Format("Fail : actionsBarWithNoFilter does not have expected number of action. Expected count as '0' , but getting action count as '{0}'", actionCnt));
                actionCnt = actionBarWithNoFilter.ActionBar.GetActionCountByCategory(ActionCategory.Secondary);
                FrameworkUnitTestAssertion.Assert(actionCnt == 1, string.Format("Fail : actionsBarWithNoFilter does not have expected number of action. Expected count as '1' , but getting action count as '{0}'", actionCnt));
                // The last argument, 2, is passed to every AssertActionsByCategory call in this
                // test and is the same across all of them.
                actionBarWithNoFilter.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, new string[] { "All" }, "Fail : Expected primary action is not shown on actionsBarWithNoFilter", 2);

                //Step 4
                actionCnt = actionsBarWithCreateFormActionFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                // Exactly one Primary action must remain once the filter is set to the single
                // action type; a larger count would mean the filter was ignored.
                FrameworkUnitTestAssertion.Assert(actionCnt == 1, string.Format("Fail : Action on actionsBarWithCreateFormActionFilter filtered by only single action. but getting action count as '{0}'", actionCnt));
                actionsBarWithCreateFormActionFilter.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "CREATE FORM" }, "Fail : Expected primary action is not shown on actionsBarWithCreateFormActionFilter", 2);
               
                //Step 6
                actionCnt = actionsBarWithCreateFlowCreateFromActionFilter.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                // Two action types in the filter give exactly two Primary actions, in the order
                // checked on the next line.
                FrameworkUnitTestAssertion.Assert(actionCnt == 2, string.Format("Fail : Action on actionsBarWithCreateFlowCreateFromActionFilter filtered by two action. but getting action count as '{0}'", actionCnt));
                actionsBarWithCreateFlowCreateFromActionFilter.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[] { "CREATE FLOW", "CREATE REPORT" }, "Fail : Expected primary action is not shown on actionsBarWithCreateFlowCreateFromActionFilter", 2);
                
                //Step 7
                actionsBarWithCreateFlowCreateFromActionFilter.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "CREATE REPORT");

                // Opening the dialog object right after the click and closing it at once means
                // Step 7 only proves the dialog can be closed, not its contents.
                PropertyGridDialog dialogCreateReport = new PropertyGridDialog(homePage, "Create Report", true, true);
                dialogCreateReport.Close();
                // IsDialogClosed is checked after Close so that a dialog left on screen fails here
                // rather than blocking the clicks on the next bar.
                FrameworkUnitTestAssertion.Assert(dialogCreateReport.IsDialogClosed(), "Fail: Create Report dialog does not get closed after clicking on the cross icon.");

                //Step 8,9
                actionsBarWithOverrideDisplayInfo.ActionBar.AssertActionsByCategory(ActionCategory.Primary, 
                    new string[] { "FORM ORIGINAL 0", "ADD D FOLDER PRIMARY 1" }, 
                    "Fail : Expected primary action name which is overridden is not shown on actionsBarWithOverrideDisplayInfo with overridden property.", 2);

                // 'New' and 'Action Category' are category buttons placed between the renamed
                // Secondary actions; their place in the list is part of the expected order.
                actionsBarWithOverrideDisplayInfo.ActionBar.AssertActionsByCategory(ActionCategory.Secondary, 
                    new string[] { "Flow Secondary 0", "New", "Create DataType Secondary 1", "Action Category" }, 
                    "Fail : Expected Secondary action name which is overridden is not shown on actionsBarWithOverrideDisplayInfo with overridden property.", 2);

                //Step 10
                actionsBarWithOverrideDisplayInfo.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Create DataType Secondary 1");
                // The dialog is looked up by the action's underlying title, 'Create
                // DataTypes/Integration', not by the overridden button label that was clicked.
                PropertyGridDialog dialogCreateDataType = new PropertyGridDialog(homePage, "Create DataTypes/Integration", true, true);
                dialogCreateDataType.Close();
                FrameworkUnitTestAssertion.Assert(dialogCreateDataType.IsDialogClosed(), "Fail: Create DataTypes/Integration dialog does not get closed after clicking on the cross icon.");

                //Step 11
                actionsBarWithOverrideDisplayInfo.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Action Category");
                ContextMenu actionCategoryMenu = new ContextMenu(driver);
                actionCategoryMenu.AssertExpectedActions(new string[] { "Copy D Folder Secondary 0", "Rule Secondary 1" }
                    , "Fail: Action menu of Action Category does not contain expected override actions name.", 10);

                // The menu must be open from the click above before ClickOnAction can find the
                // item.
                actionCategoryMenu.ClickOnAction("Copy D Folder Secondary 0");
                // Here the dialog is looked up by the overridden name, unlike the Create Report
                // and DataType dialogs above.
                PropertyGridDialog dialogCopyDFolder = new PropertyGridDialog(homePage, "Copy D Folder Secondary 0", true, true);
                dialogCopyDFolder.Close();

                //Step 12
                actionsBarWithOverrideDisplayInfo.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "New");
                // Each category click opens a separate menu, so a new ContextMenu is built for
                // every one rather than reusing the last.
                actionCategoryMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionCategoryMenu.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on 'New' button.");
                actionCategoryMenu.AssertExpectedActions(new string[] { "Create Design Pattern" }
                    , "Fail: Action menu of Action Category does not contain expected override actions name.", 10);

                actionCategoryMenu.ClickOnAction("Create Design Pattern");
                PropertyGridDialog dialogCreateDesignPattern = new PropertyGridDialog(homePage, "Create Design Pattern", true, true);
                dialogCreateDesignPattern.Close();
                FrameworkUnitTestAssertion.Assert(dialogCreateDesignPattern.IsDialogClosed(), "Fail: Create Design Pattern dialog does not get closed after clicking on the cross icon.");

                //Step 13
                FrameworkUnitTestAssertion.Assert(actionsBarAdvancedActions.ActionBar.HasActionByCategory(ActionCategory.Primary, "CUSTOM"),
                    "Fail: 'Custom' action button as category is not displayed");
                actionsBarAdvancedActions.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "CUSTOM");
                // The 'CUSTOM' button is a category on the advanced bar, so clicking it opens a
                // menu rather than a dialog.
                actionCategoryMenu = new ContextMenu(driver);                
                // The expected order follows the sort index (0, 1, 1, 2) and not the display type.
                // Two actions share index 1, and 'ADisplay...' is listed before 'Display...',
                // which suggests a tie is broken by name.
                actionCategoryMenu.AssertExpectedActions(new string[]
                { "DisplayTypeAsPrimaryWithSortIndex0", "DisplayTypeAsKeepOriginalWithSortIndex2", "ADisplayTypeAsSecondaryWithSortIndex1", "DisplayTypeAsSecondaryWithSortIndex1" }
                    , "Fail: Actions are not displayed as per the set order when defined within category.", 10);
        }, runOnPhone: false);
       }


    [Test]
        public void TranslationTest()
        {
            //Test Translation
            WebTestRunner.RunTest((driver) =>
            {
                /**
                Test Methodology
                Step 1 - Open TranslationTestPage for testing translation testing. 
                Step 2 - Verify that action 'CREATE REPORT' and 'Manage' style is translated as expected. 
                Step 3 - Verify that action bar name is translated as expected. 
                Step 4 - Verify that action are translated as expected on action bar. 
                **/

                //Step 1
                HomePage homePage = new HomePage(driver, "0cd89e5d-f655-11e9-97d1-902b34399dbf", "TranslationTestPage", "TRANSLATION ACCOUNT", "PASSWORD_PLACEHOLDER");
                // This page is opened under a translation account with its own credentials, so
                // every label on it is expected in the translated language.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // This is the same component ID as the bar checked for custom styles in
                // BasicPropertyTest, now read under the translating account.
                var actionBarWithPrimaryAndSecondaryAction = homePage.GetComponentByID<ActionsBar>("a57d9890-de6b-4282-9808-561919a6a65f");

                //Step 2
                string primaryTranslateText = "SOZDAT' OTCHET";
                string secondaryTranslateText = "upravlyat'";
                FrameworkUnitTestAssertion.Assert(actionBarWithPrimaryAndSecondaryAction.ActionBar.HasActionByCategory(ActionCategory.Primary, primaryTranslateText),
                    "Fail: 'CREATE REPORT' primary action expected to be translated to '" + primaryTranslateText + "'");
                FrameworkUnitTestAssertion.Assert(actionBarWithPrimaryAndSecondaryAction.ActionBar.HasActionByCategory(ActionCategory.Secondary, secondaryTranslateText),
                    "Fail: 'Manage' primary action expected to be translated to '" + secondaryTranslateText + "'");

                //Step 3
                actionBarWithPrimaryAndSecondaryAction.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                string addText = "Dobavlyat'";
                string importText = "Importirovat'";
                string setUpText = "Nastroit'";
                string notification = "uvedomleniye";
                string createFolder = "Sozdat' papku";
                ContextMenu attachEntityMenuAction = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(attachEntityMenuAction.HasActionPresent(addText, 5),
                        "Fail: 'Add' action expected to have translated text, Expected text: " + addText);
                FrameworkUnitTestAssertion.Assert(attachEntityMenuAction.HasActionPresent(createFolder, 5),
                        "Fail: 'Create Folder' action expected to have translated text, Expected text: " + createFolder);
                // 'Import/Export' is hovered by its untranslated name, so that item is expected to
                // keep its original label while its sub-action is translated.
                attachEntityMenuAction.HoverOnAction("Import/Export");
                FrameworkUnitTestAssertion.Assert(attachEntityMenuAction.HasSubActionPresent(importText),
                    "Fail: 'Import' sub action expected to have translated text, Expected text: " + importText);

                // The hover target is the translated 'Add' text, so the earlier presence check on
                // addText must pass first or this hover has nothing to find.
                attachEntityMenuAction.HoverOnAction(addText);
                FrameworkUnitTestAssertion.Assert(attachEntityMenuAction.HasSubActionPresent(setUpText),
                    "Fail: 'Setup' sub-category expected to have translated text, Expected text: " + setUpText);
                // The sub-category must be hovered open before its own actions can be checked;
                // this goes three levels deep: menu, sub-action, then sub-category action.
                attachEntityMenuAction.HoverOnSubAction(setUpText);
                FrameworkUnitTestAssertion.Assert(attachEntityMenuAction.HasSubCategoryActionPresent(notification),
                    "Fail: 'Notification' sub-category action expected to have translated text, Expected text: " + notification);

                // This second bar overrides the display name to 'Button', so the check confirms
                // that an overridden name is also translated.
                var actionBarActionLayout2CSSStyle = homePage.GetComponentByID<ActionsBar>("debcd270-3d16-4277-b53f-46ffa5dc43fc");
                string primaryActionTranslateText = "knopka";
                FrameworkUnitTestAssertion.Assert(actionBarActionLayout2CSSStyle.ActionBar.HasActionByCategory(ActionCategory.Primary, primaryActionTranslateText),
                    "Fail: 'CREATE FLOW' primary action with override display name as 'Button' expected to be translated to '" + primaryActionTranslateText + "'");
            }, runOnPhone: false);
        }
    }
}
