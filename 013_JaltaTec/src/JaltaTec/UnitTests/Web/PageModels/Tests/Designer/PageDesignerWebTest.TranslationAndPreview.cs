/*
 * Browser tests that drive the page designer through its page-model wrappers to check text
 * translation, preview rendering and creating linked entities from controls. Each test runs inside
 * WebTestRunner.RunTest, which supplies the web driver, and opens a PageDesigner on a fixed folder
 * and page. The steps in each test rely on the order of the designer's own state: a property edit
 * applies to whichever control was dropped or clicked last, so drop, select, wait and edit calls
 * must stay in sequence. Page changes and created entities are undone in finally blocks where the
 * test wraps its work in try.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using NUnit.Framework;
using TorveNor;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Designers.Flow;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using System;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class PageDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that button and text-block text is translated in the designer and in preview. It
        /// also checks that the Translate Text flag switches translation off and back on. The page
        /// is opened with an extra designer argument that the other tests do not pass.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // The lambda receives the web driver. The whole scenario runs inside it so the runner
            // controls the browser's lifetime.
            WebTestRunner.RunTest(driver =>
            {
                // Open page in page designer.
                PageDesigner designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, "03193fe7-1ce0-11ea-97e3-902b34399dbf", "TRANSLATION ACCOUNT");
                // This waits for the portal spinner, while the later steps wait on the designer
                // spinner. The header check below runs only after the page has finished loading.
                designer.WaitForPortalSpinner();

                // The check stops the test early if a different page opened, before anything is
                // dropped on it.
                designer.Header.AssertEntityName("PageForControlTemplateTesting", "Fail: Correct page designer is not loaded.");

                // Everything that changes the page sits inside try, so the finally block can
                // restore the checkpoint even when an assertion throws halfway through.
                try
                {
                    // Drag-drop control on the page surface.
                    SilverGrid grid = designer.GetContainerById<SilverGrid>("ad2a1499-f451-49b0-91a7-02e791fad84c");
                    // Cell coordinates are taken as (row, column) pairs fed to GetCellCoordinates.
                    // The three controls use rows 1, 3 and 5 of column 1, so each lands in a
                    // separate cell.
                    Point cellPoint = grid.GetCellCoordinates(1, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Label", grid, cellPoint);
                    // The Label is checked under the name "Label" here. The saved surface data
                    // looks it up later as "TextBlock", and the explorer lists it as "TextBlock
                    // [SilverTextBlock]".
                    grid.AssertControlPosition("Label", cellPoint);

                    // The property grid still shows the Label just dropped. Turning on Translate
                    // Text therefore affects only that control.
                    BoolEditor translateTextBool = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Translate Text");
                    translateTextBool.Value = true;
                    // Each property change triggers server work. Waiting for the spinner keeps the
                    // next drag-drop from racing it.
                    designer.WaitUntilSpinnerGone();

                    cellPoint = grid.GetCellCoordinates(3, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Open URL", grid, cellPoint);
                    // The toolbox item is called "Open URL" but the control is checked as
                    // "OpenURL". Position checks use the control name, not the toolbox caption.
                    grid.AssertControlPosition("OpenURL", cellPoint);

                    cellPoint = grid.GetCellCoordinates(5, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Navigate To Folder", grid, cellPoint);
                    // NavigateToFolder is the last control dropped. It stays selected for the
                    // Button Type and Button Text edits that follow.
                    grid.AssertControlPosition("NavigateToFolder", cellPoint);

                    //Setting component ButtonType as Button
                    designer.RightSideBar.WaitForLoading();

                    // This selects the button type for NavigateToFolder, since that is the
                    // selected control. The same value is later assigned to the page-model object
                    // before its text is read.
                    ComboEditor buttonTypeEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Select Button Type");
                    buttonTypeEditor.ClickOnDropDownButton();
                    buttonTypeEditor.SelectItem("Button");

                    // Save the page.
                    designer.Header.Save();
                    // Saving opens a registration dialog that must be confirmed before the header
                    // reports the save as finished.
                    new ElementRegistrationDialog(designer, "Save Page").Save();
                    designer.Header.WaitForSaving();
                    // The stored configuration is read right after this. It has to reflect the
                    // three new controls, so the save must complete first.
                    designer.WaitUntilSpinnerGone();

                    //Getting text from controls for verification before translation.
                    byte[] surfaceData = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "03193fe7-1ce0-11ea-97e3-902b34399dbf");

                    // The surface is parsed from the stored bytes under the same page id the
                    // designer opened. The control ids therefore come from what was actually
                    // persisted.
                    TorveNor.ComponentData.FormSurface form = FormSurfaceHelpers.ReadSurface(surfaceData, "03193fe7-1ce0-11ea-97e3-902b34399dbf");
                    string[] componentIds = FormSurfaceHelpers.GetAllControls(form, onlyInputCapableControls: false, excludeGhostComponents: true);

                    // Each id is taken from the first direct child of the root container with the
                    // matching component name. If none matches, the null-conditional leaves the id
                    // null instead of throwing.
                    string textBlockId = form.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "TextBlock")?.ComponentId;
                    string openURLID = form.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "OpenURL")?.ComponentId;
                    string navigateToFolderId = form.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "NavigateToFolder")?.ComponentId;

                    //Entering given text to the ButtonText property
                    StringEditor buttonTextEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text");
                    // The editor is cleared first so the typed value replaces the default button
                    // text rather than being appended to it.
                    buttonTextEditor.Clear();
                    buttonTextEditor.Text = "RECENT";
                    designer.WaitUntilSpinnerGone();

                    //Verifying the translation on the NavigateToFolder
                    var navigateControlObj = designer.GetComponentByID<NavigateToFolder>(navigateToFolderId);
                    // The page-model object is given the same button type chosen in the designer,
                    // then its Text is read. The Button setting here pairs with the Link setting
                    // used for OpenURL below.
                    navigateControlObj.ButtonType = ButtonType.Button;
                    var translatedText = navigateControlObj.Text;
                    // The expected string is the translation the test account is set up to return
                    // for "RECENT". An exact match is required, so any untranslated or partly
                    // translated text fails.
                    FrameworkUnitTestAssertion.Assert(translatedText == "POSLEDNEYe", $"Fail: Given button text to the NavigateToFolder control is not translated. Expected: 'POSLEDNEYe', but getting '{translatedText}'");

                    //Selecting OpenURL control 
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);

                    // The explorer must show the OpenURL node before it is clicked. Otherwise the
                    // click and the following property edits would target the wrong control.
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("OpenURL [OpenURL]"),
                                                        "Fail: 'OpenURL [OpenURL]' node is not present under 'Explorer' tab.");

                    // Clicking the node moves the selection from NavigateToFolder to OpenURL.
                    // WaitForLoading lets the property grid refresh before its editor is fetched.
                    designer.LeftSideBar.Explorer.NodeTree.Click("OpenURL [OpenURL]");
                    designer.RightSideBar.WaitForLoading();

                    //Entering text to the Button property of the OpenURL control
                    buttonTextEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text");
                    buttonTextEditor.Clear();
                    buttonTextEditor.Text = "Link";
                    designer.WaitUntilSpinnerGone();

                    //Verifying the translation on the OpenURL control
                    var openURlControlObj = designer.GetComponentByID<OpenUrl>(openURLID);
                    // OpenURL is read as a Link, unlike NavigateToFolder, which is read as a
                    // Button.
                    openURlControlObj.ButtonType = ButtonType.Link;
                    translatedText = openURlControlObj.Text;
                    FrameworkUnitTestAssertion.Assert(translatedText == "Ssylka", $"Fail: Given  button text to the OpenURL control is not translated. Expected: 'Ssylka', but getting '{translatedText}'");
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBlock [SilverTextBlock]"),
                                                                                                         "Fail: 'TextBlock [SilverTextBlock]' node is not present under 'Explorer' tab.");
                    // Selecting the TextBlock node makes its Text and Translate Text editors the
                    // ones shown in the grid.
                    designer.LeftSideBar.Explorer.NodeTree.Click("TextBlock [SilverTextBlock]");
                    designer.RightSideBar.WaitForLoading();

                    //Entering text to the TextBlock control.
                    buttonTextEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                    buttonTextEditor.Clear();
                    // The input keeps its literal {0} placeholder. The expected translation keeps
                    // it too, so the placeholder has to pass through translation unchanged.
                    buttonTextEditor.Text = "'{0}' must be specified";
                    designer.WaitUntilSpinnerGone();

                    //Verifying the translation on the TextBlock control.
                    var textBlockObj = designer.GetComponentByID<SilverTextBlock>(textBlockId);
                    // AssertUntilTextMatch retries until the text matches, which allows for the
                    // delay before the rendered text updates after the edit.
                    textBlockObj.AssertUntilTextMatch("'{0}' dolzhno byt' ukazano", "Fail: Given text to the textBlock control is not translated.");

                    //Disabling TranslationText for verifying the translation logic of the TextBlock.
                    translateTextBool = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Translate Text");
                    // This Translate Text editor belongs to the TextBlock now selected, unlike the
                    // one set after the first drop.
                    translateTextBool.Value = false;
                    designer.WaitUntilSpinnerGone();

                    ////Verifying text of the TextBlock control when TranslateText set to false.
                    textBlockObj = designer.GetComponentByID<SilverTextBlock>(textBlockId);
                    // With translation off, the TextBlock must show the source text exactly as
                    // typed.
                    textBlockObj.AssertUntilTextMatch("'{0}' must be specified", "Fail: TextBlock control's text gets translated even when its 'Translate Text' property is set to false.");

                    //Enabling TranslationText for verifying the translation logic of the TextBlock.
                    translateTextBool.Value = true;
                    designer.WaitUntilSpinnerGone();

                    //Verifying text of the TextBlock control when TranslateText set to true.
                    textBlockObj = designer.GetComponentByID<SilverTextBlock>(textBlockId);
                    textBlockObj.AssertUntilTextMatch("'{0}' dolzhno byt' ukazano", "Fail: TextBlock control's text does not gets translated even  when its 'Translate Text' property is set to true.");

                    // Save the page.
                    designer.Header.Save();
                    // This second save persists the edited texts and types, so preview shows them
                    // too.
                    new ElementRegistrationDialog(designer, "Save Page").Save();
                    designer.Header.WaitForSaving();

                    //Previewing page
                    designer.Header.Preview();
                    // Constructing PreviewDialog ties it to the "Preview" title. The components
                    // below are still looked up through the designer, not through this dialog.
                    PreviewDialog previewDialog = new PreviewDialog(designer, "Preview");

                    //Verifying Translation on the NavigateToFolder control on preview mode.
                    navigateControlObj = designer.GetComponentByID<NavigateToFolder>(navigateToFolderId);
                    // Button types are set again on the new objects, because the earlier ones were
                    // set on objects from before preview opened.
                    navigateControlObj.ButtonType = ButtonType.Button;
                    openURlControlObj = designer.GetComponentByID<OpenUrl>(openURLID);
                    openURlControlObj.ButtonType = ButtonType.Link;
                    textBlockObj = designer.GetComponentByID<SilverTextBlock>(textBlockId);

                    //Verifying translation of the NavigateToFolder.
                    translatedText = navigateControlObj.Text;
                    // The same expected strings as in design mode must appear in preview.
                    // Translation is checked in both places.
                    FrameworkUnitTestAssertion.Assert(translatedText == "POSLEDNEYe", $"Fail: Given button text to the NavigateToFolder control is not translated. Expected: 'POSLEDNEYe', but getting '{translatedText}'");

                    //Verifying translation of the OpenURL.
                    translatedText = openURlControlObj.Text;
                    FrameworkUnitTestAssertion.Assert(translatedText == "Ssylka", $"Fail: Given  button text to the OpenURL control is not translated. Expected: 'Ssylka', but getting '{translatedText}'");

                    //Verifying translation of the TextBlock.
                    textBlockObj = designer.GetComponentByID<SilverTextBlock>(textBlockId);
                    textBlockObj.AssertUntilTextMatch("'{0}' dolzhno byt' ukazano", "Fail: TextBlock control's text does not gets translated even  when its 'Translate Text' property is set to true.");
                }
                finally
                {
                    // Reverting to the named checkpoint in finally restores the page whether the
                    // assertions passed or failed, so the next run starts from the same surface.
                    designer.RevertToCheckPoint("PageForControlCheckPoint");
                }
            });
        }

        /// <summary>
        /// Checks that a dropped Label shows its default text in preview. It then checks that a
        /// surface stylesheet and a CSS class change the styles rendered in preview.
        /// </summary>
        [Test]
        public void PreviewPageTest()
        {
            // This test has no try/finally, so nothing here restores the page if a step fails.
            WebTestRunner.RunTest(driver =>
            {
                // Open page in page designer
                PageDesigner designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, PAGE_ID);
                designer.WaitUntilSpinnerGone();

                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                Point cellPoint = grid.GetCellCoordinates(2, 1);

                // The extra true argument is passed only in this test and in
                // CreateEntityFromControl. TranslationTest drops controls without it.
                designer.LeftSideBar.ToolBox.DragAndDrop("Label", grid, cellPoint, true);
                grid.AssertControlPosition("Label", cellPoint);
                designer.RightSideBar.WaitForLoading();

                // The id is read from the first element in the browser's page with the
                // SilverTextBlock component name. This matches the new Label only while it is the
                // only such element.
                string textBlockId = WebElementHelper.GetAttributeValueOfElement(driver, "[data-component-name='SilverTextBlock']", "data-component-id");

                designer.Header.Preview();
                PreviewDialog preivewDialog = new PreviewDialog(designer, "Preview");
                // The component is looked up inside the preview dialog, not the designer, so the
                // assertions check the rendered preview.
                SilverTextBlock textBlock = preivewDialog.GetComponentByID<SilverTextBlock>(textBlockId);

                FrameworkUnitTestAssertion.Assert(textBlock.IsLoaded, "Fail: TextBlock control is not loaded on the preview form.");
                textBlock.AssertUntilTextMatch("Label", "Fail: Not getting default text on the TextBlock control on the preview page.");

                preivewDialog.Close();
                // The dialog must close before the explorer is used. Otherwise the designer
                // controls behind it may not respond.
                FrameworkUnitTestAssertion.Assert(preivewDialog.IsDialogClosed(), $"Fail: 'Preview' dialog does not gets closed after clicking on the cross icon.");

                designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // The tree is waited on before nodes are clicked, because the Surface node must
                // exist before the click below.
                designer.LeftSideBar.Explorer.NodeTree.WaitForTreeLoading();

                //Adding style sheets to the surface
                designer.LeftSideBar.Explorer.NodeTree.Click("Surface");
                designer.RightSideBar.WaitForLoading();

                CheckListEditor styleSheet = designer.RightSideBar.Properties.GetEditorByDataLabel<CheckListEditor>("Style Sheets");
                string[] items = { "TestCSSPageControls" };
                // ToggleSelectionOfItem flips the selection. If the stylesheet were already
                // selected it would become unselected, and AssertSelectedItems would fail.
                styleSheet.ToggleSelectionOfItem(items);
                styleSheet.AssertSelectedItems(items);

                FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBlock [SilverTextBlock]"),
                                                    "Fail: 'TextBlock [SilverTextBlock]' node is not present under 'Explorer' tab.");
                designer.LeftSideBar.Explorer.NodeTree.Click("TextBlock [SilverTextBlock]");
                designer.RightSideBar.WaitForLoading();

                //Selecting 'CSSClass' under 'View' tab
                designer.RightSideBar.Properties.Expand(new string[] { "View" });
                ComboEditor cssClassEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>($"Css Class");

                cssClassEditor.ClickOnDropDownButton();
                // The list must be open before SelectItem is called on it.
                FrameworkUnitTestAssertion.Assert(cssClassEditor.IsListOpen(2), $"Fail: After clicking on its arrow icon list is not displayed.");

                cssClassEditor.SelectItem("MyIncrementalSearchTextBox");
                var selectedItemcombobox = cssClassEditor.Text;
                // The combo text is compared exactly, so a partly applied selection or a different
                // item fails the check.
                FrameworkUnitTestAssertion.Assert(selectedItemcombobox == "MyIncrementalSearchTextBox",
                                                 $"Fail: Not getting expected item as selected under 'CSS Class' list, expected selected item as 'MyIncrementalSearchTextBox' but getting '{selectedItemcombobox}'");

                StringEditor textEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                textEditor.Clear();
                // The text is changed without a save. Preview is expected to pick up this change
                // without saving.
                textEditor.Text = "TextBlock";

                designer.Header.Preview();
                // A new PreviewDialog is built for the second preview, since the first one was
                // closed.
                preivewDialog = new PreviewDialog(designer, "Preview");
                textBlock = preivewDialog.GetComponentByID<SilverTextBlock>(textBlockId);

                // Verifying the control properties 
                textBlock.AssertUntilTextMatch("TextBlock", $"Fail: Not getting given text to textBlock control on the preview page.");
                // No test step sets these style values directly. They can only come from the
                // stylesheet and CSS class chosen above.
                FrameworkUnitTestAssertion.Assert(textBlock.HasFontFamily("serif"), $"Fail: Expected font-family is not applied on textBlock control under preview");
                textBlock.AssertStyle("border-color", "rgba(255, 0, 0, 255)", $"Fail: Expected border-color is not applied on textBlock control under preview");
                textBlock.AssertStyle("border-width", "2px", $"Fail: Expected border-width is not applied on textBlock control under preview");
                // Colors are compared as full rgba strings. The border color expects an alpha of
                // 255, while the background and font colors expect 1.
                textBlock.AssertStyle("background-color", "rgba(250, 235, 215, 1)", $"Fail: Expected background color is not applied on textBlock control under preview");
                textBlock.AssertStyle("font-size", "14px", $"Fail: Expected font-size is not applied on textBlock control under preview");
                textBlock.AssertStyle("color", "rgba(0, 0, 255, 1)", $"Fail: Expected font color is not applied on textBlock control under preview");
            });
        }

        /// <summary>
        /// Creates a flow, a form and a diagram flow from the property editors of three dropped
        /// controls. It checks that each editor then shows the new entity, and deletes the created
        /// entities afterward.
        /// </summary>
        [Test]
        public void CreateEntityFromControl()
        {
            // Unique names are made outside RunTest so the finally block can still find and delete
            // whatever was created, even if a step failed.
            string flowName = WebTestsHelper.GetUniqueText("FlowRunPart");
            string formName = WebTestsHelper.GetUniqueText("FormTile");
            string diagramTileFlowName = WebTestsHelper.GetUniqueText("DiagramTileFlow");

            WebTestRunner.RunTest(driver =>
            {
                // Open page in page designer
                PageDesigner designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, PAGE_ID);
                designer.WaitUntilSpinnerGone();

                SilverGrid grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                try
                {
                    // The controls go in rows 2, 4 and 6 of column 1, one per cell.
                    Point cellPoint = grid.GetCellCoordinates(2, 1);

                    designer.LeftSideBar.ToolBox.DragAndDrop("Flow Run Part", grid, cellPoint, true);
                    grid.AssertControlPosition("Flow Run Part", cellPoint);
                    designer.RightSideBar.WaitForLoading();

                    SelectElementRegistrationEditor flowIDPropertyEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Flow ID");
                    // Creating the flow from the editor opens the flow designer for it. The
                    // designer must be closed before the page designer can be used again.
                    flowIDPropertyEditor.CreatePickOrEditEntity(EntityAction.Create, ElementType.Flow, flowName, "Flow", true);
                    FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, flowName);
                    flowDesigner.Header.ClickOnCloseIcon();
                    flowDesigner.WaitUntilDesignerClosed();

                    // The editor is polled until the new flow's name shows as its selection, which
                    // allows for the delay after the flow designer closes.
                    flowIDPropertyEditor.MatchSelectedEntityWithWait(flowName, 5);

                    cellPoint = grid.GetCellCoordinates(4, 1);

                    designer.LeftSideBar.ToolBox.DragAndDrop("Form Tile", grid, cellPoint, true);
                    grid.AssertControlPosition("Form Tile", cellPoint);
                    designer.RightSideBar.WaitForLoading();
                    SelectElementRegistrationEditor formTileEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Tile Form");
                    formTileEditor.CreatePickOrEditEntity(EntityAction.Create, ElementType.Form, formName, "Form Tile", true);

                    FormDesigner formDesigner = new FormDesigner(driver);
                    // The header check confirms the form designer opened for the new form, not
                    // some other form, before it is closed.
                    formDesigner.Header.AssertEntityName(formName, "Fail: Correct form designer is not displayed when creating a new form for 'Form Tile' control.");
                    formDesigner.Header.ClickOnCloseIcon();

                    formDesigner.WaitUntilDesignerClosed();

                    // The editor must show the form created above. The same wait helper and
                    // argument are used as for the flow.
                    formTileEditor.MatchSelectedEntityWithWait(formName, 5);

                    cellPoint = grid.GetCellCoordinates(6, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Diagram Tile", grid, cellPoint, true);

                    grid.AssertControlPosition("Diagram Tile", cellPoint);
                    designer.RightSideBar.WaitForLoading();

                    SelectElementRegistrationEditor diagramTileEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Diagram Tile Flow");
                    // Diagram Tile takes a flow, not a diagram type. The new entity is created as
                    // ElementType.Flow, just like the Flow Run Part.
                    diagramTileEditor.CreatePickOrEditEntity(EntityAction.Create, ElementType.Flow, diagramTileFlowName, "Diagram Tile", true);
                    flowDesigner = new FlowDesignerPage(driver, diagramTileFlowName);
                    flowDesigner.Header.ClickOnCloseIcon();

                    flowDesigner.WaitUntilDesignerClosed();

                    // All three editors must hold their new entities for the test to pass. The
                    // page itself is not reverted here.
                    diagramTileEditor.MatchSelectedEntityWithWait(diagramTileFlowName, 5);
                }
                finally
                {
                    // All three names are tried even if only some entities were created before a
                    // failure.
                    string[] entityNames = { flowName, formName, diagramTileFlowName };
                    List<string> entityIDs = new List<string>();

                    foreach (string entityName in entityNames)
                    {
                        // Each entity is looked up by name in the page designer folder, taking the
                        // first match. The null-conditional leaves foundId null when no entity
                        // with that name exists.
                        string foundId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(UserContextHolder.GetCurrent(), PAGE_DESIGNER_FOLDER_ID, entityName).FirstOrDefault()?.GetEntityId();
                        // Names with no stored entity are skipped, so a failed creation step does
                        // not make cleanup throw.
                        if (foundId != null)
                            entityIDs.Add(foundId);
                    }

                    //Deleting entities(Flows and Form) created from the FlowRunPart, FormTile and DiagramTile controls.
                    foreach (string entityId in entityIDs)
                    {
                        // Deletion goes through the ORM by entity id rather than through the UI,
                        // so cleanup does not depend on the browser's state.
                        new ORM<ElementRegistration>().Delete(entityId);
                    }
                }
            });
        }
    }
}
