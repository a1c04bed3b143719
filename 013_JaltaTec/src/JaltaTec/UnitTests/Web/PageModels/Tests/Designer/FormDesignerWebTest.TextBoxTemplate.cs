using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NorbeTix.UI.Forms;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Drawing;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        [ Test ]
        public void TextBoxControlAsTemplate()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Set only after the form is saved and read back from storage, and passed to
                // ClearFormSurface in finally.
                FormSurface formSurface = null;
                AbstractUserContext adminUserContext = UserContextHolder.GetCurrent();
                // Stays null until the template is found in storage; the cleanup in finally
                // receives whatever value it holds at that point.
                string templateRegID = null;
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf");
                // The designer loads its surface asynchronously; the root grid cannot be found
                // until the spinner clears.
                formDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                try
                {
                    // Drag and drop "TextBox" on root container from tool box.
                    SilverGrid rootGridControl = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    // Cell coordinates are relative to the root grid; r and c pick the drop target
                    // cell.
                    Point coordinates = rootGridControl.GetCellCoordinates(rowIndex: 3, columnIndex: 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", rootGridControl, coordinates);

                    StringEditor dataNameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("Common Properties", "DataName");
                    string textDataName = "TextBox DataName";
                    dataNameEditor.Text = textDataName;

                    BoolEditor staticInputEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static Input");
                    staticInputEditor.Value = true;

                    StringEditor textEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                    textEditor.Text = "Static Value";

                    // Verify that the control should be selected on "Explorer" tab after its creation.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    // A new control is selected as soon as it is dropped, so the Explorer
                    // selection should already name it as "data name [TextBox]".
                    string selctedComponent = formDesigner.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selctedComponent == (textDataName + " [TextBox]"), "Fail: Expected control is not selected on explorer tab, expect selected control as '" + textDataName + " [TextBox]' but getting '" + selctedComponent + "'");

                    // Verify that the control should be selected on "Explorer" tab after clicking on it.
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Root Container [SilverGrid]");
                    selctedComponent = formDesigner.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selctedComponent == "Root Container [SilverGrid]", "Fail: 'Root Container [SilverGrid]' control is not selected on explorer tab after clicking on it, getting selected control as '" + selctedComponent + "'");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click(textDataName + " [TextBox]");
                    selctedComponent = formDesigner.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selctedComponent == (textDataName + " [TextBox]"), "Fail: Textbox control is not selected on explorer tab after clicking on it, getting selected control as '" + selctedComponent + "'");

                    // Verify that the action menu is displayed after selecting it on the explorer tab.
                    ContextMenu tbContextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(tbContextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed for textbox control after selecting it on explorer tab.");

                    // Verify that the "Save as Template" action is present on the action menu.
                    FrameworkUnitTestAssertion.Assert(tbContextMenu.HasActionPresent("Save as Template", 5), "Fail: 'Save as Template' action is not present on action menu of textbox control.");

                    // Save the control as a template and set the template name on on the property grid.
                    tbContextMenu.ClickOnAction("Save as Template");
                    formDesigner.WaitForPortalSpinner();
                    PropertyGridDialog cmpAsTemplatePropertyGridDialog = new PropertyGridDialog(formDesigner, "Save Component as Template");
                    // The Save Component as Template editor is treated as a column property editor
                    // dialog; this changes how the dialog is located and submitted.
                    cmpAsTemplatePropertyGridDialog.IsColumnPropertyEditorDialog = true;
                    StringEditor templateNameEditor = cmpAsTemplatePropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Template Name");
                    templateNameEditor.Text = "TextBox As Template";
                    cmpAsTemplatePropertyGridDialog.SubmitValueOnPropertyGrid();
                    // A dialog that stays open usually means the template was not saved, so the
                    // storage lookup below would find nothing.
                    FrameworkUnitTestAssertion.Assert(cmpAsTemplatePropertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After clicking on 'Save Template' button 'Save Component as Template' dialog doesn't get closed.");

                    // Find the id of the template element from the database.
                    string templateFolderId = FolderService.Instance.GetFolderByParentIDAndName(adminUserContext, "COMPONENTS FOLDER", "Templates").FolderID;
                    // The template id is captured right after saving so the finally block can
                    // delete the registration even if a later step fails. FirstOrDefault yields
                    // null when no template with this name exists in the Templates folder, and the
                    // call on it then throws before templateRegID is set.
                    templateRegID = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(adminUserContext, templateFolderId, "TextBox As Template").FirstOrDefault().GetEntityId();

                    // Verify that the element is present under "Templates" category of the tool box tab.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                    ToolBox toolBoxBeforeReload = formDesigner.LeftSideBar.ToolBox;
                    // The search box is cleared so a filter left from the earlier drag of "Text
                    // Box" does not hide the Templates category.
                    formDesigner.LeftSideBar.ToolBox.SearchBox.Remove();
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Templates", true, 5, false), "Fail: 'Templates' category is not displayed under toolbox, after creating a control as template.");
                    formDesigner.LeftSideBar.ToolBox.NodeTree.Click("Templates");
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(@"TextBox As Template", true, 5, false), "Fail: 'TextBox As Template' control is not present under 'Template' category on tool box.");

                    // Close the form without saving it.
                    formDesigner.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog registrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    // Discarding this form keeps the first text box off the surface, so any text
                    // box found after the reload came from the template and not from the original
                    // control.
                    registrationDialog.DontSave();
                    formDesigner.WaitUntilSpinnerGone();

                    // Open the created form on "Form Designer" web part, check the form. Don't load the saved form.
                    HomePage homePage = new HomePage(driver);
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FormForControlTemplateTesting"), $"Fail: 'FormForControlTemplateTesting' form is not present under 'Form Designer' {"Designer Project".ToLower()}.");
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
                    formDesigner.WaitUntilSpinnerGone();

                    // The designer is re-created after the form is reopened from the grid. The
                    // root grid model from the first session is reused, so its id must be the same
                    // after the reload.
                    formDesigner = new FormDesigner(driver);
                    // The same cell as the discarded text box is used, which is free again because
                    // that control was never saved.
                    coordinates = rootGridControl.GetCellCoordinates(rowIndex: 3, columnIndex: 1);
                    // isTreeNode is set because template items sit in the Templates tree node
                    // rather than in the flat control list.
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("TextBox As Template", rootGridControl, coordinates, isTreeNode: true);
                    
                    // Verify that the TextBox control as a template has the given data name and static value.
                    StringEditor compNameEditor = formDesigner.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("Common Properties", "ComponentName");
                    // The component name is made of the data name plus the control type in
                    // brackets, as seen in the Explorer tree.
                    FrameworkUnitTestAssertion.Assert(compNameEditor.Text == textDataName + " [TextBox]", $"Fail: TextBox Template doesn't has given name when picked it on the form, expected '{ textDataName + " [TextBox]" }' but getting '{compNameEditor.Text}'");
                    textEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                    FrameworkUnitTestAssertion.Assert(textEditor.Text == "Static Value", $"Fail: TextBox Template doesn't has given data name when picked it on the form, expected 'Static Value' but getting '{textEditor.Text}'");

                    // Save the form again and verify the template
                    formDesigner.Header.ClickOnCloseIcon();
                    registrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    // The form is saved this time so the template instance can be read back from
                    // stored configuration and shown by Run Form.
                    registrationDialog.Save();
                    reportViewerPart.WaitUntilSpinnerGone();
                    // The key is the same form id opened in the designer, so this reads back the
                    // surface just saved.
                    byte[] configData = ConfigurationStorageService.Instance.GetConfigurationData(adminUserContext, "ab263526-1c04-11ea-97e3-902b34399dbf");
                    formSurface = FormSurfaceHelpers.ReadSurface(configData, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);
                    string[] controlsInForm = FormSurfaceHelpers.GetAllControls(formSurface, false, true);
                    // The template keeps the data name given before saving, so its component name
                    // is looked up as "TextBox DataName [TextBox]". The id is null when no direct
                    // child of the root container carries that name.
                    string tbCompId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "TextBox DataName [TextBox]")?.ComponentId;
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Run Form");

                    // Verify that the textbox is present on the form and has expected text.
                    FormDialog fd = new FormDialog(homePage);
                    // The running form is searched by the component id read from stored
                    // configuration, because the id is assigned when the template is placed, not
                    // when it is saved.
                    var textBox = fd.GetComponentByID<SilverTextBox>(tbCompId);
                    FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: Textbox control as template is not loaded on the form.");
                    textBox.AssertUntilTextMatch("Static Value", "Fail: Textbox control as template doesn't has given static text.");

                    // Go to the home page -> Report Viewer web part -> open catalog -> Templates folder, and verify that the "TextBox As Template" element has been saved in the given folder.
                    homePage = new HomePage(driver, new HomePageOptions { FolderId = templateFolderId });
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(@"TextBox As Template"), "Fail: 'TextBox As Template' designer element is not present under ' Catalog/Templates' folder.");

                    // On grid, open the context menu for the 'TextBox As Template'.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("TextBox As Template");
                    ContextMenu elementMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(elementMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after right clicking on 'TextBox As Template' designer element.");

                    // Verify that the "Set Name and Description" sub action is present in the action menu's 'Edit' action, then give a new name to the element.
                    elementMenu.HoverOnAction("Edit");
                    FrameworkUnitTestAssertion.Assert(elementMenu.HasSubActionPresent("Set Name and Description"), "Fail: 'Set Name and Description' sub action is not displayed after hovering on 'Edit' action of designer element.");
                    elementMenu.ClickOnSubAction("Set Name and Description");
                    homePage.WaitForPortalSpinner();
                    // The rename goes through the catalog, and the next steps check that both the
                    // grid and the designer toolbox show the new name.
                    TitleAndDescriptionHandler tdhDialog = new TitleAndDescriptionHandler(homePage, "Set Name and Description");
                    tdhDialog.Title = "TextBoxTemplate";
                    tdhDialog.ClickOnOkButton();
                    FrameworkUnitTestAssertion.Assert(tdhDialog.IsDialogClosed(), "Fail: 'Set Name and Description' dialog doesn't get closed after clicking on OK button");

                    // Verify that the 'TextBox As Template' designer element is renamed as "TextBoxTemplate".
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(@"TextBoxTemplate"), "Fail: 'TextBox As Template' designer element is not renamed after giving it a new name.");

                    // Open the form and verify that the "TextBoxTemplate" is displayed under the template category on tool box. Also, drag the "TextBoxTemplate" on the form and verify that it is successfully dragged and dropped.
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf");
                    formDesigner.WaitForPortalSpinner();
                    // The Templates node is expanded before its children are checked, because the
                    // designer was opened fresh.
                    formDesigner.LeftSideBar.ToolBox.NodeTree.Click(@"Templates");
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible(@"TextBoxTemplate", true, 5, false), "Fail: 'TextBoxTemplate' control is not present under 'Template' category on tool box, after changing its name.");

                    // Drag the "TextBoxTemplate" on root container in the form designer and verify that the control is successfully dropped in it.
                    coordinates = rootGridControl.GetCellCoordinates(rowIndex: 5, columnIndex: 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop(@"TextBoxTemplate", rootGridControl, coordinates, isTreeNode: true);
                    // The renamed template is checked by position, since its data name still comes
                    // from the template and does not match the new element name.
                    rootGridControl.AssertControlPosition("TextBoxTemplate", coordinates);

                    // Go to the home page -> Report Viewer web part -> open catalog -> Templates folder, and delete the 'TextBoxTemplate' element.
                    homePage = new HomePage(driver, new HomePageOptions { FolderId = templateFolderId });
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // The spinner wait comes after IsViewLoaded here, unlike the earlier grid
                    // checks.
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(@"TextBoxTemplate"), "Fail: 'TextBoxTemplate' designer element is not present under 'Catalog/Templates' folder.");

                    // On grid, open the context menu for the 'TextBoxTemplate' element.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("TextBoxTemplate");
                    elementMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(elementMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after right clicking on 'TextBoxTemplate' designer element");

                    // Verify that the "Delete Designer Element" action is present on the context menu. Then click on it to delete the element and verify the confirmation.
                    FrameworkUnitTestAssertion.Assert(elementMenu.HasActionPresent($@"Delete Designer Element [FormElement]", 5), $"Fail: 'Delete Designer Element [FormElement]' Action is not displayed after right clicking on 'TextBoxTemplate' designer element");
                    // The action text includes the element type in brackets and must match the
                    // menu text exactly.
                    elementMenu.ClickOnAction($@"Delete Designer Element [FormElement]");
                    homePage.WaitForPortalSpinner();
                    ConfirmBoxDialog deleteConfDialog = new ConfirmBoxDialog(homePage);
                    // The title is checked before clicking Yes so the test does not confirm some
                    // other dialog.
                    FrameworkUnitTestAssertion.Assert(deleteConfDialog.GetTitle() == "Confirm Delete", $"Fail: Correct confirmation dialog is not displayed after clicking on 'Delete Designer Element [FormElement]' action, expected dialog title as 'Confirm Delete', but getting '{ deleteConfDialog.GetTitle() }'");
                    deleteConfDialog.ClickYes();

                    // Verify that the designer element is deleted from the grid view.
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // The row check is negated, so the grid must no longer list the element after
                    // the delete is confirmed.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent($@"TextBoxTemplate"), $"Fail: 'TextBoxTemplate' designer element is still present under 'Catalog/Templates' folder after deleting it.");

                    // Open the previously saved form and verify that the designer element is also not displayed on the tool box tab, So that the "Templates" category will also not present on the tool box tab.
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf");
                    // With the only template deleted, the Templates category itself is expected to
                    // disappear; passing false makes IsNodeVisible check for absence.
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Templates", false, 5, false), "Fail: 'Templates' category is still displayed under toolbox, after deleting control as template.");
                }
                finally
                {
                    // Delete the created control as a template
                    new ORM<ElementRegistration>().Delete(templateRegID);

                    // The form id is fixed, so the same form is edited on every run; clearing it
                    // here keeps the next run starting from an empty surface. formSurface stays
                    // null when the test fails before the form is saved and read back.
                    formDesigner.ClearFormSurface(formSurface);
                }
            });
        }
    }
}
