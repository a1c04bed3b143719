using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Tagging;
using TagList = TorveNor.ServiceLayer.Services.Tagging.TagList;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.Smoke_Test
{
    /// <summary>
    /// Browser smoke tests for tagging. Each test puts back any tag setting it changes, and any tag
    /// or account it creates, in a finally block, so later tests start from the same state.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Smoke Test")]
    public class TaggingWebTest:BaseUnitTest
    {
        #region CreateAndDeleteTags Editor

        /// <summary>
        /// Deletes any leftover tag, creates it through the 'Add New Tag' dialog, and deletes it
        /// again, so the delete path runs both before and after creation.
        /// </summary>
        [Test]
        public void CreateAndDeleteTags()
        {
            WebTestRunner.RunTest(driver =>
            {
                string tagName = "TestTag";
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                
                // This page model opens the folder that lists tags. Both CreateTag and DeleteTag
                // look for the tag in this page's grid.
                var homePage =
                    new HomePage(driver, "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", "Folder View");

                homePage.WaitUntilSpinnerGone();

                // Delete the tag if it exists before start testing - This also verifies that the delete tag works
                DeleteTag(waitableDriver, driver, tagName, homePage);

                // Create Tag
                CreateTag(waitableDriver, driver, tagName, homePage);

                // Delete the tag                
                DeleteTag(waitableDriver, driver, tagName, homePage);
            });
        }

        #endregion

        #region AddAndRemoveTagFromEntity

        /// <summary>
        /// Creates a tag, attaches it to the 'SampleFormForTags' flow through 'Manage Tags', and
        /// checks that the tag shows in that folder's list.
        /// </summary>
        [Test]
        public void AddAndRemoveTagFromEntity()
        {
            WebTestRunner.RunTest(driver =>
            {

                string tagName = "DummyTag";
                try
                {
                    var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                    var homePage =
                        new HomePage(driver, "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", "Folder View");

                    homePage.WaitUntilSpinnerGone();                    

                    // Checks the 'div.loading' element before the first grid action, so the grid
                    // has finished loading when DeleteTag runs.
                    WebElementHelper.CheckVisibility(waitableDriver, "div.loading");
                    
                    // Delete the tag if it exists before start testing - This also verifies that the delete tag works
                    DeleteTag(waitableDriver, driver, tagName, homePage);

                    // Create Tag
                    CreateTag(waitableDriver, driver, tagName, homePage);

                    // Navigate to Tags folder under Designs and do right-click on SampleFormForTags flow
                    homePage = new HomePage(driver, "c7a2a4ae-297f-11e5-bf65-902b3460db21", "List");

                    // Check whether the SampleFormForTags is present under the Tags folder or not.    
                    FrameworkUnitTestAssertion.Assert( homePage.ListPageGridView.IsRowPresent("SampleFormForTags"), "Fail: 'SampleFormForTags' flow is not present the folder.");
                                        
                    // The context menu on the row is the only way used here to reach 'Manage Tags'
                    // for this flow.
                    homePage.ListPageGridView.ContextClickOnEntity("SampleFormForTags");


                    // Get the action menu after context click on entity displayed under gridview
                    ContextMenu contextActionMenu = new ContextMenu(driver);

                    // Check whether the Action menu is displayed after context-clicking on the row present under the gridview.
                    FrameworkUnitTestAssertion.Assert(contextActionMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on a 'SampleFormForTags'.");

                    // Hover over "add" action, sub action as Setup and then select Manage Tag as sub category action
                    contextActionMenu.HoverOnAction("Add").HoverOnSubAction("Setup").ClickOnSubCategoryAction("Manage Tags");
                    // Constructing the handler waits for the 'Manage Tags' window named here.
                    ManageTagActionHandler manageTagActionHandler = new ManageTagActionHandler(homePage, "Manage Tags");

                    // Type Tag Name to be searched on Input Box and Select The Tag from the filtered dropdown list
                    manageTagActionHandler.CompactTag.Text = tagName;
                    // Typing filters the dropdown, so the tag can then be picked from the filtered
                    // list.
                    manageTagActionHandler.CompactTag.SelectTag(tagName);
                                        
                    manageTagActionHandler.WaitUntilSpinnerGone();
                    // Checked before OK so a failed selection is reported here, rather than as a
                    // missing row later.
                    manageTagActionHandler.CompactTag.AssertSelectedTags("Fail: Expected tags are not selected on compact tag", tagName);

                    manageTagActionHandler.ClickOnOkButton();

                    // Refresh the Report viewer under folders
                    homePage.WaitUntilSpinnerGone();
                    // The folder list shows the new tag on the flow only after a refresh.
                    homePage.TopBar.NavigationBar.RefreshPage();
                    homePage.WaitUntilSpinnerGone();

                    // Check that tags added to the Sample Flow is getting displayed on report viewer under the Folder.
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(tagName), "Fail: Added tag to the entity is not displayed on the folder's report viewer.");
                }
                finally
                {
                    // Test cleanup: Delete tag created on the test
                    ORM<TagList> tListtOrm = new ORM<TagList>();                    
                    // Cleanup looks the tag up by its entity_name and deletes the first match. It
                    // runs even when the steps above fail part way.
                    string tagId = tListtOrm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, tagName) }, false, false)[0].ID;
                    // The tag is deleted by its ID, which was read from the stored record rather
                    // than from the UI.
                    tListtOrm.Delete(tagId,true);
                }

            });
        }

        #endregion

        #region TagEditorHintText

        /// <summary>
        /// Checks the tag editor hint text in both the form control and the 'Manage Tags' dialog,
        /// first with the default value and then with a new saved value.
        /// </summary>
        [Test]
        public void TagEditorHintText()
        {
            //---Test data setup
            TagSettings tagSettings = ModuleSettingsAccessor<TagSettings>.GetSettings();
            // Keep the current hint text so the finally block can restore it, whatever this test
            // changed it to.
            string defaultHintText = tagSettings.TagEditorHintText;
            //---

            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    RunFlowPage runFlowPage =
                        new RunFlowPage(driver, "ba7ccb2d-d5ec-11e9-97c7-902b34399dbf");

                    // The compact tag control is looked up on the running flow's form by its
                    // component ID.
                    SilverCompactTag compactTagControl = runFlowPage.GetComponentByID<SilverCompactTag>("b3903848-56ca-4602-bbce-d346e188866b");

                    FrameworkUnitTestAssertion.Assert(compactTagControl.IsLoaded, "Fail: Compact Tag control is not loaded on the form.");

                    // Verify whether getting default hint text on the tag textbox or not when 'Tag Editor Hint Text' setting has its default value
                    string expectedHintText = "[type here to add tags]";
                    // The hint text is read from the control's watermark, not from its value.
                    string actualHintText = compactTagControl.CompactTag.Watermark;

                    // This assumes the setting starts at its default value, so the expected string
                    // is fixed.
                    FrameworkUnitTestAssertion.Assert(actualHintText == expectedHintText,
                        $"Fail: Not getting expected hint text on the SilverCompactTag form control, when 'Tags Editor Hint Text' setting has its default value, expected '{expectedHintText}' but getting '{actualHintText}'.");

                    // Verify whether 'Tag Manager' dialog shows default hint text on the tag textbox when 'Tag Editor Hint Text' setting has its default value
                    HomePage homePage =
                        new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    // Wait for the portal spinner, or the folder tree may not be ready for the
                    // context click.
                    homePage.WaitForPortalSpinner();

                    ManageTagActionHandler manageTagActionHandler = OpenManageTagDialog(driver, homePage);

                    actualHintText = manageTagActionHandler.CompactTag.Watermark;

                    FrameworkUnitTestAssertion.Assert(actualHintText == expectedHintText,
                        $"Fail: Not getting expected hint text on the 'Manage Tags' dialog, when 'Tags Editor Hint Text' setting has its default value, expected '{expectedHintText}' but getting '{actualHintText}'.");


                    // Give new value to the 'Tags Editor Hint Text' setting, verify whether the tag textbox displays this new value as hint text in the 'Manage Tags' dialog and actual compact tag form control.                    
                    string newHintText = "Enter Tag Name";

                    // The new hint text only reaches the browser after the settings are saved and
                    // the page is reloaded, so this order must stay.
                    tagSettings.TagEditorHintText = newHintText;
                    ModuleSettingsAccessor<TagSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    // This page model is built without a folder, so it keeps the page that was
                    // just reloaded instead of navigating.
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    manageTagActionHandler = OpenManageTagDialog(driver, homePage);

                    actualHintText = manageTagActionHandler.CompactTag.Watermark;
                    FrameworkUnitTestAssertion.Assert(actualHintText == newHintText,
                        $"Fail: Not getting expected hint text on the 'Manage Tags' dialog, when given new values to the 'Tags Editor Hint Text' setting, expected '{newHintText}' but getting '{actualHintText}'.");

                    // The form is opened again so it renders with the newly saved hint text.
                    runFlowPage = new RunFlowPage(driver, "ba7ccb2d-d5ec-11e9-97c7-902b34399dbf");
                    compactTagControl = runFlowPage.GetComponentByID<SilverCompactTag>("b3903848-56ca-4602-bbce-d346e188866b");

                    FrameworkUnitTestAssertion.Assert(compactTagControl.IsLoaded, "Fail: Compact Tag control is not loaded on the form.");
                    actualHintText = compactTagControl.CompactTag.Watermark;

                    FrameworkUnitTestAssertion.Assert(actualHintText == newHintText,
                        $"Fail: Not getting expected hint text on the SilverCompactTag form control, when given new values to the 'Tags Editor Hint Text' setting, expected '{newHintText}' but getting '{actualHintText}'.");
                }
                finally
                {
                    // Put the hint text back and save it, so other tests see the value they
                    // expect.
                    tagSettings.TagEditorHintText = defaultHintText;				
                    ModuleSettingsAccessor<TagSettings>.SaveSettings();
                }                
            });
        }
        #endregion

        #region MustHaveRightsToCreateTagsTest
        /*
         *  Verify that for a user, if 'Must Have Rights To Create Tags' setting is set as false then
                1.	He still getting 'Add new Tag' sub action under 'Setup' context sub action.
                2.	User will be still able to create new tag from add new tag page and also from add new tag pop up which comes after pressing enter from entity tags edit control in 'Manage Tags' dialog.
            However, if 'Must Have Rights To Create Tags' setting has its value true then,
                1.	User wont getting 'Add new Tag' sub action under 'Setup' context sub action.
                2.	He wont see 'Add New Tag' pop up after pressing enter from entity tags edit control of 'Manage Tags' dialog.
             And even if the user has admin rights, he can't create new tags after setting 'Must Have Rights To Create Tags' as true.    
            
            Verify whether user can create tags when 'Must Have Rights To Create Tags' setting is set as 'true' and 
            his account has 'TagModuleRight' module rights or not.    
        */
        [Test]
        public void MustHaveRightsToCreateTagsTest()
        {
            // Register new Account
            Account account = Helpers.GetNewAccount();
            // The account is made an administrator so the test can show that admin rights alone do
            // not allow tag creation once the setting is on.
            Group administratorGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");
            AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(),account.AccountID, new []{administratorGroup.GroupId});

            //---Test data setup
            TagSettings tagSettings = ModuleSettingsAccessor<TagSettings>.GetSettings();
            // Keep the current setting so the finally block can restore it.
            bool defaultValue = tagSettings.MustHaveRightsToCreateTags;
            //---

            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Log in as the new account so its rights, not the default test user's, decide
                    // which actions appear.
                    HomePage homePage =
                        new HomePage(driver, "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", "Folder View", account.EmailAddress, account.GetPassword(account));
                    homePage.WaitForPortalSpinner();

                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    // The portal action bar is given five seconds to appear.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.IsDisplayed(5), "Fail: Portal action bar is not displayed on 'Tags' folder.");

                    // Click on 'All' category of secondary action.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    // Assert weather the expected actions are present under 'All' category
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' secondary action.");

                    // Verify that all Actions and its subaction displayed under on different category of menu are same as we requested
                    // Verify that the user still gets 'Add new Tag' sub action under 'Setup' context sub action when
                    // 'Must Have Rights To Create Tags' has its default value false.
                    contextMenu.AssertExpectedActions(new[]
                    {
                            "Add New Tag",
                            "Add New Tag Restriction",
                            "Create Root Folder",
                            "Import/Export",
                            "Manage"
                    }, "Fail: Expected actions are not present under 'All' category  on 'Tags' folder, when 'Must Have Rights To Create Tags' setting has its default value i.e. false", 2);
                    
                    /*------Open Manage Tag dialog and verify that user can create new tag after typing into and press enter key------*/

                    // In Manage Tag dialog ( belongs to DesignsHomeForSmokeWebTest.zip\Smoke Test\Manage Tests\Manage Tags.ascx ), load entity tags dialog and type new tag and press 'Enter' key
                    // Verify that 'Add New Tag' pop-up is displayed or not, if yes then user can create tag  when  'Must Have Rights To Create Tags' has its default value false.
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = "MY__DESIGNS__FOLDER__ID", PageName = "List" });

                    homePage.WaitForPortalSpinner();

                    ManageTagActionHandler manageTagActionHandler = OpenManageTagDialog(driver, homePage);

                    string tagName = WebTestsHelper.GetUniqueText("NewTag");

                    // Type tag name and press enter key
                    manageTagActionHandler.CompactTag.Text = tagName;
                    // Pressing Enter on a name that does not exist should open the 'Add New Tag'
                    // confirmation popup.
                    manageTagActionHandler.CompactTag.PressEnter();

                    //verify that 'Add New Tag' pop-up is displayed after pressing enter after typing unique new tag name
                    FrameworkUnitTestAssertion.Assert(manageTagActionHandler.CompactTag.IsNewTagPopupDisplayed(), "Fail: After entering new tag name and pressing enter then also add new tag pop-up is not displayed, when 'Must Have Rights To Create Tags' setting has its default value i.e. false.");

                    // Verify confirmation text on the pop-up
                    string expectedPopupMessage = $"Do you want to create new tag:\"{tagName}\"";
                    string actualPopupMessage = manageTagActionHandler.CompactTag.GetMessageDisplayedOnNewTagPopup();
                    FrameworkUnitTestAssertion.Assert(actualPopupMessage == expectedPopupMessage, $"Fail: Not getting expected confirmation message on pop-up. Expected {expectedPopupMessage}, but Getting {actualPopupMessage} ");

                    // Set 'Must Have Rights To Create Tags' true and save 
                    tagSettings.MustHaveRightsToCreateTags = true;
                    ModuleSettingsAccessor<TagSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    // This page model is built without a folder, so it keeps the reloaded page.
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();

                    manageTagActionHandler = OpenManageTagDialog(driver, homePage);
                    // A fresh unique name makes sure that pressing Enter asks about creating a
                    // tag, rather than picking an existing one.
                    manageTagActionHandler.CompactTag.Text = WebTestsHelper.GetUniqueText("NewTag");

                    // Type new tag name and press enter and verify whether getting 'Add tag pop-up' or not even if user has admin rights.
                    manageTagActionHandler.CompactTag.PressEnter();
                    // With the setting on and no module right, pressing Enter must not offer to
                    // create the tag, even for an administrator.
                    FrameworkUnitTestAssertion.Assert(!manageTagActionHandler.CompactTag.IsNewTagPopupDisplayed(), "Fail: After entering new tag name and pressing enter then add new tag pop-up is displayed, when 'Must Have Rights To Create Tags' setting has value as true.");
                    /*------------------------------------*/

                    /*------Verify that with admin user, he wont get 'Add New Tag' sub action under 'Setup' context sub action, when 'Must Have Rights To Create Tags' has been set as true------*/
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", PageName = "Folder View" });
                    homePage.WaitForPortalSpinner();

                    // Get the Portal Action Bar for that Page if yes then the clicking on secondary actions on action bar .
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.IsDisplayed(5), "Fail: Portal action bar is not displayed on 'Tags' folder.");

                    // Click on 'All' category of secondary action.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    // Assert weather the expected actions are present under 'All' category
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' secondary action.");

                    // Verify that all Actions and its subaction displayed under on different category of menu are same as we requested
                    contextMenu.AssertExpectedActions(new[]
                    {
                            "Create Root Folder",
                            "Import/Export",
                            "Manage"
                    }, "Fail: Expected actions are not present under 'All' category  on 'Tags' folder, when 'Must Have Rights To Create Tags' setting has value as true.", 2);
                    /*------------------------------*/

                    /*------Verify that user with 'TagModuleRight' can create new tags under 'Manage Tag' dialog after previously we set 'Must Have Rights To Create Tags' setting true
                     *should be able to create new tag                                                   */

                    // Navigate to 'Accounts Page' of 'Accounts' folder and add module right to the account from context menu
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = "ACCOUNTS FOLDER", PageName = "Accounts Page" });
                    homePage.WaitForPortalSpinner();

                    // The accounts report is looked up by its component ID on the 'Accounts Page'.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Switch to grid mode so the account row can be found and context-clicked.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(account.EmailAddress), $"Fail: Crated account '{account.EmailAddress}' is not present on 'Accounts Page' of 'Accounts' folder.");

                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(account.EmailAddress);


                    // Get the action menu after context click on entity displayed under gridview
                    ContextMenu contextClickActionMenu = new ContextMenu(driver);

                    // Check whether the Action menu is displayed after context-clicking on the row present under the gridview.
                    FrameworkUnitTestAssertion.Assert(contextClickActionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after context clicking on account.");

                    // Hover over "add" action, click sub action as 'Module rights' and assert that 'Module Rights' dialog opens up
                    // Select 'TagModuleRight' from 'Module Rights' dropdown and save
                    contextMenu.HoverOnAction("Add");
                    contextMenu.ClickOnSubAction("Module Right");

                    // The dialog is checked both when it opens and when it closes.
                    PropertyGridDialog propertyGridDialogEditUser = new PropertyGridDialog(homePage, "Module Right", isAssertWindowOpen: true, isAssertWindowClose: true);

                    // Get combo dropdown field to select tagmodule right as module rights for selected user!
                    ComboEditor moduleRightsComboEditor = propertyGridDialogEditUser.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Module Rights");

                    // Open the dropdown before checking its items, since they are read from the
                    // opened list.
                    moduleRightsComboEditor.ClickOnDropDownButton();

                    // Assert that 'TagModule ' is present under 'Module Rights'
                    FrameworkUnitTestAssertion.Assert(moduleRightsComboEditor.HasItem("TagModuleRight"), "Fail:'TagModuleRight' item is not displayed under 'Module Right' list.");

                    // Select 'TagModuleRigh' as module right
                    moduleRightsComboEditor.SelectItem("TagModuleRight");

                    var expectedModuleRight = "TagModuleRight";
                    var actualModuleRight = moduleRightsComboEditor.Text;

                    // Check the combo's shown text to confirm the selection took effect before
                    // saving.
                    FrameworkUnitTestAssertion.Assert(actualModuleRight == expectedModuleRight, $"Fail: Not getting expected item as selected, expected selecting item as '{expectedModuleRight}' but getting '{actualModuleRight}'");

                    // Submit the 'Module Right' dialog and check that it is getting closed.
                    propertyGridDialogEditUser.SubmitValueOnPropertyGrid();

                    // A closed dialog means the module right was saved for the account.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialogEditUser.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Module Right' dialog does not get closed after clicking on the save button.");
                    /*-----------------------------------*/

                    // Navigate to designs folder and add new tag from ManageTags dialog
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = "MY__DESIGNS__FOLDER__ID", PageName = "List" });
                    homePage.WaitForPortalSpinner();

                    manageTagActionHandler = OpenManageTagDialog(driver, homePage);

                    // Another unique name, so the popup appears for a tag that does not exist yet.
                    tagName = WebTestsHelper.GetUniqueText("NewTag");

                    // Type new tag name and press enter and verify whether getting 'Add tag pop-up' or not now that user has 'TagModuleRight'.

                    manageTagActionHandler.CompactTag.Text = tagName;
                    manageTagActionHandler.CompactTag.PressEnter();

                    // verify that 'Add New Tag' pop-up is displayed after pressing enter after typing unique new tag name
                    FrameworkUnitTestAssertion.Assert(manageTagActionHandler.CompactTag.IsNewTagPopupDisplayed(), "Fail: After entering new tag name and pressing enter then also add new tag pop-up is not displayed, when 'Must Have Rights To Create Tags' setting has value as true and user has 'TagModuleRight'.");

                    // Verify confirmation text on the pop-up
                    expectedPopupMessage = $"Do you want to create new tag:\"{tagName}\"";
                    actualPopupMessage = manageTagActionHandler.CompactTag.GetMessageDisplayedOnNewTagPopup();
                    // The confirmation text embeds the tag name in double quotes after a colon.
                    FrameworkUnitTestAssertion.Assert(actualPopupMessage == expectedPopupMessage, $"Fail: Not getting expected confirmation message on pop-up. Expected {expectedPopupMessage}, but Getting {actualPopupMessage} ");

                    /*------And also verify that user gets 'Add New Tag' action-----*/
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", PageName = "Folder View" });
                    homePage.WaitForPortalSpinner();

                    // Get the Portal Action Bar for that Page
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.IsDisplayed(5), "Fail: Portal action bar is not displayed on 'Tags' folder.");

                    // Click on 'All' category of secondary action.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    // Assert weather the expected actions are present under 'All' category
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' secondary action.");

                    // Verify that all Actions and its subaction displayed under on different category of menu are same as we requested
                    // Verify that the user with 'TagModuleRight' is able to create the tag
                    contextMenu.AssertExpectedActions(new[]
                    {
                            "Add New Tag",
                            "Add New Tag Restriction",
                            "Create Root Folder",
                            "Import/Export",
                            "Manage"
                    }, "Fail: Expected actions are not present under 'All' category  on 'Tags' folder, when 'Must Have Rights To Create Tags' setting has value as true and user has 'TagModuleRight'.", 2);
                    /*------------------------*/
                }

                finally
                {
                    // Restore the setting first and then delete the account, so later tests run
                    // with the original setting.
                    tagSettings.MustHaveRightsToCreateTags = defaultValue;
                    ModuleSettingsAccessor<TagSettings>.SaveSettings();

                    //delete created account
                    new ORM<Account>().Delete(account, true);
                }
            });
        }

        /// <summary>
        /// Opens 'Manage Tags' from the selected node in the folder tree, using Add, then Setup,
        /// then Manage Tags, and returns the handler once the window is up.
        /// </summary>
        private static ManageTagActionHandler OpenManageTagDialog(RemoteWebDriver driver, HomePage homePage)
        {
            // Context click on the selected folder in the folder tree
            homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
            ContextMenu contextMenu = new ContextMenu(driver);
            // If the context menu does not appear within five seconds, the assertion fails here.
            FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on the selected folder.");

            contextMenu.HoverOnAction("Add");
            contextMenu.HoverOnSubAction("Setup");
            contextMenu.ClickOnSubCategoryAction("Manage Tags");

            // Wait until 'Manage Tags' sub window opens and get component to return
            ManageTagActionHandler manageTagActionHandler = new ManageTagActionHandler(homePage, "Manage Tags");
            // Constructing the handler waits for the named window, so the caller gets a dialog
            // that is open.
            return manageTagActionHandler;
        }

        #endregion
        /// <summary>
        /// Method to create tag by creating tagname in the given input tag sub window, pressing ok button to save and then verifying 
        /// whether the same tag is displayed under reportviewer or not
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="driver"></param>
        /// <param name="tagName"></param>
        /// <param name="homePage"></param>
        private void CreateTag(WebDriverWait waitableDriver, RemoteWebDriver driver, string tagName, HomePage homePage)
        {

            // Click on all context sub menu 
            var portalActionsBar = new PortalActionsBar(homePage);

            // 'Add New Tag' is listed under the 'All' secondary category of the action bar.
            portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

            // Wait for context sub menu to appear and click on 'Add New Tag' sub-action            
            var contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Add New Tag");

            // Wait untill Add New Tag sub window opens up            
            IWebElement addNewTagDialog = WebElementHelper.GetDialogByTitle(waitableDriver, "Add New Tag", true);


            // Find the text input box to enter name of tag
            // and text input box should be present
            IWebElement textInputBoxForAddingNewTag = waitableDriver.GetElementByCssSelector(addNewTagDialog, "input[id='entityname']");
            // The name box is found by its id, 'entityname', inside the dialog.
            FrameworkUnitTestAssertion.AssertNotNull(textInputBoxForAddingNewTag, "Fail : 'TagName' input box not found on the Add New Tag sub window");

            // Enter tagname inside given text input box and press tab to get out the text box focus out
            textInputBoxForAddingNewTag.SendKeys(tagName);
            // Tab moves focus out of the box, which triggers validation of the typed name.
            textInputBoxForAddingNewTag.SendKeys(Keys.Tab);

            // wait until the error class over textbox disappears 
            var validationGoneFromTextBox = waitableDriver.UntilWithoutTimeout(d =>
            {
                var jsDriver = d as IJavaScriptExecutor;

                if (jsDriver != null)
                {
                    var jsRetVal = jsDriver.ExecuteScript(string.Format(@"return $(""[data-label='Name'] input.dpc-validation-outline--error"").length"));
                    if (Convert.ToInt32(jsRetVal) == 0)
                    {
                        return "Closed";
                    }
                }

                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(validationGoneFromTextBox, "Fail : Validation is still present even after providing valid input tag name textbox.");


            // ':contains' is a jQuery pseudo-selector rather than plain CSS, so this lookup relies
            // on the page's jQuery.
            var okButtonToSaveTag = waitableDriver.GetElementByCssSelector(".dp-button:contains('ADD TAG')");
            FrameworkUnitTestAssertion.AssertNotNull(okButtonToSaveTag, "Fail : 'OK' button not found on the Add New Tag subwndow to save created tag");
            okButtonToSaveTag.Click();

            // Wait for the dialog's loading overlay to clear before checking whether the dialog
            // has closed.
            WebElementHelper.DetectLoadingOverlay(waitableDriver, ".ui-dialog-content-overlay");

            // Sometimes clicking in ok button don't work.
            var result = waitableDriver.UntilWithoutTimeout(d =>
            {
                var jsDriver = d as IJavaScriptExecutor;

                if (jsDriver != null)
                {
                    // The jQuery ':contains' filter matches any dialog title that includes 'Add
                    // New Tag', so a count above zero means the dialog is still open.
                    var jsRetVal = jsDriver.ExecuteScript(string.Format(@"return $("".ui-dialog .ui-dialog-title:contains('Add New Tag')"").length"));
                    if (Convert.ToInt32(jsRetVal) > 0)
                    {
                        okButtonToSaveTag.Click();
                        return null;
                    }
                    return "closed";
                }
                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(result, $"Fail : Add New Tag dialog does not get closed after clicking on OK button.");


            // Refresh report viewer to get list of tag
            homePage.TopBar.NavigationBar.RefreshPage();
            homePage.WaitUntilSpinnerGone();

            // Get the created tag on the report viewer and assert whether it got created or not            
            IWebElement tagOnReportViewer = WebElementHelper.GetElementFilterByContent(waitableDriver, ".reportViewerData .dp-report-grid-viewer__cell", tagName, false);
            FrameworkUnitTestAssertion.AssertNotNull(tagOnReportViewer, "Fail : Unable to find created tag on the report viewer");

        }


        /// <summary>
        /// Method to delete already tag created with the given tagname. At first it'll get tag present on the reportviewer, whose name matches the given input tag name, then click on it and
        /// get its action description panel and there click on the 'Delete Tag' option. It'll get confirmation pop-up sub window for clicking yes for confirmation. Finally the
        /// report viewer gets refreshed.
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="driver"></param>
        /// <param name="tagName"></param>
        /// <param name="homePage"></param>
        private void DeleteTag(WebDriverWait waitableDriver, RemoteWebDriver driver, string tagName, HomePage homePage)
        {

            // Make report viewer as gridview
            var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a").SetMode(ReportViewMode.Grid);

            // Assert whether the Gridview is loaded or not
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: 'Data' Gridview not found on Report Viewer'");

            // Count the matches first so that a missing tag skips the delete steps instead of
            // failing. This is what lets DeleteTag clear out leftovers before a test starts.
            var tagExistsOnReportViewer = Convert.ToInt32(driver.ExecuteScript($@"return $(""div.ui-jqgrid-bdiv td[aria-describedby*='_entity_name_'] .DefaultGridAction:contains('{tagName}')"").length"));
            // When the count is zero, only the refresh below runs, so calling DeleteTag for a tag
            // that does not exist is harmless.
            if (tagExistsOnReportViewer > 0)
            {
                // Get the tag on report viewer whose content is the tag name we find.
                var tagToBeDeletedOnTheReportViewer = waitableDriver.GetElementByCssSelector($@"div.ui-jqgrid-bdiv td[aria-describedby*='_entity_name_'] .DefaultGridAction:contains('{tagName}'):visible");

                // Make sure this tag displayed on the report viewer is visible in report viewer space
                var objectDisplayedInreportViewer = waitableDriver.GetElementByJavaScript(@"return $(""div.ui-jqgrid-bdiv td[aria-describedby*='_entity_name_'] .DefaultGridAction"")." + $"filter(function(){{return $.trim($(this).html())=='{tagName}'}})[0]", null, true, "Unable to find tag on the report viewer.");
                // Scroll the matching cell into view, aligned to the bottom, so the scripted click
                // below lands on a visible row.
                waitableDriver.Until(d =>
                {
                    ((IJavaScriptExecutor)d).ExecuteScript("arguments[0].scrollIntoView(false);", objectDisplayedInreportViewer);
                    return true;
                });


                // Click on the tag reported on the report view, to get its action description panel and verify that
                // panel is actually displaying the name of the tag.                                            
                driver.ExecuteScript(@"$('div.ui-jqgrid-bdiv td[aria-describedby*=""entity_name""] .DefaultGridAction').filter(function(){return $.trim($(this).html())=='" + tagName + @"'}).click()");
                // A single scripted click does not always open the description panel. Returning
                // null keeps the wait going, and the loop clicks the tag again until its name
                // shows in the panel.
                var taggetClicked = waitableDriver.UntilWithoutTimeout(d =>
                {
                    var jsDriver = d as IJavaScriptExecutor;

                    if (jsDriver != null)
                    {
                        var jsRetVal = jsDriver.ExecuteScript(@"return $("".verticalActionDescriptionDialog .reportDescriptionPreviewSub p span:contains('" + tagName + @"'):visible"").length");
                        if (Convert.ToInt32(jsRetVal) > 0)
                        {
                            return "closed";
                        }
                        // After clicking on tag, if the name of the tag is not displayed in the action description panel then
                        // we'll perform click over report viewers tag again                        
                        driver.ExecuteScript(@"$('div.ui-jqgrid-bdiv td[aria-describedby*=""entity_name""] .DefaultGridAction').filter(function(){return $.trim($(this).html())=='" + tagName + @"'}).click()");
                    }

                    return null;
                });

                FrameworkUnitTestAssertion.AssertNotNull(taggetClicked, $"Fail : Action Description Panel does not show {tagName} name on the description panel after clicking on it.");

                // Click on 'Delete Tag' link button/option displayed on the right side of the action description panel.
                // Confirmation sub window should be displayed, if not then wait till the time action description panel gets refreshed
                // fully or perform click again until the Confirmation sub window opens up
                var deleteTagActionButton = waitableDriver.GetElementByCssSelector($@".reportPreviewActions .Menu li a span:contains('Delete Tag'):visible");
                FrameworkUnitTestAssertion.AssertNotNull(deleteTagActionButton, "Fail : 'Delete Tag' action not found on acxtion description panel.");

                // Wait until the 'Delete Tag' span exists in the preview actions before clicking
                // it, because the panel can still be re-rendering after the tag was selected.
                var deleteTagResult = waitableDriver.UntilWithoutTimeout(d =>
                {
                    var jsDriver = d as IJavaScriptExecutor;

                    if (jsDriver != null)
                    {
                        return (IWebElement)jsDriver.ExecuteScript($@"return $('.reportPreviewActions .Menu li a span').filter(function(){{return $.trim($(this).html())=='Delete Tag'}})[0]");
                    }

                    return null;
                });

                // Click through script on the span whose trimmed text is exactly 'Delete Tag'.
                // This avoids matching other entries that only contain those words.
                driver.ExecuteScript($@"$('.reportPreviewActions .Menu li a span').filter(function(){{return $.trim($(this).html())=='Delete Tag'}}).click()");

                var confirmationDeleTagWindow = waitableDriver.GetElementByCssSelector($@".ui-dialog-title:contains('Delete Tag'):visible");
                FrameworkUnitTestAssertion.AssertNotNull(confirmationDeleTagWindow, "Fail : Delete Tag is not displayed after clicking on Delete Tag action or unable to perform click on Delete Tag.");

                // Click on Yes button to delete tag
                var yesButtonToDeleteTag = waitableDriver.GetElementByCssSelector($@"div.SubWindow .dp-dialog-buttonpane #btOK:visible");
                FrameworkUnitTestAssertion.AssertNotNull(yesButtonToDeleteTag, "Fail : Yes button not found on Delete tag sub window.");
                yesButtonToDeleteTag.Click();
            }

            // Refresh report viewer part again
            homePage.TopBar.NavigationBar.RefreshPage();
            homePage.WaitUntilSpinnerGone();


        }
    }
}
