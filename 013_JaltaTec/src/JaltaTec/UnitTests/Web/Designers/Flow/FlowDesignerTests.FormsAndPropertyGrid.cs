/*
 * UI tests that drive a browser-hosted flow designer through page-model classes over a Selenium
 * WebDriver. Each test hands a lambda to WebTestRunner.RunTest, opens a FlowDesignerPage for a
 * folder id and a flow id, and waits for a spinner or for side-bar loading. It then works the
 * canvas, the left side bar (steps explorer or toolbox), the right-side property grid and its
 * editors, and dialogs or extra browser windows. Results are checked with
 * FrameworkUnitTestAssertion, and each check carries its own failure message. A property grid is
 * only read after RightSideBar.WaitForLoading, and a switch to another window is followed by
 * SwitchBack before the designer is used again. The end-form test deletes the form it creates in a
 * finally block, using the configuration storage service and the ORM.
 */
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.Designers.Rule;
using Decisions.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Action;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Drawing;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor;
using System.Linq.Expressions;

namespace JaltaTec.UnitTests.Web.Designers.Flow {
    public partial class FlowDesignerTests : BaseUnitTest {

        /// <summary>
        /// Sets the Url input of an external form step and runs the flow, expecting a new window at
        /// that URL. It then clears the Url and expects a validation message, the Run Flow dialog
        /// and no new window. Last, it opens the step's integration details in a new window and
        /// checks that page's header title.
        /// </summary>
        [Test]
        //114129
        public void ExternalFormTest() {
            WebTestRunner.RunTest(
                (driver) => {
                    // Both ids are passed as plain strings: the first in the position other tests
                    // use for the folder, the second for the flow.
                    FlowDesignerPage flowPage = new FlowDesignerPage(driver,
                        "2794f133-fadd-11e4-8b15-88532e0aaabd",
                        "fbab6503-4279-11e5-80a8-88532e0aaabd");

                    // Waiting for the portal spinner first keeps the header check from reading a
                    // designer that has not finished loading.
                    flowPage.WaitForPortalSpinner();

                    flowPage.Header.AssertEntityName("External Form Step",
                        "Fail: Correct flow designer is not loaded.");

                    // Selecting the step fills the right side bar with that step's properties;
                    // waiting for loading keeps the editor lookup below from missing its element.
                    flowPage.Canvas.SelectStep("89ca7a89-c828-4e4f-bf6f-e0f1ce993ab8");
                    flowPage.RightSideBar.WaitForLoading();

                    // The data path "[Inputs,Url]" addresses the Url entry of the step's Inputs;
                    // the editor object is reused after the window switches below.
                    StringEditor urlInput = flowPage.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Inputs,Url]");

                    string noTextUrlInput = "https://www.google.com/";
                    // Clearing first means the value checked below is exactly the text set here,
                    // not that text added to an earlier value.
                    urlInput.Clear();
                    urlInput.Text = noTextUrlInput;
                    // MatchTextWithWait polls the editor with a limit of 10 instead of reading the
                    // text once, so a late update does not fail the check.
                    FrameworkUnitTestAssertion.Assert(urlInput.MatchTextWithWait(noTextUrlInput, 10),
                        $"Fail: 'Url' input field does not have expected value. Expected: '{noTextUrlInput}' and Actual: '{urlInput.Text}'.");

                    // With a Url set, Debug > Run Flow is expected to open the external form in
                    // another browser window.
                    flowPage.Header.ClickOnSubAction(DesignerHeaderAction.Debug,
                                                        DesignerHeaderSubAction.RunFlow);

                    // SwitchToNextWindow moves the driver to the new window; the close and
                    // SwitchBack below are needed before the designer elements can be used again.
                    NewWindowPage newWindowPage = flowPage.SwitchToNextWindow();
                    string currentUrl = newWindowPage.GetCurrentURL();
                    // Contains accepts any navigated URL that has the entered URL inside it, such
                    // as the same address with a query string added.
                    FrameworkUnitTestAssertion.Assert(currentUrl.Contains(noTextUrlInput),
                        $"Fail: Not navigated to the correct URL after running the flow having external form" +
                        $" with Google URL, getting navigated URL as '{currentUrl}'.");
                    newWindowPage.Close();

                    // Back in the designer window, so urlInput again refers to an element the
                    // driver can reach.
                    flowPage.SwitchBack();

                    // An empty Url is what triggers the "can't be null" validation checked next.
                    urlInput.Clear();

                    FrameworkUnitTestAssertion.Assert(urlInput.Validation.HasValidationWithMessage("Property Url can't be null."),
                        "Fail: Not getting correct validation with message on the URL input when its empty.");

                    // Running again with the empty Url should show the Run Flow dialog instead of
                    // navigating away.
                    flowPage.Header.ClickOnSubAction(DesignerHeaderAction.Debug,
                                                        DesignerHeaderSubAction.RunFlow);

                    FormDialog flowRunFormDialog = new FormDialog(flowPage, "Run Flow");
                    FrameworkUnitTestAssertion.Assert(flowRunFormDialog.IsDialogDisplayed(),
                        $"Fail: 'Run Flow' dialog is not displayed after running the flow having external form with empty URL input.");

                    // A count of 1 means only the designer window is open, so no external form
                    // window was created by this run.
                    FrameworkUnitTestAssertion.Assert(flowPage.IsWindowCountMatched(1),
                        $"Fail: Not getting expected number of opened window after running the flow having external form with empty URL input, Expected '0' but getting '{flowPage.GetWindowCount()}'.");

                    // The dialog is closed and confirmed closed before the properties panel is
                    // used again.
                    flowRunFormDialog.Close();
                    FrameworkUnitTestAssertion.Assert(flowRunFormDialog.IsDialogClosed(),
                        $"Fail: 'Run Flow' dialog does not n=get closed after clicking on the cross icon.");

                    // The external form step is still selected, so its properties panel should
                    // offer this action; the wait covers the panel re-rendering after the dialog
                    // closes.
                    FrameworkUnitTestAssertion.Assert(flowPage.RightSideBar.Properties.HasActionWithWait("View Integration Detail"),
                        $"Fail: 'View Integration Detail' action is not displayed under properties panel when external form is selected.");

                    flowPage.RightSideBar.Properties.ClickOnAction("View Integration Detail");

                    // The action opens another window. The details page model is built after the
                    // switch, so it reads from that window.
                    NewWindowPage integrationExternalFormWindowPage = flowPage.SwitchToNextWindow();
                    IntegrationDetailsPage integrationDetailsPage = new IntegrationDetailsPage(flowPage);
                    string integrationDetailHeaderTitle = integrationDetailsPage.HeaderTitle;
                    // The expected title is the fixed prefix followed by the external form step's
                    // name as shown on the canvas.
                    string expectedIntegrationDetailHeaderTitle = "View Integration Details - External Form 1";
                    FrameworkUnitTestAssertion.Assert(integrationDetailHeaderTitle == expectedIntegrationDetailHeaderTitle,
                        $"Fail: Not getting correct header title on the view integration details page of external form" +
                        $", expected '{expectedIntegrationDetailHeaderTitle}' but getting '{integrationDetailHeaderTitle}'.");
                }, false);
        }

