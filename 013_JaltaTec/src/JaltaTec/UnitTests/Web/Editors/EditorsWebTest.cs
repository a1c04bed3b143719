using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.Editors
{
    /// <summary>
    /// This test class verifies the functionality of different editors in decisions.
    /// </summary>
    [FrameworkUnitTestCategory("Editors")]
    [TestFixture]
    public partial class EditorsWebTest : BaseUnitTest
    {
        /// <summary>
        /// This method is called before running all the unit tests to setup unit test environment.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            // Base setup must run first so the ORM below has an environment to work in.
            base.Init();

            //Create test folder if it does not exist.
            var folderOrm = new ORM<Folder>();

            // The folder is looked up by its fixed ID and created only when absent, so repeated
            // runs reuse one folder instead of failing or duplicating it.
            if (folderOrm.Fetch("EDITORS-TEST-FOLDER") == null)
            {
                Folder folder = new Folder();
                // The folder is stored under the fixed ID "EDITORS-TEST-FOLDER", and every test
                // below saves its entity into it and reads it back from the grid on the home page.
                folder.EntityFolderID = "43a5b706-3f49-11e4-bee1-902b3460db21";
                folder.FolderID = "EDITORS-TEST-FOLDER";
                folder.EntityName = "Testing Editor";
                // The behavior type is stored by full type name, so renaming or moving
                // EditorsTestFolderBehavior leaves this stored folder pointing at a type that no
                // longer exists.
                folder.FolderBehaviorType = typeof(EditorsTestFolderBehavior).FullName;
                folder.Store();
            }
        }

        /// <summary>
        /// This unit test verifies the functionality of the "ApprovalChainEditor" editor.
        /// </summary>
        [Test]
        public void ApprovalChainEditorTest()
        {
            string admin = "admin@company.example";
            string group = "All Users";
            string editorName = "ApprovalChainEditor";

            // Each test runs inside the runner with its own driver, and the finally block removes
            // the saved entity even when an assertion fails, so a rerun never meets a leftover row
            // with the same name.
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    PropertyGridDialog editorDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    ApprovalLevelsEditor approvalChainEditor = editorDialog.PropertyGrid.GetEditorByDataLabel<ApprovalLevelsEditor>(editorName);

                    // The editor starts with one level, so two AddLevel calls give three levels,
                    // which the counts below check.
                    approvalChainEditor.AddLevel();

                    //Approval chain editor has 1 level by default..
                    //Verify that level count is 2 after adding 1 more level.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.CountLevels() == 2, $"Fail: Not getting expected level count when adding a level, expected level count as '2' but getting {approvalChainEditor.CountLevels()}");

                    approvalChainEditor.AddLevel();

                    //Verify that level count is 3 after adding 2nd level.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.CountLevels() == 3, $"Fail: Not getting expected level count when adding a level, expected level count as '3' but getting {approvalChainEditor.CountLevels()}");

                    // Levels are indexed from 1 here; level 3 stays without an assignee and is the
                    // one deleted later.
                    approvalChainEditor.GetLevel(1).AddAssignee(admin);

                    //Verify that admin account gets added as first level assignee.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.GetLevel(1).AssigneeList.HasAssignee(admin), $"Fail: Not getting expected account as assignee for first level, expected assignee as '{admin}', but getting {string.Join("|", approvalChainEditor.GetLevel(1).AssigneeList.GetAllAssignees())}");

                    approvalChainEditor.GetLevel(2).AddAssignee(group);

                    //Verify that group 'All Users' gets added as second level assignee.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.GetLevel(2).AssigneeList.HasAssignee(group), $"Fail: Not getting expected group as assignee for second level, expected assignee as '{group}', but getting {string.Join("|", approvalChainEditor.GetLevel(2).AssigneeList.GetAllAssignees())}");

                    //Move first level down to 2nd level.
                    approvalChainEditor.GetLevel(1).MoveDown();

                    //Verify that group gets added as 1st level assignee after moving 1st level down to 2nd level.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.GetLevel(1).AssigneeList.HasAssignee(group), $"Fail: After moving first level down, not getting expected group as assignee for first level, expected assignee as '{group}', but getting {string.Join("|", approvalChainEditor.GetLevel(1).AssigneeList.GetAllAssignees())}");

                    //Verify that account gets added as 2nd level assignee after moving 1st level down to 2nd level.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.GetLevel(2).AssigneeList.HasAssignee(admin), $"Fail: After moving second level down, not getting expected account as assignee for second level, expected assignee as '{admin}', but getting {string.Join("|", approvalChainEditor.GetLevel(2).AssigneeList.GetAllAssignees())}");

                    // After the move, levels 1 and 2 hold the group and the account, so deleting
                    // level 3 drops only the empty level and keeps both assignees for the save
                    // check.
                    approvalChainEditor.GetLevel(3).Delete();

                    //verify level count after removing a level.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.CountLevels() == 2, $"Fail: Not getting expected level count when deleting a level, expected level count as '2' but getting {approvalChainEditor.CountLevels()}");

                    //Save dialog
                    editorDialog.SubmitValueOnPropertyGrid();

                    // Wait for the save to finish before checking that the dialog closed; checking
                    // earlier can see the dialog still open.
                    editorDialog.WaitUntilSpinnerGone();

                    //Verify that editor get saved.
                    FrameworkUnitTestAssertion.Assert(editorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Editors Test' dialog does not get closed after clicking on 'OK' button");

                    //A datagrid called "EditorsTestDataGrid" is getting added under "EDITORS-TEST-FOLDER".
                    //Verify that as soon as entity gets created, grid refreshes automatically and displays that entity.
                    homePage = new HomePage(driver);

                    // The grid is found by its fixed component ID on the home page, so that
                    // component must exist there for every test that reopens a saved entity.
                    ReportViewerPart editorsDataGrid = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");

                    //Verify that 'Testing Editor' folder is getting loaded.
                    //Set report view mode to grid because it is a data grid.
                    editorsDataGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The view mode must be set to Grid before the row lookups, because they go
                    // through GridView.
                    FrameworkUnitTestAssertion.Assert(editorsDataGrid.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Testing Editor' folder is not loaded.");

                    //Verify that row added in report viewer of 'Testing Editor' folder.
                    //Getting row of report viewer with 'editorName' name.
                    FrameworkUnitTestAssertion.Assert(editorsDataGrid.ReportViewer.GridView.IsRowPresent(editorName), $"Fail: '{editorName}' is not displayed on report viewer of 'Testing Editor' folder, editor's data doesn't save.");

                    //Execute 'Edit Editor' action on report viewer.
                    editorsDataGrid.ReportViewer.GridView.ExecuteActionForRow(editorName, "Edit Editor");

                    // The edit action opens the dialog asynchronously; without this wait the new
                    // dialog object can be built before the dialog is shown.
                    editorsDataGrid.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    //Opening 'Edit Form Editors' dialog.
                    editorDialog = new PropertyGridDialog(homePage, "Edit Form Editors", true, true) { IsColumnPropertyEditorDialog = true };

                    // A fresh editor is fetched from the reopened dialog; the earlier reference
                    // belongs to the closed dialog.
                    approvalChainEditor = editorDialog.PropertyGrid.GetEditorByDataLabel<ApprovalLevelsEditor>(editorName);

                    //Verify that correct level count gets shown after editing created grid.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.CountLevels() == 2, $"Fail: Not getting expected level count on approvalChain Editor when editing created entity, expected level count as '2' but getting {approvalChainEditor.CountLevels()}");

                    //Verify that assignee stores correctly after editing created entity.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.GetLevel(1).AssigneeList.HasAssignee(group), $"Fail: Not getting expected group as assignee for first level when editing created entity, expected assignee as '{group}', but getting {string.Join("|", approvalChainEditor.GetLevel(1).AssigneeList.GetAllAssignees())}");

                    // After the MoveDown before saving, the stored order is the group at level 1
                    // and the account at level 2, which proves that reordering was saved.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.GetLevel(2).AssigneeList.HasAssignee(admin), $"Fail: Not getting expected account as assignee for second level when editing created entity, expected assignee as '{admin}', but getting {string.Join("|", approvalChainEditor.GetLevel(2).AssigneeList.GetAllAssignees())}");

                    approvalChainEditor.AddLevel();

                    //Verify level is get added.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.CountLevels() == 3, $"Fail: Not getting expected level count when adding a level, expected level count as '3' but getting {approvalChainEditor.CountLevels()}");

                    // Level 3 is new and empty after reopening, so the account added here is the
                    // only assignee it holds.
                    approvalChainEditor.GetLevel(3).AddAssignee(admin);

                    //Verify that assignee stores as soon as new level is added.
                    FrameworkUnitTestAssertion.Assert(approvalChainEditor.GetLevel(3).AssigneeList.HasAssignee(admin), $"Fail: Not getting expected account as assignee for third level when adding it after editing, expected assignee as '{admin}', but getting {string.Join("|", approvalChainEditor.GetLevel(3).AssigneeList.GetAllAssignees())}");
                }
                finally
                {
                    //Delete test data entity that we created
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This unit test verifies the functionality of the "AssigneeListEditor" editor.
        /// </summary>
        [Test]
        public void AssigneeListEditorTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                string adminAssigneeName = "admin@company.example";
                string groupAssigneeName = "Administrators";
                string editorName = "AssigneeListEditor";

                try
                {
                    PropertyGridDialog dialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    AssigneeListEditor assigneeListEditor = dialog.PropertyGrid.GetEditorByDataLabel<AssigneeListEditor>(editorName);

                    // The search uses the partial text "admin@co", while the check below expects
                    // the full account name, so this also tests that the search result resolves to
                    // the whole account.
                    assigneeListEditor.AssigneeList.AddAssignee("admin@co");

                    //Verify that account assignee gets added after selecting an account.
                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.HasAssignee(adminAssigneeName), $"Fail: Not getting expected account as assignee, expected assignee as '{adminAssigneeName}'");

                    // Picking a search result must clear the input box; leftover text would be
                    // typed in front of the next search.
                    assigneeListEditor.AssigneeList.AssertInputText(string.Empty, $"Fail: Input text does not gets empty after selecting a assignee by search 'admin@co'.");

                    // Wait for the spinner before fetching the editor again, so the fresh lookup
                    // sees the updated list.
                    dialog.WaitUntilSpinnerGone();

                    //IMP: After adding an assignee to a list now dialog's screenshot gets caputured, doing that algoritem cause stale element exception when we
                    //again get editor by it's data label.
                    assigneeListEditor = dialog.PropertyGrid.GetEditorByDataLabel<AssigneeListEditor>(editorName);

                    //Add assignee
                    assigneeListEditor.AssigneeList.AddAssignee(groupAssigneeName);

                    //IMP: This empty 'GetEditorByDataLabel' is getting used to prevent stale element exception.
                    //This exception is getting thrown because dialog's screenshot is being captured.
                    assigneeListEditor = dialog.PropertyGrid.GetEditorByDataLabel<AssigneeListEditor>(editorName);

                    //Verify that group assignee gets added after selecting a group.
                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.HasAssignee(groupAssigneeName), $"Fail: Not getting expected group as assignee, expected assignee as '{groupAssigneeName}'");

                    dialog.WaitUntilSpinnerGone();

                    // The list changed after the group was added, so the editor is fetched again
                    // before the remove.
                    assigneeListEditor = dialog.PropertyGrid.GetEditorByDataLabel<AssigneeListEditor>(editorName);

                    assigneeListEditor.AssigneeList.RemoveAssignee(adminAssigneeName);
                    // The count is still 2 after the removal: the removed assignee stays listed
                    // until the entity is saved.
                    assigneeListEditor.AssigneeList.AssertAssigneeCount(2, $"Fail: Not getting expected assignee count after removing a assignee.", 5);

                    // This saves the first dialog and reopens the entity from the grid; only the
                    // second dialog is used after this point.
                    PropertyGridDialog secondDialog = SaveAndEditCreatedEntity(driver, dialog, homePage, editorName);

                    assigneeListEditor = secondDialog.PropertyGrid.GetEditorByDataLabel<AssigneeListEditor>(editorName);

                    //Verify that assignee gets store after editing created entity.
                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.HasAssignee(groupAssigneeName), $"Fail: Not getting expected group as assignee when editing created entity, expected assignee as '{groupAssigneeName}'");

                    // After the save only the group remains, so the count drops from 2 to 1, which
                    // shows the removal was stored.
                    assigneeListEditor.AssigneeList.AssertAssigneeCount(1, $"Fail: Not getting expected assignee count after removing a assignee when editing created entity.", 5);

                    assigneeListEditor.AssigneeList.AddAssignee(adminAssigneeName);

                    //IMP: This empty 'GetEditorByDataLabel' is getting used to prevent stale element exception.
                    //This exception is getting thrown because dialog's screenshot is being captured.
                    assigneeListEditor = secondDialog.PropertyGrid.GetEditorByDataLabel<AssigneeListEditor>(editorName);

                    //Verify that account assignee gets added after parsing and creating entity.
                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.HasAssignee(adminAssigneeName), $"Fail: Not getting expected account as assignee when adding it after editing, expected assignee as '{adminAssigneeName}'");

                    assigneeListEditor.AssigneeList.AssertAssigneeCount(2, $"Fail: Not getting expected assignee count.", 5);

                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.IsAssigneeAdded(adminAssigneeName, 5), $"Fail: '{adminAssigneeName}' assignee is not added.");

                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.IsAssigneeAdded(groupAssigneeName, 5), $"Fail: '{groupAssigneeName}' assignee is not added.");

                    assigneeListEditor.AssigneeList.RemoveAssignee(adminAssigneeName);
                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.IsAssigneeRemoved(adminAssigneeName, 5), $"Fail: '{adminAssigneeName}' account assignee is not removed after removing it.");

                    // Removing an assignee keeps it in the list, where it can be restored, so the
                    // count stays at 2.
                    assigneeListEditor.AssigneeList.AssertAssigneeCount(2, $"Fail: Not getting expected assignee count after removing a account assignee.", 5);

                    // Restore only works on an assignee that was removed in this same dialog, so
                    // it must follow the removal above.
                    assigneeListEditor.AssigneeList.RestoreAssignee(adminAssigneeName);

                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.IsAssigneeAdded(adminAssigneeName, 5), $"Fail: '{adminAssigneeName}' account assignee is not added after restoring it.");

                    assigneeListEditor.AssigneeList.AssertAssigneeCount(2, $"Fail: Not getting expected assignee count after restoring a account assignee.", 5);

                    assigneeListEditor.AssigneeList.RemoveAssignee(groupAssigneeName);
                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.IsAssigneeRemoved(groupAssigneeName, 5), $"Fail: '{groupAssigneeName}' group assignee is not removed after removing it.");

                    // Same as for the account: removing the group leaves the count at 2 until a
                    // save.
                    assigneeListEditor.AssigneeList.AssertAssigneeCount(2, $"Fail: Not getting expected assignee count after removing a group assignee.", 5);

                    assigneeListEditor.AssigneeList.RestoreAssignee(groupAssigneeName);

                    FrameworkUnitTestAssertion.Assert(assigneeListEditor.AssigneeList.IsAssigneeAdded(groupAssigneeName, 5), $"Fail: '{groupAssigneeName}' group assignee is not added after restoring it.");

                    assigneeListEditor.AssigneeList.AssertAssigneeCount(2, $"Fail: Not getting expected assignee count after restoring a group assignee.", 5);
                }
                finally
                {
                    //Delete test data entity that we created
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This unit test verifies the functionality of the "AccountsPickerEditor" editor.
        /// </summary>
        [Test]
        public void AccountsPickerEditorTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                string admin = "admin@company.example";
                string designer = "designer@company.example";
                string editorName = "AccountsPickerEditor";
                try
                {
                    PropertyGridDialog editorDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    AccountsPickerEditor acountPicker = editorDialog.PropertyGrid.GetEditorByDataLabel<AccountsPickerEditor>(editorName);

                    acountPicker.AddAccount(designer);

                    //Verify that designer account gets added.
                    acountPicker.AssertAddedAccount(designer);

                    acountPicker.AddAccount(admin);

                    //Verify that admin account gets added as assignee.
                    acountPicker.AssertAddedAccount(designer, admin);

                    // Unlike the assignee list, the account picker drops the account at once, so
                    // one account remains after the spinner is gone.
                    acountPicker.RemoveAccount(designer);

                    acountPicker.WaitUntilSpinnerGone();

                    // The count is checked after waiting on the spinner, because the removal is
                    // applied asynchronously.
                    acountPicker.AssertAddedAccountCount(1, 10);

                    PropertyGridDialog secondDialog = SaveAndEditCreatedEntity(driver, editorDialog, homePage, editorName);

                    acountPicker = secondDialog.PropertyGrid.GetEditorByDataLabel<AccountsPickerEditor>(editorName);

                    //Verify that account assignee stores after editing created entity.
                    acountPicker.AssertAddedAccount(admin);

                    acountPicker.AddAccount(designer);

                    //Verify that changes on accounts editor gets updated after again opening editor dialog.
                    acountPicker.AssertAddedAccount(admin, designer);

                }
                finally
                {
                    //Delete test data entity that we created
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This unit test verifies the functionality of the "EntityPickerEditorForAccount" editor.
        /// </summary>
        [Test]
        public void EntityPickerEditorForAccountTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                string editorName = "EntityPickerEditorForAccount";

                // Nothing is saved in this test, so there is no cleanup block.
                PropertyGridDialog editorDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                EntityPickerEditor entityPickerEditor = editorDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>(editorName);

                entityPickerEditor.ClickOnPickButton();

                //Open Pick Entity dialog.
                PickEntityDialog pickEntityDialog = new PickEntityDialog(editorDialog, "Pick Entity");

                // Nodes must be expanded top-down: "System" is only shown after "All" has been
                // expanded.
                pickEntityDialog.TreeView.Expand("All");

                //Verify that 'All' category gets expanded after clicking on it.
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("All", true), "Fail: 'All' category does not expanded after clicking on it.");

                //Verify that correct folders are displaying under 'All' category.
                pickEntityDialog.TreeView.AssertChildNodes("All", new string[] { "System" }, $"Fail: Not getting correct folders under 'All' category");

                pickEntityDialog.TreeView.Expand("System");

                //Verify that 'System' category gets expanded after clicking on it.
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("System", true), "Fail: 'System' category does not expanded after clicking on it.");

                //Verify that correct folders are displaying under 'System' category.
                pickEntityDialog.TreeView.AssertChildNodes("System", new string[] { "Security" }, $"Fail: Not getting correct folders under 'Security' category");
            });
        }

        /// <summary>
        /// This unit test verifies the functionality of the 'BooleanEditor' editor.
        /// </summary>
        [Test]
        public void BooleanEditorTest()
        {
            string editorName = "BooleanEditor";
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The bool value is checked after saving and reopening the entity from the
                    // grid, then set back to false.
                    PropertyGridDialog editorDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    //Select 'BoolEditor'
                    BoolEditor boolEditor = editorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(editorName);

                    //Set value as true
                    boolEditor.Value = true;

                    //Verify that bool editor's value is set to true.
                    FrameworkUnitTestAssertion.Assert(boolEditor.Value, "Fail: Bool editor's value is not set to true.");

                    PropertyGridDialog secondDialog = SaveAndEditCreatedEntity(driver, editorDialog, homePage, editorName);

                    boolEditor = secondDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(editorName);

                    //Verify that bool editor's data gets saved after editing emtpy entity data from report.
                    FrameworkUnitTestAssertion.Assert(boolEditor.Value, "Fail: Bool editor's value is not set to true when editing created entity.");

                    boolEditor.Value = false;

                    //Verify that bool editor's data updates after editing emtpy entity data from report.
                    FrameworkUnitTestAssertion.Assert(!boolEditor.Value, "Fail: Bool editor's value is not set to false, after editing created entity.");

                    //'RuleBuilder_Rule_3' rule in 'BoolEditorTest' folder contains 'Set Null Test' rule shape.
                    RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(driver, "72e45ae5-bac2-11ea-aa37-408d5c973c5c", "BoolEditorTest", debugMode: true);

                    ruleDesignerPage.WaitForPortalSpinner();

                    //Open rule builder layer of 'When a Rule Evaluates to False'(rule builder layer index=2) branch.
                    ruleDesignerPage = ruleDesignerPage.OpenRuleBuilderLayer(2, 0);

                    //Verify that 'Throw Error if Null is Not Expected' editor is a boolean editor.

                    PropertyGridDialog propertyEditor = new PropertyGridDialog(".rule-layer", ruleDesignerPage);

                    BoolEditor setNullTestPropertyValueEditor = propertyEditor.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Throw Error if Null is Not Expected");

                    // The value is first set to false and later back to true, so that a save is
                    // seen in both directions and not only because of a default.
                    setNullTestPropertyValueEditor.Value = false;

                    //Close dialog
                    ruleDesignerPage.ClickLayerButton("Done").CloseRuleBuilderLayer();
                    // Closing saves the layer; waiting on the spinner keeps the reopen from
                    // reading the value from before the save.
                    ruleDesignerPage.WaitUntilSpinnerGone();

                    //Reopen rule builder dialog
                    ruleDesignerPage = ruleDesignerPage.OpenRuleBuilderLayer(2, 0);

                    //Verify that changed values on editors save correctly.
                    propertyEditor = new PropertyGridDialog(".rule-layer", ruleDesignerPage);

                    //Verify that bool editor's value is saved.
                    setNullTestPropertyValueEditor = propertyEditor.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Throw Error if Null is Not Expected");

                    FrameworkUnitTestAssertion.Assert(!setNullTestPropertyValueEditor.Value, $"Given value for 'Throw Error if Null is Not Expected' property does not getting saved");

                    setNullTestPropertyValueEditor.Value = true;

                    //Close dialog
                    ruleDesignerPage.ClickLayerButton("Done").CloseRuleBuilderLayer();
                    ruleDesignerPage.WaitUntilSpinnerGone();

                    //Reopen rule builder dialog
                    ruleDesignerPage = ruleDesignerPage.OpenRuleBuilderLayer(2, 0);

                    //Verify that changed values on editors save correctly.
                    propertyEditor = new PropertyGridDialog(".rule-layer", ruleDesignerPage);

                    //Verify that bool editor's value is saved.
                    setNullTestPropertyValueEditor = propertyEditor.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Throw Error if Null is Not Expected");

                    FrameworkUnitTestAssertion.Assert(setNullTestPropertyValueEditor.Value, $"Given value for 'Throw Error if Null is Not Expected' property does not getting saved");

                    //While number of folders exceeding the height of tree view, it cause unstabiliy for different action.
                    //Verify that layer gets resized, it ensure tree view is in it's mint height by resizing layer before refreshing tree view.
                    FrameworkUnitTestAssertion.Assert(ruleDesignerPage.ResizeRuleBuilderLayer(50), $"Fail: Rule builder layer does not get resized");
                }
                finally
                {
                    //Delete test data entity that we created
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This unit test verifies the functionality of the 'NullableBooleanEditor' editor.
        /// </summary>
        [Test]
        public void NullableBooleanEditorTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                string editorName = "NullableBooleanEditor";
                try
                {
                    PropertyGridDialog editorDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    //Select 'NulableBooleanEditor'
                    NullableBoolEditor boolEditor = editorDialog.PropertyGrid.GetEditorByDataLabel<NullableBoolEditor>(editorName);

                    //Set value as true
                    boolEditor.Value = true;

                    //Verify that null bool editor's value is set to true.
                    FrameworkUnitTestAssertion.Assert(boolEditor.HasCheckBoxValue(true), "Fail: Null bool editor's value is not set to true.");

                    PropertyGridDialog secondDialog = SaveAndEditCreatedEntity(driver, editorDialog, homePage, editorName);

                    boolEditor = secondDialog.PropertyGrid.GetEditorByDataLabel<NullableBoolEditor>(editorName);

                    //Verify that null bool editor's data gets saved after editing emtpy entity data from report.
                    FrameworkUnitTestAssertion.Assert(boolEditor.HasCheckBoxValue(true), "Fail: Null bool editor's value is not set to true when editing created entity.");

                    // Null is saved with a second save-and-reopen, because it is the state most
                    // easily lost when stored.
                    boolEditor.Value = null;

                    //Verify that null bool editor's data updates after editing emtpy entity data from report.
                    FrameworkUnitTestAssertion.Assert(boolEditor.HasCheckBoxValue(null), "Fail: Null bool editor's value is not set to null when setting it to null, after editing created entity.");

                    // The open second dialog is passed in, so this call saves it and reopens the
                    // entity once more.
                    secondDialog = SaveAndEditCreatedEntity(driver, secondDialog, homePage, editorName);

                    boolEditor = secondDialog.PropertyGrid.GetEditorByDataLabel<NullableBoolEditor>(editorName);

                    //Verify that null bool editor's data gets saved after editing emtpy entity data from report.
                    FrameworkUnitTestAssertion.Assert(boolEditor.HasCheckBoxValue(null), "Fail: Null bool editor's value is not set to null when editing created entity.");

                    // False is only checked in the dialog and not saved; the cleanup then deletes
                    // the entity.
                    boolEditor.Value = false;

                    //Verify that null bool editor's data updates after editing emtpy entity data from report.
                    FrameworkUnitTestAssertion.Assert(boolEditor.HasCheckBoxValue(false), "Fail: Null bool editor's value is not set to false when setting it to false, after editing created entity.");
                }
                finally
                {
                    //Delete test data entity that we created
                    DeleteCreatedEntity(editorName);
                }
            });
        }

        /// <summary>
        /// This unit test verifies the functionality of the 'CalendarEditor' editor.
        /// </summary>
        [Test]
        public void CalendarEditorTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                string editorName = "CalendarEditor";
                try
                {
                    PropertyGridDialog editorDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorName);

                    //Select 'CalendarEditor'
                    CalendarEditor calendarEditor = editorDialog.PropertyGrid.GetEditorByDataLabel<CalendarEditor>(editorName);

                    //Verify that editor shows current date by default.
                    FrameworkUnitTestAssertion.Assert(calendarEditor.HasDate(DateTime.Now), $"Fail: Current date is not selected on calendar editor, expected selected date as '{DateTime.Now}' but getting '{calendarEditor.Value}'.");

                    // A date well in the past, so it can never equal the default value above.
                    DateTime setDate = new DateTime(1995, 6, 12);

                    //Set value as 12-06-1995.
                    calendarEditor.Value = setDate;

                    //Verify that correct date is selected on calendar editor after setting specific date.
                    FrameworkUnitTestAssertion.Assert(calendarEditor.HasDate(setDate), $"Fail: Correct date is not selected on calendar editor after selecting it, expected selected date as '{setDate}' but getting '{calendarEditor.Value}'.");

                    PropertyGridDialog secondDialog = SaveAndEditCreatedEntity(driver, editorDialog, homePage, editorName);

                    calendarEditor = secondDialog.PropertyGrid.GetEditorByDataLabel<CalendarEditor>(editorName);

                    //Verify that correct date is selected on calendar editor after editing entity from report.
                    FrameworkUnitTestAssertion.Assert(calendarEditor.HasDate(setDate), $"Fail: Correct date is not selected on calendar editor when editing created entity, expected selected date as '{setDate}' but getting '{calendarEditor.Value}'.");

                    // February 2018 is now the month on display; the inactive-day steps below
                    // depend on that month.
                    setDate = new DateTime(2018, 2, 2);

                    //Set timestamp as 02-02-2018.
                    calendarEditor.Value = setDate;

                    //Verify that correct date is selected on calendar editor after editing created entity.
                    FrameworkUnitTestAssertion.Assert(calendarEditor.HasDate(setDate), $"Fail: Correct date is not selected on calendar editor when selecting after editing created entity, expected selected date as '{setDate}' but getting '{calendarEditor.Value}'.");

                    //Verufy that in-active dates goes to very previous month.
                    //Select 28th date from in-active date.
                    calendarEditor.Calendar.SelectInactiveDay(28);

                    setDate = new DateTime(2018, 1, 28);

                    FrameworkUnitTestAssertion.Assert(calendarEditor.HasDate(setDate), $"Fail: Correct date is not selected on calendar editor after selecting 28 inactive date, expected selected date as '{setDate}' but getting '{calendarEditor.Value}'.");

                    //Select 31st date from in-active date.
                    calendarEditor.Calendar.SelectInactiveDay(31);

                    setDate = new DateTime(2017, 12, 31);

                    FrameworkUnitTestAssertion.Assert(calendarEditor.HasDate(setDate), $"Fail: Correct date is not selected on calendar editor after selecting 31 inactive date, expected selected date as '{setDate}' but getting '{calendarEditor.Value}'.");

                    //Select 4th date from in-active date.
                    calendarEditor.Calendar.SelectInactiveDay(4);

                    setDate = new DateTime(2018, 1, 4);

                    FrameworkUnitTestAssertion.Assert(calendarEditor.HasDate(setDate), $"Fail: Correct date is not selected on calendar editor after selecting 4 inactive date, expected selected date as '{setDate}' but getting '{calendarEditor.Value}'.");
                }
                finally
                {
                    //Delete test data entity that we created
                    DeleteCreatedEntity(editorName);
                }
            });
        }
    }
}
