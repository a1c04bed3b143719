/*
 * UI tests drive editors inside a property grid dialog through a remote Selenium browser, with one
 * NUnit test per editor kind. Each test hands its steps as a lambda to WebTestRunner.RunTest,
 * opens the dialog with OpenEditorTestDialog, and finds each editor by its data label, looking it
 * up again after most picks, saves and removals before reading it. Six of the eight tests set a
 * value, call SaveAndEditCreatedEntity, and read the value back from the dialog that call returns,
 * so the check covers the stored value and not only the page state. Those six wrap their steps in
 * try/finally so that DeleteCreatedEntity runs with the same editor name whether an assertion
 * passes or fails.
 */
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {
        #region Test Cases

        /// <summary>
        /// This function tests SelectElementRegistrationPickerEditor.
        /// </summary>
        [Test]
        public void SelectElementRegistrationPickerEditorTest()
        {
            // All four checks share one dialog and differ only in the data label and ElementType
            // they pass; this test has no assertion of its own, no save step and no cleanup call,
            // so a failure can only come from the calls themselves.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, "SelectElementRegistrationEditor");

                // Testing 'SelectElementRegistrationEditorForRule' editor.
                SelectElementRegistrationEditor selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForRule");
                // A null path with true as the last argument names no particular entity; the flow
                // test below passes real paths to the same method, with true for the first pick
                // and false for a later one.
                selectElementRegistrationEditor.PickEntity(ElementType.BusinessRule, null, true);

                // Testing 'SelectElementRegistrationEditorForForm' editor.
                selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForForm");
                selectElementRegistrationEditor.PickEntity(ElementType.Action, null, true);

                // Testing 'SelectElementRegistrationEditorForReport' editor.
                selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForReport");
                // The same editor reference is replaced for each label rather than reused, because
                // each data label addresses a separate editor in the grid.
                selectElementRegistrationEditor.PickEntity(ElementType.Report, null, true);

                // Testing 'SelectElementRegistrationEditorForPage' editor.
                selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForPage");
                // Page is the last of the four element types checked, and nothing follows inside
                // the lambda, so the test ends when this pick returns.
                selectElementRegistrationEditor.PickEntity(ElementType.Page, null, true);
            });
        }

        /// <summary>
        /// This function tests SelectElementRegistrationPickerEditor for flow.
        /// </summary>
        [Test]
        public void SelectElementRegistrationPickerEditorForFlowTest()
        {
            // The flow test runs five steps in order: pick, assert, save and reopen, remove, and
            // pick again then open the picked flow with the Edit action. Each step relies on the
            // state the one before it left behind.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The same name opens the dialog and is passed to DeleteCreatedEntity in finally,
                // so the two must refer to the same editor or cleanup misses what the save
                // created.
                string editorName = "SelectElementRegistrationEditor";
                // The dialog opens inside the try block, so cleanup still runs if opening or any
                // later step throws.
                try
                {
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    // 1. Pick existing flow from select element editor.
                    SelectElementRegistrationEditor selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForFlow");
                    // This path is passed with true, the flag the step comment below calls
                    // createIfNotExist, so this pick is the one allowed to create the flow.
                    string entityPath = "TexboxFlow";
                    selectElementRegistrationEditor.PickEntity(ElementType.Flow, entityPath, true);

                    // The editor is looked up again after the pick, so the assertion reads the
                    // value the grid now shows and not a reference taken before the selection.
                    selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForFlow");
                    // Asserting selected entity.
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(entityPath, 5),
                        $"Fail: Not getting expected entity as selected, expected selected entity as '{entityPath}' but getting '{selectElementRegistrationEditor.SelectedEntity}'.");

                    // 2. Save, and wait for entity get reloaded.
                    PropertyGridDialog propertyGridDialogAfterSave = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorName);

                    // 3. Edit newly created entity and assert previously selected entity.
                    selectElementRegistrationEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForFlow");
                    // The editor comes from the dialog returned after the save, so a match here
                    // shows the selection was stored and reloaded. A pick that had only changed
                    // the page would not pass.
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(entityPath, 5),
                        $"Fail: Not getting expected entity as selected after editing created entity, expected selected entity as '{entityPath}' but getting '{selectElementRegistrationEditor.SelectedEntity}'.");

                    // 4. Remove selected entity
                    selectElementRegistrationEditor.RemoveSelectedEntity();
                    propertyGridDialog.WaitUntilSpinnerGone();

                    // Asserting selected entity after deleting entity by clicking cross.
                    selectElementRegistrationEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForFlow");
                    // A cleared editor is expected to report its selection as an empty string. Any
                    // other value means the cross icon did not remove the selection.
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.SelectedEntity == string.Empty,
                        $"Fail: Selected entity is not removed after clicking on its cross icon getting selected entity as '{selectElementRegistrationEditor.SelectedEntity}'.");

                    // 5. Pick entity again and check the behaviour of 'Edit' icon with 'createIfNotExist' set as false.
                    entityPath = "Simple Test Flow";
                    // A second flow path is picked with false. That exercises the pick without the
                    // create option, and the assertion below then confirms the selection still
                    // takes effect.
                    selectElementRegistrationEditor.PickEntity(ElementType.Flow, entityPath, false);
                    propertyGridDialog.WaitUntilSpinnerGone();
                    // Asserting selected entity.
                    selectElementRegistrationEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("SelectElementRegistrationEditorForFlow");
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(entityPath, 5),
                        $"Fail: Not getting expected entity as selected, expected selected entity as '{entityPath}' but getting '{selectElementRegistrationEditor.SelectedEntity}'.");

                    // The Edit action is clicked only after the selection is confirmed, because it
                    // acts on whatever entity the editor currently holds.
                    selectElementRegistrationEditor.ClickOnEntityAction(EntityAction.Edit);
                    // The portal spinner wait of up to ten seconds gives the Edit action time to
                    // finish before a designer page object is built on the same driver.
                    propertyGridDialogAfterSave.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The designer page is built from the driver and the flow path just picked,
                    // and the test has no further step after this.
                    FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, entityPath);
                }
                finally
                {
                    // Cleanup sits in finally so the record saved in step 2 is removed even when a
                    // pick or an assertion fails partway through.
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This function tests folder picker editor.
        /// </summary>
        [Test]
        public void FolderPickerEditorTest()
        {
            // The folder test checks search, picking, saving and reopening, removal, the Current
            // Folder shortcut, and which folders each tree category shows and hides.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Here the editor name is also the data label used to find the editor, so the one
                // string ties together the dialog, the lookup and the cleanup.
                string editorName = "FolderPickerEditor";
                try
                {
                    // Open property grid dialog with folder picker editor.
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    EntityPickerEditor entityPickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>(editorName);
                    // The Pick action opens a separate dialog, and the portal spinner wait of up
                    // to five seconds comes before that dialog is looked up by its title.
                    entityPickerEditor.ClickOnEntityAction(EntityAction.Pick);

                    // Wait for the pick entity dialog to load.
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // The dialog is found by its "Select Folder" title, and the same title is used
                    // each time the dialog is reopened below.
                    PickEntityDialog pickEntityDialog = new PickEntityDialog(homePage, "Select Folder");
                    // Asserting folders gets display on tree view.
                    OnlyExpectedEntityTypeShouldDisplay(pickEntityDialog);

                    // Remove search text already present in search box.
                    pickEntityDialog.Searchbox.Remove();
                    // Search for folder.
                    string entityPath = "Designer Folder Filter Part";
                    // The search box is emptied first and only then filled, so the search runs on
                    // this text alone and not on text joined to what was there before.
                    pickEntityDialog.Searchbox.Text = entityPath;
                    // Submit runs the search, and the visibility check below then waits for the
                    // matching folder node to appear in the tree.
                    pickEntityDialog.Searchbox.Submit();
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible(entityPath, true, 5, false),
                        $"Fail: '{entityPath}' folder is not displayed after searching for '{entityPath}' on pick entity dialog of folderPickerEditor.");

                    // Pick folder by selecting folder.
                    pickEntityDialog.TreeView.Click(entityPath);
                    // The order is click the node, press Pick, confirm the dialog closed, then
                    // wait for the grid spinner. Reading the editor before the spinner clears
                    // could give a stale selection.
                    pickEntityDialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), $"Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                    propertyGridDialog.WaitUntilSpinnerGone();
                    // Assert do property, that a folder is successfully selected and displayed.
                    // For this first initialize folder picker editor again.
                    entityPickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>(editorName);
                    // The editor is looked up again after the pick so the match reads the value
                    // the grid redrew.
                    FrameworkUnitTestAssertion.Assert(entityPickerEditor.MatchSelectedEntityWithWait(entityPath, 5), 
                        $"Fail: Not getting expected folder as selected, expected selected entity as '{entityPath}' but getting '{entityPickerEditor.SelectedEntity}'.");

                    // 5. Save, and wait for entity get reloaded.
                    PropertyGridDialog propertyGridDialogAfterSave = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorName);

                    // 6. Edit newly created entity and assert previously selected entity.
                    entityPickerEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>(editorName);
                    // Reading from the dialog returned after the save shows the chosen folder was
                    // stored and reloaded, not just shown on the page.
                    FrameworkUnitTestAssertion.Assert(entityPickerEditor.MatchSelectedEntityWithWait(entityPath, 5),
                        $"Fail: Not getting expected folder as selected after editing created entity, expected selected entity as '{entityPath}' but getting '{entityPickerEditor.SelectedEntity}'.");

                    // 7. Remove selected entity
                    entityPickerEditor.RemoveSelectedEntity();
                    propertyGridDialog.WaitUntilSpinnerGone();

                    // Asserting selected entity after deleting entity by clicking cross.
                    entityPickerEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>(editorName);
                    FrameworkUnitTestAssertion.Assert(entityPickerEditor.SelectedEntity == string.Empty,
                        $"Fail: Selected folder is not removed after clicking on its cross icon getting selected entity as '{entityPickerEditor.SelectedEntity}'.");

                    // 8. Pick entity again and check the behaviour of 'Pick Current' link.
                    entityPickerEditor.ClickOnEntityAction(EntityAction.Pick);
                    propertyGridDialogAfterSave.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // A new dialog object is built because the earlier one was confirmed closed at
                    // the Pick step, so it no longer stands for the dialog now open.
                    pickEntityDialog = new PickEntityDialog(homePage, "Select Folder");

                    // Asserting for 'Current Folder' node on Pick entity dialog.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Current Folder:", true, 5, false),
                        "Fail: 'Current Folder:' node is not displayed on pick entity dialog of folder picker editor.");

                    // Select 'Current folder'.
                    pickEntityDialog.TreeView.Click("Current Folder:");
                    pickEntityDialog.ClickOnPickButton();
                    // Same close check as the first pick, applied here to the Current Folder pick.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), $"Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                    propertyGridDialog.WaitUntilSpinnerGone();

                    // Asserting for current entity as selected.
                    entityPickerEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>(editorName);
                    // Picking the Current Folder node is expected to select the folder named
                    // Testing Editor, so this literal ties the step to that folder.
                    FrameworkUnitTestAssertion.Assert(entityPickerEditor.MatchSelectedEntityWithWait("Testing Editor", 5),
                        $"Fail: Not getting current folder as selected after selecting it, expected selected folder as 'Testing Editor' but getting '{entityPickerEditor.SelectedEntity}'.");

                    // 9. Assert entities under each category.
                    entityPickerEditor.ClickOnEntityAction(EntityAction.Pick);
                    // The dialog is rebuilt without the portal spinner wait used at the earlier
                    // reopen, so the title lookup is the only step between the click and the tree
                    // checks.
                    pickEntityDialog = new PickEntityDialog(homePage, "Select Folder");
                    // Expand all node.
                    pickEntityDialog.TreeView.Expand("All");
                    // Each expand is followed by an expanded-state check, so a failed expand is
                    // reported there and not as a missing child later.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("All", true),
                        $"Fail: 'All' category in not expanded on the 'Select Folder' dialog after clicking on it.");

                    // These folders must be found as children of the All category.
                    List<string> validFolderList = new List<string>() { "Getting Started", "Inbox", "My Apps", "System", "Unit Tests", "User Test Folder" };
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.HasChildrenNodes("All", validFolderList),
                            $"Fail: Not getting expected folders under 'All' category on the 'Select Folder' dialog, expected {string.Join(", ", validFolderList)}.");

                    // This list is used twice: negated here, so none of these names may appear
                    // directly under All, and then as the expected children of System below. One
                    // list therefore holds both rules.
                    List<string> invalidFolderList = new List<string>() { "Administration", "Applications", "Designers", "Documentation", "Integrations",
                        "Jobs and Events", "Security", "Settings", "System Data" };
                    FrameworkUnitTestAssertion.Assert(!pickEntityDialog.TreeView.HasChildrenNodes("All", invalidFolderList),
                            $"Fail: Unwanted folders are displayed under 'All' category on the 'Select Folder' dialog, folder are {string.Join(", ", invalidFolderList)}.");

                    // Expand System.
                    pickEntityDialog.TreeView.Expand("System");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("System", true),
                        $"Fail: 'System' category in not expanded on the 'Select Folder' dialog after clicking on it.");
                    // The names kept out of All are asserted as children of System, which places
                    // those folders one level lower.
                    pickEntityDialog.TreeView.AssertChildNodes("System", invalidFolderList, "Fail: Not getting expected folders under 'System' category on the 'Select Folder' dialog.");

                    // Expand Applications.
                    pickEntityDialog.TreeView.Expand("Applications");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("Applications", true),
                        $"Fail: 'Applications' category in not expanded on the 'Select Folder' dialog after clicking on it.");
                    // Only Workflow Catalog is required directly under Applications. This message
                    // reuses the list from the All check and not the single expected name.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.HasChildrenNodes("Applications", new List<string>() { "Workflow Catalog" }),
                            $"Fail: Not getting expected folders under 'Applications' category on the 'Select Folder' dialog, expected {string.Join(", ", invalidFolderList)}.");
                    // The list is reassigned, so from here on it holds names that must not sit
                    // directly under Applications.
                    invalidFolderList = new List<string>() { "Administration Service", "Default", "General", "Unit Test" };
                    FrameworkUnitTestAssertion.Assert(!pickEntityDialog.TreeView.HasChildrenNodes("Applications", invalidFolderList),
                            $"Fail: Unwanted folders are displayed under 'Applications' category on the 'Select Folder' dialog, folder are {string.Join(", ", invalidFolderList)}.");

                    // Asserting for child of Applications.
                    pickEntityDialog.TreeView.Expand("Workflow Catalog");
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("Workflow Catalog", true),
                        $"Fail: 'Workflow Catalog' category in not expanded on the 'Select Folder' dialog after clicking on it.");
                    // The same reassigned list is expected under Workflow Catalog, so those
                    // folders must appear one level below Applications and not directly under it.
                    pickEntityDialog.TreeView.AssertChildNodes("Workflow Catalog", invalidFolderList, "Fail: Not getting expected folders under 'Workflow Catalog' category on the 'Select Folder' dialog.");
                }
                finally
                {
                    // DeleteCreatedEntity runs here for the record saved in step 5, and it runs
                    // even if an assertion fails.
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This function tests group picker editor.
        /// </summary>
        [Test]
        public void GroupPickerEditorTest()
        {
            // The group test adds two groups, removes one before saving, then reopens the record
            // and adds a third. This checks add and remove both before and after a save.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                string editorName = "GroupPickerEditor";
                try
                {
                    // Open property grid dialog with group picker editor.
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    // 1. Check adding groups.
                    GroupPickerEditor groupPickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GroupPickerEditor>(editorName);
                    // Add 'Administrators'.
                    string groupName = "Administrators";
                    // The helper takes the dialog and the home page along with the editor, so it
                    // has what it needs to work with both the grid and any dialog the add opens.
                    AddGroupForGroupPickerEditor(propertyGridDialog, homePage, groupPickerEditor, groupName);

                    // Add 'Designers'.
                    groupPickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GroupPickerEditor>(editorName);
                    string anotherGroupName = "Designers";
                    AddGroupForGroupPickerEditor(propertyGridDialog, homePage, groupPickerEditor, anotherGroupName);

                    // Check for presence of 'Administrators' and 'Designers'.
                    groupPickerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GroupPickerEditor>(editorName);
                    // Both names must be selected at this point; the order in the list matches the
                    // order in which they were added.
                    groupPickerEditor.AssertGroups(new List<string>() { groupName, anotherGroupName }, "Not getting expected groups as selected.");

                    // Remove added group within same dialog.
                    groupPickerEditor.RemoveGroup(anotherGroupName);
                    // The editor's spinner wait before the next assertion keeps the count check
                    // from running while the removal is still being applied.
                    groupPickerEditor.WaitUntilSpinnerGone();
                    // The removal happens before the save, so only the first group should be
                    // stored in the record.
                    groupPickerEditor.AssertGroups(new List<string>() { groupName }, "Not getting expected groups as selected after removing a group.");

                    // 2. Save, and wait for entity get reloaded.
                    PropertyGridDialog propertyGridDialogAfterSave = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorName);

                    // 3. Check for presence of 'Administrators' in newly created record.
                    groupPickerEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<GroupPickerEditor>(editorName);
                    // After the reopen only the first group is expected, which shows the removal
                    // made before the save was kept.
                    groupPickerEditor.AssertGroups(new List<string>() { groupName }, "Not getting expected groups as selected after editing created entity.");

                    // Add 'All Users'.
                    string anotherGroupName2 = "All Users";
                    // The reopened dialog is passed to the helper, so the third group is added to
                    // the saved record and not to the first dialog.
                    AddGroupForGroupPickerEditor(propertyGridDialogAfterSave, homePage, groupPickerEditor, anotherGroupName2);

                    // Check for presence of 'Administrators' and 'All Users'.
                    groupPickerEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<GroupPickerEditor>(editorName);
                    // The second group removed before the save must not come back, so exactly the
                    // first and third groups are expected.
                    groupPickerEditor.AssertGroups(new List<string>() { groupName, anotherGroupName2 }, "Not getting expected groups as selected when adding a group after editing created entity.");
                }
                finally
                {
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This function tests RadioListEditor.
        /// </summary>
        [Test]
        public void RadioListEditorTest()
        {
            // The radio test checks the listed options, then switches the selection twice, saves,
            // and confirms the last choice made before the save was kept.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                string editorName = "RadioListEditor";
                try
                {
                    // Open property grid dialog with radio list editor.
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    // Assert for options available on radio editor.
                    RadioListEditor radioListEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>(editorName);
                    // The three options are used by index below: index 1, then 2 before the save,
                    // then 0 after it. Reordering this array changes which option each step
                    // selects.
                    string[] expectedOptions = new string[] { "Decisions", "India", "Dalrovel" };
                    // The option check runs before any selection, so it confirms what the editor
                    // first offers.
                    radioListEditor.AssertOptions(expectedOptions, "Not getting expected options on radio button list.");

                    // Select second option.
                    radioListEditor.SelectOption(expectedOptions[1]);
                    // Assert for that option is selected or not.
                    radioListEditor.AssertSelectedOption(expectedOptions[1]);

                    // Select third option.
                    radioListEditor.SelectOption(expectedOptions[2]);
                    // Assert for that option is selected or not.
                    radioListEditor.AssertSelectedOption(expectedOptions[2]);

                    // 2. Save, and wait for entity get reloaded.
                    PropertyGridDialog propertyGridDialogAfterSave = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorName);

                    // 3. Assert for selected option.
                    radioListEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<RadioListEditor>(editorName);
                    // Index 2 was the last choice before the save, replacing index 1, so only that
                    // option should be selected after the reopen.
                    radioListEditor.AssertSelectedOption(expectedOptions[2]);

                    // Check by selecting different option after edit operation.
                    radioListEditor.SelectOption(expectedOptions[0]);
                    // This change is made after the reopen and is not saved again; the finally
                    // block then deletes the record.
                    radioListEditor.AssertSelectedOption(expectedOptions[0]);
                }
                finally
                {
                    DeleteCreatedEntity(editorName);
                }

            });
        }

        /// <summary>
        /// This function test StringEditor.
        /// </summary>
        [Test]
        public void StringEditorTest()
        {
            // The string test writes text, reads it back, saves and reopens, then clears and
            // writes a second value.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                string editorName = "SimpleStringEditor";
                try
                {
                    // Open property grid dialog with string editor.
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    // Set entity name.
                    // Get string editor object and set text.
                    StringEditor stringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>(editorName);
                    // Writing through the editor's Text property and reading it straight back
                    // confirms the text reached the field before the save.
                    stringEditor.Text = "Testing";

                    // Get string editor object again.
                    string presentText = stringEditor.Text;
                    // Assert.
                    FrameworkUnitTestAssertion.Assert(presentText == "Testing", $"Fail: String editor does not has entered text, expected text as 'Testing' but getting '{presentText}'.");

                    // 5. Save, and wait for entity get reloaded.
                    PropertyGridDialog propertyGridDialogAfterSave = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorName);

                    // 2. Get string editor object again.
                    stringEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<StringEditor>(editorName);

                    // Get string editor object again.
                    presentText = stringEditor.Text;
                    // Assert.
                    FrameworkUnitTestAssertion.Assert(presentText == "Testing", $"Fail: String editor does not has entered text when editing created entity, expected text as 'Testing' but getting '{presentText}'.");

                    // 3. Clear the text and assert.
                    stringEditor.Clear();
                    // Clear comes before the second write, so the value read back is expected to
                    // be Automation alone.
                    stringEditor.Text = "Automation";
                    // Get string editor object again.
                    presentText = stringEditor.Text;
                    // Assert.
                    FrameworkUnitTestAssertion.Assert(presentText == "Automation", $"Fail: String editor does not has entered text, expected text as 'Automation' but getting '{presentText}'.");
                }
                finally
                {
                    // DeleteCreatedEntity runs here for the record saved earlier, and it runs
                    // whether or not the assertions pass.
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This function test DisplayStringEditor.
        /// </summary>
        [Test]
        public void DisplayStringEditorTest()
        {
            // The name is declared outside the lambda and captured by it. The test only reads the
            // preset display text, with no save and no cleanup call.
            string editorName = "DisplayStringEditor";
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Open property grid dialog with string editor.
                PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                // Get display string editor object.
                DisplayStringEditor displayStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DisplayStringEditor>(editorName);
                // Assert.
                FrameworkUnitTestAssertion.Assert(displayStringEditor.Text == "Decisions", $"Fail: Not getting expected text on display string editor, expect 'Decisions' but getting '{displayStringEditor.Text}'");
            });
        }

        /// <summary>
        /// This function tests StringArrayEditor.
        /// </summary>
        [Test]
        public void StringArrayEditorTest()
        {
            // The string array test writes a sequence, reads it back, saves and reopens, then
            // clears and writes a single value.
            string editorName = "StringArrayEditor";
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                try
                {
                    // Open property grid dialog with string editor.
                    PropertyGridDialog propertyGridDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    // Set values(text to show) to the editor.
                    // To update the value of string array editor, we need to enter it in sequence.
                    // RealValue is dependent on text typed in the text area.
                    StringArrayEditor stringArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>(editorName);
                    // The order of the three values matters, because SequenceEqual compares
                    // element by element.
                    string[] values = new string[] { "Wave", "Info", "Tech" };
                    // The Text property takes and returns a string array; per the existing
                    // comment, the values must be typed in sequence for the stored value to
                    // follow.
                    stringArrayEditor.Text = values;

                    // Get string editor object again.
                    string[] presentRealValues = stringArrayEditor.Text;
                    // Assert.
                    FrameworkUnitTestAssertion.Assert(presentRealValues.SequenceEqual(values), $"Fail: String array editor does not has entered value in sequence, expected values as '{string.Join(", ", values)}' but getting '{string.Join(", ", presentRealValues)}'.");

                    // 5. Save, and wait for entity get reloaded.
                    PropertyGridDialog propertyGridDialogAfterSave = SaveAndEditCreatedEntity(driver, propertyGridDialog, homePage, editorName);

                    // 2. Get string editor object again.
                    stringArrayEditor = propertyGridDialogAfterSave.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>(editorName);
                    // The array is read from the dialog returned after the save, so a match shows
                    // all three values were stored in their original order.
                    presentRealValues = stringArrayEditor.Text;
                    // Assert.
                    FrameworkUnitTestAssertion.Assert(presentRealValues.SequenceEqual(values), $"Fail: String array editor does not has entered value in sequence when editing created entity, expected values as '{string.Join(", ", values)}' but getting '{string.Join(", ", presentRealValues)}'.");

                    // 3. Clear the text and assert.
                    stringArrayEditor.Clear();
                    // After Clear a one-element array is written, and the read-back must equal
                    // exactly that one value.
                    values = new string[] { "Decisions" };
                    stringArrayEditor.Text = values;
                    // Get string editor object again.
                    presentRealValues = stringArrayEditor.Text;
                    // Assert.
                    FrameworkUnitTestAssertion.Assert(presentRealValues.SequenceEqual(values), $"Fail: String array editor does not has entered value after editing created entity, expected values as '{string.Join(", ", values)}' but getting '{string.Join(", ", presentRealValues)}'.");
                }
                finally
                {
                    // DeleteCreatedEntity runs here for the record saved earlier, even if an
                    // assertion fails.
                    DeleteCreatedEntity(editorName);
                }
            });
        }
        #endregion
    }
}
