/*
 * Three Selenium-driven NUnit tests of the page designer, each wrapped in WebTestRunner.RunTest,
 * which passes a browser driver to the lambda. Two of them open the designer on the same stored
 * page and change it through page-model objects: tool box drag and drop, property editors, the
 * explorer tree, context menus and dialogs. They then save or discard the change, reopen the page
 * from the home page's report viewer, and check the result both in the UI and in the page
 * definition read back through ConfigurationStorageService and FormSurfaceHelpers. Those two tests
 * put their work in a try/finally whose finally block resets the page's form surface, and the
 * template test also deletes the registration and folder it creates. The third test edits a report
 * viewer part through a page's "Edit Page Data" action and checks that the new title shows after
 * the page refreshes.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    /// <summary>
    /// A class for web test of Page designer.
    /// </summary>
    public partial class PageDesignerWebTest : BaseUnitTest{
        /// <summary>
        /// Method to test creating a text block control as template and then executing that template on a page.
        /// </summary>
        [Test]
        public void TextBlockControlAsTemplate()
        {
            WebTestRunner.RunTest(driver => {
                // Declared outside the try so the finally block can see it. It is assigned only
                // once the page has been saved and read back, and stays null if an earlier step
                // fails.
                FormSurface formSurface=null;
                var userContext = UserContextHolder.GetCurrent();
                // Ids of the category folder and the template registration that saving the
                // template creates. They are recorded as soon as they exist so the finally block
                // can delete both.
                string categoryFolderID = null, templateRegID = null;
                // Opens the designer on a fixed page id inside the page designer folder, logging
                // in with the given account. The same page id is later read back from
                // configuration storage to locate the saved controls.
                var designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, "03193fe7-1ce0-11ea-97e3-902b34399dbf", "admin@portal.example", "admin");
                designer.WaitForPortalSpinner();
                try
                {
                    // The page's root grid. Cell (3,1) is the drop target both here and again
                    // after the page is reopened.
                    var grid = designer.GetComponentByID<SilverGrid>("ad2a1499-f451-49b0-91a7-02e791fad84c");
                    var dropPoint = grid.GetCellCoordinates(3, 1);
                    // A Label dropped from the tool box becomes the selected control, and the
                    // explorer later names it as a SilverTextBlock. The Name and Text editors
                    // fetched next therefore edit this new control.
                    designer.LeftSideBar.ToolBox.DragAndDrop("Label", grid, dropPoint, false);
                    StringEditor nameEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    // This is the control's own Name, which is kept separate from the template
                    // name typed into the save dialog. A control created from the template must
                    // come back with this name.
                    string templateName="Text Block Template";
                    // Clearing first means the editor holds only the new value rather than the
                    // value added to the default.
                    nameEditor.Clear();
                    nameEditor.Text = templateName;
                    StringEditor textEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                    textEditor.Clear();
                    textEditor.Text = "Static Value";
                    // In the Explorer tab each node reads as the control's Name followed by its
                    // type in brackets. The dropped control is expected to still be selected after
                    // the switch.
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    var selectedNode=designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedNode == $"{templateName} [SilverTextBlock]", "Fail: Expected control is not selected on explorer tab, " +
                        $"expect selected control as '{templateName} [SilverTextBlock]' but getting '{selectedNode}'");
                    // Selecting the root container and then the text block again checks that
                    // explorer clicks move the selection. After the second click the text block's
                    // action menu is expected to be visible.
                    designer.LeftSideBar.Explorer.NodeTree.Click("Root Container [SilverGrid]");
                    selectedNode = designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedNode == $"Root Container [SilverGrid]","Fail: 'Root Container [SilverGrid]' control is " +
                        $"not selected on explorer tab after clicking on it, getting selected control as '{selectedNode}'");
                    designer.LeftSideBar.Explorer.NodeTree.Click($"{templateName} [SilverTextBlock]");
                    selectedNode = designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedNode == $"{templateName} [SilverTextBlock]", $"Fail: Text Block control is not selected on " +
                        $"explorer tab after clicking on it, getting selected control as '{selectedNode}'");
                    // ContextMenu models the action menu currently shown in the browser.
                    // IsVisibleWithWait and HasActionPresent take a wait count of 5, so a slow
                    // menu does not fail at once.
                    var actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed for text block control" +
                        " after selecting it on explorer tab.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Save as Template", 5), "Fail: 'Save as Template' action is not present on action menu of text block control.");
                    actionMenu.ClickOnAction("Save as Template");
                    // Saving as template shows the portal spinner before its dialog appears, so
                    // this waits up to 10 seconds first.
                    designer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    PropertyGridDialog templateSaveDialog = new PropertyGridDialog(designer, "Save Component as Template", true, true);
                    // Set before submitting. The Edit Page Data dialog in the second test is
                    // treated the same way.
                    templateSaveDialog.IsColumnPropertyEditorDialog = true;
                    StringEditor templateNameEditor = templateSaveDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Template Name");
                    // The template name is what the tool box lists and what the registration is
                    // looked up by, distinct from the control Name set earlier.
                    templateNameEditor.Text = "Text Block As Template";
                    StringArrayEditor categoryArrayEditor = templateSaveDialog.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Toolbox Category");
                    // The test expects this category to appear as "Templates New Category" both as
                    // a folder and as a tool box node. That is "Templates" followed by this value,
                    // including its leading space.
                    categoryArrayEditor.Text = new string[] { " New Category" };
                    templateSaveDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(templateSaveDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After clicking on 'Save Template' button "+
                        "'Save Component as Template' dialog doesn't get closed.");
                    // The folder and registration are looked up on the server right after saving
                    // and before the tool box checks. That way, cleanup has both ids even if a
                    // later assertion fails.
                    categoryFolderID = FolderService.Instance.GetFolderByParentIDAndName(userContext, "COMPONENTS FOLDER", "Templates New Category").FolderID;
                    templateRegID =ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, categoryFolderID, "Text Block As Template")
                        .FirstOrDefault().GetEntityId();
                    // The new category must show in the Toolbox tab, and once expanded it must
                    // list the template by its template name.
                    designer.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Templates New Category"),
                        "Fail: 'Templates New Category' category is not displayed under toolbox, after creating a control" +
                        " as template with tool box category as 'Templates New Category'.");
                    designer.LeftSideBar.ToolBox.NodeTree.Expand("Templates New Category");
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Text Block As Template"),
                        "Fail: 'Text Block As Template' control is not present under 'Templates New Category' category on tool box.");
                    // Closing with Don't Save discards the dropped Label, so the page is back to
                    // its stored state before the template is dropped onto it.
                    designer.Header.ClickOnCloseIcon();
                    var registrationDialog = new ElementRegistrationDialog(designer, "Save Page");
                    registrationDialog.DontSave();
                    designer.WaitUntilSpinnerGone();
                    // After the designer closes, the browser is on the home page. Its report
                    // viewer part lists the folder's pages in Grid mode, and "Edit Page" reopens
                    // the same test page.
                    var homePage = new HomePage(driver);
                    ReportViewerPart reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    homePage.WaitUntilSpinnerGone();
                    reportPart.ReportViewer.GridView.ExecuteActionForRow("PageForControlTemplateTesting", "Edit Page");
                    designer.WaitUntilSpinnerGone();
                    // Built without a page id, this designer model attaches to the designer that
                    // "Edit Page" just opened.
                    designer = new PageDesigner(driver);
                    dropPoint = grid.GetCellCoordinates(3, 1);
                    // Dropping the template must recreate a control carrying the Name and Text
                    // captured when the template was saved, which the two checks below confirm.
                    designer.LeftSideBar.ToolBox.DragAndDrop("Text Block As Template", grid, dropPoint, true);
                    nameEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.Text == templateName, "Fail: Text Block Template doesn't has given name when picked it on the page, " +
                        $"expected '{templateName}' but getting '{nameEditor.Text}'");
                    textEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                    FrameworkUnitTestAssertion.Assert(textEditor.Text == "Static Value", $"Fail: Text Block Template doesn't has given static text when picked it on the page, " +
                        $"Expected text as 'Static Value' but getting '{textEditor.Text}'.");
                    // This time the page is saved, so the control created from the template is
                    // written into the page's stored definition.
                    designer.Header.ClickOnCloseIcon();
                    registrationDialog = new ElementRegistrationDialog(designer, "Save Page");
                    registrationDialog.Save();
                    reportPart.WaitUntilSpinnerGone();
                    // Reads the saved page definition back from configuration storage and parses
                    // it into a FormSurface. The result goes into the outer variable so the
                    // finally block can clear the page.
                    var data = ConfigurationStorageService.Instance.GetConfigurationData(userContext, "03193fe7-1ce0-11ea-97e3-902b34399dbf");
                    formSurface = FormSurfaceHelpers.ReadSurface(data, "03193fe7-1ce0-11ea-97e3-902b34399dbf", false, false);
                    var allControls = FormSurfaceHelpers.GetAllControls(formSurface);
                    // Finds the dropped text block among the root container's direct children by
                    // its component name. Its id is then used to locate the rendered control
                    // inside the preview dialog.
                    string controlID = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Text Block Template")?.ComponentId;
                    // Right-clicking the page's row and choosing View, then Preview Page, opens
                    // the page in a preview dialog over the home page.
                    reportPart.ReportViewer.GridView.ContextClickOnEntity("PageForControlTemplateTesting");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after " +
                        "right clicking on 'PageForControlTemplateTesting' page.");
                    actionMenu.HoverOnAction("View");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Preview Page"), "Fail: 'Preview Page' sub action is not displayed after hovering on 'view' action.");
                    actionMenu.ClickOnSubAction("Preview Page");
                    var previewDialog = new PreviewDialog(homePage, "Preview Page");
                    var textBlock = previewDialog.GetComponentByID<SilverTextBlock>(controlID);
                    // The rendered control must load and show the static text set before the
                    // template was saved. This proves the template carried the value through to a
                    // live page.
                    FrameworkUnitTestAssertion.Assert(textBlock.IsLoaded, "Fail: Text Block control as template is not loaded on the page.");
                    textBlock.AssertUntilTextMatch("Static Value", "Fail: Text Block Template control doesn't has given static value.");
                }
                finally
                {
                    // Runs whether or not an assertion failed. It deletes the template
                    // registration, then the folder that held it, and then resets the page surface
                    // so the next run starts from the same page.
                    new ORM<ElementRegistration>().Delete(templateRegID);
                    new ORM<Folder>().Delete(categoryFolderID);
                    designer.ClearFormSurface(formSurface);
                }
            });
        }

        /// <summary>
        /// Method to test editing reportviewer page from the page data of a page, making changes on it and then validate that those changes are shown on the page. 
        /// </summary>
        [Test]
        public void EditReportViewerPageData()
        {
            WebTestRunner.RunTest(driver => {
                // Opens the home page on the "TestEditPage" page. The test works through the
                // report viewer part with the given id, switched to Grid mode.
                var homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "TestEditPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not loaded");
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("2309f507-83f1-4fdb-8bfb-ff51491afb36");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), " TestEditPage report viewer part does not loaded.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "TestEditPage report viewer" +
                    " does not loaded with grid view.");
                // The title is captured before editing so the final check can confirm the title
                // really changed.
                string initialHeaderTitle= reportViewerPart.Header.Title;
                PortalActionsBar actionBar = new PortalActionsBar(homePage);
                // "Edit Page Data" sits under the Secondary action category "All". Its dialog's
                // Page editor opens the page in the designer through the Edit entity action.
                actionBar.ActionBar.ClickOnAction(PageControls.ActionCategory.Secondary, "All", "Edit Page Data");
                var dialog = new PropertyGridDialog(homePage, "Edit Page Data", true, true);
                var pageEditor = dialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Page");
                pageEditor.ClickOnEntityAction(EntityAction.Edit);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var designer = new PageDesigner(driver);
                designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                // Selecting the part in the explorer loads its properties into the right side bar.
                // WaitForLoading makes sure they are there before an editor is fetched.
                designer.LeftSideBar.Explorer.NodeTree.Click("ReportViewerPart [ReportViewerPart]");
                designer.RightSideBar.WaitForLoading();
                // The data path names the Settings category and its Title property.
                var titleEditor = designer.RightSideBar.Properties.GetEditorByDataPath<StringEditor>("[Settings]", "Title");
                // A unique title means the final comparison cannot pass on a value left over from
                // an earlier run.
                string updatedHeaderTitle = WebTestsHelper.GetUniqueText("Title");
                titleEditor.Clear();
                titleEditor.Text = updatedHeaderTitle;
                // The View category is expanded here. The following steps check that it stays
                // expanded through every checklist change and collapses only when asked.
                designer.RightSideBar.Properties.Expand(new string[] { "View" }, false);
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.IsCategoryNodeExpanedWithWait("[View]"),
                    "Fail: 'View' category node is not expanded after clicking on it.");
                var checkListEditor = designer.RightSideBar.Properties.GetEditorByDataPath<CheckListEditor>("[View,SelectedReportViews]");
                // Deselecting one view leaves the list partly selected, so the first
                // Select/De-select All starts from a mixed state.
                checkListEditor.ToggleSelectionOfItem("Hierarchical View");
                checkListEditor.AssertDeselectedItems(new string[] { "Hierarchical View" });
                FrameworkUnitTestAssertion.Assert(!designer.RightSideBar.Properties.IsCategoryNodeCollapsedWithWait("[View]", 2),
                    "Fail: 'View' category node gets collapsed by own after making changes on View Mode.");
                // Three clicks of Select/De-select All follow. With 10 items they move the list
                // from mixed to all 10 selected, then to 0, then back to 10, so the part ends with
                // every view selected.
                checkListEditor.SelectDeselectAll();
                checkListEditor.AssertSelectedItemCount(10, "Fail: All check boxes shown for the View Mode " +
                    "does not get selected when clicking on the 'Select/De-select All' link.");
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.IsCategoryNodeExpanedWithWait("[View]", 10),
                    "Fail: 'View' category node gets collapsed when selecting all check boxes via 'Select/De-select All' link on the" +
                    " checklist editor shown for the View Mode where some check boxes were selected and some not.");
                checkListEditor.SelectDeselectAll();
                checkListEditor.AssertSelectedItemCount(0, "Fail: All check boxes shown for the View Mode " +
                    "does not get de-selected when clicking on the 'Select/De-select All' link.");
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.IsCategoryNodeExpanedWithWait("[View]",10),
                    "Fail: 'View' category node gets collapsed when de-selecting all check boxes via 'Select/De-select All' link on the" +
                    " checklist editor shown for the View Mode.");
                checkListEditor.SelectDeselectAll();
                checkListEditor.AssertSelectedItemCount(10, "Fail: All check boxes shown for the View Mode " +
                    "does not get selected when clicking on the 'Select/De-select All' link.");
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.IsCategoryNodeExpanedWithWait("[View]",10),
                    "Fail: 'View' category node gets collapsed when selecting all check boxes via 'Select/De-select All' link on the" +
                    " checklist editor shown for the View Mode.");
                // Explicit collapse: after the checklist changes, clicking the category must still
                // fold it.
                designer.RightSideBar.Properties.Collapse("[View]");
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.IsCategoryNodeCollapsedWithWait("[View]"), 
                    "Fail: 'View' category node does not get collapsed when clicking on it.");
                // Saving the page while the home page shows it raises a "Decisions" confirm
                // dialog. The test waits until its message contains the expected text, then
                // answers Yes to refresh.
                designer.Header.Close();
                var registrationDialog = new ElementRegistrationDialog(homePage, "Save Page");
                registrationDialog.Save();
                var confirmDialog = new ConfirmDialog(homePage, "Decisions");
                string dialogMessage = "Page definition was changed by another user. Do you want to refresh this page?";
                homePage.WaitUntil(() => { return confirmDialog.GetMessage().Contains(dialogMessage); });
                confirmDialog.ClickYes();
                // After the refresh the Edit Page Data dialog is shown again. Submitting it lets
                // the page reload with the saved part.
                dialog = new PropertyGridDialog(homePage, "Edit Page Data", true, true) { IsColumnPropertyEditorDialog = true };
                dialog.SubmitValueOnPropertyGrid();
                dialog.WaitUntilSpinnerGone();
                // The part is fetched again after the refresh and set back to Grid mode before it
                // is checked.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("2309f507-83f1-4fdb-8bfb-ff51491afb36");
                reportViewerPart.ReportViewer.ReportViewMode= ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), " TestEditPage report viewer part does not loaded.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "TestEditPage report viewer does not loaded with grid view.");
                // The title is now read from the report header rather than the part header used at
                // the start. It must equal the unique title and differ from the initial one.
                string headerTitle = reportViewerPart.ReportViewer.ReportHeader.ReportHeaderTitle;      
                FrameworkUnitTestAssertion.Assert(headerTitle == updatedHeaderTitle, "Fail: Report header title does not matched. " +
                    $"Expected is '{updatedHeaderTitle}' and actual is '{headerTitle}'");
                FrameworkUnitTestAssertion.Assert(headerTitle != initialHeaderTitle, $"Fail: Report header title matched with initial" +
                    $" header title. Initial title is '{initialHeaderTitle}' and current is '{headerTitle}'");
            });
        }

        /// <summary>
        /// A method for validation test of controls on Page designer.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            // Uses the same page and root grid as the template test.
            WebTestRunner.RunTest(driver => {
                FormSurface formSurface=null;
                var userContext = UserContextHolder.GetCurrent();            
                var designer = new PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, "03193fe7-1ce0-11ea-97e3-902b34399dbf", "admin@portal.example", "admin");
                designer.WaitForPortalSpinner();
                try
                {
                    var grid = designer.GetComponentByID<SilverGrid>("ad2a1499-f451-49b0-91a7-02e791fad84c");
                    var dropPoint = grid.GetCellCoordinates(3, 1);
                    // Navigate To Folder and Open URL are dropped with no values set, and each
                    // adds one fatal validation. The count is therefore expected to be 1 after the
                    // first drop and 2 after the second.
                    designer.LeftSideBar.ToolBox.DragAndDrop("Navigate To Folder", grid, dropPoint, false);
                    designer.Validation.AssertFatalValidationCount(1);
                    dropPoint = grid.GetCellCoordinates(5, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Open URL", grid, dropPoint, false);
                    designer.Validation.AssertFatalValidationCount(2);
                    // The fatal validation icon toggles the layer, so one click shows it and the
                    // next click hides it.
                    designer.Validation.ClickOnFatalValidationIcon();
                    FrameworkUnitTestAssertion.Assert(designer.Validation.IsFatalValidationLayerDisplayed(), "Fail: Fatal validation layer is not displayed" +
                        " after clicking on fatal validation icon.");
                    // Each expected entry is the explorer-style node label, a CRLF line break, and
                    // then the validation message.
                    string[] expectedValidation = { "NavigateToFolder [NavigateToFolder]\r\nPlease Pick Folder", "OpenURL [OpenURL]\r\nURL can not be null" };
                    FrameworkUnitTestAssertion.Assert(designer.Validation.HasValidations(expectedValidation), "Fail: Not getting correct validations on the " +
                        "fatal validation layer of designer after taking 'Open URL' and 'Navigate To Folder' controls on the page.");
                    designer.Validation.ClickOnFatalValidationIcon();
                    FrameworkUnitTestAssertion.Assert(!designer.Validation.IsFatalValidationLayerDisplayed(), "Fail: Fatal validation layer is still displayed after" +
                        " clicking on fatal validation icon to close it.");
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("NavigateToFolder [NavigateToFolder]"),
                        "Fail: 'NavigateToFolder [NavigateToFolder]' node is not present under 'Explorer' tab.");
                    // Selecting the node opens its action menu. Deleting the control drops its
                    // validation, leaving only the Open URL one, so the count returns to 1.
                    designer.LeftSideBar.Explorer.NodeTree.Click("NavigateToFolder [NavigateToFolder]");
                    var actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed for 'Navigate To Folder' control after " +
                        "selecting it on the Explorer tab.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Delete", 5), "Fail: 'Delete' action is not present on action menu of 'Navigate To Folder' control.");
                    actionMenu.ClickOnAction("Delete");
                    designer.WaitUntilSpinnerGone();
                    designer.Validation.AssertFatalValidationCount(1);
                    designer.Validation.ClickOnFatalValidationIcon();
                    FrameworkUnitTestAssertion.Assert(designer.Validation.IsFatalValidationLayerDisplayed(), "Fail: Fatal validation layer is not displayed" +
                        " after clicking on fatal validation icon.");
                    expectedValidation = new string[] { "OpenURL [OpenURL]\r\nURL can not be null" };
                    FrameworkUnitTestAssertion.Assert(designer.Validation.HasValidations(expectedValidation), "Fail: Not getting correct validations on the " +
                        "fatal validation layer of designer after deleting 'Navigate To Folder' control from page.");
                    // The page is saved while one fatal validation is still outstanding. The
                    // reopened designer is expected to rebuild that same validation from the
                    // stored page.
                    designer.Header.ClickOnCloseIcon();
                    var registrationDialog = new ElementRegistrationDialog(designer, "Save Page");
                    registrationDialog.Save();
                    designer.WaitUntilSpinnerGone();
                    // The surface is read back straight after saving so the finally block can
                    // reset the page even if a later check fails.
                    var data = ConfigurationStorageService.Instance.GetConfigurationData(userContext, "03193fe7-1ce0-11ea-97e3-902b34399dbf");
                    formSurface = FormSurfaceHelpers.ReadSurface(data, "03193fe7-1ce0-11ea-97e3-902b34399dbf", false, false);
                    var homePage = new HomePage(driver);
                    ReportViewerPart reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'Page Designer' folder is not loaded.");
                    // The page's row must appear within the given wait before "Edit Page" is run
                    // on it.
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsRowPresent("PageForControlTemplateTesting", 10),
                        "Fail: 'PageForControlTemplateTesting' page is not present under 'Page Designer' {DesignerProjectFolder.Name.ToLower()}.");
                    reportPart.ReportViewer.GridView.ExecuteActionForRow("PageForControlTemplateTesting", "Edit Page");
                    homePage.WaitUntilSpinnerGone();
                    designer = new PageDesigner(driver);
                    // The header must name the test page, which confirms the designer reopened the
                    // right page before the validation checks.
                    designer.Header.AssertEntityName("PageForControlTemplateTesting", "Fail: Correct page designer is not displayed.");
                    designer.Validation.AssertFatalValidationCount(1);
                    designer.Validation.ClickOnFatalValidationIcon();
                    FrameworkUnitTestAssertion.Assert(designer.Validation.IsFatalValidationLayerDisplayed(), "Fail: Fatal validation layer is not displayed" +
                        " after clicking on fatal validation icon.");
                    expectedValidation = new string[] { "OpenURL [OpenURL]\r\nURL can not be null" };
                    FrameworkUnitTestAssertion.Assert(designer.Validation.HasValidations(expectedValidation), "Fail: Not getting correct validations on the " +
                        "fatal validation layer of designer after editing the page");
                    designer.Validation.ClickOnFatalValidationIcon();
                    FrameworkUnitTestAssertion.Assert(!designer.Validation.IsFatalValidationLayerDisplayed(), "Fail: Fatal validation layer is still displayed after" +
                        " clicking on fatal validation icon to close it.");
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("OpenURL [OpenURL]"),
                        "Fail: 'OpenURL [OpenURL]' node is not present under 'Explorer' tab.");
                    designer.LeftSideBar.Explorer.NodeTree.Click("OpenURL [OpenURL]");
                    designer.RightSideBar.WaitForLoading();
                    // Setting the URL to "abc" is expected to clear the last fatal validation,
                    // bringing the count to 0.
                    var urlEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("URL");
                    urlEditor.Text = "abc";
                    designer.Validation.AssertFatalValidationCount(0);
                }
                finally
                {
                    // No registrations or folders are created in this test, so resetting the page
                    // surface is the only cleanup.
                    designer.ClearFormSurface(formSurface);
                }
            });
        }
    }
}
