/*
 * UI tests that drive the report designer in a browser to build layout-based, text-list and
 * rich-text views on a blank report, then run the report and check the rendered rows. Each test
 * opens a ReportDesigner page model, adds the Faculty data source and two fields, and then adds a
 * view. It edits that view through context menus, property-grid dialogs and the merge editor, and
 * asserts the designer preview after each step. It then sets the view as the default, runs the
 * report in a RunReportDialog and compares the output. A finally block reverts the designer to its
 * checkpoint, so a failing assertion still leaves the report as it started.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer {
    public partial class ReportDesignerTest : BaseUnitTest {

        /// <summary>
        /// Builds a layout-based view cell by cell: adds text, a spacer, a data column and an
        /// image, inserts a column and a row, moves, deletes and edits items, and checks the
        /// designer grid and four-row preview after each change. It ends by running the report with
        /// this view as default and removing the view.
        /// </summary>
        [Test]
        public void AddLayoutBasedViewTest() {
            // RunTest supplies the Selenium driver that every page model in the lambda shares.
            WebTestRunner.RunTest(driver => {
                // Opens the designer on the blank report in the test folder named by the two
                // constants, and waits for the portal spinner so later clicks do not hit a loading
                // page.
                var rd = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                rd.WaitForPortalSpinner();

                // Everything that changes the report sits inside try so that the finally block can
                // undo it whatever assertion fails.
                try {
                    rd.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(rd.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");
                    rd.AddDataFields("Age", "Height");
                    rd.AssertAddedDataFields(new[]{"Age", "Height"}, "Fail: Correct data fields are not added after adding it on report designer.");
                    // Adding a view also selects it, which the next two assertions rely on; a new
                    // layout view starts with a single cell.
                    rd.AddView("Layout Based View");
                    rd.AssertAddedViews(new[]{"Data", "Layout Based View"}, "Fail: Correct view are not added after adding new views on report designer.");
                    FrameworkUnitTestAssertion.Assert(rd.IsViewSelected("Layout Based View"), "Fail: 'Layout Based View' view is not selected after adding it.");
                    FrameworkUnitTestAssertion.Assert(rd.CellsLayout.IsCellsViewTabelLayoutDisplayed(), "Fail: Cells view's table layout is not displayed after adding 'Layout Based View' view on report designer.");
                    rd.CellsLayout.AssertCountOfCells(1, "Fail: Not getting expected number of cells on cells view after adding Layout Based View.");
                    rd.CellsLayout.ClickOnCellAction(0, 0);
                    // Each click that opens a menu gets a newly built ContextMenu, rather than
                    // reusing an earlier instance.
                    var actionMenu = new ContextMenu(driver);
                    string[] expectedActionNames = new[] { "Add Text", "Add Data", "Add Image", "Add Spacer", "Edit" };
                    actionMenu.AssertExpectedActions(expectedActionNames, "Fail: Action menu displayed after clicking on cell action does not has expected actions names.");
                    actionMenu.ClickOnAction("Add Text");
                    // The same "Edit" property-grid dialog opens for every add or edit action, so
                    // each one is wrapped in a new PropertyGridDialog.
                    var editPropDialog = new PropertyGridDialog((BasePage)rd, "Edit", true, true);
                    var stringEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Text");
                    string txt = "Testing";
                    stringEditor.Text = txt;
                    editPropDialog.SubmitValueOnPropertyGrid();
                    rd.CellsLayout.AssertCellTextContainsValue(0, 0, txt, "After adding text");
                    // With only static text in the layout, each of the four preview rows shows
                    // just "Testing".
                    rd.AssertRowsDataInCellsViewPreview(txt, txt, txt, txt);

                    rd.CellsLayout.ClickOnCellAction(0, 0);
                    actionMenu = new ContextMenu(driver);
                    // The empty cell offered five actions; once cell (0,0) holds the text item,
                    // its menu is expected to show seven.
                    FrameworkUnitTestAssertion.Assert(actionMenu.GetActionCount() == 7, $"Fail: Action menu displayed after clicking on cell action does not has expected number of actions, expected '7' but getting '{actionMenu.GetActionCount()}' ");
                    actionMenu.ClickOnAction("Add Spacer");
                    editPropDialog = new PropertyGridDialog((BasePage)rd, "Edit", true, true);
                    var digitsEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Height");
                    digitsEditor.ValueAsInt = 70;
                    var digitsEditorWidth = editPropDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Width");
                    digitsEditorWidth.ValueAsInt = 60;
                    editPropDialog.SubmitValueOnPropertyGrid();
                    // A spacer shows as width x height, so Width 60 and Height 70 give "60 x 70";
                    // the text and the spacer now share cell (0,0).
                    rd.CellsLayout.AssertCellTextContainsValue(0, 0, "60 x 70", "After adding spacer");

                    rd.CellsLayout.ClickOnCellAction(0, 1);
                    actionMenu = new ContextMenu(driver);
                    // Cell (0,1) is still empty, so its menu is expected to offer five actions, as
                    // (0,0) did at first.
                    FrameworkUnitTestAssertion.Assert(actionMenu.GetActionCount() == 5, $"Fail: Action menu displayed after clicking on (0,1) cell's action does not has expected number of actions, expected '5' but getting '{actionMenu.GetActionCount()}' ");
                    actionMenu.ClickOnAction("Add Data");
                    editPropDialog = new PropertyGridDialog((BasePage)rd, "Edit", true, true);
                    var typePickerEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("Column");
                    var treeV = typePickerEditor.OpenList();
                    // The column tree may take a moment to fill, so IsNodeVisible is given a wait
                    // of 5 before the node is clicked.
                    FrameworkUnitTestAssertion.Assert(treeV.IsNodeVisible("Is Married [is_married]", true, 5), "Fail: 'Is Married [is_married]' node is not present under list of columns after clicking on 'Add Data' action.");
                    treeV.Click("Is Married [is_married]");
                    editPropDialog.SubmitValueOnPropertyGrid();
                    rd.CellsLayout.AssertCellTextContainsValue(0, 1, "Is Married [is_married]", "After adding data");
                    // Preview rows join the cells of a row with spaces, so each row reads
                    // "Testing" plus that record's Is Married value, e.g. "Testing False".
                    rd.AssertRowsDataInCellsViewPreview(txt + " False", txt + " False", txt + " True", txt + " True");

                    rd.CellsLayout.ClickOnCellAction(1, 2);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Add Image");
                    editPropDialog = new PropertyGridDialog((BasePage)rd, "Edit", true, true);
                    digitsEditorWidth = editPropDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Default Width");
                    // Both default-size editors are cleared before ValueAsInt is set, so the new
                    // number is not combined with the value already in the field.
                    digitsEditorWidth.Clear();
                    digitsEditorWidth.ValueAsInt = 50;
                    digitsEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Default Height");
                    digitsEditor.Clear();
                    digitsEditor.ValueAsInt = 60;
                    var imageEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>("Image");
                    imageEditor.PickValue();
                    var imagePickerDialog = new ImagePickerDialog(rd, "Pick Image");
                    imagePickerDialog.SelectSource(Dialogs.ImageSource.Library);
                    imagePickerDialog.SearchAndselectIcon("youtube-logo");
                    imagePickerDialog.ClickOnPickButton();
                    // Clicking Pick must close the image dialog before the property grid behind it
                    // can be submitted.
                    FrameworkUnitTestAssertion.Assert(imagePickerDialog.IsDialogClosed(), "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");
                    editPropDialog.SubmitValueOnPropertyGrid();
                    rd.CellsLayout.AssertCellTextContainsValue(1, 2, "Picture", "After adding image");
                    // The image is found in the preview by its load URL; the id in the query
                    // string is matched as a literal.
                    FrameworkUnitTestAssertion.Assert(rd.AddedImageIsDisplayedUnderCellsPreview("Action/LoadImageControlImage/?id=E92F1FEC2B99874C2C954E09C8EBCE18"), "Fail: Added image is not displayed under cells view preview.");

                    rd.CellsLayout.ClickOnEditAction(RowOrColumn.Column, 2);
                    actionMenu = new ContextMenu(driver);
                    expectedActionNames = new[] { "Insert Column", "Edit Column" };
                    actionMenu.AssertExpectedActions(expectedActionNames, "Fail: Action menu displayed after clicking on edit column action on cells view does not has expected actions names.");
                    // Inserting at column 2 moves the image from (1,2) to (1,3), which the
                    // assertion two lines below checks.
                    actionMenu.ClickOnAction("Insert Column");
                    // The spinner wait comes only after the column insert, so the next assertion
                    // reads the redrawn grid.
                    rd.WaitUntilSpinnerGone();
                    rd.CellsLayout.AssertCellTextContainsValue(1, 3, "Picture", "After inserting a column");

                    rd.CellsLayout.ClickOnEditAction(RowOrColumn.Row, 0);
                    actionMenu = new ContextMenu(driver);
                    expectedActionNames = new[] { "Insert Row", "Edit Row" };
                    actionMenu.AssertExpectedActions(expectedActionNames, "Fail: Action menu displayed after clicking on edit row action on cells view does not has expected actions names.");
                    // The new row goes above row 0, so the former row 0 moves down: the text goes
                    // to (1,0) and the data item to (1,1). The image goes to (2,3).
                    actionMenu.ClickOnAction("Insert Row");
                    rd.CellsLayout.AssertCellTextContainsValue(1, 1, "Is Married [is_married]", "After inserting a column and a row");
                    rd.CellsLayout.AssertCellTextContainsValue(1, 0, txt, "After inserting a column and a row");
                    rd.CellsLayout.AssertCountOfCells(20, "Fail: Not getting expected number of cells on cells view after inserting rows and column.");

                    // "Testing" is the first item in (1,0) and sits in column 0, so its menu has
                    // "Move Right" but no "Move Left" and no "Move To Left Cell".
                    rd.CellsLayout.ClickOnAddedCell("Testing", 1, 0);
                    actionMenu = new ContextMenu(driver);
                    expectedActionNames = new[] { "Edit", "Delete", "Move Right", "Move To Upper Cell", "Move To Lower Cell", "Move To Right Cell" };
                    actionMenu.AssertExpectedActions(expectedActionNames, "Fail: Action menu displayed after clicking on added cell on cells view does not has expected actions names.");
                    actionMenu.ClickOnAction("Move To Upper Cell");
                    // Only the text item moves up to (0,0); the spacer, added to the same cell,
                    // stays behind at (1,0).
                    rd.CellsLayout.AssertCellTextContainsValue(0, 0, txt, "After moving cell up");
                    rd.CellsLayout.AssertCellTextContainsValue(1, 0, "60 x 70", "After moving cell up");
                    rd.CellsLayout.ClickOnAddedCell("Is Married [is_married]", 1, 1);
                    actionMenu = new ContextMenu(driver);
                    // Is Married is the only item in (1,1), so no Move Left/Right entries appear;
                    // it is not in column 0, so "Move To Left Cell" is offered.
                    expectedActionNames = new[] { "Edit", "Delete", "Move To Upper Cell", "Move To Lower Cell", "Move To Left Cell", "Move To Right Cell" };
                    actionMenu.AssertExpectedActions(expectedActionNames, "Fail: Action menu displayed after clicking on added cell on cells view does not has expected actions names.");
                    actionMenu.ClickOnAction("Move To Lower Cell");
                    // The following moves chain on each other: down to (2,1), right to (2,2), then
                    // the image moves left from (2,3) into (2,2) beside it.
                    rd.CellsLayout.AssertCellTextContainsValue(2, 1, "Is Married [is_married]", "After moving cell down");
                    rd.CellsLayout.ClickOnAddedCell("Is Married [is_married]", 2, 1);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Move To Right Cell");
                    rd.CellsLayout.AssertCellTextContainsValue(2, 2, "Is Married [is_married]", "After moving cell right");
                    rd.CellsLayout.ClickOnAddedCell("Picture", 2, 3);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Move To Left Cell");
                    rd.CellsLayout.AssertCellTextContainsValue(2, 2, "Picture", "After moving cell left");

                    rd.CellsLayout.ClickOnCellAction(0, 0);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Add Data");
                    editPropDialog = new PropertyGridDialog((BasePage)rd, "Edit", true, true);
                    typePickerEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("Column");
                    treeV = typePickerEditor.OpenList();
                    FrameworkUnitTestAssertion.Assert(treeV.IsNodeVisible("Age [age]", true, 5), "Fail: 'Age [age]' node is not present under list of columns after clicking on 'Add Data' action.");
                    treeV.Click("Age [age]");
                    editPropDialog.SubmitValueOnPropertyGrid();
                    rd.CellsLayout.AssertCellTextContainsValue(0, 0, "Age [age]", "After adding data");
                    // Age is added to (0,0) after "Testing", so it appears second in each preview
                    // row, e.g. "Testing 32 False".
                    rd.AssertRowsDataInCellsViewPreview(txt + " 32 False", txt + " 26 False", txt + " 32 True", txt + " 30 True");

                    rd.CellsLayout.ClickOnAddedCell("Age [age]", 0, 0);
                    actionMenu = new ContextMenu(driver);
                    // Age is the second item in a row-0, column-0 cell, so "Move Left" is offered,
                    // and "Move To Upper Cell" and "Move To Left Cell" are not.
                    expectedActionNames = new[] { "Edit", "Delete", "Move Left", "Move To Lower Cell", "Move To Right Cell" };
                    actionMenu.AssertExpectedActions(expectedActionNames, "Fail: Action menu displayed after clicking on added cell on cells view does not has expected actions names.");
                    actionMenu.ClickOnAction("Move Left");
                    // Move Left puts Age before the text inside the same cell, and Move Right
                    // below restores the earlier order.
                    rd.AssertRowsDataInCellsViewPreview("32 " + txt + " False", "26 " + txt + " False", "32 " + txt + " True", "30 " + txt + " True");
                    rd.CellsLayout.ClickOnAddedCell("Age [age]", 0, 0);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Move Right");
                    rd.AssertRowsDataInCellsViewPreview(txt + " 32 False", txt + " 26 False", txt + " 32 True", txt + " 30 True");

                    // The image, the data item and the spacer are deleted in turn, each located by
                    // its label and current position.
                    rd.CellsLayout.ClickOnAddedCell("Picture", 2, 2);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Delete");
                    rd.CellsLayout.ClickOnAddedCell("Is Married [is_married]", 2, 2);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Delete");
                    rd.CellsLayout.ClickOnAddedCell("60 x 70", 1, 0);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Delete");
                    // After the three deletions the grid is expected to hold 4 cells.
                    rd.CellsLayout.AssertCountOfCells(4, "Fail: Not getting expected number of cells on cells view after deleting multiple cells.");

                    rd.CellsLayout.ClickOnAddedCell("Testing", 0, 0);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Edit");
                    editPropDialog = new PropertyGridDialog((BasePage)rd, "Edit", true, true);
                    stringEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Text");
                    stringEditor.Text = "Done";
                    editPropDialog.SubmitValueOnPropertyGrid();
                    // The expected cell text is "TestingDone": the edited value ends up after the
                    // existing "Testing" rather than replacing it.
                    rd.CellsLayout.AssertCellTextContainsValue(0, 0, txt + "Done", "After editing text cell");

                    rd.CellsLayout.ClickOnAddedCell("Age [age]", 0, 0);
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Edit");
                    editPropDialog = new PropertyGridDialog((BasePage)rd, "Edit", true, true);
                    typePickerEditor = editPropDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("Column");
                    treeV = typePickerEditor.OpenList();
                    // Editing the data item swaps its column from Age to First Name, so the
                    // preview rows end in first names.
                    treeV.Click("First Name [first_name]");
                    editPropDialog.SubmitValueOnPropertyGrid();
                    rd.CellsLayout.AssertCellTextContainsValue(0, 0, "First Name [first_name]", "After editing data cell");
                    // The preview now reads "TestingDone" plus a first name for each record, e.g.
                    // "TestingDone Steve".
                    rd.AssertRowsDataInCellsViewPreview(txt + "Done Steve", txt + "Done Martina", txt + "Done Shane", txt + "Done Mike");

                    // Making this view the default is what lets the run dialog open directly on
                    // the cells view.
                    rd.RightSideBar.Properties.Expand(new[] { "Settings" });
                    var comboEditor = rd.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    comboEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(comboEditor.HasItem("Layout Based View"), "Fail: Layout Based View is not present under default view's list.");
                    comboEditor.SelectItem("Layout Based View");

                    rd.Header.RunReport();
                    var runReportDialog = new RunReportDialog(rd, "BlankReport");
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.CellView.IsViewLoaded(), "Fail: Created report is not loaded in default cells view after running it.");
                    // In the run output, the items of the cell layout are separated by "\r\n"
                    // rather than the spaces used in the designer preview.
                    var expectedCellValues = new[] { txt + "Done\r\nSteve", txt + "Done\r\nMartina", txt + "Done\r\nShane", txt + "Done\r\nMike" };
                    runReportDialog.ReportViewerPart.CellView.AssertExpectedRowValues(expectedCellValues, "Fail: Correct data is not displayed on Layout Based View.");
                    CloseRunReportDialog(runReportDialog);
                    // After the run dialog closes, the default view is expected to be the one
                    // selected in the designer quick add.
                    FrameworkUnitTestAssertion.Assert(rd.IsViewSelectedUnderDesignerQuickAdd("Layout Based View"), "Fail: Layout Based View is not selected under report designer quick add after closing run report dialog.");

                    rd.RemoveView("Layout Based View");
                    rd.AssertAddedViews(new[] { "Data" }, "Fail: 'Layout Based View' view does not gets removed from views after removing it on report designer.");
                    
                } finally {
                    // Reverting to the checkpoint resets the shared blank report so other tests
                    // start from the same state.
                    rd.RevertToCheckPoint();
                }
            });
        }

        /// <summary>
        /// Adds a Rich Text view and then a Text List view. It fills the text list with literal
        /// text and a merge field and runs it, then switches the running report to rich text while
        /// that view is still empty. It then fills the rich-text view with merge fields and text,
        /// runs it as default and removes both views.
        /// </summary>
        [Test]
        public void AddTextListAndRichTextViewTest() {
            WebTestRunner.RunTest(driver => {
                var rd = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                rd.WaitForPortalSpinner();

                try {
                    rd.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(rd.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");
                    rd.AddDataFields("Time of Birth", "Is Married");
                    rd.AssertAddedDataFields(new[] { "Time of Birth", "Is Married" }, "Fail: Correct data fields are not added after adding it on report designer.");
                    // Each added view becomes the selected one, so the merge editor below belongs
                    // to "Text List", the last view added.
                    rd.AddView("Rich Text");
                    rd.AssertAddedViews(new[] { "Data", "Rich Text" }, "Fail: Correct view are not added after adding new views on report designer.");
                    FrameworkUnitTestAssertion.Assert(rd.IsViewSelected("Rich Text"), "Fail: 'Rich Text' view is not selected after adding it.");
                    rd.AddView("Text List");
                    rd.AssertAddedViews(new[] { "Data", "Rich Text", "Text List" }, "Fail: Correct view are not added after adding new views on report designer.");
                    FrameworkUnitTestAssertion.Assert(rd.IsViewSelected("Text List"), "Fail: 'Text List' view is not selected after adding it.");
                    rd.AssertViewUnderDesignerQuickAdd(new[] { "Data", "Rich Text", "Text List" },
                        "Fail: Correct views are not displayed on designer quick add after adding views.");
                    // The literal prefix is typed first and the merge field is clicked in after
                    // it, so every output row is this prefix followed by a value.
                    const string formula = "Month Of Birth in One Decimal:-";
                    rd.MergeEditor.Text = formula;
                    rd.MergeEditor.AssertUntilTextMatch(formula, "Fail: Merge editor of Text List view does not has entered text.");
                    // The node label is matched exactly as the tree shows it, shortened with
                    // "...".
                    rd.MergeEditor.MergeTree.Expand("Date of Birth With Time [da...");
                    rd.MergeEditor.MergeTree.Expand("Month").Expand("Default");
                    // Month > Default is expanded before "OneDecimal" is looked for, with a wait
                    // of 5.
                    FrameworkUnitTestAssertion.Assert(rd.MergeEditor.MergeTree.IsNodeVisible("OneDecimal", true, 5),
                     "Fail: 'OneDecimal' node is not present under merge tree after expanding month default.");
                    rd.MergeEditor.MergeTree.Click("OneDecimal");
                    rd.RightSideBar.Properties.Expand(new[] { "Settings" });
                    var comboEditor = rd.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    comboEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(comboEditor.HasItem("Text List"), "Fail: Text List View is not present under default view's list.");
                    comboEditor.SelectItem("Text List");

                    rd.Header.RunReport();
                    var runReportDialog = new RunReportDialog(rd, "BlankReport");
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Created report is not loaded in default text view after running it.");
                    // Each row is the prefix followed by the birth month in one-decimal form, e.g.
                    // formula + "1.0" for the first record.
                    var expectedCellValues = new[] { formula + "1.0", formula + "9.0", formula + "11.0", formula + "5.0" };
                    runReportDialog.ReportViewerPart.TextView.AssertExpectedRowValues(expectedCellValues, "Fail: Correct data is not displayed on Text List View.");

                    // The configuration icon is clicked once to open the header options and once
                    // more after LoadView, then the spinner wait lets the blurb view load.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.WaitUntilSpinnerGone();
                    // ReportViewMode must match the loaded view so that BlurbView reads the right
                    // part of the viewer.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Report is not loaded in rich text view after switching it from text list view.");

                    // The rich-text view has no content yet, so each row lists every added field
                    // as "Name: value" on its own line; the numbers are compared as literal
                    // strings.
                    expectedCellValues = new[] { "Time of Birth: 540000000000\r\nIs Married: False", "Time of Birth: 420000000000\r\nIs Married: False", "Time of Birth: 252000000000\r\nIs Married: True", "Time of Birth: 426000000000\r\nIs Married: True" };
                    runReportDialog.ReportViewerPart.BlurbView.AssertExpectedRowValues(expectedCellValues, "Fail: Correct data is not displayed on Rich Text View when no value is added on it at design time.");

                    CloseRunReportDialog(runReportDialog);
                    // Text List is still the default view, so it stays selected in the designer
                    // after the run dialog closes.
                    FrameworkUnitTestAssertion.Assert(rd.IsViewSelected("Text List"), "Fail: Text List View is not selected under report designer quick add after closing run report dialog.");
                    rd.SelectView("Rich Text");
                    rd.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(rd.IsViewSelected("Rich Text"), "Fail: 'Rich Text' view is not selected after selecting it.");
                    FrameworkUnitTestAssertion.Assert(rd.IsMergeEditorLoaded, "Fail: Merge tree is not loaded on report designer after selecting Rich Text view.");
                    rd.MergeEditor.MergeTree.Click("First Name [first_name]");
                    // Literal text goes between the two merge fields clicked from the tree; it
                    // includes a non-breaking space between "age" and "as".
                    rd.MergeEditor.RichTextControl.AppendText(" has age\u00A0as ");
                    rd.MergeEditor.MergeTree.Click("Age [age]");
                    // In the editor, each merge field shows its column name on its own line around
                    // the typed text.
                    rd.MergeEditor.AssertUntilTextMatch("first_name\r\n has age as \r\nage", "Fail: Merge editor of Rich Text view does has expected value after switching to it from Text List view.");
                   
                    rd.RightSideBar.Properties.Expand(new[] { "Settings" });
                    comboEditor = rd.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    comboEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(comboEditor.HasItem("Rich Text"), "Fail: Rich Text View is not present under default view's list.");
                    // Rich Text now replaces Text List as the default, so the next run opens in
                    // the blurb view.
                    comboEditor.SelectItem("Rich Text");

                    rd.Header.RunReport();
                    runReportDialog = new RunReportDialog(rd, "BlankReport");
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: Created report is not loaded in default rich text view after running it.");
                    // At run time the merge fields are filled per record, giving e.g. "Steve has
                    // age as 32".
                    expectedCellValues = new[] { "Steve has age as 32", "Martina has age as 26", "Shane has age as 32", "Mike has age as 30" };
                    runReportDialog.ReportViewerPart.BlurbView.AssertExpectedRowValues(expectedCellValues, "Fail: Correct data is not displayed on Rich Text View.");

                    CloseRunReportDialog(runReportDialog);
                    FrameworkUnitTestAssertion.Assert(rd.IsViewSelectedUnderDesignerQuickAdd("Rich Text"), "Fail: Rich Text View is not selected under report designer quick add after closing run report dialog.");

                    // Views are removed one at a time, and the remaining list is checked after
                    // each removal.
                    rd.RemoveView("Rich Text");
                    rd.AssertAddedViews(new[] { "Data", "Text List" }, "Fail: 'Rich Text' view does not gets removed from views after removing it on report designer.");
                    rd.RemoveView("Text List");
                    rd.AssertAddedViews(new[] { "Data" }, "Fail: 'Text List' view does not gets removed from views after removing it on report designer.");
                } finally {
                    // The checkpoint revert runs even if an assertion above fails.
                    rd.RevertToCheckPoint();
                }
            });
        }
    }    
}
