/*
 * Browser-driven NUnit tests for the flow designer. Each test runs inside WebTestRunner.RunTest,
 * which passes in a driver; the test builds page models such as FlowDesignerPage, HomePage,
 * ContextMenu and dialogs over that driver and checks results through FrameworkUnitTestAssertion.
 * LeftPanelTest renames a stored flow in the info tab, saves it, reopens it from the home page
 * report grid, and then walks the info tabs and the step, data and sample panels. Its finally
 * block writes the original name back through ConfigurationStorageService. FlowStepsBasicTest
 * checks step selection and context menus, runs the flow, edits a step input, saves, runs it again
 * and reverts to a checkpoint. FlowLinksBasicTest deletes a link and undoes the deletion.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Common;
using CyroTec;
using ElementRegistrationDialog = JaltaTec.UnitTests.Web.PageModels.Dialogs.ElementRegistrationDialog;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    public partial class FlowDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// Renames the test flow, saves and reopens it, then checks every left side bar panel. The
        /// stored name is put back at the end whether or not an assertion fails.
        /// </summary>
        [Test]
        public void LeftPanelTest()
        {
            // RunTest passes the lambda a driver. Everything inside, including the finally
            // restore, runs in that one browser session.
            WebTestRunner.RunTest(MyDriver =>
           {
               // Opens the designer on the fixed test flow by folder id and flow id. The later
               // reopen uses the new name and 0, because by then the flow has been renamed.
               FlowDesignerPage flowDesigner = new FlowDesignerPage(MyDriver,
                   FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
               // The stored name of the test flow before this test renames it. It is used for the
               // first name assertion and again for the restore in finally.
               string flowName = "DesignerTestFlow";
               
               // The try covers every step after which the flow may be left renamed, so the
               // finally can always restore the name.
               try
               {
                   // expectedDetails starts empty and is overwritten before its only use in the
                   // Details check.
                   string actualDetails, expectedDetails = string.Empty;

                   //Asserting existence of 'User Defined Types' Node under tool box
                   FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("User Defined Types"), "Fail: 'User Defined Types' node is not present under the tool box.");

                   //Expand 'User Defined Types' Node and assert whether 'Entities' node under it displayed
                   flowDesigner.LeftSideBar.ToolBox.NodeTree.Expand("User Defined Types");
                   // The tree is walked one level at a time: 'Entities' is checked only after its
                   // parent node has been expanded.
                   FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Entities"), "Fail: 'Entities' node is not displayed after expanding 'User Defined Types' node under the tool box.");

                   //Expand 'Entities' Node and assert whether 'Bikes' node under it displayed
                   flowDesigner.LeftSideBar.ToolBox.NodeTree.Expand("Entities");
                   // 'Bikes' sits one level deeper, so 'Entities' must be expanded before this
                   // check.
                   FrameworkUnitTestAssertion.Assert(flowDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Bikes"), "Fail: 'Bikes' node is not displayed after expanding 'Entities' node under the tool box.");          
                 
                   //Verifying 'Info' Tabs under left side bar
                   flowDesigner.LeftSideBar.Toggle(LeftSideToggler.Info);

                   //Getting title of flow registraion displayed on Info tab on left side bar and asserting with expected name of flow
                   var actualFlowName = flowDesigner.LeftSideBar.InfoSection.Name;
                   // The expected value is the stored name, so a rename left over from a run whose
                   // restore did not happen would fail at this point.
                   FrameworkUnitTestAssertion.Assert(actualFlowName == flowName, "Correct flow name is not displayed under info tab, expected '" + flowName + "' but getting '" + actualFlowName + "'.");

                   //Updating flow name
                   var updatedFlowName = "NewFlowName";
                   // Setting Name only changes the info section on the page. The rename is stored
                   // only by the save below.
                   flowDesigner.LeftSideBar.InfoSection.Name = updatedFlowName;


                   //Close Designer page and save flow update
                   flowDesigner.Header.ClickOnCloseIcon();
                   // Closing with an unsaved change is followed by the 'Save Flow' dialog. The
                   // page model finds that dialog by its title, and Save writes the rename.
                   var saveDialog = new ElementRegistrationDialog(flowDesigner, "Save Flow");
                   saveDialog.Save();
                   // Waits for the save to finish before the home page is used, so the report
                   // below can show the new name.
                   flowDesigner.Header.WaitForSaving();

                   // Get the report viewer view updated with content
                   HomePage homePage = new HomePage(MyDriver);
                   // The report viewer part is found by a fixed component id. FlowStepsBasicTest
                   // uses the same id.
                   ReportViewerPart flowReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                   //Changing report viewer view to grid menu
                   flowReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                   // Grid mode is needed because the row lookup and the context click below go
                   // through GridView.
                   FrameworkUnitTestAssertion.Assert(flowReportViewer.ReportViewer.GridView.IsViewLoaded(),
                       "Fail: Report viewer with Grid view is not loaded.");

                   //Asserting updated flow name present on report viewer
                   flowReportViewer.WaitUntilSpinnerGone();
                   // The spinner wait comes first so a grid that is still loading does not fail
                   // the row search.
                   FrameworkUnitTestAssertion.Assert(flowReportViewer.ReportViewer.GridView.IsRowPresent(updatedFlowName), "Fail: '" + updatedFlowName + "' flow is not present under 'Flow Designer' " + "Designer Project".ToLower() + ".");

                   //Context clicking on the updated flow name 
                   flowReportViewer.ReportViewer.GridView.ContextClickOnEntity(updatedFlowName);

                   //Performing action - Edit Flow
                   ContextMenu actionMenu = new ContextMenu(MyDriver);
                   // The menu is built on the driver, not on the grid. The visibility wait
                   // confirms the right click opened it before 'Edit Flow' is chosen.
                   FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after right clicking on " + updatedFlowName + " flow");
                   actionMenu.ClickOnAction("Edit Flow");

                   //Open the updated flow on flow designer
                   flowDesigner = new FlowDesignerPage(MyDriver, updatedFlowName, 0);
                   // The designer is reopened by the updated name and 0 instead of by id. Info has
                   // to be toggled again on the new page model before its info section is read.
                   flowDesigner.LeftSideBar.Toggle(LeftSideToggler.Info);

                   //Getting title of flow registration displayed on Info tab on left side bar and asserting with expected name of flow
                   actualFlowName = flowDesigner.LeftSideBar.InfoSection.Name;
                   // Checks that the rename survived a save and a reload, not just the edit on the
                   // page.
                   FrameworkUnitTestAssertion.Assert(actualFlowName == updatedFlowName, " Updates flow name is not displayed under info tab, expected '" + updatedFlowName + "' but getting '" + actualFlowName + "'.");


                    //Veryfying updated flow details
                    //Verifying Description 
                    var actualDescription = flowDesigner.LeftSideBar.InfoSection.Description;
                    // Description, owner and tag are fixed data of the test flow that this test
                    // never changes, so they should read the same after the reload.
                    var expectedDescription = "This flow used for the smoke test of flow designer";
                    FrameworkUnitTestAssertion.Assert(actualDescription == expectedDescription, @"Form description does not match in form designer info section. Expected is '" + expectedDescription + "' and actual is '" + actualDescription + "'");

                    //Verifying Owner 
                    var actualOwner = flowDesigner.LeftSideBar.InfoSection.Owner;
                    FrameworkUnitTestAssertion.Assert(actualOwner == "admin@vendor.example", @"Owner value of form does not match in form designer info section. Expected is 'admin@vendor.example' and actual is '" + actualOwner + "'");

                    //Verifying Tag           
                    flowDesigner.LeftSideBar.InfoSection.CompactTagControl.AssertSelectedTags(@"Tag value of form does not match in form designer info section", new string[] { "Main Flow" });

                    //Verifying Details
                    var details = flowDesigner.LeftSideBar.InfoSection.GetTabData<Details>("Details");
                    actualDetails = details.Value;
                    // Label and value are separated by CRLF. Contains therefore matches only if
                    // the tab text uses \r\n breaks; "Behavior Name:\nFlow" would not match.
                    expectedDetails = "Behavior Name:\r\nFlow";
                    FrameworkUnitTestAssertion.Assert(actualDetails.Contains(expectedDetails),
                        "Fail: Actual details - '" + actualDetails + "' does not contains expected detail - '" + expectedDetails + "'.");

                    //Selecting comment tab and then fetching comments
                    flowDesigner.LeftSideBar.InfoSection.TabControl.SelectTab("Comments");
                    // The Comments tab is selected first, and GetTabData then reads that tab's
                    // content.
                    var commentTab = flowDesigner.LeftSideBar.InfoSection.GetTabData<Comments>("Comments");

                    //Add and verify comments
                    var addCommentDialog = commentTab.AddComment();
                    // Tabout after each field moves focus away so the typed value is taken before
                    // the next field is filled or OK is clicked.
                    addCommentDialog.Title = "Test Comment";
                    addCommentDialog.Tabout();
                    addCommentDialog.Description = "Testing add comment";
                    addCommentDialog.Tabout();
                    //Saving and closing comment dialog
                    addCommentDialog.ClickOnOkButton();
                    // Waits for the dialog to close before the comment list is read.
                    flowDesigner.WaitUntil(() => addCommentDialog.IsDialogClosed());
                    string expectedComments = "Test Comment";
                    // actualComments is read once here, before the polling below. The failure
                    // message shows this snapshot, not the text seen by the last poll.
                    var actualComments = commentTab.Value;
                    var isCommentAdded = false;
                    // The lambda saves each poll's result in isCommentAdded, so the assertion
                    // reports the outcome of the last poll and does not depend on what WaitUntil
                    // returns.
                    flowDesigner.WaitUntil(() =>
                    {
                        isCommentAdded = commentTab.Value.Contains(expectedComments);
                        return isCommentAdded;
                    });
                    FrameworkUnitTestAssertion.Assert(isCommentAdded,
                        "Fail: Actual comments - '" + actualComments + "' does not contains added comment - '" + expectedComments + "'.");



                    //Delete and verify comments
                    var deleteCommentDialog = commentTab.DeleteComment("Test Comment");
                    // Confirming the delete dialog removes the comment named above.
                    deleteCommentDialog.ClickOnOkButton();
                    flowDesigner.WaitUntil(() => addCommentDialog.IsDialogClosed());
                    var isCommentDeleted = false;
                    // Inverse polling succeeds once the title is gone. Contains matches
                    // substrings, so any remaining comment whose text includes 'Test Comment'
                    // would keep this false.
                    flowDesigner.WaitUntil(() =>
                    {
                        isCommentDeleted = !(commentTab.Value.Contains(expectedComments));
                        return isCommentDeleted;
                    });
                    FrameworkUnitTestAssertion.Assert(isCommentDeleted,
                        "Fail: Actual comments - '" + actualComments +
                        "' should not contains deleted comment - '" + expectedComments + "'.");

                    //Selecting files tab and verifying files exists under it
                    flowDesigner.LeftSideBar.InfoSection.TabControl.SelectTab("Files");
                    var fileTab = flowDesigner.LeftSideBar.InfoSection.GetTabData<Files>("Files");
                    // The Files tab is expected to list a preview image among the flow's files.
                    // Only a substring is checked.
                    var actualFilesData = fileTab.Value;
                    var expectedFilesData = "Preview Image";
                    FrameworkUnitTestAssertion.Assert(actualFilesData.Contains(expectedFilesData),
                        "Fail: Actual file data - '" + actualFilesData + "' does not contains expected file data - '" + expectedFilesData + "'.");



                    //Flow Steps Left panel verification
                    //-----Ensuring All panels of left side bar
                    //Validation for Step Explorer left side bar
                    flowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                    // Clicking a node selects that step, and the right side bar reloads.
                    // WaitForLoading must come before the property grid is read.
                    flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("StartStep");
                    flowDesigner.RightSideBar.WaitForLoading();
                    var propertyGrid = flowDesigner.RightSideBar.Properties;
                    // Expand opens the 'Step Information' group. The editor is then found by group
                    // and data name 'FlowStepType', and its read-only value is the step's type.
                    var editor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>("Step Information", "FlowStepType");
                    var expectedText = "StartStep";
                    var actualText = editor.Value;
                    FrameworkUnitTestAssertion.Assert(actualText == expectedText,
                        "Fail: Step name does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'");
                    flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("EndStep");
                    flowDesigner.RightSideBar.WaitForLoading();
                    // The property grid is fetched again after each click, because the right side
                    // bar reloaded for the new selection.
                    propertyGrid = flowDesigner.RightSideBar.Properties;
                    editor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>("Step Information", "FlowStepType");
                    expectedText = "EndStep";
                    actualText = editor.Value;
                    FrameworkUnitTestAssertion.Assert(actualText == expectedText,
                        "Fail: Step name does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'");
                    // Step Explorer nodes are clicked by the step's display name. This form step
                    // is found as 'Test Designer Form' while its type reads 'ShowFormStep'.
                    flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("Test Designer Form");
                    flowDesigner.RightSideBar.WaitForLoading();
                    propertyGrid = flowDesigner.RightSideBar.Properties;
                    editor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>("Step Information", "FlowStepType");
                    expectedText = "ShowFormStep";
                    actualText = editor.Value;
                    FrameworkUnitTestAssertion.Assert(actualText == expectedText,
                        "Fail: Step name does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'");
                    //Validation for Step Type left side bar
                    flowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsByType);
                    // In the steps-by-type panel, reached through the StepsByStep property, the
                    // same form step is clicked by its type name 'ShowFormStep'.
                    flowDesigner.LeftSideBar.StepsByStep.NodeTree.Click("StartStep");
                    flowDesigner.RightSideBar.WaitForLoading();
                    propertyGrid = flowDesigner.RightSideBar.Properties;
                    editor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>("Step Information", "FlowStepType");
                    expectedText = "StartStep";
                    actualText = editor.Value;
                    FrameworkUnitTestAssertion.Assert(actualText == expectedText,
                        "Fail: Step name does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'");
                    flowDesigner.LeftSideBar.StepsByStep.NodeTree.Click("EndStep");
                    flowDesigner.RightSideBar.WaitForLoading();
                    propertyGrid = flowDesigner.RightSideBar.Properties;
                    editor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>("Step Information", "FlowStepType");
                    expectedText = "EndStep";
                    actualText = editor.Value;
                    FrameworkUnitTestAssertion.Assert(actualText == expectedText,
                        "Fail: Step name does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'");
                    flowDesigner.LeftSideBar.StepsByStep.NodeTree.Click("ShowFormStep");
                    flowDesigner.RightSideBar.WaitForLoading();
                    propertyGrid = flowDesigner.RightSideBar.Properties;
                    editor = propertyGrid.Expand("Step Information").GetEditorByDataPath<ReadOnlyEditor>("Step Information", "FlowStepType");
                    expectedText = "ShowFormStep";
                    actualText = editor.Value;
                    FrameworkUnitTestAssertion.Assert(actualText == expectedText,
                        "Fail: Step name does not matched. Expected is '" + expectedText + "' and actual is '" + actualText + "'");
                    //Validation for Data Explorer left side bar
                    flowDesigner.LeftSideBar.Toggle(LeftSideToggler.DataExplorer);
                    // The node is clicked before the visibility check, so a missing node fails on
                    // the click before the assertion runs.
                    flowDesigner.LeftSideBar.DataExplorer.NodeTree.Click("NamesAndCars");
                    var isNodeVisible = flowDesigner.LeftSideBar.DataExplorer.NodeTree.IsNodeVisible("NamesAndCars");
                    FrameworkUnitTestAssertion.Assert(isNodeVisible,
                        "Fail: 'Names And Cars' node does not visible in the 'Data Explorer' tab.");
                    //Validation for Samples and Unit Tests left side bar
                    flowDesigner.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
                    // The Samples and Unit Tests panel is reached through the DataSamples
                    // property. The message reuses the 'Data Explorer' wording.
                    isNodeVisible = flowDesigner.LeftSideBar.DataSamples.NodeTree.IsNodeVisible("Sample Data");
                    FrameworkUnitTestAssertion.Assert(isNodeVisible,
                        "Fail: 'Sample Data' node does not visible in the 'Data Explorer' tab.");
                    // Adds 'New Sample' under 'Sample Data'. Only a non-null dialog is checked;
                    // nothing is saved or filled in.
                    var newSampleDialog = flowDesigner.LeftSideBar.DataSamples.AddNew("Sample Data", "New Sample");
                    FrameworkUnitTestAssertion.AssertNotNull(newSampleDialog, "Fail: Property grid dialog does not loaded.");
                }

                finally
                {
                    // The name is restored through the storage service with adminUserContext, not
                    // through the page, so the restore does not depend on where the browser
                    // stopped.
                    var currentDesignerFlow = ConfigurationStorageService.Instance.GetByID(adminUserContext, TEST_DESIGNER_FLOW_ID) as ElementRegistration;
                    // Puts back the name read at the start, so later runs and the assertion near
                    // the top find 'DesignerTestFlow' again.
                    currentDesignerFlow.EntityName = flowName;
                    ConfigurationStorageService.Instance.Save(adminUserContext, currentDesignerFlow);
                }
              
            });
        }

         /// <summary>
         /// Selects two canvas steps and checks their names and context menus. It then closes the
         /// designer, runs the flow from the grid, edits the popup subject, saves, runs it again,
         /// and reverts the flow to a named checkpoint.
         /// </summary>
         [Test]
        public void FlowStepsBasicTest()
        {
            WebTestRunner.RunTest(MyDriver =>
            {
                // A different stored flow, addressed by its own id in the shared test folder.
                var flowDesigner = new FlowDesignerPage(MyDriver,
                          FLOW_DESIGNER_TEST_FOLDER_ID, "a8a1776b-f103-11ea-955f-1c1b0d5450bd");
                //Asserting Create Data Step, Edit Flow option
                var createDataStepOnCanvas = "ba2b3fbb-b8b8-4d31-8bc1-cdfeedc12dd7";
                // Steps on the canvas are addressed by their element ids, not by their names.
                var showPopupStepOnCanvas = "6a0c5f99-df5a-47cc-8f51-111d1f18c4f7";
                // Selecting a step loads its properties. 'Step Information' is expanded before the
                // Name editor is looked up.
                flowDesigner.Canvas.SelectStep(createDataStepOnCanvas);
                flowDesigner.RightSideBar.WaitForLoading();
                flowDesigner.RightSideBar.Properties.Expand("Step Information");
                var nameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                // MatchTextWithWait keeps checking the editor text against 'Message Data', with 10
                // as its wait argument, instead of reading it once.
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Message Data",10),"Fail: After selection 'Create Data Step', Its name is expected to be displayed on properties panel");
                flowDesigner.Canvas.ContextClickOnStep(createDataStepOnCanvas);
                var editor = new ContextMenu(MyDriver);
                FrameworkUnitTestAssertion.Assert(editor.IsVisibleWithWait(), "Fail: After context click 'Create Data Step', Its context menu is expected to be shown");
                // Only checks that 'Save as Template' is offered; the action is not clicked.
                FrameworkUnitTestAssertion.Assert(editor.HasActionPresent("Save as Template"), "Fail: Expected action is not found on context menu of Create Data Step");

                flowDesigner.Canvas.SelectStep(showPopupStepOnCanvas);
                flowDesigner.RightSideBar.WaitForLoading();
                flowDesigner.RightSideBar.Properties.Expand("Step Information");
                nameEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Show Popup", 10), "Fail: After selection 'Show PopUp Step', Its name is expected to be displayed on properties panel");
                flowDesigner.Canvas.ContextClickOnStep(showPopupStepOnCanvas);
                editor = new ContextMenu(MyDriver);
                FrameworkUnitTestAssertion.Assert(editor.IsVisibleWithWait(), "Fail: After context click 'Show PopUp Step', Its context menu is expected to be shown");
                FrameworkUnitTestAssertion.Assert(editor.HasActionPresent("Save as Template"), "Fail: Expected action is not found on context menu of Show PopUp Step");

                // Only selections and context menus were used, so the assertion expects the
                // designer to close with no save dialog.
                flowDesigner.CloseDesigner(false);
                FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(), "Fail: Designer expected to be closed without showing Save dialog");
                // The try starts after the close. The finally uses flowDesigner, which by then may
                // be the page model for the reopened flow.
                try
                {

                    HomePage homePage = new HomePage(MyDriver);
                    ReportViewerPart flowReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    flowReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(flowReportViewer.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded as default view on report viewer.");

                    string flowColunmDataValueRow = "FlowDesignerCanvasTestFlow";

                    FrameworkUnitTestAssertion.Assert(flowReportViewer.ReportViewer.GridView.IsRowPresent(flowColunmDataValueRow),
                        "Fail: '" + flowColunmDataValueRow + "' not present on the report viewer.");
                    // Runs the flow from its grid row. The notification text proves the popup step
                    // ran with its unchanged subject.
                    flowReportViewer.ReportViewer.GridView.ExecuteActionForRow(flowColunmDataValueRow, "Run Flow");
                    NotificationBox box = new NotificationBox(homePage);
                    FrameworkUnitTestAssertion.Assert(box.HasExpectedContent("Greetings"), "Fail: Expected Value is not displayed in notification pop-up, Expected: 'Greetings' and Actual: " + box.NotificationText);

                    flowReportViewer.ReportViewer.GridView.ExecuteActionForRow(flowColunmDataValueRow, "Edit Flow");
                    // Reopens the flow by name and 0 after 'Edit Flow' is chosen from the grid
                    // row.
                    flowDesigner = new FlowDesignerPage(MyDriver, "FlowDesignerCanvasTestFlow", 0);
                   
                    flowDesigner.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                    flowDesigner.LeftSideBar.StepExplorer.NodeTree.Click("Show Popup");
                    flowDesigner.RightSideBar.WaitForLoading();

                    // The bracketed data path addresses the constant value of the Subject input on
                    // the selected 'Show Popup' step.
                    var textBoxEditor = flowDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Inputs,Subject,Subject__constant]");
                    // The assertion expects 'Greetings123', so the test relies on the typed text
                    // being added after the existing 'Greetings'.
                    textBoxEditor.Text = "123";
                    FrameworkUnitTestAssertion.Assert(textBoxEditor.MatchTextWithWait("Greetings123", 10), $"Fail: Not getting expected values on the 'Subject' field, expected 'Greetings123', but getting {textBoxEditor.Text}");
                    //close the modified flow on designer and save it
                    flowDesigner.Header.ClickOnCloseIcon();
              
                    // This close goes through SaveDialog, where the rename in LeftPanelTest used
                    // ElementRegistrationDialog.
                    new SaveDialog(flowDesigner, "Save Flow").Save();

                    // Waits for the designer to close before a new HomePage model is built over
                    // the same driver.
                    flowDesigner.WaitUntilDesignerClosed();
                    FrameworkUnitTestAssertion.Assert(flowDesigner.IsDesignerGetsClosed(), "Fail: Flow designer does not get closed.");

                    //Asserting modified content of flow
                    homePage = new HomePage(MyDriver);
                    // Page models are built again after leaving the designer, because the earlier
                    // ones belonged to the page before navigation.
                    flowReportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");

                    flowReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(flowReportViewer.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded as default view on report viewer.");
                   
                    flowReportViewer.ReportViewer.GridView.ExecuteActionForRow(flowColunmDataValueRow, "Run Flow");
                    box = new NotificationBox(homePage);
                    // Running the flow again shows that the saved subject, not just the edit in
                    // the designer, is used at run time.
                    FrameworkUnitTestAssertion.Assert(box.HasExpectedContent("Greetings123"), "Fail: Expected Value is not displayed in notification pop-up after updating its value and save int flow via 'Save' action, Expected: 'Greetings123' and Actual: " + box.NotificationText);
                }
                finally
                {
                    //Reverting the flow to its checkpoint
                    flowDesigner.RevertToCheckPoint("FlowDesignerCanvasTestFlow_Checkpoint");
                }

            });
        }

        /// <summary>
        /// Deletes one outgoing link of a step on the canvas and checks that undo brings it back.
        /// </summary>
        [Test]
        public void FlowLinksBasicTest()
        {
            WebTestRunner.RunTest(MyDriver =>
            {
                var flowDesigner = new FlowDesignerPage(MyDriver,
                      FLOW_DESIGNER_TEST_FOLDER_ID, "8a5d228d-f34c-11ea-9566-1c1b0d5450bd");

                // The step's next steps are checked by display name before any change.
                flowDesigner.Canvas.AssertNextStepsOfStep("7771a016-6ec0-4619-a11b-e0cc224755f7", new string[] { "For Each Bike Step", "End Step" });
                // The link is deleted by its own id. Afterwards only 'For Each Bike Step' should
                // follow the step.
                flowDesigner.Canvas.DeleteLink("34910f59-ae7a-46bc-bc45-fb736cbcb884");
                flowDesigner.Canvas.AssertNextStepsOfStep("7771a016-6ec0-4619-a11b-e0cc224755f7",
                    new string[] { "For Each Bike Step" });
                // ClickUnDo reverses the deletion, and the last check expects both next steps
                // again.
                flowDesigner.ClickUnDo();
                flowDesigner.Canvas.AssertNextStepsOfStep("7771a016-6ec0-4619-a11b-e0cc224755f7", new string[] { "For Each Bike Step", "End Step" });
            });
        }
    }
}
