/*
 * Browser-driven UI tests run through WebTestRunner with a Selenium driver. They act on the flow
 * designer through page-model objects and check results with FrameworkUnitTestAssertion. One test
 * drops a rich text control onto a form and reads the saved form back from configuration storage
 * to learn the control's ID. It then runs the flow in debug mode twice to compare plain-text and
 * HTML merge mappings, and undoes its edits in a finally block. Another changes a module-wide
 * designer setting to drive the dependency warning on save and restores it afterwards. The last
 * two check the actions listed in the properties panel and validation on a script form step.
 */
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.ServiceLayer;
using OpenQA.Selenium.Remote;
using Decisions.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    public partial class FlowDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// Checks that the same HTML given to a form input is shown with its tags stripped under
        /// MergePlainText and unchanged under MergeHTMLText, and that the merge editor keeps its
        /// saved text. Everything it changes on the form and the flow is undone in the finally
        /// block, so other tests that open TEST_DESIGNER_FLOW_ID find it as before.
        /// </summary>
        [Test]
        public void HTMLInputToMergeTextMappingTypeTest()
        {
            WebTestRunner.RunTest(driver => {
                // Declared outside the try so the finally block can assign it. The finally block
                // builds its own page object, so cleanup doesn't depend on how far the try got.
                FlowDesignerPage flowDesignerPage = null;

                try
                {
                    // The form is opened by its folder and form IDs, and the header check confirms
                    // the right form loaded before the grid is edited.
                    FormDesigner formDesigner = new FormDesigner(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "f9d3c76c-c25f-11e9-9eb6-902b34b80ee3", "formId", "admin@company.example", "<admin-password>");
                    formDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "Test Designer Form", $"Fail: Correct form name is not displayed on designer header, expected 'Test Designer Form' but getting '{formDesigner.Header.DesignerEntityName}'");

                    // GetCellCoordinates turns cell (10, 1) of the grid into a point, which
                    // DragAndDrop uses to place the new Rich Text Display control.
                    SilverGrid silverGrid = formDesigner.GetComponentByID<SilverGrid>("5a6a7b68-33d8-423d-b9d5-88173b53492e");
                    Point silverGridCell = silverGrid.GetCellCoordinates(10, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Rich Text Display", silverGrid, silverGridCell);
                    // The properties panel of the dropped control must finish loading before its
                    // editors can be found.
                    formDesigner.RightSideBar.WaitForLoading();

                    // Renaming the input to "RichTextDisplay" fixes the ComponentName that two
                    // later steps rely on: the stored-data lookup below and the explorer node
                    // clicked in the finally block.
                    StringEditor inputRenameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Input Data Name");
                    inputRenameEditor.Text = "RichTextDisplay";
                    // Saving opens a registration dialog whose Save commits the form. The waits
                    // that follow keep the storage read below from running before the save has
                    // finished.
                    formDesigner.Header.Save();

                    ElementRegistrationDialog saveFormDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    saveFormDialog.Save();
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();

                    // The test does not know the dropped control's ComponentId, so it reads the
                    // saved form's bytes from configuration storage under the current user context
                    // and parses them with FormSurfaceHelpers.ReadSurface.
                    byte[] data = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "f9d3c76c-c25f-11e9-9eb6-902b34b80ee3");

                    FormSurface formSurface = FormSurfaceHelpers.ReadSurface(data, "f9d3c76c-c25f-11e9-9eb6-902b34b80ee3");
                    // The grid is found among the root container's direct children by its
                    // component ID and cast to the container SilverGrid type.
                    Welnotec.Designers.Forms.Containers.SilverGrid form = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentId == "7153e4f0-f31a-4f69-87ed-e82d6dbff74e") as Welnotec.Designers.Forms.Containers.SilverGrid;

                    // The control added above is the grid child whose ChildControl has
                    // ComponentName "RichTextDisplay". Its ComponentId is kept to locate the same
                    // control in the running form dialog later.
                    string childControlID =
                        form.Children.FirstOrDefault(s => s.ChildControl.ComponentName == "RichTextDisplay")
                            .ChildControl.ComponentId;

                    // The flow is opened by the folder and flow constants. The step selected below
                    // by its ID is the one whose inputs include the new Rich Text Display input.
                    flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "DesignerTestFlow", $"Fail: Correct flow name is not displayed on designer header, expected 'DesignerTestFlow' but getting '{flowDesignerPage.Header.DesignerEntityName}'");

                    // Assert on HTML text.
                    flowDesignerPage.Canvas.SelectStep("4c5f8c78-a670-467a-9911-a705dfa109ce");
                    // The step's properties load after selection, so its editors are looked up
                    // only once the sidebar finishes loading.
                    flowDesignerPage.RightSideBar.WaitForLoading();

                    // The mapping-type editor, labelled with the input's display name, chooses how
                    // the input is filled. Choosing MergePlainText makes the grid show a merge
                    // editor under a data path ending in __mergedPlain, which the next lookup
                    // uses.
                    MappingTypeSelectorEditor mappingTypeSelectorEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Rich Text Display");
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.MergePlainText);

                    // The data path names the Inputs category, the input and the mapping-specific
                    // property. It must match the mapping type chosen just before, since the HTML
                    // pass below uses __mergedHtml.
                    MergeTextEditor mergeTextEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<MergeTextEditor>("[Inputs,Rich Text Display,Rich Text Display__mergedPlain]");
                    mergeTextEditor.ShowEditor();

                    // MergeEditorDialog wraps the dialog that ShowEditor opened. Setting Text and
                    // calling Save stores the HTML as the input's merge text.
                    MergeEditorDialog mergeEditorDialog = new MergeEditorDialog(flowDesignerPage);

                    string htmlText = "<html><body><p><b>This text is bold</b></p><p><i>This text is italic</i></p></body></html>";
                    mergeEditorDialog.Text = htmlText;
                    mergeEditorDialog.Save();

                    FrameworkUnitTestAssertion.Assert(mergeEditorDialog.IsDialogClosed(), "Fail: Merger editor dialog does not get closed after clicking on its 'Save' button.");

                    // Debug in the header starts a run of the flow. DebugDialog is built for the
                    // flow named DesignerTestFlow, and the form the run shows is then read through
                    // a FormDialog wrapping the debug dialog.
                    flowDesignerPage.Header.Debug();
                    flowDesignerPage.WaitUntilSpinnerGone();

                    DebugDialog debugDialog = new Decisions.UnitTests.Web.PageModels.Dialogs.DebugDialog(flowDesignerPage, "DesignerTestFlow");
                    debugDialog.StartDebugging();

                    FormDialog formDialog = new JaltaTec.UnitTests.Web.PageModels.Dialogs.FormDialog(debugDialog);
                    // The control is found by the ComponentId read from storage, which is why that
                    // lookup had to happen before the flow was run.
                    SilverRichTextDisplay silverRichTextDisplay = formDialog.GetComponentByID<SilverRichTextDisplay>(childControlID);
                    FrameworkUnitTestAssertion.Assert(silverRichTextDisplay.IsLoaded, "Fail: SilverRichTextDisplay control is not loaded on the form dialog when running the flow.");
                    // Worked example: under MergePlainText, "<p><b>This text is
                    // bold</b></p><p><i>This text is italic</i></p>" is expected to show with
                    // every tag removed and each paragraph on its own line, joined by "\r\n".
                    string plainText = "This text is bold\r\nThis text is italic";
                    silverRichTextDisplay.AssertUntilTextMatch(plainText, "Fail: Given HTML text to the MergePlainText mapping type is not displayed on the SilverRichTextDisplay control.");
                    // The debug dialog is closed, and its closing asserted, before the step is
                    // selected again, so the following clicks land on the designer and not on the
                    // dialog.
                    debugDialog.Close();

                    FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
                    flowDesignerPage.WaitUntilSpinnerGone();

                    flowDesignerPage.Canvas.SelectStep("4c5f8c78-a670-467a-9911-a705dfa109ce");
                    flowDesignerPage.RightSideBar.WaitForLoading();

                    mappingTypeSelectorEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Rich Text Display");
                    // Switching the same input to MergeHTMLText moves the merge editor to the
                    // __mergedHtml path, where the same HTML is entered again.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.MergeHTMLText);

                    mergeTextEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<MergeTextEditor>("[Inputs,Rich Text Display,Rich Text Display__mergedHtml]");
                    mergeTextEditor.ShowEditor();

                    mergeEditorDialog = new MergeEditorDialog(flowDesignerPage);
                    mergeEditorDialog.Text = htmlText;
                    mergeEditorDialog.Save();

                    FrameworkUnitTestAssertion.Assert(mergeEditorDialog.IsDialogClosed(), "Fail: Merger editor dialog does not get closed after clicking on its 'Save' button.");

                    flowDesignerPage.Header.Debug();
                    flowDesignerPage.WaitUntilSpinnerGone();

                    debugDialog = new Decisions.UnitTests.Web.PageModels.Dialogs.DebugDialog(flowDesignerPage, "DesignerTestFlow");
                    debugDialog.StartDebugging();

                    formDialog = new JaltaTec.UnitTests.Web.PageModels.Dialogs.FormDialog(debugDialog);
                    silverRichTextDisplay = formDialog.GetComponentByID<SilverRichTextDisplay>(childControlID);
                    FrameworkUnitTestAssertion.Assert(silverRichTextDisplay.IsLoaded, "Fail: SilverRichTextDisplay control is not loaded on the form dialog when running the flow.");
                    // Under MergeHTMLText the expected display text is the HTML string itself,
                    // unchanged, unlike the stripped two-line text expected in the first pass.
                    silverRichTextDisplay.AssertUntilTextMatch(htmlText, "Fail: Given HTML text to the MergeHTMLText mapping type is not displayed on the SilverRichTextDisplay control.");
                    debugDialog.Close();

                    FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogClosed(), "Fail: Debug dialog does not gets closed after clicking on cross icon.");
                    flowDesignerPage.WaitUntilSpinnerGone();

                    // The third pass selects no mapping type. It relies on MergeHTMLText staying
                    // selected from the pass above, so that the __mergedHtml editor is still
                    // present.
                    flowDesignerPage.Canvas.SelectStep("4c5f8c78-a670-467a-9911-a705dfa109ce");
                    flowDesignerPage.RightSideBar.WaitForLoading();

                    mergeTextEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataPath<MergeTextEditor>("[Inputs,Rich Text Display,Rich Text Display__mergedHtml]");
                    mergeTextEditor.ShowEditor();

                    mergeEditorDialog = new MergeEditorDialog(flowDesignerPage);
                    // Reading Text right after the editor opens checks that the HTML saved in the
                    // second pass was kept with the step.
                    string currentText = mergeEditorDialog.Text;

                    FrameworkUnitTestAssertion.Assert(currentText == htmlText, $"Fail: Not getting entered text into the merge editor after opening it again, expected '{htmlText}' but getting '{currentText}'.");
                    
                    // The new HTML is written and read back without saving, which only checks that
                    // the editor accepts a replacement value.
                    htmlText = "<html><body><h1>My First Heading</h1><p>My first paragraph.</p></body></html>";
                    mergeEditorDialog.Text = htmlText;
                    currentText = mergeEditorDialog.Text;

                    FrameworkUnitTestAssertion.Assert(currentText == htmlText, $"Fail: Not getting entered text into the merge editor after clearing its value, expected '{htmlText}' but getting '{currentText}'.");
                    // The dialog is closed with its cross icon rather than Save, so this second
                    // HTML string is not stored.
                    mergeEditorDialog.Close();

                    FrameworkUnitTestAssertion.Assert(mergeEditorDialog.IsDialogClosed(), "Fail: Merger editor dialog does not get closed after clicking on its 'Cross' icon.");
                }
                finally
                {
                    // Cleanup runs whether or not the try block failed. A fresh page object
                    // reopens the flow, so cleanup starts from a known page.
                    flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Header.DesignerEntityName == "DesignerTestFlow", $"Fail: Correct flow name is not displayed on designer header, expected 'DesignerTestFlow' but getting '{flowDesignerPage.Header.DesignerEntityName}'");

                    // The form is edited from the flow: selecting the form step in the steps
                    // explorer exposes its "Edit Test Designer Form" action, which opens the form
                    // designer that FormDesigner(driver, 1) attaches to.
                    flowDesignerPage.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                    flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("Test Designer Form");
                    flowDesignerPage.RightSideBar.WaitForLoading();

                    flowDesignerPage.RightSideBar.Properties.ClickOnAction("Edit Test Designer Form");
                    FormDesigner formDesigner = new FormDesigner(driver, 1);
                    formDesigner.WaitUntilSpinnerGone();

                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    formDesigner.LeftSideBar.WaitUntilSpinnerGone();
                    // Selecting the control's node, named by input name and control type, opens a
                    // context menu whose Delete removes the control dropped at the start.
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("RichTextDisplay [SilverRichTextDisplay]");

                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed for textbox control after selecting it on explorer tab.");
                    contextMenu.ClickOnAction("Delete");
                    formDesigner.LeftSideBar.WaitUntilSpinnerGone();
                    // throwException is false, so a missing node is reported through the return
                    // value, which the assertion negates.
                    FrameworkUnitTestAssertion.Assert(!formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("RichTextDisplay [SilverRichTextDisplay]", printPageSource:false, maximumWaitTimeInSec:5, throwException:false), "Fail: 'RichTextDisplay' control is still displayed under explorer, after deleting it.");

                    // Closing the designer with the deletion unsaved brings up a Save Form dialog,
                    // and saving it stores the form without the control.
                    formDesigner.Header.Close();
                    SaveDialog saveDialog = new SaveDialog(formDesigner, "Save Form");
                    saveDialog.Save();

                    // With the control gone the form has no inputs, so the flow's properties panel
                    // must not show an Inputs category.
                    flowDesignerPage = new FlowDesignerPage(driver, "DesignerTestFlow", 0);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.RightSideBar.Properties.HasCategory("Inputs", maximumWaitTimeInSec:1), "Fail: 'Inputs' category is displayed on the flow designer even when form does not has any input.");

                    // Reverting both checkpoints returns the flow and the form to their
                    // checkpointed states. This covers changes the steps above did not undo, such
                    // as the stored merge texts and the chosen mapping type.
                    flowDesignerPage.RevertToCheckPoint("DesignerTestFlowCheckpoint");
                    flowDesignerPage.RevertToCheckPoint("DesignerFormCheckPoint");
                }
            });
        }

        /// <summary>
        /// ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows sets how many related rules and
        /// flows an item may have before saving it prompts a warning. The test walks three cases: 2
        /// &gt; 1 gives a warning, 1 &gt; 1 is false so there is none, and 1 &gt; 0 gives a
        /// warning.
        /// </summary>
        [Test]
        public void FlowDependencyWarningMessage()
        {
            //Changing config value for test.
            DesignerSettings designerSettings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            // The original value is read before the run so the finally block can restore it; the
            // setting is module-wide and would otherwise stay changed for other tests.
            int initialValueOfDependentEntities = designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows;

            WebTestRunner.RunTest(driver => {
                try
                {
                    // SaveSettings takes no argument, so the change is made on the object
                    // GetSettings returned and then persisted before any designer is opened.
                    designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = 1;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();

                    FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, "bb8d3192-9c5b-11e7-b72d-9cb6d0e06c46", "cdaf80e2-a29c-11e7-9c06-902b34b3f4ae");
                    flowDesignerPage.WaitUntilSpinnerGone();
                    flowDesignerPage.Header.AssertEntityName("FlowToTestValidationsOnSilverTextBoxControl", "Fail: Correct flow name is not displayed on the designer header.");

                    flowDesignerPage.LeftSideBar.Toggle(JaltaTec.UnitTests.Web.PageModels.Designer.Helper.LeftSideToggler.StepsExplorer);
                    flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("Validation Rules Test");
                    // Copying and pasting the selected step gives the flow an unsaved change, so
                    // closing the designer asks to save it, and that save runs the dependency
                    // check.
                    flowDesignerPage.Header.Copy();
                    flowDesignerPage.Header.Paste();
                    flowDesignerPage.Header.Close();

                    ElementRegistrationDialog saveFlowDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                    saveFlowDialog.Save();

                    // This flow has 2 dependencies and the threshold is 1. Since 2 is more than 1,
                    // the save is expected to stop at a warning dialog whose message gives the
                    // count.
                    WarningMessageDialog warningMessageDialog = new WarningMessageDialog(flowDesignerPage);
                    FrameworkUnitTestAssertion.Assert(warningMessageDialog.IsDialogLoaded(), $"Fail: Warning dialog is not displayed when editing a flow with 2 dependencies and 'Show Warning If Item Is Related To More Than X' is set to 1.");
                    string expectedWarningMessage = "This Flow has 2 dependencies, you may need to change them too. Do you want to continue?";
                    string currentWarningMessage = warningMessageDialog.GetMessage();
                    FrameworkUnitTestAssertion.Assert(currentWarningMessage == expectedWarningMessage, $"Fail: Warning message does not matched on dependencies warning dialog, expected '{expectedWarningMessage}' but getting '{currentWarningMessage}'");

                    // Answering No cancels the save, so the designer is expected to stay open.
                    warningMessageDialog.ClickNo();
                    flowDesignerPage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.IsDesignerGetsClosed(2), "Fail: Flow designer gets closed when clicked on No on the dependencies warning dialog.");

                    string flowID = "a992c9f0-450e-11e6-b239-902b34b80ee3";
                    string flowName = "AdvancedMaskedFlow";
                    string folderId = "5989b9f0-4511-11e6-b239-902b34b80ee3";

                    // AdvancedMaskedFlow has 1 dependency. With the threshold still at 1, 1 is not
                    // more than 1, so saving is expected to go through with no warning and close
                    // the designer.
                    flowDesignerPage = new FlowDesignerPage(driver, flowID, folderId);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    flowDesignerPage.Header.AssertEntityName("AdvancedMaskedFlow", "Fail: Correct flow name is not displayed on the designer header.");

                    flowDesignerPage.LeftSideBar.Toggle(JaltaTec.UnitTests.Web.PageModels.Designer.Helper.LeftSideToggler.StepsExplorer);
                    flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("Advanced Masked Form");
                    flowDesignerPage.Header.Copy();
                    flowDesignerPage.Header.Paste();
                    flowDesignerPage.Header.Close();

                    saveFlowDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                    saveFlowDialog.Save();
                    flowDesignerPage.Header.WaitForSaving();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(10), "Fail: Flow designer with 1 dependencies does not get closed after saving it when 'Show Warning If Item Is Related To More Than X' is set to 1.");


                    // Lowering the threshold to 0 makes the same flow's single dependency exceed
                    // it, so the next save is expected to warn.
                    designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = 0;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();


                    flowDesignerPage = new FlowDesignerPage(driver, flowID, folderId);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    flowDesignerPage.Header.AssertEntityName(flowName, "Fail: Correct flow name is not displayed on the designer header.");

                    flowDesignerPage.LeftSideBar.Toggle(JaltaTec.UnitTests.Web.PageModels.Designer.Helper.LeftSideToggler.StepsExplorer);
                    // In this tree the step node is labelled "[Form] Advanced Masked Form". It
                    // must be confirmed selected before Delete is chosen on the step action layer,
                    // since that action applies to the selected step.
                    flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("[Form] Advanced Masked Form");
                    flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.WaitForTreeLoading();
                    flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.AssertSelectedNode("[Form] Advanced Masked Form", "Fail: '[Form] Advanced Masked Form' control is not selected on explorer tab after clicking on it", 20);
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Delete");

                    flowDesignerPage.WaitUntilSpinnerGone();
                    // Deleting the step is the unsaved change here; closing asks to save, and that
                    // save triggers the warning.
                    flowDesignerPage.Header.Close();

                    saveFlowDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                    saveFlowDialog.Save();

                    warningMessageDialog = new WarningMessageDialog(flowDesignerPage);
                    FrameworkUnitTestAssertion.Assert(warningMessageDialog.IsDialogLoaded(), $"Fail: Warning dialog is not displayed when editing a flow with 1 dependencies and 'Show Warning If Item Is Related To More Than X' is set to 0.");
                    // The message now reports 1 dependency; apart from the count, the wording
                    // matches the first warning.
                    expectedWarningMessage = "This Flow has 1 dependencies, you may need to change them too. Do you want to continue?";
                    currentWarningMessage = warningMessageDialog.GetMessage();
                    FrameworkUnitTestAssertion.Assert(currentWarningMessage == expectedWarningMessage, $"Fail: Warning message does not matched on dependencies warning dialog, expected '{expectedWarningMessage}' but getting '{currentWarningMessage}'");

                    // Yes lets the save continue, after which the designer is expected to close.
                    warningMessageDialog.ClickYes();
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(10), "Fail: Flow designer with 1 dependencies does not get after clicking on yes on the dependency warning dialog.");
                }
                finally
                {
                    // Runs even when an assertion fails, putting the setting back to the value
                    // read before the test.
                    designerSettings.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = initialValueOfDependentEntities;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Checks the actions the properties panel lists for each selection in DesignerTestFlow.
        /// The flow surface and StartStep have none, EndStep has only "View Flow Data", and the
        /// form step has its edit action plus "View Flow Data".
        /// </summary>
        [Test]
        public void RightSidePropertiesActionTest()
        {
            WebTestRunner.RunTest(driver => {
                FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                flowDesignerPage.WaitUntilSpinnerGone();
                flowDesignerPage.Header.AssertEntityName("DesignerTestFlow", "Fail: Correct flow name is not displayed on the designer header.");

                // The Properties tab is opened with no step selected, so the first count applies
                // to the flow surface itself.
                flowDesignerPage.RightSideBar.Toggle(JaltaTec.UnitTests.Web.PageModels.Designer.Helper.PropertyGridToggler.Properties);
                flowDesignerPage.RightSideBar.WaitForLoading();
                flowDesignerPage.RightSideBar.Properties.AssertActionCount(0, "Fail: Not getting expected action count under properties panel when flow surface is selected.");

                flowDesignerPage.LeftSideBar.Toggle(JaltaTec.UnitTests.Web.PageModels.Designer.Helper.LeftSideToggler.StepsExplorer);
                flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("StartStep");
                flowDesignerPage.RightSideBar.WaitForLoading();
                flowDesignerPage.RightSideBar.Properties.AssertActionCount(0, "Fail: Not getting expected action count under properties panel for StartStep.");

                flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("EndStep");
                flowDesignerPage.RightSideBar.WaitForLoading();
                string[] outcomesActionList = new string[] {"View Flow Data"};
                flowDesignerPage.RightSideBar.Properties.AssertActions(outcomesActionList, "Fail: Not getting expected actions under properties panel for EndStep.");

                flowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("Test Designer Form");
                flowDesignerPage.RightSideBar.WaitForLoading();
                // The edit action is written in capitals here, while the finally block of
                // HTMLInputToMergeTextMappingTypeTest clicks the same action by the mixed-case
                // label "Edit Test Designer Form". Keep both in step if the label changes.
                string[] formActionList = new string[] { "EDIT TEST DESIGNER FORM", "View Flow Data"};
                flowDesignerPage.RightSideBar.Properties.AssertActions(formActionList, "Fail: Not getting expected actions under properties panel for Test Designer Form.");
            });
        }

        /// <summary>
        /// Checks validation on a script form step. It covers an emptied required field and its red
        /// outline, the flow's fatal validation count and layer, and the names given to a new
        /// service outcome and its parameter when typed with special characters.
        /// </summary>
        [Test]
        public void ScriptFormTest()
        {
            string flowID = "2794f133-fadd-11e4-8b15-88532e0aaabd";
            string folderID = "b8476da3-62bd-11e5-8ca8-902b34b80ee3";

            WebTestRunner.RunTest(driver =>
            {
                //// Open flow which is having a script form step on it.
                FlowDesignerPage phoneFlowDesignerPage = new FlowDesignerPage(driver, flowID, folderID);
                // This test waits on the portal spinner after opening, where the others use
                // WaitUntilSpinnerGone.
                phoneFlowDesignerPage.WaitForPortalSpinner();
                phoneFlowDesignerPage.Header.AssertEntityName("ExternalFormStepWithAdditionalFlow", "Fail: Correct flow designer is not loaded.");

                //// Select script form step.
                phoneFlowDesignerPage.LeftSideBar.Toggle(JaltaTec.UnitTests.Web.PageModels.Designer.Helper.LeftSideToggler.StepsExplorer);
                phoneFlowDesignerPage.LeftSideBar.StepExplorer.NodeTree.Click("Script Form 1");
                phoneFlowDesignerPage.RightSideBar.WaitForLoading();

                StringEditor serviceNameTextbox = phoneFlowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Service Name");
                // The field starts filled, so no validation is expected until it is cleared.
                FrameworkUnitTestAssertion.Assert(!serviceNameTextbox.Validation.HasValidations(), "Fail: Service Name' field has validation, even when it has value.");

                //// Clearing Service Name testbox content to trigger validations.
                serviceNameTextbox.Clear();
                FrameworkUnitTestAssertion.Assert(serviceNameTextbox.Validation.HasValidationWithMessage("Service Name cannot be empty"), "Fail: 'Service Name' field does not has expected validation when its empty.");
                // The empty field is expected to be outlined all round with the border colour
                // rgba(230, 0, 0, 1) on a white rgba(255, 255, 255, 1) background.
                serviceNameTextbox.Validation.AssertBackgroundAndBorderColor(outLineColor: ValidationOutline.Surround, borderColorValidation: "rgba(230, 0, 0, 1)", expectedBackgroundColor: "rgba(255, 255, 255, 1)");

                // The field's validation also raises a fatal validation on the flow designer,
                // which AssertFatalValidationCount counts.
                FrameworkUnitTestAssertion.Assert(phoneFlowDesignerPage.Validation.HasFatalValidationAction, "Fail: Fatal validation icon does not displayed on the flow designer when 'Service Name' field has validation.");
                phoneFlowDesignerPage.Validation.AssertFatalValidationCount(1); //// Actually there is 2 validation but the form control is collapsed due to which the validation on it is not getting considered, so counting the fatal validation action.

                //// Opening Fatal entity with validation window.
                phoneFlowDesignerPage.Validation.ClickOnFatalValidationIcon();
                // The fatal validation icon toggles its layer: the first click opens it to check
                // the message on "Script Form 1", and the second click closes it.
                FrameworkUnitTestAssertion.Assert(phoneFlowDesignerPage.Validation.IsFatalValidationLayerDisplayed(), "Fail: Fatal validation layer is not displayed after clicking on fatal validation icon to open it.");
                phoneFlowDesignerPage.Validation.AssertValidationOnEntity("Script Form 1", "Service Name cannot be empty");
                phoneFlowDesignerPage.Validation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(!phoneFlowDesignerPage.Validation.IsFatalValidationLayerDisplayed(), "Fail: Fatal validation layer is displayed after clicking on fatal validation icon to close it.");

                //// Removing validation of Service Name textbox.
                serviceNameTextbox.Text = "ExternalFormStepWithFlow";
                // Refilling the field is expected to clear its validation and bring the flow's
                // fatal count back to 0.
                FrameworkUnitTestAssertion.Assert(serviceNameTextbox.Validation.WaitUntilAllValidationsGone(), "Fail: 'Service Name' field still has validation when its not empty.");
                phoneFlowDesignerPage.Validation.AssertFatalValidationCount(0);

                //// Adding Service Outcome with special character.
                LinkArrayEditor serviceOutcomesArrayEditor = phoneFlowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Service Outcomes");
                // Add on the Service Outcomes array opens the "Add Service Outcomes" dialog, which
                // holds its own property grid.
                serviceOutcomesArrayEditor.Add();

                PropertyGridDialog serviceOutcomesPropertyGridDialog = new PropertyGridDialog(phoneFlowDesignerPage, "Add Service Outcomes");
                StringEditor nameEditor = serviceOutcomesPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                // The name surrounds the digit and letter groups "12" and "0O" with quotes,
                // backslashes, braces, commas and other symbols.
                nameEditor.Text = "ServiceOutcome \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";

                LinkArrayEditor parametersArrayEditor = serviceOutcomesPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Parameters");
                // The parameter dialog opens on top of the outcome dialog. It has to be submitted
                // and closed before the outer dialog is submitted.
                parametersArrayEditor.Add();
                PropertyGridDialog addParameterDialog = new PropertyGridDialog(phoneFlowDesignerPage, "Add Parameters");
                nameEditor = addParameterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                string name = "Parameter \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                nameEditor.Text = name;
                // A comma in the parameter name raises a validation, which is expected to clear
                // once Replace has removed every comma.
                FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Name cannot contain a comma"), "Fail: Not getting expected validation for the name field when the text contains comma in it.");

                nameEditor.Clear();
                nameEditor.Text = name.Replace(",", "");
                FrameworkUnitTestAssertion.Assert(nameEditor.Validation.WaitUntilAllValidationsGone(), "Fail: Validation is still displayed for the name field when comma is removed from the text.");

                addParameterDialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(addParameterDialog.IsDialogClosed(), "Fail: 'Add Parameters' dialog does not gets closed after clicking on 'OK'.");
                // Worked example: the typed parameter name is expected to become
                // "Parameter_12_0O". The groups "Parameter", "12" and "0O" are kept, each run of
                // other characters between them becomes one underscore, the trailing symbols are
                // dropped, and the type "(String)" is appended.
                parametersArrayEditor.AssertItems(new string[] { "Parameter_12_0O (String)" }, "Fail: Parameter with special character is not added.");

                serviceOutcomesPropertyGridDialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(serviceOutcomesPropertyGridDialog.IsDialogClosed(), "Fail: 'Add Service Outcomes' dialog does not gets closed after clicking on 'OK'.");
                // The outcome name is expected to be reduced the same way, to
                // "ServiceOutcome_12_0O", and listed after the step's existing "Done" outcome.
                serviceOutcomesArrayEditor.AssertItems(new string[] { "Done", "ServiceOutcome_12_0O" }, "Fail: Service outcomes with special character is not added.");
            });
        }
    }
}
