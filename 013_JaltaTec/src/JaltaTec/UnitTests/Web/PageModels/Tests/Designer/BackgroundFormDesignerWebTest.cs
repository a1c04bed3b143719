/*
 * Runs browser-driven NUnit tests of the background form designer from start to finish. Each test
 * opens a designer portal folder and drives the UI through page-model objects over a Selenium
 * RemoteWebDriver. It then checks both what is on screen and the stored configuration, which it
 * reads back through ConfigurationStorageService and FormSurfaceHelpers. CreateBackgroundForm
 * makes a uniquely named background form and hands back its designer, id and name;
 * EditFormBackground reopens a saved form from the portal grid and swaps in a new designer through
 * a ref parameter. Saving always means closing the designer and confirming the save dialog, then
 * reopening to prove the change persisted. Every test deletes what it created in a finally block,
 * so cleanup runs even when an assertion throws.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using Serilog.Events;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using SilverTextBlock = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBlock;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    /// <summary>
    /// Tags the fixture with a category pair alongside TestFixture, which is what lets NUnit
    /// discover the class.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Background Form")]
    [TestFixture]
    public class BackgroundFormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Folder the home page is opened on in every test. Stored forms are also looked up by name
        /// within this folder, so forms must be created while the home page shows it or the id
        /// lookups will not find them.
        /// </summary>
        private const string BACKGROUND_FORM_DESIGNER_FOLDER_ID = "c61a2640-1d7d-11ea-97e3-902b34399dbf";

        /// <summary>
        /// Creates a background form and switches its root container to Grid. It saves, reads the
        /// stored layout to learn the root id, and reopens the form. It then drops a Label into the
        /// grid, sets its text, saves and reopens again, and checks the text survived both round
        /// trips.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The whole scenario runs inside the callback that receives the web driver, so every
            // page model below is built on that driver.
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try block so the finally block can use it. It stays null if
                // the run fails before an id is obtained.
                var generatedId = null as string;
                try
                {
                    // Opens the designer folder in its "List" view; the spinner wait keeps the
                    // next clicks from landing on a half-loaded portal.
                    var homePage = new HomePage(driver, BACKGROUND_FORM_DESIGNER_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner();
                    // Both out values matter later: generatedId keys the storage reads and the
                    // cleanup, and formName is how EditFormBackground finds the row to reopen.
                    var formsDesigner = CreateBackgroundForm(driver, out generatedId, homePage,
                        out string formName);
                    // The Properties panel has to be shown and finished loading before editors can
                    // be found by their data label.
                    formsDesigner.RightSideBar.Toggle(PropertyGridToggler.Properties);
                    formsDesigner.RightSideBar.WaitForLoading();
                    ComboEditor containerEditor =
                        formsDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Container type");

                    // checking if default value in the dropdown is correct or not.
                    containerEditor.ClickOnDropDownButton();
                    // The dropdown is opened first because the item count can only be read from
                    // the open list; seven entries are expected.
                    containerEditor.AssertListItemsCount(7,
                        "Fail: Not getting expect count of container under 'Container Type' combo editor on background form designer.");
                    // After selecting, the editor text is read back so the assertion proves the
                    // selection actually took rather than just that the click happened.
                    containerEditor.SelectItem("Grid");
                    string containerType = containerEditor.Text;
                    FrameworkUnitTestAssertion.Assert(containerType == "Grid",
                        $"Fail: Not getting expected container as selected when clicking on it, expected selected container as 'Grid' but getting '{containerType}'");
                    formsDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    // Changing the container type changes the root node in the explorer, so the
                    // node is expected under its new SilverGrid label.
                    FrameworkUnitTestAssertion.Assert(
                        formsDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Root Container [SilverGrid]", true,
                            5,false),
                        "Fail: 'Root Container [SilverGrid]' control is not displayed on explorer tab of form background designer when changing root layout on form designer.");
                    // Closing the designer brings up the "Save Form" dialog; saving and waiting
                    // for the spinner ensures the configuration is written before storage is
                    // queried below.
                    formsDesigner.Header.ClickOnCloseIcon();
                    new ElementRegistrationDialog(formsDesigner, "Save Form").Save();
                    formsDesigner.WaitUntilSpinnerGone();
                    // GetByID returns the element registration, and its ComponentRegistrationId is
                    // the key for the stored layout data fetched next.
                    var formData =
                        ConfigurationStorageService.Instance.GetByID(Helpers.LoginAndGetSessionUserContext(),
                            generatedId);
                    var formLayout =
                        ConfigurationStorageService.Instance.GetConfigurationData(
                            Helpers.LoginAndGetSessionUserContext(), formData.ComponentRegistrationId);
                    // ReadSurface turns the stored layout into a FormSurface. The root container's
                    // component id is taken from the saved data because it differs for each
                    // created form and is needed to locate the grid in the reopened designer.
                    FormSurface formViewModel = FormSurfaceHelpers.ReadSurface(formLayout,
                        formData.ComponentRegistrationId, false, false);
                    string parentControlId = formViewModel.RootContainer.ComponentId;
                    // The ref argument replaces formsDesigner with the designer opened for
                    // editing, so every later call works on the reopened form; the old reference
                    // must not be reused.
                    homePage = EditFormBackground(driver, formName, ref formsDesigner);
                    // Fetched as SilverGrid to match the container type chosen above; looking it
                    // up by the saved id confirms the type change was persisted.
                    SilverGrid silverGrid =
                        formsDesigner.GetComponentByID<SilverGrid>(parentControlId);
                    FrameworkUnitTestAssertion.Assert(silverGrid.IsLoaded,
                        "Fail: Parent grid layout is not loaded on background form.");
                    // The toolbox group is expanded, and the expansion is asserted, before
                    // dragging so a failure points at the tree rather than at the drop.
                    formsDesigner.LeftSideBar.ToolBox.NodeTree.Expand("Data");
                    FrameworkUnitTestAssertion.Assert(
                        formsDesigner.LeftSideBar.ToolBox.NodeTree.IsExpanded("Data", true),
                        "Fail: 'Data' node is not expanded after expanding it under tool box.");
                    // The same point is used both to drop the Label and to check its position, so
                    // the assertion compares against the exact cell targeted.
                    Point cell = silverGrid.GetCellCoordinates(2, 0);
                    formsDesigner.LeftSideBar.ToolBox.DragAndDrop("Label", silverGrid, cell);
                    silverGrid.AssertControlPosition("Label", cell);
                    // Dropping selects the new control and reloads the property panel. The "Text"
                    // editor is cleared before typing so the stored value is exactly "Static
                    // Value" and not appended to a default.
                    formsDesigner.RightSideBar.WaitForLoading();
                    StringEditor text = formsDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                    text.Clear();
                    text.Text = "Static Value";
                    // A second save-and-reopen cycle checks that the added control and its text
                    // were stored, not just shown in the open designer.
                    formsDesigner.Header.ClickOnCloseIcon();
                    new ElementRegistrationDialog(formsDesigner, "Save Form").Save();
                    formsDesigner.WaitUntilSpinnerGone();
                    homePage = EditFormBackground(driver, formName, ref formsDesigner);
                    formsDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    // The dropped "Label" toolbox item shows up in the explorer as a
                    // SilverTextBlock node, so that node text is what is searched for.
                    FrameworkUnitTestAssertion.Assert(
                        formsDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBlock [SilverTextBlock]", true,
                            5, false),
                        "Fail: 'TextBlock [SilverTextBlock]' control is not displayed on explorer tab of form background designer.");
                    // The node is clicked and the selection read back, so that the property panel
                    // shown next belongs to the text block.
                    formsDesigner.LeftSideBar.Explorer.NodeTree.Click("TextBlock [SilverTextBlock]");
                    string nodeTextToSelect = formsDesigner.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(nodeTextToSelect == "TextBlock [SilverTextBlock]",
                        $"Fail: 'TextBlock [SilverTextBlock]' control is not selected on explorer tab after clicking on it, getting selected control as '{nodeTextToSelect}'");
                    formsDesigner.RightSideBar.WaitForLoading();
                    // The editor is looked up again because the panel was reloaded for the newly
                    // selected node; the earlier reference came from the previous designer.
                    text = formsDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Text");
                    // A waiting match is used instead of a direct read, and the current text is
                    // included in the failure message.
                    FrameworkUnitTestAssertion.Assert(
                        text.MatchTextWithWait("Static Value",10
                        ),
                        $"Fail: Label control does not has given value,when editing the background form, expected label text as 'Static Value' but getting '{text.Text}'");
                }
                finally
                {
                    // Removes the created form's registration by id whether the scenario passed or
                    // threw.
                    new ORM<ElementRegistration>().Delete(generatedId);
                }
            });
        }

        /// <summary>
        /// Marks an existing background form as a template and creates a new form from it. It
        /// checks that the template's controls were copied and adds a button, then removes the
        /// template marker and checks the template is no longer offered. Finally it checks that the
        /// new form stores two controls.
        /// </summary>
        [Test]
        public void BackgroundFormAsTemplate()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This form is not created by the test; it must already exist in the folder, which
                // is asserted before anything else is done to it.
                string templateDFName = "Form Background Template Testing";
                var generatedId = null as string;
                try
                {
                    var homePage = new HomePage(driver, BACKGROUND_FORM_DESIGNER_FOLDER_ID, "List");
                    // Waits on the portal spinner with a ten-second TimeSpan before reading the
                    // folder contents.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // Switching the report viewer to Grid mode is what makes rows findable and
                    // right-clickable by entity name in the calls that follow.
                    var viewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsRowPresent(templateDFName, 10),
                        $"Fail: '{templateDFName}' background form is not present under 'Form Background Designer' " + "Designer Project".ToLower() + ".");
                    // The right-click opens the menu that is then walked as Edit, then Advanced,
                    // then Make Template. Each level is asserted before hovering deeper, so a
                    // missing level is reported by name.
                    viewerPart.ReportViewer.GridView.ContextClickOnEntity(templateDFName);

                    // Make BG Form a template
                    ContextMenu actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        $"Fail: Action menu is not displayed after right clicking on {templateDFName} background form");
                    actionMenu.HoverOnAction("Edit");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Advanced"),
                        "Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of background form.");
                    actionMenu.HoverOnSubAction("Advanced");
                    FrameworkUnitTestAssertion.Assert(
                        actionMenu.HasSubCategoryActionPresent("Make Template"),
                        "Fail: 'Make Template' Action is not displayed after hovering on 'Advanced' action of background form.");
                    actionMenu.ClickOnSubCategoryAction("Make Template");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The dialog title is checked before clicking Yes, so the test confirms the
                    // intended action and not some other prompt.
                    ConfirmBoxDialog dialog = new ConfirmBoxDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.GetTitle() == "Make current item a template",
                        $"Fail: Correct confirmation dialog is not displayed after clicking on 'Make Template' action, expected dialog title as 'Make current item a template', but getting '{dialog.GetTitle()}'");
                    dialog.ClickYes();
                    viewerPart.WaitUntilSpinnerGone();
                    // Creating a form starts from the "All" secondary action; the steps match
                    // CreateBackgroundForm, but they are written inline because a named template
                    // is chosen here instead of the default one.
                    var actionBar = new PortalActionsBar(homePage);
                    actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        $"Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Create Form", 5),
                        $"Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                    actionMenu.ClickOnAction("Create Form");
                    // The either-or dialog is answered with "Create New" and gives back the entity
                    // dialog where the category and template are chosen.
                    CreateEntityDialog createFormDialog = new EitherOrDialog(homePage, "Create Form").Create<CreateEntityDialog>("Create New");
                    createFormDialog.AssertTemplateOrder("Form", 1);
                    createFormDialog.SelectCategory("Form Background");
                    FrameworkUnitTestAssertion.Assert(createFormDialog.GetActiveCategory() == "Form Background",
                        $"Fail: On 'Create Form' dialog 'Form Background' entity list is not selected after clicking on it, getting selected entity category as '{createFormDialog.GetActiveCategory()}'");
                    // Once marked, the form's name must be listed among the Form Background
                    // templates before it can be selected.
                    createFormDialog.AssertTemplateNames(templateDFName);
                    createFormDialog.SelectTemplate(templateDFName);
                    CreateEntityNameDialog createEntityNameDialog =
                        new CreateEntityNameDialog(homePage, "Create Form Background");
                    // Fixed name, unlike the unique names used elsewhere; it is used to look up
                    // the new form's id and to find its row in the grid.
                    var backgroundFormName = "Form Background With Template";
                    createEntityNameDialog.Name = backgroundFormName;
                    createEntityNameDialog.Create();
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The id is captured right after creation so the finally block can delete the
                    // new form even if a later assertion fails.
                    generatedId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(Helpers.LoginAndGetSessionUserContext(),BACKGROUND_FORM_DESIGNER_FOLDER_ID, backgroundFormName).FirstOrDefault().GetEntityId(); ;
                    var designer = new BackgroundFormDesigner(driver);
                    FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == backgroundFormName,
                        $"Fail: Correct background form name is not displayed on designer header, expected '{backgroundFormName}' but getting '{designer.Header.DesignerEntityName}'");
                    // Looks up the grid and text block by fixed ids. The test expects a form built
                    // from this template to contain components under the same ids as the template.
                    SilverGrid parentControl =
                        designer.GetComponentByID<SilverGrid>("c23288e1-8cd6-4f46-aa1f-48d4d75e4885");
                    SilverTextBlock childControl =
                        designer.GetComponentByID<SilverTextBlock>("cbb2a7ad-4d45-4601-829a-3ca2396e7da8");
                    FrameworkUnitTestAssertion.Assert(parentControl.IsLoaded,
                        $"Fail: Grid control is not loaded on the background form which is created using template.");
                    FrameworkUnitTestAssertion.Assert(childControl.IsLoaded,
                        $"Fail: TextBlock control is not loaded on the background form which is created using template.");
                    // Adds an "Open URL Button" to the template-derived grid, giving the saved
                    // form one more control than the template supplied.
                    var cellCoordinates = parentControl.GetCellCoordinates(3, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Open URL Button", parentControl, cellCoordinates, true);
                    parentControl.AssertControlPosition("Open URL Button", cellCoordinates);
                    designer.Header.ClickOnCloseIcon();
                    new ElementRegistrationDialog(designer, "Save Form").Save();
                    viewerPart.WaitUntilSpinnerGone();
                    // After saving, the new form must appear as a row in the folder grid.
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsRowPresent(backgroundFormName,10),
                        $"Fail: {backgroundFormName} background form is not created under 'Form Background Designer' " + "Designer Project".ToLower() + ".");
                    // The template itself is right-clicked again, this time to remove its template
                    // marker through the same Edit, Advanced menu path.
                    viewerPart.ReportViewer.GridView.ContextClickOnEntity(templateDFName);
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        $"Fail: Action menu is not displayed after right clicking on {templateDFName} background form");
                    actionMenu.HoverOnAction("Edit");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Advanced"),
                        "Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of background form.");
                    actionMenu.HoverOnSubAction("Advanced");
                    FrameworkUnitTestAssertion.Assert(
                        actionMenu.HasSubCategoryActionPresent("Remove Template Marker"),
                        "Fail: 'Remove Template Marker' Action is not displayed after hovering on 'Advanced' action of BackgroundForm template.");
                    actionMenu.ClickOnSubCategoryAction("Remove Template Marker");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // A fresh confirm dialog object is built for the new prompt, and its title is
                    // checked before confirming.
                    dialog = new ConfirmBoxDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(
                        dialog.GetTitle() == "Remove template marker",
                        $"Fail: Correct confirmation dialog is not displayed after clicking on 'Remove template marker' action, expected 'Remove template marker', but getting '{dialog.GetTitle()}'");
                    dialog.ClickYes();
                    viewerPart.WaitUntilSpinnerGone();
                    actionBar = new PortalActionsBar(homePage);
                    actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                        $"Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Create Form", 5),
                        $"Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                    actionMenu.ClickOnAction("Create Form");
                    createFormDialog = new EitherOrDialog(homePage, "Create Form").Create<CreateEntityDialog>("Create New");
                    createFormDialog.SelectCategory("Form Background");
                    FrameworkUnitTestAssertion.Assert(createFormDialog.GetActiveCategory() == "Form Background",
                        $"Fail: On 'Create Form' dialog 'Form Background' entity list is not selected after clicking on it, getting selected entity category as '{createFormDialog.GetActiveCategory()}'");
                    // With the marker removed, the template must no longer be offered under Form
                    // Background; HasTemplate is given a wait argument so the check allows time
                    // for the list to appear.
                    FrameworkUnitTestAssertion.Assert(createFormDialog.HasTemplate(templateDFName, 5) == false,
                        $"Fail: After removing '{templateDFName}' from template, '{templateDFName}' is still displayed under 'Create Entity' dialog.");
                    // The dialog is closed without creating anything, and the close is asserted so
                    // the grid check that follows runs against the portal.
                    createFormDialog.Close();
                    FrameworkUnitTestAssertion.Assert(createFormDialog.IsDialogClosed(),
                        $"Fail: 'Create Entity' dialog doesn't get closed after clicking on its cross icon.");
                    // Removing the marker must not affect forms already created from the template,
                    // so the new form's row is checked again.
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsRowPresent(backgroundFormName,10),
                        $"Fail: {backgroundFormName} background form is not present under 'Form Background Designer' " + "Designer Project".ToLower() + ".");
                   // checking form to have controls
                   var formData =
                       ConfigurationStorageService.Instance.GetByID(Helpers.LoginAndGetSessionUserContext(),
                           generatedId);
                   // Reads the stored layout of the form created from the template, using the same
                   // registration-to-layout steps as BasicTest.
                   var formLayout =
                       ConfigurationStorageService.Instance.GetConfigurationData(
                           Helpers.LoginAndGetSessionUserContext(), formData.ComponentRegistrationId);
                   FormSurface formViewModel = FormSurfaceHelpers.ReadSurface(formLayout,
                       formData.ComponentRegistrationId, false, false);
                   // GetAllControls lists the controls of the parsed surface, and the count is
                   // compared against two.
                   var content = FormSurfaceHelpers.GetAllControls(formViewModel, false, true);
                   var count = content.Count();
                   FrameworkUnitTestAssertion.Assert(count == 2,
                       $"Fail: Created background form doesn't have expected count of controls, expected '2' but getting '{count}'");
                }
                finally
                {
                    // deleting created form
                    new ORM<ElementRegistration>().Delete(generatedId);
                    // removing template marker from background form
                    var dynamicOrm = new DynamicORM();
                    // Clears the template flag on the source form directly in the database,
                    // matched by entity name. Single quotes in the name are doubled for the SQL
                    // literal. This leaves the form unmarked after a failure between marking and
                    // unmarking, so the next run can mark it again.
                    dynamicOrm.RunQuery($"update element_registration set is_template = '0' where entity_name = '{templateDFName.Replace("'", "''")}'");
                }
            });
        }

        /// <summary>
        /// Covers the root container's background type on a new background form. It checks the
        /// defaults and image placement, alignment and stretch, then Transparent, then a solid
        /// color. After saving and reopening it sets a gradient, then creates and runs a regular
        /// form from the background and checks the gradient at design time and at runtime.
        /// </summary>
        [Test]
        public void RootContainerBackgroundTypeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var generatedId = null as string;
                // Stays null unless the runtime section creates a form; the finally block looks
                // the form up by this name.
                var newlyCreatedFormName = null as string;
                try
                {
                    var homePage = new HomePage(driver, BACKGROUND_FORM_DESIGNER_FOLDER_ID, "List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The layout is read right after creation to learn the root container id,
                    // which is used for every later lookup of the grid, including in the forms
                    // created from this one.
                    var formsDesigner = CreateBackgroundForm(driver, out generatedId, homePage,out string formName);
                    var formData = ConfigurationStorageService.Instance.GetByID(Helpers.LoginAndGetSessionUserContext(),generatedId);
                    var blob = ConfigurationStorageService.Instance.GetConfigurationData(Helpers.LoginAndGetSessionUserContext(), formData.ComponentRegistrationId);
                    FormSurface formViewModel = FormSurfaceHelpers.ReadSurface(blob, formData.ComponentRegistrationId, false, false);
                    var parentControlId = formViewModel.RootContainer.ComponentId;
                    // A freshly created background form has a GridLayout root, unlike BasicTest,
                    // which switches it to SilverGrid.
                    var parentGrid = formsDesigner.GetComponentByID<GridLayout>(parentControlId);
                    FrameworkUnitTestAssertion.Assert(parentGrid.IsLoaded,
                        "Fail: GridLayout root container is not loaded on newly created background form");
                    formsDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    formsDesigner.LeftSideBar.Explorer.NodeTree.Click("Root Container [GridLayout]");
                    formsDesigner.RightSideBar.WaitForLoading();
                    // Only the "View" group is expanded. The background editors are then addressed
                    // by data path such as "[View,BackgroundType]" rather than by label.
                    formsDesigner.RightSideBar.Properties.Expand(new string[] { "View" },
                        expandAllParentNodes: false);
                    ComboEditor backgroundTypeEditor =
                        formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>(
                            "[View,BackgroundType]");
                    var defaultValuedBackgroundType = backgroundTypeEditor.Text;
                    // "Transparent" is the expected default before any type is chosen.
                    FrameworkUnitTestAssertion.Assert(defaultValuedBackgroundType == "Transparent",
                        $"Fail: Not getting expected default selected background type for GridLayout root container, expected selected item as 'Transparent' but getting '{defaultValuedBackgroundType}'");
                    //checking for image type properties

                    backgroundTypeEditor.ClickOnDropDownButton();
                    // Three background types are expected; the test goes on to use Image,
                    // Transparent and Color.
                    backgroundTypeEditor.AssertListItemsCount(3,
                        "Fail: Not getting expected count of types under background type property for GridLayout root container");
                    backgroundTypeEditor.SelectItem("Image");
                    ImagePickerEditor imagePicker = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ImagePickerEditor>("[View,BackgroundImage]");
                    // The editors shown depend on the background type: with Image chosen, the
                    // image picker appears and the designer color editor must be gone.
                    FrameworkUnitTestAssertion.Assert(formsDesigner.RightSideBar.Properties.HasEditorByPath("[View,BackgroundDesignerColor]") == false,
                        $"Fail: Color picker editor is still displayed after selecting 'Image' as background type. ");
                    // Choosing the image goes through the picker dialog: the library source, a
                    // search for the icon, then Pick. The dialog must close before the editor is
                    // checked.
                    imagePicker.PickValue();
                    formsDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    ImagePickerDialog imagePickerDialog = new ImagePickerDialog(homePage, "Pick Image");
                    imagePickerDialog.SelectSource(JaltaTec.UnitTests.Web.PageModels.Dialogs.ImageSource.Library);
                    imagePickerDialog.SearchAndselectIcon("youtube-logo");
                    imagePickerDialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(imagePickerDialog.IsDialogClosed(),
                        $"Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");
                    // The editor is looked up again after the dialog instead of reusing the
                    // earlier reference, and its selected title is then asserted with a wait
                    // argument of 10.
                    imagePicker = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ImagePickerEditor>("[View,BackgroundImage]");
                    imagePicker.AssertSelectedImageTitle("youtube-logo_100_100.png",
                        "Fail: Selected image title is not matching on image picker editor.", 10);
                    // The expected CSS value wraps the image handler address in url(...). It is
                    // built from the current base URL so it matches whichever server the test runs
                    // against, and the file name in it matches the title asserted above.
                    var url = Helpers.GetBaseUrl();
                    var value = "url(\"" + url +
                                "/Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.material-d%7Cyoutube-logo_100_100.png&width=48&height=48\")";
                    parentGrid.AssertCssStyle("background-image", value ,
                        $"Fail: Given background image is not applied on GridLayout root container.", 10, true);
                    // setting value to horizontal and vertical alignment
                    ComboEditor horizontalAlignment =
                        formsDesigner.RightSideBar.Properties
                            .GetEditorByDataLabel<ComboEditor>(
                                "Background Horizontal Alignment");
                    ComboEditor verticalAlignemnt =
                        formsDesigner.RightSideBar.Properties
                            .GetEditorByDataLabel<ComboEditor>(
                                "Background Vertical Alignment");
                    // Both alignments are expected to default to "Center". The same local variable
                    // is reused for the vertical value, and vertical Center is checked on the grid
                    // as LabelVerticalAlignment.Middle.
                    var currentHorizontalValue = horizontalAlignment.GetCurrentValue();
                    FrameworkUnitTestAssertion.Assert(currentHorizontalValue == "Center",
                        $"Fail: 'Center' is not selected by default for 'Background Horizontal Alignment' property.");
                    currentHorizontalValue = verticalAlignemnt.GetCurrentValue();
                    FrameworkUnitTestAssertion.Assert(currentHorizontalValue == "Center",
                        $"Fail: 'Center' is not selected by default for 'Background Vertical Alignment' property.");
                    parentGrid.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Center,
                        "Fail: Given background image to gridLayout root container is not horizontally aligned to given alignment.");
                    parentGrid.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Middle,
                        "Fail: Given background image to gridLayout root container is not vertically aligned to given alignment.");
                    // Each alignment list must hold three items. The pair is set to Left/Bottom
                    // and then Right/Top, and the rendered image position is checked after each
                    // change.
                    horizontalAlignment.ClickOnDropDownButton();
                    horizontalAlignment.AssertListItemsCount(3,
                        "Fail: Not getting expected count of items under 'Background Horizontal Alignment' list.");
                    horizontalAlignment.SelectItem("Left");
                    verticalAlignemnt.ClickOnDropDownButton();
                    verticalAlignemnt.AssertListItemsCount(3,
                        "Fail: Not getting expected count of items under 'Background Vertical Alignment' list.");
                    verticalAlignemnt.SelectItem("Bottom");
                    parentGrid.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Left,
                        "Fail: Given background image to gridLayout root container is not horizontally aligned to given alignment.");
                    parentGrid.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Bottom,
                        "Fail: Given background image to gridLayout root container is not vertically aligned to 'given alignment.");
                    horizontalAlignment.ClickOnDropDownButton();
                    horizontalAlignment.SelectItem("Right");
                    verticalAlignemnt.ClickOnDropDownButton();
                    verticalAlignemnt.SelectItem("Top");
                    parentGrid.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right,
                        "Fail: Given background image to gridLayout root container is not horizontally aligned to given alignment.");
                    parentGrid.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top,
                        "Fail: Given background image to gridLayout root container is not vertically aligned to given alignment.");
                    // asserting default value of background image for stretch
                    FrameworkUnitTestAssertion.Assert(parentGrid.IsBackgroundImageStretched() == false,
                        "Fail: Given background image is stretched by default.");
                    BoolEditor backgroundStretchedEditor =
                        formsDesigner.RightSideBar.Properties
                            .GetEditorByDataLabel<BoolEditor>(
                                "Background Image Stretch");
                    // stretching background image
                    backgroundStretchedEditor.Value = true;
                    parentGrid.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(parentGrid.IsBackgroundImageStretched(),
                        $"Fail: Given background image is not stretched after passing value as true to its 'Background Image Stretch' property.");
                    backgroundStretchedEditor.Value = false;
                    parentGrid.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(parentGrid.IsBackgroundImageStretched() == false,
                        $"Fail: Given background image is stretched after passing value as false to its 'Background Image Stretch' property.");
                    parentGrid.AssertHorizontalAlignedBackgroundImage(LabelAlignment.Right, "Fail: Given background image to gridLayout root container is not horizontally aligned to given alignment after setting value as false to its 'Background Image Stretch' property .");
                    parentGrid.AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment.Top, "Fail: Given background image to gridLayout root container is not vertically aligned to given alignment after setting value as false to its 'Background Image Stretch' property .");
                    //selecting 'Transparent' background type
                    backgroundTypeEditor.ClickOnDropDownButton();
                    // Choosing Transparent must remove both the color and the image editors. The
                    // first check waits so the panel has time to update; the second then reads
                    // immediately.
                    backgroundTypeEditor.SelectItem("Transparent");
                    FrameworkUnitTestAssertion.Assert(formsDesigner.RightSideBar.Properties.HasEditorByPathWithWait("[View,BackgroundDesignerColor]",5) == false, $"Fail: Color picker editor is still displayed after selecting 'Transparent' as background type.");
                    FrameworkUnitTestAssertion.Assert(formsDesigner.RightSideBar.Properties.HasEditorByPath("[View,BackgroundImage]") == false, $"Fail: Image picker editor is still displayed after selecting 'Transparent' as background type.");
                    // With Transparent chosen, the design surface is expected to render white,
                    // rgba(255, 255, 255, 1).
                    parentGrid.AssertCssStyle("background-color","rgba(255, 255, 255, 1)", "Fail: Expected background color is not applied on gridLayout root container after selecting 'Transparent' as background type.", 10, true);
                    //selecting 'Color' background type
                    backgroundTypeEditor.ClickOnDropDownButton();
                    backgroundTypeEditor.SelectItem("Color");
                    // Choosing Color brings up the designer color editor, which is looked up by
                    // path and opened with Pick.
                    ColorEditor designerEditor = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    designerEditor.Pick();
                    formsDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    ColorPickerDialog colorPickerDialog = new ColorPickerDialog(homePage,
                        "Pick Color");
                    // The hex input maps to the asserted RGBA: FF gives 255 red, 00 gives 0 green
                    // and 0 blue, and alpha is 1, so the preview must read rgba(255, 0, 0, 1).
                    colorPickerDialog.PickColor("#FF0000", 10);
                    colorPickerDialog.AssertCurrentColor("rgba(255, 0, 0, 1)");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), $"Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                    formsDesigner.WaitUntilSpinnerGone();
                    // The editor is fetched again after the dialog closes, and both its preview
                    // and the grid's background-color must show the picked red.
                    designerEditor = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    designerEditor.AssertSolidColorPreview("rgba(255, 0, 0, 1)", "after selecting a color.");
                    parentGrid.AssertCssStyle("background-color","rgba(255, 0, 0, 1)","Fail: Given background color is not applied on grid layout root container.", 2, true);
                    // Save and reopen. The grid is looked up again by the saved root id because
                    // the designer object was replaced, then the red background, the "Color" type
                    // and the editor preview are all checked on the reopened form.
                    formsDesigner.Header.ClickOnCloseIcon();
                    new ElementRegistrationDialog(formsDesigner, "Save Form").Save();
                    formsDesigner.WaitUntilSpinnerGone();
                    homePage = EditFormBackground(driver, formName, ref formsDesigner);
                    parentGrid = formsDesigner.GetComponentByID<GridLayout>(parentControlId);
                    FrameworkUnitTestAssertion.Assert(parentGrid.IsLoaded, "Fail: GridLayout root container is not loaded after editing the background form");
                    parentGrid.AssertCssStyle("background-color","rgba(255, 0, 0, 1)", "Fail: GridLayout root container does not has selected background color after editing it.", 2, true);
                    formsDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    formsDesigner.LeftSideBar.Explorer.NodeTree.Click("Root Container [GridLayout]");
                    formsDesigner.RightSideBar.WaitForLoading();
                    formsDesigner.RightSideBar.Properties.Expand(new string[] { "View" },expandAllParentNodes: false);
                    backgroundTypeEditor = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[View,BackgroundType]");
                    var backgroundValue = backgroundTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(backgroundValue == "Color", $"Fail: Not getting expected selected background type for gridLayout root container after editing it, expected selected item as 'Color' but getting '{backgroundValue}'");
                    designerEditor = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    designerEditor.AssertSolidColorPreview("rgba(255, 0, 0, 1)", "After editing the form background not getting selected background color.");
                    // Color is selected again so the picker can be reopened and switched to its
                    // gradient tab for a second color setting.
                    backgroundTypeEditor.ClickOnDropDownButton();
                    backgroundTypeEditor.SelectItem("Color");
                    designerEditor = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    designerEditor.Pick();
                    formsDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // This dialog is constructed on the designer page, whereas the first color
                    // dialog was constructed on the home page.
                    colorPickerDialog = new ColorPickerDialog(formsDesigner, "Pick Color");
                    colorPickerDialog.TabControl.SelectTab("Gradient Color");
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.TabControl.IsTabSelectedWithWait("Gradient Color",5),
                        "Fail: 'Gradient Color' tab is not selected on the Pick Color' dialog after clicking on it.");
                    // Sets gradient stop 0 to 9 and stop 1 to 91, then reads both back before
                    // picking.
                    colorPickerDialog.SetGradientColorValue(0, 9);
                    colorPickerDialog.SetGradientColorValue(1, 91);
                    colorPickerDialog.AssertGradientColorValue(0, 9,
                        "Fail: Not getting expected value under the first gradient color after entering value under the textbox.", 10);
                    colorPickerDialog.AssertGradientColorValue(1, 91,
                        "Fail: Not getting expected value under the second gradient color after entering value under the textbox.", 10);
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(),
                        $"Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                    formsDesigner.WaitUntilSpinnerGone();
                    designerEditor = formsDesigner.RightSideBar.Properties.GetEditorByDataPath<ColorEditor>("[View,BackgroundDesignerColor]");
                    designerEditor.AssertGradientColorPreview(9, 91,"after selecting gradient color.");
                    // The expected CSS shows how the stops are applied: 9 and 91 become
                    // color-stop(0.09, ...) and color-stop(0.91, ...), each value divided by 100,
                    // running from rgb(0, 0, 0) to rgb(255, 255, 255) between the points 0% 100%
                    // and 0% 0%.
                    var expectedCssValue = "-webkit-gradient(linear, 0% 100%, 0% 0%, color-stop(0.09, rgb(0, 0, 0)), color-stop(0.91, rgb(255, 255, 255)))";
                    parentGrid.AssertCssStyle("background-image",expectedCssValue , $"Fail: Selected gradient background color is not applied on grid layout root container at design time.", 2, true);
                    // The gradient is saved, so the forms created from this background below start
                    // from the saved gradient.
                    formsDesigner.Header.ClickOnCloseIcon();
                    new ElementRegistrationDialog(formsDesigner, "Save Form").Save();
                    formsDesigner.WaitUntilSpinnerGone();
                    //isRuntimeChecking
                    homePage = new HomePage(driver);
                    var viewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsRowPresent(formName, 10), $"Fail: '{formName}' form is not present.");
                    // The background form's "Create Form" row action opens a property-grid dialog
                    // for making a regular form from it.
                    viewerPart.ReportViewer.GridView.ExecuteActionForRow(formName, "Create Form");
                    formsDesigner.WaitUntilSpinnerGone();
                    PropertyGridDialog createFormPopup = new PropertyGridDialog(homePage, "Create Form", useRootProperty: true, enableOverlayForAllNodes: true);
                    StringEditor nameEditor = createFormPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    // A unique name keeps reruns from colliding, and it is stored in the outer
                    // variable so the finally block can find and delete the form.
                    newlyCreatedFormName = WebTestsHelper.GetUniqueText("Form");
                    nameEditor.Clear();
                    nameEditor.Text = newlyCreatedFormName;
                    ComboEditor behaviorComboEditor =
                        createFormPopup.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Behavior");
                    behaviorComboEditor.ClickOnDropDownButton();
                    // Only "Form" and "Simple Form" are expected as behaviors; the default is
                    // submitted unchanged.
                    behaviorComboEditor.AssertListItems(new[] {"Form", "Simple Form"});
                    createFormPopup.SubmitValueOnPropertyGrid();
                    homePage.WaitUntilSpinnerGone();
                    FormDesigner formDesigner = new FormDesigner(driver);
                    formDesigner.Header.AssertEntityName(newlyCreatedFormName, "Fail: Correct form name is not displayed on designer header, when creating form using 'Create Form' action of BG form.");
                    // The new form's root is looked up under the background's root id and must
                    // show the same gradient CSS, so the background's root and its styling carry
                    // into the created form.
                    var tempGrid = formDesigner.GetComponentByID<GridLayout>(parentControlId);
                    tempGrid.AssertCssStyle("background-image", expectedCssValue, "Fail: Form created using 'Create Form' action of BG form does not has expected background with gradient color.", 2, true);
                    formDesigner.Header.ClickOnCloseIcon();
                    formDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsRowPresent(newlyCreatedFormName, 10), $"Fail: '{newlyCreatedFormName}' form is not present.");
                    // Running the new form opens it in a form dialog, and the root grid must show
                    // the gradient there as well, outside the designer.
                    viewerPart.ReportViewer.GridView.ExecuteActionForRow(newlyCreatedFormName, "Run Form");
                    formsDesigner.WaitUntilSpinnerGone();
                    FormDialog formDialog = new FormDialog(homePage);
                    tempGrid = formsDesigner.GetComponentByID<GridLayout>(parentControlId);
                    FrameworkUnitTestAssertion.Assert(tempGrid.IsLoaded,
                        "Fail: GridLayout root container is not loaded on the background form");
                    tempGrid.AssertCssStyle("background-image",expectedCssValue , $"Fail: Selected gradient background color is not applied on grid layout root container at runtime.", 2, true);
                }
                finally
                {
                    // delete created froms
                    var selfORM = new ORM<ElementRegistration>();
                    // The regular form's id is never returned by the UI, so it is fetched by
                    // folder and name. The null-conditional gives null when no row matches, for
                    // example when the runtime section was never reached.
                    var id = selfORM.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, BACKGROUND_FORM_DESIGNER_FOLDER_ID), new FieldWhereCondition("entity_name", QueryMatchType.Equals, newlyCreatedFormName) }, false, false).FirstOrDefault()?.GetEntityId();
                    // Deletes the created background form and then the regular form made from it.
                    selfORM.Delete(generatedId);
                    selfORM.Delete(id);
                }
            });
        }

        #region Helpers
        /// <summary>
        /// Walks the portal's All menu, then Create Form, Create New, the Form Background category
        /// and the built-in "Form Background" template to create a uniquely named background form.
        /// The id is then found by name within the folder, so homePage must be showing that folder.
        /// The designer is returned only after its header shows the new name and its spinner is
        /// gone.
        /// </summary>
        private static BackgroundFormDesigner CreateBackgroundForm(RemoteWebDriver driver, out string backgroundFormId, HomePage homePage, out string backgroundFormName)
        {
            var actionBar = new PortalActionsBar(homePage);
            actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
            var actionMenu = new ContextMenu(driver);
            FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5),
                $"Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
            FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Create Form", 5),
                $"Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
            actionMenu.ClickOnAction("Create Form");
            // The either-or dialog is answered with "Create New" and gives back the entity dialog
            // for choosing the category and template.
            CreateEntityDialog createFormDialog = new EitherOrDialog(homePage, "Create Form").Create<CreateEntityDialog>("Create New");
            createFormDialog.SelectCategory("Form Background");
            FrameworkUnitTestAssertion.Assert(createFormDialog.GetActiveCategory() == "Form Background",
                $"Fail: On 'Create Form' dialog 'Form Background' entity list is not selected after clicking on it, getting selected entity category as '{createFormDialog.GetActiveCategory()}'");
            // Selects the built-in default template; the GridLayout root that
            // RootContainerBackgroundTypeTest expects comes from this choice.
            createFormDialog.SelectTemplate("Form Background");
            CreateEntityNameDialog createEntityNameDialog =
                new CreateEntityNameDialog(homePage, "Create Form Background");
            // A unique name is what makes the name lookup below pick out this form; FirstOrDefault
            // takes the first match from the folder.
            backgroundFormName = WebTestsHelper.GetUniqueText("FormBackground");
            createEntityNameDialog.Name = backgroundFormName;
            createEntityNameDialog.Create();
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
            // The out id is set only here, after the form exists; a failed assertion above throws
            // before the caller ever gets an id.
            backgroundFormId = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(Helpers.LoginAndGetSessionUserContext(), BACKGROUND_FORM_DESIGNER_FOLDER_ID, backgroundFormName).FirstOrDefault().GetEntityId();
            var backgroundFormsDesigner = new BackgroundFormDesigner(driver);
            FrameworkUnitTestAssertion.Assert(backgroundFormsDesigner.Header.DesignerEntityName == backgroundFormName, $"Fail: Correct background form name is not displayed on designer header, expected '{backgroundFormName}' but getting '{backgroundFormsDesigner.Header.DesignerEntityName}'");
            backgroundFormsDesigner.WaitForPortalSpinner();
            return backgroundFormsDesigner;
        }

        /// <summary>
        /// Reopens a saved background form from the folder grid with its "Edit Form Background" row
        /// action, replaces the caller's designer through the ref parameter, and returns a new
        /// HomePage for the page it opened from.
        /// </summary>
        private static HomePage EditFormBackground(RemoteWebDriver driver, string backgroundFormName, ref BackgroundFormDesigner designer)
        {
            // A new HomePage built on the current page; the report viewer is switched to Grid mode
            // so the row can be found by name.
            var homePage = new HomePage(driver);
            var viewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            viewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            FrameworkUnitTestAssertion.Assert(viewerPart.ReportViewer.GridView.IsRowPresent(backgroundFormName, 10),
                "Fail: 'Basic Form Background' background form designer folder is not present under 'Form Designer' " + "Designer Project".ToLower() + ".");
            viewerPart.ReportViewer.GridView.ExecuteActionForRow(backgroundFormName, "Edit Form Background");
            // The spinner wait goes through the old designer reference before it is replaced, so
            // the new designer object is built only after the edit view has loaded.
            designer.WaitUntilSpinnerGone();
            designer = new BackgroundFormDesigner(driver);
            // The header name must match, which confirms the reopened designer belongs to the
            // intended form.
            FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == backgroundFormName, $"Fail: Correct background form name is not displayed on designer header, expected '{backgroundFormName}' but getting '{designer.Header.DesignerEntityName}'");
            return homePage;
        }
        #endregion
    }
}
