/*
 * Runs browser-driven NUnit smoke tests against the portal's property grid dialogs and property
 * grid form controls. Each test hands a lambda to WebTestRunner, which supplies the Selenium
 * driver. Inside the lambda the test walks page models (HomePage, PortalActionsBar, ContextMenu,
 * RunFlowPage), opens a PropertyGridDialog, and looks editors up by data path or label. It then
 * sets values and asserts on validations, visibility, focus order, or values the grid fills in
 * after a selection. The one-time setup makes sure a folder record exists in the database before
 * any test navigates to it. Tests that create records remove them again through the ORM in finally
 * blocks, and the private helpers at the end drive raw jQuery lookups for the one test that works
 * below the page-model level.
 */
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using SeleniumExtras.WaitHelpers;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.Smoke_Test;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using Keys = OpenQA.Selenium.Keys;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium.Interactions;
using TorveNor;
using static JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DateAndTimeEditor;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// The fixture keeps no fields, so no state passes between tests except the folder row Init
    /// guarantees. Every test builds its own page models from the driver it receives.
    /// </summary>
    [FrameworkUnitTestCategory("Smoke Test", "Property Grid Test")]
    [TestFixture]
    class PropertyGridTest : BaseUnitTest
    {
        #region Setup
        /// <summary>
        /// Runs once before all tests in the fixture, so the folder is checked a single time per
        /// run rather than per test.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            // The inherited setup runs first, so the folder lookup below happens after whatever
            // the base fixture prepares.
            base.Init();

            // A fresh ORM instance is enough here; it is only used for the lookup and is not kept.
            ORM<Folder> folderOrm = new ORM<Folder>();
            // The folder is looked up by its FolderID string; a null result is the only case that
            // leads to creating it.
            Folder folder = folderOrm.Fetch("UPDATE_PROPERTY_GRID_FOLDER", false, false);
            // When the folder already exists, nothing is changed, so repeated runs neither
            // duplicate it nor overwrite fields someone edited.
            if (folder == null)
            {
                // EntityFolderID is the same literal that RefreshingNodeOnPropertyGridValueChange,
                // HasPopupEditorForCategory and CheckNotificationOnPropertyGrid pass to HomePage.
                // FolderID is the literal the 'Update Properties' tests navigate by, so changing
                // either value here breaks those tests.
                folder = new Folder()
                {
                    EntityFolderID = "43a5b706-3f49-11e4-bee1-902b3460db21",
                    FolderID = "UPDATE_PROPERTY_GRID_FOLDER",
                    EntityName = "Update Property Grid",
                    FolderBehaviorType = typeof(UnitTests.Web.PageModels.PropertyGrid.PropertyGridFlowBehavior).FullName
                };
                // Persists the new folder; nothing in this fixture deletes it, so the next run's
                // Fetch finds it and skips creation.
                folder.Store();
            }
        }
        #endregion
        #region Test methods

        #region Chat
        /// <summary>
        /// Creates a chat through the 'All' &gt; 'Add' &gt; 'Entity' &gt; 'Chat' menu chain, checks
        /// that the new row shows in the grid, and always deletes it afterwards through the ORM.
        /// </summary>
        [Test]
        public void ChatActionTest()
        {
            // Everything from navigation to cleanup runs inside the lambda, so the driver is only
            // used while the runner holds it.
            WebTestRunner.RunTest((driver) =>
            {
                // A unique title keeps this run's chat apart from rows left by other runs. The
                // same value drives both the grid lookup and the delete condition, so they must
                // stay one variable.
                string chatTitle = WebTestsHelper.GetUniqueText("Chat_");
                // Opens the folder by its ID string together with the page name to show.
                HomePage page = new HomePage(driver, "43243d86-5301-11e6-a785-b7adfc540708", "List");
                // Waits up to five seconds for the portal spinner before touching any component.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The report viewer part is found by its component ID; the later row check needs
                // it switched to grid mode first.
                ReportViewerPart reportPart = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must be loaded before the grid view is asked about, so these two checks
                // keep this order.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "List page with report viewer not loaded.");
                // A failure here stops the test before any action is clicked, so no chat gets
                // created.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                //Clicking on 'All' action to open the context menu'
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // 'All' sits in the secondary action category; clicking it opens the context menu
                // the next steps read.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                //Clicking on 'Add' sub action of 'All' action
                ContextMenu contextMenu = new ContextMenu(driver);
                // The menu is waited on for five seconds before any of its entries is searched.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not opening after clicking on 'All' secondary action.");
                // 'Add' must be present before it is clicked; its sub actions only show after that
                // click.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Add", 5), "Fail: Add sub category action does not visibile in the action menu.");
                // This click reveals the sub-action level that holds 'Entity'.
                contextMenu.ClickOnAction("Add");

                //Clicking on 'Entity' sub action of 'Add' sub category action
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Entity"), $"Fail: 'Entity' sub action does not visible in the sub-action menu.");
                // Opening 'Entity' reveals a third menu level, the sub-category actions, where
                // 'Chat' lives.
                contextMenu.ClickOnSubAction("Entity");

                //Clicking on 'Chat' sub category action of 'Entity' sub action
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Chat"), $"Fail: 'Chat' action does not visible in the sub-category-action menu.");
                // This click opens the 'Add Chat' property grid dialog that the next line wraps.
                contextMenu.ClickOnSubCategoryAction("Chat");

                //Checking property grid dialog open with name 'Add Chat' and filling value on string editor 'Title' + validating its existence
                PropertyGridDialog addAccountPgDialog = new PropertyGridDialog(page, "Add Chat", true, true);
                // Set before any editor is looked up on this dialog, the same order every test
                // here follows when it sets this flag.
                addAccountPgDialog.IsColumnPropertyEditorDialog = true;
                // The path is given as an array of the category label and the property name;
                // despite the variable's name, the editor returned is the ChatTitle field.
                StringEditor fullNameEditor = addAccountPgDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Chat Information", "ChatTitle" });
                // Writes the unique title into the editor so the grid check and the delete can
                // find exactly this record.
                fullNameEditor.Text = chatTitle;

                //Submitting value on 'Add Chat'
                addAccountPgDialog.SubmitValueOnPropertyGrid();
                // A dialog that stays open means the submit didn't go through, and the grid check
                // would be pointless.
                FrameworkUnitTestAssertion.Assert(addAccountPgDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Add chat property grid dialog is not closed yet after submitting the value and click on the create button.");
                // The grid reloads after the create, so the test waits for the spinner before
                // reading it again.
                page.WaitUntilSpinnerGone();

                // The try/finally makes the delete run even when a grid assertion fails, so a
                // failed run does not leave the chat folder behind.
                try
                {
                    // The part is looked up again instead of reusing the earlier object, so the
                    // checks read the grid as it stands after the create.
                    reportPart = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid mode is set again on the freshly fetched part before the row is
                    // searched.
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                    // IsRowPresent gets up to ten seconds, since the new row may arrive after the
                    // spinner is gone.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent(chatTitle, 10), $"Fail: Chat type folder entity names as '{chatTitle}' is not visible on the report viewer after creating it.");
                }
                finally
                {
                    //Deleting the chat
                    ORM<Folder> orm = new ORM<Folder>();
                    // Deletes every folder row whose entity_name equals the title. The title is
                    // unique, so only this run's chat matches, and when the create failed nothing
                    // matches and nothing is removed.
                    orm.Delete(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, chatTitle) });
                }
            });
        } 
        #endregion
        #region Property grid validation

        /// <summary>
        /// Opens the portal settings dialog and checks that it shows a grid-wide validation message
        /// and a button with custom text.
        /// </summary>
        [Test]
        public void GlobalValidationTestOnPropertyGrid()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The shared helper from the search tests navigates to the setting, runs the
                // action and returns the opened dialog, so this test starts directly on it.
                PropertyGridDialog gridDialog = SearchOnPropertyGridWebTest.ExecuteActionForSetting(driver, "Portal Settings", "Edit Portal Settings", "Edit");

                // The two literals are joined with no space, so the expected text reads
                // 'system.Please' at the join. Keep that exact shape if the server message is ever
                // reworded.
                string validation = "Current password settings are insecure and may compromise security of the system."
                    + "Please set minimum password characters to be 8 or more, and select the option to require either Upper/Lower case characters ,a Symbol or Number in the password";

                //Checking global validation is present on 'Edit Portal Settings' dialog
                FrameworkUnitTestAssertion.Assert(gridDialog.PropertyGrid.HasGlobalValidation(validation, 10), "Fail: 'Edit Portal Settings' property grid dialog does not has expected global validation.");

                //Checking 'SAVE' button present on the 'Edit Portal Settings' dialog
                string buttonText = "SAVE";
                // The button text is checked in capitals, with up to ten seconds for the dialog's
                // buttons to render.
                FrameworkUnitTestAssertion.Assert(gridDialog.HasButtonWithText(buttonText, 10), $"Fail: On 'Edit Portal Settings' property grid dialog not getting button with text as '{buttonText}'.");
            });
        }

        /// <summary>
        /// Checks required and format validations on the email and password fields of the 'Add
        /// Account' dialog.
        /// </summary>
        [Test]
        public void PropertyValidationOnPropertyGrid()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The folder and page are opened by name strings rather than IDs.
                HomePage page = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                // Waits up to ten seconds for the spinner, longer than most tests here, before
                // reading the action bar.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // clicking on 'Create Account' action
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // The action bar is waited on before its primary action is clicked; clicking
                // earlier could miss the button.
                FrameworkUnitTestAssertion.Assert(portalActionBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded");
                // 'Create Account' is a primary action, so no context menu is involved.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Account");
                // The spinner wait lets the dialog finish loading before it is wrapped.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //Checking property grid dialog open with name 'Add Account'
                PropertyGridDialog addAccountPgDialog = new PropertyGridDialog(page, "Add Account", true, true);

                //Checking email property validation
                StringEditor emailEditor = addAccountPgDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("[Required Information,Email]");
                // The required message is already present when the dialog opens, before anything
                // is typed.
                FrameworkUnitTestAssertion.Assert(emailEditor.Validation.HasValidationWithMessage("Email is Required Field"), "Fail: Email field doesn't not has expected validation on 'Add Account' property grid dialog .");
                // 'wave' has no '@', so the format rule fires instead of the required rule.
                emailEditor.Text = "wave";
                // After that input, the format message must be present.
                FrameworkUnitTestAssertion.Assert(emailEditor.Validation.HasValidationWithMessage("Email is not valid!"), "Fail: After entering incorrect email, email field doesn't not has expected validation on 'Add Account' property grid dialog .");
                // The required message must be gone at the same time, which shows the two rules
                // are reported separately: required clears on any text, while the format rule
                // keeps its own message.
                FrameworkUnitTestAssertion.Assert(!emailEditor.Validation.HasValidationWithMessage("Email is Required Field"), "Fail: After entering value, email field doesn't not has expected validation on 'Add Account' property grid dialog .");
                // Typing this text leads to a state with no validation left on the field; the wait
                // allows up to five seconds for the messages to clear.
                emailEditor.Text = "@sample.example"; //Entering the valid email
                FrameworkUnitTestAssertion.Assert(emailEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering correct email, email field still has validation on 'Add Account' property grid dialog .");

                //Checking password property validation
                PasswordTextModeEditor passwordTextMode = addAccountPgDialog.PropertyGrid.GetEditorByDataPath<PasswordTextModeEditor>("[Required Information,Password]");
                // The password field shows its required message on open, just like email.
                FrameworkUnitTestAssertion.Assert(passwordTextMode.Validation.HasValidationWithMessage("Password is Required Field"), "Fail: Password field doesn't not has expected validation on 'Add Account' property grid dialog .");
                // Any text clears the password rule; no format check is exercised here.
                passwordTextMode.Text = "tech"; //Entering valid password
                // Waits up to five seconds for every message on the password editor to disappear.
                FrameworkUnitTestAssertion.Assert(passwordTextMode.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering text, password field still has validation on 'Add Account' property grid dialog .");

            });
        }
        /// <summary>
        /// Walks the 'Update Properties' dialog through fatal and warning validations, the blocking
        /// validation dialog on submit, a phone selection that reloads the dialog, and a final
        /// submit that creates an entity. That entity is then deleted.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Navigates by the FolderID string that Init guarantees.
                HomePage page = new HomePage(driver, "UPDATE_PROPERTY_GRID_FOLDER", "Folder View");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The same component ID is used by every test that opens this folder view.
                ReportViewerPart reportPart = page.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Grid mode is needed because the final check reads a grid column.
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must report loaded before the grid view is queried.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "Folder view page with report viewer not loaded.");
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // clicking on 'UPDATE PROPERTIES' action
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // 'UPDATE PROPERTIES' is a primary action on this folder.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "UPDATE PROPERTIES");

                //Checking property grid dialog open with name 'Update Properties'
                PropertyGridDialog updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);
                // Set before any editor lookup on this dialog.
                updatePropertiesDialog.IsColumnPropertyEditorDialog = true;

                //Submitting empty value and checking required validation on OK button click
                updatePropertiesDialog.SubmitValueOnPropertyGrid();
                // Submitting with required fields empty keeps the grid open and raises this
                // separate validation dialog instead.
                ValidationDialog validationDialog = new ValidationDialog(page);
                // The dialog must be shown before its message is read.
                FrameworkUnitTestAssertion.Assert(validationDialog.IsDisplayed(), "Fail: Required validation dialog does not display when required field text box is kept empty and clicking on the OK button.");
                // The message is compared as one exact string: the operating-system rule first, a
                // CRLF, then the name rule. A change in order or line ending fails the test.
                FrameworkUnitTestAssertion.Assert(validationDialog.GetMessage() == "Value can not be empty\r\nName is Required", $"Fail: Validation message does not matched. Expected is 'Value can not be empty\r\nName is Required' and actual is '{validationDialog.GetMessage()}'.");
                // Dismisses the validation dialog so the property grid underneath can be used
                // again.
                validationDialog.ClickYes();

                // checking validation of 'Entity Name' property of 'Update Properties' dialog
                StringEditor editor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Data", "EntityName" });
                // Each field is hovered before its validations are read; every validation check in
                // this test follows that pattern.
                editor.HoverOnEditor();
                // HasValidations gets up to ten seconds to find any validation at all before the
                // message text is checked.
                FrameworkUnitTestAssertion.Assert(editor.Validation.HasValidations(10), "Fail: No fatal validation appears on the 'Entity Name' property.");
                // The fatal message for an empty name is the second line of the dialog message
                // checked above.
                FrameworkUnitTestAssertion.Assert(editor.Validation.HasValidationWithMessage("Name is Required"), "Fail: Fatal validation with message does not appear on the 'Entity Name' property.");
                // This name is also what the final grid check and the finally-block delete look
                // for, so the three strings must match.
                editor.Text = "Test Validation Entity";
                // Any non-empty name clears the required rule within five seconds.
                FrameworkUnitTestAssertion.Assert(editor.Validation.WaitUntilAllValidationsGone(5), "Fail: Fatal validation still appears on the 'Entity Name' property even after setting its value.");

                //Trying again with whitespace value on 'Operating System' Property of 'Settings' category, and checking with backspace
                StringEditor osEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "OperatingSystem" });
                // The operating-system field is hovered before its validations are read.
                osEditor.HoverOnEditor();
                // Ten seconds are allowed for the operating-system field's validation to show.
                FrameworkUnitTestAssertion.Assert(osEditor.Validation.HasValidations(10), "Fail: No fatal validation appears on the 'Opertaing System' property.");
                // Its message is the first line of the dialog message checked earlier.
                FrameworkUnitTestAssertion.Assert(osEditor.Validation.HasValidationWithMessage("Value can not be empty"), "Fail: Fatal validation with message does not appear on the 'Opertaing System' property.");
                // Setting any text should clear the empty-value rule.
                osEditor.Text = "Symbiosis";
                // Waits up to five seconds for that rule's message to go.
                FrameworkUnitTestAssertion.Assert(osEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Fatal validation still appears on the 'Opertaing System' property even after setting its value.");
                // Ctrl+A selects all text in the field, so the next key removes everything typed.
                osEditor.SendKey(Keys.Control + "a");
                // Clearing by keystrokes instead of Clear shows that the rule also fires after
                // keyboard edits, not only on load.
                osEditor.SendKey(Keys.Delete);
                // The empty-value message must return once the field is blank again.
                FrameworkUnitTestAssertion.Assert(osEditor.Validation.HasValidationWithMessage("Value can not be empty"), "Fail: Fatal validation with message does not appear on the 'Opertaing System' property after clearing the value.");
                // A two-letter value is enough; the rule only rejects empty input.
                osEditor.Text = "SS";
                // Every validation on the field must be gone again after the short value.
                FrameworkUnitTestAssertion.Assert(osEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Fatal validation still appears on the 'Oerating System' property even after setting its value.");

                //Submitting again and checking for the validation
                osEditor.Clear();
                // The operating-system field was just cleared, so this submit must raise the
                // validation dialog a second time.
                updatePropertiesDialog.SubmitValueOnPropertyGrid();
                // A new ValidationDialog object is built for the newly shown dialog instead of
                // reusing the one from the first submit.
                validationDialog = new ValidationDialog(page);
                // The dialog must appear for the cleared required field.
                FrameworkUnitTestAssertion.Assert(validationDialog.IsDisplayed(), "Fail: Required validation dialog does not display when clearing the required field value and hitting OK button.");
                // Dismissing it returns to the grid with the operating-system field still empty.
                validationDialog.ClickYes();
                // Confirms the dialog went away, so the following hover isn't blocked by it.
                FrameworkUnitTestAssertion.Assert(validationDialog.IsDialogClosed(), "Fail: Required validation dialog does not get closed after clicking on the OK button.");

                // Checking warning validation of 'Phones' property of 'Settings' category
                RadioListEditor phones = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "[Settings]", "Phones" });
                // Phones carries a warning rather than a fatal validation. It did not appear in
                // the dialog message above, which the exact comparison limited to the two fatal
                // lines.
                phones.HoverOnEditor();
                // HasWarningValidations checks only the warning kind, separate from the fatal
                // checks used above.
                FrameworkUnitTestAssertion.Assert(phones.Validation.HasWarningValidations(), "Fail: No warning validation appears on the 'Phones' property.");

                // Resolving all the validation and checking creation of entity on the parent folder via "Update Properties" custom action
                phones.SelectOption("Huawei P20 lite");
                // Selecting a phone reloads the dialog, so the test waits for its spinner before
                // touching it again.
                updatePropertiesDialog.WaitUntilSpinnerGone();
                // Editor objects from before the reload belong to the old grid, so the dialog is
                // wrapped again and every editor is fetched anew.
                updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);
                // The new dialog object needs the flag set again before editors are read from it.
                updatePropertiesDialog.IsColumnPropertyEditorDialog = true;
                // The name editor is re-fetched so its validation state is read from the reloaded
                // grid.
                editor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Data", "EntityName" });
                // The operating-system field was left empty before the reload. Its check below
                // passes only if the phone selection filled it, the same fill
                // UpdateMultiplePropertiesOfPropertyGrid asserts for this field.
                osEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "OperatingSystem" });
                // The phones editor is fetched again so its warning can be re-checked after the
                // selection.
                phones = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "[Settings]", "Phones" });

                //Checking no fatal and warning validation
                FrameworkUnitTestAssertion.Assert(editor.Validation.WaitUntilAllValidationsGone(5), "Fail: Fatal validation still appears on the 'Entity Name' property even after setting its value.");
                // The operating-system field must now be free of validation, which depends on the
                // phone selection having filled it.
                FrameworkUnitTestAssertion.Assert(osEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Fatal validation still appears on the 'Operating System' property even after setting its value.");
                // Choosing an option is what clears the Phones warning.
                FrameworkUnitTestAssertion.Assert(phones.Validation.WaitUntilAllValidationsGone(5), "Fail: Warning validation still appears on the 'Phone' property even after setting its value.");
                // The try/finally guarantees the delete runs whatever happens during submit and
                // the grid check.
                try
                {
                    // creating the entity
                    updatePropertiesDialog.SubmitValueOnPropertyGrid();
                    // With every validation resolved, the submit must close the dialog rather than
                    // raise the validation dialog.
                    FrameworkUnitTestAssertion.Assert(updatePropertiesDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Update Properties' property grid dialog does not closed even after resolving all the validation.");
                    // The part is fetched again so the column check reads the refreshed grid.
                    reportPart = page.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is set again on the new object before the column is read.
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Compares the 'Entity Name' column, from index 0, against the one expected
                    // name set earlier.
                    reportPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, new[] { "Test Validation Entity" }, "Fail: Entity is not created on 'Update Properties' folder via 'UPDATE PROPERTIES' custom action.");
                }
                finally
                {
                    //Deleting the created entity to keep the system consistent
                    ORM<UpdateProperty> updateProperty = new ORM<UpdateProperty>();
                    // The name is fixed rather than unique, so this delete also removes any
                    // same-named row left by an earlier run.
                    updateProperty.Delete(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, "Test Validation Entity") });
                }
            });
        }

        /// <summary>
        /// Opens a nested 'Add Servers' dialog from a link-array editor and checks field
        /// validations that depend on each other, then closes it without saving.
        /// </summary>
        [Test]
        public void PropertyValidationOnSubPropertyGrid()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The shared helper opens the directory settings dialog and returns it.
                PropertyGridDialog propertyGridDialog = SearchOnPropertyGridWebTest.ExecuteActionForSetting(driver, "Active Directory Settings", "Edit Entity", "Edit Active Directory/LDAP Settings");

                // Checking validation on sub property grid
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                // The link-array editor is found by its visible label rather than by a data path.
                LinkArrayEditor linkArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Servers");
                // Add opens the sub property grid for a new server entry.
                linkArrayEditor.Add();
                // The outer dialog, not the page, is passed as the parent, so the nested dialog is
                // looked up under it.
                PropertyGridDialog subPropertyGridDialog = new PropertyGridDialog(propertyGridDialog, "Add Servers", true, true);

                // The path is written in the single-string '[Category,Property]' form; other tests
                // pass a string array, and both reach GetEditorByDataPath.
                StringEditor domainNameEditor = subPropertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("[Server Settings,DomainName]");
                // Both editors are fetched before any typing so their starting validations can be
                // checked together.
                StringEditor domainPrefixEditor = subPropertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("[Server Settings,DomainLoginPrefix]");
                // The domain-name field must show its required message on open.
                FrameworkUnitTestAssertion.Assert(domainNameEditor.Validation.HasValidationWithMessage("Domain Name is required"), "Fail: 'Domain Name' field doesn't not has expected validation on 'Add Servers' property grid dialog .");
                // The prefix field shows its own message while the domain name is still empty.
                FrameworkUnitTestAssertion.Assert(domainPrefixEditor.Validation.HasValidationWithMessage("You must specify a Domain Login Prefix"), "Fail: 'Domain Login Prefix' field doesn't not has expected validation on 'Add Servers' property grid dialog .");
                // Only the domain-name field is filled.
                domainNameEditor.Text = "wave";
                // The domain-name field's own validation must clear.
                FrameworkUnitTestAssertion.Assert(domainNameEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering text, 'Domain Name' field still has validation on 'Add Servers' property grid dialog .");
                // The prefix validation must also clear even though the prefix stays empty, so its
                // rule depends on the domain name.
                FrameworkUnitTestAssertion.Assert(domainPrefixEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering text into 'Domain Name' field, 'Domain Login Prefix' field still has validation on 'Add Servers' property grid dialog .");

                // The elevated-user fields are fetched after the domain checks; they carry their
                // own required rules.
                StringEditor elevateUserNameEditor = subPropertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("[Server Settings,ElevatedUserName]");
                // The password field uses the password-mode editor type, found by its data path.
                PasswordTextModeEditor elevateUserPasswordEditor = subPropertyGridDialog.PropertyGrid.GetEditorByDataPath<PasswordTextModeEditor>("[Server Settings,ElevatedUserPassword]");
                // Both fields show a required message before input.
                FrameworkUnitTestAssertion.Assert(elevateUserNameEditor.Validation.HasValidationWithMessage("Elevated User Name is required"), "Fail: 'Elevated User Name' field doesn't not has expected validation on 'Add Servers' property grid dialog .");
                // The password field's required message is checked separately.
                FrameworkUnitTestAssertion.Assert(elevateUserPasswordEditor.Validation.HasValidationWithMessage("Elevated User Password is required"), "Fail: 'Elevated User Password' field doesn't not has expected validation on 'Add Servers' property grid dialog .");
                // Each field is given plain text; no format rule is exercised.
                elevateUserNameEditor.Text = "info";
                // The password field takes plain text the same way.
                elevateUserPasswordEditor.Text = "tech";
                // Both fields must be free of validation within five seconds.
                FrameworkUnitTestAssertion.Assert(elevateUserNameEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering text, 'Elevated User Name' field still has validation on 'Add Servers' property grid dialog .");
                // The password field's messages must clear too.
                FrameworkUnitTestAssertion.Assert(elevateUserPasswordEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering text, 'Elevated User Password' field still has validation on 'Add Servers' property grid dialog .");
                // Closing with the cross discards the entry, so there is nothing to clean up
                // afterwards.
                subPropertyGridDialog.Close();
                // Confirms the nested dialog really closed rather than staying open under the
                // outer one.
                FrameworkUnitTestAssertion.Assert(subPropertyGridDialog.IsDialogClosed(), "Fail: 'Add Servers' property grid  dialog doesn't get closed after clicking on its cross icon.");
            });
        }

        /// <summary>
        /// Opens the impersonation dialog from the account menu and checks the single-category
        /// header, email validations, required dates, and a toggle that hides both date editors.
        /// </summary>
        [Test]
        public void RefreshingNodeOnPropertyGridValueChange()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // redirecting to the page having property grids
                HomePage page = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                // A sixty-second wait object is created for CheckNotification, which takes both
                // the wait and the driver.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Handles any notification on the page before the account menu is used.
                WebElementHelper.CheckNotification(waitableDriver, driver);

                // clicking on 'My Account' action and clicking on 'Account Impersonation' sub action
                page.TopBar.Header.ClickOnAccountIcon();
                // The account menu is a separate page model built from the driver after the
                // account icon is clicked.
                PortalActionsMenu portalActionsMenu = new PortalActionsMenu(driver);
                // Waits up to five seconds for the impersonation entry.
                FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Account Impersonation", 5), "Fail : 'Account Impersonation' action not found on the action menu of 'My Account' icon.");
                // Opens the 'Add Account Impersonation' dialog.
                portalActionsMenu.ClickOnAction("Account Impersonation");

                // The dialog is wrapped by its title once it has opened.
                PropertyGridDialog createAccountPg = new PropertyGridDialog(page, "Add Account Impersonation", true, true);
                // Set before any editor lookup.
                createAccountPg.IsColumnPropertyEditorDialog = true;

                //Checking 'Impersonation Information' category is not visible
                FrameworkUnitTestAssertion.Assert(!createAccountPg.PropertyGrid.HasEditorByPath("[Impersonation Information]"), "Fail: 'Impersonation Information' category is displayed on the 'Add Account Impersonation' property grid dialog, when the whole property grid panel has only one category.");
                // The array editor is found by its visible label.
                LinkArrayEditor allowedImpersonationArrayEditor = createAccountPg.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Allowed Impersonations");
                // Add opens a second dialog for one allowed-impersonation entry.
                allowedImpersonationArrayEditor.Add();

                // This dialog is wrapped with the page as parent, unlike the nested dialog in
                // PropertyValidationOnSubPropertyGrid, which uses the outer dialog.
                PropertyGridDialog altaForm = new PropertyGridDialog(page, "Add Allowed Impersonations", true, true);


                // Checking 'Impersonation From Account' field doesn't has validation and hold correct value.
                StringEditor impersonationFromUserTextEditor = altaForm.PropertyGrid.GetEditorByDataPath<StringEditor>("[Account Impersonation,AllowedImpresionatonFromAccountEmail]");
                // The account field shows its required message before input.
                FrameworkUnitTestAssertion.Assert(impersonationFromUserTextEditor.Validation.HasValidationWithMessage("Account is Required"), "Fail: 'Impersonation From Account' field doesn't not has expected validation on 'Add Allowed Impersonations' property grid dialog .");
                // An address that belongs to no known user gives a message that repeats the typed
                // address.
                impersonationFromUserTextEditor.Text = "tester@sample.example";
                // The rejection message must quote the rejected address.
                FrameworkUnitTestAssertion.Assert(impersonationFromUserTextEditor.Validation.HasValidationWithMessage("tester@sample.example is not a valid user's email address. Please enter the email address of a valid user."), "Fail: After entering incorrect email, Impersonation From Account' field doesn't not has expected validation on 'Add Allowed Impersonations' property grid dialog .");
                // The rejected value is cleared first, the same clear-then-type order used for the
                // age and grid email editors elsewhere.
                impersonationFromUserTextEditor.Clear();
                // A known user's address is entered next.
                impersonationFromUserTextEditor.Text = "designer@portal.example";
                // With that value all validation on the field must clear within five seconds.
                FrameworkUnitTestAssertion.Assert(impersonationFromUserTextEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering correct email, Impersonation From Account' field still has some validation on 'Add Allowed Impersonations' property grid dialog .");

                // Both date editors are found by label, before any value is set.
                DateAndTimeEditor startDateEditor = altaForm.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Start Date");
                // The end-date editor is fetched next to the start-date one.
                DateAndTimeEditor endDateEditor = altaForm.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("End Date");
                // The start date shows its required message before a value is chosen.
                FrameworkUnitTestAssertion.Assert(startDateEditor.Validation.HasValidationWithMessage("Start Date cannot be empty"), "Fail: 'Start Date' field doesn't not has expected validation on 'Add Allowed Impersonations' property grid dialog .");
                // The end date shows its own required message.
                FrameworkUnitTestAssertion.Assert(endDateEditor.Validation.HasValidationWithMessage("End Date cannot be empty"), "Fail: 'End Date cannot be empty' field doesn't not has expected validation on 'Add Allowed Impersonations' property grid dialog .");

                // Start and end share the hour and differ by three days, so the end falls after
                // the start.
                DateTime startDate = new DateTime(2018, 2, 1, 11, 0, 0);
                // The value is picked through the calendar UI instead of typed, so the picker
                // itself is exercised.
                startDateEditor.SelectDateTimeFromCalendar(startDate, true);
                // Picking a value must clear the start date's required message.
                FrameworkUnitTestAssertion.Assert(startDateEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After selecting a date time value, 'Start Date' field still has validation on 'Add Allowed Impersonations' property grid dialog .");
                // The end value is three days after the start.
                DateTime endDate = new DateTime(2018, 2, 4, 11, 0, 0);
                // The end date is also chosen through the calendar.
                endDateEditor.SelectDateTimeFromCalendar(endDate, true);
                // The end date's required message must clear as well.
                FrameworkUnitTestAssertion.Assert(endDateEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After selecting a date time value, 'End Date' still has validation on 'Add Allowed Impersonations' property grid dialog .");

                // Checking with never expire bool editor
                BoolEditor neverExpireBool = altaForm.PropertyGrid.GetEditorByDataPath<BoolEditor>("[Account Impersonation,NeverExpires]");
                // Setting the toggle to true makes the grid hide both date editors.
                neverExpireBool.Value = true;
                // The toggle triggers a reload, so the spinner wait comes before the visibility
                // checks.
                altaForm.WaitUntilSpinnerGone();
                // Checked without a wait, right after the spinner has gone.
                FrameworkUnitTestAssertion.Assert(!altaForm.PropertyGrid.HasEditorByDataLabel("Start Date"), "Fail: 'Start Date' date time editor is not get hidden after passing value as true to 'Set Impersonation To Never Expire' bool editor.");
                // The end-date editor must be hidden at the same time.
                FrameworkUnitTestAssertion.Assert(!altaForm.PropertyGrid.HasEditorByDataLabel("End Date"), "Fail: 'End Date' date time editor is not get hidden after passing value as true to 'Set Impersonation To Never Expire' bool editor.");
            });
        }

        #endregion

        #region Populate tree on property grid

        [Test]
        public void PopulateNodeOnNotification()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        #endregion

        #region MetadataExchange
        [Test]
        public void MetadataExchangeBinding()
        {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        #endregion

        #region Editors

        /// <summary>
        /// Creates a dummy entity, opens a category in a popup editor, checks an age lower bound,
        /// and checks that an editor shows only once another field has a value.
        /// </summary>
        [Test]
        public void HasPopupEditorForCategory()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the folder that Init guarantees, by its entity ID string.
                HomePage page = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "Unit Tests");
                // Waits up to ten seconds for the portal spinner.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                //Redirecting to the page having the context menu 'All' button

                PortalActionsBar portalActionBar = new PortalActionsBar(page);

                // A second, shorter spinner wait before the folder tree is read.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The folder node must show in the tree, with five seconds allowed.
                FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsNodeVisible("Unit Tests", true, 5), "Folder does not visible after navigating on it directly.");
                //Clicking on 'All' action to open the context menu'
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                // The context menu model is built from the driver after 'All' is clicked.
                ContextMenu contextMenu = new ContextMenu(driver);
                // Waits five seconds for the menu to open.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of designer portal.");

                //Clicking on 'Add' sub action of 'All' action
                contextMenu.HoverOnAction("Add");
                // Here 'Add' is hovered, not clicked as in ChatActionTest, and the hover alone
                // must reveal the sub action.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Add DummyEntity"), "Fail: 'Add DummyEntity' sub action is not displayed after hover on 'Add' sub action of designer portal.");
                // Opens the 'Adds a DummyEntity' dialog.
                contextMenu.ClickOnSubAction("Add DummyEntity");
                // The dialog is wrapped by its title.
                PropertyGridDialog propertyGrid = new PropertyGridDialog(page, "Adds a DummyEntity", true, true);
                // The name editor is found by its label.
                StringEditor name = propertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                // The text is set and then read back.
                name.Text = "TestEntity";
                // MatchTextWithWait allows up to ten seconds for the typed text to show in the
                // editor.
                FrameworkUnitTestAssertion.Assert(name.MatchTextWithWait("TestEntity", 10), "Fail: 'Name' string editor does not has entered text on 'Adds a DummyEntity' property grid dialog, expected text as 'TestEntity' but getting '" + name.Text + "'.");
                // Edit opens the named category in its own popup dialog and returns it, so the
                // following lookups use that dialog's grid.
                PropertyGridDialog childDummyEntityInDialog = propertyGrid.PropertyGrid.Edit("ChildDummy Entity In Dialog");
                // This name editor belongs to the popup, not the outer dialog.
                StringEditor nameEditor = childDummyEntityInDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                // Fills the popup's own name field.
                nameEditor.Text = "TestChild";
                // The age editor is a digits editor, found by label.
                DigitsEditor age = childDummyEntityInDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                // Ten is below the bound of twenty, so the age rule must fire.
                age.Text = "10";
                // The expected message is compared exactly as written.
                FrameworkUnitTestAssertion.Assert(age.Validation.HasValidationWithMessage("Age cannot be less then 20"), "Fail: 'Age' field doesn't not has expected validation when entering incorrect value on 'ChildDummy Entity In Dialog' property grid dialog.");
                // Cleared first so the new number replaces the old one.
                age.Clear();
                // Thirty is above the bound, so the rule must clear.
                age.Text = "30";
                // Waits up to five seconds for that.
                FrameworkUnitTestAssertion.Assert(age.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering correct value under 'Age' field, validation is still displayed on it on 'ChildDummy Entity In Dialog' property grid dialog.");
                // With Occupation still empty the Percent editor must not exist yet; this check
                // doesn't wait.
                FrameworkUnitTestAssertion.Assert(!childDummyEntityInDialog.PropertyGrid.HasEditorByPath("[ChildDummy Entity In Dialog,Record,Percent]"), "Fail: 'Percent' editor is displayed on 'ChildDummy Entity In Dialog' property grid dialog, even when 'Occupation' field is empty.");

                // The occupation editor is found by its label in the popup.
                StringEditor occupationEditor = childDummyEntityInDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Occupation");
                // Any occupation value makes the grid add the Percent editor.
                occupationEditor.Text = "Student";
                // This time the check waits up to five seconds, because the editor appears only
                // after the grid reacts.
                FrameworkUnitTestAssertion.Assert(childDummyEntityInDialog.PropertyGrid.HasEditorByPathWithWait("[ChildDummy Entity In Dialog,Record,Percent]", 5), "Fail: 'Percent' editor is not displayed on 'ChildDummy Entity In Dialog' property grid dialog, even when 'Occupation' field has value as 'Student'.");
            });
        }

        #endregion

        #region Variouse controls test based on property grid

        /// <summary>
        /// Drives a form with two property grid controls through visibility and enable rules, a
        /// submit validation, data mapped to the next form, a context-provider grid, and a grid fed
        /// by a radio list.
        /// </summary>
        [Test]
        public void PropertyGridControlTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The flow is opened by its ID on a run-flow page, not a folder page.
                RunFlowPage page = new RunFlowPage(driver, "6ea4c46d-2fa7-11e5-8907-902b34b80ee3");
                // Every control is fetched by its component ID up front; the IDs must match the
                // form's controls.
                SilverPropertyGrid accountTypePGControl = page.GetComponentByID<SilverPropertyGrid>("6de24e48-e468-4076-9eb0-02fac6d03a2d");
                // The second grid starts disabled, the first starts hidden.
                SilverPropertyGrid accounFolderAccessRightPGControl = page.GetComponentByID<SilverPropertyGrid>("b8f09da8-650a-40aa-9cba-46048f75ae53");
                // The combo sets the account type for the first form.
                SilverCombo accountTypeCombo = page.GetComponentByID<SilverCombo>("a22b54e6-2f6f-41db-8054-d176b9d3bb1e");
                // The text box drives both rules.
                SilverTextBox emailAddressText = page.GetComponentByID<SilverTextBox>("d56a7702-80f0-4e8c-bdd0-6750dc5c1cf7");
                // The submit button sends the first form.
                SilverButton submitButton = page.GetComponentByID<SilverButton>("7926e697-2593-4432-b3b2-7612c8fe2f94");
                // The same account-type string is used later to pick the radio option, so both
                // controls must offer this text.
                string executiveAccount = "ADMINISTRATOR ACCOUNT";
                // The account type is chosen before any rule is checked.
                accountTypeCombo.SelectItem(executiveAccount);

                //Checking the visibility behavior of property grid on form on form load
                FrameworkUnitTestAssertion.Assert(!accountTypePGControl.IsVisible(), "Fail: accountTypePropertyGrid is visible on form load after passing value as false to its 'Initially Visible' property.");
                // On load the second grid must be disabled.
                FrameworkUnitTestAssertion.Assert(accounFolderAccessRightPGControl.IsDisabled(), "Fail: accountFolderAccessRightPropertyGrid is enable on form load after passing value as false to its 'Initially Enable' property.");
                // 'admin' is the value the rules accept.
                emailAddressText.Text = "admin";

                // Checking the visibility rule behavior on typing the right (admin) and wrong (adm) value
                FrameworkUnitTestAssertion.Assert(accountTypePGControl.IsVisibleWithWait(), "Fail: accountTypePropertyGrid is not visible via visibility rule after passing correct value to the textbox.");
                // The second grid must become enabled.
                FrameworkUnitTestAssertion.Assert(accounFolderAccessRightPGControl.IsEnabledWithWait(), "Fail: accountFolderAccessRightPropertyGrid is not enable via visibility rule after passing correct value to the textbox.");
                // 'adm' is not accepted, so both effects must undo.
                emailAddressText.Text = "adm";
                // The first grid must hide again.
                FrameworkUnitTestAssertion.Assert(accountTypePGControl.IsHiddenWithWait(), "Fail: accountTypePropertyGrid is not get hidden via visibility rule after passing incorrect value to the textbox.");
                // The second grid must be disabled again.
                FrameworkUnitTestAssertion.Assert(accounFolderAccessRightPGControl.IsDisabledWithWait(), "Fail: accountFolderAccessRightPropertyGrid is not get disable via visibility rule after passing incorrect value to the textbox.");

                // Checking the submit validation
                emailAddressText.Text = "admin";
                // The text box now holds the accepted value, but the grid's own email field is not
                // valid yet, so this submit is expected to fail.
                submitButton.Click();
                // The failure shows as a validation message on the first grid.
                FrameworkUnitTestAssertion.Assert(accountTypePGControl.HasValidationWithMessage("Validation Rule Broken"), "Fail: Not getting expected validation on accountTypePropertyGrid when summiting the form.");

                //Entering correct email id, submitting the form and checking the mapped values on the next form
                StringEditor emailEditor = accountTypePGControl.PropertyGrid.GetEditorByDataLabel<StringEditor>("EmailAddress");
                // The field is cleared before the valid address is typed.
                emailEditor.Clear();
                // The address typed here is the one every later check on the next form expects.
                emailEditor.Text = "admin@portal.example";
                // The second submit must pass and move the flow on.
                submitButton.Click();
                // Waits for the form submit before reading controls on the next form.
                page.WaitForFormSubmit();

                // Checking the getting value of types step
                SilverLabel emailAddress = page.GetComponentByID<SilverLabel>("907ca9e9-b56e-434e-9577-6fe053693f00");
                // The label controls on the next form are fetched by ID.
                SilverLabel mappedEntityName = page.GetComponentByID<SilverLabel>("17c9e284-7e5c-409f-ad47-38aaf88841c4");
                // The label must be loaded before its text is polled.
                FrameworkUnitTestAssertion.Assert(mappedEntityName.IsLoaded, "Fail: mappedEntityName label is not loaded on the form.");
                // The expected text is not typed anywhere in this test, so it must come from the
                // data the first form's grid held.
                mappedEntityName.AssertUntilTextMatch("Tester", "Fail: 'Entity Name' label does not gets value from property grid of first form via data mapping.");
                // The email label must show the address typed into the first form's grid.
                emailAddress.AssertUntilTextMatch("admin@portal.example", "Fail: 'Email Address' label does not gets value from property grid of first form via data mapping.");

                // Checking the getting value of context provider step
                SilverPropertyGrid accountPgControl = page.GetComponentByID<SilverPropertyGrid>("9b2fd5d7-827d-47bb-baaf-0a0db573b181");
                // The context-provider grid's email editor is read from its own PropertyGrid.
                emailEditor = accountPgControl.PropertyGrid.GetEditorByDataLabel<StringEditor>("EmailAddress");
                // Up to ten seconds are allowed for the mapped address to arrive.
                FrameworkUnitTestAssertion.Assert(emailEditor.MatchTextWithWait("admin@portal.example", 10),
                    $"Fail: 'EmailAddress' field of contextProviderPropertyGrid does not has correct value via " +
                    $"data mapping from context provider step which gets input from property grid of first form , " +
                    $"expected 'admin@portal.example' but getting '{emailEditor.Text}'");

                //Checking the 'nothing selected' message on the 'Flow data property grid'
                SilverPropertyGrid flowPgControl = page.GetComponentByID<SilverPropertyGrid>("5ad19d04-616d-44f8-89f3-31acc841f89f");
                // Before a radio option is chosen, the data-flow grid has no input and shows its
                // empty message.
                FrameworkUnitTestAssertion.Assert(flowPgControl.IsNothingSelectedMessageDisplayed(), "Fail: 'Nothing Selected' message is not displayed on property grid which takes data via data flow when no data is passed to it.");

                //Selecting the option of radio button list and validating the data of second property grid
                SilverRadioButtonList radioList = page.GetComponentByID<SilverRadioButtonList>("89cd1ce1-aa87-4748-a5a2-271d385236d5");
                // Selecting the account type feeds that record into the data-flow grid.
                radioList.SelectedItem = executiveAccount;
                // The grid's name editor is read from the 'Data' category.
                StringEditor flowEditor = flowPgControl.PropertyGrid.GetEditorByDataPath<StringEditor>("[Data,EntityName]");
                // That name must equal the address typed on the first form.
                FrameworkUnitTestAssertion.Assert(flowEditor.MatchTextWithWait("admin@portal.example", 10), $"Fail: 'Name' field of property grid which gets data via data flow does not has correct value, expected 'admin@portal.example' but getting '{flowEditor.Text}'");

                //Checking the same with guest accont now
                radioList.SelectedItem = "GUEST ACCOUNT";
                // Switching options reloads the data-flow grid, so the test waits for its spinner.
                flowPgControl.WaitUntilSpinnerGone();
                // The grid and editor are fetched again after the reload; the old objects belong
                // to the replaced grid.
                flowPgControl = page.GetComponentByID<SilverPropertyGrid>("5ad19d04-616d-44f8-89f3-31acc841f89f");
                // The name editor is read from the reloaded grid.
                flowEditor = flowPgControl.PropertyGrid.GetEditorByDataPath<StringEditor>("[Data,EntityName]");
                // The guest record's name must replace the earlier value.
                FrameworkUnitTestAssertion.Assert(flowEditor.MatchTextWithWait("GUEST", 10), $"Fail: 'Name' field of property grid which gets data via data flow does not updated, expected 'GUEST' but getting '{flowEditor.Text}'");
            });
        }

        #endregion

        #region Checking all notification on property grid
        /// <summary>
        /// Opens the JSON-schema template dialog and checks that a toggle swaps the paste area for
        /// a file upload editor.
        /// </summary>
        [Test]
        public void CheckNotificationOnPropertyGrid()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Redirecting to the page having the context menu 'All' button
                HomePage page = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "Unit Tests");
                // Waits up to ten seconds for the spinner.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Click on Create DataType/Integration
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // ClickOnAction takes the category, the parent 'All' action and the child action
                // in one call, instead of clicking the menu levels separately.
                portalActionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");

                // Fill out category and template field
                CreateEntityDialog createEntityDialog = CreateEntityDialogExtentions.GetCreateEntityDialog(page, "Create DataTypes/Integration");

                // The category is selected before the template, since the template choice comes
                // after it.
                createEntityDialog.SelectCategory("XML/JSON/CSV");
                // Choosing the template opens its property grid dialog.
                createEntityDialog.SelectTemplate("Create Types from Json Schema");
                // The spinner wait comes before the dialog is wrapped.
                page.WaitUntilSpinnerGone();

                // The dialog title is the template name.
                PropertyGridDialog createJsonSchemaTemplate = new PropertyGridDialog(page, "Create Types from Json Schema", true, true);

                // Checking text area up load JsonSchema data visible 
                FrameworkUnitTestAssertion.Assert(createJsonSchemaTemplate.PropertyGrid.HasEditorByPathWithWait("[Json Information,JsonCode]", 5), "Fail: On load, text area to paste Json schema is not present on 'Create Types from Json Schema' property grid dialog.");

                // The toggle is found by its data path.
                BoolEditor useJsonSchemaFile = createJsonSchemaTemplate.PropertyGrid.GetEditorByDataPath<BoolEditor>("[Json Information,UseJsonFile]");
                // Setting it true makes the grid swap editors.
                useJsonSchemaFile.Value = true;

                // checking file uploader show and text area hide when user checking on Use Json file checkbox
                FrameworkUnitTestAssertion.Assert(createJsonSchemaTemplate.PropertyGrid.HasEditorByDataLabelWithWait("Json Schema (Upload your file here)", 5, true), "Fail: File Upload to upload Json schema file is not displayed on 'Create Types from Json Schema' property grid dialog, after passing value as true to 'Use Json Schema File' bool editor.");
                // This check doesn't wait; the upload editor awaited just above shows the swap has
                // already happened.
                FrameworkUnitTestAssertion.Assert(!createJsonSchemaTemplate.PropertyGrid.HasEditorByPath("[Json Information,JsonCode]"), "Fail: Text area to paste Json schema is still displayed on 'Create Types from Json Schema' property grid dialog, after passing value as true to 'Use Json Schema File' bool editor.");

            });
        }
        #endregion

        #region Tabbing test on property grid

        /// <summary>
        /// Tabs through a form and checks focus moves checkbox, text box, grid search box, first
        /// editor, rich-text iframe, then the third editor.
        /// </summary>
        [Test]
        public void TestTabbingOnPropertyGridOnForm()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // redirecting to the page having property grid
                RunFlowPage page = new RunFlowPage(driver, "f1b3479c-3c86-11e7-9bf3-902b34b3f4ae");
                // Waits for the spinner with the default timeout.
                page.WaitForPortalSpinner();

                // Getting all the components and asserting whether they are loaded or not
                SilverCheckBox checkBoxControl = page.GetComponentByID<SilverCheckBox>("377d0529-c3aa-46cf-931d-63da48ae7811");   //Checkbox
                // The text box follows the checkbox in tab order.
                SilverTextBox textBoxControl = page.GetComponentByID<SilverTextBox>("d005b100-27b9-400b-a9a4-68cdafcfeaf0");      // Textbox
                // The property grid control is fetched by its component ID.
                SilverPropertyGrid propertyGridControl = page.GetComponentByID<SilverPropertyGrid>("b932e0ca-444f-4153-befe-baa1549c815b"); // Property grid
                // All three controls and the search box must be loaded before any focus check.
                FrameworkUnitTestAssertion.Assert(checkBoxControl.IsLoaded, "Fail: checkBox control is not loaded on the form.");
                // The grid control must be loaded too.
                FrameworkUnitTestAssertion.Assert(propertyGridControl.IsLoaded, "Fail: propertyGrid control is not loaded on the form.");
                // The text box must be loaded too.
                FrameworkUnitTestAssertion.Assert(textBoxControl.IsLoaded, "Fail: TextBox control is not loaded on the form having property grid.");
                // The search box gets up to ten seconds to display.
                FrameworkUnitTestAssertion.Assert(propertyGridControl.PropertyGrid.Search.IsDisplayed(10), "Fail: Search box is not displayed on property grid.");

                // Checking the default focus is on checkbox control or not
                FrameworkUnitTestAssertion.Assert(checkBoxControl.IsActiveWithWait(), "Fail: CheckBox control does not has default focus.");
                // Tabout sends Tab from the checkbox.
                checkBoxControl.Tabout();

                // checkout from checkbox control and verify that due control has focus or not if not getting the result 
                FrameworkUnitTestAssertion.Assert(textBoxControl.IsActiveWithWait(), "Fail: After tabbing out from CheckBox control, Textbox control does not gets focus.");

                // tabbing out from textbox control and verify the property grid has search box is having focus or not if not getting the result
                textBoxControl.Tabout();
                // Focus moves into the grid at its search box, not its first editor; up to ten
                // seconds are allowed.
                FrameworkUnitTestAssertion.Assert(propertyGridControl.PropertyGrid.Search.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: After tabbing out from textbox control, property grid's search box does not get focus.");

                // hitting the 'TAB' on the search text box and verify that first editor has focus or not if not then getting the result
                propertyGridControl.PropertyGrid.Search.Text = Keys.Tab;
                // Writing Keys.Tab through the search box's Text setter sends the Tab key from
                // that field.
                StringEditor propertyGridFirstControlEditor = propertyGridControl.PropertyGrid.GetEditorByDataPath<StringEditor>("[Data,EntityName]");
                // The first editor, the name field, must take focus.
                FrameworkUnitTestAssertion.Assert(propertyGridFirstControlEditor.IsActiveWithWait(), "Fail: After tabbing out from property grid's search box, property grid's first editor i.e. 'Name' field here does not get focus.");

                // hitting TAB on name text field editor and checks the the Description rich text editor has focus  or not if not then getting the result
                propertyGridFirstControlEditor.Text = Keys.Tab;
                // The description is a rich-text editor inside an iframe. It is found by CSS under
                // the section whose id equals the grid's component ID, so that ID and the selector
                // must change together.
                IWebElement description = WebTestsHelper.GetWaitableDriver(driver, 60).GetElementByCssSelector("section#b932e0ca-444f-4153-befe-baa1549c815b iframe", false);
                // The iframe must exist before focus is compared.
                FrameworkUnitTestAssertion.AssertNotNull(description, "Fail : 'Description' rich textbox property not found on property grid control.");
                // While focus sits inside an iframe, the parent document reports the iframe
                // element itself as active, so comparing to the iframe is the right check.
                bool hasFocusOnDescription = driver.SwitchTo().ActiveElement().Equals(description);
                // The iframe must have taken focus from the first editor.
                FrameworkUnitTestAssertion.Assert(hasFocusOnDescription, "Fail : 'The second element 'Description' rich textbox on Property Grid does not get focus after tabbing out from first element.");

                // hitting the TAB on the description i.e. second editor of property grid and verify AccountPictureID i.e. third editors has focus  
                WebTestsHelper.PressKey(driver, Keys.Tab);
                // Tab was pressed at driver level, since no editor model wraps the iframe.
                StringEditor thirdEditor = propertyGridControl.PropertyGrid.GetEditorByDataLabel<StringEditor>("AccountPictureID");
                // The third editor is found by its label.
                FrameworkUnitTestAssertion.Assert(thirdEditor.IsActiveWithWait(), "Fail: After tabbing out from 'Description' field, property grid's third editor i.e. 'AccountPictureID' field here does not get focus.");
            });
        }

        /// <summary>
        /// Opens a form designer and checks the tab order through the 'Size and Tabs' properties of
        /// a button.
        /// </summary>
        [Test]
        public void TestTabbingOnPropertyGridOnDialog()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The designer opens for the given entity and form IDs under the account given
                // here.
                FormDesigner designer = new FormDesigner(driver, "5fa47d36-2638-11e6-814b-005056c00008", "721fae99-9135-4692-8b91-27acc883f290", "formId", "admin@portal.example", "<admin-password>");
                // Waits up to ten seconds for the spinner.
                designer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The header name confirms the intended form opened before its nodes are used.
                FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "FormWithPropertyGrid", $"Fail: Correct form designer is not opened, expected name on designer header as 'FormWithPropertyGrid' but getting '{designer.Header.DesignerEntityName}'");

                // clicking on 'Done' node of form designer and checking property grid 'Size and Tabs' category
                designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // The button node is picked by its tree text, type suffix included.
                designer.LeftSideBar.Explorer.NodeTree.Click("Done [Button]");
                // The right sidebar must finish loading before a category is edited.
                designer.RightSideBar.WaitForLoading();
                // Edit opens the category as a dialog and returns it.
                PropertyGridDialog propertyGridDialog = designer.RightSideBar.Properties.Edit("Size and Tabs");

                //  Blanking the value of 'Height' field of 'Size and Tabs' category and tapping out and checking behavior
                DigitsEditor heightEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<DigitsEditor>("[Size and Tabs,RequestedHeight]");
                // Clearing the height must leave focus in the field.
                heightEditor.Clear();
                // Focus must stay on the height field after the clear.
                FrameworkUnitTestAssertion.Assert(heightEditor.IsActiveWithWait(), "Fail: 'Height' property does not get focus, after clearing its value on 'Size and Tabs' property grid dialog.");
                // Tab is written through the height editor's Text setter, sending it from that
                // field.
                heightEditor.Text = Keys.Tab;
                // 'Set Max Size' is found by label.
                BoolEditor maxSize = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Set Max Size");
                // Focus must land on 'Set Max Size'.
                FrameworkUnitTestAssertion.Assert(maxSize.IsActiveWithWait(), "Fail: 'Set Max Size' property does not get focus, after tabbing out from 'Height' property on 'Size and Tabs' property grid dialog.");

                //  tabbing out from 'Set Max Size' editor and checking behavior
                designer.SendKey(Keys.Tab);
                // This editor is found by the data path 'Minimum'; the messages call it 'Set Min
                // Size'.
                BoolEditor minSize = propertyGridDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>("[Size and Tabs,Minimum]");
                // Focus must move to the minimum toggle.
                FrameworkUnitTestAssertion.Assert(minSize.IsActiveWithWait(), "Fail: 'Set Min Size' property does not get focus, after tabbing out from 'Set Max Size' property on 'Size and Tabs' property grid dialog.");

                //tabbing again on the focused editor i.e. 'Set Min Size' & checking behavior 
                designer.SendKey(Keys.Tab);
                // 'Respect Tabbing' follows the minimum toggle in order.
                BoolEditor respectTabbingEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Respect Tabbing");
                // Focus must land on 'Respect Tabbing'.
                FrameworkUnitTestAssertion.Assert(respectTabbingEditor.IsActiveWithWait(), "Fail: 'Respect Tabbing' property does not get focus, after tabbing out from 'Set Max Size' property on 'Size and Tabs' property grid dialog.");

                // again tabbing out to check behavior
                designer.SendKey(Keys.Tab);
                // 'Left' is a digits editor after the toggles.
                DigitsEditor leftEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<DigitsEditor>("[Size and Tabs,Left]");
                // Focus must land on 'Left'.
                FrameworkUnitTestAssertion.Assert(leftEditor.IsActiveWithWait(), "Fail: 'Left' property does not get focus, after tabbing out from 'Respect Tabbing' property on 'Size and Tabs' property grid dialog.");
            });
        }

        /// <summary>
        /// Creates a report entirely by keyboard in the create dialog, checks the empty-name
        /// validation and the Enter handling on OK, then finds the new report in the list and
        /// deletes its registration.
        /// </summary>
        [Test]
        private void TestTabbingAndKeyActionOnPropertyGrid()
        {
            // This runner signs the given account in before the lambda runs; the other arguments
            // go straight to it.
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                // The wait object is shared with every helper call below.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Removing the hyphens from a GUID string leaves 32 hex digits, so the report name
                // is 'R_' plus 32 characters, 34 in all.
                string currentGuid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
                string reportName = "R_" + currentGuid;
                // Set only once the report exists; the finally block passes whatever it holds to
                // the delete.
                string ticketID = string.Empty;
                // The try/finally keeps the registration delete running even when a step fails
                // after creation.
                try
                {
                    // Commands are chained on the handler and only run when Execute is called.
                    FolderTreeCommandHandler folderTreeCommandHandler = new FolderTreeCommandHandler(driver);
                    // Expands the parent folder and clicks the child folder in that order.
                    folderTreeCommandHandler.
                      Expand("Unit Tests").
                      Click("Designer Test Folder").
                      Execute();

                    // click on create report under primary category and checking visiblity of the menu container
                    ClickOnCreateReportPageActionBar(waitableDriver, driver);
                    // ':visible' and ':contains' are jQuery extensions, not CSS, so these
                    // selectors depend on the helpers evaluating them through jQuery on the page.
                    WebElementHelper.AssertIfElementIsPresent(driver, ".menu-container:visible", "Menu container is not shown after clicking on Create Report/Page action");

                    // Clicking the create report action under menu
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, $"a.{"ShowTooltipForAction"} span.Action-text-center:contains('{"Create Report"}')", $"'Create Report' action not found on the menu after clicking on Create Report/Page action.");
                    // The create dialog must show after the action is clicked.
                    WebElementHelper.AssertIfElementIsPresent(driver, $".ui-dialog .ui-dialog-title:contains('{"Create Report"}')", "Create Report dialog not visible after clicking on Create Report action", 60, true);

                    //Clearing the report name first
                    IWebElement textBox = waitableDriver.GetElementByCssSelector($@".ui-dialog [data-node-name='Name'] .field-value .textbox");
                    // One Backspace first; the loop below repeats it until the field is empty.
                    textBox.SendKeys(Keys.Backspace);
                    // Each poll reads the field through jQuery. An empty value returns a non-null
                    // marker that ends the wait; otherwise the field is clicked, one more
                    // Backspace is sent, and null keeps polling. A ten-character default takes
                    // about nine more passes after the first key.
                    object clearStatus = waitableDriver.UntilWithoutTimeout(d =>
                    {
                        // A driver without script support yields null here, and the poll just
                        // returns null.
                        IJavaScriptExecutor js = d as IJavaScriptExecutor;
                        // Script execution is only attempted when the cast succeeded.
                        if (js != null)
                        {
                            // jQuery val() returns the input's current text.
                            String textReport = Convert.ToString(js.ExecuteScript(@"return $("".ui-dialog [data-node-name='Name'] .field-value .textbox"").val()"));
                            // An empty string means every character is gone.
                            if (Convert.ToString(textReport).Equals(""))
                            {
                                // Any non-null value ends the wait; 'Closed' is only a marker.
                                return "Closed";

                            }
                            // The click keeps focus in the field so the next Backspace lands
                            // there.
                            textBox.Click();
                            // One character is removed per poll.
                            WebTestsHelper.PressKey(driver, Keys.Backspace);
                        }
                        // Null tells the wait to try again.
                        return null;
                    });
                    // A null here means the loop never reached the empty branch.
                    FrameworkUnitTestAssertion.AssertNotNull(clearStatus, "Fail : Unable to clear report name textbox value by performing backspace");

                    // Validation error message check
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-node-name='Create New'] .field-value .vi-bl-error", 1,
                        "Validation is not shown on the report name field when it is kept empty");

                    // Ok button focus check
                    CheckFocusAfterTab(waitableDriver, driver, $@".ui-dialog #btnOk", "Unable find Done button on Create Report dialog", "OK button on Create Report dialog is expected to get focus after clicking on Tab when last focus on Report Name textbox");

                    // enter report name & Clicking the ok button
                    WebTestsHelper.PressKey(driver, Keys.Enter);
                    // Pressing Enter while OK has focus with no name must raise the validation
                    // dialog.
                    WebElementHelper.AssertIfElementIsPresent(driver, $".ui-dialog .ui-dialog-title:contains('{"validation break"}'):visible",
                        "Validation dialog is not shown when focus was on OK button and clicking on Enter button when no value was given to the report name textbox", 60, true);
                    // The validation dialog is closed by its own OK button.
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, $@"#btnOKDialog:visible", "Unable to find OK button on validation dialog");
                    // A count of zero confirms it closed.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, $".ui-dialog .ui-dialog-title:contains('{"validation break"}'):visible", 0, "Validation dialog is not closed after clicking on OK button");
                    // The input is located relative to the dialog title through jQuery.
                    IWebElement element = SmokeTestHelper.GetElementUsingJquery(waitableDriver, "$('span.ui-dialog-title').closest('div.ui-dialog').find('input.textbox')");
                    // The input must be found before it is clicked and filled.
                    FrameworkUnitTestAssertion.AssertNotNull(element, "Unable to find 'Input box' for giving input on create report sub window");
                    // Clicked first so the clear and typing land in this field.
                    element.Click();
                    // Any leftover text is removed before the name is typed.
                    element.Clear();
                    // This name is what GetEntityId and the list check search for.
                    element.SendKeys(reportName);
                    // A count of zero shows the empty-name error went away.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-node-name='Create New'] .field-value .vi-bl-error", 0,
                        "Validation is still shown on the report name field even after providing report name");
                    // Tab must again move focus to OK.
                    CheckFocusAfterTab(waitableDriver, driver, $@".ui-dialog #btnOk", "Unable find Done button on Create Report dialog", "OK button on Create Report dialog is expected to get focus after clicking on Tab when last focus on Report Name textbox");
                    // Enter on OK now creates the report.
                    WebTestsHelper.PressKey(driver, Keys.Enter);

                    // wait for the entity to get created
                    WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                    // The report designer opening shows the entity exists.
                    WebElementHelper.AssertIfElementIsPresent(driver, ".designerWindow [id*='report-designer'] [id*='report-designer-text-tab']:visible", "Report Designer not visible after providing report name and clicking on enter button when focus was on OK button", 60, true);
                    // The ID is read from the page so the finally block can delete the
                    // registration.
                    ticketID = GetEntityId(waitableDriver, reportName);

                    //Checking the entity is created
                    WebElementHelper.AssertIfElementIsPresent(driver, $"#propertyGridContainer .category-node:contains('Actions')", "Properties container not loaded", 60, true);
                    // The message text states that no error dialog may appear after the Enter.
                    WebElementHelper.AssertIfElementIsPresent(driver, $".message-dialog:visible", "Error is displayed after clicking enter when OK button was focused on create report dialog", 2, false);
                    // The designer is closed from its header.
                    WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, $@"[id*='ReportDesigner'] .DesignerHeader #CloseDesignerEntityButton:visible", "Unable to find Save link on the designer header");
                    // A count of zero confirms the designer closed.
                    WebElementHelper.CheckLengthOfTheElement(waitableDriver, @".designerWindow [id*='report-designer'] [id*='report-designer-text-tab']:visible", 0, "Report designer is still visible even after clicking on close icon");
                    // Switches to the list page to look for the report.
                    WebElementHelper.ClickOnPage(driver, "List");
                    // Waits for the loading overlay after the page switch.
                    WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                    // The new report must show as a link in the viewer.
                    WebElementHelper.AssertIfElementIsPresent(driver, $".ReportViewerPart .reportViewerData tr td a:contains('{reportName}')", "Unable to find created report on report viewer", 60, true);
                }
                finally
                {
                    //Deleting the type to keep the system conistent
                    ORM<ElementRegistration> ormReg = new ORM<ElementRegistration>();
                    // The registration is deleted by the ID read from the page.
                    ormReg.Delete(ticketID, true);
                }
            }, null, true, null, "admin@portal.example", "<admin-password>");
        }

        #endregion

        /// <summary>
        /// Opens a popup editor from the 'Update Properties' dialog and checks that choosing a
        /// phone rewrites the company field.
        /// </summary>
        [Test]
        public void UpdatePropertyOnPopUpEditor()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Navigates by the FolderID string that Init guarantees.
                HomePage page = new HomePage(driver, "UPDATE_PROPERTY_GRID_FOLDER", "Folder View");
                // Waits up to five seconds for the spinner.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The shared folder-view component ID.
                ReportViewerPart reportPart = page.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Grid mode is set before the load checks.
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must load before the action is clicked.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "Folder view page with report viewer not loaded.");
                // The grid view must report loaded too.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                //clicking on 'UPDATE PROPERTIES' action
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // Opens the 'Update Properties' dialog.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "UPDATE PROPERTIES");
                // The spinner wait lets the dialog finish loading.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Checking property grid dialog open with name 'Update Properties'
                PropertyGridDialog updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);
                // Set before any editor lookup.
                updatePropertiesDialog.IsColumnPropertyEditorDialog = true;

                //Opening the 'Mobile Company' flow constant dialog
                PropertyGridDialog mobileCompanyDialog = updatePropertiesDialog.PropertyGrid.Edit("Mobile Company");
                // The radio list is found by label inside the popup.
                RadioListEditor mobileEditor = mobileCompanyDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("Cell Phone");
                // Choosing an option makes the popup rewrite the company field.
                mobileEditor.SelectOption("Note 7 Pro");
                // The company editor is fetched after the selection, from the same popup.
                StringEditor companyName = mobileCompanyDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Company");
                // WaitUntil polls until the company text equals the expected string.
                page.WaitUntil(() => companyName.Text == "Redmi/Oneplus");
                // The assertion repeats the wait's condition, so a mismatch fails with a message
                // naming both values.
                FrameworkUnitTestAssertion.Assert(companyName.Text == "Redmi/Oneplus", $"Fail: Mobile company name does not update according to the selected mobile. Expected is 'Redmi/Oneplus' and actual is '{companyName.Text}'");

                // A second option must replace the company string, not append to it.
                mobileEditor.SelectOption("Galaxy M40");
                // Polls for the second company string.
                page.WaitUntil(() => companyName.Text == "Samsung");
                // Confirms the replacement.
                FrameworkUnitTestAssertion.Assert(companyName.Text == "Samsung", $"Fail: Mobile company name does not update according to the selected mobile. Expected is 'Samsung' and actual is '{companyName.Text}'");
            });
        }

        /// <summary>
        /// Checks that sixteen editors in the 'Settings' category start empty, then that two phone
        /// selections fill every one of them with that phone's data.
        /// </summary>
        [Test]
        public void UpdateMultiplePropertiesOfPropertyGrid()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Navigates by the FolderID string that Init guarantees.
                HomePage page = new HomePage(driver, "UPDATE_PROPERTY_GRID_FOLDER", "Folder View");
                // Waits up to five seconds for the spinner.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The shared folder-view component ID.
                ReportViewerPart reportPart = page.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Grid mode is set before the load checks.
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must load first.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "Folder view page with report viewer not loaded.");
                // The grid view must report loaded too.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                //clicking on 'UPDATE PROPERTIES' action
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // Opens the dialog.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "UPDATE PROPERTIES");
                // Waits with the default timeout.
                page.WaitForPortalSpinner();

                //Checking property grid dialog open with name 'Update Properties'
                PropertyGridDialog updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);
                // Set before editor lookups on this first dialog object.
                updatePropertiesDialog.IsColumnPropertyEditorDialog = true;

                // Getting all the editors of smart phone
                RadioListEditor mobileEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "[Settings]", "Phones" });
                StringArrayEditor technologyEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Technology" });
                StringEditor cpuEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "CPU" });
                ComboEditor memoryEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "[Settings]", "Memory" });
                StringArrayEditor cameraEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Camera" });
                StringEditor osEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "OperatingSystem" });
                StringEditor batteryEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Battery" });
                ComboEditor colorsEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "[Settings]", "Colors" });
                StringArrayEditor sensorEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Sensor" });
                StringEditor resolutionEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Resolution" });
                NullableBoolEditor nfcEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "NFC" });
                NullableBoolEditor notchEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "Notch" });
                NullableBoolEditor cardSlotEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "CardSlot" });
                NullableBoolEditor radioEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "Radio" });
                StringArrayEditor bluetoothEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Bluetooth" });
                StringEditor priceEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Price" });

                // An empty string is how the radio list reports that nothing is selected.
                FrameworkUnitTestAssertion.Assert(mobileEditor.SelectedOption == "", $"Fail: None of the option of smart phone should be selected. Actual selected option is '{mobileEditor.SelectedOption}'");
                // StringArrayEditor.Text is an array, so emptiness is its Length.
                FrameworkUnitTestAssertion.Assert(technologyEditor.Text.Length == 0, $"Fail: Technology property should be empty initially. Actual value of technology property is '{string.Join(", ", technologyEditor.Text)}'");
                // Plain string editors start as empty strings.
                FrameworkUnitTestAssertion.Assert(cpuEditor.Text == "", $"Fail: Processor property should be empty initially. Actual value of processor property is '{cpuEditor.Text}'");
                // A combo with no items returns an empty array.
                FrameworkUnitTestAssertion.Assert(memoryEditor.GetAllItems().Length == 0, $"Fail: Memory property should be empty initially. Actual value of memory property is '{string.Join(", ", memoryEditor.GetAllItems())}'");
                // The drop-down button is clicked right after the items are read, the same pairing
                // used after every GetAllItems check here. Later checks loop until IsListOpen
                // reports the list shut, so it doesn't cover the editors below.
                memoryEditor.ClickOnDropDownButton();
                // The camera array editor starts with no entries.
                FrameworkUnitTestAssertion.Assert(cameraEditor.Text.Length == 0, $"Fail: Camera property should be empty initially. Actual value of camera property is '{string.Join(", ", cameraEditor.Text)}'");
                // The operating-system editor starts as an empty string.
                FrameworkUnitTestAssertion.Assert(osEditor.Text == "", $"Fail: Operating system property should be empty initially. Actual value of operating system property is '{osEditor.Text}'");
                // The battery editor starts as an empty string.
                FrameworkUnitTestAssertion.Assert(batteryEditor.Text == "", $"Fail: Battery property should be empty initially. Actual value of battery property is '{batteryEditor.Text}'");
                // The colors combo starts with no items.
                FrameworkUnitTestAssertion.Assert(colorsEditor.GetAllItems().Length == 0, $"Fail: Colors property should be empty initially. Actual value of colors property is '{string.Join(", ", colorsEditor.GetAllItems())}'");
                // The colors list is closed the same way as the memory list.
                colorsEditor.ClickOnDropDownButton();
                // The sensor array editor starts with no entries.
                FrameworkUnitTestAssertion.Assert(sensorEditor.Text.Length == 0, $"Fail: Sensor property should be empty initially. Actual value of sensor property is '{string.Join(", ", sensorEditor.Text)}'");
                // The resolution editor starts as an empty string.
                FrameworkUnitTestAssertion.Assert(resolutionEditor.Text == "", $"Fail: Resolution property should be empty initially. Actual value of resolution property is '{resolutionEditor.Text}'");
                // Nullable toggles start as null, which is distinct from false.
                FrameworkUnitTestAssertion.Assert(nfcEditor.Value == null, $"Fail: NFC property should be null initially. Actual value of NFC property is '{nfcEditor.Value}'");
                // The notch toggle starts unset.
                FrameworkUnitTestAssertion.Assert(notchEditor.Value == null, $"Fail: Notch property should be null initially. Actual value of notch property is '{notchEditor.Value}'");
                // The card-slot toggle starts unset.
                FrameworkUnitTestAssertion.Assert(cardSlotEditor.Value == null, $"Fail: Card slot property should be null initially. Actual value of card slot property is '{cardSlotEditor.Value}'");
                // The radio toggle starts unset.
                FrameworkUnitTestAssertion.Assert(radioEditor.Value == null, $"Fail: Radio property should be null initially. Actual value of radio property is '{radioEditor.Value}'");
                // The bluetooth array editor starts with no entries.
                FrameworkUnitTestAssertion.Assert(bluetoothEditor.Text.Length == 0, $"Fail: Bluetooth property should be empty initially. Actual value of bluetooth property is '{string.Join(", ", bluetoothEditor.Text)}'");
                // The price editor starts as an empty string.
                FrameworkUnitTestAssertion.Assert(priceEditor.Text == "", $"Fail: Price property should be empty initially. Actual value of price property is '{priceEditor.Text}'");

                //Selecting the smart phone huawai p20 ite from the 'Mobiles' sub property grid dialog and Checking all the properties of smart phone with new value
                mobileEditor.HoverOnEditor();
                // Selecting the first phone reloads the dialog.
                mobileEditor.SelectOption("Huawei P20 lite");
                // Waits for the reload spinner.
                updatePropertiesDialog.WaitUntilSpinnerGone();
                // The dialog is wrapped again after the reload.
                updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);

                // All sixteen editors are fetched again, because the earlier objects point at the
                // grid from before the reload.
                mobileEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "[Settings]", "Phones" });
                technologyEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Technology" });
                cpuEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "CPU" });
                memoryEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "[Settings]", "Memory" });
                cameraEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Camera" });
                osEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "OperatingSystem" });
                batteryEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Battery" });
                colorsEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "[Settings]", "Colors" });
                sensorEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Sensor" });
                resolutionEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Resolution" });
                nfcEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "NFC" });
                notchEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "Notch" });
                cardSlotEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "CardSlot" });
                radioEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "Radio" });
                bluetoothEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Bluetooth" });
                priceEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Price" });

                // The chosen option must now be reported as selected.
                FrameworkUnitTestAssertion.Assert(mobileEditor.SelectedOption == "Huawei P20 lite", $"Fail: 'Huawei P20 lite' option of smart phone should be selected. Actual selected option is '{mobileEditor.SelectedOption}'");
                // SequenceEqual is order-sensitive: the same entries in another order fail.
                string[] expectedTechnology = new string[] { "GSM", "HSPA", "LTE" };
                // The technology entries must match in order.
                FrameworkUnitTestAssertion.Assert(technologyEditor.Text.SequenceEqual(expectedTechnology), $"Fail: Technology property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected are '{string.Join(", ", expectedTechnology)}' and actual are '{string.Join(", ", technologyEditor.Text)}'.");
                FrameworkUnitTestAssertion.Assert(cpuEditor.Text == "Hisilicon Kirin 710", $"Fail: Processor property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is 'Hisilicon Kirin 710' and actual is '{cpuEditor.Text}'.");
                // The expected order puts '128GB' before '64GB', which is character order, not
                // numeric.
                string[] expectedMemory = new string[] { "4GB RAM - 128GB Storage", "4GB RAM - 64GB Storage" };
                // The full memory list must match in that order.
                FrameworkUnitTestAssertion.Assert(memoryEditor.GetAllItems().SequenceEqual(expectedMemory), $"Fail: Memory property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected are '{string.Join(", ", expectedMemory)}' and actual are '{string.Join(", ", memoryEditor.GetAllItems())}'.");
                // The selected value is the second of the two items.
                FrameworkUnitTestAssertion.Assert(memoryEditor.GetCurrentValue() == "4GB RAM - 64GB Storage", $"Fail: Current memory property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is '4GB RAM - 64GB Storage' and actual is '{memoryEditor.GetCurrentValue()}'.");
                // The loop clicks the drop-down and returns true once IsListOpen reports the list
                // shut, within two seconds. If a click reopens it, the next pass clicks again.
                page.WaitUntil(() =>
                {
                    memoryEditor.ClickOnDropDownButton();
                    return !memoryEditor.IsListOpen(2);
                });
                // Camera entries are compared in the order the data gives them.
                string[] expectedCamera = new string[] { "Rare Camera - 16 MP", "Front Camera - 16 MP" };
                // The camera entries must match in order.
                FrameworkUnitTestAssertion.Assert(cameraEditor.Text.SequenceEqual(expectedCamera), $"Fail: Camera property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected are '{string.Join(", ", expectedCamera)}' and actual are '{string.Join(", ", cameraEditor.Text)}'.");
                // The operating-system field gets the selected phone's value.
                FrameworkUnitTestAssertion.Assert(osEditor.Text == "Android 9.0 (Pie)", $"Fail: Operating system property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is 'Android 9.0 (Pie)' and actual is '{osEditor.Text}'");
                // Battery is compared as the full formatted string.
                FrameworkUnitTestAssertion.Assert(batteryEditor.Text == "4000 mAh", $"Fail: Battery property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is '4000 mAh' and actual is '{batteryEditor.Text}'");
                // The color items are in alphabetical order, with the middle one selected.
                string[] expectedColors = new string[] { "Charming Red", "Crush Blue", "Midnight Black" };
                // The full colors list must match.
                FrameworkUnitTestAssertion.Assert(colorsEditor.GetAllItems().SequenceEqual(expectedColors), $"Fail: Colors property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected are '{string.Join(", ", expectedColors)}' and actual are '{string.Join(", ", colorsEditor.GetAllItems())}'.");
                // The current color must be the middle item.
                FrameworkUnitTestAssertion.Assert(colorsEditor.GetCurrentValue() == "Crush Blue", $"Fail: Current colors property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is 'Crush Blue' and actual is '{colorsEditor.GetCurrentValue()}'.");
                // Closes the colors list with the same loop as memory.
                page.WaitUntil(() =>
                {
                    colorsEditor.ClickOnDropDownButton();
                    return !colorsEditor.IsListOpen(2);
                });
                // Sensor entries are not alphabetical, unlike the combo items, so array editors
                // keep the order the data gives.
                string[] expectedSensor = new string[] { "Fingerprint (Rear Mounted)", "Accelerometer", "Gyro", "Proximity", "Compass" };
                // The sensor entries must match in that order.
                FrameworkUnitTestAssertion.Assert(sensorEditor.Text.SequenceEqual(expectedSensor), $"Fail: Sensor property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected are '{string.Join(", ", expectedSensor)}' and actual are '{string.Join(", ", sensorEditor.Text)}'.");
                // Resolution is compared as one exact string.
                FrameworkUnitTestAssertion.Assert(resolutionEditor.Text == "1080 x 2310 pixels", $"Fail: Resolution property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is '1080 x 2310 pixels' and actual is '{resolutionEditor.Text}'.");
                // The nullable toggles now hold true or false instead of null.
                FrameworkUnitTestAssertion.Assert(nfcEditor.Value == false, $"Fail: NFC property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is 'false' and actual is '{nfcEditor.Value}'.");
                // Notch is expected true for this phone.
                FrameworkUnitTestAssertion.Assert(notchEditor.Value == true, $"Fail: Notch property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is 'true' and actual is '{notchEditor.Value}'.");
                // Card slot is expected true for this phone.
                FrameworkUnitTestAssertion.Assert(cardSlotEditor.Value == true, $"Fail: Card slot property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is 'true' and actual is '{cardSlotEditor.Value}'.");
                // Radio is expected true for this phone.
                FrameworkUnitTestAssertion.Assert(radioEditor.Value == true, $"Fail: Radio property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is 'true' and actual is '{radioEditor.Value}'.");
                // Bluetooth entries start with a version string followed by profiles.
                string[] expectedBluetooth = new string[] { "5.0", "A2DP", "LE", "EDR", "aptX HD" };
                // The bluetooth entries must match in order.
                FrameworkUnitTestAssertion.Assert(bluetoothEditor.Text.SequenceEqual(expectedBluetooth), $"Fail: Bluetooth property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected are '{string.Join(", ", expectedBluetooth)}' and actual are '{string.Join(", ", bluetoothEditor.Text)}'.");
                // The price is compared as formatted text, currency symbol and grouping included.
                FrameworkUnitTestAssertion.Assert(priceEditor.Text == "₹ 20,999.00", $"Fail: Price property value does not update after selecting the smart phone option - 'Huawei P20 lite'. Expected is '₹ 20,999.00' and actual is '{priceEditor.Text}'.");

                //Selecting the smart phone 'Apple Iphone 7' from the mobiles sub property grid dialog and Checking all the properties of smart phone with new value
                mobileEditor.HoverOnEditor();
                // Selecting the second phone reloads the dialog again.
                mobileEditor.SelectOption("Apple Iphone 7");
                // Waits for the reload spinner.
                updatePropertiesDialog.WaitUntilSpinnerGone();
                // The dialog is wrapped again.
                updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);

                // Every editor is fetched again from the reloaded grid.
                mobileEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "[Settings]", "Phones" });
                technologyEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Technology" });
                cpuEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "CPU" });
                memoryEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "[Settings]", "Memory" });
                cameraEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Camera" });
                osEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "OperatingSystem" });
                batteryEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Battery" });
                colorsEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "[Settings]", "Colors" });
                sensorEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Sensor" });
                resolutionEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Resolution" });
                nfcEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "NFC" });
                notchEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "Notch" });
                cardSlotEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "CardSlot" });
                radioEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<NullableBoolEditor>(new string[] { "[Settings]", "Radio" });
                bluetoothEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringArrayEditor>(new string[] { "[Settings]", "Bluetooth" });
                priceEditor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "[Settings]", "Price" });

                // The second option must now be selected.
                FrameworkUnitTestAssertion.Assert(mobileEditor.SelectedOption == "Apple Iphone 7", $"Fail: 'Apple Iphone 7' option of smart phone should be selected. Actual selected option is '{mobileEditor.SelectedOption}'");
                // Five technology entries replace the first phone's three.
                expectedTechnology = new string[] { "GSM", "CDMA", "HSPA", "EVDO", "LTE" };
                // The technology entries must match in order.
                FrameworkUnitTestAssertion.Assert(technologyEditor.Text.SequenceEqual(expectedTechnology), $"Fail: Technology property value does not update after selecting the smart phone option - 'Apple Iphone 7' - 'Apple Iphone 7'. Expected are '{string.Join(", ", expectedTechnology)}' and actual are '{string.Join(", ", technologyEditor.Text)}'.");
                // The processor text must change to the second phone's value.
                FrameworkUnitTestAssertion.Assert(cpuEditor.Text == "Apple A10 Fusion", $"Fail: Processor property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is 'Apple A10 Fusion' and actual is '{cpuEditor.Text}'.");
                // '128GB', '256GB', '32GB' is character order again: '1' before '2' before '3'.
                expectedMemory = new string[] { "2GB RAM - 128GB Storage", "2GB RAM - 256GB Storage", "2GB RAM - 32GB Storage" };
                // The memory list must match in that order.
                FrameworkUnitTestAssertion.Assert(memoryEditor.GetAllItems().SequenceEqual(expectedMemory), $"Fail: Memory property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected are '{string.Join(", ", expectedMemory)}' and actual are '{string.Join(", ", memoryEditor.GetAllItems())}'.");
                // This time the current value is the first item.
                FrameworkUnitTestAssertion.Assert(memoryEditor.GetCurrentValue() == "2GB RAM - 128GB Storage", $"Fail: Current memory property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is '2GB RAM - 128GB Storage' and actual is '{memoryEditor.GetCurrentValue()}'.");
                // Closes the memory list.
                page.WaitUntil(() =>
                {
                    memoryEditor.ClickOnDropDownButton();
                    return !memoryEditor.IsListOpen(2);
                });
                // Both camera entries change from the first phone's values.
                expectedCamera = new string[] { "Rare Camera - 12 MP", "Front Camera - 7 MP" };
                // The camera entries must match in order.
                FrameworkUnitTestAssertion.Assert(cameraEditor.Text.SequenceEqual(expectedCamera), $"Fail: Camera property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected are '{string.Join(", ", expectedCamera)}' and actual are '{string.Join(", ", cameraEditor.Text)}'.");
                // The operating system must change to the second phone's value.
                FrameworkUnitTestAssertion.Assert(osEditor.Text == "iOS 10.0.1", $"Fail: Operating system property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is 'iOS 10.0.1' and actual is '{osEditor.Text}'");
                // The battery string must change too.
                FrameworkUnitTestAssertion.Assert(batteryEditor.Text == "1960 mAh", $"Fail: Battery property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is '1960 mAh' and actual is '{batteryEditor.Text}'");
                // Six colors, again alphabetical.
                expectedColors = new string[] { "Black", "Gold", "Jet Black", "Red", "Rose Gold", "Silver" };
                // The full colors list must match.
                FrameworkUnitTestAssertion.Assert(colorsEditor.GetAllItems().SequenceEqual(expectedColors), $"Fail: Colors property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected are '{string.Join(", ", expectedColors)}' and actual are '{string.Join(", ", colorsEditor.GetAllItems())}'.");
                // The current color is the fifth item.
                FrameworkUnitTestAssertion.Assert(colorsEditor.GetCurrentValue() == "Rose Gold", $"Fail: Current colors property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is 'Rose Gold' and actual is '{colorsEditor.GetCurrentValue()}'.");
                // Closes the colors list.
                page.WaitUntil(() =>
                {
                    colorsEditor.ClickOnDropDownButton();
                    return !colorsEditor.IsListOpen(2);
                });
                // Six sensors, one more than the first phone had.
                expectedSensor = new string[] { "Fingerprint (Front Mounted)", "Accelerometer", "Gyro", "Proximity", "Compass", "Barometer" };
                // The sensor entries must match in order.
                FrameworkUnitTestAssertion.Assert(sensorEditor.Text.SequenceEqual(expectedSensor), $"Fail: Sensor property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected are '{string.Join(", ", expectedSensor)}' and actual are '{string.Join(", ", sensorEditor.Text)}'.");
                // Resolution must change to the second phone's value.
                FrameworkUnitTestAssertion.Assert(resolutionEditor.Text == "750 x 1334 pixels", $"Fail: Resolution property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is '750 x 1334 pixels' and actual is '{resolutionEditor.Text}'.");
                // Each of the four nullable values inverts between the two phones, so a grid that
                // kept stale values fails all four.
                FrameworkUnitTestAssertion.Assert(nfcEditor.Value == true, $"Fail: NFC property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is 'true' and actual is '{nfcEditor.Value}'.");
                // Notch must flip to false.
                FrameworkUnitTestAssertion.Assert(notchEditor.Value == false, $"Fail: Notch property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is 'false' and actual is '{notchEditor.Value}'.");
                // Card slot must flip to false.
                FrameworkUnitTestAssertion.Assert(cardSlotEditor.Value == false, $"Fail: Card slot property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is 'false' and actual is '{cardSlotEditor.Value}'.");
                // Radio must flip to false.
                FrameworkUnitTestAssertion.Assert(radioEditor.Value == false, $"Fail: Radio property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is 'false' and actual is '{radioEditor.Value}'.");
                // Bluetooth drops to three entries.
                expectedBluetooth = new string[] { "4.2", "A2DP", "LE" };
                // The bluetooth entries must match in order.
                FrameworkUnitTestAssertion.Assert(bluetoothEditor.Text.SequenceEqual(expectedBluetooth), $"Fail: Bluetooth property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected are '{string.Join(", ", expectedBluetooth)}' and actual are '{string.Join(", ", bluetoothEditor.Text)}'.");
                // The second phone's price must replace the first.
                FrameworkUnitTestAssertion.Assert(priceEditor.Text == "₹ 38,999.00", $"Fail: Price property value does not update after selecting the smart phone option - 'Apple Iphone 7'. Expected is '₹ 38,999.00' and actual is '{priceEditor.Text}'.");
            });
        }

        /// <summary>
        /// Opens the 'Gaming Phones' popup, checks sixteen child editors start empty or false, then
        /// checks two selections fill them, the release date included.
        /// </summary>
        [Test]
        public void UpdateSubPropertyGrid()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Navigates by the FolderID string that Init guarantees.
                HomePage page = new HomePage(driver, "UPDATE_PROPERTY_GRID_FOLDER", "Folder View");
                // Waits up to five seconds for the spinner.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The shared folder-view component ID.
                ReportViewerPart reportPart = page.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Grid mode is set before the load checks.
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must load first.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "Folder view page with report viewer not loaded.");
                // The grid view must report loaded too.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                //clicking on 'UPDATE PROPERTIES' action
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // Opens the dialog.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "UPDATE PROPERTIES");

                //Checking property grid dialog open with name 'Update Properties'
                PropertyGridDialog updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);
                // Set before editor lookups.
                updatePropertiesDialog.IsColumnPropertyEditorDialog = true;
                // Waits for the dialog's spinner before the popup is opened.
                updatePropertiesDialog.WaitUntilSpinnerGone();

                //Opening the 'Gaming Phones' flow constant dialog and getting all the child editors of it
                PropertyGridDialog gamingPhonesDialog = updatePropertiesDialog.PropertyGrid.Edit("Gaming Phones");
                // These paths use the unbracketed category name.
                RadioListEditor gamePhoneEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "Gaming Phones", "GamePhone" });
                // The date editor is found by label.
                DateAndTimeEditor releasedDateEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Released Date");
                // The build-body editor is found by its data path.
                StringEditor buildBodyEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "BuildBody" });
                // The weight editor follows the same pattern.
                StringEditor weightEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Weight" });
                // The display-type editor is a plain string editor.
                StringEditor displayTypeEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "DisplayType" });
                // The size editor is a plain string editor.
                StringEditor sizeEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Size" });
                // The chipset editor is a plain string editor.
                StringEditor chipsetEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Chipset" });
                // Video quality is a combo editor.
                ComboEditor videoQualityEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "VideoQuality" });
                // Audio jack is a plain bool editor.
                BoolEditor audioJackEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Gaming Phones", "AudioJack" });
                // Charging is a plain string editor.
                StringEditor chargingEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Charging" });
                // WLAN is a combo editor.
                ComboEditor wirelessLanEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "WLAN" });
                // Protection is a plain string editor.
                StringEditor protectionEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Protection" });
                // The loudspeaker editor is a plain string editor.
                StringEditor loudspeakerEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "LoudSpeaker" });
                // Network speed is a combo editor.
                ComboEditor networkSpeedEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "Speed" });
                // GPS is a plain bool editor.
                BoolEditor gpsEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Gaming Phones", "GPS" });
                // The price editor reads the property named in dollars.
                StringEditor priceEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "PriceInDollar" });

                // Nothing is selected at first.
                FrameworkUnitTestAssertion.Assert(gamePhoneEditor.SelectedOption == "", $"Fail: None of the option of gaming phone should be selected. Actual selected option is '{gamePhoneEditor.SelectedOption}'");
                // Build body starts empty.
                FrameworkUnitTestAssertion.Assert(buildBodyEditor.Text == "", $"Fail: Build body property should be empty initially. Actual value of build body property is '{buildBodyEditor.Text}'");
                // Weight starts empty.
                FrameworkUnitTestAssertion.Assert(weightEditor.Text == "", $"Fail: Weight property should be empty initially. Actual value of weight property is '{weightEditor.Text}'");
                // Display type starts empty.
                FrameworkUnitTestAssertion.Assert(displayTypeEditor.Text == "", $"Fail: Display type property should be empty initially. Actual value of display type property is '{displayTypeEditor.Text}'");
                // Screen size starts empty.
                FrameworkUnitTestAssertion.Assert(sizeEditor.Text == "", $"Fail: Screen size property should be empty initially. Actual value of screen size property is '{sizeEditor.Text}'");
                // Chipset starts empty.
                FrameworkUnitTestAssertion.Assert(chipsetEditor.Text == "", $"Fail: Chipset property should be empty initially. Actual value of chipset property is '{chipsetEditor.Text}'");
                // The video combo starts with no items.
                FrameworkUnitTestAssertion.Assert(videoQualityEditor.GetAllItems().Length == 0, $"Fail: Video quality property should be empty initially. Actual value of video quality property is '{string.Join(", ", videoQualityEditor.GetAllItems())}'");
                // Closes the video list before the next editor is read.
                page.WaitUntil(() =>
                {
                    videoQualityEditor.ClickOnDropDownButton();
                    return !videoQualityEditor.IsListOpen(2);
                });

                // Plain bool editors start at false, not null as in the nullable toggles of
                // UpdateMultiplePropertiesOfPropertyGrid.
                FrameworkUnitTestAssertion.Assert(audioJackEditor.Value == false, $"Fail: Audio jack property should be false initially. Actual value of audio jack property is '{audioJackEditor.Value}'");
                // Charging starts empty.
                FrameworkUnitTestAssertion.Assert(chargingEditor.Text == "", $"Fail: Charging property should be empty initially. Actual value of charging property is '{chargingEditor.Text}'");
                // The WLAN combo starts with no items.
                FrameworkUnitTestAssertion.Assert(wirelessLanEditor.GetAllItems().Length == 0, $"Fail: WLAN property should be empty initially. Actual value of WLAN property is '{string.Join(", ", wirelessLanEditor.GetAllItems())}'");
                // Closes the WLAN list.
                page.WaitUntil(() =>
                {
                    wirelessLanEditor.ClickOnDropDownButton();
                    return !wirelessLanEditor.IsListOpen(2);
                });
                // Protection starts empty.
                FrameworkUnitTestAssertion.Assert(protectionEditor.Text == "", $"Fail: Protection property should be empty initially. Actual value of protection property is '{protectionEditor.Text}'");
                // Loudspeaker starts empty.
                FrameworkUnitTestAssertion.Assert(loudspeakerEditor.Text == "", $"Fail: LoudSpeaker property should be empty initially. Actual value of loudSpeaker property is '{loudspeakerEditor.Text}'");
                // The network-speed combo starts with no items.
                FrameworkUnitTestAssertion.Assert(networkSpeedEditor.GetAllItems().Length == 0, $"Fail: Network speed property should be empty initially. Actual value of network speed property is '{string.Join(", ", networkSpeedEditor.GetAllItems())}'");
                // Closes the network-speed list.
                page.WaitUntil(() =>
                {
                    networkSpeedEditor.ClickOnDropDownButton();
                    return !networkSpeedEditor.IsListOpen(2);
                });
                // GPS starts at false.
                FrameworkUnitTestAssertion.Assert(gpsEditor.Value == false, $"Fail: GPS property should be false initially. Actual value of GPS property is '{gpsEditor.Value}'");
                // Price starts empty.
                FrameworkUnitTestAssertion.Assert(priceEditor.Text == "", $"Fail: Price property should be empty initially. Actual value of price property is '{priceEditor.Text}'");

                //Selecting the smart phone 'Asus ROG' from the gaming phones sub property grid dialog and Checking all the properties of smart phone with new value
                gamePhoneEditor.SelectOption("Asus ROG");
                // Choosing a phone reloads the popup, so the test waits for its spinner.
                gamingPhonesDialog.WaitUntilSpinnerGone();
                // The popup is wrapped again by its title with the page as parent.
                gamingPhonesDialog = new PropertyGridDialog(page, "Gaming Phones", true, true);
                // Every child editor is fetched again from the reloaded popup.
                gamePhoneEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "Gaming Phones", "GamePhone" });
                releasedDateEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Released Date");
                buildBodyEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "BuildBody" });
                weightEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Weight" });
                displayTypeEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "DisplayType" });
                sizeEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Size" });
                chipsetEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Chipset" });
                videoQualityEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "VideoQuality" });
                audioJackEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Gaming Phones", "AudioJack" });
                chargingEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Charging" });
                wirelessLanEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "WLAN" });
                protectionEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Protection" });
                loudspeakerEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "LoudSpeaker" });
                networkSpeedEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "Speed" });
                gpsEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Gaming Phones", "GPS" });
                priceEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "PriceInDollar" });

                // The first option must now be selected.
                FrameworkUnitTestAssertion.Assert(gamePhoneEditor.SelectedOption == "Asus ROG", $"Fail: 'Asus ROG' option of gaming phone should be selected. Actual selected option is '{gamePhoneEditor.SelectedOption}'");
                // Only the date is set and the time is midnight, so the editor must hold that day
                // at zero hours.
                DateTime expectedDateTime = new DateTime(2018, 10, 11, 0, 0, 0);
                // The date editor must finish loading before its value is read.
                FrameworkUnitTestAssertion.Assert(releasedDateEditor.IsLoaded(), "Released date time editor does not loaded.");
                // HasDateTimeValue compares against the expected value; on failure the message
                // shows what the control holds.
                FrameworkUnitTestAssertion.Assert(releasedDateEditor.DateControl.HasDateTimeValue(expectedDateTime), $"After selecting gaming phone - 'Asus ROG' dateTime value does not update. Expected:'{expectedDateTime}' Getting:'{releasedDateEditor.DateControl.Value}'");
                // Long texts are compared in full.
                string expectedBuildBody = "Front glass (Gorilla Glass 6), back glass (Gorilla Glass 5) & aluminum frame";
                // Build body must match exactly.
                FrameworkUnitTestAssertion.Assert(buildBodyEditor.Text == expectedBuildBody, $"Fail: After selecting gaming phone - 'Asus ROG' build body property value should be '{expectedBuildBody}', but actual is '{buildBodyEditor.Text}'");
                // Weight must match the phone's value.
                FrameworkUnitTestAssertion.Assert(weightEditor.Text == "200 gram", $"Fail: After selecting gaming phone - 'Asus ROG' weight property value should be '200 gram' but actual is '{weightEditor.Text}'");
                // Display type is compared in full.
                string expectedDisplayType = "AMOLED capacitive touchscreen, 16M colors";
                // Display type must match exactly.
                FrameworkUnitTestAssertion.Assert(displayTypeEditor.Text == expectedDisplayType, $"Fail: After selecting gaming phone - 'Asus ROG' display type property value should be '{expectedDisplayType}' but actual is '{displayTypeEditor.Text}'");
                // Screen size must match.
                FrameworkUnitTestAssertion.Assert(sizeEditor.Text == "6.0 inches", $"Fail: After selecting gaming phone - 'Asus ROG' screen size property value should '6.0 inches' but actual is '{sizeEditor.Text}'");
                // The chipset string must match the phone's value.
                FrameworkUnitTestAssertion.Assert(chipsetEditor.Text == "Snapdragon 855", $"Fail: After selecting gaming phone - 'Asus ROG' chipset property value should be 'Snapdragon 855' but actual is '{chipsetEditor.Text}'");
                // '240fps' comes before '30fps' because '2' sorts before '3' as a character.
                string[] expectedVideoQuality = new string[] { "1080p@240fps", "1080p@30fps", "1080p@60fps", "2160p@30fps", "2160p@60fps" };
                // The full video list must match in that order.
                FrameworkUnitTestAssertion.Assert(videoQualityEditor.GetAllItems().SequenceEqual(expectedVideoQuality), $"Fail: Video quality property value does not update after selecting the gaming phone option - 'Asus ROG'. Expected are '{string.Join(", ", expectedVideoQuality)}' and actual are '{string.Join(", ", videoQualityEditor.GetAllItems())}'.");
                // The current value is the third item.
                FrameworkUnitTestAssertion.Assert(videoQualityEditor.GetCurrentValue() == "1080p@60fps", $"Fail: Current video quality property value does not update after selecting the smart phone option - 'Asus ROG'. Expected is '1080p@60fps' and actual is '{videoQualityEditor.GetCurrentValue()}'.");
                // Closes the video list.
                page.WaitUntil(() =>
                {
                    videoQualityEditor.ClickOnDropDownButton();
                    return !videoQualityEditor.IsListOpen(2);
                });
                // Audio jack is true for this phone.
                FrameworkUnitTestAssertion.Assert(audioJackEditor.Value == true, $"Fail: After selecting gaming phone - 'Asus ROG' audio jack property value should be true but actual value of audio jack property is '{audioJackEditor.Value}'");
                // The charging text is compared in full.
                string expectedCharging = "Fast battery charging 30W (Quick Charge 4+)";
                // Charging must match exactly.
                FrameworkUnitTestAssertion.Assert(chargingEditor.Text == expectedCharging, $"Fail: After selecting gaming phone - 'Asus ROG' charging property value should be '{expectedCharging}' but actual value of charging property is '{chargingEditor.Text}'");
                // The WLAN items are in alphabetical order.
                string[] expectedWlan = new string[] { "Dual-band", "Hotspot", "Wi-Fi 802.11 a/b/g/n/ac/ad", "Wi-Fi Direct" };
                // The full WLAN list must match.
                FrameworkUnitTestAssertion.Assert(wirelessLanEditor.GetAllItems().SequenceEqual(expectedWlan), $"Fail: WLAN property value does not update after selecting the gaming phone option - 'Asus ROG'. Expected are '{string.Join(", ", expectedWlan)}' and actual are '{string.Join(", ", wirelessLanEditor.GetAllItems())}'.");
                // The current value is the second item.
                FrameworkUnitTestAssertion.Assert(wirelessLanEditor.GetCurrentValue() == "Hotspot", $"Fail: Current WLAN property value does not update after selecting the smart phone option - 'Asus ROG'. Expected is 'Hotspot' and actual is '{wirelessLanEditor.GetCurrentValue()}'.");
                // Closes the WLAN list.
                page.WaitUntil(() =>
                {
                    wirelessLanEditor.ClickOnDropDownButton();
                    return !wirelessLanEditor.IsListOpen(2);
                });
                // The protection text is compared in full.
                string expectedProtection = "Corning Gorilla Glass 6";
                // Protection must match exactly.
                FrameworkUnitTestAssertion.Assert(protectionEditor.Text == expectedProtection, $"Fail: After selecting gaming phone - 'Asus ROG' protection property value should be '{expectedProtection}' but actual is '{protectionEditor.Text}'");
                // The loudspeaker text is compared in full.
                string expectedloudSpeaker = "Yes with stereo speakers";
                // Loudspeaker must match exactly.
                FrameworkUnitTestAssertion.Assert(loudspeakerEditor.Text == expectedloudSpeaker, $"Fail: After selecting gaming phone - 'Asus ROG' loudSpeaker property value should be '{expectedloudSpeaker}' but actual is '{loudspeakerEditor.Text}'");
                // Two network-speed items.
                string[] expectedNetworkSpeed = new string[] { "HSPA 42.2 Mbps", "LTE-A (5CA) Cat18 1200/150 Mbps" };
                // The full list must match.
                FrameworkUnitTestAssertion.Assert(networkSpeedEditor.GetAllItems().SequenceEqual(expectedNetworkSpeed), $"Fail: Network speed property value does not update after selecting the gaming phone option - 'Asus ROG'. Expected are '{string.Join(", ", expectedNetworkSpeed)}' and actual are '{string.Join(", ", networkSpeedEditor.GetAllItems())}'.");
                // The first item is current.
                FrameworkUnitTestAssertion.Assert(networkSpeedEditor.GetCurrentValue() == "HSPA 42.2 Mbps", $"Fail: Current network speed property value does not update after selecting the smart phone option - 'Asus ROG'. Expected is 'HSPA 42.2 Mbps' and actual is '{networkSpeedEditor.GetCurrentValue()}'.");
                // Closes the network-speed list.
                page.WaitUntil(() =>
                {
                    networkSpeedEditor.ClickOnDropDownButton();
                    return !networkSpeedEditor.IsListOpen(2);
                });
                // GPS is true for this phone.
                FrameworkUnitTestAssertion.Assert(gpsEditor.Value == true, $"Fail: After selecting gaming phone - 'Asus ROG' GPS property value should be true but actual is '{gpsEditor.Value}'");
                // The price is formatted text with a dollar sign.
                FrameworkUnitTestAssertion.Assert(priceEditor.Text == "$899.99", $"Fail: After selecting gaming phone - 'Asus ROG' price property value should be '$899.99' but actual is '{priceEditor.Text}'");

                //Selecting the smart phone 'Razer Phone 2' from the smart phone sub property grid dialog and Checking all the properties of smart phone with new value
                gamePhoneEditor.SelectOption("Razer Phone 2");
                // The second selection reloads the popup again.
                gamingPhonesDialog.WaitUntilSpinnerGone();
                // The popup is wrapped again.
                gamingPhonesDialog = new PropertyGridDialog(page, "Gaming Phones", true, true);
                // Every editor is fetched again.
                gamePhoneEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "Gaming Phones", "GamePhone" });
                releasedDateEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Released Date");
                buildBodyEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "BuildBody" });
                weightEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Weight" });
                displayTypeEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "DisplayType" });
                sizeEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Size" });
                chipsetEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Chipset" });
                videoQualityEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "VideoQuality" });
                audioJackEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Gaming Phones", "AudioJack" });
                chargingEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Charging" });
                wirelessLanEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "WLAN" });
                protectionEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "Protection" });
                loudspeakerEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "LoudSpeaker" });
                networkSpeedEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>(new string[] { "Gaming Phones", "Speed" });
                gpsEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>(new string[] { "Gaming Phones", "GPS" });
                priceEditor = gamingPhonesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Gaming Phones", "PriceInDollar" });

                // The second option must now be selected.
                FrameworkUnitTestAssertion.Assert(gamePhoneEditor.SelectedOption == "Razer Phone 2", $"Fail: 'Razer Phone 2' option of gaming phone should be selected. Actual selected option is '{gamePhoneEditor.SelectedOption}'");
                // The second phone's release date is also at midnight.
                expectedDateTime = new DateTime(2018, 10, 25, 0, 0, 0);
                // The date editor must finish loading before its value is read.
                FrameworkUnitTestAssertion.Assert(releasedDateEditor.IsLoaded(), "Released date time editor does not loaded.");
                // The date must change from the first phone's.
                FrameworkUnitTestAssertion.Assert(releasedDateEditor.DateControl.HasDateTimeValue(expectedDateTime), $"After selecting gaming phone - 'Razer Phone 2' dateTime value does not update. Expected:'{expectedDateTime}' Getting:'{releasedDateEditor.DateControl.Value}'");
                // A shorter build-body text replaces the first.
                expectedBuildBody = "Front glass, aluminum body";
                // Build body must match exactly.
                FrameworkUnitTestAssertion.Assert(buildBodyEditor.Text == expectedBuildBody, $"Fail: After selecting gaming phone - 'Razer Phone 2' build body property value should be '{expectedBuildBody}', but actual is '{buildBodyEditor.Text}'");
                // Weight must change.
                FrameworkUnitTestAssertion.Assert(weightEditor.Text == "220 gram", $"Fail: After selecting gaming phone - 'Razer Phone 2' weight property value should be '220 gram' but actual is '{weightEditor.Text}'");
                // A different display type replaces the first.
                expectedDisplayType = "IGZO IPS LCD capacitive touchscreen, 16M colors";
                // Display type must match exactly.
                FrameworkUnitTestAssertion.Assert(displayTypeEditor.Text == expectedDisplayType, $"Fail: After selecting gaming phone - 'Razer Phone 2' display type property value should be '{expectedDisplayType}' but actual is '{displayTypeEditor.Text}'");
                // Screen size must change.
                FrameworkUnitTestAssertion.Assert(sizeEditor.Text == "5.72 inches", $"Fail: After selecting gaming phone - 'Razer Phone 2' screen size property value should '5.72 inches' but actual is '{sizeEditor.Text}'");
                // The chipset must change.
                FrameworkUnitTestAssertion.Assert(chipsetEditor.Text == "Snapdragon 900", $"Fail: After selecting gaming phone - 'Razer Phone 2' chipset property value should be 'Snapdragon 900' but actual is '{chipsetEditor.Text}'");
                // Six items this time: '120fps' sorts before '30fps', and the non-resolution item
                // sorts last.
                expectedVideoQuality = new string[] { "1080p@120fps", "1080p@30fps", "1080p@60fps", "2160p@30fps", "2160p@60fps", "Stereo sound rec" };
                // The full video list must match in that order.
                FrameworkUnitTestAssertion.Assert(videoQualityEditor.GetAllItems().SequenceEqual(expectedVideoQuality), $"Fail: Video quality property value does not update after selecting the gaming phone option - 'Razer Phone 2'. Expected are '{string.Join(", ", expectedVideoQuality)}' and actual are '{string.Join(", ", videoQualityEditor.GetAllItems())}'.");
                // The last resolution item is current.
                FrameworkUnitTestAssertion.Assert(videoQualityEditor.GetCurrentValue() == "2160p@60fps", $"Fail: Current video quality property value does not update after selecting the smart phone option - 'Razer Phone 2'. Expected is '2160p@60fps' and actual is '{videoQualityEditor.GetCurrentValue()}'.");
                // Closes the video list.
                page.WaitUntil(() =>
                {
                    videoQualityEditor.ClickOnDropDownButton();
                    return !videoQualityEditor.IsListOpen(2);
                });
                // Audio jack flips to false.
                FrameworkUnitTestAssertion.Assert(audioJackEditor.Value == false, $"Fail: After selecting gaming phone - 'Razer Phone 2' audio jack property value should be false but actual value of audio jack property is '{audioJackEditor.Value}'");
                // Only the wattage differs from the first charging text.
                expectedCharging = "Fast battery charging 18W (Quick Charge 4+)";
                // Charging must match exactly.
                FrameworkUnitTestAssertion.Assert(chargingEditor.Text == expectedCharging, $"Fail: After selecting gaming phone - 'Razer Phone 2' charging property value should be '{expectedCharging}' but actual value of charging property is '{chargingEditor.Text}'");
                // One WLAN item differs from the first phone's list.
                expectedWlan = new string[] { "Dual-band", "Hotspot", "Wi-Fi 802.11 a/b/g/n/ac", "Wi-Fi Direct" };
                // The full WLAN list must match.
                FrameworkUnitTestAssertion.Assert(wirelessLanEditor.GetAllItems().SequenceEqual(expectedWlan), $"Fail: WLAN property value does not update after selecting the gaming phone option - 'Razer Phone 2'. Expected are '{string.Join(", ", expectedWlan)}' and actual are '{string.Join(", ", wirelessLanEditor.GetAllItems())}'.");
                // The first item is current this time.
                FrameworkUnitTestAssertion.Assert(wirelessLanEditor.GetCurrentValue() == "Dual-band", $"Fail: Current WLAN property value does not update after selecting the smart phone option - 'Razer Phone 2'. Expected is 'Dual-band' and actual is '{wirelessLanEditor.GetCurrentValue()}'.");
                // Closes the WLAN list.
                page.WaitUntil(() =>
                {
                    wirelessLanEditor.ClickOnDropDownButton();
                    return !wirelessLanEditor.IsListOpen(2);
                });
                // A longer protection text replaces the first.
                expectedProtection = "Corning Gorilla Glass 5, oleophobic coating";
                // Protection must match exactly.
                FrameworkUnitTestAssertion.Assert(protectionEditor.Text == expectedProtection, $"Fail: After selecting gaming phone - 'Razer Phone 2' protection property value should be '{expectedProtection}' but actual is '{protectionEditor.Text}'");
                // A longer loudspeaker text replaces the first.
                expectedloudSpeaker = "Yes with Dolby Atmos stereo speakers (THX-certified amplifiers)";
                // Loudspeaker must match exactly.
                FrameworkUnitTestAssertion.Assert(loudspeakerEditor.Text == expectedloudSpeaker, $"Fail: After selecting gaming phone - 'Razer Phone 2' loudSpeaker property value should be '{expectedloudSpeaker}' but actual is '{loudspeakerEditor.Text}'");
                // Both speed items differ from the first phone's.
                expectedNetworkSpeed = new string[] { "HSPA 5.76 Mbps", "LTE-A (5CA) Cat18 150 Mbps" };
                // The full list must match.
                FrameworkUnitTestAssertion.Assert(networkSpeedEditor.GetAllItems().SequenceEqual(expectedNetworkSpeed), $"Fail: Network speed property value does not update after selecting the gaming phone option - 'Razer Phone 2'. Expected are '{string.Join(", ", expectedNetworkSpeed)}' and actual are '{string.Join(", ", networkSpeedEditor.GetAllItems())}'.");
                // The second item is current this time.
                FrameworkUnitTestAssertion.Assert(networkSpeedEditor.GetCurrentValue() == "LTE-A (5CA) Cat18 150 Mbps", $"Fail: Current network speed property value does not update after selecting the smart phone option - 'Razer Phone 2'. Expected is 'LTE-A (5CA) Cat18 150 Mbps' and actual is '{networkSpeedEditor.GetCurrentValue()}'.");
                // Closes the network-speed list.
                page.WaitUntil(() =>
                {
                    networkSpeedEditor.ClickOnDropDownButton();
                    return !networkSpeedEditor.IsListOpen(2);
                });
                // GPS flips to false.
                FrameworkUnitTestAssertion.Assert(gpsEditor.Value == false, $"Fail: After selecting gaming phone - 'Razer Phone 2' GPS property value should be false but actual is '{gpsEditor.Value}'");
                // The second phone's price replaces the first.
                FrameworkUnitTestAssertion.Assert(priceEditor.Text == "$499.99", $"Fail: After selecting gaming phone - 'Razer Phone 2' price property value should be '$499.99' but actual is '{priceEditor.Text}'");
            });
        }

        /// <summary>
        /// Signs in under a different account and expects the two validations that ValidationTest
        /// checks on the name and phones editors, with the message texts given here.
        /// </summary>
        [Test]
        public void ValidationTranslationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The extra arguments name the account the page signs in with.
                HomePage page = new HomePage(driver, "UPDATE_PROPERTY_GRID_FOLDER", "Folder View", "TRANSLATION ACCOUNT", "<translation-password>");
                // Waits up to five seconds for the spinner.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The shared folder-view component ID.
                ReportViewerPart reportPart = page.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Grid mode is set before the load checks.
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must load first.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "Folder view page with report viewer not loaded.");
                // The grid view must report loaded too.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                //clicking on 'UPDATE PROPERTIES' action
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // Opens the dialog.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "UPDATE PROPERTIES");

                //Checking property grid dialog open with name 'Update Properties'
                PropertyGridDialog updatePropertiesDialog = new PropertyGridDialog(page, "Update Properties", true, true);
                // Set before editor lookups.
                updatePropertiesDialog.IsColumnPropertyEditorDialog = true;

                // checking validation of 'Entity Name' property of 'Update Properties' dialog
                StringEditor editor = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<StringEditor>(new string[] { "Data", "EntityName" });
                // Hovered before the validation is read, as in ValidationTest.
                editor.HoverOnEditor();
                // The message is compared exactly as given.
                FrameworkUnitTestAssertion.Assert(editor.Validation.HasValidationWithMessage("Imya obyazatel'no"), "Fail: Fatal validation with message 'Imya obyazatel'no' does not appear on the 'Entity Name' property.");

                // Checking warning validation of 'Phones' property of 'Settings' category
                RadioListEditor phones = updatePropertiesDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>(new string[] { "[Settings]", "Phones" });
                // Hovered before the warning is read.
                phones.HoverOnEditor();
                // The warning message is compared exactly as given.
                FrameworkUnitTestAssertion.Assert(phones.Validation.HasValidationWithMessage("Telefon dolzhen byt' vybran"), "Fail: Warning validation with message 'Telefon dolzhen byt' vybran' does not appear on the 'Phones' property.");
            });
        }

        /// <summary>
        /// Checks that two dialogs show their own button texts instead of a default label.
        /// </summary>
        [Test]
        public void DialogButtonTextTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This folder is opened by another ID string, but its view uses the same component
                // ID as the update folder tests.
                HomePage page = new HomePage(driver, "FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID", "Folder View");
                // Waits with the default timeout.
                page.WaitForPortalSpinner();
                // The folder view is fetched by that shared component ID.
                ReportViewerPart reportPart = page.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Grid mode is needed before rows are read.
                reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The grid must load before rows are searched.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "ReportViewerPart is not loaded in grid view on 'Lookup Lists And Constants' folder.");
                // The constant must exist in the grid before its row action runs.
                FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent("TestListNameConstant", 10), "Fail: 'TestListNameConstant' is not present on report viewer of 'Lookup Lists And Constants' folder.");
                // Runs the 'Edit' action on that row.
                reportPart.ReportViewer.GridView.ExecuteActionForRow("TestListNameConstant", "Edit");

                //Checking property grid dialog open with name 'Edit Flow Constant'
                PropertyGridDialog editFlowConstantDialog = new PropertyGridDialog(page, "Edit Flow Constant", true, true);

                //Checking 'SAVE CONSTANT' button present on the 'Edit Flow Constant' dialog
                FrameworkUnitTestAssertion.Assert(editFlowConstantDialog.HasButtonWithText("SAVE CONSTANT", 10), $"Fail: On 'Edit Flow Constant' property grid dialog not getting button with text as 'SAVE CONSTANT'.");

                // A second page is opened with an options object holding only a folder ID; it
                // replaces the first page variable.
                page = new HomePage(driver, new HomePageOptions { FolderId = "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4" });
                // Waits with the default timeout.
                page.WaitForPortalSpinner();
                // The action bar is built on the new page.
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // The add-tag action sits under 'All'.
                portalActionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Add New Tag");

                //Checking property grid dialog open with name 'Add New Tag'
                PropertyGridDialog addNewTagDialog = new PropertyGridDialog(page, "Add New Tag", true, true);

                //Checking 'ADD TAG' button present on the 'Add New Tag' dialog
                FrameworkUnitTestAssertion.Assert(addNewTagDialog.HasButtonWithText("ADD TAG", 10), $"Fail: On 'Add New Tag' property grid dialog not getting button with text as 'ADD TAG'.");
            });
        }

        /// <summary>
        /// Picks a flow in the scheduled-flow dialog and checks that its input data category and a
        /// string editor show up.
        /// </summary>
        [Test]
        public void TestInputDataForScheduledFlow()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the folder and page by name strings.
                HomePage page = new HomePage(driver, "SCHEDULED JOBS", "Scheduled Jobs");
                // Waits with the default timeout.
                page.WaitForPortalSpinner();

                //Clicking on 'New Scheduled Flow' action
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // Opens the 'New Scheduled Flow' dialog.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "New Scheduled Flow");

                //Checking property grid dialog open with name 'New Scheduled Flow'
                PropertyGridDialog addFlowDialog = new PropertyGridDialog(page, "New Scheduled Flow", true, true);
                // The flow picker is found by label.
                SelectElementRegistrationEditor selectFlowEditor = addFlowDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Scheduled Flow");
                // Picks the named flow through the editor's pick path.
                selectFlowEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "StringToStringDataFlow", null, true);
                // The input-data category appears only once a flow is picked; five seconds are
                // allowed.
                FrameworkUnitTestAssertion.Assert(addFlowDialog.PropertyGrid.HasCategory("Flow Input Data", 5), "'Flow Input Data' category is not displayed on property grid");
                // Expands the category and its input node so the inner editors render.
                addFlowDialog.PropertyGrid.Expand(new string[] { "Flow Input Data", "Input Data" }, false);

                //Checking if the string editor is loaded
                StringEditor stringEditor = addFlowDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("String1");
                // The editor must be loaded.
                FrameworkUnitTestAssertion.Assert(stringEditor.IsLoaded(), "String editor does not loaded on property grid");
            });
        }

        /// <summary>
        /// Creates a named session through the grid, checks it shows in the list, then deletes it
        /// through the row menu.
        /// </summary>
        [Test]
        public void AddNamedSessionTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the folder and page by name strings.
                HomePage page = new HomePage(driver, "NAMED_SESSION_FOLDER_ID", "Named Sessions");
                // Waits with the default timeout.
                page.WaitForPortalSpinner();

                // Clicking on add named session
                PortalActionsBar portalActionBar = new PortalActionsBar(page);
                // Opens the add dialog.
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Add Named Session");

                //Checking property grid dialog open with name 'New Named Session'
                PropertyGridDialog addNamedSessionDialog = new PropertyGridDialog(page, "Add Named Session", true, true);

                // checking and entering data on the properties
                StringEditor sessionName = addNamedSessionDialog.PropertyGrid.GetEditorByDataLabel <StringEditor>("SessionName");
                // The required message shows before input.
                FrameworkUnitTestAssertion.Assert(sessionName.Validation.HasValidationWithMessage("Property SessionName must be supplied"), "Required validation is not displayed for Session Name");
                // This name is what the row check and the delete action look for.
                sessionName.Text = "testSession";

                // The account field is an entity picker.
                EntityPickerEditor entity = addNamedSessionDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("ForAccountId");
                // Its required message shows before anything is picked.
                FrameworkUnitTestAssertion.Assert(entity.Validation.HasValidationWithMessage("Property ForAccountId must be supplied"), "Required validation is not displayed for ForAccountId");
                // Opens the pick dialog.
                entity.ClickOnPickButton();

                // The pick dialog is wrapped with the property grid dialog as its parent.
                PickEntityDialog pickEntityDialog = new PickEntityDialog(addNamedSessionDialog, "Pick Entity");
                // The account node is chosen by its tree text.
                pickEntityDialog.TreeView.Click("admin@portal.example");
                // Confirms the pick.
                pickEntityDialog.ClickOnPickButton();

                // Submitting  and verify data got stored correctly or not
                addNamedSessionDialog.SubmitValueOnPropertyGrid();

                // Waits for the spinner after the submit.
                page.WaitUntilSpinnerGone();
                // The page is refreshed so the grid lists the stored session.
                page.TopBar.NavigationBar.RefreshPage();
                // Waits again after the refresh.
                page.WaitUntilSpinnerGone();
                // SetMode returns the part, so grid mode and the GridView lookup chain in one
                // expression.
                GridView gridView = page.GetComponentByID<ReportViewerPart>("90231df5-cc0d-4a80-9075-3cf7f2ad5c04").SetMode(ReportViewMode.Grid).ReportViewer.GridView;

                // The new session row must show within ten seconds.
                FrameworkUnitTestAssertion.Assert(gridView.IsRowPresent("testSession", 10), "Named Session does not get added");

                //Checking delete named session from right click
                gridView.ExecuteActionForRow("testSession", "Delete Named Session");
                // Deleting asks for confirmation in its own dialog.
                ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(page, "Delete Named Session");
                // Confirms the delete.
                confirmBoxDialog.ClickYes();
            });
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Finds the control before Tab is pressed, then checks whether it became the active
        /// element. Used only for the OK button of the create report dialog.
        /// </summary>
        private void CheckFocusAfterTab(WebDriverWait waitableDriver, RemoteWebDriver driver, string controlSelector, string assertionForControl, string assertionForFocus)
        {
            // A null selector becomes an empty string. The false argument is passed through to the
            // lookup, and the null check below does the asserting.
            IWebElement control = waitableDriver.GetElementByCssSelector(controlSelector ?? string.Empty, false);
            // Fails with the caller's message when the control isn't there.
            FrameworkUnitTestAssertion.AssertNotNull(control, "Fail : " + assertionForControl);
            // Tab is pressed at driver level, wherever focus sits.
            WebTestsHelper.PressKey(driver, Keys.Tab);
            // Selenium's element equality compares the underlying element references, so this is
            // true only when the active element is the captured control.
            bool hasFocus = driver.SwitchTo().ActiveElement().Equals(control);
            // Fails with the caller's focus message.
            FrameworkUnitTestAssertion.Assert(hasFocus, "Fail : " + assertionForFocus);
        }

        /// <summary>
        /// Finds the span whose trimmed HTML equals the name, climbs to the nearest table and then
        /// the nearest div, and reads that div's entityid attribute.
        /// </summary>
        private string GetEntityId(WebDriverWait waitableDriver, string entityName)
        {
            // Doubled braces are literal braces in string.Format. The name sits inside single
            // quotes in the script, so it must not contain one; the names built here are 'R_' plus
            // hex digits.
            string selector = string.Format("return $('span').filter(function(){{return $.trim($(this).html())=='{0}'}}).closest('table').closest('div').attr('entityid')", entityName);
            // Polls until the script returns a string.
            string entityId = waitableDriver.UntilWithoutTimeout(d =>
            {
                // A driver without script support gives null and the poll continues.
                IJavaScriptExecutor js = d as IJavaScriptExecutor;
                // A missing attribute comes back as a non-string, so 'as string' turns it into
                // null and polling goes on.
                return js != null ? js.ExecuteScript(selector) as string : null;
            });
            // An empty or null ID fails with the entity's name in the message.
            FrameworkUnitTestAssertion.AssertStringNotEmpty(entityId, $"Entity Id for {entityName} report is empty or null");
            // Returns the ID that the delete in the test uses.
            return entityId;
        }

        /// <summary>
        /// Clicks the 'Create Report/Page' primary action when it is shown. Otherwise it opens
        /// 'All' and takes the 'Create Report' submenu entry, then clicks whichever was found.
        /// </summary>
        public static void ClickOnCreateReportPageActionBar(WebDriverWait waitableDriver, RemoteWebDriver driver, bool assertNotNull = false)
        {
            // The action is looked for on the 'Tiles' page.
            WebElementHelper.ClickOnPage(driver, "Tiles");
            // Waits for the loading overlay after switching pages.
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
            // Polls for the visible primary action.
            IWebElement createReportAction = waitableDriver.UntilWithoutTimeout(d =>
            {
                // A driver without script support gives null.
                IJavaScriptExecutor js = d as IJavaScriptExecutor;
                // Index zero of an empty jQuery set is undefined, which comes back as null.
                return js != null ? (IWebElement)js.ExecuteScript("return $('.ActionsPrimary span:visible').filter(function(){return $.trim($(this).html())=='Create Report/Page'})[0]") : null;
            });
            // No primary action found means falling back to the submenu.
            if (createReportAction == null)
            {
                // assertNotNull is passed through, so the caller decides whether a missing button
                // fails here.
                IWebElement allAction = waitableDriver.GetElementByJavaScript("return $('.lastbutton span').filter(function(){return $.trim($(this).html())=='All'})[0]", null, assertNotNull, "All action button not found on designer page.");
                // Opens the menu that holds the submenu entry.
                allAction.Click();
                // The same flag governs the submenu lookup.
                createReportAction = waitableDriver.GetElementByJavaScript("return $('.ShowSubmenu span').filter(function(){return $.trim($(this).html())=='Create Report'})[0]", null, assertNotNull, "Create Report action button not found on designer page.");
            }
            // The click goes through an Actions chain.
            Actions actions = new Actions(driver);
            // The pointer moves onto the element before clicking, so it is hovered first.
            actions.MoveToElement(createReportAction).Click().Build().Perform();
        }

        #endregion
    }
}
