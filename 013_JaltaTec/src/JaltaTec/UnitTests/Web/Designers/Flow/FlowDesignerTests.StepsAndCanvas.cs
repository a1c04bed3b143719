/*
 * Browser tests of the flow designer canvas. Each test passes a lambda to WebTestRunner.RunTest
 * and works through the FlowDesignerPage page model: Canvas for steps, links, groups and scale,
 * Header for save, undo, clipboard and view menu actions, LeftSideBar for the toolbox, and
 * RightSideBar for the properties panel. They cover how annotation steps render, adding steps from
 * the toolbox and from a loose link, links between steps, grouping and multi-select actions, zoom,
 * grid, rotation and arrow-key moves, and cut, copy, paste and delete. Four tests open the same
 * stored flow, 8a5d228d-f34c-11ea-9566-1c1b0d5450bd, and none of them saves it, so each can rely
 * on its starting state. AddingNewFlowSteps creates its own flow, saves it twice and deletes it in
 * a finally block.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.Designers;
using Decisions.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    [FrameworkUnitTestCategory("Designer", "Flow Designer")]
    [TestFixture]
    public partial class FlowDesignerTests : BaseUnitTest
    {

        /// <summary>
        /// Opens a stored flow of annotation steps and checks each step in turn.
        /// GetStepDisplayAndShapeData returns a pair. Item1 goes to the type, name and size asserts
        /// and carries AdditionalData. Item2 goes to the border, image, background and font
        /// asserts. Colours are compared as CSS rgb() strings and sizes as Size values, so the
        /// expected values must be written the way the canvas reports them.
        /// </summary>
        [Test]
        public void FlowAnnotationsStepsTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    // The third argument is the id of the stored annotation flow in the designer
                    // test folder. Every step id below must exist in that flow, or the step
                    // lookups will not find it.
                    var flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "a8a1776b-f103-11ea-955f-1c1b0d5450bd");

                    var richTextStepDisplayAndShapeData = flowDesignerPage.Canvas.GetStepDisplayAndShapeData("a1db39b1-48c2-4656-b29d-69a8d920b3e9");
                    flowDesignerPage.Canvas.AssertStepTypeAndName(richTextStepDisplayAndShapeData.Item1, "RichTextAnnotationStep", "Rich Text Annotation Step type does not matched");
                    // The rich text is read from an AdditionalData entry named "__richText". If
                    // that entry is missing, FirstOrDefault yields null and the OutputValue access
                    // throws before the assertion can report its message.
                    string actualRichText = richTextStepDisplayAndShapeData.Item1.AdditionalData.FirstOrDefault(x => x.Name == "__richText").OutputValue.ToString();
                    // The match is exact and case-sensitive. The HTML must include both &nbsp;
                    // entities and the trailing newline, so any change in how the editor
                    // serialises the text breaks this check.
                    FrameworkUnitTestAssertion.Assert(actualRichText.Equals("<p>&nbsp; &nbsp;Decisions</p>\n"), "Fail: RichText Annotation data does not match");
                    // AssertStepBorder takes a colour string and a width. Here it expects an
                    // rgb(0, 176, 240) border of width 5 on the shape data.
                    flowDesignerPage.Canvas.AssertStepBorder(richTextStepDisplayAndShapeData.Item2, "rgb(0, 176, 240)", 5, "Fail: Rich Text Annotation Step border setting does not match");
                    flowDesignerPage.Canvas.AssertShapeDimensions(richTextStepDisplayAndShapeData.Item1, new Size(120, 90), "Rich Text Annotation Step size does not match");

                    var arrowStepDisplayAndShapeData = flowDesignerPage.Canvas.GetStepDisplayAndShapeData("54bca03a-4caa-41b5-ae11-83f619e243f6");
                    flowDesignerPage.Canvas.AssertStepTypeAndName(arrowStepDisplayAndShapeData.Item1, "ArrowAnnotationStep", "Arrow Annotation Step type does not matched");
                    flowDesignerPage.Canvas.AssertStepBorder(arrowStepDisplayAndShapeData.Item2, "rgb(0, 176, 240)", 5, "Fail: Arrow Annotation Step border setting does not match");
                    // A height of 0 is expected for the arrow annotation, so only its 225 width is
                    // checked as a real extent.
                    flowDesignerPage.Canvas.AssertShapeDimensions(arrowStepDisplayAndShapeData.Item1, new Size(225, 0), "Arrow Annotation Step size does not match");

                    var imageStepDisplayAndShapeData = flowDesignerPage.Canvas.GetStepDisplayAndShapeData("70922a48-7aa8-423d-a720-47eaa75de28c");
                    flowDesignerPage.Canvas.AssertStepTypeAndName(imageStepDisplayAndShapeData.Item1, "ImageAnnotationStep", "Image Annotation Step type does not matched");
                    // Checks the image by its storage kind, ImageInfoType.Blob, and its file name.
                    // The expected background colour on the next line is asserted on the same
                    // shape data.
                    flowDesignerPage.Canvas.AssertShapeIamge(imageStepDisplayAndShapeData.Item2, ImageInfoType.Blob, "decisions_100_100_00B0F0.png", "Fail Annotation Image Name does not match");
                    flowDesignerPage.Canvas.AssertShapeBackgroundColor(imageStepDisplayAndShapeData.Item2, "rgb(61, 61, 61)", "Fail: Image Annotation shape BackgroundColor does not match");
                    flowDesignerPage.Canvas.AssertShapeDimensions(imageStepDisplayAndShapeData.Item1, new Size(150, 150), "Image Annotation Step size does not match");

                    var largeLabelStepDisplayAndShapeData = flowDesignerPage.Canvas.GetStepDisplayAndShapeData("6f069689-d9c1-40a5-b866-2b80e135a4c6");
                    // The extra last argument is the expected step name. The three label steps are
                    // told apart by the names "Decisions", "Medium Label" and "Small Label".
                    flowDesignerPage.Canvas.AssertStepTypeAndName(largeLabelStepDisplayAndShapeData.Item1, "LabelAnnotationStep", "Label Annotation Step type or name does not matched", "Decisions");
                    flowDesignerPage.Canvas.AssertShapeBackgroundColor(largeLabelStepDisplayAndShapeData.Item2, "rgb(61, 61, 61)", "Fail: Label Annotation Step BackgroundColor does not match");
                    flowDesignerPage.Canvas.AssertShapeDimensions(largeLabelStepDisplayAndShapeData.Item1, new Size(120, 90), "Label Annotation Step size does not match");
                    // The font is compared as a CSS font shorthand string. This overload also
                    // takes a text colour; the medium and small labels below check the font only.
                    flowDesignerPage.Canvas.AssertLabelStepFont(largeLabelStepDisplayAndShapeData.Item2, "bold 48px Arial", "Fail: Large Label fonts not matching", "rgb(0, 176, 240)");

                    var mediumLabelStepDisplayAndShapeData = flowDesignerPage.Canvas.GetStepDisplayAndShapeData("876c5f41-d444-45b5-b304-f5e0bf1c7755");
                    flowDesignerPage.Canvas.AssertStepTypeAndName(mediumLabelStepDisplayAndShapeData.Item1, "LabelAnnotationStep", "Label Annotation Step type or name does not matched", "Medium Label");
                    // Only this label has its border checked, expecting an rgb(192, 0, 0) border
                    // of width 4.
                    flowDesignerPage.Canvas.AssertStepBorder(mediumLabelStepDisplayAndShapeData.Item2, "rgb(192, 0, 0)", 4, "Fail: ");
                    flowDesignerPage.Canvas.AssertLabelStepFont(mediumLabelStepDisplayAndShapeData.Item2, "italic 24px sans-serif", "Fail: Medium Label fonts not matching");

                    var smallLabelStepDisplayAndShapeData = flowDesignerPage.Canvas.GetStepDisplayAndShapeData("7d8e85be-2e4c-4a6f-b5d5-19510435063d");
                    flowDesignerPage.Canvas.AssertStepTypeAndName(smallLabelStepDisplayAndShapeData.Item1, "LabelAnnotationStep", "Label Annotation Step type or name does not matched", "Small Label");
                    // A full shorthand with style, variant, weight, size and family must match
                    // this exact order.
                    flowDesignerPage.Canvas.AssertLabelStepFont(smallLabelStepDisplayAndShapeData.Item2, "italic small-caps bold 18px sans-serif", "Fail: Small Label fonts not matching");

                    var lineStepDisplayAndShapeData = flowDesignerPage.Canvas.GetStepDisplayAndShapeData("e5c424da-5bd1-4b24-b406-62fafa377068");
                    // The line annotation is expected to be 125 by 125, and its border checks the
                    // line colour and width.
                    flowDesignerPage.Canvas.AssertStepTypeAndName(lineStepDisplayAndShapeData.Item1, "LineAnnotationStep", "Line Annotation Step type does not matched");
                    flowDesignerPage.Canvas.AssertStepBorder(lineStepDisplayAndShapeData.Item2, "rgb(199, 162, 227)", 5, "Fail: Line Annotation Step border setting does not match");
                    flowDesignerPage.Canvas.AssertShapeDimensions(lineStepDisplayAndShapeData.Item1, new Size(125, 125), "Line Annotation Step size does not match");
                });
        }

        /// <summary>
        /// Builds a flow from an empty one and checks the step count after every change. The count
        /// goes 2 at start, then 5 after three drops, 6 after Generate Guid, 7 after Run Report, 6
        /// after a delete, 7 after undo, and 8 after adding a step from a loose link. The test
        /// saves, closes and reopens the designer twice to prove the changes persist.
        /// </summary>
        [Test]
        public void AddingNewFlowSteps()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    // Creates a new flow in the test folder through the service layer rather than
                    // the UI. The returned path is used both to open the designer and to delete
                    // the flow at the end.
                    var flowPath = ConfigurationStorageService.Instance.CreateFlow(UserContextHolder.GetCurrent(), FLOW_DESIGNER_TEST_FOLDER_ID, "FlowSaveTest");
                    // The finally block deletes the flow even when an assertion throws, so a
                    // failed run does not leave a FlowSaveTest flow in the test folder.
                    try
                    {
                        var flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, flowPath);
                        // A newly created flow is expected to hold exactly 2 steps before anything
                        // is added.
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(2, "Initial step count is not matching");

                        #region Verify Adding new steps from tool box

                        // Each drop takes a toolbox node name and a canvas point. The three drops
                        // add one step each, taking the count from 2 to 5.
                        flowDesignerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Add Task", new Point(300, 400));
                        flowDesignerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Send Email", new Point(100, 300));
                        flowDesignerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Show Popup", new Point(100, 400));
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(5, "After adding new step count of steps on canvas did not increase");

                        // Generate Guid sits under Data > Generator, so those nodes are expanded
                        // and the node is clicked before dragging. DragAndDropOnCanvas returns the
                        // new step's id, which is kept for the later delete and loose-link steps.
                        flowDesignerPage.LeftSideBar.ToolBox.NodeTree.Expand("Data").Expand("Generator").Click("Generate Guid");
                        string generateGuidStepId = flowDesignerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Generate Guid", new Point(100, 100));
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(6, "After adding new step count of steps on canvas did not increase");
                        // The properties panel is awaited before the Step Information section is
                        // expanded. The panel is expected to show the newly dropped step, named
                        // with a " 1" suffix.
                        flowDesignerPage.RightSideBar.WaitForLoading();
                        flowDesignerPage.RightSideBar.Properties.Expand("Step Information");
                        StringEditor nameEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                        // MatchTextWithWait waits for the name editor to show the text, since the
                        // panel can still show the previous selection while it reloads.
                        FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Generate Guid 1"), "Fail: After dragging 'Generate Guid' step to canvas, Its name is expected to be displayed on properties panel");

                        // verify adding step by dragging toolbox node recipient
                        flowDesignerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Run Report", new Point(100, 200), true);
                        // The extra true argument on the Run Report drop differs from the earlier
                        // drops; the count still rises by one, to 7.
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(7, "After adding new step count of steps on canvas did not increase");
                        flowDesignerPage.RightSideBar.WaitForLoading();
                        // verify that new added step is selected
                        flowDesignerPage.RightSideBar.Properties.Expand("Step Information");
                        nameEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                        // The name editor is fetched again rather than reused, because the
                        // properties panel now shows the Run Report step.
                        FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Run Report 1"), "Fail: After dragging 'Run Report Step' step to canvas, Its name is expected to be displayed on properties panel");

                        // A save from the header is expected to open the Save Flow dialog, because
                        // the flow has unsaved changes. The test waits for saving to finish before
                        // closing the designer.
                        flowDesignerPage.Header.Save();
                        ElementRegistrationDialog saveDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                        FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                        saveDialog.Save();
                        flowDesignerPage.Header.WaitForSaving();
                        flowDesignerPage.CloseDesigner();
                        FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(), "Fail: Designer expected to be closed");

                        // A new page object is made for the reopened designer, because the
                        // previous one belonged to the designer that was just closed.
                        flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, flowPath);
                        // Deletes the saved Generate Guid step by its id, taking the count from 7
                        // to 6. ClickUnDo then restores it to 7.
                        flowDesignerPage.Canvas.DeleteStep(generateGuidStepId);
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(6, "After deleting step, count of steps on canvas did not decrease");
                        flowDesignerPage.ClickUnDo();
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(7, "After Undo deleted step, count of steps on canvas did not increase");

                        // Clicking the step's loose link opens an Add After dialog. Its title is
                        // built from the step name and the outcome, so it must read "Generate Guid
                        // 1 -> done".
                        flowDesignerPage.Canvas.ClickOnLooseLinkOfStep(generateGuidStepId);
                        AddEntityDialog addEntityDialog = new AddEntityDialog(flowDesignerPage, "Add After: Generate Guid 1 -> done");
                        addEntityDialog.TreeView.Click("Send Email");
                        addEntityDialog.ClickOnAddButton();
                        addEntityDialog.IsDialogClosed();
                        // Waits for the spinner and the properties panel before counting. The new
                        // step should now be linked as the next step of Generate Guid and be the
                        // one shown in the panel.
                        flowDesignerPage.WaitUntilSpinnerGone();
                        flowDesignerPage.RightSideBar.WaitForLoading();
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Fail: After adding new step count of steps on canvas did not increase");
                        flowDesignerPage.Canvas.AssertNextStepsOfStep(generateGuidStepId, "Send Email");
                        flowDesignerPage.RightSideBar.Properties.Expand("Step Information");
                        nameEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                        // The step added through the dialog is expected to be named plain "Send
                        // Email", with no numeric suffix.
                        FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Send Email"), "Fail: After adding 'Send Email' step by clicking on lose link of previous step and add step dialog, Its name is expected to be displayed on properties panel");

                        // Closing with unsaved changes brings up the Save Flow dialog. Saving from
                        // that dialog closes the designer, so CloseDesigner is not called here
                        // before checking that it closed.
                        flowDesignerPage.Header.ClickOnCloseIcon();
                        saveDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                        FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                        saveDialog.Save();
                        flowDesignerPage.Header.WaitForSaving();
                        FrameworkUnitTestAssertion.Assert(flowDesignerPage.IsDesignerGetsClosed(), "Fail: Designer expected to be closed");
                        flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, flowPath);
                        // Reopening and finding 8 steps shows that the loose-link addition was
                        // saved.
                        flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Fail: Flow changes is not getting saved");

                        #endregion Verify Adding new steps from tool box
                    }
                    finally
                    {
                        ((IBaseEntityService<ElementRegistration>)ConfigurationStorageService.Instance).Delete(UserContextHolder.GetCurrent(), flowPath);
                    }
                });
        }

        /// <summary>
        /// Checks links in the shared eight-step flow by step id. Each expected value is the
        /// display name of a step on the other end of a link. When several names are given, all of
        /// those linked steps are expected.
        /// </summary>
        [Test]
        public void FlowStepsConnectionsTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "8a5d228d-f34c-11ea-9566-1c1b0d5450bd");

                    flowDesignerPage.Canvas.AssertNextStepsOfStep("1f8a6465-fcf4-4f96-bc62-2cefbb366f86", "Add or Remove Rule"); //against 'Output branch', one next step connection
                    flowDesignerPage.Canvas.AssertNextStepsOfStep("dd830240-b01e-4c34-9306-e570b76a655b", "Create Bike 1", "Fetch All Bikes By Folder Id"); // two next steps connection
                    flowDesignerPage.Canvas.AssertNextStepsOfStep("7771a016-6ec0-4619-a11b-e0cc224755f7", "For Each Bike Step", "End Step"); // against 'Done' Anchor two steps are connected
                    // This step has two incoming links, from "Fetch All Bikes By Folder Id" and
                    // "Delete Bike".
                    flowDesignerPage.Canvas.AssertPreviousStepsOfStep("ff5a194c-fb1b-4ae7-979b-d07118d84de1", "Fetch All Bikes By Folder Id", "Delete Bike");
                    // Three incoming links are expected, including one routed through a bending
                    // point.
                    flowDesignerPage.Canvas.AssertPreviousStepsOfStep("80765851-975f-40fb-9cfd-247997b070ee", "Create Bike 2", "Fetch All Bikes By Folder Id", "For Each Bike Step"); //shape having next step and bending point in middle
                    // The same step has "For Each Bike Step" both before and after it, so the two
                    // steps form a loop. One link is checked in each direction.
                    flowDesignerPage.Canvas.AssertPreviousStepsOfStep("1baa9732-0879-4e0a-8def-ab8500111a08", "For Each Bike Step"); //checking upwards to curvy connection
                    flowDesignerPage.Canvas.AssertNextStepsOfStep("1baa9732-0879-4e0a-8def-ab8500111a08", "For Each Bike Step"); //checking downwards to curvy connection
                });
        }

        /// <summary>
        /// Works on the shared flow, which starts with 8 steps. Counts are checked after each
        /// delete and undo: 8 to 6 to 8 for two selected steps, 8 to 6 to 8 when one step of a
        /// group is deleted, and 8 to 5 to 8 for three selected steps of which two are grouped.
        /// Nothing is saved.
        /// </summary>
        [Test]
        public void FlowStepsGroupingTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    // These ids must match steps in the shared flow. The fetchAllBikesStepId value
                    // is also used in the connections test.
                    string createBike1StepId = "a9e83e29-5245-4365-bdad-63caeb25c11d";
                    string createBike2StepId = "66388bf1-8e7e-491e-be3d-a4c0f970cae6";
                    string fetchAllBikesStepId = "7771a016-6ec0-4619-a11b-e0cc224755f7";
                    FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "8a5d228d-f34c-11ea-9566-1c1b0d5450bd");
                    flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Initial step count is not matching");
                    // The test relies on nothing being selected when the designer opens.
                    flowDesignerPage.Canvas.AssertSelectedStepCount(0);
                    // SelectMultipleSteps returns the canvas, so the selection count can be
                    // chained directly onto it.
                    flowDesignerPage.Canvas.SelectMultipleSteps(createBike1StepId, createBike2StepId).AssertSelectedStepCount(2);
                    flowDesignerPage.Canvas.StepActionLayer.AssertHasActions("Order", "Align", "Distribute", "Group", "Delete"); //checking available action, asserting 'Ungroup' 'Save As Template' is not there, as no step is under group
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Delete");
                    // Deleting clears the selection, and two steps leave the canvas, taking the
                    // count from 8 to 6.
                    flowDesignerPage.Canvas.AssertSelectedStepCount(0);// as after delete operation, selected steps should be cleared
                    flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(6, "Fail: steps count not matching after deleting 2 multi selected steps");
                    // A single header Undo brings back both deleted steps, so the multi-step
                    // delete counts as one undo entry.
                    flowDesignerPage.Header.Undo();
                    flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Fail: step count not matching after Undoing multi select delete action");
                    // The false argument is passed wherever a step is expected to be outside any
                    // group.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike1StepId, false), "Fail: 'createBike1Step' is not expected to be grouped yet, but it is");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike2StepId, false), "Fail: 'createBike2Step' is not expected to be grouped yet, but it is");
                    flowDesignerPage.Canvas.SelectMultipleSteps(createBike1StepId, createBike2StepId).AssertSelectedStepCount(2);
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Group"); // grouping the multi selected steps
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike1StepId), "Fail: 'createBike1Step' is expected to be grouped now, but it not");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike2StepId), "Fail: 'createBike2Step' is expected to be grouped now, but it not");
                    // Two grouping checks are needed: each step has to be in a group, and
                    // IsStepsUnderSameGroup checks that both are in the same one.
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepsUnderSameGroup(createBike1StepId, createBike2StepId), "Fail: 'createBike1Step', 'createBike2Step' is expected to be under same group, but they are not");
                    flowDesignerPage.Canvas.SelectMultipleSteps(createBike1StepId, createBike2StepId);

                    // checking action menu which includes group and other actions
                    flowDesignerPage.Canvas.StepActionLayer.AssertHasActions("Order", "Align", "Distribute", "Ungroup", "Save as Template", "Delete"); // verifying action against grouped steps
                    // Selecting an ungrouped step first clears the multi-selection. Selecting one
                    // grouped step alone then offers fewer actions, with no Align or Distribute.
                    flowDesignerPage.Canvas.SelectStep(fetchAllBikesStepId);// clearing previous selection, selecting Un grouped step
                    flowDesignerPage.Canvas.SelectStep(createBike1StepId);
                    flowDesignerPage.Canvas.StepActionLayer.AssertHasActions("Order", "Ungroup", "Save as Template", "Delete"); // verifying action against grouped steps
                    // Ungrouping from a single selected step is expected to ungroup both members.
                    // The next two asserts check both ids.
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Ungroup");// Ungroup step
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike1StepId, false), "Fail: 'createBike1Step' is expected to be Un-grouped now, but it not");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike2StepId, false), "Fail: 'createBike1Step' is expected to be Un-grouped now, but it not");
                    flowDesignerPage.Canvas.SelectMultipleSteps(createBike1StepId, createBike2StepId).AssertSelectedStepCount(2);
                    // The steps are grouped again so the group-delete case below has a group to
                    // work on.
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Group"); // grouping the multi selected steps
                    flowDesignerPage.Canvas.SelectStep(fetchAllBikesStepId); // clearing previous selection, selecting Un grouped step

                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike1StepId), "Fail: 'createBike1Step' is expected to be grouped now, but it not");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepsUnderSameGroup(createBike1StepId, createBike2StepId), "Fail: 'createBike1Step', 'createBike2Step' is expected to be under same group, but they are not");
                    flowDesignerPage.Canvas.SelectStep(createBike2StepId);
                    // Deleting one grouped step is expected to delete its whole group, taking the
                    // count from 8 to 6.
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Delete");// deleting a step under group, verifying it deleted both steps simultaneously
                    flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(6, "Fail: steps count not matching after deleting group of 2 steps");
                    flowDesignerPage.Header.Undo("Initial State"); // initial state contains custom save message, copy-paste, delete in different-2 action, so Undo via that message name
                    flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Fail: step count not matching after Undoing Group delete action");
                    
                    // grouping again for further testing
                    flowDesignerPage.Canvas.SelectMultipleSteps(createBike1StepId, createBike2StepId).AssertSelectedStepCount(2);
                    // The steps are grouped a third time, because the Undo to "Initial State"
                    // above also rolled back the earlier grouping.
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Group"); // grouping the multi selected steps
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepUnderGroup(createBike1StepId), "Fail: 'createBike1Step' is expected to be grouped now, but it not");
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsStepsUnderSameGroup(createBike1StepId, createBike2StepId), "Fail: 'createBike1Step', 'createBike2Step' is expected to be under same group, but they are not");
                    
                    // verifying Delete, for 3 multiple selected steps, in which 2 are grouped and 1 is not
                    flowDesignerPage.Canvas.SelectStep(fetchAllBikesStepId);// clearing previous selection, selecting Un grouped step
                    // Three steps are selected: the two grouped ones plus fetchAllBikesStepId.
                    // Deleting them takes the count from 8 to 5.
                    flowDesignerPage.Canvas.SelectMultipleSteps(createBike1StepId, createBike2StepId, fetchAllBikesStepId).AssertSelectedStepCount(3);
                    flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Delete");
                    flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(5, "Fail: steps count not matching after deleting 3 multi selected steps (2 of which were grouped) ");
                    // Waits for the spinner to clear before opening the undo history.
                    flowDesignerPage.WaitUntilSpinnerGone();
                    flowDesignerPage.Header.Undo("Initial State"); // initial state contains custom save message, copy-paste, delete in different-2 action, so Undo via that message name
                    flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Fail: step count not matching after Undoing multi select delete action");
                });
        }

        /// <summary>
        /// Checks the view controls on the shared flow and ends by closing the designer through the
        /// Save Flow dialog without calling Save. It checks zoom from the slider and from the View
        /// menu, grid toggling, rotation and arrow-key moves.
        /// </summary>
        [Test]
        public void DesignerCanvasTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "8a5d228d-f34c-11ea-9566-1c1b0d5450bd");

                    // designer zoom related test, + & - clicking 2 times, 
                    flowDesignerPage.Canvas.AssertCanvasScale(1.0);
                    // Each slider click changes the scale by 0.1. Two minus clicks take 1.0 to
                    // 0.80, and five plus clicks take 0.80 to 1.3. The slider value and the canvas
                    // scale are asserted together after each change, so they must stay in step.
                    flowDesignerPage.Header.DesignerRangeSlider.AssertSliderValue(1.0);
                    flowDesignerPage.Header.DesignerRangeSlider.ClickMinus(2);
                    flowDesignerPage.Header.DesignerRangeSlider.AssertSliderValue(0.80);
                    flowDesignerPage.Canvas.AssertCanvasScale(0.80);
                    flowDesignerPage.Header.DesignerRangeSlider.ClickPlus(5);
                    flowDesignerPage.Header.DesignerRangeSlider.AssertSliderValue(1.3);
                    flowDesignerPage.Canvas.AssertCanvasScale(1.3);

                    /// designer menu zoom related test
                    flowDesignerPage.Header.ClickOnSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.ZoomReset);
                    // Zoom Reset from the View menu is expected to return both the canvas scale
                    // and the slider to 1.0.
                    flowDesignerPage.Canvas.AssertCanvasScale(1);
                    flowDesignerPage.Header.DesignerRangeSlider.AssertSliderValue(1.0);

                    // Designer Show/Hide Grid Test
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.Canvas.IsGridLinesShown, "Fail: Grid lines should not be shown by default");
                    // Show Grid and Hide Grid are separate sub actions, and IsGridLinesShown is
                    // read after each one. Grid lines start hidden.
                    flowDesignerPage.Header.ClickOnSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.ShowGrid);
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsGridLinesShown, "Fail: Grid lines should be shown after selecting 'Show Grid' sub action");
                    flowDesignerPage.Header.ClickOnSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.HideGrid);
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.Canvas.IsGridLinesShown, "Fail: Grid lines should be shown after selecting 'Hide Grid' sub action");

                    // Designer Allow Rotation Test
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.Canvas.IsRotationAllowed, "Fail: Step rotation should not allowed by default");
                    // Rotation starts disallowed and is switched on through the View menu before
                    // the step can be rotated.
                    flowDesignerPage.Header.ClickOnSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.AllowRotation);
                    FrameworkUnitTestAssertion.Assert(flowDesignerPage.Canvas.IsRotationAllowed, "Fail: Step rotation should be allowed after selecting 'Allow Rotation' sub action");
                    string createBike1StepId = "a9e83e29-5245-4365-bdad-63caeb25c11d";
                    flowDesignerPage.Canvas.SelectStep(createBike1StepId);
                    // The selected step starts at angle 0.
                    flowDesignerPage.Canvas.AssertNodeRotateAngle(createBike1StepId, 0);
                    flowDesignerPage.Canvas.RotateStep(createBike1StepId, 10);
                    // RotateStep is passed 10, while the angle expected afterwards is 4.4. These
                    // two numbers are tied to how those helpers measure rotation, so they must be
                    // changed together.
                    flowDesignerPage.Canvas.AssertNodeRotateAngle(createBike1StepId, 4.4);
                    // Rotation is switched back off, and IsRotationAllowed is expected to read
                    // false again.
                    flowDesignerPage.Header.ClickOnSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.DisallowRotation);
                    FrameworkUnitTestAssertion.Assert(!flowDesignerPage.Canvas.IsRotationAllowed, "Fail: Step rotation should not be allowed after selecting 'Disallow Rotation' sub action");

                    // designer Step Moving (down, up, right, left) with arrow keys test
                    Point initialLocation = flowDesignerPage.Canvas.GetStepLocation(createBike1StepId);
                    // Each arrow-key move is 20 pixels. From a start of (x, y), Down gives (x,
                    // y+20) and Right gives (x+20, y+20). Left and Up then return the step to (x,
                    // y), which is the final check.
                    int moveAmountInPixel = 20;
                    // ArrowDown is expected to raise Y, so screen coordinates grow downward.
                    flowDesignerPage.Canvas.MoveStepByKeys(createBike1StepId, NavigationKeys.ArrowDown, moveAmountInPixel);
                    flowDesignerPage.Canvas.AssertStepLocation(createBike1StepId, new Point(initialLocation.X, initialLocation.Y + moveAmountInPixel));
                    flowDesignerPage.Canvas.MoveStepByKeys(createBike1StepId, NavigationKeys.ArrowRignt, moveAmountInPixel);
                    flowDesignerPage.Canvas.AssertStepLocation(createBike1StepId, new Point(initialLocation.X + moveAmountInPixel, initialLocation.Y + moveAmountInPixel));
                    // No location is checked between the Left and Up moves. Only the return to the
                    // starting point is asserted.
                    flowDesignerPage.Canvas.MoveStepByKeys(createBike1StepId, NavigationKeys.ArrowLeft, moveAmountInPixel);
                    flowDesignerPage.Canvas.MoveStepByKeys(createBike1StepId, NavigationKeys.ArrowUp, moveAmountInPixel);
                    flowDesignerPage.Canvas.AssertStepLocation(createBike1StepId, initialLocation);

                    // The rotation and moves leave unsaved changes, so closing must bring up the
                    // Save Flow dialog. That dialog is then closed rather than saved.
                    flowDesignerPage.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog saveDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                    FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(), "Fail: Save dialog expected to be shown, As changes were made");
                    saveDialog.Close();
                });
        }

        /// <summary>
        /// Runs cut, paste, copy and delete on the shared flow and tracks how the step before
        /// fetchAllBikeByFolder changes. It is "Create Bike 1" at the start, "Add or Remove Rule"
        /// once createBikeOne is removed, and "Create Bike 1" again after the undos.
        /// </summary>
        [Test]
        public void FlowStepActionLayerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, "8a5d228d-f34c-11ea-9566-1c1b0d5450bd");

                // createBikeOne is expected to be the step directly before fetchAllBikeByFolder.
                // Removing it is what changes the previous step asserted below.
                string createBikeOne = "a9e83e29-5245-4365-bdad-63caeb25c11d";
                string fetchAllBikeByFolder = "66388bf1-8e7e-491e-be3d-a4c0f970cae6";
                flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Initial step count is not matching");

                //  PASTE -CUT operation test, select a step, perform cut, ensure step is removed with its connection
                //  after paste ensure it has been pasted correctly 
                flowDesignerPage.Canvas.AssertPreviousStepsOfStep(fetchAllBikeByFolder, "Create Bike 1");
                flowDesignerPage.Canvas.SelectStep(createBikeOne);
                flowDesignerPage.RightSideBar.WaitForLoading();
                // Cut removes the selected step, taking the count from 8 to 7. The removed step's
                // incoming link is expected to connect to fetchAllBikeByFolder afterwards.
                flowDesignerPage.Header.Cut();
                flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(7, "Step count is not matching after CUT operation on selected step");
                flowDesignerPage.Canvas.AssertPreviousStepsOfStep(fetchAllBikeByFolder, "Add or Remove Rule");

                // Paste adds the cut step back, taking the count to 8. The pasted step becomes the
                // selection, and its name is expected to be "Create SuperBikes".
                flowDesignerPage.Header.Paste();
                flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Step count is not matching after PASTE operation of step");
                flowDesignerPage.RightSideBar.WaitForLoading();
                // verify later added step is selected
                flowDesignerPage.RightSideBar.Properties.Expand("Step Information");
                StringEditor nameEditor = flowDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Create SuperBikes"), "Fail: After Pasting step to canvas, Its name is expected to be displayed on properties panel");

                // Undo returns the header, so calls can be chained. Two undos roll back the paste
                // and the cut, leaving 8 steps and the original link before fetchAllBikeByFolder.
                flowDesignerPage.Header.Undo().Undo();
                flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Step count is not matching after UNDO all changes");
                flowDesignerPage.Canvas.AssertPreviousStepsOfStep(fetchAllBikeByFolder, "Create Bike 1");

                // Copy-paste test
                flowDesignerPage.Canvas.SelectStep(createBikeOne);
                // Copy leaves the original in place, so the paste takes the count from 8 to 9. Two
                // Undo calls then bring it back to 8.
                flowDesignerPage.Header.Copy();
                flowDesignerPage.Header.Paste();
                flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(9, "Step count is not matching after COPY-PASTE of one step");
                flowDesignerPage.Header.Undo().Undo();
                flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(8, "Step count is not matching after UNDO of copy-paste operation");

                // Delete step from designer toolbar test
                flowDesignerPage.Canvas.SelectStep(fetchAllBikeByFolder);
                flowDesignerPage.RightSideBar.WaitForLoading();
                // Before deleting, the test checks again that the link from "Create Bike 1" was
                // restored by the earlier undos.
                flowDesignerPage.Canvas.AssertPreviousStepsOfStep(fetchAllBikeByFolder, "Create Bike 1");
                flowDesignerPage.Canvas.SelectStep(createBikeOne);
                // Deleting from the step action layer relinks the neighbouring steps the same way
                // Cut did: 7 steps remain, and "Add or Remove Rule" becomes the previous step.
                flowDesignerPage.Canvas.StepActionLayer.SelectActionOnStep("Delete");
                flowDesignerPage.Canvas.AssertTotalStepsOnCanvas(7, "Step count is not matching after DELETE operation one of step");
                flowDesignerPage.Canvas.AssertPreviousStepsOfStep(fetchAllBikeByFolder, "Add or Remove Rule");
            });
        }
    }
}
