/*
 * UI tests that drive a remote Selenium browser through the flow designer. They cover recycling
 * deleted steps, picking and assigning forms, constant and flow-selected input mappings,
 * connecting steps, debugging, and user-defined type actions. Each test runs inside
 * WebTestRunner.RunTest, builds a FlowDesignerPage for a known folder and flow, and works the
 * toolbox, canvas, property sidebar and dialogs through page objects, asserting with
 * FrameworkUnitTestAssertion. Several tests open the same stored test flow, so the recycle bin
 * test reverts it to a checkpoint however it ends. Static helpers select an integration type, open
 * the integration page in a second window, create a flow from the home page, and check a form
 * step's assignees.
 */
namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    using JaltaTec.UnitTests.Web.Designers.Rule;
    using JaltaTec.UnitTests.Web.PageModels;
    using JaltaTec.UnitTests.Web.PageModels.Common;
    using JaltaTec.UnitTests.Web.PageModels.Common.Action;
    using JaltaTec.UnitTests.Web.PageModels.Dialogs;
    using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
    using JaltaTec.UnitTests.Web.PageModels.PageControls;
    using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
    using Decisions.UnitTests.Web.Designers;
    using Decisions.UnitTests.Web.Designers.InputDataDesigner;
    using Decisions.UnitTests.Web.PageModels;
    using Decisions.UnitTests.Web.PageModels.Dialogs;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;
    using Newtonsoft.Json.Linq;
    using NUnit.Framework;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Remote;
    using System;
    using System.Drawing;
    using System.Linq;
