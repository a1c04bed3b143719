using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Controls;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using NorbeTix.UI.Forms;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    /// <summary>
    /// This test class contains the test cases of the Form designer functionality like Drag and Drop of controls on the surface, validating properties of controls etc...
    /// Objective : To  login to the website and verify the functionality of Form  designer.
    /// Steps: i) Open URL and verify title of the page.
    ///        ii) Enter username and password and log in, and verify the home page is being loaded.
    /// </summary>    
    [TestFixture]
    public partial class FormDesignerWebTest : BaseUnitTest
    {

        #region Test Cases

        /// <summary>
        /// Validating help message key property
        /// </summary>
        [Test]
        public void HelpMessageKeyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Open the form designer of the 'Form Designer Project' folder.
                var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "8af296b7-1a8b-11ea-97e1-902b34399dbf", "formId", "admin@example.com", "PASSWORD_PLACEHOLDER");
                formDesigner.WaitForPortalSpinner();
                formDesigner.Header.AssertEntityName("Form Template Testing", "Fail: Correct form designer is not loaded.");

                #region Unsaved form
                // Everything up to the finally block depends on the previous step's state: the key
                // is typed but not saved, then saved, then given help text, then cleared, then
                // deleted. Reordering these steps changes what each presence check means.
                try
                {
                    // Toggle the explorer tab in left sidebar to search 'Button' and selecting it.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button", true, 5, false), "Fail: 'Button' node is not present under 'Explorer' tab.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Button");
                    formDesigner.RightSideBar.WaitForLoading();

                    // Expanding the Help message key section to view the Help widget.
                    formDesigner.RightSideBar.Properties.Expand(new[] { "Help" }, false);

                    // Setting the value in Help Message Key text field.
                    var helpMessageKey = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Help Message Key");
                    helpMessageKey.Text = "HelpTest";
                    FrameworkUnitTestAssertion.Assert(helpMessageKey.MatchTextWithWait("HelpTest"), "Fail: 'Help Message Key' property does not has given value after entering value in it.");

                    // Opening the Help Message Key list to check for the added key.
                    var homePage = new HomePage(driver, new HomePageOptions() { FolderId = "SYSTEM/HELP" });
                    homePage.WaitUntilSpinnerGone();

                    var rvp = homePage.GetComponentByID<ReportViewerPart>("b158947c-ee08-446f-9885-0c91891211e8");
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // A negative check: the key typed at line 79 was never saved, so it must not
                    // exist in the help list yet. The 2 passed here is not passed to the later
                    // presence checks.
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.IsRowPresent("HelpTest", 2), "Fail: 'HelpTest' help key is present under 'System/System Data/Help' folder even when form is not saved.");

                    // Reloading the form.
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "8af296b7-1a8b-11ea-97e1-902b34399dbf", "formId", "admin@example.com", "PASSWORD_PLACEHOLDER");
                    formDesigner.WaitUntilSpinnerGone();

                    // Toggle the explorer tab in left sidebar to search 'Button' and selecting it.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button", true, 5, false), "Fail: 'Button' node is not present under 'Explorer' tab.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Button");
                    formDesigner.RightSideBar.WaitForLoading();

                    // Expanding the Help message key section to view the Help widget.
                    formDesigner.RightSideBar.Properties.Expand(new[] { "Help" }, false);

                    // Setting the value in Help Message Key text field.
                    helpMessageKey = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Help Message Key");
                    helpMessageKey.Text = "HelpTesting";
                    FrameworkUnitTestAssertion.Assert(helpMessageKey.MatchTextWithWait("HelpTesting"), "Fail: 'Help Message Key' property does not has given value after entering it.");

                    // Save the form.
                    formDesigner.Header.Save();
                    // Saving opens a registration dialog that has to be confirmed before the save
                    // completes; WaitForSaving must follow so the help list is not read before the
                    // key is stored.
                    new ElementRegistrationDialog(formDesigner, "Save Form").Save();
                    formDesigner.Header.WaitForSaving();

                    // Opening the HelpMessage key list to check for added Key.
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = "SYSTEM/HELP" });
                    homePage.WaitUntilSpinnerGone();

                    rvp = homePage.GetComponentByID<ReportViewerPart>("b158947c-ee08-446f-9885-0c91891211e8");
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsRowPresent("HelpTesting"), "Fail: 'HelpTesting' help key is not present under 'System/System Data/Help' folder when entered new help message key and saved the form.");

                    // Update help message when help message key is added through form designer.
                    rvp.ReportViewer.GridView.ExecuteActionForRow("HelpTesting", "Set Help Text");
                    var helpTextHandler = new StringActionHandler(homePage, GetTextType.Help, "Help Text");
                    // A key created through the designer starts with no help text, so the handler
                    // must read back as empty before text is set.
                    FrameworkUnitTestAssertion.Assert(helpTextHandler.Text == string.Empty, $"Fail: Help Text of newly added help message key is not matched, expected value as '{string.Empty}', but getting '{helpTextHandler.Text}'.");
                    helpTextHandler.Text = "Help Automation Testing";
                    helpTextHandler.ClickOnOkButton();
                    FrameworkUnitTestAssertion.Assert(helpTextHandler.IsDialogClosed(), "Fail: 'Help Text' dialog does not closed after clicking on the save button.");

                    // Waiting for the spinner before navigating lets the help text save finish;
                    // otherwise the form could run before the message is stored.
                    homePage.WaitUntilSpinnerGone();
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = FORM_DESIGNER_FOLDER_ID, PageName = "List" });
                    homePage.WaitUntilSpinnerGone();
                    rvp = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsRowPresent("Form Template Testing"), $"Fail: 'Form Template Testing' form is not present on the 'Form Designer' {"Designer Project".ToLower()}.");
                    rvp.ReportViewer.GridView.ExecuteActionForRow("Form Template Testing", "Run Form");

                    var formDialog = new FormDialog(homePage);
                    var button = formDialog.GetComponentByID<SilverButton>("8f18aeae-2e6d-4e5a-bc9b-b02057d92c5f");
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on the form");
                    button.AssertUntilTextMatch("Button", "Fail: Button control does not has given text.");
                    var helpMessage = button.HelpMessage;
                    // The help message is read with a trailing CRLF, so the comparison includes
                    // "\r\n" and a plain "Help Automation Testing" would not match.
                    FrameworkUnitTestAssertion.Assert(helpMessage == "Help Automation Testing\r\n", $"Fail: Button control does not has expected help message, expected help message as 'Help Automation Testing' and but getting '{helpMessage}'");

                    formDialog.CloseFormDialog();
                    FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), "Fail: Form dialog does not get closed after closing it.");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    rvp.ReportViewer.GridView.ExecuteActionForRow("Form Template Testing", "Edit Form");

                    // Reloading the form.
                    formDesigner = new FormDesigner(driver, 0);
                    formDesigner.Header.AssertEntityName("Form Template Testing", "Fail: Correct form designer is not loaded.");
                    formDesigner.WaitUntilSpinnerGone();

                    // Toggle the explorer tab in left sidebar to search 'Button' and selecting it.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button", true, 5, false), "Fail: 'Button' node is not present under 'Explorer' tab.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Button");
                    formDesigner.RightSideBar.WaitForLoading();

                    // Expanding the Help message key section to view the Help widget.
                    formDesigner.RightSideBar.Properties.Expand(new[] { "Help" }, false);

                    // Validating the Help Message Key and deleting the entered value.
                    helpMessageKey = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Help Message Key");
                    FrameworkUnitTestAssertion.Assert(helpMessageKey.MatchTextWithWait("HelpTesting"), "Fail: 'Help Message Key' property does not has given value after editing it.");
                    // The typed key is cleared and "Pick Help Message Key" is used instead, so the
                    // later save keeps the existing key through the picker rather than creating a
                    // new one.
                    helpMessageKey.Clear();

                    // Setting value to the Pick Help Message Key and also validating the Help Message Key list if it contains the entered Help Message Key.
                    var pickHelpMessageKey = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Pick Help Message Key");
                    pickHelpMessageKey.Value = true;
                    var selectedHelpMessageKey = formDesigner.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[Help,SelectedHelpMessageKey]");
                    selectedHelpMessageKey.ClickOnDropDownButton();
                    // The picker lists saved keys, so this only passes if the save at line 111
                    // registered "HelpTesting".
                    FrameworkUnitTestAssertion.Assert(selectedHelpMessageKey.HasItem("HelpTesting"), "Fail: Added help message key is not present under the Help Message Key list.");

                    // Save the form.
                    formDesigner.Header.Save();
                    new ElementRegistrationDialog(formDesigner, "Save Form").Save();
                    formDesigner.Header.WaitForSaving();

                    // Opening the HelpMessage key list to check for added Key.
                    homePage = new HomePage(driver, new HomePageOptions() { FolderId = "SYSTEM/HELP" });
                    homePage.WaitUntilSpinnerGone();

                    rvp = homePage.GetComponentByID<ReportViewerPart>("b158947c-ee08-446f-9885-0c91891211e8");
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsRowPresent("HelpTesting"), "Fail: 'HelpTesting' help key is not present under 'System/System Data/Help' folder when entered new help message key and saved the form.");

                    // Validating the newly added Help Key through designer in the grid using delete function.
                    rvp.ReportViewer.GridView.ExecuteActionForRow("HelpTesting", "Delete Help");
                    // Deleting asks for confirmation; without clicking Yes the row stays and the
                    // next assertion fails.
                    var confirmBox = new ConfirmBoxDialog(homePage);
                    confirmBox.ClickYes();

                    // After Deleting the Help Key assert that the key is not present in Database
                    rvp.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.IsRowPresent("HelpTesting"), "Fail: 'HelpTesting'added help message key is still present under 'System/System Data/Help' folder after deleting it.");

                    // Reloading the form again to check if the Help Key is removed from the List after deleting it.
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "8af296b7-1a8b-11ea-97e1-902b34399dbf", "formId", "admin@example.com", "PASSWORD_PLACEHOLDER");
                    formDesigner.WaitUntilSpinnerGone();

                    // Toggle the explorer tab in left sidebar to search 'Button' and selecting it.
                    formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button", true, 5, false), "Fail: 'Button' node is not present under 'Explorer' tab.");
                    formDesigner.LeftSideBar.Explorer.NodeTree.Click("Button");
                    formDesigner.RightSideBar.WaitForLoading();

                    // Expanding the Help message key section to view the Help widget.
                    formDesigner.RightSideBar.Properties.Expand(new[] { "Help" }, false);

                    // Validating the Help Message Key list if it contains the newly added Help Message Key.
                    pickHelpMessageKey = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Pick Help Message Key");
                    pickHelpMessageKey.Value = true;
                    selectedHelpMessageKey = formDesigner.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[Help,SelectedHelpMessageKey]");
                    selectedHelpMessageKey.ClickOnDropDownButton();
                    // The picker must no longer offer the key once it has been deleted from the
                    // help list.
                    FrameworkUnitTestAssertion.Assert(!selectedHelpMessageKey.HasItem("HelpTesting"), "Fail: 'HelpTesting' help message key is not still present under the Help Message Key list after deleting it.");
                }
                finally
                {
                    //Remove the newly added Help Key from translations table
                    new ORM<TranslationEntity>().Delete(new WhereCondition[] { new FieldWhereCondition("string_to_translate", QueryMatchType.Equals, "HelpTesting") });
                }
                #endregion
            });
        }

        /// <summary>
        /// Verify the Image Button Controls is Aligned to Center after adding via Drag And Drop
        /// </summary>
        [Test]
        public void ImageAlignedToCenterTest()
        {
            // Declared outside the lambda so the surface read after saving can be kept after the
            // test body ends.
            FormSurface formSurface = null;
            WebTestRunner.RunTest((driver) =>
             {
                 // Open the Form Designer Homepage(DragAndDropTestForm) and wait for form designer to get loaded.  
                 var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID, "formId", "admin@example.com", "PASSWORD_PLACEHOLDER");
                 formDesigner.WaitUntilSpinnerGone();

                 // Get structure of the grid control on the surface.
                 var grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                 //Searching Image Controls and waiting for search tree loading
                 formDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Image";
                 formDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                 formDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();

                 // Each entry is the grid cell where the button with the same index in
                 // imageButtonName is dropped: index 0 goes to column 1, row 1, and index 4 goes
                 // to column 5, row 1. Both lists need the same length, because cells[i] is read
                 // for every name.
                 List<(int col, int row)> cells = new List<(int, int)>
                 {
                     (1 , 1),
                     (2 , 1),
                     (3 , 1),
                     (4 , 1),
                     (5 , 1)
                 };

                 // Dragging the Image Button Controls from toolbox to column(x) to verify image vertically aligned to center.
                 string[] imageButtonName = { "Previous Button Image", "Open URL Image Button", "Image Button", "Copy Text Image Button", "Event Image" };
                 // Each drop is checked for position before the next drop, so a control that lands
                 // in the wrong cell is reported by name.
                 for (var i = 0; i < imageButtonName.Count(); i++)
                 {
                     var (column, row) = cells[i];
                     var coordinates = grid.GetCellCoordinates(column, row);
                     formDesigner.LeftSideBar.ToolBox.DragAndDrop(imageButtonName[i], grid, coordinates);
                     grid.AssertControlPosition(imageButtonName[i], coordinates);
                 }

                 // Returning the GUIDs of the Image Buttons which we have added via Drag And Drop.
                 try
                 {
                     // The form is saved first because component ids are read from stored
                     // configuration, not from the page.
                     formDesigner.Header.Save();
                     new ElementRegistrationDialog(formDesigner, "Save Form").Save();
                     formDesigner.Header.WaitForSaving();

                     var configurationData = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), FORM_ID);
                     formSurface = FormSurfaceHelpers.ReadSurface(configurationData, FORM_ID);

                     // The names used to look up children differ from the toolbox names dropped
                     // above ("Image Previous Button" and "EventImageButton"). FirstOrDefault with
                     // ?. gives a null id when no child has the name, and the lookups below then
                     // get that null.
                     var imagePreviousButtonId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Image Previous Button")?.ComponentId;
                     var openURLImageButtonId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Open URL Image Button")?.ComponentId;
                     var imageButtonId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Image Button")?.ComponentId;
                     var copyTextImageButtonId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Copy Text Image Button")?.ComponentId;
                     var eventImageButtonId = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "EventImageButton")?.ComponentId;

                     // Image Button asserting image aligned center or not.  
                     var imagepreviousButton = formDesigner.GetComponentByID<SilverImagePreviousButton>(imagePreviousButtonId);
                     // The 2 is passed the same way to every alignment check, both in the designer
                     // and when the form runs.
                     imagepreviousButton.AssertImageAlignedToCenter(2);
                     var openURLImageButton = formDesigner.GetComponentByID<SilverImageButtonOpenURL>(openURLImageButtonId);
                     openURLImageButton.AssertImageAlignedToCenter(2);
                     var imageButton = formDesigner.GetComponentByID<SilverImageButton>(imageButtonId);
                     imageButton.AssertImageAlignedToCenter(2);
                     var copyTextImageButton = formDesigner.GetComponentByID<CopyTextImage>(copyTextImageButtonId);
                     copyTextImageButton.AssertImageAlignedToCenter(2);
                     var eventImageButton = formDesigner.GetComponentByID<EventImageButton>(eventImageButtonId);
                     eventImageButton.AssertImageAlignedToCenter(2);

                     // Closing the designer returns to the home page whose listing report is
                     // queried next.
                     formDesigner.Header.Close();
                     formDesigner.WaitUntilSpinnerGone();

                     //Open the form and find test form and run the form again to test by reloading again
                     var homepage = new HomePage(driver);
                     var listingReport = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                     listingReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                     FrameworkUnitTestAssertion.Assert(listingReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                     FrameworkUnitTestAssertion.Assert(listingReport.ReportViewer.GridView.IsRowPresent("DragAndDropTestForm"), $"Fail: 'DragAndDropTestForm' form is not present under 'Form Designer' {"Designer Project".ToLower()}.");
                     listingReport.ReportViewer.GridView.ExecuteActionForRow("DragAndDropTestForm", "Run Form");
                     homepage.WaitUntilSpinnerGone();

                     // The dialog is built from the home page where "Run Form" opened it, so the
                     // same component ids are looked up in the running form.
                     var formDialog = new FormDialog((BasePage)homepage);

                     // Asserting wether the image buttons are exist or not if exist asserting the image buttons are aligned to center or not.
                     imagepreviousButton = formDialog.GetComponentByID<SilverImagePreviousButton>(imagePreviousButtonId);
                     imagepreviousButton.AssertImageAlignedToCenter(2);
                     openURLImageButton = formDialog.GetComponentByID<SilverImageButtonOpenURL>(openURLImageButtonId);
                     openURLImageButton.AssertImageAlignedToCenter(2);
                     imageButton = formDialog.GetComponentByID<SilverImageButton>(imageButtonId);
                     imageButton.AssertImageAlignedToCenter(2);
                     copyTextImageButton = formDialog.GetComponentByID<CopyTextImage>(copyTextImageButtonId);
                     copyTextImageButton.AssertImageAlignedToCenter(2);
                     eventImageButton = formDialog.GetComponentByID<EventImageButton>(eventImageButtonId);
                     eventImageButton.AssertImageAlignedToCenter(2);
                 }
                 finally
                 {
                     // Revert the changes needed for the test RevertToCheckPoint
                     formDesigner.RevertToCheckPoint("CheckPointDragAndDropForm");
                 }
             });
        }

        /// <summary>
        /// Verify the Custom color property and Css Class selected from Css Style Manager are working as expected
        /// </summary>
        [Test]
        public void PreviewFormTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Open the form designer Homepage with test form(Form Designer Project) and wait for form designer to get loaded.
                var formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID, "formId", "admin@example.com", "PASSWORD_PLACEHOLDER");
                formDesigner.WaitUntilSpinnerGone();

                // Get structure of the grid control on the surface.
                var grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Dragging the Button Control from toolbox to column(2) to verify Button Text is changing or not.
                var coordinates = grid.GetCellCoordinates(2, 1);
                // The extra true argument is passed only for this drop; the image drops above omit
                // it.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Button", grid, coordinates, true);
                grid.AssertControlPosition("Button", coordinates);

                // Dropping the button selects it, so its properties are in the right sidebar once
                // it finishes loading.
                formDesigner.RightSideBar.WaitForLoading();
                var buttonText = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text");
                // The text box is cleared first so "Submit" replaces the default text instead of
                // being added to it.
                buttonText.Clear();
                buttonText.Text = "Submit";

                // The id is read from the element's data-component-id attribute because the button
                // was just dropped and has no fixed id. The selector picks the first SilverButton
                // on the surface, so only one should exist.
                var guid = WebElementHelper.GetAttributeValueOfElement(driver, "[data-component-name='SilverButton']", "data-component-id");

                // Open the preview and matching button text.
                formDesigner.Header.Preview();
                var preview = new PreviewDialog(formDesigner, "Preview");
                var button = preview.GetComponentByID<SilverButton>(guid);
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on the preview form.");
                button.AssertUntilTextMatch("Submit", "Fail: Not getting given text to button control on the preview form.");

                // Closing the preview dialog and asserting preview dialog gets closed or not.
                preview.Close();
                FrameworkUnitTestAssertion.Assert(preview.IsDialogClosed(), "Fail: 'Preview' dialog does not gets closed after clicking on the cross icon.");

                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                formDesigner.LeftSideBar.Explorer.NodeTree.WaitForTreeLoading();

                // Style sheets are a property of the surface, so the surface node is selected
                // before looking for the "Style Sheets" editor.
                formDesigner.LeftSideBar.Explorer.NodeTree.Click("Surface");
                formDesigner.RightSideBar.WaitForLoading();

                // Toggle the style sheet property to select the Css Style Manager.
                var styleSheetContainer = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<CheckListEditor>("Style Sheets");
                var selectStylesheet = new[] { "TestCSSFormControls" };
                // Toggling switches the item's state, so this assumes "TestCSSFormControls" starts
                // unselected; the next line checks the result.
                styleSheetContainer.ToggleSelectionOfItem(selectStylesheet);
                styleSheetContainer.AssertSelectedItems(selectStylesheet);

                // Search Button Control from nodetree of explorer and get All Properties of the button
                FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Explorer.NodeTree.IsNodeVisible("Button", true, 10, false), "Fail: 'Button' node is not present under 'Explorer' tab.");
                formDesigner.LeftSideBar.Explorer.NodeTree.Click("Button");

                formDesigner.RightSideBar.WaitForLoading();
                formDesigner.RightSideBar.Properties.Expand(new[] { "View" }, false);

                var cssClass = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Css Class");
                cssClass.ClickOnDropDownButton();
                // The list must be open before SelectItem can pick an entry; the 2 is passed to
                // IsListOpen.
                FrameworkUnitTestAssertion.Assert(cssClass.IsListOpen(2), "Fail: After clicking on its arrow icon list is not displayed.");
                // "MyButton" is offered only after the style sheet above has been selected.
                cssClass.SelectItem("MyButton");
                var selectedItem = cssClass.Text;
                FrameworkUnitTestAssertion.Assert(selectedItem == "MyButton", $"Fail: Not getting expected item as selected under 'CSS Class' list, expected selected item as 'MyButton' but getting '{selectedItem}'");

                // Set the Custom Text.
                buttonText = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Button Text");
                buttonText.Clear();
                buttonText.Text = "Done";

                // Open the preview again and assert the Custom button text, borderstypes,border-color,border-width,fontcolor,border-shape. 
                formDesigner.Header.Preview();
                preview = new PreviewDialog(formDesigner, "Preview");
                button = preview.GetComponentByID<SilverButton>(guid);
                button.AssertUntilTextMatch("Done", "Fail: Not getting given text to button control on the preview form.");
                button.AssertButtonStyle("border-style", "solid", "Fail: Expected border-style is not applied on button control under preview");
                // The expected values must match exactly as strings. Border color has an alpha of
                // 255 while the other colors have 1, so each string has to match what the browser
                // reports for that property.
                button.AssertButtonStyle("border-color", "rgba(255, 255, 0, 255)", "Fail: Expected border-color is not applied on button control under preview");
                button.AssertButtonStyle("border-width", "1px", "Fail: Expected border-width is not applied on button control under preview");
                button.AssertButtonStyle("color", "rgba(0, 128, 0, 1)", "Fail: Expected Font-Color is not applied on button control under preview");
                button.AssertButtonStyle("border-radius", "9px", "Fail: Expected border-radius is not applied on button control under preview");
                button.AssertButtonStyle("background-color", "rgba(255, 192, 203, 1)", "Fail: Expected background-color is not applied on button control under preview");
            });
        }
        #endregion
    }
}
