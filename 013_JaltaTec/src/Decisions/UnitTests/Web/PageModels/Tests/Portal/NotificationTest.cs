using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Collections.Generic;
using JaltaTec.UnitTests;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace Decisions.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// Test class for Notification Test cases.
    /// </summary>
    [FrameworkUnitTestCategory(UnitTestConstants.Notification)]
    [TestFixture]
    public class NotificationTest : BaseUnitTest
    {
        #region Test Cases

        /// <summary>
        /// Test to validate the account deactivated notification added for the current user.
        /// </summary>
        [Test]
        public void AddingAccountDeactivatedNotificationToMe()
        {
            // Step order matters: the pop-up is checked after each action, and the Disable step
            // must come before the second deactivation so that no pop-up is expected then.
            WebTestRunner.RunTest(driver => 
            {
                // Stays null until the notification has been submitted through the dialog; the
                // finally block looks the notification up by this name.
                string addedNotificationName = null;
                // Created before the try, so the finally block can always delete it. Deactivating
                // this account is what should trigger the notification.
                Account newAccount = Helpers.GetNewAccount();

                // The finally block deletes the notification and the account through the ORM, not
                // the UI, so cleanup does not depend on the page state when a step fails.
                try
                {
                    // The folder is opened by its id and page name, so the same pair opens the
                    // notification list again later in this test.
                    HomePage homePage = new HomePage(driver, "DEFAULT NOTIFICATION FOLDER", "Folder View");
                    homePage.WaitForPortalSpinner();

                    //Get Report Viewer of Default Notification Folder's Page.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is set before any GridView call, because the row checks and
                    // context clicks below all go through GridView.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Check report viewer loaded with Grid without any error.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Get Portal Action Bar from the 'Default Notification' Folder's Page.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);

                    //Check Action bar loaded without any error.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(UnitTestConstants.TimeOut5), "Fail: Portal action bar not loaded on the 'Default Notifications' folder.");

                    //Click on add action.
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Primary, "ADD", "Notification To Me");

                    //Get Default Property Grid Dialog.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(reportViewerPart, "Add Notification To Me", true, true);

                    //Set Flag for Field Editor in Property Grid Dialog.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    //Get Notification Type editor.
                    ComboEditor combEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Notification Type");

                    //Set Notification type as 'Account'.
                    combEditor.Text = "Account";

                    //Check Suggestion tool-tip is present.
                    FrameworkUnitTestAssertion.Assert(combEditor.IsListOpen(UnitTestConstants.TimeOut10),
                        "Fail: Suggestion tool-tip is not displayed when entered value as 'Account' under 'Notification Type'.");

                    //Check 'Account Deactivated' item is present under the suggestion tool-tip.
                    FrameworkUnitTestAssertion.Assert(combEditor.HasItem("Account Deactivated"), "Fail: Not getting 'Account Deactivated' item as suggestion when entered text as 'Account' under 'Notification Type'.");

                    //Select 'Account Deactivated' item.
                    combEditor.SelectItem("Account Deactivated");

                    //Check 'Account Deactivated' is selected as notification type.
                    string notificationType = combEditor.Text;
                    // This name is not read back from the page. It is built as "[Notification]"
                    // plus the selected type: "Account Deactivated" gives "[Notification]Account
                    // Deactivated".
                    FrameworkUnitTestAssertion.Assert(notificationType == "Account Deactivated", "Fail: 'Account Deactivated' is not selected as 'Notification Type'.");

                    //Get 'Is Enabled' boolean editor.
                    BoolEditor isEnabledBoolEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Enabled");

                    //Check by default 'Is Enabled' property set to True.
                    FrameworkUnitTestAssertion.Assert(isEnabledBoolEditor.IsValueMatchedWithWait(true, UnitTestConstants.TimeOut10), "Fail: 'Is Enabled' property is not set to true by default.");

                    //Get Notification Mode editor.
                    CheckListEditor notificationModeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("Notification Modes");

                    //Before selecting Pop up as notification mode, wait for all items are loaded and assert all the values are unselected.
                    notificationModeEditor.AssertSelectedItemCount(0, "Fail: Expected no item to be selected by default for the 'Notification Modes'.");
                    
                    //Get available item for the 'Notification Modes'.
                    notificationModeEditor.AssertAllItems(new[]{"Email", "Flow", "Sms", "PopUp"}, "Fail: Not getting expected items under the 'Notification Modes'.");

                    //Slect 'PopUp' as notification mode.
                    string[] notifications = new[] { "PopUp" };
                    // ToggleSelectionOfItem flips the current state. The zero-selection check
                    // above guarantees that this selects PopUp rather than clearing it.
                    notificationModeEditor.ToggleSelectionOfItem(notifications);

                    //Check only popup as notification mode.
                    notificationModeEditor.AssertSelectedItems(notifications, "Fail: 'PopUp' is not selected as Notification Mode after selecting it.");

                    //Submit the value on the selected Property Grid.
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    //Check dialog box got closed after saving the value. 
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail:  'Add Notification To Me' dialog does not get closed after clicking on the 'Add Notification' button.");

                    //Check grid view still loaded after saving the value.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Check added notification available on default notification folder's page.
                    ///Get entity name.
                    addedNotificationName = "[Notification]Account Deactivated";

                    //Check added entity is present on the page.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(addedNotificationName),
                        "Fail: Added notification is not present on the 'Default Notifications' folder.");


                    //Navigate to accounts page.
                    homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");

                    //Wait for Portal Spinner to gone.
                    homePage.WaitForPortalSpinner();

                    //Get Report Viewer of accounts folder's page.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // A new HomePage means a new report viewer part, so grid mode has to be set
                    // again after each navigation.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Check report viewer loaded with Grid without any error.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder.");

                    //Get the email of account.
                    string email = newAccount.EmailAddress;

                    //Check the new account is present.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(email), $"Fail: '{email}' account is not present on 'Accounts Page' of 'Accounts' folder.");

                    //Context click on the account having the new account's email.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(email);

                    // A fresh page model is created for each menu opened by a context click.
                    ContextMenu contextMenu = new ContextMenu(driver);

                    // Uses a 20-second wait here, compared with 10 seconds on the notification
                    // folder menus.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(UnitTestConstants.TimeOut20), $"Fail: Action menu is not displayed after context clicking on account having email as '{email}'.");

                    //Deactivate the account.
                    contextMenu.HoverOnAction("Manage");
                    // The sub-action label includes the account's email, so it only matches the
                    // menu of the row that was context-clicked.
                    contextMenu.ClickOnSubAction($"Deactivate {email}");

                    //Handle confirm deactivation dialog.
                    ConfirmActionHandler confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Deactivation");
                    // The deactivation only runs after this confirmation, and the pop-up is
                    // expected only after it.
                    confirmActionHandler.ClickOnOkButton();

                    //Wait for spinner to gone.
                    homePage.WaitUntilSpinnerGone();

                    //Assert Notification coming for current user.
                    NotificationBox currentUserNotification = new NotificationBox(homePage);
                    // The notification was just created with PopUp as its only mode. That makes
                    // this pop-up the evidence that it fires for the current user.
                    currentUserNotification.WaitUntillNotificationDisplayed();

                    //Assert expected text has displayed on the notification box.
                    string expectedNotification = $"'{email}' Account Deactivatied\r\n \r\nAccount Deactivated by: SYSTEM";
                    // The expected text must match what the pop-up shows, including the CR-LF,
                    // space, CR-LF separator and "SYSTEM" as the deactivating user.
                    FrameworkUnitTestAssertion.Assert(currentUserNotification.HasExpectedContent(expectedNotification), $"Fail: Expected Value is not displayed in notification popup when deactivating account, expected '{expectedNotification}' but getting {currentUserNotification.NotificationText}.");
                    

                    //Activate the deactivated account.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(email);

                    // Reactivating the account lets the second deactivation below be a new event,
                    // so it can be tested against the disabled notification.
                    contextMenu = new ContextMenu(driver);
                    // The activate sub-action sits under "Manage", the same place as deactivate.
                    contextMenu.HoverOnAction("Manage");
                    // While the account is deactivated, this label starts with "Activate" instead
                    // of "Deactivate".
                    contextMenu.ClickOnSubAction($"Activate {email}");

                    //Handle confirm activation dialog.
                    confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Activation");
                    // The notification type is Account Deactivated, so this activation is expected
                    // to produce no pop-up within 10 seconds.
                    confirmActionHandler.ClickOnOkButton();

                    //Wait for spinner to gone.
                    homePage.WaitUntilSpinnerGone();

                    //Assert Notification coming for current user.
                    currentUserNotification = new NotificationBox(homePage);

                    //Sleep thread for 10 seconds, to check the activation notification should not be present.
                    currentUserNotification.CheckNotificationVisibility(false, UnitTestConstants.TimeOut10);

                    //Navigate to the default notification folder.
                    homePage = new HomePage(driver, "DEFAULT NOTIFICATION FOLDER", "Folder View");
                    // This navigation replaces homePage, so the notification folder's report
                    // viewer has to be looked up again.
                    homePage.WaitForPortalSpinner();

                    //Get Report Viewer of Default Notification Folder's Page.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // The same component id as on the first visit to this folder.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Check report viewer loaded with Grid without any error.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Context click on the added notification.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(addedNotificationName);

                    //Get the context menu object.
                    contextMenu = new ContextMenu(driver);
                    // The menu must show "Disable" while the notification is still enabled; the
                    // next step then disables it through Edit instead.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(UnitTestConstants.TimeOut10),
                        "Fail: Action menu is not displayed after context clicking on the created notification.");

                    //Check that there is a 'Disable' action on the context menu of the created notification.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Disable"),
                    "Fail : 'Disable' action is not present on the enabled notification action menu.");

                    //Click on edit action of created notification.
                    contextMenu.ClickOnAction("Edit");

                    //Get Default Property Grid Dialog.
                    propertyGridDialog = new PropertyGridDialog(reportViewerPart, "Edit Notification", true, true);

                    //Set Flag for Field Editor in Property Grid Dialog.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    //Get 'Is Enabled' boolean editor.
                    isEnabledBoolEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Enabled");

                    //Set 'Is Enabled' to false.
                    isEnabledBoolEditor.Value = false;

                    //Check 'Is Enabled' property is set to false after setting it.
                    FrameworkUnitTestAssertion.Assert(isEnabledBoolEditor.IsValueMatchedWithWait(false, UnitTestConstants.TimeOut10), "Fail: 'Is Enabled' property is not set to false after setting it.");

                    //Submit the value on the opened Property Grid.
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    //Check dialog box got closed after saving the value. 
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail: 'Edit Notification' dialog does not get closed after clicking on the 'Save' button.");



                    //Navigate to the accounts folder.
                    homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");

                    //Wait for Portal Spinner to gone.
                    homePage.WaitForPortalSpinner();

                    //Get Report Viewer of accounts folder's page.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // The accounts folder is opened again, so grid mode is set again before the
                    // context click.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Check report viewer loaded with Grid without any error.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder.");

                    //Context click on the account having email as newly created account.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(email);

                    // A new menu model is created for the new context click.
                    contextMenu = new ContextMenu(driver);

                    //Deactivate the account.
                    contextMenu.HoverOnAction("Manage");
                    // A second deactivation of the same account, now with the notification
                    // disabled.
                    contextMenu.ClickOnSubAction($"Deactivate {email}");

                    //Handle confirm deactivation dialog.
                    confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Deactivation");
                    // The account stays deactivated after this; the finally block deletes it.
                    confirmActionHandler.ClickOnOkButton();

                    //Wait for spinner to gone.
                    homePage.WaitUntilSpinnerGone();

                    //Check the notification box is not displayed for the disabled notification.
                    currentUserNotification = new NotificationBox(homePage);
                    // Is Enabled was saved as false, so deactivating the account must not show a
                    // pop-up within 10 seconds.
                    currentUserNotification.CheckNotificationVisibility(false, UnitTestConstants.TimeOut10);
                    
                    
                    //Navigate to the default notification folder.
                    homePage = new HomePage(driver, "DEFAULT NOTIFICATION FOLDER", "Folder View");
                    // Return to the notification list to delete the notification through the UI.
                    homePage.WaitForPortalSpinner();

                    //Get Report Viewer of Default Notification Folder's Page.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is needed again for ExecuteActionForRow on the new viewer.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Check report viewer loaded with Grid without any error.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Delete added notification.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(addedNotificationName, "Delete Notification");
                    // The delete only happens once "Confirm Delete" is accepted.
                    ConfirmActionHandler confirmDeleteAction = new ConfirmActionHandler(homePage, "Confirm Delete");
                    // The spinner wait below lets the grid refresh before the row check.
                    confirmDeleteAction.ClickOnOkButton();
                    // IsRowPresent is then called with 2 as its second argument, to confirm the
                    // row is gone.
                    homePage.WaitForPortalSpinner();

                    //Check grid view still loaded after saving the value.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Check deleted notification is not present on the grid view.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(addedNotificationName, 2),
                        "Fail: Added notification does not gets deleted.");

                }
                finally
                {
                    // This runs whether or not the UI steps passed, so a notification left by a
                    // failed run is removed here.
                    ORM<Notification> notificationORM = new ORM<Notification>();
                    // Matched on the stored entity_name, which equals the grid row name built
                    // earlier; only the first match is deleted.
                    Notification createdNotification = notificationORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, addedNotificationName)).FirstOrDefault();
                    // The UI delete above may already have removed this notification; this is the
                    // data-level cleanup.
                    notificationORM.Delete(createdNotification);

                    // The test account is deleted last, after the notification.
                    new ORM<Account>().Delete(newAccount, true);
                }
            });
        }

        /// <summary>
        /// Test to validate the comment created notification for the notified group and its do not notify list.
        /// </summary>
        [Test]
        public void AddingCommentCreatedNotification()
        {
            // Covers a group notification for two users: enable and disable through actions, and
            // the Do Not Notify List.
            WebTestRunner.RunTest(driver =>
            {
                // Assigned only once the notification has been saved; the finally block uses it to
                // find the notification.
                string addedNotificationName = null;
                // A second user who receives the group notification and comments on the flow.
                Account newAccount = Helpers.GetNewAccount();
                // The group is looked up by name so its GroupId can be passed to
                // AddAccountToGroups.
                Group adminGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");

                //Add user to the administrators group.
                AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), newAccount.AccountID,
                    new string[] { adminGroup.GroupId });

                // The account is created and added to the group before the try; the finally block
                // deletes it.
                try
                {
                    //Load page.
                    HomePage homePage = new HomePage(driver, "DEFAULT NOTIFICATION FOLDER", "Folder View");
                    // Opens the notification list as the current user.
                    homePage.WaitForPortalSpinner();

                    //Get Report Viewer of Default Notification Folder's Page.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID <ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is needed for the row checks on this viewer.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Check report viewer loaded with Grid without any error.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Get Portal Action Bar from the 'Default Notification' Folder's Page.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);

                    //Check Action bar loaded without any error.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(UnitTestConstants.TimeOut5), 
                        "Fail: Portal action bar not loaded on the 'Default Notifications' folder.");

                    //Click on add action.
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Primary, "ADD", "Notification");

                    //Get Default Property Grid Dialog.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(reportViewerPart, "Add Notification", true,true);

                    //Set Flag for Field Editor in Property Grid Dialog.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    //Get Notification Type editor.
                    ComboEditor combEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Notification Type");

                    //Check initial validation message for the 'Notification Type'.
                    FrameworkUnitTestAssertion.Assert(combEditor.Validation.HasValidationWithMessage("Select any Notification Type"), 
                        "Fail: Correct validation is not displayed on the 'Notification Type' field when no value is selected.");

                    //Click on dropdown button.
                    combEditor.ClickOnDropDownButton();

                    //Check Suggestion tool-tip is present.
                    FrameworkUnitTestAssertion.Assert(combEditor.IsListOpen(UnitTestConstants.TimeOut10), 
                        "Fail: list is not displayed after clicking on arrow icon of Notification Type.");

                    //Check 'Comment Created' item is present under the suggestion tool-tip.
                    FrameworkUnitTestAssertion.Assert(combEditor.HasItem("Comment Created"), 
                        "Fail: Not getting 'Comment Created' item under the list of 'Notification Type'.");

                    //Select 'Comment Created' item.
                    combEditor.SelectItem("Comment Created");

                    //Check 'Comment Created' is selected as notification type.
                    string notificationType = combEditor.Text;
                    // The validation check right after this confirms the selection was accepted by
                    // the dialog, not just typed.
                    FrameworkUnitTestAssertion.Assert(notificationType == "Comment Created",
                        "Fail: 'Comment Created' is not selected as 'Notification Type'.");

                    //Wait until validation are gone.
                    FrameworkUnitTestAssertion.Assert(combEditor.Validation.WaitUntilAllValidationsGone(), 
                        "Fail: Validation is still displayed on the 'Notification Type' field when selected value for it.");


                    //Get 'Is Enabled' boolean editor.
                    BoolEditor isEnabledBoolEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Enabled");

                    //Change 'Is Enabled' value to false.
                    isEnabledBoolEditor.Value = false;

                    //Check 'Is Enabled' property set to false.
                    FrameworkUnitTestAssertion.Assert(isEnabledBoolEditor.IsValueMatchedWithWait(false, UnitTestConstants.TimeOut10), "Fail: 'Is Enabled' property is not set to false after setting it.");


                    //Get Notification Mode editor.
                    CheckListEditor notificationModeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("Notification Modes");

                    //check validation on the 'Notification Mode' field.
                    FrameworkUnitTestAssertion.Assert(notificationModeEditor.Validation.HasValidationWithMessage("Select any Notification Mode"),
                        "Fail: Correct validation is not displayed on the 'Notification Modes' field when no value is selected.");


                    //Toggle Pop up as notification mode.
                    notificationModeEditor.ToggleSelectionOfItem(new[] { "PopUp" });

                    //Check all validations are gone for 'Nootification Mode'.
                    FrameworkUnitTestAssertion.Assert(notificationModeEditor.Validation.WaitUntilAllValidationsGone(), 
                        "Fail: Validation is still displayed on the 'Notification Modes' field when selected value for it.");

                    //Get 'Notification To Type' Editor.
                    LinkArrayEditor notificationToTypeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Notification To Type");

                    //Click on add new option present under 'Notification To Type'.
                    notificationToTypeEditor.Add();

                    //Check visibility of the action menu.
                    ContextMenu contextMenu = new ContextMenu(driver);
                    // AssertExpectedActions checks the full list. The step below picks
                    // expectedActions[2], which is "Notify To Group", so reordering the array
                    // changes which target type is added.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(UnitTestConstants.TimeOut10), 
                        "Fail: Action menu is not displayed after clicking on 'Add New' of 'Notification To Type'.");

                    //Get expected actions to check from the action menu.
                    string[] expectedActions = new[]{"Notify To Account","Notify To Assigned","Notify To Group", "Notify To Commentor", "Notify To FolderPermission", "Notify To CreatedBy", "Notify To Assignment Role", "Notify To Folder Shared"};

                    //Check expected action menu's action are present.
                    contextMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected types on the action menu of 'Notification To Type'.");


                    //Click on 'Notify To Group' action.
                    contextMenu.ClickOnAction(expectedActions[2]);

                    //Get the dialog for the added 'Notification to' type.
                    PropertyGridDialog notificationToGroupDialog = new PropertyGridDialog(propertyGridDialog, "Add Notification To Type", true, true);

                    //Set Flag for Field Editor in Property Grid Dialog.
                    notificationToGroupDialog.IsColumnPropertyEditorDialog = true;

                    //Get group name editor.
                    EntityPickerEditor groupNameEditor = notificationToGroupDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Group Name");

                    //Pick the group.
                    groupNameEditor.ClickOnEntityAction(EntityAction.Pick);

                    //Get pick enity dialog.
                    PickEntityDialog pickEntityDialog = new PickEntityDialog(homePage, "Pick Entity");

                    //Check "All Users" group is preseent and select it.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("All Users"), 
                        "Fail: 'All Users' group is not present on the 'Pick Entity' dialog of 'Notify To Group'.");
                    // Picking "All Users" makes both the admin and the new account recipients.
                    // Both pop-up checks later depend on that.
                    pickEntityDialog.TreeView.Click("All Users");

                    //Click on submit button and check dialog is closed.
                    pickEntityDialog.ClickOnPickButton();
                    // The selected entity is only checked after the picker closes.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(),
                        "Fail: 'Pick Entity' dialog does not get closed after clicking on the 'Pick' button.");

                    //Check target entity name is displayed as selected entity name.
                    FrameworkUnitTestAssertion.Assert(groupNameEditor.MatchSelectedEntityWithWait("All Users", UnitTestConstants.TimeOut5),
                        $"Fail: 'All Users' group is not displayed as selected group name. getting selected group name as '{groupNameEditor.SelectedEntity}'.");

                    //Save the value of the sub dialog.
                    notificationToGroupDialog.SubmitValueOnPropertyGrid();

                    //Check dialog box got closed after saving the value. 
                    FrameworkUnitTestAssertion.Assert(notificationToGroupDialog.IsDialogClosed(),
                        "Fail: 'Add Notification To Type' dialog does not get closed after clicking on the 'OK' button.");

                    //Check Added path name is present under 'Notification To Type'.
                    notificationToTypeEditor.AssertItems(new []{"NotifyToGroup"}, "Fail: Not getting expected value under 'Notification To Type'.");

                    //Save the parent dialog.
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    //Check dialog box got closed after saving the value. 
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), 
                        "Fail:  'Add Notification To Me' dialog does not get closed after clicking on the 'Add Notification' button.");
                    
                    //Check grid view still loaded after saving the value.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), 
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Check added notification available on default notification folder's page.
                    ///Get entity name.
                    addedNotificationName = "[Notification]Comment Created";

                    //Check added entity is present on the page.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(addedNotificationName), 
                        "Fail: Added notification is not present on the 'Default Notifications' folder.");


                    //Context click on the created notification.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(addedNotificationName);

                    // The notification was saved with Is Enabled false, so without the Enable
                    // action below no comment would produce a pop-up.
                    contextMenu = new ContextMenu(driver);
                    //Check visibility of the action menu.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(UnitTestConstants.TimeOut10), 
                        "Fail: Action menu is not displayed after context clicking on the created notification.");

                    //By default actions are present for the created notification but click on 'Enable' action and verify special case with enabled action.
                    contextMenu.ClickOnAction("Enable");

                    //Get 'Enable Notification' dialog box and verify the displayed message.
                    ConfirmActionHandler confirmActionHandler = new ConfirmActionHandler(homePage, "Enable Notification");
                    // Compared with ==, so the message text must match exactly.
                    string expectedMessageForEnabling = "Enable this notification";
                    // Read before clicking OK, while the dialog is still open.
                    string actualMessage = confirmActionHandler.GetMessage();
                    // Only after this check is the enable confirmed.
                    FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessageForEnabling, $"Fail: Not getting correct message on the 'Enable Notification' dialog, expected '{expectedMessageForEnabling}' but getting '{actualMessage}'.");

                    //Click on yes button.
                    confirmActionHandler.ClickOnOkButton();

                    //Wait for spinner to gone.
                    homePage.WaitUntilSpinnerGone();


                    //Load Flow Designer to add a comment
                    string folderId = "c2c16337-c25f-11e9-9eb6-902b34b80ee3";
                    // These two ids open DesignerTestFlow; the same folder id is used in
                    // OpenFlowDesignerUsingNewAccount to reach that flow's list.
                    string flowInfo = "d47fdf10-c25f-11e9-9eb6-902b34b80ee3";

                    // Opens the flow designer directly by folder and flow id.
                    FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, folderId, flowInfo);
                    // The designer has to finish loading before its header is checked.
                    flowDesigner.WaitUntilSpinnerGone();

                    //Check the loaded entity is: "DesignerTestFlow".
                    flowDesigner.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow designer is not loaded.");

                    //Add a comment on the flow by super admin
                    AddComment(flowDesigner, "FirstAdminComment");

                    //Assert Notification coming for current user.
                    NotificationBox currentUserNotification = new NotificationBox(homePage);
                    // This first admin comment must reach the admin, because the admin is in "All
                    // Users" and the notification is now enabled.
                    currentUserNotification.WaitUntillNotificationDisplayed();

                    //Assert expected text has displayed on the notification box.
                    string expectedNotification = $"'FirstAdminComment' Comment Created";
                    // The pop-up text is the comment title in quotes followed by "Comment
                    // Created".
                    FrameworkUnitTestAssertion.Assert(currentUserNotification.HasExpectedContent(expectedNotification), $"Fail: Expected Value is not displayed in notification popup when added a comment, expected '{expectedNotification}' but getting {currentUserNotification.NotificationText}.");


                    //Logout to login useing new account.
                    OpenFlowDesignerUsingNewAccount(driver, newAccount, out homePage, out reportViewerPart, out flowDesigner);
                    // The new account's own comment must also raise a pop-up for it, as a member
                    // of "All Users".
                    AddComment(flowDesigner, "FirstNewComment");

                    //Assert Notification coming for current user.
                    currentUserNotification = new NotificationBox(homePage);
                    // The pop-up is checked in the new account's session.
                    currentUserNotification.WaitUntillNotificationDisplayed();

                    //Assert expected text has displayed on the notification box.
                    expectedNotification = $"'FirstNewComment' Comment Created";
                    // Same text format as the admin comment, with this title.
                    FrameworkUnitTestAssertion.Assert(currentUserNotification.HasExpectedContent(expectedNotification), $"Fail: Expected Value is not displayed in notification popup when added a comment, expected '{expectedNotification}' but getting {currentUserNotification.NotificationText}.");



                    //Log in as admin to disable the 'Created Notification' and validate it.
                    HomePageOptions options = new HomePageOptions()
                    {
                        UserId = "admin@portal.example",
                        Password = "admin",
                        FolderId = "DEFAULT NOTIFICATION FOLDER",
                        PageName = "Folder View",
                        IsClearSession = true
                    };
                    // IsClearSession ends the new account's session before logging in as the admin
                    // account.
                    homePage = new HomePage(driver, options);
                    // The admin disables the notification and then edits it.
                    homePage.WaitForPortalSpinner();

                    //Get Report Viewer of Default Notification Folder's Page.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is needed on the viewer for the admin session.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    //Check report viewer loaded with Grid without any error.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer with Grid view is not loaded on the 'Default Notifications' folder.");

                    //Context click on the created notification.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(addedNotificationName);

                    // A menu model for the admin's context click.
                    contextMenu = new ContextMenu(driver);
                    //Check visibility of the action menu.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(UnitTestConstants.TimeOut10),
                        "Fail: Action menu is not displayed after context clicking on the created notification.");

                    //Click on 'Disable' action.
                    contextMenu.ClickOnAction("Disable");

                    //Get 'Disable Notification' dialog box and verify the displayed message.
                    confirmActionHandler = new ConfirmActionHandler(homePage, "Disable Notification");
                    // Compared with ==, so the message must match exactly.
                    string expectedMessageForDisabling = "Disable this notification";
                    // Read while the Disable dialog is still open.
                    actualMessage = confirmActionHandler.GetMessage();
                    // The Edit dialog below then confirms that Is Enabled was stored as false.
                    FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessageForDisabling, $"Fail: Not getting correct message on the 'Disable Notification' dialog, expected '{expectedMessageForDisabling}' but getting '{actualMessage}'.");

                    //Click on yes button.
                    confirmActionHandler.ClickOnOkButton();

                    //Wait for spinner to gone.
                    homePage.WaitUntilSpinnerGone();


                    //Edit the Notification and add current user to 'Do Not Notify List'
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(addedNotificationName, "Edit");

                    //Get Default Property Grid Dialog.
                    propertyGridDialog = new PropertyGridDialog(reportViewerPart, "Edit Notification", true, true);

                    //Set Flag for Field Editor in Property Grid Dialog.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    //Get 'Is Enabled' boolean editor.
                    isEnabledBoolEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Enabled");

                    //Check 'Is Enabled' value to false after performing disable action from action menu.
                    FrameworkUnitTestAssertion.Assert(isEnabledBoolEditor.IsValueMatchedWithWait(false, UnitTestConstants.TimeOut10), "Fail: 'Is Enabled' property is not set to false after disabling notification via action.");

                    //Set 'Is Enabled' value to True.
                    isEnabledBoolEditor.Value = true;

                    //Check 'Is Enabled' property set to true after setting it.
                    FrameworkUnitTestAssertion.Assert(isEnabledBoolEditor.IsValueMatchedWithWait(true, UnitTestConstants.TimeOut10), "Fail: 'Is Enabled' property is not set to false after setting it.");


                    //Get 'Account Picker' editor under 'Do Not Notify List'.
                    AccountsPickerEditor doNotNotifyListEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<AccountsPickerEditor>("Do Not Notify List");

                    //Add the admin account to the 'Do Not Notify List' and assert it.
                    doNotNotifyListEditor.AddAccount("admin@portal.example");
                    // With the admin account on this list and the notification re-enabled, the
                    // admin's next comment must not show a pop-up to the admin, while the new
                    // account's comment still must.
                    doNotNotifyListEditor.AssertAddedAccount(new[] { "admin@portal.example" });

                    //Save the value of the current dialog.
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    //Check dialog box got closed after saving the value. 
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail: 'Edit Notification' dialog does not get closed after clicking on the 'Save' button.");



                    //Add another comment on the flow by super admin
                    flowDesigner = new FlowDesignerPage(driver, folderId, flowInfo);
                    // Reopened with the same ids, so the second admin comment lands on the same
                    // flow.
                    flowDesigner.WaitUntilSpinnerGone();

                    //Check the loaded entity is: "DesignerTestFlow".
                    flowDesigner.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow designer is not loaded.");

                    //Add a comment on the flow by the super admin.
                    AddComment(flowDesigner, "SecondAdminComment");

                    //Assert that the notification has not come.
                    currentUserNotification = new NotificationBox(homePage);
                    // The admin is on the Do Not Notify List, so no pop-up may appear within 10
                    // seconds.
                    currentUserNotification.CheckNotificationVisibility(false, UnitTestConstants.TimeOut10);


                    //Logout to login using new account.
                    OpenFlowDesignerUsingNewAccount(driver, newAccount, out homePage, out reportViewerPart, out flowDesigner);
                    // The new account is not on the list, so its comment must still notify it.
                    AddComment(flowDesigner, "SecondNewComment");

                    //Assert Notification coming for current user.
                    currentUserNotification = new NotificationBox(homePage);
                    // Shows that the notification itself was re-enabled, not merely suppressed for
                    // everyone.
                    currentUserNotification.WaitUntillNotificationDisplayed();

                    //Assert expected text has displayed on the notification box.
                    expectedNotification = $"'SecondNewComment' Comment Created";
                    // Same format as the first comments, with the second title.
                    FrameworkUnitTestAssertion.Assert(currentUserNotification.HasExpectedContent(expectedNotification), $"Fail: Expected Value is not displayed in notification popup when added a comment, expected '{expectedNotification}' but getting {currentUserNotification.NotificationText}.");

                }
                finally 
                {
                    // Runs after either outcome and removes the notification through the ORM.
                    ORM<Notification> notificationORM = new ORM<Notification>();
                    // Matched on the same row name used in the grid.
                    Notification createdNotification = notificationORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, addedNotificationName)).FirstOrDefault();
                    // The test account is deleted after this.
                    notificationORM.Delete(createdNotification);

                    // Removes the account that was added to the administrators group.
                    new ORM<Account>().Delete(newAccount, true);
                }
            });
        }

        /// <summary>
        /// Test to validate editing the page does not affect the page edited notification of current user.
        /// </summary>
        [Test]
        public void AddingPageEditedNotificationToMe()
        {
            // Covers a Page Edited notification to the current user: the first edit must notify,
            // the second, by another account, must not.
            WebTestRunner.RunTest(driver => 
            {
                // Assigned once the notification is saved; used by the finally block.
                string addedNotificationName = null;

                //New account to test bug 19406, no name-check.
                Account newAccount = Helpers.GetNewAccount();

                // The new account is added to the group before the try, by the literal
                // "ADMINISTRATORS GROUP".
                AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), newAccount.AccountID,
                    new[] { "ADMINISTRATORS GROUP" });

                // Declared outside the try so the finally block can revert the page. It stays null
                // if a step fails before the designer opens, which is why the revert call uses ?.
                PageDesigner pageDesignerForNotificationTest = null;

                // The finally block deletes the notification, reverts the page and deletes the
                // account.
                try
                {
                    // This test works through homePage.FolderPageGridView instead of looking up a
                    // report viewer component.
                    HomePage homePage = new HomePage(driver, "DEFAULT NOTIFICATION FOLDER", "Folder View");
                    // The portal spinner has to clear before the action bar check.
                    homePage.WaitForPortalSpinner();

                    //Get Portal Action Bar from the 'Default Notification' Folder's Page.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);

                    //Check Action bar loaded without any error.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(UnitTestConstants.TimeOut5), "Fail: Portal action bar not loaded on the 'Default Notifications' folder.");

                    //Click on add action.
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Primary, "ADD", "Notification To Me");

                    //Get Default Property Grid Dialog.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Add Notification To Me", true, true);

                    //Set Flag for Field Editor in Property Grid Dialog.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    //Get Notification Type editor.
                    ComboEditor combEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Notification Type");

                    //Select "Page Edited" item.
                    combEditor.ClickOnDropDownButton();
                    // The list is opened with the dropdown button first, not by typing as in the
                    // account test.
                    combEditor.SelectItem("Page Edited");

                    //Check 'Page Edited' is selected as notification type.
                    string notificationType = combEditor.Text;
                    // Gives "[Notification]Page Edited" as the row name below.
                    FrameworkUnitTestAssertion.Assert(notificationType == "Page Edited",
                        "Fail: 'Page Edited' is not selected as 'Notification Type'.");

                    //Get Notification Mode editor.
                    CheckListEditor notificationModeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("Notification Modes");

                    //Toggle Pop up as notification mode.
                    string[] notificationModes = new[] { "PopUp" };
                    // Only PopUp is requested, and the next assertion checks it is the only
                    // selection.
                    notificationModeEditor.ToggleSelectionOfItem(notificationModes);

                    //Check only popup as notification mode.
                    notificationModeEditor.AssertSelectedItems(notificationModes, "Fail: 'PopUp' is not selected as Notification Mode after selecting it.");

                    //Submit the value on the selected Property Grid.
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    //Check dialog box got closed after saving the value. 
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail:  'Add Notification To Me' dialog does not get closed after clicking on the 'Add Notification' button.");

                    //Check added notification available on default notification folder's page.
                    ///Get entity name.
                    addedNotificationName = "[Notification]Page Edited";

                    //Check added entity is present on the page.
                    FrameworkUnitTestAssertion.Assert(homePage.FolderPageGridView.IsRowPresent(addedNotificationName), "Fail: Added notification is not present on the 'Default Notifications' folder.");


                    //Navigate to the page designer and updated the page from another account, to get page edited notification.
                    pageDesignerForNotificationTest = new PageDesigner(driver, "d8d747b7-8ddb-11e9-9eb0-902b34b80ee3", "a49a6b97-6cfa-11eb-9b53-0c9d9266b5e4", "admin@portal.example", "admin");
                    // The page named in the expected text, 'PageForBackGroundTypeTesting', is
                    // opened here. Its checkpoint is reverted in the finally block.
                    pageDesignerForNotificationTest.WaitUntilSpinnerGone();

                    //Open left side bar and then open explorer.
                    pageDesignerForNotificationTest.LeftSideBar.Toggle(LeftSideToggler.Explorer);

                    //Access 'Root Container[GridLayout]' and check we are on the expected Root Page.
                    pageDesignerForNotificationTest.LeftSideBar.Explorer.NodeTree.Click("Root Container [GridLayout]");

                    //Wait for right side bar to load.
                    pageDesignerForNotificationTest.RightSideBar.WaitForLoading();

                    //Get 'Name' editor from properties but without name-check.
                    StringEditor stringEditor = pageDesignerForNotificationTest.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    // Setting Text appends to the current value: the name "Grid Layout" plus
                    // "Test" gives "Grid LayoutTest", as asserted below.
                    stringEditor.Text = "Test";

                    //Check Entity name edited as 'Grid LayoutTest'.
                    FrameworkUnitTestAssertion.Assert(stringEditor.MatchTextWithWait("Grid LayoutTest"),
                        "Fail: Not getting expected value for name property of 'Root Container [GridLayout]', expected 'Grid LayoutTest' but getting "+ stringEditor.Text);

                    //Close the designer and save the page.
                    pageDesignerForNotificationTest.Header.ClickOnCloseIcon();
                    // Closing the designer opens the "Save Page" dialog; the edit only counts once
                    // the page is saved.
                    SaveDialog saveDialog = new SaveDialog(pageDesignerForNotificationTest, "Save Page");
                    // The notification is expected only after this save.
                    saveDialog.Save();

                    //Wait for spinner to gone.
                    pageDesignerForNotificationTest.WaitUntilSpinnerGone();

                    //Assert Notification coming for current user.
                    NotificationBox currentUserNotification = new NotificationBox(homePage);
                    // The pop-up is checked on homePage, the notification list session.
                    currentUserNotification.WaitUntillNotificationDisplayed();

                    //Assert expected text has displayed on the notification box.
                    string expectedNotification = "'PageForBackGroundTypeTesting' Page Updated\r\n \r\nUpdated by: admin@portal.example" + "\r\n" +
                        "Page 'PageForBackGroundTypeTesting' has been Updated";
                    // The expected text joins three parts with CR-LF: the header, "Updated by:"
                    // with the editor, and the body line.
                    FrameworkUnitTestAssertion.Assert(currentUserNotification.HasExpectedContent(expectedNotification), $"Fail: Expected Value is not displayed in notification popup when editing the page, expected '{expectedNotification}' but getting {currentUserNotification.NotificationText}.");
                    
                    //Logout and relogin to check page edited notification not comes to update the page.
                    WebElementHelper.LoginUserAfterLogout(WebTestsHelper.GetWaitableDriver(driver),
                        newAccount.EmailAddress, newAccount.GetPassword(newAccount), driver);

                    //Navigate to the page designer and updated the page from another account, to get page edited notification.
                    pageDesignerForNotificationTest = new PageDesigner(driver, "d8d747b7-8ddb-11e9-9eb0-902b34b80ee3", "a49a6b97-6cfa-11eb-9b53-0c9d9266b5e4", "admin@portal.example", "admin");
                    // The page keeps the "Grid LayoutTest" name saved above, as the assertion
                    // below checks.
                    pageDesignerForNotificationTest.WaitUntilSpinnerGone();

                    //Open left side bar and then open explorer.
                    pageDesignerForNotificationTest.LeftSideBar.Toggle(LeftSideToggler.Explorer);

                    //Access 'Root Container[GridLayout]' and check we are on the expected Root Page.
                    pageDesignerForNotificationTest.LeftSideBar.Explorer.NodeTree.Click("Root Container [GridLayout]");

                    //Wait for right side bar to load.
                    pageDesignerForNotificationTest.RightSideBar.WaitForLoading();

                    //Get 'Name' editor from properties but without name-check.
                    stringEditor = pageDesignerForNotificationTest.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");

                    //Check Entity name is 'Grid LayoutTest'.
                    FrameworkUnitTestAssertion.Assert(stringEditor.MatchTextWithWait("Grid LayoutTest"),
                        "Fail: Not getting expected value for name property of 'Root Container [GridLayout]', expected 'ReportViewerPart' but getting " + stringEditor.Text);

                    //Add 'ing' under the name-text property and assert it.
                    stringEditor.Text = "ing";

                    //Check Entity name edited as 'Grid LayoutTesting'.
                    FrameworkUnitTestAssertion.Assert(stringEditor.MatchTextWithWait("Grid LayoutTesting"), 
                        "Fail: Not getting expected value for name property of 'Root Container [GridLayout]', expected 'Grid LayoutTesting' but getting "+ stringEditor.Text);

                    //Close the designer and save the page.
                    pageDesignerForNotificationTest.Header.ClickOnCloseIcon();
                    // Closing the designer again opens the save dialog for the second edit.
                    saveDialog = new SaveDialog(pageDesignerForNotificationTest, "Save Page");
                    // This save is the second edit of the page.
                    saveDialog.Save();

                    //Wait for spinner to gone.
                    pageDesignerForNotificationTest.WaitUntilSpinnerGone();

                    //Since the page was edited by current user first then it will not create notification due to notification received for first user only.
                    NotificationBox currentUserNewNotification = new NotificationBox(homePage);
                    // Unlike the 10-second checks elsewhere, this uses the overload without a
                    // timeout.
                    currentUserNewNotification.CheckNotificationVisibility(false);
                }
                finally
                {
                    // Deletes the notification first, whatever the outcome.
                    ORM<Notification> notificationORM = new ORM<Notification>();
                    // Uses the row name assigned after the save.
                    Notification createdNotification = notificationORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, addedNotificationName)).FirstOrDefault();
                    // The page is reverted next, then the account is deleted.
                    notificationORM.Delete(createdNotification);

                    //Restore the page to check point to 'Grid Layout'.
                    pageDesignerForNotificationTest?.RevertToCheckPoint("PageForBackGroundTypeTestingCheckPoint");

                    // The new account is deleted last.
                    new ORM<Account>().Delete(newAccount, true);
                }
            });
        }

        #endregion Test Cases

        #region Flow Comment Helper

        /// <summary>
        /// Logs in as the given account with a cleared session, opens the list page of the folder
        /// that holds DesignerTestFlow, and opens that flow. homePage, reportListPage and
        /// flowDesigner are returned for the next steps.
        /// </summary>
        private static void OpenFlowDesignerUsingNewAccount(RemoteWebDriver driver, Account newAccount, out HomePage homePage, out ReportViewerPart reportListPage, out FlowDesignerPage flowDesigner)
        {
            //Loging the system with the input user credentials.
            HomePageOptions options = new HomePageOptions()
            {
                UserId = newAccount.EmailAddress,
                Password = newAccount.GetPassword(newAccount),
                FolderId = "c2c16337-c25f-11e9-9eb6-902b34b80ee3",
                PageName = "List",
                IsClearSession = true
            };

            //Load the page.
            homePage = new HomePage(driver, options);
            // The list component is only looked up after the spinner.
            homePage.WaitForPortalSpinner();

            //Get report list part.
            reportListPage = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is needed for ExecuteActionForRow below.
            reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;

            //Check grid view is loaded on the report viewer.
            FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsViewLoaded(),
                "Fail: Grid view is not loaded as default view on report viewer of 'Flow Designer' folder's list page.");

            //Execute 'Edit' action for "DesignerTestFlow" flow.
            reportListPage.ReportViewer.GridView.ExecuteActionForRow("DesignerTestFlow", "Edit Flow");

            //Get the opened flow designer.
            flowDesigner = new FlowDesignerPage(driver, "DesignerTestFlow");
        }

        /// <summary>
        /// Adds a comment titled commentTitle on an opened flow designer and asserts that the title
        /// appears in the comments text. Pop-up checks are left to the caller.
        /// </summary>
        private static void AddComment(FlowDesignerPage flowDesigner, string commentTitle)
        {
            //Toggle Flow Info Section and select Comments from the Tab Control.
            flowDesigner.LeftSideBar.Toggle(LeftSideToggler.Info);
            // The Comments tab must be selected before its data is read.
            flowDesigner.LeftSideBar.InfoSection.TabControl.SelectTab("Comments");

            //From Comments editor, click on 'Add comment' action to open the Title and Description dialog.
            Comments comments = flowDesigner.LeftSideBar.InfoSection.GetTabData<Comments>("Comments");
            // Opens the title and description dialog and returns its handler.
            TitleAndDescriptionHandler comment = comments.AddComment();

            //Add comment title, tabout to validate and submit the dialog.
            comment.Title = commentTitle;

            //Tabout to validate filed before submiitng the action.
            comment.Tabout();
            // Called only after the Tabout, so the title has been validated.
            comment.ClickOnOkButton();

            // The comments text is read after the spinner, once the new comment has been added.
            flowDesigner.WaitUntilSpinnerGone();
            //Tabout from the txt area and check the narrative for added comment.
            string narrative = comments.Value;
            // A Contains match: the assertion passes if the title appears anywhere in the comments
            // narrative.
            FrameworkUnitTestAssertion.Assert(narrative.Contains(commentTitle), $"Fail: Added comment is not displayed under comments, expected '{commentTitle}' but getting comments as {narrative}.");
        }

        #endregion Flow Comment Helper
    }
}
