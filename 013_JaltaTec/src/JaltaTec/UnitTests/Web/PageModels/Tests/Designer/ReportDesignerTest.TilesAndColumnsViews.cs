/*
 * Three NUnit browser tests of the report designer, each run inside WebTestRunner.RunTest with a
 * driver and each editing the report opened from REPORT_DESIGNER_FOLDER_ID and BLANK_REPORT_ID.
 * Every test follows the same path: add a data source and fields (and, for tiles and columns, two
 * filters narrowed to one folder), add a view, check its design-time preview and property editors,
 * then run the report in a RunReportDialog, check what it shows at run time, close it and remove
 * the view. The page-model calls must follow the order of the UI: a dialog or drop-down is opened
 * (ClickOnPickButton, RunReport, ClickOnDropDownButton, SelectRowByIndex) before its page model is
 * built or its items are read. All three tests share one report, and each ends in a finally block
 * that calls RevertToCheckPoint with the same checkpoint name.
 */
using JaltaTec.UnitTests.Web.PageModels.Designer;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using System;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
	public partial class ReportDesignerTest : BaseUnitTest
	{
        #region Tests

        #region Tiles Tests

        /// <summary>
        /// Test to assert functionalities of Tiles View present on report designer
        /// </summary>
        [Test]
        public void AddTilesViewTest()
        {
            // The lambda receives the driver from WebTestRunner, and the whole test, including its
            // cleanup, runs inside it.
            WebTestRunner.RunTest((driver) => {

                //Arrange
                ReportDesigner designerPage = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                // This wait sits before the try, so if building the page model or waiting throws,
                // the finally block is never entered and RevertToCheckPoint is not called.
                designerPage.WaitForPortalSpinner();
                // Every step that changes the report sits inside this try, so the checkpoint
                // revert in the finally block runs whether the steps finish or an assertion throws
                // part way through.
                try
                {
                    //Act
                    designerPage.AddDataSource("Entity Data Source");

                    //Assert 
                    FrameworkUnitTestAssertion.Assert(designerPage.IsDataSourceAdded("Entity Data Source", 10), $"Fail: 'Entity Data Source' data source is not added on report designer.");

                    //Act 
                    designerPage.AddDataFields(new string[] { "Entity Name" });

                    //Assert 
                    designerPage.AssertAddedDataFields(new string[] { "Entity Name" }, $"Fail: 'Entity Name' data field is not added after adding it on report designer.");

                    //Act 
                    designerPage.AddView("Tiles");

                    //Assert
                    designerPage.AssertAddedViews(new string[] { "Data", "Tiles" }, $"Fail: Correct view are not added after adding new views on report designer.");
                    // IsViewSelected polls with a timeout of 10, so the check covers a view that
                    // becomes selected a little after AddView returns.
                    FrameworkUnitTestAssertion.Assert(designerPage.IsViewSelected("Tiles", 10), $"Fail: 'Tiles' view is not selected after adding it.");
                    // The tile content check runs only after the Tiles view is confirmed selected,
                    // so a failure here points at the tile content and not at view selection.
                    FrameworkUnitTestAssertion.Assert(designerPage.IsTileContentDisplayed(), $"Fail: Tile content is not loaded on report designer after adding 'Tiles View'.");

                    //Act 
                    designerPage.AddFilter("Hidden Is False");

                    //Assert
                    designerPage.AssertAddedFilters(new string[] { "Hidden Is False" }, $"Fail: 'Hidden Is False' filter is not added after adding it on report designer.");

                    //Act 
                    designerPage.AddFilter("For Folder");

                    //Assert
                    designerPage.AssertAddedFilters(new string[] { "Hidden Is False", "For Folder" }, $"Fail: Not getting correct filters on report designer after adding multiples filters.");

                    //Act 
                    FolderPickerEditor folderPickerEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<FolderPickerEditor>("Select folder");
                    // The pick button has to be clicked first, because the PickEntityDialog page
                    // model built on the next line expects a dialog titled "Select Folder" to be
                    // open.
                    folderPickerEditor.ClickOnPickButton();
                    // The dialog model is tied to designerPage and found by its title, "Select
                    // Folder", which must match the dialog that the folder editor opens.
                    JaltaTec.UnitTests.Web.PageModels.Dialogs.PickEntityDialog pickEntityDialog = new JaltaTec.UnitTests.Web.PageModels.Dialogs.PickEntityDialog(designerPage, "Select Folder");
                    // Typing into the search box and then submitting it narrows the dialog's tree,
                    // so the folder node can be found by name in the check below.
                    pickEntityDialog.Searchbox.Text = "Designer Page Filter Test";
                    // Submit runs the search; IsNodeVisible below then waits up to 5 for the node
                    // to appear.
                    pickEntityDialog.Searchbox.Submit();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Designer Page Filter Test", true, 5), $"Fail: 'Designer Page Filter Test' folder is not displayed after searching for it on pick entity dialog.");

                    //Act
                    pickEntityDialog.TreeView.Click("Designer Page Filter Test");
                    // The tree node is clicked before Pick, so the pick applies to the "Designer
                    // Page Filter Test" folder and not to whatever was selected before.
                    pickEntityDialog.ClickOnPickButton();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), $"Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                    // The message is an interpolated string, so folderPickerEditor.SelectedEntity
                    // is read when the call is made, even when the match passes.
                    FrameworkUnitTestAssertion.Assert(folderPickerEditor.MatchSelectedEntityWithWait("Designer Page Filter Test", 5), $"Fail: Not getting 'Designer Page Filter Test' folder as selected after selecting it, but getting selected folder as '{folderPickerEditor.SelectedEntity}'.");

                    //Assert Tiles
                    designerPage.AssertTileCount("11");
                    // With both filters set to the chosen folder, the preview tile is expected to
                    // be titled "SYSTEM", the same title checked on the run-time tile.
                    designerPage.AssertTileTitle("SYSTEM");

                    //Default View
                    designerPage.SelectView("Data");
                    // The side bar is waited on after the view switch, so that Expand and
                    // GetEditorByDataLabel below act on the properties of the Data view.
                    designerPage.RightSideBar.WaitForLoading();

                    //Act
                    designerPage.RightSideBar.Properties.Expand(new string[] { "Settings" });
						// The "Default View" combo is looked up only after "Settings" has been
						// expanded on the line above.
						ComboEditor comboEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    // The drop-down must be open before HasItem and SelectItem can read or choose
                    // its items.
                    comboEditor.ClickOnDropDownButton();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(comboEditor.HasItem("Tiles"), $"Fail: Tiles View is not present under default view's list.");

                    //Change default view to Tiles View.
                    comboEditor.SelectItem("Tiles");

                    //Act
                    designerPage.Header.RunReport();

                    //Asserting 'Tiles View' is loaded by default at run time.
                    RunReportDialog runReportDialog = new RunReportDialog(designerPage, "BlankReport");
                    // ReportViewMode is set on the page model before TilesView is read;
                    // IsViewLoaded then decides whether the report actually opened in tiles
                    // because of the default view chosen above.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Tiles;
                    // This is the check that the "Tiles" default view took effect at run time.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TilesView.IsViewLoaded(), $"Fail: Created report is not loaded in default tiles view after running it.");

                    //Tile count
                    int totalTilesCount = runReportDialog.ReportViewerPart.TilesView.TotalTilesCount;
                    // At run time the report shows one tile, and index 0 below refers to that
                    // tile.
                    FrameworkUnitTestAssertion.Assert(totalTilesCount == 1, $"Fail: Not getting correct number of tiles on report at run time, expected count as '1' but getting '{totalTilesCount}'.");

                    //Asserting Tile's Count and Tile's Title
                    runReportDialog.ReportViewerPart.TilesView.AssertTileCountByIndex(0, "11", $"Fail: Correct count is not displayed on tile at run time.");
                    // The run-time tile must match the designer preview: a count of "11" and the
                    // title "SYSTEM".
                    runReportDialog.ReportViewerPart.TilesView.AsssertTileTitleByIndex(0, "SYSTEM", $"Fail: Correct title is not displayed on tile at run time.");

                    //Clicking on tile
                    runReportDialog.ReportViewerPart.TilesView.ClickOnTileByIndex(0);
                    // The drill dialog is built on the run dialog and looked up by the tile title
                    // followed by " Data", so the title passed here has to follow the title
                    // checked on the tile.
                    DrillReportDialog drillDownReportDialog = new DrillReportDialog(runReportDialog, "SYSTEM Data");
                    // The drill report is read as a grid, so ReportViewMode is switched to Grid
                    // before GridView is used.
                    drillDownReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(drillDownReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail: Drill down report is not loaded in grid view after clicking on the tile.");

                    //Asserting list of values displayed in 'Entity Name' field column on grid view.
                    string[] expectedEntityNameFieldValues = new string[] { "SimpleTextboxRule", "PagingReport", "Account Group Data Report", "Simple Test Flow", "AdvancedMaskedFlow", "Textbox Form", "TexboxFlow", "Simple Account Report", "ImageFlow", "Advanced Masked Form", "Image Form" };
                    // There are eleven expected names, the same as the tile count of "11"; 0 is
                    // passed as the second argument to AssertColumnValues.
                    drillDownReportDialog.ReportViewerPart.GridView.AssertColumnValues("Entity Name", 0, expectedEntityNameFieldValues, $"Fail: Correct values are not displayed under 'Entity Name' on drill down report of tile.");

                    //Closing drill down report
                    drillDownReportDialog.Close();
                    // The drill dialog is confirmed closed before the run dialog is closed,
                    // because the drill dialog sits on top of the run dialog.
                    FrameworkUnitTestAssertion.Assert(drillDownReportDialog.IsDialogClosed(), $"Fail:Report drill down dialog does not gets closed after clicking on its cross icon present on the header.");

                    //Close run report dialog
                    CloseRunReportDialog(runReportDialog);
                    // Data is expected here because it was the view selected before RunReport.
                    FrameworkUnitTestAssertion.Assert(designerPage.IsViewSelected("Data", 10), $"Fail: Data view is not selected under report designer after closing run report dialog.");

                    //Act 'Remove View' 
                    designerPage.RemoveView("Tiles");

                    //Assert
                    designerPage.AssertAddedViews(new string[] { "Data" }, $"Fail: 'Tiles' view does not gets removed from views after removing it on report designer.");
                }
                finally
                {
                    // The finally block always requests the same named checkpoint, so the report
                    // goes back to a known state before the next test opens it.
                    designerPage.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
        #endregion
        #region Row Summary related tests

        /// <summary>
        /// Test to assert functionalities of Row's Summary on PreView of Designer.
        /// </summary>
        [Test]
        public void AddRowSummaryViewTest()
        {
            // Same pattern as the tiles test: a driver-scoped lambda, arrange, then a try with the
            // checkpoint revert in finally.
            WebTestRunner.RunTest((driver) => {


                //Arrange
                ReportDesigner designerPage = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                // Called before the try; if it throws, the revert in finally does not run.
                designerPage.WaitForPortalSpinner();
                // The Faculty data source and its fields give the merge tree nodes that the Row
                // Summary text uses later.
                try
                {
                    //Act
                    designerPage.AddDataSource("Faculty");

                    //Assert 
                    FrameworkUnitTestAssertion.Assert(designerPage.IsDataSourceAdded("Faculty", 10), $"Fail: 'Faculty' data source is not added on report designer.");


                    //Act 
                    designerPage.AddDataFields(new string[] { "Date of Birth With Time", "Last Name" });

                    //Assert 
                    designerPage.AssertAddedDataFields(new string[] { "Date of Birth With Time", "Last Name" }, $"Fail: Correct data fields are not added after adding it on report designer.");

                    //Act 
                    designerPage.AddView("Row Summary");

                    //Assert
                    designerPage.AssertAddedViews(new string[] { "Data", "Row Summary" }, $"Fail: Correct view are not added after adding new views on report designer.");
                    // After AddView, the new Row Summary view is expected to be selected, not the
                    // Data view.
                    FrameworkUnitTestAssertion.Assert(designerPage.IsViewSelected("Row Summary", 10), $"Fail: 'Row Summary' view is not selected after adding it.");

                    //Act 
                    designerPage.OpenViewQuickAddPanel();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(!designerPage.IsViewPresentUnderQuickAdd("Row Summary"), $"Fail: Row Summary View is displayed under view quick add panel, even after adding it under views on report designer.");

                    //Assert current panel loaded is 'Merge Tree Editor'
                    FrameworkUnitTestAssertion.Assert(designerPage.IsMergeEditorLoaded, $"Fail: Merge tree is not loaded on report designer after adding Row Summary view.");

                    //Mounting Merge editor
                    // In this assertion, we are checking until the merge editor is empty.
                    designerPage.MergeEditor.AssertUntilTextMatch(string.Empty, $"Fail: Merge editor of Row Summary view is not empty after adding the view.");

                    //Act
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(designerPage, "BlankReport");

                    //Expanding Row at the run time.
                    runReportDialog.ReportViewerPart.GridView.SelectRowByIndex(1);

                    //Asserting report slider is displayed
                    ReportSlider reportSlider = new ReportSlider(designerPage);
                    // The slider is built on designerPage rather than on the run dialog, and
                    // AssertSliderDisplayed(true) confirms it opened after the row at index 1 was
                    // selected.
                    reportSlider.AssertSliderDisplayed(true);

                    //Asserting title on report slider.
                    reportSlider.EntityDetails.AssertEntityTitle("First");

                    //Asserting items on 'Row Summary' under report slider.
                    HeaderPanel panel = reportSlider.EntityDetails.GetHeaderPanelByName("Properties");
                    // The panel must be loaded before its body text is read.
                    panel.AssertPanelLoaded();
                    // This is the body expected while the merge editor is still empty (checked
                    // earlier with AssertUntilTextMatch on string.Empty); lines are separated by
                    // \r\n.
                    panel.AssertBodyText("Created By:\r\nSYSTEM\r\nModified By:\r\n-----------");

                    //Closing slider
                    reportSlider.CloseSlider();
                    // The slider is confirmed closed before the run dialog is closed, so the
                    // slider does not stay over the designer.
                    reportSlider.AssertSliderClosed();

                    //Close run report dialog
                    CloseRunReportDialog(runReportDialog);

                    //Act and assert current panel is 'Merge Tree Editor'
                    FrameworkUnitTestAssertion.Assert(designerPage.IsMergeEditorLoaded, $"Fail: Merge tree is not loaded on report designer after selecting Row Summary view.");

                    //Adding value on rich text editor
                    designerPage.MergeEditor.Text = "Date of Birth of\u00A0";

                    // Each merge tree node is waited on (timeout 5) before it is clicked, because
                    // the click looks the node up by this exact label.
                    FrameworkUnitTestAssertion.Assert(designerPage.MergeEditor.MergeTree.IsNodeVisible("First Name [first_name]", true, 5), $"Fail: 'First Name [first_name]' node is not present under merge tree.");
                    // Clicking the node inserts its field after the text already in the editor;
                    // the order of Text, Click, AppendText below sets the order of text and fields
                    // in the summary.
                    designerPage.MergeEditor.MergeTree.Click("First Name [first_name]");
                    designerPage.MergeEditor.RichTextControl.AppendText("\u00A0is\u00A0");

                    // The label is matched in its shortened form ending in "...", exactly as
                    // passed here, so a longer label would not match.
                    FrameworkUnitTestAssertion.Assert(designerPage.MergeEditor.MergeTree.IsNodeVisible("Date of Birth With Time [da...", true, 5), $"Fail: 'Date of Birth With Time [da...' node is not present under merge tree.");
                    // Inserts the date-of-birth field after " is ".
                    designerPage.MergeEditor.MergeTree.Click("Date of Birth With Time [da...");
                    // Adds the text between the date field and the age field.
                    designerPage.MergeEditor.RichTextControl.AppendText("\u00A0and Age is\u00A0");

                    // The Age field is not among the two fields added to the report, but it is
                    // expected to be offered in the merge tree.
                    FrameworkUnitTestAssertion.Assert(designerPage.MergeEditor.MergeTree.IsNodeVisible("Age [age]", true, 5), $"Fail: 'Age [age]' node is not present under merge tree.");
                    // The last insert; no text follows the age field.
                    designerPage.MergeEditor.MergeTree.Click("Age [age]");

                    // In the editor text each field appears under its bracketed name (first_name,
                    // date_of_birth_with_time, age) on its own line between \r\n separators, and
                    // the literal text pieces fill the lines in between.
                    designerPage.MergeEditor.AssertUntilTextMatch("Date of Birth of \r\nfirst_name\r\n is \r\ndate_of_birth_with_time\r\n and Age is \r\nage", $"Fail: Merge editor does not has correct values.");

                    //Running report again to assert row summary.
                    runReportDialog = RunReportAndAssertGridViewLoaded(designerPage, "BlankReport");

                    //assert value displayed in 'Last Name' column.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Last Name", 1, new string[] { "Warner", "Watson", "Morgan", "Sandhu" }, $"Fail: Not getting correct values under 'Last Name' column on run report dialog.");

                    //Expanding Row at the run time.
                    runReportDialog.ReportViewerPart.GridView.SelectRowByIndex(2);

                    //Asserting report slider is displayed
                    reportSlider = new ReportSlider(designerPage);
                    // A fresh ReportSlider is built for the second run, so the earlier instance,
                    // tied to the closed slider, is not reused.
                    reportSlider.AssertSliderDisplayed(true);

                    //Asserting title on report slider.
                    reportSlider.EntityDetails.AssertEntityTitle("Second");

                    //Asserting items on 'Row Summary' under report slider.
                    panel = reportSlider.EntityDetails.GetHeaderPanelByName("Properties");
                    // As before, the panel must finish loading before its body is compared.
                    panel.AssertPanelLoaded();
                    // Worked example for the row at index 2: first_name renders as Shane,
                    // date_of_birth_with_time as 11/9/1998 7:00:00 AM and age as 32, all on one
                    // line, with the \r\n breaks of the editor text gone.
                    panel.AssertBodyText("Date of Birth of Shane is 11/9/1998 7:00:00 AM and Age is 32");

                    //Closing slider
                    reportSlider.CloseSlider();
                    // The slider is closed and confirmed gone before the run dialog is closed.
                    reportSlider.AssertSliderClosed();

                    //Close run report dialog
                    CloseRunReportDialog(runReportDialog);

                    //Act 'Remove View' 
                    designerPage.RemoveView("Row Summary");

                    //Assert
                    designerPage.AssertAddedViews(new string[] { "Data" }, $"Fail: 'Row Summary' view does not gets removed from views after removing it on report designer.");
                }
                finally
                {
                    // Same checkpoint name as the other tests, so the merge text and the view
                    // added here are undone as well.
                    designerPage.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        #endregion

        #region Columns view tests 

        /// <summary>
        /// Test to assert functionalities of Column View present on report designer
        /// </summary>
        [Test]
        public void AddColumnsViewTest()
        {
            // Same driver-scoped pattern, with the checkpoint revert in finally.
            WebTestRunner.RunTest((driver) => {

                //Arrange
                ReportDesigner designerPage = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                // Called before the try, so the finally revert does not cover a failure here.
                designerPage.WaitForPortalSpinner();
                // The "[Columns View]" node is checked both before the view is added and after it
                // is removed, and its presence is checked at 367.
                try
                {
                    // HasEditorByPath is used without a wait here, while the presence check after
                    // adding the view uses the waiting variant with a timeout of 20.
                    FrameworkUnitTestAssertion.Assert(!designerPage.RightSideBar.Properties.HasEditorByPath("[Columns View]"), $"Fail: 'Columns View' property node is displayed under report properties even when 'Columns View' is not added.");
                    //Act
                    designerPage.AddDataSource("Entity Data Source");

                    //Assert 
                    FrameworkUnitTestAssertion.Assert(designerPage.IsDataSourceAdded("Entity Data Source", 10), $"Fail: 'Entity Data Source' data source is not added on report designer.");

                    //Act 
                    designerPage.AddDataFields(new string[] { "Entity Name", "Entity Type Short Name" });

                    //Assert 
                    designerPage.AssertAddedDataFields(new string[] { "Entity Name", "Entity Type Short Name" }, $"Fail: Data fields are not added after adding it on report designer.");

                    //Act 
                    designerPage.AddFilter("Hidden Is False");

                    //Assert
                    designerPage.AssertAddedFilters(new string[] { "Hidden Is False" }, $"Fail: 'Hidden Is False' filter is not added after adding it on report designer.");

                    //Act 
                    designerPage.AddFilter("For Folder");

                    //Assert
                    designerPage.AssertAddedFilters(new string[] { "Hidden Is False", "For Folder" }, $"Fail: Not getting correct filters on report designer after adding multiples filters.");

                    //Act 
                    FolderPickerEditor folderPickerEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<FolderPickerEditor>("Select folder");
                    // As in the tiles test, the picker must be opened before the dialog model is
                    // built and the folder search is run.
                    folderPickerEditor.ClickOnPickButton();
                    // The dialog is found by the title "Select Folder".
                    JaltaTec.UnitTests.Web.PageModels.Dialogs.PickEntityDialog pickEntityDialog = new JaltaTec.UnitTests.Web.PageModels.Dialogs.PickEntityDialog(designerPage, "Select Folder");
                    // The search term is the folder name clicked in the tree below.
                    pickEntityDialog.Searchbox.Text = "Designer Page Filter Test";
                    // Submitting runs the search; the visibility check below waits up to 5.
                    pickEntityDialog.Searchbox.Submit();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Designer Page Filter Test", true, 5), $"Fail: 'Designer Page Filter Test' folder is not displayed after searching for it on pick entity dialog.");

                    //Act
                    pickEntityDialog.TreeView.Click("Designer Page Filter Test");
                    // Pick comes after the tree click, so the picked entity is the clicked folder.
                    pickEntityDialog.ClickOnPickButton();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), $"Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                    // SelectedEntity is read while the failure message is built, before Assert
                    // runs.
                    FrameworkUnitTestAssertion.Assert(folderPickerEditor.MatchSelectedEntityWithWait("Designer Page Filter Test", 5), $"Fail: Not getting 'Designer Page Filter Test' folder as selected after selecting it, but getting selected folder as '{folderPickerEditor.SelectedEntity}'.");

                    //Act 'Add View'
                    designerPage.AddView("Columns View");
                    // Only this view add is followed by WaitUntilSpinnerGone, so the view
                    // assertions that follow run after the spinner is gone.
                    designerPage.WaitUntilSpinnerGone();

                    //Assert
                    designerPage.AssertAddedViews(new string[] { "Data", "Columns View" }, $"Fail: Correct view are not added after adding new views on report designer.");
                    // The Columns View is expected to be selected straight after it is added.
                    FrameworkUnitTestAssertion.Assert(designerPage.IsViewSelected("Columns View", 10), $"Fail: 'Columns View' view is not selected after adding it.");

                    //Assert current panel loaded is 'Columns View'
                    FrameworkUnitTestAssertion.Assert(designerPage.IsColumnsViewLoaded, $"Fail: Columns view is not loaded when columns view is selected on report designer.");

                    //Column view titles
                    designerPage.ColumnsView.AssertAllColumnTitles(new string[] { "SYSTEM" }, $"Fail: Not getting expected column under preview at default.");

                    //Total items in system column.
                    int totalItemsInSystem = designerPage.ColumnsView.GetTotalItemsInColumn("SYSTEM");
                    // The 11 items match the 11 tiles counted on "SYSTEM" in the tiles test, under
                    // the same data source and filters.
                    FrameworkUnitTestAssertion.Assert(totalItemsInSystem == 11, $"Fail: Not getting expected number of entities inside 'SYSTEM' column on under preview at default, Expected '11' but Getting '{totalItemsInSystem}' ");

                    //Asserting column heading under system column.
                    string[] expectedHeadingValue = { "", "", "", "", "", "", "", "", "", "", "" };
                    // Eleven empty strings, one per item in the column, because no heading field
                    // is chosen yet; the same array is reused for the sub-heading check.
                    designerPage.ColumnsView.AssertAllItemHeadingOfColumn("SYSTEM", expectedHeadingValue, $"Fail: Not getting correct heading under system column under preview at default.");

                    //Asserting column Sub heading under system column.
                    designerPage.ColumnsView.AssertAllItemSubHeadingOfColumn("SYSTEM", expectedHeadingValue, $"Fail: Not getting correct sub heading under system column under preview at default.");

                    // The property node appears only after the view is added, and this check waits
                    // up to 20 for it.
                    FrameworkUnitTestAssertion.Assert(designerPage.RightSideBar.Properties.HasEditorByPathWithWait("[Columns View]", 20), $"Fail: 'Columns View' property node is not displayed under report properties when 'Columns View' is added.");
                    // The heading editor is waited on (timeout 5) before GetEditorByDataLabel
                    // reads it.
                    FrameworkUnitTestAssertion.Assert(designerPage.RightSideBar.Properties.HasEditorByDataLabelWithWait("Column Heading", 5), $"Column Heading combo editor does not present in right side property grid");

                    //Act 
                    ComboEditor comboEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Column Heading");

                    //Assert by Default no values selected under the combo.
                    FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(comboEditor.Text), $"Fail: Expected no value should be selected under 'Column Heading' combo editor but getting value as '{comboEditor.Text}'");
                    // The drop-down must be opened before its items are counted or selected.
                    comboEditor.ClickOnDropDownButton();

                    //Assert some items under the combo by default(Entity Name and Entity Type Short Name).
                    comboEditor.AssertListItemsCount(2, $"Fail: Not getting expected count of items under list of 'Column Heading' combo editor.", 5);
                    // Choosing Entity Name fills each item heading with that field, as checked
                    // below.
                    comboEditor.SelectItem("Entity Name");

                    //Assert entity heading value.
                    string actualHeadingValue = comboEditor.Text;
                    // The combo text must show the selected label, "Entity Name".
                    FrameworkUnitTestAssertion.Assert(actualHeadingValue == "Entity Name", $"Fail: Expected value is not selected under 'Column Heading' combo editor, expected selected value as 'Entity Name' but getting '{comboEditor.Text}'");

                    //Asserting column heading under system column.
                    expectedHeadingValue = new string[] { "SimpleTextboxRule", "PagingReport", "Account Group Data Report", "Simple Test Flow", "AdvancedMaskedFlow", "Textbox Form", "TexboxFlow", "Simple Account Report", "ImageFlow", "Advanced Masked Form", "Image Form" };
                    // The headings follow the same order as the entity names in the tiles
                    // drill-down grid, one per each of the 11 items.
                    designerPage.ColumnsView.AssertAllItemHeadingOfColumn("SYSTEM", expectedHeadingValue, $"Fail: Not getting correct heading under system column under preview when selected heading as 'Entity Name'.");

                    //Assert Sub heading
                    ComboEditor comboEditorSubHeading = designerPage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Column Sub Heading");
                    // The sub-heading combo starts empty, like the heading combo.
                    FrameworkUnitTestAssertion.Assert(comboEditorSubHeading.Text == string.Empty, $"Fail: Expected no value should be selected under 'Column Sub Heading' combo editor but getting value as '{comboEditorSubHeading.Text}'");
                    // Opened before counting and selecting items.
                    comboEditorSubHeading.ClickOnDropDownButton();

                    //Assert some items under the combo by default(Entity Name and Entity Type Short Name).
                    comboEditorSubHeading.AssertListItemsCount(2, $"Fail: Not getting expected count of items under list of 'Column Sub Heading' combo editor.", 5);
                    // Selecting Entity Type Short Name fills each sub-heading with that field.
                    comboEditorSubHeading.SelectItem("Entity Type Short Name");

                    //Assert entity sub heading value.
                    actualHeadingValue = comboEditorSubHeading.Text;
                    // The combo text must read "Entity Type Short Name" after selection.
                    FrameworkUnitTestAssertion.Assert(actualHeadingValue == "Entity Type Short Name", $"Fail: Expected value is not selected under 'Column Sub Heading' combo editor, expected value selected as 'Entity Type Short Name' but getting '{comboEditorSubHeading.Text}'");

                    //Asserting column sub heading under system column.
                    string[] expectedSubHeadingValue = new string[] { "Rule", "Report", "Report", "Flow", "Flow", "Form", "Flow", "Report", "Flow", "Form", "Form" };
                    // The sub-headings line up by position with the headings above; counted: Rule
                    // 1, Report 3, Flow 4, Form 3, total 11.
                    designerPage.ColumnsView.AssertAllItemSubHeadingOfColumn("SYSTEM", expectedSubHeadingValue, $"Fail: Not getting correct sub heading under system column under preview when selected sub heading as 'Entity Type Short Name'.");

                    //Changing default column group
                    ComboEditor comboDefaultColumnGroup = designerPage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default Column Group");

                    //Assert inital value is empty
                    FrameworkUnitTestAssertion.Assert(comboDefaultColumnGroup.Text == string.Empty, $"Fail: Expected no value should be selected under 'Default Column Group' combo editor but getting value as '{comboDefaultColumnGroup.Text}'");
                    // The group combo starts empty and is opened before its 6 items are counted.
                    comboDefaultColumnGroup.ClickOnDropDownButton();

                    //Assert count of items under the combo.
                    comboDefaultColumnGroup.AssertListItemsCount(6, $"Fail: Not getting expected count of items under list of 'Default Column Group' combo editor.", 5);
                    // Grouping by Entity Type Short Name splits the single SYSTEM column into one
                    // column per type value.
                    comboDefaultColumnGroup.SelectItem("Entity Type Short Name");

                    //Assert default column group value.
                    actualHeadingValue = comboDefaultColumnGroup.Text;
                    // The combo text must read "Entity Type Short Name".
                    FrameworkUnitTestAssertion.Assert(actualHeadingValue == "Entity Type Short Name", $"Fail: Expected value is not selected under 'Default Column Group' combo editor, expected value selected as 'Entity Type Short Name' but getting '{comboDefaultColumnGroup.Text}'");

                    //Asserting column titles under preview
                    designerPage.ColumnsView.AssertAllColumnTitles(new string[] { "RULE", "FORM", "REPORT", "FLOW" }, $"Fail: Not getting expected column under preview after selecting 'Entity Type Short Name' as 'Default Column Group'.");

                    //Asserting column items under preview
                    int totalItemsInReport = designerPage.ColumnsView.GetTotalItemsInColumn("REPORT");
                    // REPORT holds 3 items, which matches the three "Report" sub-headings.
                    FrameworkUnitTestAssertion.Assert(totalItemsInReport == 3, $"Fail: Not getting expected number of entities inside 'REPORT' column, Expected '3' but Getting '{totalItemsInReport}' ");

                    // RULE matches the single "Rule" sub-heading.
                    int totalItemsInRule = designerPage.ColumnsView.GetTotalItemsInColumn("RULE");
                    // Expected 1.
                    FrameworkUnitTestAssertion.Assert(totalItemsInRule == 1, $"Fail: Not getting expected number of entities inside 'RULE' column, Expected '1' but Getting '{totalItemsInRule}' ");

                    // FLOW matches the four "Flow" sub-headings.
                    int totalItemsInFlow = designerPage.ColumnsView.GetTotalItemsInColumn("FLOW");
                    // Expected 4.
                    FrameworkUnitTestAssertion.Assert(totalItemsInFlow == 4, $"Fail: Not getting expected number of entities inside 'FLOW' column, Expected '4' but Getting '{totalItemsInFlow}' ");

                    // FORM matches the three "Form" sub-headings; 3 + 1 + 4 + 3 = 11, the item
                    // count of the SYSTEM column before grouping.
                    int totalItemsInForm = designerPage.ColumnsView.GetTotalItemsInColumn("FORM");
                    // Expected 3.
                    FrameworkUnitTestAssertion.Assert(totalItemsInForm == 3, $"Fail: Not getting expected number of entities inside 'FORM' column, Expected '3' but Getting '{totalItemsInForm}' ");

                    //Column Sort
                    ComboEditor comboColumnSort = designerPage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default Column Sort");
                    // The sort combo starts empty and lists 4 items.
                    FrameworkUnitTestAssertion.Assert(comboColumnSort.Text == string.Empty, $"Fail: Expected no value should be selected under 'Default Column Sort' combo editor but getting value as '{comboColumnSort.Text}'");
                    // Opened before its items are counted and selected.
                    comboColumnSort.ClickOnDropDownButton();

                    //Assert count of items under the combo.
                    comboColumnSort.AssertListItemsCount(4, $"Fail: Not getting expected count of items under list of 'Default Column Sort' combo editor.", 5);
                    // "Name DESC" reorders the grouped columns, as the title check below shows.
                    comboColumnSort.SelectItem("Name DESC");

                    //Assert default column sort value.
                    actualHeadingValue = comboColumnSort.Text;
                    // The combo text must read "Name DESC".
                    FrameworkUnitTestAssertion.Assert(actualHeadingValue == "Name DESC", $"Fail: Expected value is not selected under 'Default Column Sort' combo editor, expected value selected as 'Name DESC' but getting '{comboColumnSort.Text}'");

                    //Asserting column titles under preview
                    designerPage.ColumnsView.AssertAllColumnTitles(new string[] { "RULE", "REPORT", "FORM", "FLOW" }, $"Fail: Not getting expected column under preview after selecting 'Default Column Sort' as 'Name DESC'.");

                    //Column Stack
                    BoolEditor boolEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Stack Columns");
                    // Stack Columns defaults to false and is checked before it is set.
                    FrameworkUnitTestAssertion.Assert(!boolEditor.Value, $"Fail: 'Column Stack' property is not set to 'false' by default.");
                    // Setting the BoolEditor value to true turns on stacking in the preview, which
                    // HasColumnStack checks next.
                    boolEditor.Value = true;
                    // Stacking is checked in the designer preview here, and the stacked columns
                    // are checked again at run time.
                    FrameworkUnitTestAssertion.Assert(designerPage.ColumnsView.HasColumnStack(), $"Fail: 'Is Stack' property of report is marked as true then also columns are not getting stack under preview.");

                    //Default view
                    designerPage.RightSideBar.Properties.Expand(new string[] { "Settings" });
					// The "Default View" combo is reassigned to the existing comboEditor variable
					// after Settings is expanded; here its entry is "Columns", while the view
					// itself is named "Columns View".
					comboEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    comboEditor.ClickOnDropDownButton();

                    //Verify that 'Columns' is present under default view's list.
                    FrameworkUnitTestAssertion.Assert(comboEditor.HasItem("Columns"), $"Fail: Columns View is not present under default view's list.");

                    //Change default view to Columns view.
                    comboEditor.SelectItem("Columns");

                    //Act
                    designerPage.Header.RunReport();

                    //Asserting 'Columns View' is loaded by default at run time.
                    RunReportDialog runReportDialog = new RunReportDialog(designerPage, "BlankReport");
                    // The page model is switched to Columns mode before ColumnsView is read.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Columns;
                    // This confirms the "Columns" default view is used when the report runs.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ColumnsView.IsViewLoaded(), $"Fail: Created report is not loaded in default columns view after running it.");

                    //Assert column title
                    runReportDialog.ReportViewerPart.ColumnsView.AssertAllColumnTitles(new string[] { "RULE", "REPORT", "FORM", "FLOW" }, $"Fail: Not getting expected column on report at runtime.");
                    // At run time the column order is RULE, REPORT, FORM, FLOW (the "Name DESC"
                    // order), and RULE and REPORT are the columns passed for the stack check.
                    runReportDialog.ReportViewerPart.ColumnsView.AreColumnStacked(new string[] { "RULE", "REPORT" });

                    //Close run report dialog 
                    CloseRunReportDialog(runReportDialog);
                    // Columns View stays selected after the run, because it was the view selected
                    // when RunReport was clicked.
                    FrameworkUnitTestAssertion.Assert(designerPage.IsViewSelected("Columns View", 10), $"Fail: Columns View is not selected after closing run report dialog.");

                    //Act 'Remove View' 
                    designerPage.RemoveView("Columns View");

                    //Assert
                    designerPage.AssertAddedViews(new string[] { "Data" }, $"Fail: ' Columns View ' view does not gets removed from views after removing it on report designer.");
                    // After removal the "[Columns View]" node must be gone again; this matches the
                    // check made before the view was added.
                    FrameworkUnitTestAssertion.Assert(!designerPage.RightSideBar.Properties.HasEditorByPath("[Columns View]"), $"Fail: 'Columns View' property node is displayed under report properties even after removing 'Columns View'.");
                }
                finally
                {
                    // The same checkpoint revert as the other two tests, run whether the steps
                    // pass or fail.
                    designerPage.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
		#endregion

        #endregion
    }
}
