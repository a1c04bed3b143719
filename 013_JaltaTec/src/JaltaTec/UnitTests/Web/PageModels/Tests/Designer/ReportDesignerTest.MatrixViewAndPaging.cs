/*
 * Drives the report designer in a browser to check how the matrix view limits, paging and default
 * text grouping of one report show up in the designer preview and in the run-time report viewer.
 * Each test opens the designer on the same report and confirms the header name. Then, inside a try
 * block, it edits properties on the right side bar, refreshes the preview or runs the report
 * through RunReportAndAssertGridViewLoaded, and asserts on cells, item counts or pagination. Every
 * property edit is followed by a preview refresh or a fresh run before anything is asserted. The
 * finally block reverts the report to a named checkpoint, so edits do not stay on the report when
 * an assertion throws.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using System;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using TorveNor.Design.Properties;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Walks the Matrix view through its limits in order: baseline values, then Maximum Rows,
        /// Maximum Columns, an intersection template, Maximum Items Per Cell and Maximum Total
        /// Items. Each step keeps the earlier settings in place, so the expected values of a step
        /// depend on every step before it.
        /// </summary>
        [Test]
        public void MatrixViewPropertiesTest()
        {
            // All work, including the checkpoint revert in finally, runs inside the lambda, so the
            // revert uses the same driver that made the edits.
            WebTestRunner.RunTest((driver) =>
            {
                // The designer page model is bound to one report through the folder constant and
                // the report id; the trailing comment names the report that the header check below
                // expects.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, "bfb40559-b08c-11ea-abf9-0c9d9266b5e4"); // 'ReportWithRunTimeFilter' report
                // Waits for the portal spinner so the header is read only after the designer page
                // has finished loading.
                reportDesigner.WaitForPortalSpinner();
                // Asserting on designer selection header to make sure correct ReportSummaryView designer was opened
                string actualDesignerEntityName = reportDesigner.Header.DesignerEntityName;
                // Kept in a variable because it is passed again to
                // RunReportAndAssertGridViewLoaded each time the report is run.
                string expectedDesignerEntityName = "ReportWithRunTimeFilter";
                // This check sits before the try, so a wrong report fails the test before any
                // property is touched; in that case nothing was edited and no revert is needed.
                FrameworkUnitTestAssertion.Assert(actualDesignerEntityName == "ReportWithRunTimeFilter",
                    $"Fail: Correct report name is not displayed on designer header, expected '{expectedDesignerEntityName}' " +
                    $"but getting '{actualDesignerEntityName}'");

                // Everything from here on changes the report, so it is wrapped in try/finally to
                // reach RevertToCheckPoint whether the assertions pass or throw.
                try
                {
                    // Navigate to 'Matrix View' view
                        reportDesigner.SelectView("Matrix");
                    // The spinner wait comes before IsViewSelected so the view check does not run
                    // while the Matrix view is still loading.
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Matrix", 10),
                        "Fail: 'Matrix' view is not selected after selecting it.");

                    // Test cases for Runtime filter editor.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellValueWithWait(0, 0, "1", 10),
                        $"Fail: Correct value is not displayed on cell (0, 0) under preview when given intersection data, expected value as '1', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 0)}'");
                    // Together with the (0, 0) check, these four assertions pin the unlimited
                    // baseline of row 0 as 1, 3, 4, 3 across columns 0 to 3. Cells (0, 2) and (0,
                    // 3) are checked again after the row and column limits change. Each message is
                    // built by string interpolation before Assert runs, so GetCellValue is called
                    // even when the match succeeds.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellValueWithWait(0, 1, "3", 10), 
                        $"Fail: Correct value is not displayed on cell (0, 1) under matrix preview, expected value as '3', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 1)}'");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellValueWithWait(0, 2, "4", 10), 
                        $"Fail: Correct value is not displayed on cell (0, 2) under matrix preview, expected value as '4', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 2)}'");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellValueWithWait(0, 3, "3", 10), 
                        $"Fail: Correct value is not displayed on cell (0, 3) under matrix preview, expected value as '3', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 3)}'");

                    // Set digit editor for 'Maximum Rows' property to '0'
                    reportDesigner.RightSideBar.Properties.Expand("Matrix View");
                    // The editor is looked up by its label after the Matrix View section has been
                    // expanded; the Maximum Columns, Show Intersection Data, Intersection
                    // Template, Maximum Items Per Cell and Maximum Total Items editors are found
                    // in the same way.
                    DigitsEditor maximumRowsEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Maximum Rows");
                    // The field is cleared before the new integer is set, so it holds only the new
                    // number; every DigitsEditor edit in this file follows the same Clear-then-set
                    // order.
                    maximumRowsEditor.Clear();
                    maximumRowsEditor.ValueAsInt = 0;
                    // The preview keeps showing the old limit until RefreshPreview runs, and the
                    // spinner wait keeps the next assertion from reading a half-rendered preview.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    // With Maximum Rows at 0, the matrix has more rows than allowed, so the
                    // preview shows this message instead of cells. The same text is expected again
                    // for the column limit below.
                    string expectedMessage = "The number of rows or columns exceed the settings for this report. Adjust setting in report definition or in report viewer part.";
                    reportDesigner.AssertMatrixViewNoDataMessage(expectedMessage,
                        "Fail: Not getting correct no data message under preview when given '0' to its 'Maximum Rows' property.");

                    // Set digit editor for 'Maximum Rows' property to '1'
                    maximumRowsEditor.Clear();
                    // Raising Maximum Rows to 1 brings the data back, because every cell this test
                    // checks lies in row 0. Cell (0, 2) is expected to show its baseline value of
                    // 4 again.
                    maximumRowsEditor.ValueAsInt = 1;
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellValueWithWait(0, 2, "4"), 
                        $"Fail: Correct value is not displayed on cell (0, 2) under matrix preview when given '1' to its 'Maximum Rows' property, expected value as '4', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 2)}'");

                    // Set digit editor for 'Maximum Columns' property to '2'
                    DigitsEditor maximumColumnsEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Maximum Columns");
                    maximumColumnsEditor.Clear();
                    // Maximum Rows stays at 1 while Maximum Columns drops to 2. The baseline has
                    // four columns (0 to 3), so the limit is exceeded and the same no-data message
                    // is expected.
                    maximumColumnsEditor.ValueAsInt = 2;
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.AssertMatrixViewNoDataMessage(expectedMessage,
                        "Fail: Not getting correct no data message under preview when given '2' to its 'Maximum Columns' property.");
                    
                    // Set digit editor for 'Maximum Columns' property to '4'
                    maximumColumnsEditor.Clear();
                    // A limit of 4 columns exactly fits columns 0 to 3, so the last column, (0,
                    // 3), is expected to show its baseline value of 3.
                    maximumColumnsEditor.ValueAsInt = 4;
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellValueWithWait(0, 3, "3"), 
                        $"Fail: Correct value is not displayed on cell (0, 3) under matrix preview when given '4' to its 'Maximum Columns' property, expected value as '3', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 3)}'");

                    // Enable Show Intersection Data and create intersection template for database runtime filter.
                    BoolEditor showIntersectionDataEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show Intersection Data");
                    // Show Intersection Data is switched on before the Intersection Template
                    // editor is used, so the template's content is rendered inside the matrix
                    // cells.
                    showIntersectionDataEditor.Value = true;
                                        
                    TableTemplateEditor intersectionTableTemplateEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<TableTemplateEditor>("Intersection Template");
                    // Opening the dialog comes first; the EditTemplateDialog page model is then
                    // constructed over the dialog that is already open.
                    intersectionTableTemplateEditor.OpenEditTemplateDialog();

                    EditTemplateDialog editTemplateDialog = new EditTemplateDialog(reportDesigner);
                    //Add text in the row0 and column0
                    editTemplateDialog.CellsLayout.ClickOnCellAction(rowIndex: 0, colIndex: 0);
                    // The cell action opens a context menu. Add Text puts a text item in cell (0,
                    // 0) of the template and leads to a property grid dialog for that item.
                    new ContextMenu(driver).ClickOnAction("Add Text");
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(reportDesigner);
                    StringEditor textEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Text");
                    // The typed text ends with a space, but the expected strings below begin with
                    // "Name is:-" followed directly by a CRLF, so each rendered intersection shows
                    // the text cell and the data cell on separate lines.
                    string textEditorValueToSet = "Name is:- ";
                    textEditor.Text = textEditorValueToSet;
                    // The text item is submitted before the next template cell is clicked, so its
                    // value is applied before a second property grid opens.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    
                    //Add data in the row0 and column1
                    editTemplateDialog.CellsLayout.ClickOnCellAction(rowIndex: 0, colIndex: 1);
                    // Add Data adds a data item to template cell (0, 1). The spinner wait lets its
                    // property grid load before the Column editor is looked up.
                    new ContextMenu(driver).ClickOnAction("Add Data");
                    editTemplateDialog.WaitUntilSpinnerGone();
                    // A new PropertyGridDialog page model is created for the data item's dialog;
                    // the earlier instance was used for the text item.
                    propertyGridDialog = new PropertyGridDialog(reportDesigner);
                    TypePickerEditor columnEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<TypePickerEditor>("Column");
                    // The tree lists the report's columns, and picking entity_name makes each
                    // intersection's second line show that column's value.
                    Controls.TreeView treeView = columnEditor.OpenList();
                    treeView.Click("Entity Name [entity_name]");
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    reportDesigner.WaitUntilSpinnerGone();

                    // OK is clicked and the dialog is confirmed closed before the side bar is used
                    // again, so later editor lookups do not run while the template dialog is still
                    // open.
                    editTemplateDialog.ClickOnOKBtn();
                    FrameworkUnitTestAssertion.Assert(editTemplateDialog.IsDialogClosed(), "Fail: Edit Template dialog does not get closed after clicking on 'OK' button."); // Added to ensure that our editor get dismissed after clicking 'OK'
                    reportDesigner.WaitUntilSpinnerGone();
                    
                    // With no per-cell limit yet, cell (0, 1) is expected to hold three
                    // intersection entries, each built from the template text and an entity name.
                    string[] expectedMatches = { "Name is:-\r\nAdvanced Masked Form", "Name is:-\r\nImage Form", "Name is:-\r\nTextbox Form" };
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellIntersectionTextValues(0, 1, expectedMatches),
                        $"Fail: Correct value is not displayed on cell (0, 1) under preview when given intersection data, expected value as '{String.Join(", ", expectedMatches)}', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 1)}'");
                    // Cell (0, 2) is expected to hold four entries; these counts of 3 and 4 are
                    // what the per-cell limit below cuts down.
                    expectedMatches = new string[] { "Name is:-\r\nImageFlow", "Name is:-\r\nAdvancedMaskedFlow", "Name is:-\r\nSimple Test Flow", "Name is:-\r\nTexboxFlow" };
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellIntersectionTextValues(0, 2, expectedMatches),
                        $"Fail: Correct value is not displayed on cell (0,2) under preview when given intersection data, expected value as '{String.Join(", ", expectedMatches)}', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 2)}'");

                    //Update Maximum Items Per Cell value to 2
                    DigitsEditor maximumItemsPerCellEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Maximum Items Per Cell ");
                    maximumItemsPerCellEditor.Clear();
                    // A cap of 2 items per cell trims (0, 1) from 3 to 2 and (0, 2) from 4 to 2,
                    // while (0, 0) keeps its single item. The cap removes items, not cells, so all
                    // four data cells of row 0 remain.
                    maximumItemsPerCellEditor.ValueAsInt = 2;
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    // Four data cells means columns 0 to 3 of the one row allowed by Maximum Rows.
                    reportDesigner.MatrixView.AssertTotalCountOfDataCells(4, "Fail: Not getting expected number of data cells under preview when given Maximum Items Per Cell as '2'.");
                    reportDesigner.MatrixView.AssertIntersectionTextCountOfCell(0, 0, 1, "Fail: Correct value is not displayed on cell(0, 0) under preview when given intersection data and Maximum Items Per Cell as '2'");
                    // The one item left in cell (0, 0) is expected to be this entity.
                    expectedMatches = new string[] { "Name is:-\r\nSimpleTextboxRule" };
                    FrameworkUnitTestAssertion.Assert(reportDesigner.MatrixView.MatchCellIntersectionTextValues(0, 0, expectedMatches),
                        $"Fail: Correct value is not displayed on cell (0, 0) under preview when given intersection data and Maximum Items Per Cell as '2', expected value contains '{String.Join(", ", expectedMatches)}', " +
                        $"but getting '{reportDesigner.MatrixView.GetCellValue(0, 0)}'");
                    reportDesigner.MatrixView.AssertIntersectionTextCountOfCell(0, 1, 2, "Fail: Correct value is not displayed on cell(0, 1) under preview when given intersection data and Maximum Items Per Cell as '2'");
                    reportDesigner.MatrixView.AssertIntersectionTextCountOfCell(0, 2, 2, "Fail: Correct value is not displayed on cell(0, 2) under preview when given intersection data and Maximum Items Per Cell as '2'");
                    reportDesigner.MatrixView.AssertIntersectionTextCountOfCell(0, 3, 2, "Fail: Correct value is not displayed on cell(0, 3) under preview when given intersection data and Maximum Items Per Cell as '2'");

                    // Assert the same test cases at run time.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expectedDesignerEntityName);
                    // The configuration icon toggles the configuration panel: it is opened here to
                    // load the Matrix view and clicked again afterwards to close it.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Matrix);
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon(); // To hide 'Configuration' panel.
                    runReportDialog.WaitUntilSpinnerGone();
                    // The page model's view mode is set to Matrix before MatrixView is queried,
                    // matching the view that was just loaded.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.MatrixView.IsViewLoaded(), "Fail: Report is not loaded in matrix view after switching it from grid view.");

                    // Run time is expected to give the same numbers as the preview: four data
                    // cells, one item in (0, 0) and two items in each of the other three cells.
                    runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.AssertTotalCountOfDataCells(4, "Fail: Not getting expected number of data cells at runtime when given Maximum Items Per Cell as '2'.");
                    runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.AssertIntersectionTextCountOfCell(0, 0, 1, "Fail: Correct value is not displayed on cell(0, 0) at runtime when given intersection data and Maximum Items Per Cell as '2'");
                    expectedMatches = new string[] { "Name is:-\r\nSimpleTextboxRule" };
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.MatchCellIntersectionTextValues(0, 0, expectedMatches),
                        $"Fail: Correct value is not displayed on cell (0, 0) at runtime when given intersection data and Maximum Items Per Cell as '2', expected value contains '{String.Join(", ", expectedMatches)}', " +
                        $"but getting '{runReportDialog.ReportViewerPart.MatrixView.GetCellValue(0, 0)}'");
                    runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.AssertIntersectionTextCountOfCell(0, 1, 2, "Fail: Correct value is not displayed on cell(0, 1) at runtime when given intersection data and Maximum Items Per Cell as '2'");
                    runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.AssertIntersectionTextCountOfCell(0, 2, 2, "Fail: Correct value is not displayed on cell(0, 2) at runtime when given intersection data and Maximum Items Per Cell as '2'");
                    runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.AssertIntersectionTextCountOfCell(0, 3, 2, "Fail: Correct value is not displayed on cell(0, 3) at runtime when given intersection data and Maximum Items Per Cell as '2'");
                    // The run dialog is closed before the designer's side bar is edited again.
                    CloseRunReportDialog(runReportDialog);

                    // Set value of 'Maximum Total Items' to '1'
                    DigitsEditor maximumTotalItemsEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Maximum Total Items");
                    maximumTotalItemsEditor.Clear();
                    // Maximum Items Per Cell is still 2, so the matrix held 1 + 2 + 2 + 2 = 7
                    // items. A total cap of 1 leaves only one item, in cell (0, 0), and the data
                    // cell count drops from 4 to 1.
                    maximumTotalItemsEditor.ValueAsInt = 1;
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.MatrixView.AssertTotalCountOfDataCells(1, "Fail: Not getting expected number of data cells under preview when given Maximum Total Items as '1'.");
                    reportDesigner.MatrixView.AssertIntersectionTextCountOfCell(0, 0, 1, "Fail: Correct value is not displayed on cell(0, 0) under preview when given intersection data, Maximum Items Per Cell as '2' and Maximum Total Items as '1");

                    // Assert the same test cases at run time.
                    runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expectedDesignerEntityName);
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Matrix);
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon(); // To hide 'Configuration' panel.
                    runReportDialog.WaitUntilSpinnerGone();
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.MatrixView.IsViewLoaded(), "Fail: Report is not loaded in matrix view after switching it from grid view.");

                    // The run-time view is expected to match the preview under the total cap, with
                    // one data cell holding one item.
                    runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.AssertTotalCountOfDataCells(1, "Fail: Not getting expected number of data cells at run time when given Maximum Total Items as '1'.");
                    runReportDialog.ReportViewerPart.MatrixView.CommonMatrixView.AssertIntersectionTextCountOfCell(0, 0, 1, "Fail: Correct value is not displayed on cell(0, 0) at runtime when given intersection data, Maximum Items Per Cell as '2' and Maximum Total Items as '1'");
                }
                finally
                {
                    // The checkpoint revert runs in finally, so the limits and template set above
                    // are undone even when an assertion fails partway.
                    reportDesigner.RevertToCheckPoint("Checkpoint For Unit Test"); // To ensure that the changes made by us get reverted back
                }
            });
        }

        /// <summary>
        /// Checks paging and the Default Text Group property. It starts with default settings, then
        /// uses 3 rows per page with grouping by Entity Type Short Name, and finally turns paging
        /// off and clears the group, checking both the grid view and the text view of the run-time
        /// viewer each time.
        /// </summary>
        [Test]
        public void PagingAndDefaultTextGroupPropertiesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This test opens the same report as the matrix test, so both rely on the
                // checkpoint revert in their finally blocks.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, "bfb40559-b08c-11ea-abf9-0c9d9266b5e4"); // 'ReportWithRunTimeFilter' report
                // The header is read only after the portal spinner is gone.
                reportDesigner.WaitForPortalSpinner();

                // Asserting on designer selection header to make sure correct ReportSummaryView designer was opened
                string actualDesignerEntityName = reportDesigner.Header.DesignerEntityName;
                string expectedDesignerEntityName = "ReportWithRunTimeFilter";
                // The name check runs before the try, so a wrong report fails before any edit is
                // made.
                FrameworkUnitTestAssertion.Assert(actualDesignerEntityName == "ReportWithRunTimeFilter",
                    $"Fail: Correct report name is not displayed on designer header, expected '{expectedDesignerEntityName}' " +
                    $"but getting '{actualDesignerEntityName}'");

                // All edits from here on are inside try so the finally revert always runs.
                try
                {
                    // Navigate to 'Text List' view
                    reportDesigner.AddView("Text List");
                    // Clicking the entity_name field in the merge tree adds it to the new Text
                    // List view, and the merge editor check that follows waits for that text to
                    // appear.
                    reportDesigner.MergeEditor.MergeTree.Click("Entity Name [entity_name]");

                    // Test cases for Runtime filter editor.
                    reportDesigner.MergeEditor.AssertUntilTextMatch("entity_name", "Fail: Merge editor does not has correct values.");
                    // With default settings, the report's 11 rows are expected to fit without a
                    // pagination bar in grid view.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expectedDesignerEntityName);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.Pagination.IsPaginationBarDisaplyed(false),
                        $"Fail: Pagination bar loaded on grid view when report has 11 rows and all paging setting is set to default.");

                    // Navigate to 'Text View'.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // Here the configuration panel is left open after loading the text view, and
                    // the group option check below reads it from that panel.
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                    runReportDialog.WaitUntilSpinnerGone();
                    // The view mode is recorded as Text before TextView is queried.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Report is not loaded in text view after switching it from grid view.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.Pagination.IsPaginationBarDisaplyed(false),
                        $"Fail: Pagination bar loaded on text view when report has 11 rows and all paging setting is set to default.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ReportHeader.IsGroupOptionDisplayed(),
                        $"Fail: Group option is not displayed under configuration dialog on text view when 'Default Text Group' property has the default value");
                    // The run dialog is closed before the designer's properties are edited.
                    CloseRunReportDialog(runReportDialog);

                    // Change value for 'Rows Per Page' to 3.
                    reportDesigner.RightSideBar.Properties.Expand("Results");
                    DigitsEditor rowsPerPageEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Rows Per Page");
                    rowsPerPageEditor.Clear();
                    // With 3 rows per page, the 11 rows split into pages of 3, 3, 3 and 2, so the
                    // grid is expected to show 4 pages with 2 rows on the last one.
                    rowsPerPageEditor.ValueAsInt = 3;

                    // Change value for 'Default Text Group' to 'Entity Type Short Name'.
                    ComboEditor defaultTextGroupEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default Text Group");
                    // The dropdown is opened before the count check, so the 6 list items are
                    // counted from the open list, and only then is the item selected.
                    defaultTextGroupEditor.ClickOnDropDownButton();
                    defaultTextGroupEditor.AssertListItemsCount(6, "Fail: Not getting expected count of items under 'Default Text Group' property.");
                    defaultTextGroupEditor.SelectItem("Entity Type Short Name");

                    // Assert the changes made on grid view.
                    runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expectedDesignerEntityName);
                    // This run uses the new settings, so the pagination bar is now expected in
                    // grid view.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.Pagination.IsPaginationBarDisaplyed(true),
                       $"Fail: Pagination bar is not displayed on grid view when report has 11 rows and 'Rows Per Page' is set to 3.");
                    // The first page is expected to hold 3 rows, with a wait of up to 5 seconds
                    // for the rows to render.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data row count on first page of grid view after setting 'Rows Per Page' to 3, expected '3', but getting '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'.");

                    // Jumping to the last page and waiting for the spinner lets the page indicator
                    // and row count update before they are checked.
                    runReportDialog.ReportViewerPart.GridView.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                    runReportDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.Pagination.IsPageActive(4,5),
                        $"Fail: After clicking on the last of page navigation bar, on pagination bar 4th page is not active on grid view.");
                    // The 4th page holds the remaining 11 - 9 = 2 rows.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data row count on the 4th page of report after clicking on the last page of page navigation bar on grid view, expected '2', but getting '{runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'.");


                    // Navigate to 'Text View' again.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                    runReportDialog.WaitUntilSpinnerGone();
                    // This time the configuration panel is closed after loading the text view,
                    // unlike the first visit to the text view.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Report is not loaded in text view after switching it from grid view.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.Pagination.IsPaginationBarDisaplyed(true),
                       $"Fail: Pagination bar is not displayed on text view when report has 11 rows and 'Rows Per Page' is set to 3.");

                    // The text view is expected to keep page 4, the page that was active in grid
                    // view before the switch.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.Pagination.IsPageActive(4, 5),
                        "Fail: Correct page is not active on Text view after switching to it from grid view.");
                    // Page 4 still holds 2 rows, and its group header is expected to be the Form
                    // group.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsNumberOfRowsMatched(2),
                        $"Fail: Not getting expected data row count on the 4th page of report after switching to it from grid view, expected '2', but getting '{runReportDialog.ReportViewerPart.TextView.NumberOfRows}'.");
                    runReportDialog.ReportViewerPart.TextView.AssertGroupingRowHeader(new string[] { "Entity Type Short Name: Form" },
                        "Fail: Correct group header is not displayed on 4th page of text view when selected 'Entity Type Short Name' for its 'Default Text Group' property. ");

                    // Going to the first page changes which groups are visible, so the header
                    // check below is made against page 1.
                    runReportDialog.ReportViewerPart.TextView.Pagination.ClickOnNavigationButton(NavigationButton.First);
                    runReportDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.Pagination.IsPageActive(1, 5),
                        $"Fail: After clicking on the first of page navigation bar, on pagination bar 1st page is not active on text view.");
                    // The three rows of page 1 are expected to fall into two groups, Report and
                    // Rule, each with its own header.
                    runReportDialog.ReportViewerPart.TextView.AssertGroupingRowHeader(new string[] { "Entity Type Short Name: Report", "Entity Type Short Name: Rule" },
                        "Fail: Correct group header is not displayed on 1st page of text view when selected 'Entity Type Short Name' for its 'Default Text Group' property. ");
                    CloseRunReportDialog(runReportDialog);

                    // Set value of 'Default Text Group' to default.
                    reportDesigner.RightSideBar.Properties.Expand("Results");
                    // Use Paging is turned off while Rows Per Page stays at 3, so the pagination
                    // bar is expected to disappear even though a page size is still set.
                    BoolEditor usePagingEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Use Paging");
                    usePagingEditor.Value = false;
                    // The editor is looked up again after the Results section is expanded a second
                    // time, rather than reusing the reference from before the run dialog was
                    // opened.
                    defaultTextGroupEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default Text Group");
                    defaultTextGroupEditor.Clear();

                    // Assert the changes make on grid view.
                    runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expectedDesignerEntityName);
                    // With paging off, grid view is expected to show no pagination bar.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.Pagination.IsPaginationBarDisaplyed(false),
                        $"Fail: Pagination bar loaded on grid view when report has 11 rows and all paging setting is set to default.");

                    // The configuration panel is left open after loading the text view, because
                    // the group option checks that follow read it from that panel.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                    runReportDialog.WaitUntilSpinnerGone();
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Text;

                    // Assert the changes make on text view after clearing the 'Default Text Group' property on designer.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.IsViewLoaded(), "Fail: Report is not loaded in text view after switching it from grid view.");
                    // Text view is also expected to show no pagination bar once paging is off.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.TextView.Pagination.IsPaginationBarDisaplyed(false),
                        $"Fail: Pagination bar loaded on text view when report has 11 rows and all paging setting is set to default.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ReportHeader.IsGroupOptionDisplayed(),
                        $"Fail: Group option is not displayed under configuration dialog on text view when 'Default Text Group' property has the default value");

                    // After the Default Text Group property is cleared, the group-by selection in
                    // the configuration panel is expected to read None.
                    string actualSelectedGroupByOption = runReportDialog.ReportViewerPart.ReportHeader.GetSelectedGroupByField();
                    FrameworkUnitTestAssertion.Assert(actualSelectedGroupByOption == "None",
                        $"Fail: Correct Group option is not selected under configuration dialog on text view when cleared the selected value of 'Default Text Group' property.");

                    // The configuration panel is closed before counting group headers, which are
                    // expected to be zero now that no default group is set.
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    runReportDialog.ReportViewerPart.TextView.AssertGroupingRowHeadeCount(
                        0, "Fail: Correct Group header count is not displayed on text view when cleared the selected value of 'Default Text Group' property.");
                }
                finally
                {
                    // Reverting in finally undoes the added Text List view and the paging and
                    // grouping changes, even when an assertion has failed.
                    reportDesigner.RevertToCheckPoint("Checkpoint For Unit Test"); // To ensure that the changes made by us get reverted back
                }
            });
        }
    }
}
