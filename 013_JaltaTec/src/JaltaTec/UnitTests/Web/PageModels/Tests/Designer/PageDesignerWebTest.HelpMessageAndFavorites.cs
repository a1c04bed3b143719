/*
 * Two browser-driven tests exercise the page designer, each inside one WebTestRunner.RunTest
 * session. HelpMessageKeyTest takes a help message key through its whole life on a TextBlock. The
 * key is typed in, found missing from the SYSTEM/HELP report before a save and present after it,
 * given help text that shows in Preview Page, picked from a combo, deleted, and finally gone from
 * that combo; a finally block removes the matching translation row. ControlAsFavoritesTest checks
 * the default toolbox Favorites, adds and renames Actions Bar as a session-only favorite, drops it
 * on a grid, reopens the designer without saving and unfavorites it. Each step relies on state
 * left by the steps before it, so their order matters.
 */
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Desi = JaltaTec.UnitTests.Web.PageModels.Designer;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class PageDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Works on the page with the fixed ID whose header reads 'Page Template Testing' and on
        /// its 'TextBlock [SilverTextBlock]' node, so that page must exist before the test runs.
        /// </summary>
        [Test]
        public void HelpMessageKeyTest()
        {
            // All navigation below shares this one driver, so each new page object takes over
            // whatever the browser is showing at that moment.
            WebTestRunner.RunTest(driver =>
            {

                // Page designer
                Desi.PageDesigner designer =
                    new Desi.PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID,
                        "fd1d54b0-1cd2-11ea-97e3-902b34399dbf");

                // Waits for the portal spinner before reading the header, because the entity name
                // is not reliable while the designer is still loading.
                designer.WaitForPortalSpinner();
                // Confirms the fixed page ID opened the expected page, so a wrong ID fails here
                // and not at a later node lookup.
                designer.Header.AssertEntityName("Page Template Testing", "Fail: Correct page designer is not loaded.");

                // The try/finally makes the translation cleanup below run even when an assertion
                // throws partway through.
                try
                {
                    // Page help message key is not present already when designer is loaded.
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    // The extra arguments to IsNodeVisible give the explorer tree time to fill
                    // after the toggle, instead of a single immediate check.
                    FrameworkUnitTestAssertion.Assert(
                        designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBlock [SilverTextBlock]", true, 5),
                        "Fail: 'TextBlock [SilverTextBlock]' node is not present under 'Explorer' tab.");
                    // Selecting the node is what loads its properties into the right side bar, so
                    // the wait and the Help expand must come after this click.
                    designer.LeftSideBar.Explorer.NodeTree.Click("TextBlock [SilverTextBlock]");
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "Help" });
                    // The editor is found by its visible data label, which only exists once the
                    // Help group has been expanded on the line above.
                    var helpMessageKeyEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Help Message Key");
                    // Clear must come before setting Text because the setter adds to existing
                    // content: in the favorites test, Text = "Test" on a field holding "Actions
                    // Bar" gives "Actions BarTest".
                    helpMessageKeyEditor.Clear();
                    helpMessageKeyEditor.Text = "PageHelpTest";
                    // MatchTextWithWait polls until the editor shows the value, so a slow UI
                    // update does not fail the check at once.
                    FrameworkUnitTestAssertion.Assert(helpMessageKeyEditor.MatchTextWithWait("PageHelpTest"), "Fail: 'Help Message Key' property does not has given value after entering value in it.");

                    // Page help message key is not saved already under system data folder.
                    HomePage homePage = new HomePage(driver, new HomePageOptions { FolderId = "SYSTEM/HELP" });
                    // Leaving the designer here does not save it, which is the premise of the
                    // absence check below.
                    homePage.WaitUntilSpinnerGone();
                    // This component ID is the report viewer on the SYSTEM/HELP page that lists
                    // help message keys; the same ID is used again for each later help check.
                    var rvp = homePage.GetComponentByID<ReportViewerPart>("b158947c-ee08-446f-9885-0c91891211e8");
                    // Switches to grid mode so the GridView row queries and row actions below
                    // apply.
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // Asserts the key typed into the unsaved page did not reach the help data,
                    // meaning a key is only registered when the page is saved.
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.IsRowPresent("PageHelpTest", 2), "Fail: 'PageHelpTest' help key is present under 'System/System Data/Help' folder even when page is not saved.");

                    // Page help message key is saved into data folder.
                    designer = new Desi.PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID,
                        "fd1d54b0-1cd2-11ea-97e3-902b34399dbf");
                    // Reopens the same page by ID in a fresh designer object, because the old
                    // object described the page before the browser navigated away.
                    designer.WaitUntilSpinnerGone();

                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(
                        designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBlock [SilverTextBlock]", true, 5),
                        "Fail: 'TextBlock [SilverTextBlock]' node is not present under 'Explorer' tab.");
                    designer.LeftSideBar.Explorer.NodeTree.Click("TextBlock [SilverTextBlock]");
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "Help" });
                    helpMessageKeyEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Help Message Key");
                    helpMessageKeyEditor.Clear();
                    // Uses a different key, 'PageHelpTesting', so the saved key can be told apart
                    // from 'PageHelpTest', which was typed but never saved.
                    helpMessageKeyEditor.Text = "PageHelpTesting";
                    FrameworkUnitTestAssertion.Assert(helpMessageKeyEditor.MatchTextWithWait("PageHelpTesting"), "Fail: 'Help Message Key' property does not has given value after entering it.");
                    // Saving takes three steps: the header Save opens the 'Save Page' registration
                    // dialog, its Save commits, and WaitForSaving blocks until the round trip
                    // ends.
                    designer.Header.Save();
                    ElementRegistrationDialog saveDialog = new ElementRegistrationDialog(designer, "Save Page");
                    saveDialog.Save();
                    designer.Header.WaitForSaving();

                    homePage = new HomePage(driver, new HomePageOptions { FolderId = "SYSTEM/HELP" });
                    homePage.WaitUntilSpinnerGone();
                    rvp = homePage.GetComponentByID<ReportViewerPart>("b158947c-ee08-446f-9885-0c91891211e8");
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // After the save the new key shows up as a row in the help report, showing
                    // that saving the page created it.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsRowPresent("PageHelpTesting"), "Fail: 'PageHelpTesting' help key is not present under 'System/System Data/Help' folder when entered new help message key and saved the page.");

                    // Runs the row's 'Set Help Text' action, which opens a short-text dialog
                    // titled 'Help Text' for that key.
                    rvp.ReportViewer.GridView.ExecuteActionForRow("PageHelpTesting", "Set Help Text");
                    StringActionHandler actionHandler =
                        new StringActionHandler(homePage, GetTextType.ShortText, "Help Text");
                    // A freshly created key must start with empty help text; the text set next is
                    // the value that should reach the control in preview.
                    FrameworkUnitTestAssertion.Assert(actionHandler.Text == string.Empty,
                        $"Fail: Help Text of newly added help message key is not matched, expected value as '{string.Empty}', but getting '{actionHandler.Text}'.");
                    actionHandler.Text = "Page Help Automation Testing";
                    // Clicking OK saves the text; the dialog-closed check and the spinner wait
                    // make sure the save has finished before navigating away.
                    actionHandler.ClickOnOkButton();
                    FrameworkUnitTestAssertion.Assert(actionHandler.IsDialogClosed(), "Fail: 'Help Text' dialog does not closed after clicking on the save button.");
                    homePage.WaitUntilSpinnerGone();

                    // Show page help file.
                    homePage = new HomePage(driver,
                        new HomePageOptions { FolderId = PAGE_DESIGNER_FOLDER_ID, PageName = "List" });
                    // The page list of PAGE_DESIGNER_FOLDER_ID is opened by name so the saved page
                    // can be previewed from its row.
                    homePage.WaitUntilSpinnerGone();
                    // This component ID is the report viewer listing the folder's designer pages;
                    // ControlAsFavoritesTest uses the same ID.
                    rvp = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsRowPresent("Page Template Testing"),
                        "Fail: 'Page Template Testing' page is not present on the 'Page Designer' " + "Designer Project".ToLower() + ".");
                    // Preview Page is reached only through the row context menu: right click,
                    // hover 'View', then click the sub action, with a check that each level
                    // appeared.
                    rvp.ReportViewer.GridView.ContextClickOnEntity("Page Template Testing");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after right clicking on 'Page Template Testing' page.");
                    contextMenu.HoverOnAction("View");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Preview Page"),
                        "Fail: 'Preview Page' sub action is not displayed after hovering on 'view' action.");
                    contextMenu.ClickOnSubAction("Preview Page");
                    PreviewDialog previewDialog = new PreviewDialog(homePage, "Preview Page");
                    // The component ID is the TextBlock's instance inside the previewed page, not
                    // the designer node label used in the explorer tree.
                    SilverTextBlock silverTextBlock =
                        previewDialog.GetComponentByID<SilverTextBlock>("de1231dd-9eab-4278-9101-06a9ab491e8e");
                    FrameworkUnitTestAssertion.Assert(silverTextBlock.IsLoaded,
                        "Fail: Text Block control is not loaded on the page.");
                    // Checks the static text first so the help message is only read from a fully
                    // rendered control.
                    silverTextBlock.AssertUntilTextMatch("It's a Template", "Fail: Text Block control doesn't has given static value.");
                    string actualHelpMessage = silverTextBlock.HelpMessage;
                    // The help message as read ends with a carriage return and line feed, so the
                    // comparison needs the trailing "\r\n"; the bare text 'Page Help Automation
                    // Testing' would not match.
                    FrameworkUnitTestAssertion.Assert(actualHelpMessage == "Page Help Automation Testing\r\n" , $"Fail: TextBlock control does not has expected help message, expected help message as 'Page Help Automation Testing' and but getting '{actualHelpMessage}'");
                    previewDialog.Close();
                    FrameworkUnitTestAssertion.Assert(previewDialog.IsDialogClosed(), "Fail: Preview Page dialog does not get closed after closing it.");
                    // Closing the preview returns to the page list, and the grid must be loaded
                    // again before the next row action.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");

                    // 'Edit Page' opens the designer for this row, so the PageDesigner is built
                    // without folder or page IDs and attaches to the designer already on screen;
                    // the name check confirms it.
                    rvp.ReportViewer.GridView.ExecuteActionForRow("Page Template Testing", "Edit Page");
                    designer = new Desi.PageDesigner(driver);
                    designer.Header.AssertEntityName("Page Template Testing", "Fail: Correct page designer is not loaded.");
                    designer.WaitUntilSpinnerGone();
                    // Page help message key is saved into data folder.
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(
                        designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBlock [SilverTextBlock]"),
                        "Fail: 'TextBlock [SilverTextBlock]' node is not present under 'Explorer' tab.");
                    designer.LeftSideBar.Explorer.NodeTree.Click("TextBlock [SilverTextBlock]");
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "Help" });
                    helpMessageKeyEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Help Message Key");
                    // Reading the key back after reopening shows the saved page kept
                    // 'PageHelpTesting' on the control.
                    FrameworkUnitTestAssertion.Assert(helpMessageKeyEditor.MatchTextWithWait("PageHelpTesting"), "Fail: 'Help Message Key' property does not has given value after editing it.");
                    // The typed key is cleared and 'Pick Help Message Key' is turned on, which
                    // switches the control to choose a key from the combo at data path
                    // [Help,SelectedHelpMessageKey].
                    helpMessageKeyEditor.Clear();
                    BoolEditor pickHelpMessageField = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Pick Help Message Key");
                    pickHelpMessageField.Value = true;
                    ComboEditor comboEditor = designer.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[Help,SelectedHelpMessageKey]");
                    comboEditor.ClickOnDropDownButton();
                    // The combo list offers keys that exist in the help data, so the saved key has
                    // to appear in it.
                    FrameworkUnitTestAssertion.Assert(comboEditor.HasItem("PageHelpTesting"), "Fail: Added help message key is not present under the Help Message Key list.");
                    // This save stores the control with no typed key and picking enabled, so the
                    // page no longer refers to the key before the key is deleted.
                    designer.Header.Save();
                    saveDialog = new ElementRegistrationDialog(designer, "Save Page");
                    saveDialog.Save();
                    designer.Header.WaitForSaving();

                    homePage = new HomePage(driver, new HomePageOptions { FolderId = "SYSTEM/HELP" });
                    homePage.WaitUntilSpinnerGone();
                    rvp = homePage.GetComponentByID<ReportViewerPart>("b158947c-ee08-446f-9885-0c91891211e8");
                    rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    // The key is still in the help data after the page stops using it, so it has
                    // to be removed here by hand.
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsRowPresent("PageHelpTesting"), "Fail: 'PageHelpTesting' help key is not present under 'System/System Data/Help' folder when entered new help message key and saved the page.");
                    // 'Delete Help' asks for confirmation, so the row is only removed after
                    // ClickYes; the spinner wait on the viewer lets the grid refresh before the
                    // absence check.
                    rvp.ReportViewer.GridView.ExecuteActionForRow("PageHelpTesting", "Delete Help");
                    ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(homePage);
                    confirmBoxDialog.ClickYes();
                    rvp.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(!rvp.ReportViewer.GridView.IsRowPresent("PageHelpTesting"), "Fail: 'PageHelpTesting'added help message key is still present under 'System/System Data/Help' folder after deleting it.");

                    // Pick help message key is bound into page.
                    designer = new Desi.PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID,
                        "fd1d54b0-1cd2-11ea-97e3-902b34399dbf");
                    // A fresh designer reloads the page so the combo lists keys from the current
                    // help data, not from before the delete.
                    designer.WaitUntilSpinnerGone();
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(
                        designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible("TextBlock [SilverTextBlock]", true, 5),
                        "Fail: 'TextBlock [SilverTextBlock]' node is not present under 'Explorer' tab.");
                    designer.LeftSideBar.Explorer.NodeTree.Click("TextBlock [SilverTextBlock]");
                    designer.RightSideBar.WaitForLoading();
                    designer.RightSideBar.Properties.Expand(new[] { "Help" });
                    pickHelpMessageField = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Pick Help Message Key");
                    // Turning picking on again is needed to show the combo; this change is not
                    // saved.
                    pickHelpMessageField.Value = true;
                    comboEditor = designer.RightSideBar.Properties.GetEditorByDataPath<ComboEditor>("[Help,SelectedHelpMessageKey]");
                    comboEditor.ClickOnDropDownButton();
                    // The deleted key must no longer be offered, which shows the combo list is
                    // built from the help data and not from what the page stored before.
                    FrameworkUnitTestAssertion.Assert(!comboEditor.HasItem("PageHelpTesting"), "Fail: 'PageHelpTesting' help message key is not still present under the Help Message Key list after deleting it.");
                }
                finally
                {
                    // Removes every TranslationEntity row whose string_to_translate equals
                    // 'PageHelpTesting', the only key this test saves, whether or not the in-test
                    // delete step was reached.
                    new ORM<TranslationEntity>().Delete(new FieldWhereCondition("string_to_translate",QueryMatchType.Equals, "PageHelpTesting"));
                }
            });
        }

        /// <summary>
        /// Assumes the toolbox starts with exactly the ten default favorites and that Actions Bar
        /// is not already one of them, so leftover favorites from another run would fail the first
        /// checks.
        /// </summary>
        [Test]
        public void ControlAsFavoritesTest()
        {
            // Uses PAGE_ID, GRID_ROOT_CONTAINER_ID and PAGE_DESIGNER_FOLDER_ID, declared on the
            // shared PageDesignerWebTest class.
            WebTestRunner.RunTest(driver =>
            {

                // Page designer
                Desi.PageDesigner designer =
                    new Desi.PageDesigner(driver, PAGE_DESIGNER_FOLDER_ID, PAGE_ID);

                // The toolbox tree is only read after the portal spinner is gone, so the favorite
                // counts below see the finished list.
                designer.WaitForPortalSpinner();

                //Added as Favorite by Default 
                designer.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount("Favorites", 10, "Fail: Not getting correct count of controls under Favorites.");
                // These ten names match the count of 10 asserted above: the count catches extra
                // entries, and the names catch a swapped entry.
                var expectedControls = new[]
                {
                    "Bars", "Display HTML", "Folder Activity Panel", "Image", "Label", "Lines", "Navigate To Folder",
                    "Open URL", "Pie", "Report Viewer"
                };
                designer.LeftSideBar.ToolBox.NodeTree.AssertChildNodes("Favorites", expectedControls, "Fail: Expected controls are not added as Favorites.");
                // Actions Bar must not be a favorite yet, otherwise the add step below would prove
                // nothing.
                FrameworkUnitTestAssertion.Assert(!designer.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Actions Bar"), "Fail: Actions Bar control is added as Favorites.");

                // Add control as a favorite
                designer.LeftSideBar.ToolBox.NodeTree.Expand("Actions");
                // Expanding a category loads its children into the tree, so the code waits before
                // checking the category is expanded and Actions Bar is visible.
                designer.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                
                FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsExpanded("Actions"), "Fail: 'Actions' category is not expanded after clicking on it.");
                FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Actions Bar"), "Fail: 'Actions Bar' control is not visible after expanding 'Actions' category.");
                // The star icon beside a toolbox node adds it to Favorites; the tree reloads,
                // hence the wait before checking.
                designer.LeftSideBar.ToolBox.ClickOnFavoriteStarIcon("Actions Bar");
                designer.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                // At this point the favorite still has its plain name; the rename happens in the
                // edit dialog next.
                FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", "Actions Bar"), "Fail: 'Actions Bar' node should be present inside 'Favorite Components' nodes");

                // Edit favorite
                designer.LeftSideBar.ToolBox.EditFavorites("Actions Bar");
                // 'Edit PageControl Favorite' is built as a column property editor dialog, which
                // sets how its property grid is read and submitted.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(designer, "Edit PageControl Favorite",
                    true, true)
                {
                    IsColumnPropertyEditorDialog = true
                };
                // OverrideName starts out holding the control name 'Actions Bar'.
                var nameField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("OverrideName");
                nameField.Text = "Test";
                // Because the setter appends, writing "Test" leaves 'Actions Bar' + 'Test' =
                // 'Actions BarTest', which becomes the name of the favorite.
                FrameworkUnitTestAssertion.Assert(nameField.MatchTextWithWait("Actions BarTest"), $"Fail: Not getting expected value under 'OverrideName' field at 'Add PageControl Favorite' dialog, expected 'Actions BarTest' but getting '{nameField.Text}'");
                var radioEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");
                // 'For This Session Only' keeps the favorite for the current session; the reopen
                // step below checks it outlives a designer that closes without saving.
                radioEditor.SelectOption("For This Session Only");
                FrameworkUnitTestAssertion.Assert(radioEditor.SelectedOption == "For This Session Only",
                    $"Fail: 'For This Session Only' option does not selected for 'Type Of Favorite' field, getting selected option as '{radioEditor.SelectedOption}'");
                propertyGridDialog.SubmitValueOnPropertyGrid();
                // Submitting closes the grid and the tree reloads with the renamed node, so the
                // closed check and the wait come before looking for 'Actions BarTest'.
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add FormControl Favorite' dialog does not get closed after submitting its value");
                designer.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();

                FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", "Actions BarTest"), "Fail: 'Actions Bar' control is not added as favorite with overridden name.");
                // Drag drop control into page.
                SilverGrid silverGrid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                // Takes the pixel coordinates of grid cell (2, 1) of the root container; the same
                // point is the drop target and the expected position.
                Point point = silverGrid.GetCellCoordinates(2, 1);
                designer.LeftSideBar.ToolBox.DragAndDrop("Actions BarTest", silverGrid, point);
                // AssertControlPosition looks the control up by the favorite's display name, so a
                // rename that failed would show up here as well.
                silverGrid.AssertControlPosition("Actions BarTest", point);

                // Revert page changes
                designer.Header.ClickOnCloseIcon();
                // Closing the designer with unsaved changes brings up 'Save Page'; DontSave throws
                // away the dropped control so the page stays as it was for other tests.
                ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(designer, "Save Page");
                elementRegistrationDialog.DontSave();
                designer.WaitUntilSpinnerGone();

                // Page designer
                HomePage homePage = new HomePage(driver);
                // After closing, the browser is back on the page list, so HomePage is built from
                // the current view with no options.
                var rvp = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded.");
                FrameworkUnitTestAssertion.Assert(rvp.ReportViewer.GridView.IsRowPresent("Page Template Testing"),
                    "Fail: 'Page Template Testing' page is not present under 'Page Designer' " + "Designer Project".ToLower() + ".");
                // 'Edit Page' opens a new designer for the same page without passing any IDs.
                rvp.ReportViewer.GridView.ExecuteActionForRow("Page Template Testing", "Edit Page");
                designer.WaitUntilSpinnerGone();

                // New designer is opened after clicking revert button.
                designer = new Desi.PageDesigner(driver);
                // The count is now 11, the ten defaults plus 'Actions BarTest', so the
                // session-only favorite outlived closing the designer without saving.
                designer.LeftSideBar.ToolBox.NodeTree.AssertChildNodeCount("Favorites", 11, "Fail: Not getting correct count of controls under Favorites after adding a control.");
                FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.HasChildrenNodes("Favorites", "Actions BarTest"), "Fail: 'Actions Bar' control is not added as favorite with overridden name when opening new designer without saving the page.");

                // Edit favorite
                designer.LeftSideBar.ToolBox.EditFavorites("Actions BarTest");
                // Reopens the edit dialog on the renamed favorite; OverrideName should still hold
                // the combined name written earlier.
                propertyGridDialog = new PropertyGridDialog(designer, "Edit PageControl Favorite", true, true)
                {
                    IsColumnPropertyEditorDialog = true
                };
                nameField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("OverrideName");
                FrameworkUnitTestAssertion.Assert(nameField.MatchTextWithWait("Actions BarTest"), $"Fail: Not getting expected value under 'OverrideName' field at 'Add PageControl Favorite' dialog, expected 'Actions BarTest' but getting '{nameField.Text}'");

                radioEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");
                // 'Unfavorite' is the TypeOfFavorite option that removes the entry, which returns
                // the toolbox to its ten defaults for later runs.
                radioEditor.SelectOption("Unfavorite");
                FrameworkUnitTestAssertion.Assert(radioEditor.SelectedOption == "Unfavorite",
                    $"Fail: 'Unfavorite' option does not selected for 'Type Of Favorite' field, getting selected option as '{radioEditor.SelectedOption}'");
                propertyGridDialog.SubmitValueOnPropertyGrid();
                // After submitting, the tree reloads; the final check asserts the renamed node is
                // gone from Favorites.
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add PageControl Favorite' dialog does not get closed after submitting its value");
                designer.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(!designer.LeftSideBar.ToolBox.NodeTree.HasChildNode("Favorites", "Actions BarTest"), "Fail: 'Actions Bar' control is still added as favorite with overridden name after removing it from favorites.");
            });
        }

    }

}