        /// <summary>
        /// Selects steps of the FlowWithErrorsOnStep flow from the steps explorer and checks each
        /// step's FlowStepType. Steps are revisited in a changed order, so a grid left broken by
        /// one step would show up when the next step is selected. It ends by checking step actions
        /// and by dropping a new Show Form step.
        /// </summary>
        [Test]
        //Regression: 87370, happening error validation was really not fixed.
        // Test that step designers recover from bad properties states - It uses FlowWithErrorsOnStep to test all 
        // simple option step designers without deep connectivity.
        public void PropertyGridRecoverFromBadStateTest() {
            WebTestRunner.RunTest(
              (remoteDriver) => {
                  FlowDesignerPage flowDesigner = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, "e7cbdd51-5b5d-11eb-9d09-902b34b3f4ae");
                  flowDesigner.WaitForPortalSpinner();
                  flowDesigner.Header.AssertEntityName("FlowWithErrorsOnStep", "Fail: Correct flow name is not displayed on the designer header.");

                  // The Steps Explorer lists the flow's steps by name, which is how each
                  // NodeTree.Click below finds its step.
                  flowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                  flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("True False Rule");
                  flowDesigner.RightSideBar.WaitForLoading();
                  // The grid is read again after every selection so that each check works on the
                  // grid built for the newly selected step.
                  BasePropertyGrid propertyGrid = flowDesigner.RightSideBar.Properties;

                  // The "Step Information" group is expanded before the lookup, and the editor is
                  // found by its path inside that group: group name, then property name.
                  ReadOnlyEditor stepTypeEditor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>(new string[] {
                                                                      "Step Information",
                                                                      "FlowStepType"
                                                                   });
                  // For the "True False Rule" step the read-only type field must read
                  // TrueFalseRule.
                  FrameworkUnitTestAssertion.Assert(stepTypeEditor.Value == "TrueFalseRule" , $"Fail: Step name does not match. Expected is 'TrueFalseRule' and actual is '{stepTypeEditor.Value}'");

                  // The bracketed name is the rule step; its expected type is RunRuleFlowStep.
                  flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("[Rule] ContainsAdmin");
                  flowDesigner.RightSideBar.WaitForLoading();

                  propertyGrid = flowDesigner.RightSideBar.Properties;
                  stepTypeEditor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>(new string[] {
                                                                      "Step Information",
                                                                      "FlowStepType"
                                                                   });
                  FrameworkUnitTestAssertion.Assert(stepTypeEditor.Value == "RunRuleFlowStep", $"Fail: Step name does not match. Expected is 'RunRuleFlowStep' and actual is '{stepTypeEditor.Value}'");

                  flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("ForEach Step");
                  flowDesigner.RightSideBar.WaitForLoading();
                  propertyGrid = flowDesigner.RightSideBar.Properties;
                  stepTypeEditor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>(new string[] {
                                                                      "Step Information",
                                                                      "FlowStepType"
                                                                   });
                  FrameworkUnitTestAssertion.Assert(stepTypeEditor.Value == "ForEachStep", $"Fail: Step name does not match. Expected is 'ForEachStep' and actual is '{stepTypeEditor.Value}'");

                  // The second pass uses the order True False Rule, ForEach, rule, which differs
                  // from the first pass. Each type is therefore checked after a switch from a
                  // different preceding step.
                  flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("True False Rule");
                  flowDesigner.RightSideBar.WaitForLoading();
                  propertyGrid = flowDesigner.RightSideBar.Properties;
                  stepTypeEditor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>(new string[] {
                                                                      "Step Information",
                                                                      "FlowStepType"
                                                                   });
                  FrameworkUnitTestAssertion.Assert(stepTypeEditor.Value == "TrueFalseRule", $"Fail: Step name does not match. Expected is 'TrueFalseRule' and actual is '{stepTypeEditor.Value}'");

                  flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("ForEach Step");
                  flowDesigner.RightSideBar.WaitForLoading();
                  propertyGrid = flowDesigner.RightSideBar.Properties;
                  stepTypeEditor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>(new string[] {
                                                                      "Step Information",
                                                                      "FlowStepType"
                                                                   });
                  FrameworkUnitTestAssertion.Assert(stepTypeEditor.Value == "ForEachStep", $"Fail: Step name does not match. Expected is 'ForEachStep' and actual is '{stepTypeEditor.Value}'");

                  flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("[Rule] ContainsAdmin");
                  flowDesigner.RightSideBar.WaitForLoading();
                  // Selecting the rule step last checks that its own "Edit ContainsAdmin" action
                  // still appears after all the earlier switches.
                  FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasActionWithWait("Edit ContainsAdmin"),
                      "Fail: 'Edit ContainsAdmin' action is not displayed under properties panel after selecting [Rule] ContainsAdmin step.");

                  // The toolbox tree must finish loading before a node can be dragged out of it.
                  flowDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                  flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                  // The point is a position on the canvas where the new Show Form step is dropped;
                  // the properties panel then shows the dropped step.
                  flowDesigner.LeftSideBar.ToolBox.DragAndDropOnCanvas("Show Form", new Point(100, 150));
                  flowDesigner.RightSideBar.WaitForLoading();

                  FrameworkUnitTestAssertion.Assert(flowDesigner.RightSideBar.Properties.HasActionWithWait("Pick or Create Form"),
                      "Fail: 'Pick or Create Form' action is not displayed under properties panel when taking 'Show Form' step  after selecting [Rule] ContainsAdmin step.");
              }, false);
        }

        /// <summary>
        /// Adds a "[Pick or Create End Form]" step, creates a new end form from it through the
        /// either/or and create dialogs, and checks that the end form designer opens with that name
        /// and a GridLayout root container. It then returns to the flow designer and always deletes
        /// the created form.
        /// </summary>
        [Test]
        //Regression: 87585
        public void CreatingEndFormFromStepTest() {
            // Declared outside the lambda's try block so the finally block can use the generated
            // name for cleanup.
            string endFormName = null;
            WebTestRunner.RunTest(
              (driver) => {
                  // Cleanup runs in finally, so the created form is deleted even when an assertion
                  // throws.
                  try {
                      FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                      flowDesigner.WaitUntilSpinnerGone();
                      flowDesigner.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header.");

                      // Submitting the search filters the toolbox tree; the tree is waited on
                      // before its nodes are checked.
                      flowDesigner.LeftSideBar.ToolBox.SearchBox.Text = "End Form";
                      flowDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                      flowDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();

                      FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("[Pick or Create End Form]"),
                          "Fail: '[Pick or Create End Form]' node is not displayed after searching for 'End Form' on the flow designer.");

                      // The step is dropped at canvas point (100, 150); the right side bar then
                      // shows that step's properties.
                      flowDesigner.LeftSideBar.ToolBox.DragAndDropOnCanvas("[Pick or Create End Form]", new Point(100, 150));
                      flowDesigner.RightSideBar.WaitForLoading();

                      // This action opens the either/or dialog that is built next.
                      flowDesigner.RightSideBar.Properties.ClickOnAction("Pick or Create EndForm");

                      // Choosing "Create New" in the either/or dialog returns the create dialog,
                      // which is waited on until its spinner is gone before its templates are
                      // read.
                      EitherOrDialog eitherDialog = new EitherOrDialog(flowDesigner,
                                                                       "Create or Pick End Form");
                      CreateEntityDialog createEndFormDialog = eitherDialog.Create<CreateEntityDialog>(
                                                                                                "Create New");
                      createEndFormDialog.WaitUntilSpinnerGone();

                      // Checks that both template names are offered, then picks the plain "End
                      // Form" template, which leads to the name dialog.
                      createEndFormDialog.AssertTemplateNames("End Form", "End Form Template");
                      createEndFormDialog.SelectTemplate("End Form");

                      CreateEntityNameDialog endFormNameDialog = new CreateEntityNameDialog(flowDesigner, "Create End Form");
                      // A unique name keeps repeated runs from clashing with earlier forms, and
                      // lets the cleanup find exactly this form by name.
                      endFormName = WebTestsHelper.GetUniqueText("EndForm");
                      endFormNameDialog.Name = endFormName;
                      endFormNameDialog.Create();

                      //wait for spinner to finish running from overlay
                      flowDesigner.WaitForPortalSpinner();

                      // After creation the driver is on the end form designer, so a new page model
                      // is built over the same driver.
                      EndFormDesigner endFormDesigner = new EndFormDesigner(driver);
                      FrameworkUnitTestAssertion.Assert(endFormDesigner.Header.DesignerEntityName == endFormName,
                          $"Fail: Correct end form name is not displayed on designer header, expected '{endFormName}' but " +
                          $"getting '{endFormDesigner.Header.DesignerEntityName}'");

                      // The Properties toggle is opened and loaded before the root layout combo is
                      // found by its data path.
                      endFormDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                      endFormDesigner.RightSideBar.WaitForLoading();
                      ComboEditor rootLayoutEditor = endFormDesigner.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[Layout,RootContainerType]");
                      string selectedContainerType = rootLayoutEditor.Text;

                      FrameworkUnitTestAssertion.Assert(selectedContainerType == "GridLayout",
                          $"Fail: 'GridLayout' is not selected as root layout when creating new end form via [Pick or Create End Form] step, " +
                          $"getting selected root container as '{selectedContainerType}'.");

                      // Closing the end form designer should return to the flow designer; the
                      // header check below confirms it.
                      endFormDesigner.Header.Close();
                      flowDesigner.WaitUntilSpinnerGone();

                      flowDesigner.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header.");
                  } finally {
                      //Deleting end form.
                      string endFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(),
                                                                                FLOW_DESIGNER_TEST_FOLDER_ID,
                                                                                endFormName).FirstOrDefault().GetEntityId();
                      // Deletes the registration whose id came from looking up the generated name
                      // in the test folder under the current user context; FirstOrDefault takes
                      // the first match.
                      new ORM<ElementRegistration>().Delete(endFormId);
                  }
              }, false);
        }

        /// <summary>
        /// Turns on enabled rules in the opened flow's property grid, opens the chosen enabled rule
        /// for editing, and checks that the rule designer does not allow input data to be added.
        /// </summary>
        [Test]
        //Verify, can't add input data on enabled rules.
        public void TestEnabledRuleShouldNotAllowUserToAddInputs() {
            WebTestRunner.RunTest(
             (driver) => {
                 FlowDesignerPage flowDesigner =
                   new FlowDesignerPage(driver,
                       FLOW_DESIGNER_TEST_FOLDER_ID,
                       TEST_DESIGNER_FLOW_ID);

                 // No step is selected first, so this is the grid the designer shows when it
                 // opens.
                 BasePropertyGrid grid = flowDesigner.RightSideBar.Properties;

                 // The Settings > Enabled group is expanded so its editors can be found by their
                 // labels.
                 grid.Expand(new String[] { "Settings", "Enabled" }, true);
                 BoolEditor enableRule = grid.GetEditorByDataLabel<BoolEditor>("Use Enabled Rules");
                 // Use Enabled Rules is set to true before the Enabled Rule editor is looked up.
                 enableRule.Value = true;

                 SelectElementRegistrationEditor enabledRule = grid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Enabled Rule");
                 // The rule name is read from the editor's edit button and later used to find the
                 // rule designer.
                 string rulename = enabledRule.GetEntityNameFromEditButton;
                 // The Edit action on the rule editor opens the selected rule in the rule
                 // designer.
                 enabledRule.CreatePickOrEditEntity(EntityAction.Edit, ElementType.Rule, null, null, true);
                 //edit the rule
                 RuleDesignerPage ruleDesigner = new RuleDesignerPage(driver, rulename, 1);

                 // The test fails if the rule designer reports that input data can be added.
                 FrameworkUnitTestAssertion.Assert(!ruleDesigner.CanAddInputData, "Enabled Rule: User is able to add Input data");
             }, false);
        }

        /// <summary>
        /// Runs undo, redo and debug on a flow, then starts and closes a debug session. It makes no
        /// assertions of its own.
        /// </summary>
        [Test]
        public void UndoRedoAndDebug() {
            WebTestRunner.RunTest(
             (driver) => {
                 FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "2d42b296-65f2-11eb-9f6d-902b34b3f0bb");
                 flowDesigner.Header.Undo();
                 flowDesigner.Header.Redo();
                 flowDesigner.Header.Debug();
                 flowDesigner.WaitUntilSpinnerGone();

                 // The debug dialog is found by a title matching the flow name; it is built only
                 // after the spinner is gone.
                 DebugDialog debugDialog = new DebugDialog(flowDesigner, "UndoRedoTest");
                 debugDialog.StartDebugging();
                 debugDialog.Close();
             }, false);
        }

        /// <summary>
        /// Opens debug for a flow whose input is a structured member-details value. The test fills
        /// the parent fields, adds one ChildData entry through a nested dialog and submits both
        /// dialogs. It then checks the editor holds a value, reopens it to confirm the parent name
        /// was kept, and finally clears it.
        /// </summary>
        [Test]
        public void PassComplexDataAsFlowInput() {
            WebTestRunner.RunTest(
             (driver) => {
                 FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "0ae16110-7b92-11eb-9d0e-902b34b3f4ae");

                 flowDesigner.Header.Debug();
                 flowDesigner.WaitUntilSpinnerGone();

                 // Inputs are set through the input property grid of the debug dialog's unit test
                 // runner page.
                 DebugDialog debugDialog = new DebugDialog(flowDesigner, "FlowWithComplexDataStructureAsInput");
                 GridPopupEditor inputEntityDetailPopupEditor = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid
                                                                          .GetEditorByDataLabel<GridPopupEditor>("Member Details");
                 // PickValue opens the Edit dialog for the input; the spinner wait gives that
                 // dialog time to load.
                 inputEntityDetailPopupEditor.PickValue();
                 debugDialog.WaitForPortalSpinner();

                 // Test Load From XML/JSON and Add on InputMemberDetail popup.
                 PropertyGridDialog inputEntityDetailsEditPropertyGridDialog = new PropertyGridDialog(debugDialog, "Edit", useLaxCheckForTitle: true, areFieldsInOnePage: true);
                 // Before any field is filled, the dialog must be open and must offer the "Load
                 // From XML/JSON" button.
                 FrameworkUnitTestAssertion.Assert(inputEntityDetailsEditPropertyGridDialog.IsDialogDisplayed(),
                     "Fail: 'Edit' dialog is not displayed when clicked on the pencil icon");
                 FrameworkUnitTestAssertion.Assert(inputEntityDetailsEditPropertyGridDialog.HasButtonWithText("Load From XML/JSON"),
                     "Fail: On 'Edit' property grid dialog 'Load From XML/JSON' button is missing.");

                 StringEditor editor = inputEntityDetailsEditPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                 editor.Text = "Entry1";
                 // Waits until the validation on Name clears before moving on to the other fields.
                 editor.Validation.WaitUntilAllValidationsGone();

                 editor = inputEntityDetailsEditPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("ParentName");
                  
                 editor.Text = "Bob";
                 DigitsEditor digitsEditor = inputEntityDetailsEditPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("ParentAge");
                 // ValueAsInt sets the age as a whole number: 30 here and 2 for the child below.
                 digitsEditor.ValueAsInt = 30;

                 LinkArrayEditor linkArrayEditor = inputEntityDetailsEditPropertyGridDialog.PropertyGrid
                     .GetEditorByDataLabel<LinkArrayEditor>("ChildData");
                 // Add on the ChildData list opens a nested "Add ChildData" dialog on top of the
                 // Edit dialog.
                 linkArrayEditor.Add();

                 PropertyGridDialog childEntityDetailsDialog = new PropertyGridDialog(flowDesigner, "Add ChildData", useLaxCheckForTitle: true, areFieldsInOnePage: true); ;
                 FrameworkUnitTestAssertion.Assert(childEntityDetailsDialog.IsDialogDisplayed(),
                     "Fail: 'Add ChildData' dialog is not displayed when clicked on the Add button");
                 StringEditor childNamePropertyGridEditor = childEntityDetailsDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("ChildName");
                 childNamePropertyGridEditor.Text = " Bob Junior";
                 DigitsEditor childAgePropertyGridEditor = childEntityDetailsDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("ChildAge");
                 childAgePropertyGridEditor.ValueAsInt = 2;
                 // The nested dialog is submitted and confirmed closed before the outer Edit
                 // dialog's OK is used, because the nested dialog opened from within it.
                 childEntityDetailsDialog.SubmitValueOnPropertyGrid();
                 debugDialog.WaitUntilSpinnerGone();
                 FrameworkUnitTestAssertion.Assert(childEntityDetailsDialog.IsDialogClosed(),
                     "Fail: 'Add ChildData' dialog is not closed when clicked on the OK button");

                 inputEntityDetailsEditPropertyGridDialog.SubmitValueOnPropertyGrid();
                 debugDialog.WaitUntilSpinnerGone();
                 FrameworkUnitTestAssertion.Assert(inputEntityDetailsEditPropertyGridDialog.IsDialogClosed(),
                     "Fail: 'Edit' dialog is not closed when clicked on the OK button");


                 // After both dialogs close, the popup editor in the input grid should show that a
                 // value is set.
                 FrameworkUnitTestAssertion.Assert(inputEntityDetailPopupEditor.HasValue(),
                    "Fail: Provided input is not displayed on the editor.");

                 // Reopening builds a new dialog model, since the earlier one was closed; the
                 // parent name must still hold the value entered above.
                 inputEntityDetailPopupEditor.PickValue();
                 inputEntityDetailsEditPropertyGridDialog = new PropertyGridDialog(debugDialog, "Edit", useLaxCheckForTitle: true, areFieldsInOnePage: true);
                 FrameworkUnitTestAssertion.Assert(inputEntityDetailsEditPropertyGridDialog.IsDialogDisplayed(),
                     "Fail: 'Edit' dialog is not displayed when clicked on the pencil icon");
                 editor = inputEntityDetailsEditPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("ParentName");
                 FrameworkUnitTestAssertion.Assert(editor.IsLoaded(),
                     "Fail: ParentName editor is not displayed when clicked on the added value.");
                 FrameworkUnitTestAssertion.Assert(editor.MatchTextWithWait("Bob"),
                     "Fail: 'Parent Name' value does not match when clicked on the added value");
                 inputEntityDetailsEditPropertyGridDialog.SubmitValueOnPropertyGrid();
                 FrameworkUnitTestAssertion.Assert(inputEntityDetailsEditPropertyGridDialog.IsDialogClosed(),
                     "Fail: 'Edit' dialog is not closed when clicked on the OK button");

                 // Clearing the popup editor should leave it with no value.
                 inputEntityDetailPopupEditor.Clear();
                 FrameworkUnitTestAssertion.Assert(inputEntityDetailPopupEditor.HasNoValue(),
                    "Fail: Provided input does not get cleared when clicked on the cross icon.");
             }, false);
        }

    }
}
