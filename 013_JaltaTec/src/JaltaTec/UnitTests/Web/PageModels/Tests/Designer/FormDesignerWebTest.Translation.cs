/*
 * Selenium-driven NUnit tests that exercise the form designer in a browser, each running its body
 * through WebTestRunner.RunTest, which supplies the web driver. One test creates a form of each of
 * five kinds and checks its default root container. Another drops controls, turns on their
 * 'Translate Text' property, saves, reads the stored form back to learn the new component ids, and
 * checks translated and untranslated text in the designer and in the preview. The rest check
 * toolbox search results and the 'Show Control Edges' toggle. Tests that change data undo it in a
 * finally block: created forms are deleted through the ORM, or the edited form is reverted to its
 * checkpoint, so a failed assertion still leaves the data as it was.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using Serilog;
using Serilog.Core;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    #region FormDesignerWebTest

    public partial class FormDesignerWebTest : BaseUnitTest
    {
        #region TestRootContainerOnDifferentForms

        /// <summary>
        /// Creates one form of each of five kinds and checks that each gets a GridLayout root
        /// container. Every name gets a fresh GUID suffix so each run creates new forms instead of
        /// meeting forms left by an earlier run.
        /// </summary>
        [Test]
        public void TestRootContainerOnDifferentForms()
        {
            WebTestRunner.RunTest(driver =>
            {
             // Declared outside the try block so the finally block can see every id created before
             // a failure; if the third call throws, the first two forms are still deleted.
             IList<string> dummyFormsId = new List<string>();
             HomePage homePage = new HomePage(driver, FORM_DESIGNER_FOLDER_ID, "List");
             homePage.WaitForPortalSpinner();
             try
             {
                 // Each returned id is added right after its call instead of at the end, so a
                 // failure in any later call cannot lose the ids already created.
                 string dummyFormId = AssertDefaultContainerOnForm(homePage, driver, "Normal Form", "Form", $"DummyNF_{Guid.NewGuid()}", "GridLayout");
                 dummyFormsId.Add(dummyFormId);
                 dummyFormId = AssertDefaultContainerOnForm(homePage, driver, "Data Repeater", "Repeater Control", $"DummyDRForm_{Guid.NewGuid()}", "GridLayout");
                 dummyFormsId.Add(dummyFormId);
                 dummyFormId = AssertDefaultContainerOnForm(homePage, driver, "User Control", "User Defined Control", $"DummyUCForm_{Guid.NewGuid()}", "GridLayout");
                 dummyFormsId.Add(dummyFormId);
                 dummyFormId = AssertDefaultContainerOnForm(homePage, driver, "Form Background", "Form Background", $"DummyFB_{Guid.NewGuid()}", "GridLayout");
                 dummyFormsId.Add(dummyFormId);
                 dummyFormId = AssertDefaultContainerOnForm(homePage, driver, "End Form", "End Form", $"DummyEF_{Guid.NewGuid()}", "GridLayout");
                 dummyFormsId.Add(dummyFormId);
             }
             finally
             {
                 // delete the dummy forms
                 if (dummyFormsId.Count > 0)
                 {
                     // Cleanup deletes the registrations directly through the ORM rather than
                     // through the portal UI, so it does not depend on the browser still being in
                     // a usable state.
                     foreach (var dummyFormId in dummyFormsId)
                     {
                         new ORM<ElementRegistration>().Delete(dummyFormId);
                     }
                 }
             }
            });
        }
        #endregion

        #region Translation

        /// <summary>
        /// Logs in with a dedicated translation account, so every expected non-English string below
        /// is the text that account is meant to see. The test drops a label, a button and a
        /// multiple file upload area and turns on 'Translate Text' for each. It then saves and
        /// checks that translation follows the property as it is switched off and on again, both in
        /// the designer and in the preview dialog.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This form id is repeated in the configuration storage read below; both places
                // must name the same form or the component ids read back will not match the
                // designer.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf", "formId", "TRANSLATION ACCOUNT", "<translation-account-password>");
                formDesigner.WaitForPortalSpinner();
                // Confirms the expected form opened before anything is changed, so a wrong form is
                // never edited and then reverted.
                formDesigner.Header.AssertEntityName("FormForControlTemplateTesting", "Fail: Correct form designer is not loaded.");
                try
                {
                    #region Dragging Controls

                    // Dragging the controls on the form.
                    SilverGrid grid = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    // The grid resolves a cell to a screen point, which is then used as the drop
                    // target; later drops use other cells so the controls do not land on top of
                    // each other.
                    Point cellCoordinates = grid.GetCellCoordinates(1, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Label", grid, cellCoordinates);
                    // Setting the 'Translate Text' property of the 'Label' control as 'true'
                    BoolEditor boolEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Translate Text");
                    // The property grid is read right after the drop without selecting anything,
                    // so the editor found is the one for the control just placed.
                    boolEditor.Value = true;
                    // Waiting for the spinner lets the property change finish before the next drag
                    // starts; without it the next drop can race the pending update.
                    formDesigner.WaitUntilSpinnerGone();
                    // Dragging the 'Button' control.
                    cellCoordinates = grid.GetCellCoordinates(5, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Button", grid, cellCoordinates);
                    // Setting the 'Translate Text' property of the 'Button' control as 'true'
                    formDesigner.RightSideBar.Properties.Expand(new[] { "View" }, false);
                    // The 'View' category is expanded and the panel allowed to finish loading
                    // before the editor lookup, because 'Translate Text' is looked up by its label
                    // and must be present in the grid.
                    formDesigner.RightSideBar.WaitForLoading();
                    boolEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Translate Text");
                    boolEditor.Value = true;
                    formDesigner.WaitUntilSpinnerGone();
                    // Dragging the 'Multi file upload' control and setting the 'Translate Text' property as 'true'.
                    cellCoordinates = grid.GetCellCoordinates(3, 1);
                    // resetScroll is passed only for this third drop; the other two drops use the
                    // default.
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Multiple File Upload Area", grid, cellCoordinates, resetScroll: true);
                    formDesigner.RightSideBar.Properties.Expand(new[] { "View" }, false);
                    formDesigner.RightSideBar.WaitForLoading();
                    boolEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Translate Text");
                    boolEditor.Value = true;
                    formDesigner.WaitUntilSpinnerGone();

                    #endregion Dragging Controls

                    #region Saving the Form

                    // Saving is a two-step flow: the header Save opens the 'Save Form'
                    // registration dialog, and that dialog's Save confirms it.
                    formDesigner.Header.Save();

                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    // Both waits must finish before the stored form is read below, or the stored
                    // data would not yet contain the dropped controls.
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();

                    #endregion Saving the Form

                    // 1. Fetching the 'Form' object from the DB
                    // 2. Fetching all the controls on the form.
                    // 3. Fetching the 'Control Id' of the dragged controls.
                    byte[] formByteArry = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "ab263526-1c04-11ea-97e3-902b34399dbf");
                    // The saved bytes are fetched through the configuration storage service under
                    // the current user context and parsed into a form surface, which is the only
                    // source of the new controls' component ids.
                    FormSurface form = FormSurfaceHelpers.ReadSurface(formByteArry, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);
                    string[] allComponents = FormSurfaceHelpers.GetAllControls(form);
                    // Only the direct children of the root container are searched; FirstOrDefault
                    // takes the first child whose component name matches exactly, and the id is
                    // null when none matches.
                    string labelId = form.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Label")?.ComponentId;
                    // The lookup uses the stored component name, which is matched exactly and is
                    // not the toolbox label used for the drop.
                    string multiFileUploadId = form.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Multi File Upload Area")?.ComponentId;
                    string buttonId = form.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Button")?.ComponentId;
                    // Fetching the 'Multi File Upload' using its control Id to validate that the strings on the control are getting translated.
                    SilverMultiFileUploadArea silverMultiFileUploadArea = formDesigner.GetComponentByID<SilverMultiFileUploadArea>(multiFileUploadId);
                    // Both texts of the upload area, its choose-file label and its drag area text,
                    // are checked against the translation account's strings while still in the
                    // designer.
                    FrameworkUnitTestAssertion.Assert(silverMultiFileUploadArea.IsLabelTextMatch("Vyberite fayl (y)"), "Fail: Choose file label of 'Multiple File Upload Area' control is not getting translated.");
                    string uploadAreaText = silverMultiFileUploadArea.FileUploadArea.UploadAreaText;
                    FrameworkUnitTestAssertion.Assert(uploadAreaText == "Peretashchite fayl (y) syuda", "Fail: Drag area text of 'Multiple File Upload Area' control is not getting translated.");
                    // Fetching the 'Silver Label' using its control Id to validate that the text on the control is getting translated.
                    SilverLabel silverLabel = formDesigner.GetComponentByID<SilverLabel>(labelId);
                    // Before any edit, the label is expected to show the text 'Label'.
                    silverLabel.AssertUntilTextMatch("Label", "Fail: Not getting correct text on the label control.");
                    // The Explorer tree is used to reselect the label, because the property grid
                    // currently belongs to the last control dropped.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Label"), "Fail: 'Label' node is not present under 'Explorer'.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Label");
                    formDesigner.RightSideBar.WaitForLoading();
                    // Editing the label's test
                    StringEditor stringEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Label Text");
                    // Clearing first makes the new value replace the current text instead of being
                    // added to it.
                    stringEditor.Clear();
                    stringEditor.Text = "Name is Required";
                    formDesigner.WaitUntilSpinnerGone();
                    // Validating translation after editing the label's text.
                    silverLabel = formDesigner.GetComponentByID<SilverLabel>(labelId);
                    // The component is looked up again by id after each change instead of reusing
                    // the earlier object.
                    silverLabel.AssertUntilTextMatch("Imya obyazatel'no", "Fail: Label control's text does not gets translated.");
                    // Setting the 'Translate Text' property of the 'Label' control as 'false' to validate the translation
                    boolEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Translate Text");
                    // The same bool editor is reused while the label stays selected. Turning it
                    // off should bring back the text as typed, and turning it back on below should
                    // restore the translation, so both directions of the toggle are covered.
                    boolEditor.Value = false;
                    formDesigner.WaitUntilSpinnerGone();
                    // Validating translation after setting the 'Translate Text' property to 'false'
                    silverLabel = formDesigner.GetComponentByID<SilverLabel>(labelId);
                    silverLabel.AssertUntilTextMatch("Name is Required", "Fail: Label control's text gets translated even when its 'Translate Text' property is set to false.");
                    boolEditor.Value = true;
                    formDesigner.WaitUntilSpinnerGone();
                    silverLabel = formDesigner.GetComponentByID<SilverLabel>(labelId);
                    silverLabel.AssertUntilTextMatch("Imya obyazatel'no", "Fail: Label control's text does not gets translated even  when its 'Translate Text' property is set to true.");
                    // Fetching the 'Silver Button' using its control Id to validate that the text on the control is getting translated.
                    SilverButton silverButton = formDesigner.GetComponentByID<SilverButton>(buttonId);
                    // The button's default text is expected in its translated form before any
                    // edit.
                    silverButton.AssertUntilTextMatch("knopka", "Fail: Button control's text does not gets translated.");
                    // The Explorer panel is still open from the label step, so the button node can
                    // be clicked without toggling it again.
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button"), "Fail: 'Button' node is not present under 'Explorer'.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Button");
                    formDesigner.RightSideBar.WaitForLoading();
                    // Editing the button's test
                    stringEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text");
                    stringEditor.Clear();
                    stringEditor.Text = "Email Address";
                    formDesigner.WaitUntilSpinnerGone();
                    // Validating translation after editing the button's text.
                    silverButton = formDesigner.GetComponentByID<SilverButton>(buttonId);
                    silverButton.AssertUntilTextMatch("Adres elektronnoy pochty", "Fail: Button control's text does not gets translated.");
                    // Setting the 'Translate Text' property of the 'Button' control as 'false' to validate the translation
                    formDesigner.RightSideBar.Properties.Expand(new[] { "View" }, false);
                    // 'View' is expanded again before the lookup, as after the drop, so the
                    // button's 'Translate Text' editor is found in the grid.
                    boolEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Translate Text");
                    boolEditor.Value = false;
                    formDesigner.WaitUntilSpinnerGone();
                    // Validating translation after setting the 'Translate Text' property to 'false'
                    silverButton = formDesigner.GetComponentByID<SilverButton>(buttonId);
                    silverButton.AssertUntilTextMatch("Email Address", "Fail: Button control's text gets translated even when its 'Translate Text' property is set to false.");
                    // The button is left with translation on, so the preview below expects the
                    // translated button text.
                    boolEditor.Value = true;
                    formDesigner.WaitUntilSpinnerGone();
                    silverButton = formDesigner.GetComponentByID<SilverButton>(buttonId);
                    silverButton.AssertUntilTextMatch("Adres elektronnoy pochty", "Fail: Button control's text does not gets translated even when its 'Translate Text' property is set to true.");

                    //Opening the 'Preview Dialog'.
                    formDesigner.Header.Preview();
                    // The preview renders the same component ids as the designer, so the ids read
                    // from storage locate the controls inside the dialog too.
                    PreviewDialog previewDialog = new PreviewDialog(formDesigner, "Preview");
                    // Fetching the controls from the 'Preview Dialog' using their control Id.
                    silverLabel = previewDialog.GetComponentByID<SilverLabel>(labelId);
                    silverButton = previewDialog.GetComponentByID<SilverButton>(buttonId);
                    silverMultiFileUploadArea = previewDialog.GetComponentByID<SilverMultiFileUploadArea>(multiFileUploadId);
                    // Every translated text checked in the designer is checked again in the
                    // preview, which confirms the saved settings carry over outside the designer.
                    FrameworkUnitTestAssertion.Assert(silverMultiFileUploadArea.IsLabelTextMatch("Vyberite fayl (y)"), "Fail: Choose file label of 'Multiple File Upload Area' control is not getting translated on the preview dialog.");
                    uploadAreaText = silverMultiFileUploadArea.FileUploadArea.UploadAreaText;
                    FrameworkUnitTestAssertion.Assert(uploadAreaText == "Peretashchite fayl (y) syuda", "Fail: Drag area text of 'Multiple File Upload Area' control is not getting translated on the preview dialog.");
                    silverLabel.AssertUntilTextMatch("Imya obyazatel'no", "Fail: Label control's text does not gets translated even  when its 'Translate Text' property is set to true on the preview dialog.");
                    silverButton.AssertUntilTextMatch("Adres elektronnoy pochty", "Fail: Button control's text does not gets translated even  when its 'Translate Text' property is set to true on the preview dialog.");
                }
                finally
                {
                    // The form is reverted in a finally block so it returns to its checkpoint even
                    // when an assertion fails; the toolbox search test below opens the same form
                    // and expects the same entity name.
                    formDesigner.RevertToCheckPoint();
                }
            });
        }
        #endregion

        #region ToolBoxSearch

        /// <summary>
        /// DEC-23810: Searching for a control in the Form Designer's 'Toolbox' is not working as expected.
        /// </summary>
        [Test]
        public void ToolBoxSearchTest()
        {
            // Checks toolbox search with five queries: a multi-word name returns a fixed set of
            // controls; 'Open URL' and 'open url' must return the same three controls; 'NumberBox'
            // without the space returns none; and 'Number Box' returns exactly one. The form is
            // never changed, so no cleanup is needed.
            WebTestRunner.RunTest(driver =>
            {
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf", "formId", "admin@portal.example", "<admin-password>");
                formDesigner.WaitForPortalSpinner();
                formDesigner.Header.AssertEntityName("FormForControlTemplateTesting", "Fail: Correct form designer is not loaded.");
                // Setting the text alone is not enough; the search runs only after Submit, and
                // each query replaces the previous one.
                formDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Text Box";
                formDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                // Waiting for the tree to reload after each submit keeps the assertion from
                // reading the results of the previous query.
                formDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                var controls = new[] { "Text Box", "Password Text Box", "Text Box Multi Line", "Rich Text Box", "Masked Text Box" };
                formDesigner.LeftSideBar.ToolBox.NodeTree.AssertRootNodes(controls, "Fail: Not getting expected controls under the tool box after searching for 'Text Box'.");

                formDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Open URL";
                formDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                formDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                controls = new[] { "Open URL Button", "Open URL Link", "Open URL Image Button" };
                formDesigner.LeftSideBar.ToolBox.NodeTree.AssertRootNodes(controls, "Fail: Not getting expected controls under the tool box after searching for 'Open URL'.");

                formDesigner.LeftSideBar.ToolBox.SearchBox.Text = "open url";
                formDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                formDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                controls = new[] { "Open URL Button", "Open URL Link", "Open URL Image Button" };
                formDesigner.LeftSideBar.ToolBox.NodeTree.AssertRootNodes(controls, "Fail: Not getting expected controls under the tool box after searching for 'open url'.");

                formDesigner.LeftSideBar.ToolBox.SearchBox.Text = "NumberBox";
                formDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                formDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                // Only a count is checked here: a query matching no control must leave the toolbox
                // with zero root nodes.
                formDesigner.LeftSideBar.ToolBox.NodeTree.AssertRootNodesCount(0, "Fail: Not getting expected controls count under the tool box after searching for 'NumberBox'.");

                formDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Number Box";
                formDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                formDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                controls = new[] { "Number Box" };
                formDesigner.LeftSideBar.ToolBox.NodeTree.AssertRootNodes(controls, "Fail: Not getting expected controls under the tool box after searching for 'Number Box'.");
            });
        }

        #endregion ToolBoxSearch

        #region ShowControlEdges

        /// <summary>
        /// DEC-23621: 
        /// a. The Sub action doesn't persist on the form if we close and redop the form.
        /// b. Unable to disable the 'Show Control Edges' sub action on the form designer.
        /// c. No visual alteration of controls when selecting 'Show Control Edges' submenu.
        /// DEC-21043: Create Automated Test for DEC-19556
        /// </summary>
        [Test]
        public void ShowControlEdgesTest()
        {
            // Uses its own folder and form, and fetches five controls of different kinds by their
            // fixed component ids. It checks their appearance with the sub action in its default
            // state, then after turning it on, then after turning it off. It then turns it on
            // again and closes the designer.
            WebTestRunner.RunTest(driver =>
            {
                FormDesigner formDesigner = new FormDesigner(driver, "a60f0c65-71c9-11eb-9b74-0c9d9266b5e4", "d0349fbc-71c4-11eb-985f-00155d0af403", "formId", "admin@portal.example", "<admin-password>");
                formDesigner.WaitForPortalSpinner();
                SilverTextBox textBox = formDesigner.GetComponentByID<SilverTextBox>("0c166abf-2ac8-4283-a140-9f81b9ecb532");
                SilverNumberBox numberBox = formDesigner.GetComponentByID<SilverNumberBox>("d451325d-15f0-48f8-8534-0c75cd91dfa2");
                SilverCheckBox checkBox = formDesigner.GetComponentByID<SilverCheckBox>("33f5ee58-b929-4fc9-bdd6-57b8a9210d18");
                SilverDateTimePicker dateTimePicker = formDesigner.GetComponentByID<SilverDateTimePicker>("bab0e469-3054-4c68-b6dd-f42deb642873");
                SilverButton commandButton = formDesigner.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                // The sub action must be present before it can be toggled, so its absence fails
                // the test before any toggle is attempted.
                FrameworkUnitTestAssertion.Assert(formDesigner.Header.HasShowControlEdgesSubAction(), "Fail: 'Show Control Edges' sub action is not present by default.");
                // Visual alteration of controls when 'Show Control Edges' submenu is not selected.
                AssertControlEdges(textBox, numberBox, checkBox, dateTimePicker, commandButton);
                // Visual alteration of controls when 'Show Control Edges' submenu is selected first time.
                formDesigner.Header.ShowControlEdges(true);
                // The extra true argument expects the edges to show; the calls without it check
                // the state with edges not shown, both by default and after turning the option
                // off.
                AssertControlEdges(textBox, numberBox, checkBox, dateTimePicker, commandButton, true);
                // Visual alteration of controls when 'Show Control Edges' submenu is deselected.
                formDesigner.Header.ShowControlEdges(false);
                AssertControlEdges(textBox, numberBox, checkBox, dateTimePicker, commandButton);
                // Selecting 'Show Control Edges' submenu again.
                formDesigner.Header.ShowControlEdges(true);
                // Close the form.
                formDesigner.Header.ClickOnCloseIcon();
                // The close icon alone proves nothing, so the test also asserts that the designer
                // actually closed.
                FrameworkUnitTestAssertion.Assert(formDesigner.IsDesignerGetsClosed(), "Fail: FOrm designer does not get closed after clicking on close.");
            });
        }

        #endregion ShowControlEdges
    }

    #endregion FormDesignerWebTest
}
