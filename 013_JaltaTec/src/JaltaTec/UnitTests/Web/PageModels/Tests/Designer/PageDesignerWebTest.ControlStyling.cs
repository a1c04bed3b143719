/*
 * Browser tests for the page designer, run under NUnit through WebTestRunner with a Selenium
 * driver: one checks the help center icons, one checks CSS applied by a style sheet to dropped
 * controls, and one checks that image-style button controls centre their image. Each test builds
 * page models on the driver and works through the sidebars, toolbox and property editors. The
 * styling tests then save the page and read the stored form surface through
 * ConfigurationStorageService and FormSurfaceHelpers to learn the component ids the designer
 * assigned, and use those ids to find the rendered controls. Saving must finish before that read,
 * and both styling tests restore their page in a finally block even when an assertion fails.
 */
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Drawing;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class PageDesignerWebTest : BaseUnitTest
    {
        #region Variables
        #endregion

        /// <summary>
        /// Checks that the designer shows its help center and that the documentation, tools and
        /// support chat icons are each present and work. The per-icon checks come from the portal
        /// help center test, with the designer's help center passed as the header.
        /// </summary>
        [Test]
        public void HelpCenterTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the designer directly for one folder and entity, signing in with the given
                // credentials; the header name assertion below confirms that the expected page
                // loaded.
                PageDesigner pageDesigner = new PageDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4",
                    "6ffb8467-c74f-11ea-ac4e-0c9d9266b5e4", "admin@portal.example", "admin");

                // Waits for the loading spinner to clear so the header assertion reads the loaded
                // designer and not a page still loading.
                pageDesigner.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(pageDesigner.Header.DesignerEntityName == "PagePartSettingsTest",
                    $"Fail: Correct page name is not displayed on designer header, expected 'PagePartSettingsTest' " +
                    $"but getting '{pageDesigner.Header.DesignerEntityName}'");

                // Help center assertions.

                FrameworkUnitTestAssertion.Assert(pageDesigner.HelpCenter.IsHelpCenterDisplayed(wait_seconds: 5),
                    $"Fail: Help center is not displayed on page designer.");

                // Check documentation icon

                FrameworkUnitTestAssertion.Assert(pageDesigner.HelpCenter.HasDocumentIcon,
                    $"Fail: Documentation icon is not displayed on the page designer.");

                // Reuses the portal's documentation icon check. SwitchBack afterwards puts the
                // page model back on the designer, so the next icon assertion runs against it.
                Decisions.UnitTests.Web.PageModels.Tests.Portal.PortalHelpCenterTest.CheckDocumentationIconWorking(pageDesigner,
                    header: pageDesigner.HelpCenter);

                pageDesigner.SwitchBack();

                // Check tools icon

                FrameworkUnitTestAssertion.Assert(pageDesigner.HelpCenter.HasToolsIcon,
                    $"Fail: Tools icon is not displayed on the page designer.");

                // The tools icon check also takes the raw driver, and it is likewise followed by
                // SwitchBack before the chat icon is tested.
                Decisions.UnitTests.Web.PageModels.Tests.Portal.PortalHelpCenterTest.CheckToolsIconWorking(driver, pageDesigner,
                    header: pageDesigner.HelpCenter);

                pageDesigner.SwitchBack();

                // Check chat window icon

                FrameworkUnitTestAssertion.Assert(pageDesigner.HelpCenter.HasSupportChatIcon,
                    $"Fail: Support chat icon is not displayed on the page designer.");

                Decisions.UnitTests.Web.PageModels.Tests.Portal.PortalHelpCenterTest.CheckSupportChatIconWorking(driver,
                    header: pageDesigner.HelpCenter);
            });
        }

        /// <summary>
        /// Attaches a style sheet to a page, drops a rich text box and an Open URL control, and
        /// gives each a CSS class from that sheet. It then checks the CSS values on both rendered
        /// controls, and reverts the page to a checkpoint at the end.
        /// </summary>
        [Test]
        public void ControlCSSStyleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The entity id passed here is the same id later used to read the saved
                // configuration. The two must stay equal, or the component lookups after saving
                // find nothing.
                PageDesigner designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID,
                    entityId: "03193fe7-1ce0-11ea-97e3-902b34399dbf");

                designer.WaitForPortalSpinner();
                designer.Header.AssertEntityName("PageForControlTemplateTesting", "Fail: Correct page designer is not loaded.");
                // All changes run inside try so the finally block can revert the page to its
                // checkpoint whether the test passes or fails.
                try
                {
                    // The Properties tab must be open and finished loading before any editor is
                    // looked up by its data label.
                    designer.RightSideBar.Toggle(Helper.PropertyGridToggler.Properties);
                    designer.RightSideBar.WaitForLoading();

                    // Select style sheet property.
                    CheckListEditor styleSheetsEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<CheckListEditor>("Style Sheets");
                    // The same array drives both the toggle and the check that follows, so the
                    // chosen sheet and the assertion cannot drift apart.
                    string[] styleSheetsItems = new string[] { "TestCSSFormControls" };

                    styleSheetsEditor.ToggleSelectionOfItem(styleSheetsItems);
                    styleSheetsEditor.AssertSelectedItems(styleSheetsItems);

                    // Drag and drop rich text box and open URL controls on the page designer.
                    SilverGrid rootContainer = designer.GetComponentByID<SilverGrid>("ad2a1499-f451-49b0-91a7-02e791fad84c");

                    // Cell coordinates in the root grid serve as the drop offset. Here row 3,
                    // column 1 is used for the rich text box, and later row 5, column 1 for Open
                    // URL.
                    Point coordinates = rootContainer.GetCellCoordinates(rowIndex: 3, columnIndex: 1);

                    // After this drag, the toolbox search is removed and the spinner is awaited
                    // before the next control is dragged.
                    designer.LeftSideBar.ToolBox.DragAndDrop(itemText: "Rich Textbox", target: rootContainer, offset: coordinates);
                    designer.LeftSideBar.ToolBox.SearchBox.Remove();

                    designer.WaitUntilSpinnerGone();

                    coordinates = rootContainer.GetCellCoordinates(5, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Open URL", rootContainer, coordinates, false);

                    // The right sidebar is expected to show the dropped Open URL control, because
                    // the next editor, "Select Button Type", belongs to it.
                    designer.RightSideBar.WaitForLoading();

                    // Select 'Open URL' button type as 'Button'.
                    ComboEditor buttonTypeEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Select Button Type");

                    buttonTypeEditor.ClickOnDropDownButton();
                    // Exactly five button types must be listed before "Button" is chosen; that
                    // type is matched later when the page model's ButtonType is set.
                    buttonTypeEditor.AssertListItemsCount(5, "Fail: Not getting expected count of items under 'Select Button Type' property list.");
                    buttonTypeEditor.SelectItem("Button");

                    // Save the page designer.

                    designer.Header.Save();

                    // Saving opens a "Save Page" registration dialog that must be confirmed.
                    // Waiting for the save and the spinner ensures that the stored data read next
                    // includes the new controls.
                    new ElementRegistrationDialog(designer, "Save Page").Save();

                    designer.Header.WaitForSaving();
                    designer.WaitUntilSpinnerGone();

                    // Get Form surface.
                    var data = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), "03193fe7-1ce0-11ea-97e3-902b34399dbf");
                    var formSurface = FormSurfaceHelpers.ReadSurface(data, "03193fe7-1ce0-11ea-97e3-902b34399dbf", false, false);

                    string[] pageControlIds = FormSurfaceHelpers.GetAllControls(formSurface, false, true);

                    // Get control id of controls.
                    string richTextBoxControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Rich Textbox")?.ComponentId;
                    string openURLControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "OpenURL")?.ComponentId;

                    // The Open URL control is still selected, so the "Css Class" editor in its
                    // View group sets that control's class.
                    designer.RightSideBar.Properties.Expand("View");

                    // Select the CSS class as 'MyHyperlinkButton'
                    ComboEditor cssClassEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");

                    cssClassEditor.ClickOnDropDownButton();
                    cssClassEditor.SelectItem("MyHyperlinkButton");

                    // Assert revised CSS class property
                    string selectedCSSClass = cssClassEditor.Text;
                    // The editor's displayed text is compared with the chosen item to confirm the
                    // selection took effect.
                    FrameworkUnitTestAssertion.Assert(selectedCSSClass == "MyHyperlinkButton",
                        $"Fail: Not getting expected item as selected under 'Button Css Class' list, expected selected item as " +
                        $"'MyHyperlinkButton' but getting '{selectedCSSClass}'");

                    // Click on explorer to toggle left side explorer
                    designer.LeftSideBar.Toggle(Helper.LeftSideToggler.Explorer);

                    // Select the rich text box on the explorer node tree.
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Rich Textbox [FolderDataRichTextBoxPart]"),
                        $"Fail: 'Rich Textbox [FolderDataRichTextBoxPart]' node is not present under 'Explorer'.");
                    designer.LeftSideBar.Explorer.NodeTree.Click("Rich Textbox [FolderDataRichTextBoxPart]");

                    // The asserted selected node confirms that the property panel will now show
                    // the rich text box and not the Open URL control.
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.SelectedNode ==
                        "Rich Textbox [FolderDataRichTextBoxPart]",
                        $"Fail: 'Rich Textbox [FolderDataRichTextBoxPart]' node is not selected under 'Explorer'.");

                    // The panel reloads after the selection changes. For this control the group is
                    // labelled "View (1)" rather than "View".
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand("View (1)");

                    // Select the CSS class as 'MyCloseButton'
                    cssClassEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");

                    cssClassEditor.ClickOnDropDownButton();
                    cssClassEditor.SelectItem("MyCloseButton");

                    // Assert revised CSS class property
                    selectedCSSClass = cssClassEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedCSSClass == "MyCloseButton",
                        $"Fail: Not getting expected item as selected under 'CSS Class' list, expected selected item as " +
                        $"'MyCloseButton' but getting '{selectedCSSClass}'");

                    // The spinner is awaited before the rendered controls are inspected, so their
                    // styles are read after the class changes have applied.
                    designer.WaitUntilSpinnerGone();

                    // Open URL As Button Test.

                    OpenUrl openUrl = designer.GetComponentByID<OpenUrl>(openURLControlId);
                    // The page model's ButtonType is set to Button to match the type chosen in the
                    // designer earlier.
                    openUrl.ButtonType = ButtonType.Button;

                    // Font family is checked with HasFontFamily, while the other properties are
                    // compared with AssertCssStyle against values in rgba(r, g, b, a) and px form.
                    // These expectations come from the MyHyperlinkButton class.
                    FrameworkUnitTestAssertion.Assert(openUrl.HasFontFamily("arial black"),
                        $"Fail: Open URL As Button control does not has correct font-family via CSS Class.");

                    openUrl.AssertCssStyle("font-style", "italic", "Fail: Open URL As Button control does not has correct font-style via CSS Class.");
                    openUrl.AssertCssStyle("color", "rgba(255, 192, 203, 1)", "Fail: Open URL As Button control does not has correct color via CSS Class.");
                    openUrl.AssertCssStyle("border-top-width", "2px", "Fail: Open URL As Button control does not has correct border-top-width via CSS Class.");
                    openUrl.AssertCssStyle("border-top-style", "solid", "Fail: Open URL As Button control does not has correct border-top-style via CSS Class.");
                    openUrl.AssertCssStyle("border-top-color", "rgba(0, 0, 0, 1)", "Fail: Open URL As Button control does not has correct border-top-color via CSS Class.");

                    // Data Rich text box part test.

                    FolderDataRichTextBoxPart richTextBoxPart = designer.GetComponentByID<FolderDataRichTextBoxPart>(richTextBoxControlId);

                    // The rich text box carries MyCloseButton, so its expected values differ from
                    // the Open URL control's: white text on a purple background, a green border
                    // and a 6px corner radius.
                    FrameworkUnitTestAssertion.Assert(richTextBoxPart.HasFontFamily("arial black"),
                        "Fail: FolderDataRichTextBox control does not has correct font-family via CSS Class.");

                    richTextBoxPart.AssertCssStyle("font-style", "italic", "Fail: FolderDataRichTextBox control does not has correct font-style via CSS Class.");
                    richTextBoxPart.AssertCssStyle("color", "rgba(255, 255, 255, 1)", "Fail: FolderDataRichTextBox control does not has correct color via CSS Class.");
                    richTextBoxPart.AssertCssStyle("background-color", "rgba(128, 0, 128, 1)", "Fail: FolderDataRichTextBox control does not has correct background-color via CSS Class.");
                    richTextBoxPart.AssertCssStyle("border-top-width", "2px", "Fail: FolderDataRichTextBox control does not has correct border-top-width via CSS Class.");
                    richTextBoxPart.AssertCssStyle("border-top-style", "solid", "Fail: FolderDataRichTextBox control does not has correct border-top-style via CSS Class.");
                    richTextBoxPart.AssertCssStyle("border-top-color", "rgba(0, 128, 0, 1)", "Fail: FolderDataRichTextBox control does not has correct border-top-color via CSS Class.");
                    richTextBoxPart.AssertCssStyle("border-top-left-radius", "6px", "Fail: FolderDataRichTextBox control does not has correct border-top-left-radius via CSS Class.");
                }
                finally
                {
                    // Reverting to the named checkpoint undoes the style sheet selection, the
                    // dropped controls and the class changes. It runs even when an assertion above
                    // failed.
                    designer.RevertToCheckPoint("PageForControlCheckPoint");
                }
            });
        }

        /// <summary>
        /// Drops several image-capable controls onto a page and sets some to Image Button. After
        /// saving, it checks that each control centres its image, first on the page form view and
        /// again inside the Preview Page dialog.
        /// </summary>
        [Test]
        public void ImageAlignedToCenterTest()
        {
            // formSurface is declared outside the lambda so the finally block can pass the surface
            // read after saving to ClearFormSurface. It stays null until that read happens.
            FormSurface formSurface = null;
            string pageName = "DragAndDropTestPage";

            WebTestRunner.RunTest((driver) =>
            {
                // The test starts from the home page list and reaches the designer through the
                // grid's "Edit Page" row action, not by opening the designer directly.
                HomePage homePage = new HomePage(driver, folderId: PAGE_DESIGNER_FOLDER_ID, pageName: "List");

                homePage.WaitForPortalSpinner();

                // click on report viewer, set report viewer to grid mode.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>(componentId: "1f827b4a-a555-49e2-a601-98a1d346051e");
                // The report viewer is switched to grid mode so that the GridView row checks and
                // row actions below apply.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded.");

                // Allows up to 10 retries while the grid rows load before the page row is reported
                // missing.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(pageName, retryCount: 10),
                    $"Fail: '{pageName}' page is not present under 'Page Designer' " +
                    $"designer project.");

                // Context click on the page to be edited, select edit page, that navigates to page designer.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(content: pageName, actionName: "Edit Page");

                // Built from the driver alone, this model attaches to the designer that the "Edit
                // Page" action opened.
                PageDesigner pageDesigner = new PageDesigner(driver);
                pageDesigner.WaitUntilSpinnerGone();

                // This is the root grid of the page; every control below is dropped into one of
                // its cells.
                SilverGrid rootContainer = pageDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                try
                {
                    // Add Run Current Folder Action Image Part.

                    Point coordinates = rootContainer.GetCellCoordinates(rowIndex: 9, columnIndex: 1);
                    // Each drop is followed by AssertControlPosition with the same coordinates,
                    // confirming the control landed in the intended cell before the next one is
                    // added.
                    pageDesigner.LeftSideBar.ToolBox.DragAndDrop("'Run Current Folder Action' as image", rootContainer, coordinates, true);
                    rootContainer.AssertControlPosition("'Run Current Folder Action' as image", coordinates);

                    // Add Run Action As Image Part.

                    pageDesigner.LeftSideBar.ToolBox.SearchBox.Remove();
                    // With the search removed, the "Run Action" image item is reached by expanding
                    // the nested Actions nodes. Each Expand returns the child node, so the calls
                    // chain down the path.
                    pageDesigner.LeftSideBar.ToolBox.NodeTree.Expand("Actions").Expand("Portal").Expand("[Current Folder]").Expand("Action: Create Flow");

                    FrameworkUnitTestAssertion.Assert(pageDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("'Run Action' as image"),
                        "Fail: 'Run Action' as image control is not visible after expending 'Action: Create Flow'.");

                    coordinates = rootContainer.GetCellCoordinates(rowIndex: 2, columnIndex: 1);
                    pageDesigner.LeftSideBar.ToolBox.DragAndDrop("'Run Action' as image", rootContainer, coordinates, false);
                    rootContainer.AssertControlPosition("'Run Action' as image", coordinates);

                    // Collapsing Actions, and asserting that it is collapsed, returns the toolbox
                    // tree to a known shape before the next control is dragged.
                    pageDesigner.LeftSideBar.ToolBox.NodeTree.Collapse("Actions");

                    FrameworkUnitTestAssertion.Assert(!pageDesigner.LeftSideBar.ToolBox.NodeTree.IsExpanded("Actions"),
                        "Fail: 'Actions' node is not collapsed after collapsing it under tool box.");

                    // Add Image Part as Image.

                    coordinates = rootContainer.GetCellCoordinates(rowIndex: 9, columnIndex: 2);
                    pageDesigner.LeftSideBar.ToolBox.DragAndDrop("Image", rootContainer, coordinates, false);
                    rootContainer.AssertControlPosition("Image", coordinates);

                    // Add Navigate to Parent folder as Image.

                    coordinates = rootContainer.GetCellCoordinates(rowIndex: 3, columnIndex: 1);
                    // After this drop the right sidebar shows the new control, so its button type
                    // can be switched to "Image Button" there.
                    pageDesigner.LeftSideBar.ToolBox.DragAndDrop("Navigate To Parent Folder", rootContainer, coordinates, true);
                    rootContainer.AssertControlPosition("Navigate To Parent Folder", coordinates);

                    pageDesigner.RightSideBar.WaitForLoading();

                    ComboEditor buttonTypeEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Select Button Type");

                    buttonTypeEditor.ClickOnDropDownButton();
                    // Exactly five button types must be listed before "Image Button" is chosen;
                    // the later Refresh Page change skips this count check.
                    buttonTypeEditor.AssertListItemsCount(5, "Fail: Not getting expected count of items under 'Select Button Type' property list.");
                    buttonTypeEditor.SelectItem("Image Button");

                    // Add Run Flow Image Part.

                    pageDesigner.LeftSideBar.ToolBox.SearchBox.Remove();
                    // The Run Flow image item sits under a deeper path of Designer Entities,
                    // Flows, the parent folder, the Flow Designer and the named flow.
                    pageDesigner.LeftSideBar.ToolBox.NodeTree.Expand("Actions").Expand("Designer Entities").Expand("Flows")
                        .Expand("[Parent Folder]").Expand("Flow Designer").Expand("Flow: DesignerTestFlow");

                    FrameworkUnitTestAssertion.Assert(pageDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("'Run Flow' as image"),
                        "Fail: 'Run Flow' as image control is not visible after expending 'Action: Create Flow'.");

                    coordinates = rootContainer.GetCellCoordinates(rowIndex: 5, columnIndex: 1);
                    pageDesigner.LeftSideBar.ToolBox.DragAndDrop("'Run Flow' as image", rootContainer, coordinates, false);
                    rootContainer.AssertControlPosition("'Run Flow' as image", coordinates);

                    pageDesigner.LeftSideBar.ToolBox.NodeTree.Collapse("Actions");

                    FrameworkUnitTestAssertion.Assert(!pageDesigner.LeftSideBar.ToolBox.NodeTree.IsExpanded("Actions"),
                        "Fail: 'Actions' node is not collapsed after collapsing it under tool box.");

                    // Add Refresh page part as image.

                    coordinates = rootContainer.GetCellCoordinates(rowIndex: 7, columnIndex: 1);
                    // Refresh Page is the second control whose button type is set to "Image
                    // Button" through the property editor after dropping.
                    pageDesigner.LeftSideBar.ToolBox.DragAndDrop("Refresh Page", rootContainer, coordinates, true);
                    rootContainer.AssertControlPosition("Refresh Page", coordinates);

                    pageDesigner.RightSideBar.WaitForLoading();

                    buttonTypeEditor = pageDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Select Button Type");

                    buttonTypeEditor.ClickOnDropDownButton();
                    buttonTypeEditor.SelectItem("Image Button");

                    // Save the page designer.

                    pageDesigner.Header.Save();

                    // The "Save Page" dialog confirms the save, and WaitForSaving holds the test
                    // until the stored data can be read.
                    new ElementRegistrationDialog(pageDesigner, "Save Page").Save();

                    pageDesigner.Header.WaitForSaving();

                    // Read the Page data to get the component ids of the control which are added to the page.

                    var data = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), PAGE_ID);
                    formSurface = FormSurfaceHelpers.ReadSurface(data, PAGE_ID, false, false);

                    // Each id is found by the stored component name, which can differ from the
                    // toolbox text, for example "RunActionImagePart" for "'Run Action' as image".
                    string runActionImagePartControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "RunActionImagePart")?.ComponentId;
                    string runFolderActionButtonControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "RunFolderActionButton")?.ComponentId;
                    string imagePartControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "ImagePart")?.ComponentId;
                    string navigateToParentFolderControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "NavigateToParentFolder")?.ComponentId;
                    string refreshPagePartControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "RefreshPagePart")?.ComponentId;
                    string runFlowButtonControlId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "RunFlowButton")?.ComponentId;

                    // On page form view, assert Image Part Controls are center aligned when button type is set to Image Button.

                    RunActionImagePart runActionImagePart = homePage.GetComponentByID<RunActionImagePart>(componentId: runActionImagePartControlId);
                    runActionImagePart.AssertImageAlignedToCenter();

                    RunFolderActionButton runFolderActionButton = homePage.GetComponentByID<RunFolderActionButton>(componentId: runFolderActionButtonControlId);
                    // Before the alignment check, the page model's ButtonType is set to Image for
                    // the button-like controls. RunActionImagePart and ImagePart are checked
                    // without setting it.
                    runFolderActionButton.ButtonType = ButtonType.Image;
                    runFolderActionButton.AssertImageAlignedToCenter();

                    ImagePart imagePart = homePage.GetComponentByID<ImagePart>(componentId: imagePartControlId);
                    imagePart.AssertImageAlignedToCenter();

                    NavigateToParentFolder navigateToParentFolder = homePage.GetComponentByID<NavigateToParentFolder>(componentId: navigateToParentFolderControlId);

                    navigateToParentFolder.ButtonType = ButtonType.Image;
                    navigateToParentFolder.AssertImageAlignedToCenter();

                    RefreshPagePart refreshPagePart = homePage.GetComponentByID<RefreshPagePart>(componentId: refreshPagePartControlId);
                    refreshPagePart.ButtonType = ButtonType.Image;
                    refreshPagePart.AssertImageAlignedToCenter();

                    RunFlowButton runFlowButton = homePage.GetComponentByID<RunFlowButton>(componentId: runFlowButtonControlId);
                    runFlowButton.ButtonType = ButtonType.Image;
                    runFlowButton.AssertImageAlignedToCenter();

                    // Open view dialog of test page.

                    pageDesigner.Header.Close();

                    homePage.WaitUntilSpinnerGone();

                    reportViewer = homePage.GetComponentByID<ReportViewerPart>(componentId: "1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),
                        $"Fail: Report viewer is not loaded.");

                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(pageName, retryCount: 10),
                        $"Fail: '{pageName}' page is not present under 'Page Designer' " +
                        $"designer project.");

                    // The page row is context-clicked, and the menu must become visible before the
                    // View > Preview Page sub-action is chosen.
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity(pageName);

                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(),
                        $"Fail: Action menu is not displayed after context clicking on row containing text as '{pageName}'.");

                    contextMenu.HoverOnAction("View").ClickOnSubAction("Preview Page");

                    homePage.WaitUntilSpinnerGone();

                    // The dialog model is created once the spinner clears. The controls below are
                    // still found through homePage by the same component ids.
                    PreviewDialog previewDialog = new PreviewDialog(homePage, "Preview Page");

                    // On preview page dialog, assert Image Part Controls are center aligned when button type is set to Image Button.

                    runActionImagePart = homePage.GetComponentByID<RunActionImagePart>(componentId: runActionImagePartControlId);
                    // Inside the preview, each control's IsLoaded check comes before its alignment
                    // assertion, so a missing control fails with its own message.
                    FrameworkUnitTestAssertion.Assert(runActionImagePart.IsLoaded(), "Fail: Run Action Image Part is not loaded on the preview page dialog.");
                    runActionImagePart.AssertImageAlignedToCenter();

                    runFolderActionButton = homePage.GetComponentByID<RunFolderActionButton>(componentId: runFolderActionButtonControlId);
                    runFolderActionButton.ButtonType = ButtonType.Image;
                    FrameworkUnitTestAssertion.Assert(runActionImagePart.IsLoaded(), "Fail: Run Folder Action Button is not loaded on the preview page dialog.");
                    runFolderActionButton.AssertImageAlignedToCenter();

                    imagePart = homePage.GetComponentByID<ImagePart>(componentId: imagePartControlId);
                    imagePart.AssertImageAlignedToCenter();

                    navigateToParentFolder = homePage.GetComponentByID<NavigateToParentFolder>(componentId: navigateToParentFolderControlId);

                    navigateToParentFolder.ButtonType = ButtonType.Image;
                    navigateToParentFolder.AssertImageAlignedToCenter();

                    refreshPagePart = homePage.GetComponentByID<RefreshPagePart>(componentId: refreshPagePartControlId);
                    refreshPagePart.ButtonType = ButtonType.Image;
                    refreshPagePart.AssertImageAlignedToCenter();

                    runFlowButton = homePage.GetComponentByID<RunFlowButton>(componentId: runFlowButtonControlId);
                    runFlowButton.ButtonType = ButtonType.Image;
                    runFlowButton.AssertImageAlignedToCenter();
                }
                finally
                {
                    // Restore page to initial state.
                    pageDesigner.ClearFormSurface(formSurface);
                }
            });
        }
    }
}