using Torsanix.UnitTests.Web.PageModels.Dialogs;

    [FrameworkUnitTestCategory(tags: new[] { "Designer", "Flow Designer" })]
    [TestFixture]
    public partial class FlowDesignerTests : BaseUnitTest
    {
        // Identifiers of the shared designer test flow and its folder, used by several tests here;
        // the recycle bin test restores that flow from a checkpoint when it finishes.
        private const string TEST_DESIGNER_FLOW_ID = "d47fdf10-c25f-11e9-9eb6-902b34b80ee3";
        private const string FLOW_DESIGNER_TEST_FOLDER_ID = "c2c16337-c25f-11e9-9eb6-902b34b80ee3";
        // Identifier of the flow that ConnectStepsTest opens and then fills with an input and a
        // new step.
        private const string EMPTY_FLOW_ID = "58cf330a-9e74-11eb-aa99-408d5c973c5c";

        /// <summary>
        /// UI Test Case: FD - UID21 
        /// </summary>
        [Test]
        public void RecycleBinTest()
        {
            // UID21 : Verify that whenever a user deletes a step from the designer, the step should be added to the tool box under the Recycle bin node.
            WebTestRunner.RunTest((remoteDriver) => 
            {
                /// Open a flow in flow designer.
                FlowDesignerPage designer = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                // The header name check confirms the intended flow is loaded before anything on it
                // is changed.
                designer.WaitUntilSpinnerGone();
                designer.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header.");
                try
                {
                    string recycleBinNode = "[Recycle Bin]";
                    // Baseline check: the recycle bin node must be absent before any step is
                    // deleted, so that its later appearance can be tied to the deletion.
                    FrameworkUnitTestAssertion.Assert(!designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(recycleBinNode, matchExact: false),
                        $"Fail: '{recycleBinNode}' node is displayed under the tool box, even when no step is deleted on the flow designer.");

                    /// Drag the 'Show Popup' step from the toolbox onto the canvas and fill the value in constant mode. Save the flow.
                    designer.LeftSideBar.ToolBox.DragAndDropOnCanvas("Show Popup", new Point(100, 400));
                    // The property sidebar loads after the drop, so editors are looked up only
                    // once it finishes.
                    designer.RightSideBar.WaitForLoading();
                    MappingTypeSelectorEditor dynamicPropertyEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Message");
                    // Switching Message to constant mode exposes the Value string editor used
                    // next; 'Testing' is the value every later check expects the recycled step to
                    // keep.
                    dynamicPropertyEditor.SelectMappingType(MappingType.Constant);
                    StringEditor stringEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Value");
                    stringEditor.Text = "Testing";
                    FrameworkUnitTestAssertion.Assert(stringEditor.MatchTextWithWait("Testing"),
                        $"Fail: Not getting entered constant 'Message', expected 'Testing', but getting '{stringEditor.Text}'.");
                    designer.Header.Save();
                    SaveDialog saveDialog = new SaveDialog(designer, "Save Flow");
                    saveDialog.Save();

                    /// Delete the 'Show Popup' step from the designer and check under the 'Recycle Bin' node into toolbox. The 'Show Popup' step should be added to it.
                    designer.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                    // The step is picked by its canvas name in the steps explorer, which makes it
                    // the target of the step action layer's Delete.
                    designer.LeftSideBar.StepExplorer.NodeTree.Click("Show Popup 1");
                    designer.Canvas.StepActionLayer.SelectActionOnStep("Delete");
                    designer.WaitUntilSpinnerGone();

                    // After one deletion the bin node must now exist.
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(recycleBinNode, matchExact: true),
                       $"Fail: '{recycleBinNode}' node is displayed under the tool box, even when no step is deleted on the flow designer.");
                    designer.LeftSideBar.ToolBox.NodeTree.Click(recycleBinNode);
                    // Only the leading part of the recycled node's text; the checks below match it
                    // as a substring rather than exactly.
                    string deletedStepText = "Show Popup 1[Do Popup Step] by admin@company.example";
                    designer.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount(recycleBinNode, 1,
                       $"Fail: Not getting correct count of steps under {recycleBinNode} node.");
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.HasChildNode(recycleBinNode, deletedStepText, matchExact: false),
                        $"Fail: '{deletedStepText}' node is not present under the '{recycleBinNode}' node after deleting 'Show Popup' step.");
                    // The full node text is captured because DragAndDropOnCanvas needs that exact
                    // label to restore the recycled step.
                    string dataStepVarName = designer.LeftSideBar.ToolBox.NodeTree.GetChildrenNodes(recycleBinNode).FirstOrDefault(s => s.Contains(deletedStepText));

                    /// Save the working flow by clicking on save and again drag the deleted step onto the canvas to check its properties.
                    designer.Header.Save();
                    new SaveDialog(designer, "Save Flow").Save();
                    // Dragging the recycled entry back onto the canvas recreates the step, and the
                    // check below expects it to still hold the constant 'Testing'.
                    designer.LeftSideBar.ToolBox.DragAndDropOnCanvas(dataStepVarName, new Point(100, 400));
                    designer.RightSideBar.WaitForLoading();

                    stringEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Value");
                    FrameworkUnitTestAssertion.Assert(stringEditor.MatchTextWithWait("Testing"),
                        $"Fail: Not getting entered constant 'Message' after taking '{dataStepVarName}' onto the designer, expected 'Testing', but getting '{stringEditor.Text}'.");
                    // Delete acts on the restored step just dropped, so the bin then holds 2
                    // entries: the first deletion plus this one.
                    designer.Canvas.StepActionLayer.SelectActionOnStep("Delete");
                    designer.WaitUntilSpinnerGone();
                    designer.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount(recycleBinNode, 2,
                       $"Fail: Not getting correct count of steps under {recycleBinNode} node.");

                    /// Close the designer. Reopen the designer and again check the 'Recycle Bin' node under toolbox. 
                    designer.Header.Close();
                    // DontSave discards the second deletion, so after reopening the bin is
                    // expected to hold 1 entry again, as stored at the earlier save.
                    new SaveDialog(designer, "Save Flow").DontSave();
                    designer.WaitUntilDesignerClosed();
                    HomePage homePage = new HomePage(remoteDriver);
                    // The flow is reopened through the home page row action, and a fresh
                    // FlowDesignerPage is built because the previous one belonged to the closed
                    // designer.
                    homePage.ListPageGridView.ExecuteActionForRow("DesignerTestFlow", "Edit Flow");
                    designer = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(recycleBinNode, matchExact: true), $"Fail: '{recycleBinNode}' node is displayed under the tool box, even when no step is deleted on the flow designer.");
                    designer.LeftSideBar.ToolBox.NodeTree.Click(recycleBinNode);
                    designer.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount(recycleBinNode, 1,
                       $"Fail: Not getting correct count of steps under {recycleBinNode} node, after editing the form again.");

                    /// Now drag again and drop the 'Show Popup' step onto canvas and check whether it contains the correct constant value or not.
                    dataStepVarName = designer.LeftSideBar.ToolBox.NodeTree.GetChildrenNodes(recycleBinNode).FirstOrDefault(s => s.Contains(deletedStepText));
                    // The node text is read again from the reopened tree, so the entry that
                    // persisted across close and reopen is the one restored and checked.
                    designer.LeftSideBar.ToolBox.DragAndDropOnCanvas(dataStepVarName, new Point(100, 400));
                    designer.RightSideBar.WaitForLoading();
                    stringEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Value");
                    FrameworkUnitTestAssertion.Assert(stringEditor.MatchTextWithWait("Testing"),
                        $"Fail: Not getting entered constant 'Message' after taking '{dataStepVarName}' onto the designer, expected 'Testing', but getting '{stringEditor.Text}'.");
                }
                finally
                {
                    // Runs even when an assertion fails, returning the shared test flow to its
                    // checkpoint so later tests that open it by TEST_DESIGNER_FLOW_ID start from
                    // the same content.
                    designer.RevertToCheckPoint("DesignerTestFlowCheckpoint");
                }
            });
        }

        // Adds a Show Form step and picks an existing form through the pick dialog's Project tab;
        // at least one item must be listed there, and the first one (index 0) is taken.
        [Test]
        public void PickFormFromProject()
        {
            WebTestRunner.RunTest(remoteDriver => 
            {
                FlowDesignerPage flowDesigner = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                flowDesigner.LeftSideBar.ToolBox.DragAndDropOnCanvas("Show Form", new Point(100, 150));
                flowDesigner.RightSideBar.WaitForLoading();
                flowDesigner.RightSideBar.Properties.ClickOnAction("Pick or Create Form");
                EitherOrDialog eitherOrDialog = new EitherOrDialog(flowDesigner, "Create or Pick Form");
                PickElementRegistrationDialog pickForm = eitherOrDialog.Pick<PickElementRegistrationDialog>("Pick Existing");
                FrameworkUnitTestAssertion.Assert(pickForm.Project.HasAnyItem(), $"Any form is not displaying in Unit Tests Project tab");
                pickForm.Project.SelectItem(0);
                pickForm.Pick();
                flowDesigner.WaitUntilSpinnerGone();
                flowDesigner.Header.ClickOnCloseIcon();
            });
        }

        // Replaces the admin assignee with the designer user on AssignmentForm, then checks that
        // AssignmentWithDataGrid still has the admin assignee, so an edit on one step does not
        // carry over to another.
        [Test]
        public void MultipleAssignedFormTest()
        {
            // Open a flow in flow designer.
            WebTestRunner.RunTest((remoteDriver) => 
            {
                // Opens a flow in a different folder from the shared test flow, using fixed folder
                // and flow identifiers.
                FlowDesignerPage designer = new FlowDesignerPage(remoteDriver, "7805398e-601c-11e8-9e7d-902b34b80ee3", "98860e7a-09d5-11ea-97de-902b34399dbf");
                designer.WaitUntilSpinnerGone();
                designer.Header.AssertEntityName("FlowToAssignMultipleAssignmentsToAdmin", "Fail: Correct flow name is not displayed on the designer header.");

                designer.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                designer.LeftSideBar.StepExplorer.NodeTree.Click("AssignmentForm");
                designer.RightSideBar.WaitForLoading();

                AssigneeListEditor assignmentFormEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<AssigneeListEditor>("Assign To");
                string adminAssignee = "admin@company.example";
                FrameworkUnitTestAssertion.Assert(assignmentFormEditor.AssigneeList.IsAssigneeAdded(adminAssignee), $"Fail: '{adminAssignee}' is not assigned to the AssignmentForm.");
                assignmentFormEditor.AssigneeList.RemoveAssignee(adminAssignee);
                string designerUserAssignee = "designer@company.example";
                assignmentFormEditor.AssigneeList.AddAssignee(designerUserAssignee);
                FrameworkUnitTestAssertion.Assert(assignmentFormEditor.AssigneeList.IsAssigneeAdded(designerUserAssignee), $"Fail: '{designerUserAssignee}' is not assigned to the AssignmentForm.");

                // Switching to the other form step and back shows that each step keeps its own
                // list: the data grid step still has the admin, and the edited step has the
                // designer user.
                CheckAssignee(designer, "AssignmentWithDataGrid", adminAssignee);
                CheckAssignee(designer, "AssignmentForm", designerUserAssignee);

                // The pair is repeated so each value is read again after the other step has been
                // selected, confirming that it holds across more than one switch.
                CheckAssignee(designer, "AssignmentWithDataGrid", adminAssignee);
                CheckAssignee(designer, "AssignmentForm", designerUserAssignee);
            });
        }

        // Debugs the flow with its stored constant, edits a constant nested two dialogs deep, then
        // debugs again; the rule step's evaluation changes from 'red Equals red' (true) to 'red
        // Equals blue' (false).
        [Test]
        public void TestConstantMappingInsideBuildDataMapping()
        {
            WebTestRunner.RunTest(driver => 
            {
                FlowDesignerPage designer = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "197b156e-7131-11eb-894c-00155d0af02e");
                designer.Header.Debug().StartDebugging();
                FlowDebuggerPage debuggerPage = new FlowDebuggerPage(driver);
                // Index 0 selects the first StringEquals node in the debugger tree, and evaluation
                // 0 of the rule step must show its two compared values.
                debuggerPage.SelectTreeNode("StringEquals", 0);
                debuggerPage.EnsureLogicalResult(true);
                debuggerPage.EnsureRuleStepEval(0, "red Equals red");
                debuggerPage.Close();

                // Selects, by step identifier, the step whose ThemeData input holds the Colors
                // list.
                designer.Canvas.SelectStep("ece9f0a5-990c-40c4-a83b-fc6c55222b47");
                designer.RightSideBar.WaitForLoading();
                var themData = designer.RightSideBar.Properties.GetEditorByDataLabel<GridPopupEditor>("ThemeData");
                themData.PickValue();
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(designer, "Edit", true, true);
                var colorsEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Colors");
                // Edits the first Colors entry, at index 0, whose Color value is the one the
                // second debug run compares.
                colorsEditor.Edit(0);
                PropertyGridDialog propertyGridDialogColors = new PropertyGridDialog(designer, "Edit Colors", true, true);
                var colorsTextEditor = propertyGridDialogColors.PropertyGrid.GetEditorByDataLabel<StringEditor>("Color");
                colorsTextEditor.Clear();
                colorsTextEditor.Text = "blue";
                // Dialogs are submitted innermost first: Edit Colors was opened from Edit, so it
                // is submitted and awaited before the outer dialog.
                propertyGridDialogColors.SubmitValueOnPropertyGrid();
                propertyGridDialogColors.WaitUntilSpinnerGone();
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.WaitUntilSpinnerGone();

                // The second debug run uses the edited constant, so the same rule now reads 'red
                // Equals blue' and must be false.
                designer.Header.Debug().StartDebugging();
                debuggerPage = new FlowDebuggerPage(driver);
                debuggerPage.SelectTreeNode("StringEquals", 0);
                debuggerPage.EnsureLogicalResult(false);
                debuggerPage.EnsureRuleStepEval(0, "red Equals blue");
                debuggerPage.Close();
            });
        }

        // Builds a small flow on the empty flow: it adds a CharArray input and a Show Popup step,
        // wires the step between two existing steps, and debugs with a string input.
        [Test]
        public void ConnectStepsTest()
        {
            // Fixed identifiers of the two existing steps that the new popup is connected between.
            string startStepId = "1f8a6465-fcf4-4f96-bc62-2cefbb366f86";
            string endStepId = "80765851-975f-40fb-9cfd-247997b070ee";
            WebTestRunner.RunTest(driver => 
            {
                FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, EMPTY_FLOW_ID);
                DataDesignerPage inputDataDesignerPage = flowDesigner.OpenInputDataDesigner();
                // Adds a flow input named CharArray of type Char; it appears later as 'Char Array'
                // in the pick dialog and in the debug inputs.
                inputDataDesignerPage.ListView.AddRow("CharArray", "Char");
                inputDataDesignerPage.SaveAndClose();

                // DragAndDropOnCanvas returns the new step's identifier, which is used below to
                // connect it.
                string createdStepId = flowDesigner.LeftSideBar.ToolBox.DragAndDropOnCanvas("Show Popup", new Point(300, 200));
                flowDesigner.RightSideBar.WaitForLoading();
                MappingTypeSelectorEditor inputSelectorEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Subject");
                inputSelectorEditor.SelectMappingType(MappingType.Constant);
                // After switching to Constant mode, the constant editor is looked up by data path
                // Inputs > Subject > Subject__constant.
                var constantEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<SuggestStringEditor>("Inputs", "Subject", "Subject__constant");
                constantEditor.Text = "test";

                var builtInListEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Message");
                builtInListEditor.SelectMappingType(MappingType.SelectFromFlow);
                PickDataForInputDialog pickDataForInputDialog = new PickDataForInputDialog(flowDesigner, "Message");
                // Maps Message to the First element of the Char Array input.
                pickDataForInputDialog.SelectProperty("Char Array");
                pickDataForInputDialog.SelectProperty("First");
                pickDataForInputDialog.WaitUntilSpinnerGone();
                pickDataForInputDialog.Done();
                pickDataForInputDialog.IsDialogClosed();

                // The start step connects to the popup as an error connection, and the popup
                // connects to the end step as a normal one.
                flowDesigner.Canvas.ConnectSteps(startStepId, createdStepId, connectAsError: true);
                flowDesigner.Canvas.ConnectSteps(createdStepId, endStepId, connectAsError: false);

                DebugDialog debugDialog = flowDesigner.Header.Debug();
                // Worked example: 'zadmin' is entered as a string; split into the characters z, a,
                // d, m, i, n, First picks 'z', which the popup notification must contain.
                debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<CharArrayEditor>("Char Array").Value = "zadmin";
                debugDialog.StartDebugging();
                NotificationBox notificationBox = new NotificationBox(flowDesigner);
                FrameworkUnitTestAssertion.Assert(notificationBox.HasExpectedContent("z"), $"Provided string to char array editor is not splitting into char array");
            });
        }

        // Drops the Create action of the user-defined Bikes entity, sets Item to Create to Ignore
        // and Folder Id to a constant folder, checks that the input mapping dialog lists both
        // inputs, and opens the debug dialog.
        [Test]
        public void UserDefinedTypesFolderIDTest()
        {
            // UID48: Verify that the Folder ID input parameter is ignored when adding the component to the canvas. 
            WebTestRunner.RunTest(remoteDriver =>  
            {
                // UID25: Verify that the user is able to view the user defined types under the toolbox.
                FlowDesignerPage designerPage = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                designerPage.LeftSideBar.ToolBox.NodeTree.Expand("User Defined Types");
                // The type tree loads lazily, so these visibility checks allow up to five scroll
                // attempts and lazy loading.
                FrameworkUnitTestAssertion.Assert(designerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Entities", matchExact: true, scrollAttempts: 5, isLazyLoaded: true), 
                    $"Fail: 'Entities' node is not displayed after expanding 'User Defined Types' node under the tool box.");
                
                designerPage.LeftSideBar.ToolBox.NodeTree.Expand("Entities");
                FrameworkUnitTestAssertion.Assert(designerPage.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Bikes", matchExact: true, scrollAttempts: 5, isLazyLoaded: true), 
                    $"Fail: 'Bikes' node is not displayed after expanding 'Entities' node under the tool box.");
                designerPage.LeftSideBar.ToolBox.NodeTree.Expand("Bikes");

                /// UID19: Verify that clicking the Create property under an action step opens the designer properly.
                designerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Create", new Point(100, 100));
                designerPage.RightSideBar.WaitForLoading();
                // Change the input mapping of 'Item to Create' input to Ignore
                MappingTypeSelectorEditor dynamicPropertyEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Item to Create");
                dynamicPropertyEditor.SelectMappingType(MappingType.Ignore);
                designerPage.WaitUntilSpinnerGone();
                // The selected mapping type is read back as display text and compared with
                // 'Ignore'.
                string selectedMappingType = dynamicPropertyEditor.SelectedMappingType;
                FrameworkUnitTestAssertion.Assert(selectedMappingType == "Ignore",
                    $"Fail: Not getting 'Ignore' as selected mapping type for 'Item to Create' mapping editor after selecting it, getting selected mapping type as '{selectedMappingType}'.");
                
                // Change the input mapping of 'Folder Id' input to Constant
                dynamicPropertyEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Folder Id");
                dynamicPropertyEditor.SelectMappingType(MappingType.Constant);
                // The folder picker is reached by data path under the constant Folder Id input.
                FolderPickerEditor folderPicker = designerPage.RightSideBar.Properties.GetEditorByDataPath<FolderPickerEditor>("Inputs", "Folder Id", "Folder Id__constant");
                folderPicker.ClickOnPickButton();
                PickEntityDialog pickEntityDialog = new PickEntityDialog(designerPage, "Select Folder");
                // Searching narrows the folder tree before the folder node is clicked.
                pickEntityDialog.Searchbox.Text = "Designer Page Filter Test";
                pickEntityDialog.Searchbox.Submit();
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Designer Page Filter Test", matchExact: true, scrollAttempts: 5),
                    $"Fail: 'Designer Page Filter Test' folder is not displayed after searching for it on pick entity dialog.");

                pickEntityDialog.TreeView.Click("Designer Page Filter Test");
                pickEntityDialog.ClickOnPickButton();
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(),
                    $"Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");

                // The wait-based match allows the picker time to update after the dialog closes.
                FrameworkUnitTestAssertion.Assert(folderPicker.MatchSelectedEntityWithWait("Designer Page Filter Test"),
                    $"Fail: Not getting 'Designer Page Filter Test' folder as selected after selecting it, but getting selected folder as '{folderPicker.SelectedEntity}'.");
                    
                // Opening input mapping dialog 
                designerPage.RightSideBar.Properties.ClickOnAction("Edit Input Mappings (2)");
                // The action label carries the input count (2), and the dialog, titled after the
                // step, must show exactly two input nodes: Item to Create and Folder Id.
                InputMappingDialog inputMappingDialog = new InputMappingDialog(designerPage, "Create Bikes");
                inputMappingDialog.WaitUntilSpinnerGone();
                inputMappingDialog.AssertNumberOfInputNodes(2);
                inputMappingDialog.Close();
                FrameworkUnitTestAssertion.Assert(inputMappingDialog.IsDialogClosed(),
                    $"Fail: Input mapping dialog does not get closed after clicking on its cross icon.");

                // Clicks the canvas at (300, 300) and waits for the spinner before the debug
                // dialog is opened.
                designerPage.Canvas.SelectCanvasElementByPoint(new Point(300, 300));
                designerPage.WaitUntilSpinnerGone();
                designerPage.Header.Debug();
                designerPage.WaitUntilSpinnerGone();
                // The debug dialog is located by using the flow's name as its title, and it must
                // be displayed; debugging itself is not started.
                DebugDialog debugDialog = new DebugDialog(designerPage, "DesignerTestFlow");
                FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogDisplayed(), $"Fail: Debug dialog is not displayed.");
            });
        }

        // Opens the integration settings layer and checks that the Integration Type list offers
        // API Service, User Interface, Webhook and None. It then selects selectItem and compares
        // the editor text with it exactly, so the argument must match a listed option's text.
        public static void SelectIntegrationType(BaseDesignerPage designer, string selectItem)
        {
            designer.ClickOnConfigureIntegration();
            FrameworkUnitTestAssertion.Assert(designer.IsIntegrationSettingsLayerDisplayed(), 
                $"Fail: Integration Settings Layer is not displayed after clicking on 'Configure Integration'.");

            ComboEditor integrationTypeEditor = designer.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Integration Type");
            integrationTypeEditor.ClickOnDropDownButton();
            string[] expectedOptions = new string[] { "API Service", "User Interface", "Webhook", "None" };
            integrationTypeEditor.AssertListItems(expectedOptions);
            integrationTypeEditor.SelectItem(selectItem);
            string selectedItem = integrationTypeEditor.Text;
            FrameworkUnitTestAssertion.Assert(selectedItem == selectItem,
                $"Fail: '{selectItem}' integration type is not selected on list when clicking on it.");
        }

        // Opens the entity's view in a second browser window and checks that its integration
        // details header shows entityName and entityType. It expands additional options, then
        // closes that window and switches the driver back, so later calls act on the designer
        // again.
        public static void ViewIntegrationPage(BaseDesignerPage designerPage, string entityName, string entityType)
        {
            designerPage.View();
            // Waits for the header's saving state to finish before switching windows.
            designerPage.Header.WaitForSaving();
            NewWindowPage newWindow = designerPage.SwitchToNextWindow();
            IntegrationDetailsPage integrationDetailsPage = new IntegrationDetailsPage(designerPage);
            integrationDetailsPage.AssertHeaderTitle(entityName, entityType);
            integrationDetailsPage.ExpandAdditionalOptions();
            newWindow.Close();
            designerPage.SwitchBack();
        }

        /// <summary>
        /// Creates a new flow from the home page and opens it in the flow designer.
        /// </summary>
        private static void CreateFlow(RemoteWebDriver driver,
            AbstractUserContext userContext,
            string flowName,
            HomePage homePage,
            out string flowID,
            out FlowDesignerPage designer)
        {
            /// Open home page and click on Create Flow button.
            PortalActionsBar flowProjectPage = new PortalActionsBar(homePage);
            // The action bar must finish loading before its Create Flow action can be clicked.
            FrameworkUnitTestAssertion.Assert(flowProjectPage.ActionBar.IsActionBarLoadedWithWait(),
                $"Fail: Portal action bar not loaded on {"Designer Project".ToLower()}.");
            flowProjectPage.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Flow");

            // Select Create New and set the name of the new flow.
            CreateEntityDialog createDecision = new EitherOrDialog(homePage, "Create Flow").Create<CreateEntityDialog>("Create New");
            // Chooses the Flow template after Create New is picked in the either-or dialog.
            createDecision.SelectTemplate("Flow");
            var createEntityDialog = new CreateEntityNameDialog(homePage, "Create Default");
            FrameworkUnitTestAssertion.Assert(createEntityDialog.NameHasFocus,
                "Fail: Name field does not has focus on create flow entity name dialog.");
            // Clears the name and checks the required-name validation message, presses Create once
            // with the name empty, then enters flowName and presses Create again.
            createEntityDialog.ClearName();
            createEntityDialog.EnsureHasRequiredValidaion("Name cannot be empty");
            createEntityDialog.Create();
            createEntityDialog.Name = flowName;
            createEntityDialog.Create();

            // Wait untill designer has been loaded.
            homePage.WaitForPortalSpinner();
            // The designer page object is bound by flow name, because the new flow's identifier is
            // only looked up afterwards.
            designer = new FlowDesignerPage(driver, flowName);
            // Once the header shows flowName, the identifier is read from configuration storage by
            // searching a folder by name, so if names repeat the first match is used.
            FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == flowName,
                $"Fail: Correct flow name is not displayed on designer header, expected '{flowName}' but getting '{designer.Header.DesignerEntityName}'");
            // Get the element registration of created flow.
            ElementRegistration registration = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, 
                "MY__DESIGNS__FOLDER__ID", flowName).FirstOrDefault();

            // Get flow id
            flowID = registration.GetEntityId();
        }

        // Selects the named step in the steps explorer and asserts that its Assign To list
        // contains assignee; the steps explorer must already be open, as MultipleAssignedFormTest
        // toggles it first.
        private static void CheckAssignee(FlowDesignerPage flowDesigner, string form, string assignee)
        {
            flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click(form);
            flowDesigner.RightSideBar.WaitForLoading();
            AssigneeListEditor assigneListEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<AssigneeListEditor>("Assign To");
            FrameworkUnitTestAssertion.Assert(assigneListEditor.AssigneeList.IsAssigneeAdded(assignee), $"Fail: '{assignee}' is not assigned to the {form}.");
        }
    }
}
