namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using JaltaTec.UnitTests.Web.PageModels.Designer;
    using JaltaTec.UnitTests.Web.PageModels.Action;
    using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
    using JaltaTec.UnitTests.Web.PageModels.Report;
    using JaltaTec.UnitTests.Web.PageModels.Dialogs;
    using System;

    /// <summary>
    /// Defines the auto generated test methods for 'Report Designer' page. 
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Report Designer")]
    [TestFixture]
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Folder and report ids used to open the designer. Every step below assumes this report
        /// starts with no data source, fields or views. The finally block depends on that too.
        /// </summary>
        private const string REPORT_DESIGNER_FOLDER_ID = "96cec6ea-99a7-11ea-aa29-408d5c973c5c";
        private const string BLANK_REPORT_ID = "db3a915c-99a7-11ea-aa29-408d5c973c5c";

        [Test]
        public void AddMatrixViewTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                page.WaitForPortalSpinner();

                try
                {
                    //Step 1

                    //Add 'Faculty' data soure.
                    page.AddDataSource("Faculty");

                    //Verify that correct data source is added on data sources.
                    FrameworkUnitTestAssertion.Assert(page.IsDataSourceAdded("Faculty", 10), $"Fail: 'Faculty' data source is not added on report designer.");

                    //Add 'Last Name' and 'Time of Birth' data fields.
                    page.AddDataFields(new[] { "Last Name", "Time of Birth" });

                    //Verify that correct fields are added under data fields.
                    page.AssertAddedDataFields(new[] { "Last Name", "Time of Birth" }, "Fail: Correct data fields are not added after adding it on report designer.");

                    //Add Matrix view.
                    page.AddView("Matrix");

                    //Verify that correct views are added after adding new views.
                    page.AssertAddedViews(new[] { "Data", "Matrix" }, "Fail: Correct view are not added after adding new views on report designer.");

                    //Verify that correct views are displayed under designer quick add.
                    page.AssertViewUnderDesignerQuickAdd(new[] { "Data", "Matrix" }, "Fail: Correct views are not displayed on designer quick add.");

                    //Verify that matrix is selected after adding it.
                    FrameworkUnitTestAssertion.Assert(page.IsViewSelected("Matrix", 10), $"Fail: 'Matrix' view is not selected after adding it.");

                    //Verify that matrix dimension holder is displayed once matrix is added. 
                    FrameworkUnitTestAssertion.Assert(page.IsMatrixDimensionHolderDisplayed(), $"Fail: Matrix dimension holder is not displayed after adding 'Matrix' view on report designer.");

                    //Step 2

                    //Click on grid column 'Add Dimension' action button.
                    page.AddDimension(RowOrColumn.Column);

                    //Verify that expected actions are available on action menu.
                    var actionMenu = new ContextMenu(driver);
                    // The order and names must match the menu the designer shows for a column with
                    // no dimension yet.
                    var expectedNames = new[] {"Add All Dimension", "Add Field Dimension", "Add Date Dimension", "Add Aging Dimension", "Add Numeric Range Dimension",
                        "Add Summary Dimension", "Add Calc Dimension", "Add Label Dimension"};
                    actionMenu.AssertExpectedActions(expectedNames, $"Fail: Action menu displayed after clicking on column 'Add Dimension' does not has expected actions names.");

                    //Click action menu item 'Add All Dimension'.
                    actionMenu.ClickOnAction("Add All Dimension");

                    //Wait for the "Edit" dialog to open and close it. 
                    var dialog = new PropertyGridDialog(page, "Edit", true, true);
                    // Closing without saving still keeps the All Dimension. The next assertion
                    // relies on that.
                    dialog.Close();

                    //Verify that expected dimension gets added.
                    page.AssertAddedDimensions(RowOrColumn.Column, new[] { "All Dimension" }, $"Fail: Not getting expected column dimension after adding dimension om report designer.");

                    //Click on grid row 'Add Dimension' action button.
                    page.AddDimension(RowOrColumn.Row);

                    //Verify that expected actions are available on action menu.
                    actionMenu = new ContextMenu(driver);
                    // This is the same 8 actions listed for the column menu above. Only the count
                    // is checked for rows.
                    FrameworkUnitTestAssertion.Assert(actionMenu.GetActionCount() == 8, $"Fail: Action menu displayed after clicking on row 'Add Dimension' does not has expected number of actions, expected '8' but getting '{actionMenu.GetActionCount()}' ");

                    //Click action menu item 'Add Field Dimension'.
                    actionMenu.ClickOnAction("Add Field Dimension");

                    //Verify that "Edit" dialog gets opened and submit values. 
                    dialog = new PropertyGridDialog(page, "Edit", true, true);
                    var fieldEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldEditor.ClickOnDropDownButton();
                    fieldEditor.SelectItem("Date of Birth With Time");

                    var formatEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Format");
                    formatEditor.ClickOnDropDownButton();
                    // The format list only appears with these 14 entries while a date/time field
                    // is selected. That is why "Date of Birth With Time" is picked first.
                    formatEditor.AssertListItemsCount(14, "Fail: Not getting expected count of items under date time format's list.");
                    formatEditor.SelectItem("Other");
                    // The "Other Format" editor only appears after "Other" is chosen, so it needs
                    // a waiting lookup instead of an immediate one.
                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.HasEditorByDataLabelWithWait("Other Format"), "Fail: 'Other Format' editor is not displayed after selecting 'Other' as date time format.");

                    // Switches the field from the date field to a boolean one after the date
                    // format list has been checked. The row dimension then yields the two values
                    // "False" and "True" asserted below.
                    fieldEditor.ClickOnDropDownButton();
                    fieldEditor.SelectItem("Is Married");
                    var field = fieldEditor.Text;
                    FrameworkUnitTestAssertion.Assert(field == "Is Married", $"Fail: Not getting expected field as selected after selecting field from list under 'Field' combo editor, expected 'Is Married' but getting '{field}'");
                    dialog.SubmitValueOnPropertyGrid();
                    // The dimension list is read right after this. It has to wait until the submit
                    // round trip finishes, or the old list may be read.
                    page.WaitUntilSpinnerGone();

                    //Verify that expected dimension gets added.
                    page.AssertAddedDimensions(RowOrColumn.Row, new[] { "Is Married" }, $"Fail: Not getting expected row dimension after adding dimension on report designer.");

                    //Verify that correct data are displayed under matrix preview after adding row and column dimensions.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasVerticalDimensionValuesMatched(new[] { "All Dimension" }), "Fail: Expected column dimensions are not displayed at level 0 under matrix preview after adding dimension.");
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasHorizontalDimensionValuesMatched(new[] { "False", "True" }), "Fail: Expected row dimensions are not displayed at level 0 under matrix preview after adding dimension.");
                    // Reading the cell once more inside the message shows the actual value when
                    // the wait gives up.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.MatchCellValueWithWait(1, 0, "2"), "Fail: Correct value is not displayed on cell (1,0) under matrix preview, expected value as '2', but getting '" + page.MatrixView.GetCellValue(1, 0) + "'");

                    //Step 3

                    //Click on grid column 'Add Dimension' action button.
                    page.AddDimension(RowOrColumn.Column);

                    actionMenu = new ContextMenu(driver);

                    //Click action menu item 'Add Field Dimension'.
                    actionMenu.ClickOnAction("Add Field Dimension");

                    //Verify that "Edit" dialog gets opened and submit values. 
                    dialog = new PropertyGridDialog(page, "Edit", true, true);
                    fieldEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldEditor.ClickOnDropDownButton();
                    fieldEditor.SelectItem("Last Name");
                    dialog.SubmitValueOnPropertyGrid();

                    //Verify that expected dimension gets added.
                    page.AssertAddedDimensions(RowOrColumn.Column, new[] { "All Dimension", "Last Name" }, $"Fail: Not getting expected column dimension after adding dimensions.");

                    //Click on 'Total' icon on row axis header. 
                    page.ClickOnTotal(RowOrColumn.Row);
                    // The row total must be in place before the percent icon is clicked. The row
                    // labels asserted later place "Total" after both percent rows.
                    page.WaitUntilSpinnerGone();

                    //Click on 'Percent' icon on 'Is Manied' row dimension.
                    page.ClickOnDimensionPercentSymbol(RowOrColumn.Row, "Is Married");

                    //Verify that percent field is added for 'Is Manied' row dimension after clicking on percent icon.
                    FrameworkUnitTestAssertion.Assert(page.HasDimensionField(RowOrColumn.Row, "Is Married", "Percent"), "Fail: 'Percent field is not added for rows dimension after clicking on percent icon.'");

                    //Click on 'Total' icon on column dimension.
                    page.ClickOnDimensionTotalSymbol(RowOrColumn.Column, "All Dimension");

                    //Verify that total field is added for 'All Dimension' column dimension after clicking on percent icon.
                    FrameworkUnitTestAssertion.Assert(page.HasDimensionField(RowOrColumn.Column, "All Dimension", "Total"), "Fail: 'Total field is not added for columns dimension after clicking on total icon.'");

                    //Verify that correct data are displayed under matrix preview after adding row and column dimensions.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasVerticalDimensionValuesMatched(new[] { "All Dimension", "Total" }), "Fail: Expected column dimensions are not displayed at level 0 under matrix preview after adding total field and total column.");
                    // Level 1 is the second header row. It comes from the Last Name dimension
                    // added under All Dimension, one column per record.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasVerticalDimensionValuesMatched(new[] { "Warner", "Watson", "Morgan", "Sandhu" }, 1), "Fail: Expected column dimensions are not displayed at level 1 under matrix preview after adding new dimension.");
                    // Each row value is followed by its own Percent row, then the row Total added
                    // above.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasHorizontalDimensionValuesMatched(new[] { "False", "Percent", "True", "Percent", "Total" }), "Fail: Expected row dimensions are not displayed at level 0 under matrix preview after adding percent and total.");
                    // "{0:P}" uses the current culture and two decimals by default, so 1.00
                    // becomes "100.00%" under en-US. This only matches the preview when the test
                    // thread and the page format percentages the same way.
                    var expectedValue = string.Format("{0:P}", 1.00);
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.GetCellValue(3, 2) == expectedValue, "Fail: Correct value is not displayed on cell (3, 2) under matrix preview, expected value as '" + expectedValue + "', but getting '" + page.MatrixView.GetCellValue(3, 2) + "'");
                    // 0.50 formats as "50.00%" under en-US. This fits a row holding 2 of the 4
                    // records, the same 2 seen in cell (1,0) in Step 2.
                    expectedValue = string.Format("{0:P}", 0.50);
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.GetCellValue(1, 4) == expectedValue, "Fail: Correct value is not displayed on cell (1, 4) under matrix preview, expected value as '" + expectedValue + "', but getting '" + page.MatrixView.GetCellValue(1, 4) + "'");
                    // The total across all records. It matches the single-cell count of 4 checked
                    // once every dimension has been removed.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.GetCellValue(4, 4) == "4", "Fail: Correct value is not displayed on cell (4, 4) under matrix preview, expected value as '4', but getting '" + page.MatrixView.GetCellValue(4, 4) + "'");

                    //Step 4

                    //Click on 'Total' icon on row axis header to remove it from matrix report. 
                    page.ClickOnTotal(RowOrColumn.Row);

                    //Click on 'Last Name' column dimension.
                    page.ClickOnDimension(RowOrColumn.Column, "Last Name");

                    //Verify that expected actions are available on action menu.
                    actionMenu = new ContextMenu(driver);
                    // "Move Up" is offered here because Last Name is the second column dimension.
                    // The row menu below lacks it because there is only one row dimension.
                    expectedNames = new[] { "Edit", "Move Up", "Remove" };
                    actionMenu.AssertExpectedActions(expectedNames, $"Fail: Action menu displayed after clicking on column dimension does not has expected actions names.");

                    //Click action menu item 'Move Up'.
                    actionMenu.ClickOnAction("Move Up");
                    // The order of the dimensions is read next, so the move has to be finished
                    // first.
                    page.WaitForPortalSpinner();

                    //Verify that dimensions are in the expected order after moving up.
                    page.AssertAddedDimensions(RowOrColumn.Column, new[] { "Last Name", "All Dimension" }, $"Fail: Not getting expected row dimension after Moving Up dimension on report designer.");

                    //Click on 'Total' icon on column axis header to remove it from matrix report.
                    page.ClickOnTotal(RowOrColumn.Column);

                    //Click on 'Is Married' row dimension.
                    page.ClickOnDimension(RowOrColumn.Row, "Is Married");

                    //Verify that expected actions are available on action menu.
                    actionMenu = new ContextMenu(driver);
                    expectedNames = new[] { "Edit", "Remove" };
                    actionMenu.AssertExpectedActions(expectedNames, $"Fail: Action menu displayed after clicking on row dimension does not has expected actions names.");

                    //Click action menu item 'Edit'.
                    actionMenu.ClickOnAction("Edit");

                    //Verify that "Edit" dialog gets opened and submit values. 
                    dialog = new PropertyGridDialog(page, "Edit", true, true);
                    FrameworkUnitTestAssertion.Assert(dialog.HasButtonWithText("SAVE"), "Fail: On 'Edit' property grid dialog not getting button with text as 'SAVE'.");

                    fieldEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldEditor.ClickOnDropDownButton();
                    fieldEditor.SelectItem("Height");
                    dialog.SubmitValueOnPropertyGrid();

                    //Verify that expected dimension gets added.
                    page.AssertAddedDimensions(RowOrColumn.Row, new[] { "Height" }, $"Fail: Not getting expected row dimension after editing dimension on report designer.");

                    //Verify that percent field is kept for 'Height' row dimension after editing it.
                    FrameworkUnitTestAssertion.Assert(page.HasDimensionField(RowOrColumn.Row, "Height", "Percent"), "Fail: 'Percent field is not added for rows dimension after editing the dimension.'");

                    //Verify that correct data are displayed under matrix preview after editing dimensions.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasVerticalDimensionValuesMatched(new[] { "All Dimension", "Total", "All Dimension", "Total", "All Dimension", "Total", "All Dimension", "Total" }, 1), "Fail: Expected column dimensions are not displayed at level 1 under matrix preview after moving up dimension and removing column total.");
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasVerticalDimensionValuesMatched(new[] { "Warner", "Watson", "Morgan", "Sandhu", "Total" }), "Fail: Expected column dimensions are not displayed at level 0 under matrix preview after moving up dimension and removing column total.");
                    // Height values become the row labels, each with the Percent row that was kept
                    // after the edit. The row total was turned off at the start of Step 4.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasHorizontalDimensionValuesMatched(new[] { "5.56", "Percent", "5.21", "Percent", "4.95", "Percent", "4.11", "Percent" }), "Fail: Expected row dimensions are not displayed at level 0 under matrix preview after editing dimension and removing row total.");
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.GetCellValue(6, 6) == "1", "Fail: Correct value is not displayed on cell (6, 6) under matrix preview, expected value as '1', but getting '" + page.MatrixView.GetCellValue(6, 6) + "'");

                    //Step 5

                    //Click on 'Last Name' column dimension.
                    page.ClickOnDimension(RowOrColumn.Column, "Last Name");

                    //Click action menu item 'Remove'.
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Remove");
                    // The next dimension click needs a fresh layout, so each removal waits for the
                    // spinner before going on.
                    page.WaitForPortalSpinner();

                    //Click on 'Percent' icon on 'Height' row dimension.
                    page.ClickOnDimensionPercentSymbol(RowOrColumn.Row, "Height");

                    //Verify that percent field is removed from 'Height' row dimension.
                    FrameworkUnitTestAssertion.Assert(!page.HasDimensionField(RowOrColumn.Row, "Height", "Percent", 2), "Fail: 'Percent field is not get removed from columns dimension after clicking on total icon.'");

                    //Click on 'Height' row dimension.
                    page.ClickOnDimension(RowOrColumn.Row, "Height");

                    //Click action menu item 'Remove'.
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Remove");
                    page.WaitForPortalSpinner();

                    //Click on 'All Dimension' column dimension.
                    page.ClickOnDimension(RowOrColumn.Column, "All Dimension");

                    //Click action menu item 'Remove'.
                    actionMenu = new ContextMenu(driver);
                    actionMenu.ClickOnAction("Remove");
                    page.WaitForPortalSpinner();

                    //Click on grid row 'Add Dimension' action button.
                    page.AddDimension(RowOrColumn.Row);

                    actionMenu = new ContextMenu(driver);

                    //Click action menu item 'Add All Dimension'.
                    actionMenu.ClickOnAction("Add All Dimension");

                    //Wait for the "Edit" dialog to open and close it. 
                    dialog = new PropertyGridDialog(page, "Edit", true, true);
                    dialog.Close();

                    //Verify that expected dimension gets added.
                    page.AssertAddedDimensions(RowOrColumn.Row, new[] { "All Dimension" }, $"Fail: Not getting expected column dimension when adding dimension after removing all the dimensions on report designer.");

                    //Click on 'Total' icon on column axis header. 
                    page.ClickOnTotal(RowOrColumn.Column);

                    //Verify that correct data are displayed under matrix preview after adding row dimension.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasVerticalDimensionValuesMatched(new[] { "All Dimension" }), "Fail: Expected column dimensions are not displayed at level 0 under matrix preview when no dimension is added.");
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.HasHorizontalDimensionValuesMatched(new[] { "All Dimension" }), "Fail: Expected row dimensions are not displayed at level 0 under matrix preview when adding dimension after removing dimensions.");
                    // With one All Dimension on each axis, the single cell holds the count of all
                    // records, 4.
                    FrameworkUnitTestAssertion.Assert(page.MatrixView.GetCellValue(0, 0) == "4", "Fail: Correct value is not displayed on cell (0, 0) under matrix preview, expected value as '4', but getting '" + page.MatrixView.GetCellValue(0, 0) + "'");

                    //Verify default view under right side bar.
                    page.RightSideBar.Properties.Expand(new[] { "Settings" });
                    var defaultView = page.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default View");
                    defaultView.ClickOnDropDownButton();
                    // After the Matrix view was added, the list should hold only the Data and
                    // Matrix views.
                    defaultView.AssertListItemsCount(2, "Fail: Not getting expected count of items under default view's list.");
                    FrameworkUnitTestAssertion.Assert(defaultView.HasItem("Matrix"), "Fail: Matrix is not present under default view's list.");
                    defaultView.SelectItem("Matrix");
                    var view = defaultView.Text;
                    FrameworkUnitTestAssertion.Assert(view == "Matrix", $"Fail: Not getting expected item as selected after selecting it from default view's list, expected 'Matrix' but getting '{view}'");

                    //Run report.
                    page.Header.RunReport();
                    var dialog1 = new RunReportDialog(page, "BlankReport");
                    // The viewer is set to Matrix before it is read. The checks below use its
                    // matrix grid.
                    dialog1.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                    FrameworkUnitTestAssertion.Assert(dialog1.ReportViewerPart.MatrixView.IsViewLoaded(), "Fail: Created report is not loaded in default matrix view after running it.");

                    FrameworkUnitTestAssertion.Assert(dialog1.ReportViewerPart.MatrixView.HasVerticalDimensionValuesMatched(new[] { "All Dimension" }), "Fail: Expected column dimensions are not displayed at level 0 under matrix view when no dimension is added.");
                    FrameworkUnitTestAssertion.Assert(dialog1.ReportViewerPart.MatrixView.HasHorizontalDimensionValuesMatched(new[] { "All Dimension" }), "Fail: Expected row dimensions are not displayed at level 0 under matrix view.");
                    FrameworkUnitTestAssertion.Assert(dialog1.ReportViewerPart.MatrixView.GetCellValue(0, 0) == "4", "Fail: Correct value is not displayed on cell (0, 0) under matrix view, expected value as '4', but getting '" + dialog1.ReportViewerPart.MatrixView.GetCellValue(0, 0) + "'");
                    // The dialog is closed before the designer is used again. The quick add state
                    // checked next belongs to the designer page.
                    CloseRunReportDialog(dialog1); 

                    //Verify that matrix view is selected after running report.
                    FrameworkUnitTestAssertion.Assert(page.IsViewSelectedUnderDesignerQuickAdd("Matrix", 10), $"Fail: Matrix view is not selected under report designer quick add after closing run report dialog.");
                    // Removing the view should leave the Data view and the data fields added in
                    // Step 1 as they were.
                    page.RemoveView("Matrix");

                    //Verify that correct views remain after removing the view.
                    page.AssertAddedViews(new[] { "Data" }, "Fail: 'Matrix' view does not gets removed from views after removing it on report designer.");

                    //Verify that correct views are displayed under designer quick add.
                    page.AssertViewUnderDesignerQuickAdd(new[] { "Data" }, "Fail: Matrix' view does not gets removed from designer quick add after removing it from views.");

                    //Verify that data view is selected after removing matrix view.
                    FrameworkUnitTestAssertion.Assert(page.IsViewSelected("Data", 10), $"Fail: 'Data' view is not selected after selecting it.");
                    page.AssertAddedDataFields(new[] { "Last Name", "Time of Birth" }, "Fail: Correct data fields are not added after removing 'Matrix' view on report designer.");

                }
                finally
                {
                    // Runs even when an assertion above throws, so the shared blank report goes
                    // back to its saved state and the next run starts from an empty designer. A
                    // checkpoint with exactly this name must already exist on that report.
                    page.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
    }
}
