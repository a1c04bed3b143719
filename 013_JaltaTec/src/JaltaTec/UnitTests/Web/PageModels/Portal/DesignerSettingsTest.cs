/*
 * Runs browser-driven NUnit tests against the designer studio settings, with one test per setting
 * or group of related settings. Each test reads the shared DesignerSettings object through the
 * static ModuleSettingsAccessor and copies the values it will change into locals. Inside
 * WebTestRunner.RunTest it then drives the portal through a RemoteWebDriver: it checks the UI
 * under the current value, writes a new value and calls SaveSettings, reloads or reopens the page,
 * and checks the UI again. A finally block puts the copied values back and saves once more, and
 * tests that create forms, flows, reports or accounts delete them there as well.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Portal;
using JaltaTec.UnitTests.Tests.Utilities;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Linq;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    /// <summary>
    /// The category attribute files every test here under the designer studio settings group.
    /// Settings come from a static accessor, so a change saved by one test is seen by every test
    /// that reads the same settings until its finally block restores the value. The first step of
    /// most tests asserts the default value's behaviour, so each test depends on the others having
    /// put their values back.
    /// </summary>
    [FrameworkUnitTestCategory("Designer Studio Settings", "Settings")]
	[TestFixture]
	public class DesignerSettingsTest : BaseUnitTest
	{
		/// <summary>
		/// Folder id shared by the template, picker and report tests. They open this folder's List
		/// page, create entities in it and then find each new entity by name with
		/// FindConfigurationsInFolderByName. The ids collected that way drive the cleanup deletes.
		/// </summary>
		private const string FOLDER_ID = "acccdcba-d30f-11ea-8565-0c9d9266b5e4";

		/// <summary>
		/// User context captured once, when the fixture instance is built. It is passed to every
		/// service call below (configuration storage, groups, accounts, folders) rather than
		/// fetching the context again at each call. StudioSettings is the one test that calls
		/// GetCurrent inline.
		/// </summary>
		private AbstractUserContext userContext = UserContextHolder.GetCurrent();

        /// <summary>
        /// Checks two settings at once. EnableBulkTypeNameChanging controls whether "Rename Data
        /// Type In Folder" appears under the "Other" action. UserDefinedTypeAddMenuCategory moves
        /// some user defined entity add actions into a separately named sub-menu under "Add". Step
        /// 1 expects the defaults, where both "Bikes" and "DummyFolderExtentionFolderBehavior" sit
        /// under "Entity [User Defined]" and no rename action shows. Step 2 sets both values and
        /// expects "Bikes" to move into the custom category and the rename action to appear.
        /// </summary>
        [Test]
		public void EnableBulkNameChangeActionAndAddMemberCategory()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{			
				// The settings object is read before the try so that the finally block can restore
				// it. The two old values are copied before any change, and the finally writes back
				// exactly these, whatever step failed.
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();

				bool oldValueBulkName = settings.EnableBulkTypeNameChanging;
				string oldValueAddMember = settings.UserDefinedTypeAddMenuCategory;

				// Everything that can change the settings is inside this try. An assertion failure
				// throws out of the lambda, and the finally still restores both values and saves
				// them, so later tests do not start with a renamed Add category or the rename
				// action turned on.
				try
				{ 
					//1.Check, When the EnableBulkTypeNameChanging setting is set to false on "Edit Designer Studio Settings" custom dialog, "Rename Data Type In Folder" action is not display under "Other" action when right clicking on record, Also add values under user defined entity is not getting there under "Add" action.
					HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
					// The home page object is built with the special folder id string and the
					// "List" page name, and the spinner wait keeps the action bar checks from
					// running against a half-loaded portal.
					homePage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
					// IsActionBarLoadedWithWait gets a 5 second limit. The format call only
					// lower-cases "Designer Project" to build the message text.
					FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), string.Format("Fail: Portal action bar not loaded on 'My Apps' {0}.", "Designer Project".ToLower()));
					// Opening the secondary "All" action category produces the context menu that
					// the ContextMenu object then reads. The ContextMenu is built from the driver
					// after the click, not from the action bar.
					portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
					ContextMenu contextMenu = new ContextMenu(driver);
					contextMenu.ClickOnAction("Add");			
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Add' action. ");		
					// Under default settings the "Add" sub-menu is expected to hold "Entity [User
					// Defined]" itself. Clicking it opens a third menu level, and the asserts then
					// need both sample entities to be listed there.
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Entity [User Defined]"), "Fail: 'Entity [User Defined]' sub action is not displayed under 'Add' action when 'Add Member Category' setting has default value (i.e Entity [User Defined]).");		
					contextMenu.ClickOnSubAction("Entity [User Defined]");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Entity [User Defined]' sub action. ");	
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Bikes"), "Fail: 'Bikes' sub category action is not displayed under 'Entity [User Defined]' sub action when 'Add Member Category' setting has default value (i.e Entity [User Defined]).");		
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("DummyFolderExtentionFolderBehavior"), "Fail: 'DummyFolderExtentionFolderBehavior' sub category action is not displayed under 'Entity [User Defined]' sub action when 'Add Member Category' setting has default value (i.e Entity [User Defined]).");

					contextMenu.ClickOnAction("Other");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Other' action. ");		
					// Negative check on the default: with EnableBulkTypeNameChanging still at its
					// stored default, the "Other" sub-menu must not list the rename action.
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubActionPresent("Rename Data Type In Folder"), "Fail: 'Rename Data Type In Folder' sub action is displayed when 'Enable Bulk Name Change Action' setting has default value (i.e false).");		

					//2.Check, When the EnableBulkTypeNameChanging setting is set to true on "Edit Designer Studio Settings" custom dialog, "Rename Data Type In Folder" action is display under "Other" action when right clicking on record, Also add values under user defined entity is getting there under "Add" action but with custom category.
					settings.EnableBulkTypeNameChanging = true;
					// Both settings change together and are saved with a single SaveSettings call.
					// The UI only reflects them after the browser refresh below, which is why the
					// page, action bar and context menu objects are all rebuilt after the refresh.
					settings.UserDefinedTypeAddMenuCategory = "Add Values Under User Created Entity";
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					
					homePage.RefreshBrowser();
					// After RefreshBrowser a new HomePage is built from the driver alone, without
					// folder arguments, so it binds to whatever page the refresh reloaded. The
					// earlier page object was tied to the pre-refresh page.
					homePage = new HomePage(driver);
					homePage.WaitForPortalSpinner();
					portalActionsBar = new PortalActionsBar(homePage);
					FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), string.Format("Fail: Portal action bar not loaded on 'My Apps' {0}.", "Designer Project".ToLower()));
					portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
					contextMenu = new ContextMenu(driver);
					contextMenu.ClickOnAction("Add");			
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Add' action. ");		
					// With the custom category set, "Add" must list a sub-action under that exact
					// new name. Only "Bikes" is expected inside it, and
					// "DummyFolderExtentionFolderBehavior" must not be.
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Add Values Under User Created Entity"), "Fail: 'Add Values Under User Created Entity' sub action is not displayed under 'Add' action when 'Add Member Category' setting has value as 'Add Values Under User Created Entity'.");		
					contextMenu.ClickOnSubAction("Add Values Under User Created Entity");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Add Values Under User Created Entity' action. ");	
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Bikes"), "Fail: 'Bikes' sub category action is not displayed under 'Add Values Under User Created Entity' sub action when 'Add Member Category' setting has value as 'Add Values Under User Created Entity'.");		
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubCategoryActionPresent("DummyFolderExtentionFolderBehavior"), "Fail: 'DummyFolderExtentionFolderBehavior' sub category action is displayed under 'Add Values Under User Created Entity' sub action when 'Add Member Category' setting has value as 'Add Values Under User Created Entity'.");		
					
					// The original "Entity [User Defined]" entry must still exist. It now holds
					// the entity that did not move, and "Bikes" must be gone from it, so the pair
					// of checks proves the entities are split between the two categories and not
					// copied into both.
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Entity [User Defined]"), "Fail: 'Entity [User Defined]' sub action is not displayed under 'Add' action when 'Add Member Category' setting has value as 'Add Values Under User Created Entity'.");		
					contextMenu.ClickOnSubAction("Entity [User Defined]");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Entity [User Defined]' sub action. ");
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubCategoryActionPresent("Bikes"), "Fail: 'Bikes' sub category action is displayed under 'Entity [User Defined]' sub action when 'Add Member Category' setting has value as 'Add Values Under User Created Entity'.");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("DummyFolderExtentionFolderBehavior"), "Fail: 'DummyFolderExtentionFolderBehavior' sub category action is not displayed under 'Entity [User Defined]' sub action when 'Add Member Category' setting has value as 'Add Values Under User Created Entity'.");		

					contextMenu.ClickOnAction("Other");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubMenuDialogDisplayed(), "Fail: Sub Action Menu is not displayed after clicking on 'Other' action. ");		
					// With bulk renaming turned on, the rename action must appear under "Other".
					// The test clicks it and builds a PropertyGridDialog titled "Change Type
					// Names". No assertion follows, so the test ends once that dialog object has
					// been created.
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Rename Data Type In Folder"), "Fail: 'Rename Data Type In Folder' sub action is not displayed when 'Enable Bulk Name Change Action' setting has value as true.");		
					contextMenu.ClickOnSubAction("Rename Data Type In Folder");
					PropertyGridDialog bulkrenameDialog = new PropertyGridDialog(homePage, "Change Type Names");
				}
				finally
				{
					// Restores both values captured before the try and saves once. The restore
					// runs whether the assertions passed or threw.
					settings.EnableBulkTypeNameChanging = oldValueBulkName;
					settings.UserDefinedTypeAddMenuCategory = oldValueAddMember;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();	
				}
			});
		}

		
		/// <summary>
		/// Checks two settings on the form designer. With the default
		/// HideModificationCommentsInHistory, saving an edited form leaves no "Modified" entry on
		/// the History/Documentation page. With the history comments shown and RequireCommentOnSave
		/// on, a save without a description is refused with a message. A save with a description
		/// then records both the modification entry and a "Comment on Save" entry. The form is
		/// edited twice, adding a Button and then deleting it, and its stored surface is used in
		/// the finally block.
		/// </summary>
		[Test]
		public void HideModificationsCommentsInHistory_And_RequireCommentOnSave()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				// Id of the stored form configuration. It is used only in the finally block to
				// read the form's saved surface back from configuration storage.
				string formId = "ab263526-1c04-11ea-97e3-902b34399dbf";
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();

				// Both old values are captured before anything is changed. Step 1 runs under
				// whatever values are stored and expects the defaults.
				bool oldValueHideComment = settings.HideModificationCommentsInHistory;
				bool oldRequireComment = settings.RequireCommentOnSave;

				//1.Check, When "Hide Modifications Comments In History" setting has default value(Yes) And does not enter any comment while saving any forms, not displaying "Modification Comments" under history/Documentation.
				HomePage homePage = new HomePage(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3", "List");
				homePage.WaitForPortalSpinner();
				// The report part is located by a fixed component id and switched to grid mode.
				// IsRowPresent and ExecuteActionForRow look rows up by their display text, so they
				// need the grid view.
				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FormForControlTemplateTesting", 10), string.Format("Fail: 'FormForControlTemplateTesting' form is not present under 'Form Designer' {0}.", "Designer Project".ToLower()));
				reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
				
				// The designer page object is built for the editor opened by the "Edit Form" row
				// action, and its header name is checked so that a wrong form fails here rather
				// than at the drag step.
				FormDesigner designer = new FormDesigner(driver, 0);
				FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "FormForControlTemplateTesting", string.Format("Fail: Correct form name is not displayed on designer header, expected 'FormForControlTemplateTesting' but getting '{0}'", designer.Header.DesignerEntityName));
				// The try begins only after the designer is open. Nothing has been changed before
				// this point, and the finally block needs the designer object to exist because it
				// calls ClearFormSurface on it.
				try
				{
					SilverGrid grid = designer.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
					// GetCellCoordinates(3, 1) turns grid cell (3, 1) into a screen point.
					// DragAndDrop then drops a toolbox "Button" at that point, giving the form a
					// real change to save. Step 2 deletes that same Button.
					Point point = grid.GetCellCoordinates(3, 1);
					designer.LeftSideBar.ToolBox.DragAndDrop("Button", grid, point);
					designer.Header.Close();
					// Closing the header with unsaved changes brings up the "Save Form"
					// registration dialog. Save is clicked without a description, which is allowed
					// while RequireCommentOnSave is still false, and the next assertion checks
					// that the designer closes within 10 seconds.
					new ElementRegistrationDialog(designer, "Save Form").Save();
					FrameworkUnitTestAssertion.Assert(designer.IsDesignerGetsClosed(10), "Fail: Form designer does not gets closed after saving the form without comment, when 'Require Comment On Save' setting has default value(i.e. false).");
					designer.WaitUntilSpinnerGone();
					homePage = new HomePage(driver);
					reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FormForControlTemplateTesting", 10), string.Format("Fail: 'FormForControlTemplateTesting' form is not present under 'Form Designer' {0}.", "Designer Project".ToLower()));
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("FormForControlTemplateTesting");
					ContextMenu contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'FormForControlTemplateTesting'.");
					// Hovering "History/Documentation Actions" and choosing "Open/View" opens the
					// history page in a new browser window. SwitchToNextWindow moves the driver
					// there, and the close and SwitchBack calls afterwards return it to the portal
					// window. Later steps depend on that, because they drive the main portal.
					contextMenu.HoverOnAction("History/Documentation Actions").ClickOnSubAction("Open/View");
					NewWindowPage newWindowPage = homePage.SwitchToNextWindow();
					FolderTimelineSilverPart folderTimeline = newWindowPage.GetComponentByID<FolderTimelineSilverPart>("8f11b29c-be11-432c-bc73-1e2554872437");
					FrameworkUnitTestAssertion.Assert(folderTimeline.IsLoaded(), "Fail : Folder time line not loaded on History/Documentation page.");
					// HasCommentWithTitle looks for the timeline entry titled "<form name>
					// Modified". Under the default hide setting the save must not have produced
					// one, so the assertion is negated.
					FrameworkUnitTestAssertion.Assert(!folderTimeline.Content.HasCommentWithTitle("FormForControlTemplateTesting Modified"), "Fail: 'FormForControlTemplateTesting Modified' comment is displayed on History/Documentation page when 'Hide Modifications Comments In History' setting has default value(i.e. true).");
					newWindowPage.Close();
					homePage.SwitchBack();
				

					//2.Check, When "Hide Modifications Comments In History" setting is set to false and "Require Comment On Save" setting is set to true, saving the form asks for a comment, And "Modification Comments" and the save comment are displayed under history/Documentation.
					settings.HideModificationCommentsInHistory = false;
					// Both settings are saved together before the refresh, so the next edit of the
					// form runs with history comments visible and a required save comment.
					settings.RequireCommentOnSave = true;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					homePage.RefreshBrowser();
					homePage = new HomePage(driver);
					homePage.WaitForPortalSpinner();
					reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FormForControlTemplateTesting", 10), string.Format("Fail: 'FormForControlTemplateTesting' form is not present under 'Form Designer' {0}.", "Designer Project".ToLower()));
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
			
					designer = new FormDesigner(driver, 0);
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "FormForControlTemplateTesting", string.Format("Fail: Correct form name is not displayed on designer header, expected 'FormForControlTemplateTesting' but getting '{0}'", designer.Header.DesignerEntityName));
				
					// The Explorer tab of the left side bar lists the form's controls. Selecting
					// "Button" (added in step 1) opens its action menu, and "Delete" removes it,
					// so the form differs from its stored state and closing asks to save.
					designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button", true, 10), "Fail: Button control is not displayed on form explorer.");	
					designer.LeftSideBar.Explorer.NodeTree.Click("Button");
					contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(10), "Fail: Action menu is not displayed for button control after selecting it on explorer tab.");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete"), "Fail: 'Delete' action is not present on action menu of button control.");	
					contextMenu.ClickOnAction("Delete");
					designer.WaitForPortalSpinner();
					designer.Header.Close();
					ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(designer, "Save Form");
					elementRegistrationDialog.Save();
					// The first Save has no description, and with RequireCommentOnSave on, a
					// notification dialog is expected instead of the designer closing. Its Message
					// must be exactly "You must enter a comment.", and the test dismisses it
					// before entering the description and saving again on the same registration
					// dialog.
					NotificationDialog notificationDialog = new NotificationDialog(designer);
					string dialogMessage = notificationDialog.Message;
					FrameworkUnitTestAssertion.Assert(dialogMessage == "You must enter a comment.", string.Format("Fail: Not getting correct message on dialog after clicking on save form, when 'Require Comment On Save' setting has value as true, expected message as 'You must enter a comment.' but getting '{0}'.", dialogMessage));
					notificationDialog.Dismiss();
					elementRegistrationDialog.Description = "Testing Save Comment";
					elementRegistrationDialog.Save();
					FrameworkUnitTestAssertion.Assert(designer.IsDesignerGetsClosed(10), "Fail: Form designer does not gets closed after saving the form with comment, when 'Require Comment On Save' setting has value as true.");
					// The time is read right after the designer closes, to build the expected text
					// of the "Modified" comment below. The expectation goes down to the minute, so
					// the save and this reading must fall in the same minute.
					DateTime expectedDateTime = DateTime.Now;
					designer.WaitUntilSpinnerGone();
					homePage = new HomePage(driver);
					reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("FormForControlTemplateTesting");
					contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'FormForControlTemplateTesting'.");
					contextMenu.HoverOnAction("History/Documentation Actions").ClickOnSubAction("Open/View");
					newWindowPage = homePage.SwitchToNextWindow();				
					folderTimeline = newWindowPage.GetComponentByID<FolderTimelineSilverPart>("8f11b29c-be11-432c-bc73-1e2554872437");
					FrameworkUnitTestAssertion.Assert(folderTimeline.IsLoaded(), "Fail : Folder time line not loaded on History/Documentation page.");
					// The action bar object is built on the portal home page, but the driver is on
					// the history window at this point. The negated check expects no portal action
					// bar on the History/Documentation page within 5 seconds.
					PortalActionsBar portalActionBar = new PortalActionsBar(homePage);
					FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(5), "Fail: Portal action bar is displayed on the History/Documentation page.");
					FrameworkUnitTestAssertion.Assert(folderTimeline.Content.HasCommentWithTitle("FormForControlTemplateTesting Modified"), "Fail: 'FormForControlTemplateTesting Modified' comment is not displayed on History/Documentation page when 'Hide Modifications Comments In History' setting has value as false.");
					string commentText = folderTimeline.Content.GetCommentTextViaCommentTitle("FormForControlTemplateTesting Modified");
					// Builds the modification text expected in the comment. The "g" format with
					// en-US gives a short date, a space, "h:mm" and an AM or PM marker. If the
					// text contains "AM" that is removed, otherwise "PM" is, and Trim drops the
					// space left behind. A time formatted as "2:07 PM" therefore ends the expected
					// message as "2:07".
					string lastModificationTime =  expectedDateTime.ToString("g", new CultureInfo("en-US"));
					string expectedModification = lastModificationTime.Contains("AM") ? lastModificationTime.Replace("AM", "") : lastModificationTime.Replace("PM", "");
					string expectedModificationMessage = "FormForControlTemplateTesting has been modified on " + expectedModification.Trim();
					// Contains is used instead of equality, so the comment may carry more text
					// around the expected "has been modified on" sentence.
					FrameworkUnitTestAssertion.Assert(commentText.Contains(expectedModificationMessage), string.Format("Fail: '{1}' comment is not displayed under 'FormForControlTemplateTesting Modified' comment title on History/Documentation page. getting comment as '{0}'.", commentText, expectedModificationMessage));
					FrameworkUnitTestAssertion.Assert(folderTimeline.Content.HasCommentWithTitle("Comment on Save"), "Fail: 'Comment on Save' comment is not displayed on History/Documentation page when given the description on 'Save Form' dialog.");
					commentText = folderTimeline.Content.GetCommentTextViaCommentTitle("Comment on Save");
					// The "Comment on Save" entry must match the description typed into the save
					// dialog exactly.
					FrameworkUnitTestAssertion.Assert(commentText == "Testing Save Comment", string.Format("Fail: 'Testing Save Comment' comment is not displayed under 'Comment on Save' comment title on History/Documentation page. getting comment as '{0}'.", commentText));
				}
				finally
				{
					// Restores both settings and saves them first. It then reads the form's stored
					// configuration bytes by formId, parses them into a FormSurface and passes it
					// to ClearFormSurface on the designer object last assigned in the test.
					settings.HideModificationCommentsInHistory = oldValueHideComment;
					settings.RequireCommentOnSave = oldRequireComment;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();						
					Byte[] data = ConfigurationStorageService.Instance.GetConfigurationData(userContext, formId);
					FormSurface surface = FormSurfaceHelpers.ReadSurface(data, formId);
					designer.ClearFormSurface(surface);
				}
			});
		}

		/// <summary>
		/// Checks DoNotFilterAdmin. An element registration is enabled, and the messages call it
		/// the toolbox rule. Under the default value an administrator sees "Check Box" but not
		/// "Button" in the form designer toolbox, even when searching. After the setting is turned
		/// on, the administrator sees "Button" after a refresh. A new account in the DESIGNERS
		/// group still has "Button" hidden, so the setting only lifts the filter for
		/// administrators.
		/// </summary>
		[Test]
		public void DisableFilteringForAdministrators()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{	
				// The registration is enabled and stored before the try, as are the account, its
				// group membership and its folder permission. The finally block undoes all of
				// them: it disables the registration, revokes the permission and deletes the
				// account.
				ElementRegistration registration = ConfigurationStorageService.Instance.GetByID(userContext, "b99d3c40-3939-457b-9ef7-9f2f7d665e12");
				registration.Enabled = true;
				registration.Store();
				// The new account is added to the DESIGNERS group and given FolderPermission.All
				// on a fixed folder. This lets it open the same form later without administrator
				// rights.
				Account account = Helpers.GetNewAccount();
				Group group = GroupService.Instance.GetByGroupName(userContext, "DESIGNERS");
				AccountService.Instance.AddAccountToGroups(userContext, account.AccountID, new string[] { group.GroupId });
				FolderService.Instance.AddAccountPermission(userContext, "43a5b706-3f49-11e4-bee1-902b3460db21", account.AccountID, FolderPermission.All);

				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				bool oldValue = settings.DoNotFilterAdmin;
				try
				{
					// Opens the form designer directly by folder id and form id while logging in
					// with the fixed admin credentials. The form id is the one
					// HideModificationsCommentsInHistory_And_RequireCommentOnSave edits, so both
					// tests depend on the same stored form.
					FormDesigner designer = new FormDesigner(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3", "ab263526-1c04-11ea-97e3-902b34399dbf", "formId", "admin@portal.example", "admin");
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "FormForControlTemplateTesting", string.Format("Fail: Correct form name is not displayed on designer header, expected 'FormForControlTemplateTesting' but getting '{0}'", designer.Header.DesignerEntityName));
					//Log in with admin.
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Check Box", true, 5), "Fail: 'Check Box' is not displayed on the form designer toolbox when tool box rule is enable and 'Disable Filtering For Administrators' setting has default value(i.e. false)");		
					// IsNodeVisible is called with false here. Its use in this assertion, together
					// with the failure text, shows that the check confirms "Button" stays absent
					// from the toolbox within 5 seconds while the rule filters it.
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Button", false, 5), "Fail: 'Button' is displayed on the form designer toolbox when tool box rule is enable and 'Disable Filtering For Administrators' setting has default value(i.e. false)");		
					// Searching for "Button" must not reveal it either, so the filter applies to
					// search results as well as the tree. Remove clears the search box so that the
					// later tree checks see the full toolbox.
					designer.LeftSideBar.ToolBox.SearchBox.Text = "Button";
					designer.LeftSideBar.ToolBox.SearchBox.Submit();
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Button", false, 5), "Fail: 'Button' is displayed on the form designer toolbox after searching for it when tool box rule is enable and 'Disable Filtering For Administrators' setting has default value(i.e. false)");		
					designer.LeftSideBar.ToolBox.SearchBox.Remove();
					//Do changes on setting 
					settings.DoNotFilterAdmin = true;
					// The setting is saved while the designer is still open. The tree is waited
					// on, but the check that counts, "Button" becoming visible, is only made after
					// RefreshBrowser and a new FormDesigner object, because the toolbox only
					// reflects the new value after a reload.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					designer.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Check Box", true, 5), "Fail: 'Check Box' is not displayed on the form designer toolbox when tool box rule is enable and 'Disable Filtering For Administrators' setting has default value(i.e. false)");		
					designer.RefreshBrowser();
					designer = new FormDesigner(driver, 0);
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "FormForControlTemplateTesting", string.Format("Fail: Correct form name is not displayed on designer header, expected 'FormForControlTemplateTesting' but getting '{0}'", designer.Header.DesignerEntityName));
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Button", true, 5), "Fail: 'Button' is not displayed on the form designer toolbox when tool box rule is enable and 'Disable Filtering For Administrators' setting has value as true");		
					
					//3.Log in with the new designer account and check, tool box rule still hides 'Button' from the form designer toolbox.
					LoginPage loginPage = new LoginPage(driver);
					loginPage.DoLogin(account.EmailAddress, account.GetPassword(account));
					loginPage.WaitForPortalSpinner();
					// After logging in as the new account, the designer is opened with that
					// account's credentials. With DoNotFilterAdmin on, "Button" must still be
					// hidden for this non-administrator, which shows that the setting targets
					// administrators only.
					designer = new FormDesigner(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3", "ab263526-1c04-11ea-97e3-902b34399dbf", "formId", account.EmailAddress, account.GetPassword(account));
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "FormForControlTemplateTesting", string.Format("Fail: Correct form name is not displayed on designer header, expected 'FormForControlTemplateTesting' but getting '{0}'", designer.Header.DesignerEntityName));
					FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Button", false, 5), "Fail: 'Button' is displayed on the form designer toolbox when logging with new designer account and tool box rule is enable and 'Disable Filtering For Administrators' setting has value as true");		
				}
				finally
				{
					// Cleanup order: disable and store the registration, revoke the folder
					// permission, delete the account with ORM Delete, and restore and save
					// DoNotFilterAdmin.
					registration.Enabled = false;
					registration.Store();
					FolderService.Instance.RevokeAccountPermission(userContext, "43a5b706-3f49-11e4-bee1-902b3460db21", account.AccountID);
					new ORM<Account>().Delete(account, true);
					settings.DoNotFilterAdmin = oldValue;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();						
				}
			});
		}

        /// <summary>
        /// Checks DefaultPageType. Under the default value, folders opened from the folder tree
        /// ("Unit Tests" and its child "Data Form Test") land on the "List" page. After the setting
        /// becomes FolderView, the same navigation lands on "Folder View". In both cases the My
        /// Apps root itself stays on "List".
        /// </summary>
        [Test]
		public void DefaultPageType()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				DesignerProjectDefaultPageType oldValues = settings.DefaultPageType;

				try
				{ 
					//1.Check, When DefaultPageType setting has value as 'Designer Project View' on custom dialog 'Designer Settings', Then pages are opened in project view on 'My Apps', Also folders are navigated to Default project view on navigating them via folder tree.
					HomePage homepage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
					homepage.WaitForPortalSpinner();
					// ActivePage reads the page name shown as active in the navigation bar. The
					// comparison ignores case, so "list" and "List" both pass.
					string activePage = homepage.TopBar.NavigationBar.ActivePage;
					FrameworkUnitTestAssertion.Assert(string.Equals(activePage, "List", StringComparison.OrdinalIgnoreCase), string.Format("Fail: After navigating to 'My Apps' {0}'s 'List' page expected page is not active on its breadcrumb but getting active page as '{1}'.", "Designer Project".ToLower(), activePage));

					homepage.LeftPanel.FolderTree.Click("Unit Tests");
					homepage.WaitUntilSpinnerGone();
					// AssertBreadCrumbPath expects ">" between folder names. After "Unit Tests"
					// the path is just that name, and after clicking its child "Data Form Test" it
					// is "Unit Tests>Data Form Test".
					homepage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests", string.Format("Correct Path is not displayed on breadCrumb after navigating to 'Unit Tests' {0} via folder tree", "Designer Project".ToLower()));
					activePage = homepage.TopBar.NavigationBar.ActivePage;
					FrameworkUnitTestAssertion.Assert(string.Equals(activePage, "List", StringComparison.OrdinalIgnoreCase), string.Format("Fail: After navigating to 'Unit Tests' {0} via folder tree expected 'List' page as active on its breadcrumb, but getting active page as '{1}'When 'Default Page Type' setting has default value(i.e. 'Designer Project View').", "Designer Project".ToLower(), activePage));

					homepage.LeftPanel.FolderTree.Click("Data Form Test");
					homepage.WaitUntilSpinnerGone();
					homepage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>Data Form Test", string.Format("Correct Path is not displayed on breadCrumb after navigating to 'Data Form Test' {0} via folder tree", "Designer Project".ToLower()));
					activePage = homepage.TopBar.NavigationBar.ActivePage;
					FrameworkUnitTestAssertion.Assert(string.Equals(activePage, "List", StringComparison.OrdinalIgnoreCase), string.Format("Fail: After navigating to 'Data Form Test' {0} via folder tree expected 'List' page as active on its breadcrumb, but getting active page as '{1}'When 'Default Page Type' setting has default value(i.e. 'Designer Project View').", "Designer Project".ToLower(), activePage));
	
					//2.Check, When DefaultPageType setting has value as 'Default Folder View' on custom dialog 'Designer Settings', Then pages are opened in folder view on 'My Apps', Also folders are navigated to folder view page folders view on navigating them via folder tree.
					settings.DefaultPageType = DesignerProjectDefaultPageType.FolderView;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					// The change is only picked up after RefreshBrowser, and a new HomePage
					// without folder arguments binds to the reloaded page. The first assertion
					// after the refresh still expects "List", because the root was opened on that
					// page explicitly.
					homepage.RefreshBrowser();

					homepage = new HomePage(driver);
					homepage.WaitForPortalSpinner();
					activePage = homepage.TopBar.NavigationBar.ActivePage;
					FrameworkUnitTestAssertion.Assert(string.Equals(activePage, "List", StringComparison.OrdinalIgnoreCase), string.Format("Fail: After refreshing browser tab on 'My Apps' {0} expected 'List' page as active on its breadcrumb but getting active page as '{1}'.", "Designer Project".ToLower(), activePage));
					homepage.LeftPanel.FolderTree.Click("Unit Tests");
					homepage.WaitUntilSpinnerGone();
					homepage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests", string.Format("Correct Path is not displayed on breadCrumb after navigating to 'Unit Tests' {0} via folder tree", "Designer Project".ToLower()));
					activePage = homepage.TopBar.NavigationBar.ActivePage;
					// Under FolderView, navigating by the folder tree must make "Folder View" the
					// active page for both the parent and the child folder.
					FrameworkUnitTestAssertion.Assert(string.Equals(activePage, "Folder View", StringComparison.OrdinalIgnoreCase), string.Format("Fail: After navigating to 'Unit Tests' {0} via folder tree expected 'Folder View' page as active on its breadcrumb, but getting active page as '{1}'When 'Default Page Type' setting has value as ''Default Folder View'.", "Designer Project".ToLower(), activePage));

					homepage.LeftPanel.FolderTree.Click("Data Form Test");
					homepage.WaitUntilSpinnerGone();
					homepage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>Data Form Test", string.Format("Correct Path is not displayed on breadCrumb after navigating to 'Data Form Test' {0} via folder tree", "Designer Project".ToLower()));
					activePage = homepage.TopBar.NavigationBar.ActivePage;
					FrameworkUnitTestAssertion.Assert(string.Equals(activePage, "Folder View", StringComparison.OrdinalIgnoreCase), string.Format("Fail: After navigating to 'Data Form Test' {0} via folder tree expected 'Folder View' page as active on its breadcrumb, but getting active page as '{1}'When 'Default Page Type' setting has value as ''Default Folder View'.", "Designer Project".ToLower(), activePage));
				}
				finally
				{
					// Restores the enum value captured before the try and saves it.
					settings.DefaultPageType = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}
		
        /// <summary>
        /// Checks DefaultFormTemplate. With the default template, a new form created from the
        /// "Form" template opens with a GridLayout found by a fixed component id. After the setting
        /// points to another stored form id, a new form must show that template's grid with a
        /// button in cell (3, 1) whose text is "Submit". The ids of both created forms are kept and
        /// deleted in the finally block.
        /// </summary>
        [Test]
		public void DefaultFormTemplate()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				// Ids of the forms this test creates. Each id is appended straight after its form
				// is created and before the assertions that follow, so a later failure still
				// leaves the id here for the finally block to delete.
				List<string> createdFormList = new List<string>();

				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				string oldValues = settings.DefaultFormTemplate;

				try
				{ 
					//1.Check, When DefaultFormTemplate setting has default value(i.e. DefaultForm), When creating new form then created form has grid layout as template.
					HomePage homepage = new HomePage(driver, FOLDER_ID, "List");
					homepage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					// Opens "Create Form" from the secondary "All" category. The either-or dialog
					// then takes the "Create New" branch, which yields the CreateEntityDialog
					// where the "Form" template is picked.
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					CreateEntityDialog createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.WaitUntilSpinnerGone();
					createEntityDialog.SelectTemplate("Form");

					CreateEntityNameDialog normalFormDialog = new CreateEntityNameDialog(homepage, "Create Normal Form");
					// GetUniqueText makes a fresh name for each run, so the name lookup in the
					// folder below finds this form and not one left over from an earlier run.
					string fromName = WebTestsHelper.GetUniqueText("Form");
					normalFormDialog.Name = fromName;
					normalFormDialog.Create();
					homepage.WaitForPortalSpinner();

					FormDesigner designer = new FormDesigner(driver, 0);
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == fromName, string.Format("Fail: Correct form name is not displayed on designer header, expected '{0}' but getting '{1}'", fromName, designer.Header.DesignerEntityName));
				
					// The default template is recognised by a GridLayout with a fixed component
					// id, and IsLoaded reports whether the designer rendered it.
					GridLayout gridLayout = designer.GetComponentByID<GridLayout>("0b9f84c0-6067-4b6c-8d5f-1ef45cfe315a");
					FrameworkUnitTestAssertion.Assert(gridLayout.IsLoaded, "Fail: Default Grid Layout control is not present on form designer when creating new form and 'Default Form Template' setting has default value.");	

					// Finds the new form's configuration in FOLDER_ID by its unique name and
					// records its entity id for cleanup. FirstOrDefault takes the first match, and
					// the unique name is what makes that the right one.
					string createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, fromName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);
	
					//2.Check, When DefaultFormTemplate setting has value as other form('FormForControlTemplateTesting'), When creating new form then created form has selected template layout as template.
					settings.DefaultFormTemplate = "d26b7b81-d30f-11ea-8565-0c9d9266b5e4";//New form.
					// The setting holds the id of a stored form, as a string, which new forms are
					// expected to copy. It is saved before the next form is created, so the second
					// create picks it up without a page refresh.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					// The designer must close before the portal's action bar is used again. The
					// action bar object from step 1 is reused, since the home page was not
					// reloaded.
					designer.Header.Close();
					FrameworkUnitTestAssertion.Assert(designer.IsDesignerGetsClosed(10), "Fail: Form designer does not gets closed after clicking on the close button.");
					designer.WaitUntilSpinnerGone();
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.SelectTemplate("Form");

					normalFormDialog = new CreateEntityNameDialog(homepage, "Create Normal Form");
					fromName = WebTestsHelper.GetUniqueText("Form");
					normalFormDialog.Name = fromName;
					normalFormDialog.Create();
					homepage.WaitForPortalSpinner();

					designer = new FormDesigner(driver, 0);
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == fromName, string.Format("Fail: Correct form name is not displayed on designer header, expected '{0}' but getting '{1}'", fromName, designer.Header.DesignerEntityName));
					
					createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, fromName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);

					SilverGrid silverGrid = designer.GetComponentByID<SilverGrid>("f6d26592-bfeb-4796-9f1d-8ed35682c56c");
					FrameworkUnitTestAssertion.Assert(silverGrid.IsLoaded, "Fail: Grid control is not present on form designer when creating new form and given new form ID to 'Default Form Template' setting.");		
					// IsControlPresentInTheCell checks by control id that the template's button
					// sits in grid cell (3, 1). The grid and button are located by fixed ids, so
					// the check expects the template's controls to be copied into the new form
					// with those ids.
					FrameworkUnitTestAssertion.Assert(silverGrid.IsControlPresentInTheCell("b26e1b0b-ab85-4304-8a90-c39031d2806d", 3, 1), "Fail: Button control is not present on the grid's cell (3,1) on the new form template.");		
					SilverButton silverButton = designer.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
					silverButton.AssertUntilTextMatch("Submit", "Fail: Correct given text is not displayed on button control present on the new form template.");
				}
				finally
				{
					// Restores the template id and saves it before the deletes, so the setting is
					// put back even if a delete throws. Each recorded id is then deleted through
					// ORM<ElementRegistration>.
					settings.DefaultFormTemplate = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					if (createdFormList.Count > 0)
					{
						foreach (var createdFormId in createdFormList)
						{
							new TorveNor.Data.ORMapper.ORM<ElementRegistration>().Delete(createdFormId);
						}
					}
				}
			});
		}

		/// <summary>
		/// Checks DefaultFormBackgroundTemplate in the same way as the form template test. Under
		/// "Create Form" the "Form Background" category is chosen, and the default yields a
		/// GridLayout with a fixed id. A stored background form is then set as the template, and
		/// the next background form must contain its grid with an Open URL button in cell (3, 1).
		/// Both created ids are deleted in the finally block.
		/// </summary>
		[Test]
		public void DefaultFormBackgroundTemplate()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				List<string> createdFormList = new List<string>();
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				string oldValues = settings.DefaultFormBackgroundTemplate;

				try
				{
					//1.Check, When DefaultFormBackgroundTemplate setting has default value(i.e. DefaultFormBackground), When creating new form background then created form background has grid layout as template.
					HomePage homepage = new HomePage(driver, FOLDER_ID, "List");
					homepage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					CreateEntityDialog createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.WaitUntilSpinnerGone();
					// SelectCategory switches the create dialog to the "Form Background" list.
					// GetActiveCategory confirms the switch before the template is chosen, because
					// "Form Background" is both the category and the template name.
					createEntityDialog.SelectCategory("Form Background");
					FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "Form Background", string.Format("Fail: On 'Create Form' dialog 'Form Background' entity list is not selected after clicking on it, getting selected entity category as '{0}'", createEntityDialog.GetActiveCategory()));	
					createEntityDialog.SelectTemplate("Form Background");

					CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(homepage, "Create Form Background");
					string fromName = WebTestsHelper.GetUniqueText("FormBackground");
					createEntityNameDialog.Name = fromName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					// Background forms open in a BackgroundFormDesigner, which is built without an
					// index argument, unlike FormDesigner.
					BackgroundFormDesigner designer = new BackgroundFormDesigner(driver);
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == fromName, string.Format("Fail: Correct background form name is not displayed on designer header, expected '{0}' but getting '{1}'", fromName, designer.Header.DesignerEntityName));
				
					GridLayout gridLayout = designer.GetComponentByID<GridLayout>("7a740d32-04fc-40d1-a7e3-95db1623418b");
					FrameworkUnitTestAssertion.Assert(gridLayout.IsLoaded, "Fail: Default gridLayout control is not present on background form designer when creating new background form and 'Default Form Background Template' setting has default value.");	

					string createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, fromName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);
					//2.Check, When DefaultFormBackgroundTemplate setting has value as other form('FormBackgroundWithAllControlsAndGrid'), When creating new background form then created background form has selected template layout as template.
					settings.DefaultFormBackgroundTemplate = "05d6511e-d313-11ea-8565-0c9d9266b5e4";//New form. 
					// The template is set to a stored background form id and saved before the
					// designer is closed and the second background form is created.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					designer.Header.Close();
					FrameworkUnitTestAssertion.Assert(designer.IsDesignerGetsClosed(10), "Fail: Form designer does not gets closed after clicking on the close button.");
					designer.WaitUntilSpinnerGone();
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.SelectCategory("Form Background");
					FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "Form Background", string.Format("Fail: On 'Create Form' dialog 'Form Background' entity list is not selected after clicking on it, getting selected entity category as '{0}'", createEntityDialog.GetActiveCategory()));	
					createEntityDialog.SelectTemplate("Form Background");

					createEntityNameDialog = new CreateEntityNameDialog(homepage, "Create Form Background");
					fromName = WebTestsHelper.GetUniqueText("FormBackground");
					createEntityNameDialog.Name = fromName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					designer = new BackgroundFormDesigner(driver);
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == fromName, string.Format("Fail: Correct background form name is not displayed on designer header, expected '{0}' but getting '{1}'", fromName, designer.Header.DesignerEntityName));				
					
					createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, fromName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);
					// The copied template is checked by its grid, by the Open URL button control
					// placed in cell (3, 1), and by that button's text "Open URL Button".
					SilverGrid silverGrid = designer.GetComponentByID<SilverGrid>("6804c435-7c85-40a8-b9e5-2ed09fdebd90");
					FrameworkUnitTestAssertion.Assert(silverGrid.IsLoaded, "Fail: Grid control is not present on background form designer when creating new background form and given new background form ID to 'Default Form Background Template' setting.");		
					FrameworkUnitTestAssertion.Assert(silverGrid.IsControlPresentInTheCell("37f2ab6b-57fd-4bd7-a3af-dc99b33dbc80", 3, 1), "Fail: Open URL Button control is not present on the grid's cell (3,1) on the new background form template.");		
					SilverButtonOpenURL silverButton = designer.GetComponentByID<SilverButtonOpenURL>("37f2ab6b-57fd-4bd7-a3af-dc99b33dbc80");
					silverButton.AssertUntilTextMatch("Open URL Button", "Fail: Correct given text is not displayed on Open URL Button control present on the new background form template.");
				}
				finally
				{
					// Restores the background template setting, saves it, then deletes every
					// recorded background form.
					settings.DefaultFormBackgroundTemplate = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					
					if (createdFormList.Count > 0)
					{
						foreach (var createdFormId in createdFormList)
						{
							new TorveNor.Data.ORMapper.ORM<ElementRegistration>().Delete(createdFormId);
						}
					}
				}
			});
		}

		/// <summary>
		/// Checks DefaultEndFormTemplate the same way: under the "End Form" category the default
		/// gives a GridLayout with a fixed id. After the setting points to a stored end form, a new
		/// end form must contain that template's grid and a close button in cell (3, 1) with the
		/// text "Close".
		/// </summary>
		[Test]
		public void DefaultEndFormTemplate()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				List<string> createdFormList = new List<string>();

				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				string oldValues = settings.DefaultEndFormTemplate;

				try
				{
					//1.Check, When DefaultEndFormTemplate setting has default value(i.e. DefaultEndForm), When creating new end form then created end form has grid layout as template.
					HomePage homepage = new HomePage(driver, FOLDER_ID, "List");
					homepage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					CreateEntityDialog createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.SelectCategory("End Form");
					FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "End Form", string.Format("Fail: On 'Create Form' dialog 'End Form' entity list is not selected after clicking on it, getting selected entity category as '{0}'", createEntityDialog.GetActiveCategory()));	
					createEntityDialog.SelectTemplate("End Form");

					// The name dialog is built without a title here, unlike the form and
					// background cases.
					CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(homepage);
					string endFormName = WebTestsHelper.GetUniqueText("EndForm");
					createEntityNameDialog.Name = endFormName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					EndFormDesigner endFormDesigner = new EndFormDesigner(driver);
					FrameworkUnitTestAssertion.Assert(endFormDesigner.Header.DesignerEntityName == endFormName, string.Format("Fail: Correct end form name is not displayed on designer header, expected '{0}' but getting '{1}'", endFormName, endFormDesigner.Header.DesignerEntityName));
				
					GridLayout gridLayout = endFormDesigner.GetComponentByID<GridLayout>("af4a6687-ec84-483d-8042-99d6a16790f0");
					FrameworkUnitTestAssertion.Assert(gridLayout.IsLoaded, "Fail: Default gridLayout control is not present on end form designer when creating new end form and 'Default End Form Template' setting has default value.");	

					string createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, endFormName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);
	
					//2.Check, When DefaultEndFormTemplate setting has value as other end form, When creating new end form then created end form has selected template layout as template.
					settings.DefaultEndFormTemplate = "477aacdf-d313-11ea-8565-0c9d9266b5e4";//New form. 
					// Saved before the first end form designer is closed, so the second create
					// uses the stored end form as its template.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					endFormDesigner.Header.Close();
					FrameworkUnitTestAssertion.Assert(endFormDesigner.IsDesignerGetsClosed(10), "Fail: Form designer does not gets closed after clicking on the close button.");
					endFormDesigner.WaitUntilSpinnerGone();
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.WaitUntilSpinnerGone();
					createEntityDialog.SelectCategory("End Form");
					FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "End Form", string.Format("Fail: On 'Create Form' dialog 'End Form' entity list is not selected after clicking on it, getting selected entity category as '{0}'", createEntityDialog.GetActiveCategory()));	
					createEntityDialog.SelectTemplate("End Form");

					createEntityNameDialog = new CreateEntityNameDialog(homepage);
					endFormName = WebTestsHelper.GetUniqueText("EndForm");
					createEntityNameDialog.Name = endFormName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					endFormDesigner = new EndFormDesigner(driver);
					FrameworkUnitTestAssertion.Assert(endFormDesigner.Header.DesignerEntityName == endFormName, string.Format("Fail: Correct end form name is not displayed on designer header, expected '{0}' but getting '{1}'", endFormName, endFormDesigner.Header.DesignerEntityName));
					
					createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, endFormName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);

					// The copied template is checked through a SilverGrid, the SilverCloseButton
					// in cell (3, 1) and the text on that button.
					SilverGrid silverGrid = endFormDesigner.GetComponentByID<SilverGrid>("8611c04e-dff9-4886-8ba2-08740f5ec2e6");
					FrameworkUnitTestAssertion.Assert(silverGrid.IsLoaded, "Fail: Grid control is not present on end form designer when creating new end form and given new end form ID to 'Default End Form Template' setting.");		
					FrameworkUnitTestAssertion.Assert(silverGrid.IsControlPresentInTheCell("b166618f-79ec-4e9f-9c60-f6f02049701b", 3, 1), "Fail: Close Button control is not present on the grid's cell (3,1) on the new end form template.");		
					SilverCloseButton silverButton = endFormDesigner.GetComponentByID<SilverCloseButton>("b166618f-79ec-4e9f-9c60-f6f02049701b");
					silverButton.AssertUntilTextMatch("Close", "Fail: Correct given text is not displayed on Close Button control present on the new end form template.");
				}
				finally
				{
					// Restores the end form template, saves it, and deletes both created end forms
					// by id.
					settings.DefaultEndFormTemplate = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					
					if (createdFormList.Count > 0)
					{
						foreach (var createdFormId in createdFormList)
						{
							new TorveNor.Data.ORMapper.ORM<ElementRegistration>().Delete(createdFormId);
						}
					}
				}
			});
		}

		/// <summary>
		/// Checks DefaultPageTemplate for the "Page/Dashboard" category. The default page template
		/// gives a GridLayout with a fixed id. After the setting points to a stored page, a new
		/// page must hold that page's grid with a SilverTextBlock in cell (1, 1) whose text is
		/// "Page Template".
		/// </summary>
		[Test]
		public void DefaultPageTemplate()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				List<string> createdFormList = new List<string>();

				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				string oldValues = settings.DefaultPageTemplate;

				try
				{ 
					//1.Check, When DefaultPageTemplate setting has default value(i.e. DefaultPage), When creating new page/dashboard then created page/dashboard has grid layout as template.
					HomePage homepage = new HomePage(driver, FOLDER_ID, "List");
					homepage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					CreateEntityDialog createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.WaitUntilSpinnerGone();
					createEntityDialog.SelectCategory("Page/Dashboard");
					FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "Page/Dashboard", string.Format("Fail: On 'Create Form' dialog 'Page/Dashboard' entity list is not selected after clicking on it, getting selected entity category as '{0}'", createEntityDialog.GetActiveCategory()));	
					// The category is "Page/Dashboard" but the template clicked inside it is
					// "Page", and the name dialog is titled "Create Page/Dashboard".
					createEntityDialog.SelectTemplate("Page");

					CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(homepage, "Create Page/Dashboard");
					string pageName = WebTestsHelper.GetUniqueText("Page");
					createEntityNameDialog.Name = pageName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					var pageDesigner = new PageDesigner(driver);
					// An extra spinner wait after building the page designer lets the designer
					// finish loading before its header is read.
					pageDesigner.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(pageDesigner.Header.DesignerEntityName == pageName, string.Format("Fail: Correct page name is not displayed on designer header, expected '{0}' but getting '{1}'", pageName, pageDesigner.Header.DesignerEntityName));
				
					GridLayout gridLayout = pageDesigner.GetComponentByID<GridLayout>("af6500b6-36c7-4bf2-8bfc-ae612221f6e7");
					FrameworkUnitTestAssertion.Assert(gridLayout.IsLoaded, "Fail: Default grid layout control is not present on page designer when creating new page and 'Default Page Template' setting has default value.");	

					string createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, pageName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);
	
					//2.Check, When DefaultPageTemplate setting has value as other form('PageForControlTemplateTesting'), When creating new page then created page has selected template layout as template.
					settings.DefaultPageTemplate = "6ad71c9a-d311-11ea-8565-0c9d9266b5e4";
					// The page template id is set and saved while the first page designer is still
					// open. That designer is closed afterwards, before the second page is created.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					pageDesigner.Header.Close();
					FrameworkUnitTestAssertion.Assert(pageDesigner.IsDesignerGetsClosed(10), "Fail: Page designer does not gets closed after clicking on the close button.");
					pageDesigner.WaitUntilSpinnerGone();
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Form");

					createEntityDialog = new EitherOrDialog(homepage, "Create Form").Create<CreateEntityDialog>("Create New");
					createEntityDialog.SelectCategory("Page/Dashboard");
					FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "Page/Dashboard", string.Format("Fail: On 'Create Form' dialog 'Page/Dashboard' entity list is not selected after clicking on it, getting selected entity category as '{0}'", createEntityDialog.GetActiveCategory()));	
					createEntityDialog.SelectTemplate("Page");

					createEntityNameDialog = new CreateEntityNameDialog(homepage, "Create Page/Dashboard");
					pageName = WebTestsHelper.GetUniqueText("Page");
					createEntityNameDialog.Name = pageName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					pageDesigner = new PageDesigner(driver);
					FrameworkUnitTestAssertion.Assert(pageDesigner.Header.DesignerEntityName == pageName, string.Format("Fail: Correct page name is not displayed on designer header, expected '{0}' but getting '{1}'", pageName, pageDesigner.Header.DesignerEntityName));
					
					createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, pageName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);

					SilverGrid silverGrid = pageDesigner.GetComponentByID<SilverGrid>("1d457629-b435-4d7e-b109-4d9ce887c45b");
					FrameworkUnitTestAssertion.Assert(silverGrid.IsLoaded, "Fail: Grid control is not present on page designer when creating new page and given new page ID to 'Default Page Template' setting.");		
					// The text block must sit in grid cell (1, 1). AssertUntilTextMatch then polls
					// for its text, with 5 as the wait argument.
					FrameworkUnitTestAssertion.Assert(silverGrid.IsControlPresentInTheCell("03b74031-da66-40bf-b33f-0ff7a2a0a30f", 1, 1), "Fail: SilverTextBlock control is not present on the grid's cell (3,1) on the new page template.");		
					SilverTextBlock silverTextBlock = pageDesigner.GetComponentByID<SilverTextBlock>("03b74031-da66-40bf-b33f-0ff7a2a0a30f");
					silverTextBlock.AssertUntilTextMatch("Page Template", "Fail: Correct given text is not displayed on SilverTextBlock control present on the new page template.", 5);
				}
				finally
				{
					// Restores the page template setting, saves it, and deletes every page
					// recorded in the list.
					settings.DefaultPageTemplate = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					if (createdFormList.Count > 0)
					{
						foreach (var createdFormId in createdFormList)
						{
							new TorveNor.Data.ORMapper.ORM<ElementRegistration>().Delete(createdFormId);
						}
					}
				}
			});
		}

		/// <summary>
		/// Checks DefaultReportTemplate. A report created under the default template has no data
		/// source and a single view. After the setting points to a stored report, a new report must
		/// have the "Bikes" data source, the "Bike Name" field, the "Data" and "Rich Text" views,
		/// and preview values for four bikes in a set order.
		/// </summary>
		[Test]
		public void DefaultReportTemplate()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				List<string> createdFormList = new List<string>();

				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				string oldValues = settings.DefaultReportTemplate;

				try
				{ 
					//1.Check, When DefaultReportTemplate setting has default value(i.e. DefaultReport), When creating new report then created report stay empty without any data source and with a single view.
					HomePage homepage = new HomePage(driver, FOLDER_ID, "List");
					homepage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					// "Create Report" opens the CreateEntityDialog directly, with no either-or
					// step. AssertTemplateOrder checks that "Report" is at position 1 in the
					// template list before it is chosen.
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Report");

					CreateEntityDialog createEntityDialog = new  CreateEntityDialog(homepage, "Create Report");
					createEntityDialog.AssertTemplateOrder("Report", 1);
					createEntityDialog.SelectTemplate("Report");

					CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(homepage);
					string reportName = WebTestsHelper.GetUniqueText("Report");
					createEntityNameDialog.Name = reportName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					ReportDesigner reportDesigner = new ReportDesigner(driver);
					FrameworkUnitTestAssertion.Assert(reportDesigner.Header.DesignerEntityName == reportName, string.Format("Fail: Correct report name is not displayed on designer header, expected '{0}' but getting '{1}'", reportName, reportDesigner.Header.DesignerEntityName));
				
					// The default template is identified by counts, not by control ids:
					// AddedDataSourceCount must be 0 and AddedViewsCount must be 1.
					FrameworkUnitTestAssertion.Assert(reportDesigner.AddedDataSourceCount == 0, string.Format("Fail: Not getting expected added data source count after creating a report, expected count as '0' but getting '{0}'.", reportDesigner.AddedDataSourceCount));	
					FrameworkUnitTestAssertion.Assert(reportDesigner.AddedViewsCount == 1, string.Format("Fail: Not getting expected added view count after creating a report, expected count as '1' but getting '{0}'.", reportDesigner.AddedViewsCount));	
					
					string createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, reportName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);
	
					//2.Check, When DefaultReportTemplate setting has value as other form('ReportWithSingleDataSourceWithFilter'), When creating new report then created report has data source 'Bikes', Also shows selected template views as 'Data', 'Rich Text', and contains selected template data fields as 'Bike Name'.
					settings.DefaultReportTemplate = "f78b9079-d311-11ea-8565-0c9d9266b5e4";
					// Points the default report template at a stored report id and saves it before
					// the first report designer is closed.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					reportDesigner.Header.Close();
					FrameworkUnitTestAssertion.Assert(reportDesigner.IsDesignerGetsClosed(10), "Fail: Form designer does not gets closed after clicking on the close button.");
					reportDesigner.WaitUntilSpinnerGone();
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Report");

					createEntityDialog = new CreateEntityDialog(homepage, "Create Report");
					createEntityDialog.SelectTemplate("Report");

					createEntityNameDialog = new CreateEntityNameDialog(homepage);
					reportName = WebTestsHelper.GetUniqueText("Report");
					createEntityNameDialog.Name = reportName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					reportDesigner = new ReportDesigner(driver);
					FrameworkUnitTestAssertion.Assert(reportDesigner.Header.DesignerEntityName == reportName, string.Format("Fail: Correct report name is not displayed on designer header, expected '{0}' but getting '{1}'", reportName, reportDesigner.Header.DesignerEntityName));
					
					createdFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, reportName).FirstOrDefault().GetEntityId();
					createdFormList.Add(createdFormId);

					// IsDataSourceAdded waits up to 10 seconds for "Bikes". The field and view
					// asserts then compare against the given arrays. AssertColumnValues reads
					// column "Bike Name" at index 0 of the preview grid and expects the four
					// values in the order listed.
					FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Bikes", 10), "Fail: 'Bikes' data source is not added on report designer when creating new report and given new report ID to 'Default Report Template' setting.");
					reportDesigner.AssertAddedDataFields(new string[]{"Bike Name"}, "Fail: Correct data fields are not added on report designer when creating new report and given new report ID to 'Default Report Template' setting.");
					reportDesigner.AssertAddedViews(new string[]{"Data", "Rich Text"}, "Fail: Expected views are not added on report designer when creating new report and given new report ID to 'Default Report Template' setting.");
					reportDesigner.GridView.AssertColumnValues("Bike Name", 0, new string[]{"Ducati", "Honda", "Yamaha", "Kawasaki"}, "Fail: Correct data field values are not displayed under preview on report designer when creating new report and given new report ID to 'Default Report Template' setting.");
				}
				finally
				{
					// Restores and saves the report template first, then deletes every report
					// recorded in the list.
					settings.DefaultReportTemplate = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					if (createdFormList.Count > 0)
					{
						foreach (var createdFormId in createdFormList)
						{
							new TorveNor.Data.ORMapper.ORM<ElementRegistration>().Delete(createdFormId);
						}
					}
				}
			});
		}


		/// <summary>
		/// Checks the three picker folder settings through the flow designer toolbox. The "[Current
		/// Folder]", "[Parent Folder]" and "[Root Folder]" nodes appear under "Designer Entities"
		/// &gt; "Forms [Interaction]". One new flow is created, and all three nodes are expected
		/// under the defaults. The flow is then reopened twice from the folder's report: first with
		/// parent and root turned off, then with current turned off and parent and root back on.
		/// </summary>
		[Test]
		public void EntityPickerSettings()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{	
				// Declared outside the try so that the finally block can delete the flow. It is
				// set once the new flow has been found by name in FOLDER_ID.
				string flowId = null;
			
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				// All three show flags are captured, although the first change touches only two.
				// Step 2 changes the third, and the finally restores all three together.
				bool oldShowParent = settings.ShowParentFolderInPickers;
				bool oldRootFolder = settings.ShowRootFolderInPickers;
				bool oldCurrentFolder = settings.ShowCurrentFolderInPickers;
				
				try
				{ 	
					//1.Check, Creating new flow, Then '[Current Folder]', '[Parent Folder]' and '[Root Folder]' nodes are displayed under 'Forms [Interaction]' on the flow designer toolbox, Then changing settings 'Show Parent Folder In Pickers' and 'Show Root Folder In Pickers' to false.
					HomePage homepage = new HomePage(driver, FOLDER_ID, "List");
					homepage.WaitForPortalSpinner();

					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Flow");

					CreateEntityDialog createEntityDialog = new EitherOrDialog(homepage, "Create Flow").Create<CreateEntityDialog>("Create New");
					createEntityDialog.SelectTemplate("Flow");

					// The name dialog for the flow template is titled "Create Default". The flow
					// name is unique per run, so the folder lookup below finds this flow.
					CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(homepage, "Create Default");
					string flowName = WebTestsHelper.GetUniqueText("Flow");
					createEntityNameDialog.Name = flowName;
					createEntityNameDialog.Create();
					homepage.WaitForPortalSpinner();

					FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, flowName, 0);
					flowId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, FOLDER_ID, flowName).FirstOrDefault().GetEntityId();
					// The toolbox tree must finish loading before node visibility is read. The
					// groups are expanded by clicking "Designer Entities" and then "Forms
					// [Interaction]"; the folder nodes only show once both are open.
					flowDesignerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Designer Entities", true, 5), "Fail: 'Designer Entities' node is not present on left side bar of the flow designer.");		
					flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Designer Entities");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Forms [Interaction]", true, 5), "Fail: 'Forms [Interaction]' node is not present on left side bar of the flow designer.");		
					flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Forms [Interaction]");
	
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Current Folder]", true, 10), "Fail: '[Current Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Current Folder' setting has default value(i.e. True).");		
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Parent Folder]", true, 10), "Fail: '[Parent Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Parent Folder' setting has default value(i.e. True).");		
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Root Folder]", true, 10), "Fail: '[Root Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Root Folder' setting has default value(i.e. True).");		
					// Parent and root are turned off together and saved. The open designer is then
					// closed and the portal refreshed, because the toolbox is checked only after
					// the flow is reopened.
					settings.ShowParentFolderInPickers = false;
					settings.ShowRootFolderInPickers = false;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					
					flowDesignerPage.Header.ClickOnCloseIcon();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(10), "Fail: Flow designer does not gets closed after clicking on cross icon of the flow designer.");
					homepage.RefreshBrowser();

					//2.Check, Then opening that flow designer again via report present under same folder, Now toolbox does not contain parent and root folder nodes, Then changing setting 'Show Current Folder In Pickers' to false and parent and root back to true, After reopening toolbox does not contain current folder node but contains parent and root folder nodes.
					homepage = new HomePage(driver);
					homepage.WaitForPortalSpinner();
					ReportViewerPart reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(flowName, 10), string.Format("Fail: 'FormForControlTemplateTesting' form is not present under 'Form Designer' {0}.", "Designer Project".ToLower()));
					// The flow is reopened through the "Edit Flow" action on its row in the folder
					// report, found by its unique name. The assertion message still names a form,
					// but the row checked is the flow.
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Edit Flow");

					flowDesignerPage = new FlowDesignerPage(driver, flowName, 0);
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Designer Entities", true, 5), "Fail: 'Designer Entities' node is not present on left side bar of the flow designer.");		
					flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Designer Entities");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Forms [Interaction]", true, 5), "Fail: 'Forms [Interaction]' node is not present on left side bar of the flow designer.");		
					flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Forms [Interaction]");
	
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Current Folder]", true, 10), "Fail: '[Current Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Current Folder' setting has default value(i.e. True).");		
					// Parent and root are now checked with false, so they must stay absent for 5
					// seconds, while "[Current Folder]" must still appear.
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Parent Folder]", false, 5), "Fail: '[Parent Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Parent Folder' setting has value as False.");		
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Root Folder]", false, 5), "Fail: '[Root Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Root Folder' setting has value as False.");		
					// Flips to the opposite case: parent and root on, current off. All three are
					// saved in one call.
					settings.ShowParentFolderInPickers = true;
					settings.ShowRootFolderInPickers = true;
					settings.ShowCurrentFolderInPickers = false;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					
					flowDesignerPage.Header.ClickOnCloseIcon();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(10), "Fail: Flow designer does not gets closed after clicking on cross icon of the flow designer.");
					homepage.RefreshBrowser();

					// After the refresh the old page object is waited on first, and then a new
					// HomePage is built and waited on again before the report part is looked up.
					homepage.WaitForPortalSpinner();
					homepage = new HomePage(driver);
					homepage.WaitUntilSpinnerGone();
					reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(flowName, 10), string.Format("Fail: 'FormForControlTemplateTesting' form is not present under 'Form Designer' {0}.", "Designer Project".ToLower()));
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Edit Flow");

					flowDesignerPage = new FlowDesignerPage(driver, flowName, 0);
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Designer Entities", true, 5), "Fail: 'Designer Entities' node is not present on left side bar of the flow designer.");		
					flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Designer Entities");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Forms [Interaction]", true, 5), "Fail: 'Forms [Interaction]' node is not present on left side bar of the flow designer.");		
					flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Click("Forms [Interaction]");
	
					// Under the last values, "[Current Folder]" must be absent and the parent and
					// root nodes present, which shows that each flag acts on its own node.
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Current Folder]", false, 5), "Fail: '[Current Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Current Folder' setting has value as False.");		
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Parent Folder]", true, 10), "Fail: '[Parent Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Parent Folder' setting has value as True.");		
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Root Folder]", true, 10), "Fail: '[Root Folder]' node is not present under 'Forms [Interaction]' node on left side bar of the flow designer, when 'Show Root Folder' setting has value as True.");		
				}
				finally
				{
					// Restores all three flags and saves them, then deletes the flow created in
					// step 1 by the id recorded after creation.
					settings.ShowParentFolderInPickers = oldShowParent;
					settings.ShowRootFolderInPickers = oldRootFolder;
					settings.ShowCurrentFolderInPickers = oldCurrentFolder;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					new ORM<ElementRegistration>().Delete(flowId); //Deleted created flow.
				}
			});
		}

        /// <summary>
        /// Checks RememberToRecent through the debug dialog of a fixed flow that takes a "First
        /// Name" input. When the setting is on, the debug options list "Capture as Simple Data",
        /// and a debug run with the last StartDebugging argument set to true leaves one sample
        /// under "Sample Data". With the setting off, that option is absent. Back on, a run with
        /// the last argument false adds nothing. The sample count under the flow node stays at 1
        /// throughout.
        /// </summary>
        [Test]
		public void RememberToTheRecentList()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				List<string> createdFormList = new List<string>();
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				bool oldValues = settings.RememberToRecent;

				try
				{
					//1.Check, When RememberToRecent setting has value as 'Yes', Then Running/debugging flow data saved in sample.
					FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, "65befdc4-c625-11e4-ab69-902b34ce825b", "8dd90e3a-7c82-11e5-8602-14feb59c0057");
					// The flow designer is opened by folder id and flow id, and its header name is
					// checked so that the sample tree checks read the intended flow.
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "Flow With Spaces In Input", string.Format("Fail: Correct flow name is not displayed on designer header, expected 'Flow With Spaces In Input' but getting '{0}'", flowDesignerPage.Header.DesignerEntityName));
					flowDesignerPage.Header.Debug();
					flowDesignerPage.WaitUntilSpinnerGone();
					DebugDialog debugDialog = new DebugDialog(flowDesignerPage, "Flow With Spaces In Input");
					StringEditor textBox = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("First Name");
					// The input typed into the "First Name" editor is the value the flow shows on
					// its form label. Step 1 uses "Abc", and steps 2 and 3 use "Def".
					textBox.Text = "Abc";

					// ExpandOptions reveals the debug options so that HasOption can look for the
					// capture option. It must be present while the setting has its stored default.
					debugDialog.ExpandOptions();
					string optionText = "Capture as Simple Data";
					FrameworkUnitTestAssertion.Assert(debugDialog.HasOption(optionText), string.Format("Fail: '{0}' option is not displayed on the debug flow dialog when the 'Remember to the Recent List' setting has its default value (i.e. True).", optionText));
					// Debugging starts with the last argument true, and only this step does so.
					// The count check at the end of step 1 therefore expects exactly one sample,
					// which also requires that the flow has no samples stored before the test
					// runs.
					debugDialog.StartDebugging(null, true, true);
					flowDesignerPage.WaitUntilSpinnerGone();
					// The debug run shows a form inside the debug dialog. Its label must echo the
					// input typed above, and clicking its button by fixed id lets the run finish
					// before the debug dialog is closed.
					FormDialog jsdmBuld = new FormDialog(debugDialog);
					SilverLabel label = jsdmBuld.GetComponentByID<SilverLabel>("a9fa8bbd-fe93-47ee-852b-0820a1055abb");
					SilverButton ok = jsdmBuld.GetComponentByID<SilverButton>("df9ba7ff-b489-4d85-8099-b4f166178302");
					label.AssertUntilTextMatch("Abc", "Fail: Correct text is not displayed on the label control which is passed to the input of the flow while debugging.");
					ok.Click();
					flowDesignerPage.WaitUntilSpinnerGone();
					debugDialog.Close();
					FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
					flowDesignerPage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.HasRootNode("Sample Data", 5), "Fail: 'Sample Data' root node is displayed under 'Data Samples' tab on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Sample Data");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.IsNodeVisible("Flow With Spaces In Input", true, 5), "Fail: 'Flow With Spaces In Input' root node is not displayed under 'Sample Data' node on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Flow With Spaces In Input");
					// Counting children of the flow node under "Sample Data": one sample after
					// step 1.
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.AssertChildNodeCount("Flow With Spaces In Input", 1, "Fail: Not getting expected child node count under 'Flow With Spaces In Input' root node on the flow designer of flow with input after debugging the flow when 'Remember to the Recent List' setting is set to default value(i.e. true).");

					//2.Check, When RememberToRecent setting has value as 'No', Then Running/debugging flow data is not saved in sample.
					settings.RememberToRecent = false;
					// Turning the setting off is saved while the designer is open. The designer is
					// then closed and reopened so that the debug dialog is built under the new
					// value.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					flowDesignerPage.Header.ClickOnCloseIcon();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(10), "Fail: Flow designer does not gets closed after clicking on its close link button.");

					//Check by reopening the flow designer that, 'Sample Data' section has entity with 1 sample count.
					flowDesignerPage = new FlowDesignerPage(driver, "65befdc4-c625-11e4-ab69-902b34ce825b", "8dd90e3a-7c82-11e5-8602-14feb59c0057");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "Flow With Spaces In Input", string.Format("Fail: Correct flow name is not displayed on designer header, expected 'Flow With Spaces In Input' but getting '{0}'", flowDesignerPage.Header.DesignerEntityName));
					// After reopening, the Samples tab is toggled explicitly before the tree is
					// read. The count must still be 1, showing that the sample from step 1
					// survived the close.
					flowDesignerPage.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.HasRootNode("Sample Data", 5), "Fail: 'Sample Data' root node is displayed under 'Data Samples' tab on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Sample Data");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.IsNodeVisible("Flow With Spaces In Input", true, 5), "Fail: 'Flow With Spaces In Input' root node is not displayed under 'Sample Data' node on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Flow With Spaces In Input");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.AssertChildNodeCount("Flow With Spaces In Input", 1, "Fail: Not getting expected child node count under 'Sample Data' root node on the flow designer of flow with input after refreshing the browser tab.");

					//Debug flow. And check count with 'Remember to the Recent List' setting has value as No.
					flowDesignerPage.Header.Debug();
					// WaitForSaving follows the Debug click on the reopened designer, so the debug
					// dialog is only built after the header finishes saving.
					flowDesignerPage.Header.WaitForSaving();
					flowDesignerPage.WaitUntilSpinnerGone();
					debugDialog = new DebugDialog(flowDesignerPage, "Flow With Spaces In Input");
					textBox = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("First Name");
					textBox.Text = "Def";

					debugDialog.ExpandOptions();
					// With the setting off the capture option must be missing. The run then starts
					// with the last argument false.
					FrameworkUnitTestAssertion.Assert(!debugDialog.HasOption(optionText), string.Format("Fail: '{0}' option is displayed on the debug flow dialog when the 'Remember to the Recent List' setting has value as False.", optionText));
					debugDialog.StartDebugging(null, true, false);
					flowDesignerPage.WaitUntilSpinnerGone();
					jsdmBuld = new FormDialog(debugDialog);
					label = jsdmBuld.GetComponentByID<SilverLabel>("a9fa8bbd-fe93-47ee-852b-0820a1055abb");
					ok = jsdmBuld.GetComponentByID<SilverButton>("df9ba7ff-b489-4d85-8099-b4f166178302");
					label.AssertUntilTextMatch("Def", "Fail: Correct text is not displayed on the label control which is passed to the input of the flow while debugging.");
					ok.Click();
					flowDesignerPage.WaitUntilSpinnerGone();
					debugDialog.Close();
					FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
					flowDesignerPage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.HasRootNode("Sample Data", 5), "Fail: 'Sample Data' root node is displayed under 'Data Samples' tab on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Sample Data");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.IsNodeVisible("Flow With Spaces In Input", true, 5), "Fail: 'Flow With Spaces In Input' root node is not displayed under ''Sample Data' node on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Flow With Spaces In Input");
					// The count is still 1, so the debug run in step 2 added no sample.
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.AssertChildNodeCount("Flow With Spaces In Input", 1, "Fail: Not getting expected child node count under 'Sample Data' root node on the flow designer of flow with input after debugging the flow when 'Remember to the Recent List' setting is set to value as false.");

					//3.Check, When RememberToRecent setting is set back to default value(i.e. Yes), And Debug flow with capture as simple data option disabled, Then captured data is not saved as sample.
					settings.RememberToRecent = true;
					// The setting is turned back on and saved, and the designer is closed and
					// reopened. The count is checked again before step 3's run, and it must still
					// be 1.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					flowDesignerPage.Header.ClickOnCloseIcon();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(10), "Fail: Flow designer does not gets closed after clicking on its close link button.");

					//Check by reopening the flow designer that, 'Sample Data' section has entity with 1 sample count.
					flowDesignerPage = new FlowDesignerPage(driver, "65befdc4-c625-11e4-ab69-902b34ce825b", "8dd90e3a-7c82-11e5-8602-14feb59c0057");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "Flow With Spaces In Input", string.Format("Fail: Correct flow name is not displayed on designer header, expected 'Flow With Spaces In Input' but getting '{0}'", flowDesignerPage.Header.DesignerEntityName));
					flowDesignerPage.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.HasRootNode("Sample Data", 5), "Fail: 'Sample Data' root node is displayed under 'Data Samples' tab on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Sample Data");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.IsNodeVisible("Flow With Spaces In Input", true, 5), "Fail: 'Flow With Spaces In Input' root node is not displayed under ''Sample Data' node on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Flow With Spaces In Input");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.AssertChildNodeCount("Flow With Spaces In Input", 1, "Fail: Not getting expected child node count under 'Flow With Spaces In Input' root node on the flow designer of flow with input after refreshing the browser tab.");

					//Debug flow. And check 'Remember to the Recent List' count has value as yes, Then check capture as simple data, does not make effact and does not save count.
					flowDesignerPage.Header.Debug();
					flowDesignerPage.Header.WaitForSaving();
					flowDesignerPage.WaitUntilSpinnerGone();
					debugDialog = new DebugDialog(flowDesignerPage, "Flow With Spaces In Input");
					textBox = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("First Name");
					textBox.Text = "Def";

					debugDialog.ExpandOptions();
					FrameworkUnitTestAssertion.Assert(debugDialog.HasOption(optionText), string.Format("Fail: '{0}' option is not displayed on the debug flow dialog when the 'Remember to the Recent List' setting has value as True.", optionText));
					// The option is present again now that the setting is on, but the run passes
					// false as the last argument. Step 3 therefore tests the option being off
					// while the setting is on.
					debugDialog.StartDebugging(null, true, false);
					flowDesignerPage.WaitUntilSpinnerGone();
					jsdmBuld = new FormDialog(debugDialog);
					label = jsdmBuld.GetComponentByID<SilverLabel>("a9fa8bbd-fe93-47ee-852b-0820a1055abb");
					ok = jsdmBuld.GetComponentByID<SilverButton>("df9ba7ff-b489-4d85-8099-b4f166178302");
					label.AssertUntilTextMatch("Def", "Fail: Correct text is not displayed on the label control which is passed to the input of the flow while debugging.");
					ok.Click();
					flowDesignerPage.WaitUntilSpinnerGone();
					debugDialog.Close();
					FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
					flowDesignerPage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.HasRootNode("Sample Data", 5), "Fail: 'Sample Data' root node is displayed under 'Data Samples' tab on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Sample Data");
					FrameworkUnitTestAssertion.Assert(flowDesignerPage.LeftSideBar.DataSamples.NodeTree.IsNodeVisible("Flow With Spaces In Input", true, 5), "Fail: 'Flow With Spaces In Input' root node is not displayed under ''Sample Data' node on the flow designer of flow with input.");
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.Expand("Flow With Spaces In Input");
					// The final count of 1 shows that turning the setting on alone does not save a
					// sample when the run's last argument is false.
					flowDesignerPage.LeftSideBar.DataSamples.NodeTree.AssertChildNodeCount("Flow With Spaces In Input", 1, "Fail: Not getting expected child node count under 'Sample Data' root node on the flow designer of flow with input after debugging the flow when 'Remember to the Recent List' setting is set to value as true and '" + optionText + "' option is set to false.");
				}
				finally
				{
					// Restores RememberToRecent and saves it. The sample from step 1 is left in
					// place.
					settings.RememberToRecent = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}

        /// <summary>
        /// Checks the form validation display settings on a fixed run-flow page with a fatal-level
        /// and a warning-level text box. Three setting sets are applied in turn, each followed by a
        /// fresh page load. The test asserts the outline style, the display style and the colours
        /// before and after typing valid input. A second fixed flow then checks the form-level and
        /// control-level overrides, and the colour once every rule on a box is resolved.
        /// </summary>
        [Test]
		public void FormValidationSettings()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				List<string> createdFormList = new List<string>();
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				// Every validation setting the test changes is captured first. The DesignerColor
				// values are replaced with new objects rather than edited, so the captured
				// references keep the original colours for the finally block.
				ValidationOutlineType oldType = settings.OutlineType;
				ValidationDisplayType oldValidationType = settings.DisplayType;
				DesignerColor oldBreakBack = settings.BreakBackgroundColor;
				DesignerColor oldBreakBorder = settings.BreakBorderColor;
				DesignerColor oldWarningBack = settings.WarningBackgroundColor;
				DesignerColor oldWarningBorder = settings.WarningBorderColor;
				bool oldDisplayValid = settings.DisplayNoIssueValidation;
				DesignerColor oldValid = settings.NoIssueBackgroundColor;
				DesignerColor oldValidBorder = settings.NoIssueBorderColor;
				string oldIsvalidMessage = settings.IsValidMessage;

				try
				{
					//1.Check, With default setting(i.e. validation outline has 'Full Border', validation display as 'Icon and Text' & 'Display No Issue Validation' is set As 'False'),Then open runflow page which has two text-box one fatal & another warning, Fatal text box has fatal validation & warning text box has warning validation at startup. After giving correct value all validation are gone, "Break" symbol is not displayed next to fatal-levelText box after giving correct value.
					RunFlowPage runFlow = new RunFlowPage(driver, "5a8f3307-d659-11ea-9af3-0c9d9266b5e4");
					// Each RunFlowPage load starts the flow again, which is how the new settings
					// reach the text boxes. The controls are then found by fixed component ids.
					runFlow.WaitForPortalSpinner();
					SilverLabel fatalLabel = runFlow.GetComponentByID<SilverLabel>("e5f8a4a1-a600-49bc-8c13-114d2ae9b56a");
					SilverTextBox fatalTextBox = runFlow.GetComponentByID<SilverTextBox>("a8285461-f2a5-415f-beea-82aed03a89db");
					SilverTextBox warningTextBox = runFlow.GetComponentByID<SilverTextBox>("f3bd1a11-f060-47d8-8ed0-7dedcd0e43e7");
					// At startup the fatal box must carry at least one fatal validation and the
					// warning box a warning validation, each with its rule's message text.
					FrameworkUnitTestAssertion.Assert(fatalTextBox.GetAllFatalValidations().Count() > 0, "Fail: Fatal validation is not displayed on fatalTextbox at startup.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.HasWarningValidations(), "Fail: Warning validation is not displayed on warningTextbox at startup.");
					FrameworkUnitTestAssertion.Assert(fatalTextBox.HasValidationWithMessage("Fatal Validation Rule Broken"), "Fail: Correct fatal validation message is not displayed on fatalTextbox.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.HasValidationWithMessage("Warning Validation Rule Broken"), "Fail: Correct warning validation message is not displayed on warningTextbox.");
					
					// AssertCustomValidation takes the outline, the display style, a border colour
					// and a background colour as CSS rgba strings, as the browser reports them.
					// The defaults expected here are a surrounding outline with icon and text, a
					// fixed red tone for the fatal border and yellow for the warning border, both
					// on white.
					fatalTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(230, 0, 0, 1)", "rgba(255, 255, 255, 1)");
					warningTextBox.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 255, 0, 1)", "rgba(255, 255, 255, 1)");
					// Under the default break symbol, the fatal box's label carries an asterisk on
					// its left while the validation is active. It must be gone once the box is
					// valid.
					FrameworkUnitTestAssertion.Assert(fatalLabel.HasLeftAsterisk(), "Fail: Default Break symbol is not displayed on fatalLabel when the text box has the validation and Validation Break Symbol' setting has default value (i.e. *).");
					// Both boxes receive "admin", which satisfies their rules. Tabbing out of the
					// warning box moves focus, and the asserts below wait for the validations to
					// clear on both boxes.
					fatalTextBox.Text = "admin";
					warningTextBox.Text = "admin";
					warningTextBox.Tabout();

					FrameworkUnitTestAssertion.Assert(fatalTextBox.WaitUntilAllValidationsGone(), "Fail: Fatal validation is still displayed on fatalTextbox after entering value as 'admin'.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.WaitUntilAllValidationsGone(), "Fail: Warning validation is still displayed on warningTextbox after entering value as 'admin'.");
					// With DisplayNoIssueValidation still false, a valid box must show no valid
					// message: the count of valid messages is 0 on both boxes.
					FrameworkUnitTestAssertion.Assert(fatalTextBox.GetAllValidMessages().Count() == 0, "Fail: Valid message is displayed on fatalTextbox when 'Display No Issue Validation' setting has default value (i.e. false).");
					FrameworkUnitTestAssertion.Assert(warningTextBox.GetAllValidMessages().Count() == 0, "Fail: Valid message is displayed on warningTextbox when 'Display No Issue Validation' setting has default value (i.e. false).");
					FrameworkUnitTestAssertion.Assert(!fatalLabel.HasLeftAsterisk(), "Fail: Break symbol is still displayed on fatalLabel when the text box has no validation.");

					//2.Check, With predefined settings(i.e. validation outline has 'Left Border', validation display as 'Icon', custom break/warning colors & 'Display No Issue Validation' is set As 'true'), Then open runflow page which has two text-box one fatal & another warning, both show validations with the given colors at startup. After giving correct value all validation are gone & a valid message is displayed on both text box.
					settings.OutlineType = ValidationOutlineType.LeftBorder;
					// Step 2 sets the left-border outline and the icon-only display. In the
					// assertions the LeftBorder setting is checked as ValidationOutline.Underline
					// and the Icon setting as ValidationDisplay.Icon.
					settings.DisplayType = ValidationDisplayType.Icon;
					// Colours are set by CSS colour name and come back as rgba strings: "red" is
					// rgba(255, 0, 0, 1), "blue" is rgba(0, 0, 255, 1) and "yellow" is rgba(255,
					// 255, 0, 1). DisplayNoIssueValidation is turned on and the no-issue border
					// set to yellow, so valid boxes now show a message and colour.
					settings.BreakBackgroundColor = new DesignerColor { ColorName = "red" };
					settings.BreakBorderColor = new DesignerColor { ColorName = "blue" };
					settings.WarningBackgroundColor = new DesignerColor { ColorName = "yellow" };
					settings.WarningBorderColor = new DesignerColor { ColorName = "red" };
					settings.DisplayNoIssueValidation = true;
					settings.NoIssueBorderColor = new DesignerColor { ColorName = "yellow" };
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				
					runFlow = new RunFlowPage(driver, "5a8f3307-d659-11ea-9af3-0c9d9266b5e4");
					runFlow.WaitForPortalSpinner();
					fatalLabel = runFlow.GetComponentByID<SilverLabel>("e5f8a4a1-a600-49bc-8c13-114d2ae9b56a");
					fatalTextBox = runFlow.GetComponentByID<SilverTextBox>("a8285461-f2a5-415f-beea-82aed03a89db");
					warningTextBox = runFlow.GetComponentByID<SilverTextBox>("f3bd1a11-f060-47d8-8ed0-7dedcd0e43e7");
					FrameworkUnitTestAssertion.Assert(fatalTextBox.GetAllFatalValidations().Count() > 0, "Fail: Fatal validation is not displayed on fatalTextbox at startup.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.HasWarningValidations(), "Fail: Warning validation is not displayed on warningTextbox at startup.");
					
					// Traced from the settings above, with the border first and the background
					// second. The fatal box has BreakBorderColor blue and BreakBackgroundColor
					// red, giving (0, 0, 255) then (255, 0, 0). The warning box has
					// WarningBorderColor red and WarningBackgroundColor yellow, giving (255, 0, 0)
					// then (255, 255, 0).
					fatalTextBox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 0, 255, 1)", "rgba(255, 0, 0, 1)");
					warningTextBox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
					fatalTextBox.Text = "admin";
					warningTextBox.Text = "admin";
					warningTextBox.Tabout();

					FrameworkUnitTestAssertion.Assert(fatalTextBox.WaitUntilAllValidationsGone(), "Fail: Fatal validation is still displayed on fatalTextbox after entering value as 'admin'.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.WaitUntilAllValidationsGone(), "Fail: Warning validation is still displayed on warningTextbox after entering value as 'admin'.");
					// With DisplayNoIssueValidation on, each box shows exactly one valid message.
					// Its border is the yellow no-issue border, and the background stays white
					// because NoIssueBackgroundColor is not changed in this step.
					FrameworkUnitTestAssertion.Assert(fatalTextBox.GetAllValidMessages().Count() == 1, "Fail: Valid message is not displayed on fatalTextbox when 'Display No Issue Validation' setting has value as true.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.GetAllValidMessages().Count() == 1, "Fail: Valid message is not displayed on warningTextbox when 'Display No Issue Validation' setting has value as true.");
					fatalTextBox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(255, 255, 0, 1)", "rgba(255, 255, 255, 1)");
					warningTextBox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(255, 255, 0, 1)", "rgba(255, 255, 255, 1)");

					//3.Check, With predefined settings(i.e. validation outline has 'No Outline', validation display as 'Text', 'Display No Issue Validation' is set As 'true' & 'Is Valid Message' setting has value as 'All Validation Resolved.'), Then open runflow page which has two text-box one fatal & another warning, Fatal text box has fatal validation & warning text box has warning validation at startup. After giving correct value all validation are gone & 'All Validation Resolved.' message is displayed on both text box.
					settings.OutlineType = ValidationOutlineType.None;
					// Step 3 turns the outline off and shows text only. It swaps the break and
					// warning backgrounds to yellow and red, sets a blue no-issue background, and
					// replaces the valid message text. The border colours from step 2 are left as
					// they are.
					settings.DisplayType = ValidationDisplayType.Text;
					settings.BreakBackgroundColor = new DesignerColor { ColorName = "yellow" };
					settings.WarningBackgroundColor = new DesignerColor { ColorName = "red" };
					settings.NoIssueBackgroundColor = new DesignerColor { ColorName = "blue" };
					settings.IsValidMessage = "All Validation Resolved.";
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				
					runFlow = new RunFlowPage(driver, "5a8f3307-d659-11ea-9af3-0c9d9266b5e4");
					runFlow.WaitForPortalSpinner();
					fatalLabel = runFlow.GetComponentByID<SilverLabel>("e5f8a4a1-a600-49bc-8c13-114d2ae9b56a");
					fatalTextBox = runFlow.GetComponentByID<SilverTextBox>("a8285461-f2a5-415f-beea-82aed03a89db");
					warningTextBox = runFlow.GetComponentByID<SilverTextBox>("f3bd1a11-f060-47d8-8ed0-7dedcd0e43e7");
					FrameworkUnitTestAssertion.Assert(fatalTextBox.HasValidationWithMessage("Fatal Validation Rule Broken"), "Fail: Correct fatal validation message is not displayed on fatalTextbox.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.HasValidationWithMessage("Warning Validation Rule Broken"), "Fail: Correct warning validation message is not displayed on warningTextbox.");
					
					// With no outline, both boxes report the same grey border string, and only the
					// backgrounds differ: yellow for fatal and red for warning, as set just above.
					fatalTextBox.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(255, 255, 0, 1)");
					warningTextBox.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(255, 0, 0, 1)");
					fatalTextBox.Text = "admin";
					warningTextBox.Text = "admin";
					warningTextBox.Tabout();

					FrameworkUnitTestAssertion.Assert(fatalTextBox.WaitUntilAllValidationsGone(), "Fail: Fatal validation is still displayed on fatalTextbox after entering value as 'admin'.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.WaitUntilAllValidationsGone(), "Fail: Warning validation is still displayed on warningTextbox after entering value as 'admin'.");
					// HasValidMessage looks for the custom IsValidMessage text, so this passes
					// only if the saved message reaches the form.
					FrameworkUnitTestAssertion.Assert(fatalTextBox.HasValidMessage("All Validation Resolved."), "Fail: Given valid message is not displayed on fatalTextbox when 'Display No Issue Validation' setting has value as true.");
					FrameworkUnitTestAssertion.Assert(warningTextBox.HasValidMessage("All Validation Resolved."), "Fail: Given valid message is not displayed on warningTextbox when 'Display No Issue Validation' setting has value as true.");
					
					// Once valid, both boxes show the blue NoIssueBackgroundColor set in this
					// step, as rgba(0, 0, 255, 1), behind the same grey outline string.
					fatalTextBox.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(0, 0, 255, 1)");
					warningTextBox.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(0, 0, 255, 1)");
					
					//4.Check, When text-box has two validation at one time, when one validation is collapse but other still exist then validation-colour does not changes to green(valid colour).(ref. SIL-3799, 2728).
					runFlow = new RunFlowPage(driver, "9b853d8b-168f-11ea-9c52-e0d55e923878");
					// A second fixed flow holds boxes whose validation display is set on the form
					// or on the control. Its colours come from that flow's own configuration, as
					// the fixed rgba strings asserted below show, and differ from the global
					// settings above.
					runFlow.WaitForPortalSpinner();

					SilverTextBox fatalLevelTextBoxWithNoUnderlineAtFormLevel = runFlow.GetComponentByID<SilverTextBox>("860e0319-f448-4f6e-8dd8-9c0cd117c452");
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtFormLevel.IsLoaded, "Fail: 'fatalLevelTextBoxWithNoUnderlineAtFormLevel' is not loaded on form.");
					
					SilverTextBox warningLevelTextBoxWithNoUnderlineAtFormLevel = runFlow.GetComponentByID<SilverTextBox>("9e1be20e-e1d3-4656-8676-9857b91742c2");
					FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithNoUnderlineAtFormLevel.IsLoaded, "Fail: 'warningLevelTextBoxWithNoUnderlineAtFormLevel' is not loaded on form.");
					
					SilverTextBox warningLevelTextBoxWithUnderlineAtControlLevel = runFlow.GetComponentByID<SilverTextBox>("bb8e4830-0269-4b90-a004-ded43c2e0588");
					FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithUnderlineAtControlLevel.IsLoaded, "Fail: 'warningLevelTextBoxWithUnderlineAtControlLevel' is not loaded on form.");
					
					SilverTextBox fatalLevelTextBoxWithNoUnderlineAtControlLevel = runFlow.GetComponentByID<SilverTextBox>("c257931b-fcab-4d32-9d48-4a5f9d6400cb");
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtControlLevel.IsLoaded, "Fail: 'fatalLevelTextBoxWithNoUnderlineAtControlLevel' is not loaded on form.");

					SilverTextBox validMessageAtFormlevel =runFlow.GetComponentByID<SilverTextBox>("2b13b7ec-7bdf-4d39-9a9d-486a16be0578");
					SilverTextBox validMessageAtControllevel = runFlow.GetComponentByID<SilverTextBox>("d7097901-eb3f-41fd-8c63-03056d6abdd7");
					// Name is assigned on these page objects and then passed to HasValidMessage as
					// its last argument.
					validMessageAtFormlevel.Name = "ValidMessageTextBoxAtFormLevel [TextBox]";
					validMessageAtControllevel.Name = "ValidMessageTextBoxAtControlLevel [TextBox]";
					FrameworkUnitTestAssertion.Assert(validMessageAtFormlevel.IsLoaded, "Fail: 'validMessageAtFormlevel' is not loaded on form.");
					FrameworkUnitTestAssertion.Assert(validMessageAtControllevel.IsLoaded, "Fail: 'validMessageAtControllevel' is not loaded on form.");
					// The form-level box must have no valid message at startup, checked over 5
					// seconds. The control-level box must show "This is valid" straight away.
					FrameworkUnitTestAssertion.Assert(!validMessageAtFormlevel.HasValidMessage("This is valid", TimeSpan.FromSeconds(5), validMessageAtFormlevel.Name), "Fail: Text-box labeled 'ValidMessageTextBoxAtFormLevel' is having valid message at form start up even when 'Only Show Valid Message When FilledIn' custom validation property set to ON.");
				    FrameworkUnitTestAssertion.Assert(validMessageAtControllevel.HasValidMessage("This is valid", null, validMessageAtControllevel.Name), "Fail: Text-box labeled 'ValidMessageTextBoxAtControlLevel' is expected have valid message at form start up");

					SilverButton done = runFlow.GetComponentByID<SilverButton>("d870167b-cdb3-45bc-a4e5-a4dd1fe0477e");
					FrameworkUnitTestAssertion.Assert(done.IsLoaded, "Fail: 'Done' button is not loaded on form.");
					// Clicking "Done" with empty boxes makes the validation rules run. After the
					// spinner clears, each box and the button itself must show "Validation Rule
					// Broken".
					done.Name = "Button";
					done.Click();
					runFlow.WaitUntilSpinnerGone();
					
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtFormLevel.HasValidationWithMessage("Validation Rule Broken", null, fatalLevelTextBoxWithNoUnderlineAtFormLevel.Name), "Fail: Validation on Textbox labelled as 'BreakLevelTextBoxAtFormLevel' does not appear even validation rule failed");
					FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithNoUnderlineAtFormLevel.HasValidationWithMessage("Validation Rule Broken", null, warningLevelTextBoxWithNoUnderlineAtFormLevel.Name), "Fail: Validation on Textbox labelled as 'WarningLevelTextBoxAtFormLevel' does not appear even validation rule failed");
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtControlLevel.HasValidationWithMessage("Validation Rule Broken", null, fatalLevelTextBoxWithNoUnderlineAtControlLevel.Name), "Fail: Validation on Textbox labelled as 'BreakLevelTextBoxAtControlLevel' does not apppear even validation rule failed");
					FrameworkUnitTestAssertion.Assert(done.HasValidationWithMessage("Validation Rule Broken", null, done.Name), "Validation on button control doen not appear even validation rule failed");

					// One shared grey string is the border for every box checked with the outline
					// off. The underlined control-level warning box instead uses red on yellow.
					// The other backgrounds are the fixed colours of this flow.
					string breakValidationBackgroundColor = "rgba(128, 128, 128, 1)";
					fatalLevelTextBoxWithNoUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, breakValidationBackgroundColor, "rgba(199, 162, 227, 1)");
					warningLevelTextBoxWithNoUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, breakValidationBackgroundColor, "rgba(255, 230, 153, 1)");
					warningLevelTextBoxWithUnderlineAtControlLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
					fatalLevelTextBoxWithNoUnderlineAtControlLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.IconAndText,breakValidationBackgroundColor, "rgba(0, 176, 240, 1)");

					// Each box gets "admin" and is tabbed out of one at a time, so each rule runs
					// again separately before the asserts wait for the validations to clear.
					fatalLevelTextBoxWithNoUnderlineAtFormLevel.Text = "admin";
					fatalLevelTextBoxWithNoUnderlineAtFormLevel.Tabout();
					warningLevelTextBoxWithNoUnderlineAtFormLevel.Text = "admin";
					warningLevelTextBoxWithNoUnderlineAtFormLevel.Tabout();
					warningLevelTextBoxWithUnderlineAtControlLevel.Text = "admin";
					warningLevelTextBoxWithUnderlineAtControlLevel.Tabout();
					fatalLevelTextBoxWithNoUnderlineAtControlLevel.Text = "admin";
					fatalLevelTextBoxWithNoUnderlineAtControlLevel.Tabout();
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtFormLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textbox if rule run with correct input value.");
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtFormLevel.HasValidMessage("Textbox value is valid", null, fatalLevelTextBoxWithNoUnderlineAtFormLevel.Name), "Fail : Valid validation message on Textbox labelled as 'Fatal Level TextBox At Form Level' does not found after sending valid value to it.");
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtControlLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textbox if rule run with correct input value.");
					FrameworkUnitTestAssertion.Assert(fatalLevelTextBoxWithNoUnderlineAtControlLevel.HasValidMessage("Textbox value is valid", null, fatalLevelTextBoxWithNoUnderlineAtControlLevel.Name), "Fail:  Valid validation message on Textbox labelled as 'Fatal Level TextBox At Control Level' does not found after sending valid value to it.");
					FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithNoUnderlineAtFormLevel.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from textbox if rule run with correct input value.");
					FrameworkUnitTestAssertion.Assert(warningLevelTextBoxWithNoUnderlineAtFormLevel.HasValidMessage("Textbox value is valid", null, warningLevelTextBoxWithNoUnderlineAtFormLevel.Name), "Fail:  Valid validation message on Textbox labelled as 'Warning Level TextBox At Form Level' does not found after sending valid value to it.");
					
					// Once every rule on a box is resolved, the background must switch to one
					// shared resolved colour on all four boxes. This includes the underlined
					// warning box, whose border also changes to a different fixed tone.
					string allValidationResolvedColor = "rgba(55, 255, 146, 1)";
					fatalLevelTextBoxWithNoUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, breakValidationBackgroundColor, allValidationResolvedColor);
					warningLevelTextBoxWithNoUnderlineAtFormLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, breakValidationBackgroundColor, allValidationResolvedColor);
					warningLevelTextBoxWithUnderlineAtControlLevel.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(112, 48, 160, 1)", allValidationResolvedColor);
					fatalLevelTextBoxWithNoUnderlineAtControlLevel.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.IconAndText, breakValidationBackgroundColor, allValidationResolvedColor);

					// A second "Done" click moves the flow to its next form. There, a form-level
					// box with the "filled in" option is expected to show "This is valid" at
					// startup.
					done.Click();
					runFlow.WaitUntilSpinnerGone();
					SilverTextBox validMessageAtFormlevelFilledInON =runFlow.GetComponentByID<SilverTextBox>("1624236a-bfbf-4823-8d95-e1917d3cb0f0");
					validMessageAtFormlevelFilledInON.Name = "ValidMessageTextBox [TextBox]";
					FrameworkUnitTestAssertion.Assert(validMessageAtFormlevelFilledInON.IsLoaded, "Fail: 'validMessageAtFormlevelFilledInON' is not loaded on form.");
					FrameworkUnitTestAssertion.Assert(validMessageAtFormlevelFilledInON.HasValidMessage("This is valid", null, validMessageAtFormlevelFilledInON.Name), "Fail: Text-box labeled 'ValidMessageTextBoxAtFormLevel' is expected have valid message at form start up");
				}
				finally
				{
					//resetting value to old OutLine & Validation Display Type & Break & Warning & Validation Colors.
					settings.OutlineType = oldType;
					// Every changed validation setting is put back from the values captured before
					// the try, and all of them are saved with one SaveSettings call.
					settings.DisplayType = oldValidationType;
					settings.BreakBackgroundColor = oldBreakBack;
					settings.BreakBorderColor = oldBreakBorder;
					settings.WarningBackgroundColor = oldWarningBack;
					settings.WarningBorderColor = oldWarningBorder;
					settings.NoIssueBackgroundColor = oldValid;
					settings.IsValidMessage = oldIsvalidMessage;
					settings.NoIssueBorderColor = oldValidBorder;
					//Custom Validation Settings
					settings.DisplayNoIssueValidation = oldDisplayValid;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}

		/// <summary>
		/// Checks IsGridStretchModeEnable on the preview of a fixed report. Under the default, both
		/// the "Bike Name" and "Bike Model" columns must be wider than 110. After the setting is
		/// turned off and the designer reopened, both must be narrower than 105, so widths from 105
		/// to 110 satisfy neither step.
		/// </summary>
		[Test]
		public void EnableGridStretchMode()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				bool oldValues = settings.IsGridStretchModeEnable;

				try
				{
					//1.Check, When IsGridStretchModeEnable setting has default value(i.e. Yes) And Set 'DataFieldCollection' property as 'True' then displaying stretch grid view on preview pane.
					ReportDesigner designer = new ReportDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "ab2f5505-d006-11ea-ac6c-0c9d9266b5e4");
					designer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "ReportWithPaginationAsFalse", string.Format("Fail: Correct report name is not displayed on designer header, expected 'ReportWithPaginationAsFalse' but getting '{0}'", designer.Header.DesignerEntityName));
					// GetColumnWidth reads the preview column by header text and index (0 for
					// "Bike Name", 1 for "Bike Model") and returns an int that is compared with
					// the thresholds.
					int width = designer.GridView.GetColumnWidth("Bike Name",0);
					FrameworkUnitTestAssertion.Assert(width > 110, string.Format("Fail: 'Bike Name' column does not has correct width under report preview when 'Enable Grid Stretch Mode' setting has default value(i.e. true), expected with greater than 105 but getting {0}", width));
					width = designer.GridView.GetColumnWidth("Bike Model", 1);
					FrameworkUnitTestAssertion.Assert(width > 110, string.Format("Fail: 'Bike Model' column does not has correct width under report preview when 'Enable Grid Stretch Mode' setting has default value(i.e. true), expected with greater than 105 but getting {0}", width));
					
					//2.Check, When IsGridStretchModeEnable setting has value as 'No' And Set 'DataFieldCollection' property as 'True' then does not displays stretch grid view on preview pane as when setting set as 'Yes'.
					settings.IsGridStretchModeEnable = false;
					// Saved before a new ReportDesigner is built for the same folder and report
					// ids, which reloads the preview under the new value.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

					designer = new ReportDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "ab2f5505-d006-11ea-ac6c-0c9d9266b5e4");
					designer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "ReportWithPaginationAsFalse", string.Format("Fail: Correct report name is not displayed on designer header, expected 'ReportWithPaginationAsFalse' but getting '{0}'", designer.Header.DesignerEntityName));
					width = designer.GridView.GetColumnWidth("Bike Name",0);
					FrameworkUnitTestAssertion.Assert(width < 105, string.Format("Fail: 'Bike Name' column does not has correct width under report preview when 'Enable Grid Stretch Mode' setting has value as false, expected with less than 105 but getting {0}", width));
					width = designer.GridView.GetColumnWidth("Bike Model", 1);
					FrameworkUnitTestAssertion.Assert(width < 105, string.Format("Fail: 'Bike Model' column does not has correct width under report preview when 'Enable Grid Stretch Mode' setting has value as false, expected with less than 105 but getting {0}", width));
				}
				finally
				{
					// Restores the stretch setting and saves it.
					settings.IsGridStretchModeEnable = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}

        /// <summary>
        /// Checks GroupsCanCreateConnection on the "Database Integration" dialog reached through
        /// "Create DataTypes/Integration". Under the default value, both a new DESIGNERS account
        /// and the admin get a "Connection" radio list with two options, and choosing "Create a new
        /// connection" shows "Connection Name". Once the setting lists only the Administrators
        /// group, the new account gets no "Connection" list and only "Existing Connection", while
        /// the admin keeps both options.
        /// </summary>
        [Test]
		public void GroupsCanCreateConnection()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{				
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				// The old array reference is kept. The test assigns a new array instead of editing
				// this one, so the original group list stays intact for the finally block.
				string[] oldValues = settings.GroupsCanCreateConnection;

				// The throwaway account is created and added to DESIGNERS before the try. The
				// finally block deletes it after restoring the setting.
				Account account = Helpers.GetNewAccount();
				string designerGroupId = GroupService.Instance.GetByGroupName(userContext, "DESIGNERS").GroupId;
				AccountService.Instance.AddAccountToGroups(userContext, account.AccountID, new[] { designerGroupId });

				try
				{
					//1.Check, When GroupsCanCreateConnection setting has default value, Then logging with new designer account and checking on new DB integration dialog 'Connection' radio list contains two option ('Select an existing connection' & 'Create a new connection').Then clicking on 'Create a new connection' option,Connection-name editor is displayed. 
					HomePage homepage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List", account.EmailAddress, account.GetPassword(account));
					homepage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), string.Format("Fail: Portal action bar not loaded on 'My Apps' {0}.", "Designer Project".ToLower()));
					// Each pass follows the same path: open "Create DataTypes/Integration", get
					// the create dialog, select the "Database Integration" category and the "Add
					// Table" template, then wait for the property grid dialog titled "Database
					// Integration".
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");
					CreateEntityDialog createEntityDialog = createEntityDialog = CreateEntityDialogExtentions.GetCreateEntityDialog(homepage, "Create DataTypes/Integration");
					createEntityDialog.SelectCategory("Database Integration");
					createEntityDialog.SelectTemplate("Add Table");
					homepage.WaitUntilSpinnerGone();
					PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homepage, "Database Integration");
					RadioListEditor connectionRadioList = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("Connection");
					connectionRadioList.AssertOptions(new[] { "Select an existing connection", "Create a new connection" }, "Correct 'Connection' options are not displayed on 'Database Integration' property grid dialog when log in with new designer user and 'Groups Can Create Connection' setting has default values.");
					connectionRadioList.SelectOption("Create a new connection");
					FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.HasEditorByDataLabelWithWait("Connection Name", 5), "Fail: 'Connection Name' editor is not displayed after Selecting 'Create a new connection' option on 'Database Integration' property grid dialog.");
					
					//2.Check, With the same setting, logging with admin account and checking on new DB integration dialog 'Connection' radio list contains two option ('Select an existing connection' & 'Create a new connection').Then clicking on 'Create a new connection' option,Connection-name editor is displayed. 
					HomePageOptions options = new HomePageOptions() { UserId = "admin@portal.example", Password = "admin", FolderId = "MY__DESIGNS__FOLDER__ID", PageName = "List", IsClearSession = true };
					// HomePageOptions with IsClearSession set switches the user in the same
					// browser. Every later login in this test goes through such options,
					// alternating between the new account and the admin.
					homepage = new HomePage(driver,options);
					homepage.WaitForPortalSpinner();
					portalActionsBar = new PortalActionsBar(homepage);
					FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), string.Format("Fail: Portal action bar not loaded on 'My Apps' {0}.", "Designer Project".ToLower()));
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");
					createEntityDialog = CreateEntityDialogExtentions.GetCreateEntityDialog(homepage, "Create DataTypes/Integration");
					createEntityDialog.SelectCategory("Database Integration");
					createEntityDialog.SelectTemplate("Add Table");
					homepage.WaitUntilSpinnerGone();
					propertyGridDialog = new PropertyGridDialog(homepage, "Database Integration");
					connectionRadioList = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("Connection");
					connectionRadioList.AssertOptions(new[] { "Select an existing connection", "Create a new connection" }, "Correct 'Connection' options are not displayed on 'Database Integration' property grid dialog when log in with admin user and only 'ADMINISTRATORS' group is added under 'Groups Can Create Connection' setting.");
					connectionRadioList.SelectOption("Create a new connection");
					FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.HasEditorByDataLabelWithWait("Connection Name", 5), "Fail: 'Connection Name' editor is not displayed after Selecting 'Create a new connection' option on 'Database Integration' property grid dialog.");

					//3.Check, When GroupsCanCreateConnection setting has only ADMINISTRATORS group, Then logging with the new designer account which does not belong to Administrators group, On New DB integration dialog 'Connection' editor is not displayed, But 'Existing Connection' editor is displayed.
					string administratorGroupId = GroupService.Instance.GetByGroupName(userContext, "Administrators").GroupId;
					// Restricts connection creation to the Administrators group, whose id is
					// looked up by name, and saves it before the new account logs in again.
					settings.GroupsCanCreateConnection = new[] { administratorGroupId };
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					options = new HomePageOptions() { UserId = account.EmailAddress, Password = account.GetPassword(account), FolderId = "MY__DESIGNS__FOLDER__ID", PageName = "List", IsClearSession = true };
					homepage = new HomePage(driver, options);
					homepage.WaitForPortalSpinner();
					portalActionsBar = new PortalActionsBar(homepage);
					FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), string.Format("Fail: Portal action bar not loaded on 'My Apps' {0}.", "Designer Project".ToLower()));
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");
					createEntityDialog = CreateEntityDialogExtentions.GetCreateEntityDialog(homepage, "Create DataTypes/Integration");
					createEntityDialog.SelectCategory("Database Integration");
					createEntityDialog.SelectTemplate("Add Table");
					homepage.WaitUntilSpinnerGone();
					propertyGridDialog = new PropertyGridDialog(homepage, "Database Integration");
					// HasEditorByDataLabel is checked without waiting and negated: the new account
					// must not get the "Connection" editor. HasEditorByDataLabelWithWait then
					// gives "Existing Connection" up to 5 seconds to appear.
					FrameworkUnitTestAssertion.Assert(!propertyGridDialog.PropertyGrid.HasEditorByDataLabel("Connection"), "Fail: 'Connection' radio list editor is displayed on 'Database Integration' property grid dialog when log in with new designer user and only 'ADMINISTRATORS' group is added under 'Groups Can Create Connection' setting.");
					FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.HasEditorByDataLabelWithWait("Existing Connection", 5), "Fail: 'Existing Connection' editor is not displayed on 'Database Integration' property grid dialog when log in with new designer user and only 'ADMINISTRATORS' group is added under 'Groups Can Create Connection' setting.");
					
					//Now log in with admin user and check connection property grids.
					options = new HomePageOptions() { UserId = "admin@portal.example", Password = "admin", FolderId = "MY__DESIGNS__FOLDER__ID", PageName = "List", IsClearSession = true };
					homepage = new HomePage(driver, options);
					homepage.WaitForPortalSpinner();
					portalActionsBar = new PortalActionsBar(homepage);
					FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), string.Format("Fail: Portal action bar not loaded on 'My Apps' {0}.", "Designer Project".ToLower()));
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");
					createEntityDialog = CreateEntityDialogExtentions.GetCreateEntityDialog(homepage, "Create DataTypes/Integration");
					createEntityDialog.SelectCategory("Database Integration");
					createEntityDialog.SelectTemplate("Add Table");
					homepage.WaitUntilSpinnerGone();
					propertyGridDialog = new PropertyGridDialog(homepage, "Database Integration");
					connectionRadioList = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("Connection");
					connectionRadioList.AssertOptions(new[] { "Select an existing connection", "Create a new connection" }, "Correct 'Connection' options are not displayed on 'Database Integration' property grid dialog when log in with admin user and only 'ADMINISTRATORS' group is added under 'Groups Can Create Connection' setting.");
					connectionRadioList.SelectOption("Create a new connection");
					FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.HasEditorByDataLabelWithWait("Connection Name", 5), "Fail: 'Connection Name' editor is not displayed after Selecting 'Create a new connection' option on 'Database Integration' property grid dialog.");
				}
				finally
				{
					// Restores the original group array, saves it, and deletes the throwaway
					// account along with its data.
					settings.GroupsCanCreateConnection = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					new ORM<Account>().Delete(account,true);
				}
			});
		}

		/// <summary>
		/// Checks the studio logo, slogan and page title settings. The portal's ShowLogoInHeader is
		/// forced on so that the logo can be seen. Defaults are checked first: the logo at
		/// /images/logo.png, the default slogan in upper case and the default window title. New
		/// values are then set, with the logo bytes read from a stored document, and the studio
		/// header and title must reflect them. The user portal must keep its own title and the
		/// default logo.
		/// </summary>
		[Test]
		public void StudioSettings()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{					
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				// The old slogan, title and logo bytes are captured before the try. The portal
				// setting is forced to true outside the try, but its old value is captured first
				// so that the finally block can put it back.
				string oldSlogan = settings.StudioSlogan;
				string oldWebTitle = settings.StudioWebPageTitle;
				byte[] oldLogoData = settings.StudioLogo;
				PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
				bool oldShowLogo = portalSettings.ShowLogoInHeader;
				portalSettings.ShowLogoInHeader = true;
				ModuleSettingsAccessor<PortalSettings>.SaveSettings();

				try
				{
					//1.Check, When A setting(i.e 'ShowLogoInHeader') has true, then logo is displayed on Studio Portal and User Portal.Also,Check 'Studio Logo' & 'Studio Slogan' & 'Studio WebPage Title' has default value(i.e Logo as default logo(image ref at 'images/logo.png'),W.P title as 'Decisions Studio', Slogan as 'Decisions Studio') Then logo image present on portal is same as image given under 'Studio Logo' settings.Then give non default value to 'Studio Slogan' setting, Then new given slogan is displayed on page title.Then give non default value to 'Studio Logo' setting's property value, Then new given image(logo.png) as logo is displayed on studio portal.Then give non default value to 'Studio WebPage Title' setting's property value, Then new given title is displayed on web page tab name.Then, check user portal shows default settings values like Progress bar cannot be changed.And web page tab shows given 'Studio Web PageTitle' value.
					HomePage homepage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
					homepage.WaitForPortalSpinner();
					// The header must show a logo at all. HasLogoImage then compares the image
					// source with the base URL plus /images/logo.png.
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.HasLogo, "Fail: Logo is not displayed on User Portal when its 'Show Logo' portal setting is set to true.");
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.HasLogoImage($"{Helpers.GetBaseUrl()}/images/logo.png"), "Fail: Default logo image is not displayed on Studio Portal when 'Studio Logo' setting has the default value.");
					// AssertTitle waits up to 10 seconds for the header text. The header shows the
					// slogan in upper case, so the expected text is all capitals.
					homepage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: Not getting expected slogan text on Studio Portal when 'Studio Slogan' setting has the default value(i.e. Decisions Studio)", 10);
					string title = homepage.WindowTitle();
					FrameworkUnitTestAssertion.Assert(title == "Decisions Studio", string.Format("Fail: Not getting expected web page title on Studio Portal when 'Studio WebPage Title' setting has default value (i.e. Decisions Studio), getting title as '{0}'.", title));

					// The logo bytes come from a stored document's file data through
					// FileUtilities.GetFileDataContents. The slogan, page title and logo are saved
					// together with one SaveSettings call, and the refresh is needed before the
					// header shows them.
					settings.StudioSlogan = "DalroVel";
					settings.StudioWebPageTitle = "DalroVel Solutions";
					Document document = DocumentService.Instance.GetDocument(UserContextHolder.GetCurrent(), "feeea8f0-ca82-11ea-ac5e-0c9d9266b5e4");
					Byte[] imageData = FileUtilities.GetFileDataContents(document.Data.GetFileData()); //getting data from image document.
					settings.StudioLogo =imageData;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					homepage.RefreshBrowser();
					homepage = new HomePage(driver);
					homepage.WaitForPortalSpinner();
					// After the change the logo is expected as an inline base64 PNG data URI
					// instead of the default image path. Only the start of the URI is given,
					// together with the false argument.
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.HasLogoImage("data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAASQAAABFCAYAA", false), "Fail: New given image to 'Studio Logo' setting is not displayed on the Studio Portal.");
					title = homepage.TopBar.Header.TitleText;
					// The header shows the new slogan in upper case, while WindowTitle must equal
					// the new page title exactly as typed.
					FrameworkUnitTestAssertion.Assert(title == "DALROVEL", string.Format("Fail: Not getting expected slogan text on Studio Portal when 'Studio Slogan' setting has value as 'DalroVel', getting slogan text as '{0}'", title));
					title = homepage.WindowTitle();
					FrameworkUnitTestAssertion.Assert(title == "DalroVel Solutions", string.Format("Fail: Not getting expected web page title on Studio Portal when 'Studio WebPage Title' setting has value as 'DalroVel Solutions', getting title as '{0}'.", title));
					
					//Check User Portal Study Setting.
					homepage = WebTestsHelper.SwitchToUserPortal(homepage, driver);
					// SwitchToUserPortal returns a page object for the user portal. Its window
					// title and logo must keep their defaults, so the studio settings do not reach
					// that portal.
					title = homepage.WindowTitle();
					FrameworkUnitTestAssertion.Assert(title == "Decisions", string.Format("Fail: Not getting expected web page title on User Portal when 'Studio WebPage Title' setting has value as 'DalroVel Solutions', expected title as 'Decisions' getting title as '{0}'.", title));
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.HasLogoImage($"{Helpers.GetBaseUrl()}/images/logo.png"), "Fail: Default logo image is not displayed on User Portal when 'Studio Logo' setting has new values.");
				}
				finally
				{
					// Restores the three designer settings and saves them, then restores and saves
					// the portal's ShowLogoInHeader. The two settings types each need their own
					// SaveSettings call.
					settings.StudioSlogan = oldSlogan;
					settings.StudioWebPageTitle = oldWebTitle;
					settings.StudioLogo = oldLogoData;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					portalSettings.ShowLogoInHeader = oldShowLogo;
					ModuleSettingsAccessor<PortalSettings>.SaveSettings();
				}
			});
		}

		/// <summary>
		/// Checks four StudioVisibilityPolicy settings on the user portal and the studio portal.
		/// Under the defaults, the user portal hides the "System" folder, "Import"/"Export" and the
		/// flow's "Get Flow ID" and "See Audit History" actions. After all four are set to
		/// StudioAndUserPortal and saved, both portals must show them.
		/// </summary>
		[Test]
		public void ActionStudioSettings()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{					
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				// The four policy values are captured before the try and restored together in the
				// finally block.
				StudioVisibilityPolicy oldSystemFolder = settings.SystemFolder;
				StudioVisibilityPolicy oldExport= settings.ExportActions;
				StudioVisibilityPolicy oldAudit = settings.AuditActions;
				StudioVisibilityPolicy oldGetID = settings.GetIDActions;
				

				try
				{
					//1.Check,When "System Folder" setting has default value(i.e 'StudioOnly'), Then User Portal does not shows "System" folder.Then given value(i.e ''Studio And User Portal') to the settings, Then User Portal and Studio Portal show "System" folder, 'Get Flow ID', 'See Audit History', 'Import' and 'Export' actions.
					HomePage homepage = new HomePage(driver, new HomePageOptions() { UserId = "admin@portal.example", Password = "admin", IsUserPortal = true });
					// Logs in to the user portal with the fixed admin credentials. AssertTitle
					// then confirms the header before any visibility checks run.
					homepage.WaitForPortalSpinner();
					homepage.TopBar.Header.AssertTitle("DECISIONS", "Fail: Not navigated to User Portal");
					
					//User Portal
					FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("System", false, 5), "Fail: 'System' folder is displayed on user portal when 'System Folder' setting has default value(i.e. StudioOnly)");	
					// The "Background Form" folder is reached through the header search: type the
					// name, press Enter, pick it from the suggestion list and confirm the
					// breadcrumb. The same route is used after the refresh.
					homepage.TopBar.Header.SearchBar.Text = "Background Form";
					homepage.TopBar.Header.SearchBar.Enter();
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.SearchBar.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed after entering text under search bar on the user portal.");
					
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.SearchBar.SuggestionList.HasItemInList("Background Form"), "Fail: 'Background Form' is not present under suggestion list when searching for 'Background Form' on the user portal.");
					homepage.TopBar.Header.SearchBar.SuggestionList.ClickOnListItem("Background Form");
					homepage.WaitUntilSpinnerGone();
					homepage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing>Background Form", "Correct path is not displayed on the breadcrumb when clicked on 'Background Form' after searching for it on the user portal.");

					ReportViewerPart reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					// Context-clicking a row opens its action menu, and hovering a group opens its
					// sub-menu. HasSubActionPresent is then negated for each action that the
					// default StudioOnly policy hides.
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("SilverRichLabel");
					ContextMenu contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'SilverRichLabel'.");
					contextMenu.HoverOnAction("Import/Export");
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubActionPresent("Import"), "Fail: 'Import' sub action is displayed after hover on 'Import/Export' action on the user portal when 'Export Actions' setting has default value(i.e. StudioOnly)");
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubActionPresent("Export"), "Fail: 'Export' sub action is displayed after hover on 'Import/Export' action on the user portal when 'Export Actions' setting has default value(i.e. StudioOnly)");
					
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("FlowWithFormHavingBackgroundFormWithAllLayouts");
					contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'FlowWithFormHavingBackgroundFormWithAllLayouts'.");
					contextMenu.HoverOnAction("Manage");
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubActionPresent("Get Flow ID"), "Fail: 'Get Flow ID' sub action is displayed after hover on 'Manage' action on the user portal when 'Get ID Actions' setting has default value(i.e. StudioOnly)");
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubActionPresent("See Audit History"), "Fail: 'See Audit History' sub action is displayed after hover on 'Manage' action of flow on the user portal when 'Audit Actions' setting has default value(i.e. StudioOnly)");

					// All four policies are set before SaveSettings. The negated audit check in
					// between runs against the menu from before the change, since nothing has been
					// saved yet.
					settings.AuditActions = StudioVisibilityPolicy.StudioAndUserPortal;
					settings.SystemFolder = StudioVisibilityPolicy.StudioAndUserPortal;
					settings.ExportActions = StudioVisibilityPolicy.StudioAndUserPortal;
					settings.GetIDActions = StudioVisibilityPolicy.StudioAndUserPortal;
					FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubActionPresent("See Audit History"), "Fail: 'See Audit History' sub action is displayed after hover on 'Manage' action of flow on the user portal when 'Audit Actions' setting has default value(i.e. StudioOnly)");
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					// The refresh and the new HomePage let the user portal pick up the saved
					// policies. The folder tree and both context menus are then checked again for
					// the actions now shown.
					homepage.RefreshBrowser();
					homepage = new HomePage(driver);
					homepage.WaitForPortalSpinner();

					FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("System", true, 5), "Fail: 'System' folder is not displayed on user portal when 'System Folder' setting has value as 'Studio And User Portal'.");	
					homepage.TopBar.Header.SearchBar.Text = "Background Form";
					homepage.TopBar.Header.SearchBar.Enter();
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.SearchBar.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed after entering text under search bar on the user portal.");
					
					FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.SearchBar.SuggestionList.HasItemInList("Background Form"), "Fail: 'Background Form' is not present under suggestion list when searching for 'Background Form' on the user portal.");
					homepage.TopBar.Header.SearchBar.SuggestionList.ClickOnListItem("Background Form");
					homepage.WaitUntilSpinnerGone();
					homepage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing>Background Form", "Correct path is not displayed on the breadcrumb when clicked on 'Background Form' after searching for it on the user portal.");

					reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("FlowWithFormHavingBackgroundFormWithAllLayouts");
					contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'FlowWithFormHavingBackgroundFormWithAllLayouts'.");
					contextMenu.HoverOnAction("Manage");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Get Flow ID"), "Fail: 'Get Flow ID' sub action is not displayed after hover on 'Manage' action on the user portal when 'Get ID Actions' setting has value as 'Studio And User Portal'.");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("See Audit History"), "Fail: 'See Audit History' sub action is not displayed after hover on 'Manage' action of flow on the user portal when 'Audit Actions' setting has value as 'Studio And User Portal'.");	
					
					// Opening the secondary "All" category before the context click matches the
					// studio steps below, and the "Import/Export" group must now list both
					// "Import" and "Export".
					PortalActionsBar portalActionsBar = new PortalActionsBar(homepage);
					portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("SilverRichLabel");
					contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'SilverRichLabel'.");
					contextMenu.HoverOnAction("Import/Export");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Import"), "Fail: 'Import' sub action is not displayed after hover on 'Import/Export' action on the user portal when 'Export Actions' setting has value as 'Studio And User Portal'.");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Export"), "Fail: 'Export' sub action is not displayed after hover on 'Import/Export' action on the user portal when 'Export Actions' setting has value as 'Studio And User Portal'.");

					//Studio Portal
					homepage = new HomePage(driver, "3f4ba1c2-8e76-11e9-b1be-e0d55e9239a6", "List");
					// The studio portal is opened on a fixed folder's List page. The same checks
					// are repeated there, confirming that StudioAndUserPortal shows the actions in
					// the studio as well.
					homepage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("System", true, 5), "Fail: 'System' folder is not displayed on studio portal when 'System Folder' setting has value as 'Studio And User Portal'.");	
					reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("FlowWithFormHavingBackgroundFormWithAllLayouts");
					contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'FlowWithFormHavingBackgroundFormWithAllLayouts'.");
					contextMenu.HoverOnAction("Manage");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Get Flow ID"), "Fail: 'Get Flow ID' sub action is not displayed after hover on 'Manage' action on the studio portal when 'Get ID Actions' setting has value as 'Studio And User Portal'.");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("See Audit History"), "Fail: 'See Audit History' sub action is not displayed after hover on 'Manage' action of flow on the studio portal when 'Audit Actions' setting has value as 'Studio And User Portal'.");	
					
					portalActionsBar = new PortalActionsBar(homepage);
					portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
					reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("SilverRichLabel");
					contextMenu = new ContextMenu(driver);
					FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on row containing text as 'SilverRichLabel'.");
					contextMenu.HoverOnAction("Import/Export");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Import"), "Fail: 'Import' sub action is not displayed after hover on 'Import/Export' action on the studio portal when 'Export Actions' setting has value as 'Studio And User Portal'.");
					FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Export"), "Fail: 'Export' sub action is not displayed after hover on 'Import/Export' action on the studio portal when 'Export Actions' setting has value as 'Studio And User Portal'.");
				}
				finally
				{
					// Restores all four visibility policies and saves them once.
					settings.SystemFolder = oldSystemFolder;
					settings.ExportActions =oldExport;
					settings.AuditActions = oldAudit;
					settings.GetIDActions = oldGetID;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}

		/// <summary>
		/// Checks ExportHistoryFolder and ExportComments through the "Edit Designer Settings"
		/// dialog instead of the accessor. Both start false. Setting the history flag to true
		/// leaves comments false after the save. Setting history back to false and comments to true
		/// also holds after a save. Each save is confirmed by reopening the dialog and reading both
		/// editors again.
		/// </summary>
		[Test]
		public void ExportHistoryFolderAndCommentsAreLinked()
		{
			// Unlike the other tests, the settings are read and the try is opened outside RunTest.
			// The finally block therefore runs after the whole browser run and restores both flags
			// through the accessor.
			DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
			bool oldValues = settings.ExportHistoryFolder;
			bool oldExportComments = settings.ExportComments;
			
			try
			{
				WebTestRunner.RunTest((RemoteWebDriver driver) =>
				{
					// The settings list lives on the settings page of the system folder. The
					// report part is found by its own fixed id, and the "Edit" action on the
					// "Designer Studio Settings" row opens the dialog.
					HomePage homepage = new HomePage(driver, "SETTINGS_SYSTEM_FOLDER", "Settings Page");
					homepage.WaitForPortalSpinner();
					ReportViewerPart reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
					reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer.");
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Designer Studio Settings", "Edit");
					reportViewerPart.WaitUntilSpinnerGone();
					
					//1.Check, When "Export History Folder" setting has default value(No) & "Export Comments" setting has default value(No), Then on 'Edit Designer Settings' property grid dialog both setting has value as 'False'.Then give 'Export History Folder' setting value as 'True', Then on 'Edit Designer Settings' property grid dialog "Export History Folder" setting has value as 'True' & 'Export Comments' setting stays 'False'.
					PropertyGridDialog propertyGrid = new PropertyGridDialog(homepage, "Edit Designer Settings");
					// Typing "Export" into the dialog search narrows the property grid. The
					// "[Export History Folder Contents]" path must appear before the two
					// BoolEditors are read by their labels.
					propertyGrid.Search.Text = "Export";
					propertyGrid.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Export History Folder Contents]", 5), "Fail: '[Export History Folder Contents]' category node is not displayed on 'Edit Designer Settings' dialog after searching for 'Export'.");
					BoolEditor exportHistoryEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Export History Folder");
					// IsValueMatchedWithWait(false) on both editors requires both flags to be
					// stored as false when the test starts.
					FrameworkUnitTestAssertion.Assert(exportHistoryEditor.IsValueMatchedWithWait(false), "Fail: 'Export History Folder' setting  is not set to false, by default.");
					BoolEditor exportCommentsEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Export Comments");
					FrameworkUnitTestAssertion.Assert(exportCommentsEditor.IsValueMatchedWithWait(false), "Fail: 'Export Comments' setting  is not set to false, by default.");
					
					// Changing the history editor must not move the comments editor: history
					// becomes true and comments stays false.
					exportHistoryEditor.Value = true;
					FrameworkUnitTestAssertion.Assert(exportHistoryEditor.IsValueMatchedWithWait(true), "Fail: 'Export History Folder' setting  is not set to true after clicking on it.");
					FrameworkUnitTestAssertion.Assert(exportCommentsEditor.IsValueMatchedWithWait(false), "Fail: 'Export Comments' setting  is not set to false, after setting 'Export History Folder' setting to true.");
					
					// SubmitValueOnPropertyGrid saves the dialog, which must then close. The
					// dialog is reopened by the same route, and the search and editors are fetched
					// again to read the stored values.
					propertyGrid.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Designer Settings' dialog does not get closed after clicking on the save button.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer.");
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Designer Studio Settings", "Edit");
					reportViewerPart.WaitUntilSpinnerGone();
					propertyGrid = new PropertyGridDialog(homepage, "Edit Designer Settings");
					propertyGrid.Search.Text = "Export";
					reportViewerPart.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Export History Folder Contents]", 5), "Fail: '[Export History Folder Contents]' category node is not displayed on 'Edit Designer Settings' dialog after searching for 'Export'.");
					exportHistoryEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Export History Folder");
					FrameworkUnitTestAssertion.Assert(exportHistoryEditor.IsValueMatchedWithWait(true), "Fail: 'Export History Folder' setting  is not set to true after setting it.");
					exportCommentsEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Export Comments");
					FrameworkUnitTestAssertion.Assert(exportCommentsEditor.IsValueMatchedWithWait(false), "Fail: 'Export Comments' setting  is not set to false, after setting 'Export History Folder' setting to true.");
					
					//2.Check, Give 'Export Comments' setting value as 'True', Then on 'Edit Designer Settings' property grid dialog "Export History Folder" setting has value as 'False' & 'Export Comments' setting value gets changed to 'True'.
					exportHistoryEditor.Value = false;
					FrameworkUnitTestAssertion.Assert(exportHistoryEditor.IsValueMatchedWithWait(false), "Fail: 'Export History Folder' setting  is not set to false after setting it.");
					// History is cleared first and comments then set to true. After the change,
					// history must still read false, so the two flags stay independent in this
					// direction too.
					exportCommentsEditor.Value = true;
					FrameworkUnitTestAssertion.Assert(exportCommentsEditor.IsValueMatchedWithWait(true), "Fail: 'Export Comments' setting  is not set to true, after setting it to true.");
					FrameworkUnitTestAssertion.Assert(exportHistoryEditor.IsValueMatchedWithWait(false), "Fail: 'Export History Folder' setting  is not set to false, after setting 'Export Comments' setting to true.");
					
					propertyGrid.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Designer Settings' dialog does not get closed after clicking on the save button.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer.");
					reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Designer Studio Settings", "Edit");
					reportViewerPart.WaitUntilSpinnerGone();
					propertyGrid = new PropertyGridDialog(homepage, "Edit Designer Settings");
					propertyGrid.Search.Text = "Export";
					propertyGrid.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(propertyGrid.PropertyGrid.HasEditorByPathWithWait("[Export History Folder Contents]", 5), "Fail: '[Export History Folder Contents]' category node is not displayed on 'Edit Designer Settings' dialog after searching for 'Export'.");
					exportHistoryEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Export History Folder");
					// After the second save and reopen, the stored state must be history false and
					// comments true.
					FrameworkUnitTestAssertion.Assert(exportHistoryEditor.IsValueMatchedWithWait(false), "Fail: 'Export History Folder' setting  is not set to false, after setting 'Export Comments' setting to true.");
					exportCommentsEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Export Comments");
					FrameworkUnitTestAssertion.Assert(exportCommentsEditor.IsValueMatchedWithWait(true), "Fail: 'Export Comments' setting is not set to true, after setting it to true.");
				});
			}
			finally
			{
				// Restores both export flags from the values read before RunTest and saves them.
				settings.ExportHistoryFolder = oldValues;
				settings.ExportComments = oldExportComments;
				ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
			}
		}

		/// <summary>
		/// Checks HideMyAppsFolder on the studio folder tree. With the "System" folder selected,
		/// "My Apps" is visible under the default value and hidden after the setting is turned on.
		/// </summary>
		[Test]
		public void HideMyAppsFolder()
		{
			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{					
				DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
				bool oldValues = settings.HideMyAppsFolder;
				
				try
				{					
					//1.Check, When 'HideMyAppsFolder' setting has default value(false) then setting "My Apps" root folder (on studio only) is visible of studio portal.
					HomePage homepage = new HomePage(driver, "SYSTEM FOLDER", "System");
					homepage.WaitUntilSpinnerGone();
					// AssertSelectedNode confirms that "System" is selected before visibility is
					// read, so that both checks look at the same folder tree state.
					homepage.LeftPanel.FolderTree.AssertSelectedNode("System", "Fail: Not getting expected node as selected.");
					FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("My Apps", true, 5), "Fail: 'My Apps' folder is not displayed under the folder tree when 'Hide My Apps Folder In Studio' setting has default value (i.e. false).");		
					
					//2.Check, When 'HideMyAppsFolder' setting has value as true then setting "My Apps" root folder (on studio only) is not visible of studio portal.
					settings.HideMyAppsFolder = true;
					// After saving, the portal is refreshed and the old page object waited on
					// before a new HomePage is built. The negated check gives "My Apps" 2 seconds
					// in which it must not appear.
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					homepage.RefreshBrowser();
					homepage.WaitForPortalSpinner();
					homepage = new HomePage(driver);

					homepage.LeftPanel.FolderTree.AssertSelectedNode("System", "Fail: Not getting expected node as selected.");
					FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.FolderTree.IsNodeVisible("My Apps", false, 2), "Fail: 'My Apps' folder is displayed under the folder tree when 'Hide My Apps Folder In Studio' setting has value as true.");		
				}
				finally
				{
					// Restores HideMyAppsFolder and saves it.
					settings.HideMyAppsFolder = oldValues;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}
	}
}
