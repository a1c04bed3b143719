/*
 * Two browser-driven NUnit tests of the form designer, each run by WebTestRunner with a
 * RemoteWebDriver and each undoing its changes in a finally block that reverts to the
 * "UnitTestCheckPoint" checkpoint. The first starts in a flow designer whose flow already takes
 * Bikes as input. It opens the form from the Show Form step and drags a Bikes field from the Data
 * explorer onto a grid, then saves and checks that the form now has Bikes as input. The second
 * selects a style sheet on a form and gives a dropped Label a CSS class, then reads the saved form
 * back from configuration storage. It renames the CSS document through the UI and checks that the
 * form still references the sheet and keeps the class.
 */
using System;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NUnit.Framework;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Actions.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that dragging flow data onto a form with no inputs works, and that saving adds
        /// that data to the form's inputs. Control moves flow designer, data designer, flow
        /// designer, form designer, save dialog, flow designer, form designer, so each page object
        /// is created only after its page is shown.
        /// </summary>
        [Test]
        public void AddDataFromDataExplorer()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the flow with this document id in the form designer test folder; the
                // header check below confirms it is FlowWithObjectTypeInput.
                FlowDesignerPage flowPage = new FlowDesignerPage(driver, FORM_DESIGNER_FOLDER_ID, "9fccf2e2-e6a2-11ea-9b03-0c9d9266b5e4");
                flowPage.WaitForPortalSpinner();
                // The try/finally makes the checkpoint revert run even when an assertion throws
                // partway through.
                try
                {
                    flowPage.Header.AssertEntityName("FlowWithObjectTypeInput", "Fail: Not getting correct flow name.");

                    // The properties panel must be toggled open and finish loading before an
                    // editor can be looked up by its label.
                    flowPage.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    flowPage.RightSideBar.WaitForLoading();
                    DataDefinitionsPropertyEditor dataDefinitionsPropertyEditor = flowPage.RightSideBar.Properties.GetEditorByDataLabel<DataDefinitionsPropertyEditor>("Flow Input Data");
                    // Precondition for the rest of the test: the flow's input data is exactly
                    // Bikes.
                    dataDefinitionsPropertyEditor.AssertAddedData(new [] { "Bikes (Bikes)"});

                    dataDefinitionsPropertyEditor.ShowEditor();

                    // This page object wraps the data designer opened by ShowEditor, so it must be
                    // built after that call.
                    DataDesignerPage dataDesignerPage = new DataDesignerPage(driver);

                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.MatchSelectedMappingPathValue(0, MappingType.Ignore, "ignore"), "Fail: Not getting correct input mapping path value on data definition dialog.");

                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.IsEditInputMappingButtonDisplyed("Bikes"), "Fail: Edit input button is not displayed for the Bikes input on the data definition dialog.");

                    dataDesignerPage.CloseDesigner(false);
                    flowPage.WaitUntilSpinnerGone();

                    flowPage.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                    flowPage.LeftSideBar.StepExplorer.NodeTree.Click("Show Form");
                    flowPage.RightSideBar.WaitForLoading();

                    // Baseline: with no form inputs there is no [Inputs] category. The same path
                    // is expected to appear after the save further down.
                    FrameworkUnitTestAssertion.Assert(!flowPage.RightSideBar.Properties.HasEditorByPath("[Inputs]"), "Fail: 'Inputs' category is displayed on the flow designer even when form does not has any input.");

                    flowPage.RightSideBar.Properties.ClickOnAction("Edit FormForControlTemplateTesting");
                    flowPage.WaitUntilSpinnerGone();

                    FormDesigner formDesigner = new FormDesigner(driver, 1);

                    formDesigner.Header.AssertEntityName("FormForControlTemplateTesting", "Fail: Correct form designer is not loaded.");

                    // The input prompt is shown but lists nothing, because the form has no inputs
                    // yet.
                    formDesigner.CheckInputPromptIsVisible()
                                .CheckPromptDoesNotShowInputs();

                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Data);

                    // Bikes is listed under Data even though the form has no inputs, so it comes
                    // from the flow's data.
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Data.NodeTree.IsNodeVisible("Bikes", true, 5, false), "Fail: 'Bikes' node is not present under 'Data' explorer when the flow has 'Bikes' as a input.");
                    formDesigner.LeftSideBar.Data.NodeTree.Expand("Bikes");
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Data.NodeTree.IsNodeVisible("BikeModel", true, 5, false), "Fail: 'BikeModel' node is not present under 'Data' explorer after expanding 'Bikes' root node.");

                    //Verify drag and drop
                    SilverGrid grid = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    // Drop target is cell (3, 1) of the grid with this component id; the CSS test
                    // uses the same grid and cell.
                    System.Drawing.Point point = grid.GetCellCoordinates(3, 1);
                    formDesigner.LeftSideBar.Data.DragAndDrop("BikeModel", grid, point, false);
                    FrameworkUnitTestAssertion.Assert(formDesigner.QuickAddPanel.IsLoaded(), "Fail: Quick add panel is not loaded after dragging and dropping BikeModel field on the grid.");

                    //Verify quick add panel of form designer
                    formDesigner.QuickAddPanel.DoEnter();
                    // The quick add panel's default adds a control bound to the dragged field. The
                    // assertions below expect the data name Bikes.BikeModel on a text box.
                    formDesigner.RightSideBar.WaitForLoading();
                    FormDataPickerEditor dataNamePropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
                    var textEditorValue = dataNamePropertyEditor.Text;
                    FrameworkUnitTestAssertion.Assert(textEditorValue == "Bikes.BikeModel", "Fail: Not getting correct data name for BikeModel field as Text box");
                    // Pick From Data is expected to be absent while the form has no inputs; the
                    // end of the test expects it present once Bikes is an input.
                    FrameworkUnitTestAssertion.Assert(dataNamePropertyEditor.HasPickFromData == false, "Fail: 'Pick From Data' is displayed for BikeModel field as Text box after dragging and dropping it on the grid when form does not has any input");

                    // Adding the field alone does not change the prompt; the inputs are added only
                    // when the form is saved.
                    formDesigner.CheckInputPromptIsVisible()
                                .CheckPromptDoesNotShowInputs();

                    formDesigner.Header.ClickOnCloseIcon();

                    ElementRegistrationDialog registrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    // Compared with == against the dialog notes, so any change in wording, spacing
                    // or bracket format fails the test.
                    String expectedWarningMessage = "We will add the following data from Flow Data to Form Input Data:[Bikes]";
                    String actualWarningMessage = registrationDialog.Notes;
                    FrameworkUnitTestAssertion.Assert(actualWarningMessage == expectedWarningMessage, "Fail: Not getting correct warning on 'Save Form' dialog after dragging and dropping BikeModel field on the grid and form does not has any input, expected warning as '" + expectedWarningMessage + "' but getting '" + actualWarningMessage + "'.");

                    registrationDialog.Save();
                    // Saving returns to the flow, so the wait is on the flow page's spinner.
                    flowPage.WaitUntilSpinnerGone();

                    // flowPage is reassigned to the reloaded flow designer. The finally block uses
                    // whatever flowPage holds when it runs.
                    flowPage = new FlowDesignerPage(driver, "FlowWithObjectTypeInput", 0);
                    flowPage.RightSideBar.WaitForLoading();
                    // Counterpart of the earlier negative check: after the save the form step
                    // shows an [Inputs] category containing Bikes.
                    FrameworkUnitTestAssertion.Assert(flowPage.RightSideBar.Properties.HasEditorByPathWithWait("[Inputs]", 5), "Fail: Input is not added for the form on the flow designer after adding BikeModel field on the form.");
                    FrameworkUnitTestAssertion.Assert(flowPage.RightSideBar.Properties.HasEditorByDataLabelWithWait("Bikes", 5, true), "Fail: 'Bikes' is not added as input for the form on the flow designer after adding BikeModel field on the form.");

                    flowPage.RightSideBar.Properties.ClickOnAction("Edit FormForControlTemplateTesting");
                    flowPage.WaitUntilSpinnerGone();

                    formDesigner = new FormDesigner(driver, 0);

                    formDesigner.Header.AssertEntityName("FormForControlTemplateTesting", "Fail: Correct form designer is not loaded.");

                    // The prompt now lists Bikes, the input added by the save.
                    formDesigner.CheckInputPromptIsVisible()
                                .CheckPromptShowsInputs("Bikes");

                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);

                    // Explorer nodes are labelled with the data name followed by the control type
                    // in brackets.
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible($"Bikes.BikeModel [TextBox]", true, 5, false), "Fail: 'Bikes.BikeModel [TextBox]' node is not present under 'Explorer' when the form has BikeModel field as text box on the grid.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click($"Bikes.BikeModel [TextBox]");
                    formDesigner.RightSideBar.WaitForLoading();
                    dataNamePropertyEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
                    // Pick From Data now shows for the same text box, because the form has an
                    // input.
                    FrameworkUnitTestAssertion.Assert(dataNamePropertyEditor.HasPickFromData == true, "Fail: 'Pick From Data' is not displayed for BikeModel field as Text box when form has input");
                }
                finally
                {
                    // Restores the state saved under this checkpoint so later tests see the
                    // original flow and form.
                    flowPage.RevertToCheckPoint("UnitTestCheckPoint");
                }
            });
        }

        /// <summary>
        /// Checks that renaming a CSS document does not break a form using it. After the rename,
        /// the form's Style Sheets list shows the new name still selected, and the label keeps its
        /// CSS class. The test checks this at three points: after the first save, after the rename,
        /// and after reopening the designer.
        /// </summary>
        [Test]
        public void RenameAppliedCSSDocumentTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                FormSurface readSurface = null;
                // Captured before the UI steps; the direct service calls in both the try and the
                // finally use this context.
                AbstractUserContext currentUserContext = UserContextHolder.GetCurrent();

                // The same form id is used below to load the saved configuration from storage.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf");
                formDesigner.WaitForPortalSpinner();
                try
                {
                    String cssDocumentName = "ForTesting.css";
                    formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    formDesigner.RightSideBar.WaitForLoading();
                    CheckListEditor css = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<CheckListEditor>("Style Sheets");
                    String[] selectedItems = { cssDocumentName };
                    // The item is toggled, so this expects the sheet to start unselected; the next
                    // assertion confirms it ends up selected.
                    css.ToggleSelectionOfItem(selectedItems);
                    css.AssertSelectedItems(selectedItems);

                    SilverGrid grid = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    System.Drawing.Point point = grid.GetCellCoordinates(3, 1);
                    // A Label is dragged from the toolbox onto the same grid cell that the data
                    // explorer test uses.
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Label", grid, point, false);

                    //Verify css class editor
                    formDesigner.RightSideBar.WaitForLoading();
                    // Css Class sits under the View category, which must be expanded before the
                    // editor can be found.
                    formDesigner.RightSideBar.Properties.Expand(new[] { "View" });
                    ComboEditor cssClass = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");
                    cssClass.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(cssClass.IsListOpen(2), "Fail: After clicking on its arrow icon list is not displayed.");
                    String selectedCSSClass = "BasicStyle";
                    String[] cssClasses = { selectedCSSClass };
                    // The class list must contain exactly one entry, BasicStyle.
                    cssClass.AssertListItemsCount(cssClasses.Length, "Fail: Not getting expect count of items under 'CSS Class' list.");
                    cssClass.SelectItem(selectedCSSClass);
                    // SelectedCSSClass (upper case) holds the editor's current text;
                    // selectedCSSClass (lower case) is the expected value.
                    String SelectedCSSClass = cssClass.Text;
                    FrameworkUnitTestAssertion.Assert(SelectedCSSClass == selectedCSSClass, $"Fail: Not getting expected item as selected under 'CSS Class' list, expected selected item as '{selectedCSSClass}' but getting '{SelectedCSSClass}'");

                    formDesigner.Header.ClickOnCloseIcon();

                    ElementRegistrationDialog registrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    registrationDialog.Save();

                    // Waiting here means the saved form data is in storage before it is read back
                    // directly.
                    formDesigner.WaitUntilSpinnerGone();
                    //Verify css class have been applied to label control
                    byte[] formData = ConfigurationStorageService.Instance.GetConfigurationData(currentUserContext, "ab263526-1c04-11ea-97e3-902b34399dbf");
                    readSurface = FormSurfaceHelpers.ReadSurface(formData, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);
                    String[] selectedSTylesheetUUIDS = FormSurfaceHelpers.GetAllControls(readSurface, false, true);
                    // Only direct children of the root container are searched. The id is null if
                    // no child has the component name Label.
                    String labelControlUUID = readSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Label")?.ComponentId;
                    HomePage cssViewerHomePage = new HomePage(driver);
                    // First check of the label's style, made before the rename, so later failures
                    // can be linked to the rename.
                    ReportViewerPart reportViewerPart = RunFormAndAssertCSSStyle(labelControlUUID, cssViewerHomePage);

                    //Rename css document
                    String cssDocumentNewName = "123ForTesting";
                    cssViewerHomePage = new HomePage(driver, "CSS FOLDER", "CSS Viewer");
                    cssViewerHomePage.WaitForPortalSpinner();
                    reportViewerPart = cssViewerHomePage.GetComponentByID<ReportViewerPart>("10377164-b640-4fe9-a940-7ace7da48174");
                    // Grid mode is set so the GridView row lookups and context clicks below apply.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'CSS' folder is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("ForTesting.css", 10), $"Fail: 'ForTesting.css' document is not present on 'CSS' folder.");
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("ForTesting.css");
                    ContextMenu actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on row containing 'ForTesting.css' document.");
                    // Rename is a sub-action reached through the Update action in the row's
                    // context menu.
                    actionMenu.ClickOnAction("Update");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Rename"), "Fail: 'Rename' sub action does not visible in the sub-action menu of 'ForTesting.css' document after clicking on 'Update' action.");
                    actionMenu.ClickOnSubAction("Rename");

                    StringActionHandler renameHandler = new StringActionHandler(cssViewerHomePage, GetTextType.ShortText, "Rename Document");
                    renameHandler.Text = cssDocumentNewName;
                    // Reading the text back confirms the value was entered before OK is pressed.
                    String style = renameHandler.Text;
                    FrameworkUnitTestAssertion.Assert(style == cssDocumentNewName, $"Fail: Name field does not has entered value, expected value as '{cssDocumentNewName}', but getting '{style}'.");
                    renameHandler.ClickOnOkButton();
                    cssViewerHomePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(renameHandler.IsDialogClosed(), "Fail: 'Rename Document' dialog does not get closed after clicked on the 'Rename Document' button.");

                    // The page is refreshed so the grid reflects the renamed document.
                    cssViewerHomePage.TopBar.NavigationBar.RefreshPage();
                    cssViewerHomePage.WaitUntilSpinnerGone();

                    //Verify after renaming the css document css class has been applied to label control
                    reportViewerPart = cssViewerHomePage.GetComponentByID<ReportViewerPart>("10377164-b640-4fe9-a940-7ace7da48174");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'CSS' folder is not loaded after refreshing page.");
                    // The old name must be gone and the new name present, proving the rename took
                    // effect.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent("ForTesting.css", 5), "Fail: 'ForTesting.css' document is still present on 'CSS' folder after renaming it.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(cssDocumentNewName, 10), $"Fail: '{cssDocumentNewName}' document is not present on 'CSS' folder after renaming 'ForTesting.css' document to it.");

                    HomePage formListPage = new HomePage(driver, FORM_DESIGNER_FOLDER_ID, "List");
                    formListPage.WaitForPortalSpinner();
                    // Second style check, run from the form list page after the rename.
                    reportViewerPart = RunFormAndAssertCSSStyle(labelControlUUID, formListPage);

                    formListPage.TopBar.NavigationBar.RefreshPage();
                    formListPage.WaitUntilSpinnerGone();
                    formListPage.ListPageGridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");

                    formDesigner = new FormDesigner(driver, 0);
                    formDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    formDesigner.RightSideBar.WaitForLoading();
                    css = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<CheckListEditor>("Style Sheets");
                    // The Style Sheets list shows the new name and not the old one, and the
                    // renamed sheet is still selected.
                    FrameworkUnitTestAssertion.Assert(!css.IsItemPresent(cssDocumentName, 5), $"Fail: '{cssDocumentName}' is present under 'Style Sheets' property after renaming it");
                    FrameworkUnitTestAssertion.Assert(css.IsItemPresent(cssDocumentNewName, 20), $"Fail: '{cssDocumentNewName}' is not present under 'Style Sheets' property after renaming '{cssDocumentName}' document to it.");
                    css.AssertSelectedItems(new[] { cssDocumentNewName });

                    //verify the css class editor
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Label"), "Fail: 'Label' node is not present under 'Explorer' tab.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Label");
                    formDesigner.RightSideBar.WaitForLoading();
                    formDesigner.RightSideBar.Properties.Expand(new[] { "View" });
                    cssClass = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");
                    SelectedCSSClass = cssClass.Text;
                    // The label keeps BasicStyle after its style sheet is renamed.
                    FrameworkUnitTestAssertion.Assert(SelectedCSSClass == selectedCSSClass, $"Fail: Not getting expected item as selected under 'CSS Class' list after renaming selected CSS document, expected selected item as '{selectedCSSClass}' but getting '{SelectedCSSClass}'");

                    formDesigner.Header.ClickOnCloseIcon();
                    formDesigner.WaitUntilSpinnerGone();

                    cssViewerHomePage = new HomePage(driver);
                    // Third style check, made after the form was reopened and closed without
                    // changes.
                    reportViewerPart = RunFormAndAssertCSSStyle(labelControlUUID, cssViewerHomePage);
                }
                finally
                {
                    // Cleanup runs in this order: revert the checkpoint, rename the CSS document
                    // with this id back to ForTesting.css, then delete any document still named
                    // 123ForTesting. The ?. skips the delete when no such document is found.
                    formDesigner.RevertToCheckPoint("UnitTestCheckPoint");
                    DocumentService.Instance.RenameDocument(currentUserContext, "6f524977-ece8-11ea-9b04-0c9d9266b5e4", "ForTesting.css");
                    DocumentService.Instance.GetDocumentByFolderIdAndName(currentUserContext, "CSS FOLDER", "123ForTesting")?.Delete();
                }
            });
        }
    }
}
