/*
 * Browser tests, run through Selenium, for a web form designer: they drop toolbox items into the
 * designer's root grid, then check the result on screen, in dialogs and side panels, and in the
 * stored form. Each test calls WebTestRunner.RunTest, builds a FormDesigner page model from a
 * folder id and a form id, waits for the spinner, gets the root SilverGrid, and turns grid row and
 * column numbers into points used both to drop and to check controls. HeaderTest also reads the
 * stored form and checkpoint records on the server. Its sections build on the form state the
 * previous section saved, so their order matters, and a finally block cleans up.
 */
using System;
using System.Collections.Generic;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using NorbeTix.UI.Forms;
using System.Linq;
using TorveNor.ComponentData;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        #region Page Model Constant variables
        /// <summary>
        /// Id of the stored form that HeaderTest opens, saves and checks on the server again and
        /// again. Because the id is fixed, every run writes to the same stored form, which is why
        /// HeaderTest clears it in its finally block.
        /// </summary>
        private const string HEADER_TEST_FORM_ID = "eb66ee4e-bceb-11e9-a3ae-902b34bb47a3";
        /// <summary>
        /// Id of the stored form that LeftSidePanelTest opens. Its name, description, owner and
        /// tags must already hold the exact values that test compares against.
        /// </summary>
        private const string LEFTSIDE_TEST_FORM_ID = "9c99bd6b-bceb-11e9-a3ae-902b34bb47a3";
        #endregion

        /// <summary>
        /// Drops ten layout containers into the root grid and checks each one's position. It then
        /// opens the grid's "Add Columns" dialog and checks how the "Resize type" choice changes
        /// which size fields are shown.
        /// </summary>
        [Test]
        public void LayoutControls()
        {
            // The runner supplies the web driver. Every step, including the page model
            // construction, runs inside this callback.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the designer on the shared test form. The spinner wait comes before any
                // element is touched, so the grid lookup sees a loaded page.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
                formDesigner.WaitUntilSpinnerGone();
                // Get the reference of grid which is the root container of form designer and at the beginning of form.
                SilverGrid grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Search the toolbox for the grid container.
                formDesigner.LeftSideBar.ToolBox.SearchBox.Text = "Grid";
                // Submitting the search filters the toolbox tree. The tree-loading wait comes
                // before the visibility check, so the check reads the filtered tree rather than
                // the one shown before the search.
                formDesigner.LeftSideBar.ToolBox.SearchBox.Submit();
                formDesigner.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Grid", false, 2, false),
                    "Fail: Grid container is present under the toolbox of form designer.");

                #region Initialization
                // Cells are matched to control names by index: index i of this list receives the
                // control at index i of layoutControl. There are ten cells for ten names, rows 1
                // to 6 of column 1, then rows 2 to 5 of column 2. If the name list grows past this
                // list, the indexing throws ArgumentOutOfRangeException.
                var placementCells = new List<(int row, int column)>()
                {
                    (1,1), (2,1), (3,1), (4,1), (5,1), (6,1), // First column i.e. column number 1 of the containers
                    (2,2), (3, 2), (4,2), (5,2) // Second colum i.e. column number 2 of the containers
                };
                // Order matters, because each name's position picks its cell. For example, index
                // 6, "Horizontal Stack", lands in cell (2,2), and index 9, "Grid Layout", lands in
                // cell (5,2).
                var layoutControl = new List<string>()
                {
                    "Horizontal Split Panel",
                    "Vertical Split Panel",
                    "Scroll Panel",
                    "Header Container",
                    "Canvas",
                    "Vertical Stack",
                    "Horizontal Stack",
                    "Tab Container",
                    "Responsive Grid",
                    "Grid Layout"
                }.ToArray();
                #endregion

                // Test Case 1: Verify that we are able to drop the layout controls over the grid.
                for (int cellSequence = 0; cellSequence < layoutControl.Length; cellSequence++)
                {
                    // Splits the tuple for this index into the grid row and column.
                    var (rowNumber, columnNumber) = placementCells[cellSequence];
                    // The same point is both the drop target and the expected position in the
                    // assertion, so the two always refer to one spot.
                    Point containerCoordinate = grid.GetCellCoordinates(rowNumber, columnNumber);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop(layoutControl[cellSequence], grid, containerCoordinate, true);
                    // Checks that the control with this toolbox name now sits at the point it was
                    // dropped on. Each drop is checked before the next one starts.
                    grid.AssertControlPosition(layoutControl[cellSequence], containerCoordinate);
                }
                // The property editors are read only after the right sidebar has finished loading.
                formDesigner.RightSideBar.WaitForLoading();
                // Test case 2: To verify that We are able to add 'Resize' type editor to added container through property tab of right sidebar
                var linkEditorToAddColumn = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Columns");
                // Add on the "Columns" array editor opens the dialog that the next line finds by
                // its title, "Add Columns".
                linkEditorToAddColumn.Add();

                // Validate that 'Resize' type of column is selected by default
                var addColumnDialog = new PropertyGridDialog(formDesigner, "Add Columns");
                // This combo drives the rest of the test: the value chosen in it decides which
                // size fields the dialog's property grid shows.
                var containerTypeEditor = addColumnDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Resize type");
                // Read before any change, so it holds the dialog's default choice, which the test
                // expects to be "Resize".
                var selectedContainerType = containerTypeEditor.GetCurrentValue();
                FrameworkUnitTestAssertion.Assert(selectedContainerType == "Resize", $"Fail: 'Resize' is not selected as default type for column of grid container.");


                // Validate adding several columns and verify the options visibility of added containers
                FrameworkUnitTestAssertion.Assert(addColumnDialog.PropertyGrid.HasEditorByDataLabelWithWait("MinSize", 5),
                    "Fail: 'MinSize' field is not displayed when 'Resize' is selected as 'Resize type' property for column of grid container.");

                // The list is opened before the item count is checked. Three items are expected:
                // the default "Resize", plus "Grow" and "Fixed", which are selected below.
                containerTypeEditor.ClickOnDropDownButton();
                containerTypeEditor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Resize type' " +
                    "property list for column of grid container.");

                // After "Grow" is chosen, the test waits for the spinner and then expects
                // "MinSize" to be gone. Absence uses the plain check, while presence elsewhere
                // uses the waiting variant, which gives the field time to appear.
                containerTypeEditor.SelectItem("Grow");
                addColumnDialog.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(!addColumnDialog.PropertyGrid.HasEditorByDataLabel("MinSize"),
                    "Fail: 'MinSize' field is displayed even when 'Grow' is selected as 'Resize type' property for column of grid container.");

                // Verify the default value for Min Size and Max Size fields
                containerTypeEditor.ClickOnDropDownButton();
                // The dropdown is opened again before this selection, the same way it was before
                // "Grow".
                containerTypeEditor.SelectItem("Fixed");
                addColumnDialog.WaitUntilSpinnerGone();
                // "Fixed" must bring "MinSize" back, just as "Resize" showed it.
                FrameworkUnitTestAssertion.Assert(addColumnDialog.PropertyGrid.HasEditorByDataLabelWithWait("MinSize", 5),
                    "Fail: 'MinSize' field is not displayed when 'Fixed' is selected as 'Resize type' property for column of grid container.");
                // Both editors are fetched after "Fixed" is selected, so they refer to the fields
                // shown for that type.
                var maxSizeEditor = addColumnDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("MaxSize");
                var minSizeEditor = addColumnDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("MinSize");

                // Both size fields must start empty. MatchTextWithWait retries up to the given
                // limit, and the failure message shows the text read at that moment.
                FrameworkUnitTestAssertion.Assert(maxSizeEditor.MatchTextWithWait(string.Empty, 10), "Fail: Not getting correct default value for Max Size field, " +
                    $"expected '{string.Empty}' but getting '{maxSizeEditor.Text}'.");
                FrameworkUnitTestAssertion.Assert(minSizeEditor.MatchTextWithWait(string.Empty, 10), "Fail: Not getting correct default value for Min Size field, " +
                    $"expected '{string.Empty}' but getting '{minSizeEditor.Text}'.");
            });
        }

        /// <summary>
        /// Drops nine controls from the toolbox's "other" category into the root grid, checks each
        /// position, then selects cell (1,1) and checks the names of the first two drops.
        /// </summary>
        [Test]
        public void OtherControls()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
                formDesigner.WaitUntilSpinnerGone();
                // Get the reference of grid which is the root container of form designer and at the beginning of form.
                SilverGrid grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                #region Initialization
                // Nine cells matched by index to the nine names below: rows 1 to 8 of column 1,
                // then (1,2). For example, the ninth name, "JSStyledActionControl", goes to cell
                // (1,2).
                var placementCells = new List<(int row, int column)>()
                {
                    (1,1), (2,1), (3,1), (4,1), (5,1), (6,1), (7,1), (8,1), (1,2)
                };
                var layoutControl = new List<string>()
                {
                    "Mixed Type Repeater Control",
                    "Merge Editor",
                    "Compact Merge Editor",
                    "JSActionControl",
                    "StringArrayJsDataControlWithDifferentOutputData",
                    "StringArrayJsDataControlWithoutDifferentOutputData",
                    "JsDataControl",
                    "JsDataControlWithCssStyle",
                    "JSStyledActionControl"
                }.ToArray();
                #endregion

                // Test Case : Verify that we are able to drag and drop following 'other' category controls from toolbox with its icons 
                /* 1. Mixed Type Repeater Control
                 * 2. Merge Editor
                 * 3. Compact Merge Editor
                 * 4. JSActionControl
                 * 5. StringArrayJsDataControlWithDifferentOutputData
                 * 6. StringArrayJsDataControlWithoutDifferentOutputData
                 * 7. JsDataControl
                 * 8. JsDataControlWithCssStyle
                 * 9. JSStyledActionControl
                 */
                for (int cellSequence = 0; cellSequence < layoutControl.Length; cellSequence++)
                {
                    // Same pairing as in LayoutControls: the row and column at this index choose
                    // where the name at the same index is dropped.
                    var (row, column) = placementCells[cellSequence];
                    Point containerCoordinate = grid.GetCellCoordinates(row, column);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop(layoutControl[cellSequence], grid, containerCoordinate, true);
                    grid.AssertControlPosition(layoutControl[cellSequence], containerCoordinate);
                }
                // Toggles the left toolbox panel and waits for the spinner before the grid cell is
                // clicked, so the click lands after the side bar has finished changing.
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                formDesigner.WaitUntilSpinnerGone();
                // Clicking the cell selects it. The right sidebar is then allowed to load before
                // names are checked.
                grid.ClickOnCell(1, 1);
                formDesigner.RightSideBar.WaitForLoading();
                // Checks the first two drops by name: "Mixed Type Repeater Control" at (1,1) and
                // "Merge Editor" at (2,1).
                grid.AssertControlsName(grid.GetCellCoordinates(1, 1), layoutControl[0]);
                grid.AssertControlsName(grid.GetCellCoordinates(2, 1), layoutControl[1]);
            });
        }

        /// <summary>
        /// Checks the Info panel's general values for a form that already exists with them, then
        /// adds a comment and deletes it again through the Comments tab.
        /// </summary>
        [Test]
        public void LeftSidePanelTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the stored form whose info values the assertions below expect, not the
                // shared FORM_ID form.
                FormDesigner formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, LEFTSIDE_TEST_FORM_ID);
                formDesigner.WaitUntilSpinnerGone();
                // Get the reference of grid which is the root container of form designer and we are using existing form having value of form details which is to be verified.
                SilverGrid grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);

                // Test Case 0: Add a control to the form using D & D, which is required to execute other test cases of this test fixture.
                Point controlCoordinates = grid.GetCellCoordinates(2, 1);
                // Drops one Text Box at row 2, column 1, and checks its position before the Info
                // panel is opened.
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", grid, controlCoordinates, true);
                grid.AssertControlPosition("Text Box", controlCoordinates);

                // Test Case : Verify that we are able to access the General section of Info Panel of Form Designer to manipulate the below values. 
                /* 1. Form Name
                 * 2. Form Description
                 * 3. Form Owner
                 * 4. Form Tags
                 * 5. We are able to add the comments to form successfully.
                 * 6. We are able to delete the comments from form successfully.
                 */
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Info);

                // Validate that Entity name of form matches in General section of Info tab.
                var actualEntityName = formDesigner.LeftSideBar.InfoSection.Name;
                // The expected form name is the same text as the test method's name.
                FrameworkUnitTestAssertion.Assert(actualEntityName == "LeftSidePanelTest", $"Form name does not match in form designer info section. Expected is 'LeftSidePanelTest' and actual is '{actualEntityName}'");

                // Validate that Description of form matches in General section of Info tab.
                var actualDescription = formDesigner.LeftSideBar.InfoSection.Description;
                var expectedtDescription = "This form used for the smoke test of form designer";
                // The description must match the stored text exactly, since the comparison uses
                // ==.
                FrameworkUnitTestAssertion.Assert(actualDescription == expectedtDescription, $"Form description does not match in form designer info section. Expected is '{expectedtDescription}' and actual is '{actualDescription}'");

                // Validate that Owner of form matches in General section of Info tab.
                var actualOwner = formDesigner.LeftSideBar.InfoSection.Owner;
                // The owner is compared to a fixed account value stored with the form.
                FrameworkUnitTestAssertion.Assert(actualOwner == "admin@sample.example", $"Owner value of form does not match in form designer info section. Expected is 'admin@sample.example' and actual is '{actualOwner}'");

                // Validate that existing tags of form matches with whatever tags set in General section of Info tab
                formDesigner.LeftSideBar.InfoSection.CompactTagControl.AssertSelectedTags("Tag value of form does not match in form designer info section", "Test Form");

                // Test Case : Verify that we have comments functionality available under Info panel of form designer where we are able to add and delete the comments.
                formDesigner.LeftSideBar.InfoSection.TabControl.SelectTab("Comments");
                // The tab's page model is taken after the tab is selected, so it binds to the tab
                // now shown.
                Comments commentTab = formDesigner.LeftSideBar.InfoSection.GetTabData<Comments>("Comments");
                // AddComment returns the dialog used to enter the title and description.
                TitleAndDescriptionHandler commentDialog = commentTab.AddComment();
                commentDialog.Title = "Test Comment";
                // Focus is tabbed out after each field is filled and before OK is clicked.
                commentDialog.Tabout();
                commentDialog.Description = "Testing add comment";
                commentDialog.Tabout();
                commentDialog.ClickOnOkButton();
                // The comments are read only after the add dialog has closed.
                formDesigner.WaitUntil(() => commentDialog.IsDialogClosed());

                var expectedComments = "Test Comment";
                // This snapshot is taken before the polling below, so the failure message shows
                // the value from that moment, not the value from the last poll.
                var actualComments = commentTab.Value;
                bool isCommentAdded = false;
                // Polls the comments text until it contains the new title. The closure keeps the
                // last result in the flag, and the assertion checks that flag.
                formDesigner.WaitUntil(() =>
                {
                    isCommentAdded = commentTab.Value.Contains(expectedComments);
                    return isCommentAdded;
                });
                FrameworkUnitTestAssertion.Assert(isCommentAdded, $"Fail: Actual comments - '{actualComments}' does not contains added comment - '{expectedComments}'.");

                // Delete comment
                ConfirmActionHandler confirmDelete = commentTab.DeleteComment("Test Comment");
                // Confirming the prompt that DeleteComment opened carries out the deletion.
                confirmDelete.ClickOnOkButton();
                formDesigner.WaitUntil(() => commentDialog.IsDialogClosed());

                bool isCommentDeleted = false;
                // Polls until the comment title is no longer in the comments text. The flag holds
                // the last poll's result for the assertion.
                formDesigner.WaitUntil(() =>
                {
                    isCommentDeleted = !commentTab.Value.Contains(expectedComments);
                    return isCommentDeleted;
                });

                FrameworkUnitTestAssertion.Assert(isCommentDeleted, $"Fail: Actual comments - '{actualComments}' should not contains deleted comment - '{expectedComments}'.");
            });
        }

        /// <summary>
        /// Runs a chain of header actions on one stored form: save, close without saving, close
        /// with saving, checkpoint and restore, undo/redo, and preview. After each action the
        /// stored form is read on the server to check which controls it holds. Each section relies
        /// on what the one before it saved.
        /// </summary>
        [Test]
        public void HeaderTest()
        {
            // The user context is needed by every server-side call below: the stored-form checks,
            // the configuration read and the backup restore.
            var userContext = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent();
            // Used to look up checkpoint registrations by entity name and to delete them during
            // cleanup.
            var elementRegistrationORM = new ORM<ElementRegistration>();
            // These three are declared before the try, so the finally block can read whatever
            // values were assigned before any step failed.
            ElementRegistration[] checkpoints = null;
            FormDesigner formDesigner = null;
            FormSurface formSurface = null;
            // Everything, including cleanup, runs inside one browser session.
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    #region Test Case - Verfiy that Header activity 'Save' clicked from form when control is added to form, properly saves the form with existing entity name.

                    #region Preperation
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, HEADER_TEST_FORM_ID);
                    // This first open waits for the portal spinner. Later reopenings wait for the
                    // designer spinner instead.
                    formDesigner.WaitForPortalSpinner();
                    var grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                    var controlCoordinates = grid.GetCellCoordinates(2, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", grid, controlCoordinates, true);
                    grid.AssertControlPosition("Text Box", controlCoordinates);
                    #endregion

                    // Header Save opens a dialog titled "Save Form". The test waits for saving and
                    // for the spinner before checking the stored form.
                    formDesigner.Header.Save();
                    var elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();
                    // Stored controls are checked by component name, which can differ from the
                    // toolbox label: "Text Box" is stored as "TextBox". The last argument says
                    // whether the names must be present (true) or absent (false).
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "TextBox" }, true);
                    #endregion

                    #region Test Case - Verfiy that Header activity 'Save' clicked from form when new control is added in previously existing form is aborted, and form does not save with newly added control but saves only with previously added one.

                    // Preperation
                    grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                    // The drop-down is placed at (3,2) and stored as "ComboBox".
                    var comboBoxControlCoordinates = grid.GetCellCoordinates(3, 2);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Drop Down List", grid, comboBoxControlCoordinates, true);
                    grid.AssertControlPosition("Drop Down List", comboBoxControlCoordinates);
                    // Closing with a control not yet saved brings up the same "Save Form" dialog.
                    // "Don't save" is chosen here, so the stored form should still lack the
                    // ComboBox and keep the earlier TextBox.
                    formDesigner.Header.Close();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.DontSave();
                    formDesigner.WaitUntilSpinnerGone();
                    // Validate that form saves with existing control and not with newly added one as we have aborted the save in last steps.
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "ComboBox" }, false);

                    // Validate that the previously added control is still in the form.
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "TextBox" }, true);
                    #endregion

                    #region  Test Case - Verfiy that Header activity 'Save' clicked from form when control is added to form, properly saves the form with new entity name.

                    // After a close, a new page model reopens the form, and the grid is fetched
                    // again from that new designer.
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, HEADER_TEST_FORM_ID);
                    formDesigner.WaitUntilSpinnerGone();
                    grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                    // Same close path as before, but this time "Save" is chosen, so the Date Time
                    // Picker at (4,2) should be stored.
                    var dateTimeControlCoordinates = grid.GetCellCoordinates(4, 2);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Date Time Picker", grid, dateTimeControlCoordinates, true);
                    grid.AssertControlPosition("Date Time Picker", dateTimeControlCoordinates);
                    formDesigner.Header.Close();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();
                    // Reads the stored form's bytes and parses them into a surface. That surface
                    // is then passed to ClearFormSurface, the same call the finally block uses for
                    // cleanup.
                    var responseByte = ConfigurationStorageService.Instance.GetConfigurationData(userContext, HEADER_TEST_FORM_ID);
                    formSurface = FormSurfaceHelpers.ReadSurface(responseByte, HEADER_TEST_FORM_ID, false, false);
                    // Validate that form gets saved with newly added control as we saved the form when closing it.
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "DateTime Picker" }, true);
                    formDesigner.ClearFormSurface(formSurface);
                    #endregion

                    #region Test Case - Verfiy that Header activity 'Checkpoint' clicked from form when control is added to form, properly creates the savepoint.

                    // Preperation
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, HEADER_TEST_FORM_ID);
                    formDesigner.WaitUntilSpinnerGone();
                    grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                    var textControlCoordinates = grid.GetCellCoordinates(1, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", grid, textControlCoordinates, true);
                    grid.AssertControlPosition("Text Box", textControlCoordinates);

                    formDesigner.Header.Save();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();

                    // The checkpoint dialog is titled "Add Checkpoint". The name given here is
                    // later used to find its registration record.
                    formDesigner.Header.CheckPoint();
                    ElementRegistrationDialog checkPoint = new ElementRegistrationDialog(formDesigner, "Add Checkpoint");
                    checkPoint.Name = "FirstCheckPoint";
                    checkPoint.Save();
                    // The coordinate variable is reused: the Data Repeater goes to (3,1), after
                    // the checkpoint.
                    textControlCoordinates = grid.GetCellCoordinates(3, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Data Repeater", grid, textControlCoordinates, true);
                    grid.AssertControlPosition("Data Repeater", textControlCoordinates);
                    // Closing and saving stores both controls, which the next assertion checks
                    // before the checkpoint is restored.
                    formDesigner.Header.Close();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();
                    string[] controlName = { "TextBox", "Data Repeater" };
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, controlName, true);
                    // Fetches checkpoint registrations whose entity_name equals "FirstCheckPoint".
                    // Only the first record returned is restored, but every fetched record is
                    // deleted in the finally block.
                    checkpoints = elementRegistrationORM.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, "FirstCheckPoint") }, false, false);
                    // The checkpoint is restored on the server, not through the page. The designer
                    // is then reopened so it loads the restored state.
                    ConfigurationStorageService.Instance.RestoreBackup(userContext, checkpoints.FirstOrDefault().ComponentRegistrationId);
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, HEADER_TEST_FORM_ID);
                    formDesigner.WaitUntilSpinnerGone();
                    // Validate that form gets saved with existing control and not with newly added control as we did not save the form when savepoint was 
                    // created so form will be reset to the existing state whereas savepoint was created
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "TextBox" }, true);
                    FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "HeaderTest",
                        $"Fail: Form designer entity name does not match. Expected: 'HeaderTest' and Actual: {formDesigner.Header.DesignerEntityName}");
                    #endregion

                    #region Test Case - Verfiy that Header activity 'Close' clicked from form when control is added to form and user cancel the save when asked for save, the form properly close without saving the form changes.

                    // Preperation

                    grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                    // A Data Repeater at (4,1) is added to the restored form, then closed with
                    // "Don't save", so the stored form must not list a Data Repeater.
                    var dataRepeaterCoordinates = grid.GetCellCoordinates(4, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Data Repeater", grid, dataRepeaterCoordinates, true);
                    grid.AssertControlPosition("Data Repeater", dataRepeaterCoordinates);

                    // Executing the test steps
                    formDesigner.Header.ClickOnCloseIcon();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.DontSave();
                    formDesigner.WaitUntilSpinnerGone();
                    // Validate that form gets saved without newly added control as we did abort the save when save feature was asked when hitting close option
                    // from header activity. Hence form will be saved with previously added control and not with newly added one.
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "Data Repeater" }, false);
                    #endregion

                    #region Test Case - Verfiy that Header activity 'Close' clicked from form when control is added to form and user save the form when asked for save, the form properly close saving the form form changes.

                    // Reopens the form and adds a Data Repeater at (5,1). Closing with "Save" this
                    // time must store it.
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, HEADER_TEST_FORM_ID);
                    formDesigner.WaitUntilSpinnerGone();
                    grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                    dataRepeaterCoordinates = grid.GetCellCoordinates(5, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Data Repeater", grid, dataRepeaterCoordinates, true);
                    grid.AssertControlPosition("Data Repeater", dataRepeaterCoordinates);

                    formDesigner.Header.ClickOnCloseIcon();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.Header.WaitForSaving();
                    formDesigner.WaitUntilSpinnerGone();
                    // Validate that form gets saved with newly added control as we did save the form by clicking on save feature in dialog appeared.
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "Data Repeater" }, true);
                    #endregion

                    #region Test Case - Verfiy that Header activity 'Undo and Redo' clicked from form when control is added to form, properly acts with the changes made in form.

                    // A Check Box at (6,1) is saved and confirmed in storage before the undo steps
                    // start.
                    formDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, HEADER_TEST_FORM_ID);
                    formDesigner.WaitUntilSpinnerGone();
                    grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                    var checkBoxCoordinates = grid.GetCellCoordinates(6, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Check Box", grid, checkBoxCoordinates, true);
                    grid.AssertControlPosition("Check Box", checkBoxCoordinates);

                    // Validate that undo clicked three times when form is saved after adding a control to form properly removes it from form
                    formDesigner.Header.Save();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.WaitUntilSpinnerGone();
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "CheckBox" }, true);
                    // Three undos follow the save. A second save then writes the result, and the
                    // stored form must no longer list "CheckBox".
                    formDesigner.ClickUnDo();
                    formDesigner.ClickUnDo();
                    formDesigner.ClickUnDo();
                    formDesigner.Header.Save();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.WaitUntilSpinnerGone();
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "CheckBox" }, false);

                    // Validate that undo and redo clicked twice after adding a control to form properly redoes changes in form
                    checkBoxCoordinates = grid.GetCellCoordinates(6, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Check Box", grid, checkBoxCoordinates, true);
                    grid.AssertControlPosition("Check Box", checkBoxCoordinates);
                    // Two undos followed by two redos should bring the form back to having the
                    // check box, which the save and the assertion confirm.
                    formDesigner.ClickUnDo();
                    formDesigner.ClickUnDo();
                    formDesigner.ClickReDo();
                    formDesigner.ClickReDo();
                    formDesigner.Header.Save();
                    elementRegistrationDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                    elementRegistrationDialog.Save();
                    formDesigner.WaitUntilSpinnerGone();
                    formDesigner.AssertControlsInForm(userContext, HEADER_TEST_FORM_ID, new[] { "CheckBox" }, true);
                    #endregion

                    // Reads the stored form again after the undo/redo section. This surface gives
                    // the component ids for the preview and replaces the one the cleanup will use.
                    responseByte = ConfigurationStorageService.Instance.GetConfigurationData(userContext, HEADER_TEST_FORM_ID);
                    formSurface = FormSurfaceHelpers.ReadSurface(responseByte, HEADER_TEST_FORM_ID, false, false);

                    #region Test Case  - Verfiy that Header activity 'Preivew' clicked from form when control is added to form, properly shows the form preview with previously and newly added controls

                    // Header Preview opens a form dialog titled "Preview", which is checked before
                    // components are looked up in it.
                    formDesigner.Header.Preview();
                    formDesigner.WaitUntilSpinnerGone();
                    var previewDialog = new FormDialog(formDesigner, "Preview");
                    FrameworkUnitTestAssertion.Assert(previewDialog.GetTitle() == "Preview",
                         $"Fail: Preview dialog title does not match. Expected: 'Preview' and Actual: {previewDialog.Title}");
                    // Ids are taken from the root container's direct children by stored component
                    // name. The null-conditional gives null when no child has that name.
                    var textBoxID = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "TextBox")?.ComponentId;
                    var checkBoxID = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "CheckBox")?.ComponentId;
                    var dataRepeaterID = formSurface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == "Data Repeater")?.ComponentId;
                    var textBox = previewDialog.GetComponentByID<SilverTextBox>(textBoxID);
                    var checkBox = previewDialog.GetComponentByID<SilverCheckBox>(checkBoxID);
                    var dataRepeater = previewDialog.GetComponentByID<DataRepeater>(dataRepeaterID);
                    // Each of the three controls saved earlier must be loaded in the preview.
                    FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, $"Fail: Textbox is not displaying on preview dialog");
                    FrameworkUnitTestAssertion.Assert(checkBox.IsLoaded, $"Fail: Checkbox is not displaying on preview dialog");
                    FrameworkUnitTestAssertion.Assert(dataRepeater.IsLoaded, $"Fail: Data Repeater is not displaying on preview dialog");
                    // The preview is closed and the spinner awaited before the finally block runs.
                    previewDialog.CloseFormDialog();
                    formDesigner.WaitUntilSpinnerGone();
                    #endregion
                }
                finally
                {
                    // Clean up
                    formDesigner.ClearFormSurface(formSurface);
                    // Checkpoint records are deleted only if they were fetched, so that a later
                    // run's lookup by the same name does not find old records.
                    if (checkpoints != null)
                    {
                        foreach (var elementRegistration in checkpoints)
                        {
                            elementRegistrationORM.Delete(elementRegistration);
                        }
                    }
                }
            });
        }
    }
}
