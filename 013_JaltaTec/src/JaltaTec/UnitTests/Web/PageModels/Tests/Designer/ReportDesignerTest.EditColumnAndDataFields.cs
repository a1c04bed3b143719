/*
 * Drives a report designer web page through Selenium to check three behaviours: when grid cells
 * can be edited, how Auto Preview and Limit Rows control the preview, and how data fields are
 * added, renamed and removed. Each NUnit test hands a lambda to WebTestRunner.RunTest, which
 * passes in the WebDriver. The lambda opens a ReportDesigner on a stored report and then acts
 * through page models: property-grid editors, the preview GridView, the filter layer, dialogs and
 * the Run Report dialog. Results are checked with FrameworkUnitTestAssertion. The steps in each
 * test build on one another, because every action changes designer state that later assertions
 * rely on. Each test ends in a finally block that reverts the report to a named checkpoint, so the
 * stored report is left in a known state for the next run.
 */
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// The checks here expect a cell to become editable only when both the report's 'Editable'
        /// property and the column's 'Can Edit' property are true, in the designer preview and in
        /// the Run Report dialog alike. They also follow where an edited value ends up. Values
        /// typed in the preview do not reach the runtime data. Values typed at runtime survive a
        /// refresh and appear in the preview once it is refreshed.
        /// </summary>
        [Test]
        public void EditColumnTest()
        {
            // The whole scenario runs inside this lambda, and every page model below is built on
            // the driver it receives.
            WebTestRunner.RunTest((driver) =>
            {
                // The report is looked up by folder and report id; the header check below confirms
                // it is the one named 'ReportWithRunTimeFilter'.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, "bfb40559-b08c-11ea-abf9-0c9d9266b5e4");
                // The portal spinner must be gone before the header is read, or the name may not
                // be rendered yet.
                reportDesigner.WaitForPortalSpinner();

                string designerHeaderName = reportDesigner.Header.DesignerEntityName;
                string expEntityName = "ReportWithRunTimeFilter";
                // This assertion sits before the try block, so if it fails the checkpoint revert
                // is skipped; nothing has been changed at this point.
                FrameworkUnitTestAssertion.Assert(designerHeaderName == expEntityName,
                    $"Fail: Correct report name is not displayed on designer header, expected '{expEntityName}' but getting '{designerHeaderName}'");

                // The finally block reverts the report even when an assertion throws partway
                // through, undoing the property changes made below.
                try
                {
                    //Default Settings...
                    string failMsgP = "Fail: Second row's first column gets editable when clicking on it under preview when report has default settings.";

                    // The preview must show 11 data rows, which matches the 11 entries later
                    // checked at runtime. The row count is polled for up to 5 seconds, and the
                    // failure message reads the count again for reporting.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(11, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview, expected '11' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");

                    // Row ids count from zero, as the messages show: id "1" is the second row and
                    // id "2" the third. The third argument is the column position, 0 for 'Entity
                    // Name' and 1 for 'Entity Type Short Name'.
                    reportDesigner.GridView.EditColumn("1", "Entity Name", 0, false);

                    // Checks that expect no edit pass a short 2-second window so they fail fast.
                    // Checks that expect an edit pass null instead.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.IsCellEditable("1", "Entity Name", 0, TimeSpan.FromSeconds(2), false, true),
                        failMsgP);

                    //Deafault Colum Settings With Reports 'Editable' property true...
                    reportDesigner.RightSideBar.Properties.Expand(new string[] { "Grid View" });

                    // The editor is found by its label inside the 'Grid View' category expanded
                    // just above. Setting it turns on the report-level 'Editable' flag.
                    BoolEditor reportEditablePropertyEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Editable");
                    reportEditablePropertyEditor.Value = true;

                    // With the report editable but the column left at its defaults, clicking the
                    // cell must still not open an editor.
                    reportDesigner.GridView.EditColumn("1", "Entity Name", 0, false);

                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.IsCellEditable("1", "Entity Name", 0, TimeSpan.FromSeconds(2), false, true),
                        "Fail: Second row's first column gets editable when clicking on it under preview when Column has default settings and reports 'Editable' property is set to true.");

                    //Deafault Colum 'Can Edit' Settings With Reports 'Editable' property true...
                    reportDesigner.SelectDataField("Entity Name");
                    // Selecting a data field reloads the sidebar with column properties, so it has
                    // to finish loading before 'Can Edit' can be found.
                    reportDesigner.RightSideBar.WaitForLoading();

                    // Turning on 'Can Edit' for 'Entity Name' completes the pair with the report
                    // flag, which the assertion at 82 expects to allow editing.
                    BoolEditor columnCanEditPropertyEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Can Edit");
                    columnCanEditPropertyEditor.Value = true;

                    // Switching back to report settings reloads the sidebar again. The wait and
                    // the re-expand of 'Grid View' come before any report editor is looked up.
                    reportDesigner.ShowReportSetting();

                    // Report-level editors are looked up only after this reload has finished.
                    reportDesigner.RightSideBar.WaitForLoading();
                    reportDesigner.RightSideBar.Properties.Expand(new string[] { "Grid View" });

                    // Grid Settings Type must be 'Specified', and the row click action set next,
                    // before the editable cell is checked at 82.
                    ComboEditor gridSettingsTypePropertyEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Grid Settings Type");
                    gridSettingsTypePropertyEditor.ClickOnDropDownButton();
                    gridSettingsTypePropertyEditor.SelectItem("Specified");

                    // Row left-click actions are turned off here as part of the same grid
                    // configuration.
                    ComboEditor rowLeftClickActionTypePropertyEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Row Left Click Action Type");
                    rowLeftClickActionTypePropertyEditor.ClickOnDropDownButton();
                    rowLeftClickActionTypePropertyEditor.SelectItem("No Actions");

                    // Grid stretch mode is switched on as the last part of this configuration.
                    BoolEditor isGridStretchModeEnablePropertyEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Enable Grid Stretch Mode");
                    isGridStretchModeEnablePropertyEditor.Value = true;

                    // Each property change refreshes the preview. The spinner must clear before
                    // the grid is clicked, or the click can land on a grid that is being replaced.
                    reportDesigner.WaitUntilSpinnerGone();

                    reportDesigner.GridView.EditColumn("1", "Entity Name", 0, false);

                    // With both flags true, the 'Entity Name' cell in the second row is expected
                    // to open for editing.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsCellEditable("1", "Entity Name", 0, null, false, true),
                        "Fail: Second row's first column is not getting editable when clicking on it under preview when Column's 'Can Edit' property and reports 'Editable' property is set to true.");

                    // Refreshing the preview rebuilds the grid, and the next assertion expects it
                    // to leave edit mode.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();

                    // After the refresh the same cell must no longer be in edit mode.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.IsCellEditable("1", "Entity Name", 0, TimeSpan.FromSeconds(2), false, true),
                        "Fail: Second row's first column is still editable under preview when clicking on it and refreshing preview.");

                    // 'Entity Type Short Name' keeps its default 'Can Edit', so the report flag
                    // alone must not make it editable.
                    reportDesigner.GridView.EditColumn("2", "Entity Type Short Name", 1, false);

                    // Even with the report flag set, this cell in the third row must stay closed
                    // to editing.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.IsCellEditable("2", "Entity Type Short Name", 1, TimeSpan.FromSeconds(2), false, true),
                        "Fail: Third row's second column is get editable when clicking on it under preview when Column has default settings and reports 'Editable' property is set to true.");

                    // This records the third row's value, 'Account Group Data Report', before it
                    // is edited.
                    reportDesigner.GridView.AssertValueOfSpecificColumnOfRow("2", "Entity Name", 0, "Account Group Data Report", "Fail: Not getting expected values for third rows first column under preview.", false);

                    //Editing Grid Content...
                    reportDesigner.GridView.EditColumn("1", "Entity Name", 0, false);
                    // Sending Tab from the open cell in row "1" moves editing down to the same
                    // column in row "2", which the next assertion checks.
                    reportDesigner.GridView.SendValueToEditedCell("1", "Entity Name", 0, Keys.Tab, false, false);

                    // The edit is expected to have moved to row "2" of 'Entity Name' after the
                    // Tab.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsCellEditable("2", "Entity Name", 0, null, false, true),
                        "Fail: Third row's first column is get editable after tabbing out from second rows first column.");

                    // The true flag makes the typed text replace the cell content, so the value
                    // becomes exactly 'Automated Testing' (checked at 109). At 140 the flag is
                    // false and the text is appended instead, turning 'Simple Test Flow' into
                    // 'Simple Test FlowTesting'.
                    reportDesigner.GridView.SendValueToEditedCell("2", "Entity Name", 0, "Automated Testing", true, false);

                    // The edited value is read back only after the sidebar has been switched to
                    // report settings.
                    reportDesigner.ShowReportSetting();

                    // The preview must now show 'Automated Testing' in the third row.
                    reportDesigner.GridView.AssertValueOfSpecificColumnOfRow("2", "Entity Name", 0, "Automated Testing", "Fail: Not getting updated values for third rows first column under preview after editing it values.", false);

                    // The runtime list below still has 'Account Group Data Report' in third place,
                    // so the value typed in the preview must not have reached the data behind the
                    // run.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expEntityName);

                    // There are 11 values in row order, the same count asserted for the preview at
                    // 36.
                    string[] expectedValues = new string[] { "SimpleTextboxRule", "PagingReport", "Account Group Data Report", "Simple Test Flow", "AdvancedMaskedFlow", "Textbox Form", "TexboxFlow", "Simple Account Report", "ImageFlow", "Advanced Masked Form", "Image Form" };
                    // The 'Entity Name' column at runtime must show the original list, without the
                    // preview edit.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Entity Name", 0, expectedValues, "Fail: Correct values are not displayed under 'Entity Name' column at runtime after editing a value of a cell at design time.", 5, false);
                    // This is the baseline for the fourth row (id "3"), which is edited at runtime
                    // below.
                    runReportDialog.ReportViewerPart.GridView.AssertValueOfSpecificColumnOfRow("3", "Entity Name", 0, "Simple Test Flow", "Fail: Not getting expected values for fourth rows first column at runtime.", false);

                    //Deafault Colum Settings With Reports 'Editable' property true...
                    runReportDialog.ReportViewerPart.GridView.EditColumn("2", "Entity Type Short Name", 1, false);

                    // At runtime the same rule applies: with default column settings the cell
                    // stays closed even though the report flag is set.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.IsCellEditable("2", "Entity Type Short Name", 1, TimeSpan.FromSeconds(2), false, true),
                        "Fail: Third row's second column is get editable when clicking on it at run time when Column has default settings and reports 'Editable' property is set to true.");

                    //Deafault Colum 'Can Edit' Settings With Reports 'Editable' property true...
                    runReportDialog.ReportViewerPart.GridView.EditColumn("4", "Entity Name", 0, false);

                    // At runtime, the 'Entity Name' cell in row "4" must open because both flags
                    // are true.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsCellEditable("4", "Entity Name", 0, null, false, true),
                        "Fail: Fifth row's first column is get editable after clicking on it at runtime when Column's 'Can Edit' property and reports 'Editable' property is set to true.");

                    // Tab moves editing from row "4" to row "5", the same behaviour seen in the
                    // preview at 100.
                    runReportDialog.ReportViewerPart.GridView.SendValueToEditedCell("4", "Entity Name", 0, Keys.Tab, false, false);

                    // Row "5" is expected to be in edit mode after the Tab.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsCellEditable("5", "Entity Name", 0, null, false, true),
                        "Fail: Sixth row's first column is not get editable after tabbing out from fifth rows first column at runtime.");

                    // The row is selected first, and the check that follows allows up to 20
                    // seconds for the editor to appear.
                    runReportDialog.ReportViewerPart.GridView.SelectRowById("3");
                    runReportDialog.ReportViewerPart.GridView.EditColumn("3", "Entity Name", 0, false);

                    // The fourth row's cell must become editable, allowing the longer 20-second
                    // window.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsCellEditable("3", "Entity Name", 0, TimeSpan.FromSeconds(20), false, true),
                        "Fail: Fourth row's first column is not get editable when clicking on it at run time when Column's 'Can Edit' property and reports 'Editable' property is set to true.");

                    // Typing with the flag set to false appends to the existing value. Selecting
                    // row "4" afterwards moves off the edited cell before its value is read back.
                    runReportDialog.ReportViewerPart.GridView.SendValueToEditedCell("3", "Entity Name", 0, "Testing", false, false);
                    runReportDialog.ReportViewerPart.GridView.SelectRowById("4");

                    // The appended result, 'Simple Test FlowTesting', must now show in the fourth
                    // row.
                    runReportDialog.ReportViewerPart.GridView.AssertValueOfSpecificColumnOfRow("3", "Entity Name", 0, "Simple Test FlowTesting", "Fail: Not getting updated values for fourth rows first column after editing it values at runtime.", false);

                    //Deafault Colum 'Can Edit' Settings With Reports 'Editable' property true
                    runReportDialog.ReportViewerPart.GridView.EditColumn("2", "Entity Name", 0, false);

                    // The third row's 'Entity Name' cell is expected to open here at runtime.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsCellEditable("2", "Entity Name", 0, null, false, true),
                        "Fail: Third row's first column is get editable after clicking on it at runtime when Column's 'Can Edit' property and reports 'Editable' property is set to true.");

                    // Refreshing the runtime report must end edit mode, but the value typed at 140
                    // has to survive it, as checked at 156.
                    runReportDialog.ReportViewerPart.ReportHeader.Refresh();
                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    // After the refresh the third row's cell must no longer be editable.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.IsCellEditable("2", "Entity Name", 0, TimeSpan.FromSeconds(2), false, true),
                        "Fail: Third row's first column is still editable when clicking on it and refreshing report at run time.");
                    // The fourth row must still read 'Simple Test FlowTesting' after the runtime
                    // refresh.
                    runReportDialog.ReportViewerPart.GridView.AssertValueOfSpecificColumnOfRow("3", "Entity Name", 0, "Simple Test FlowTesting", "Fail: Not getting updated values for fourth rows first column after editing it values and refreshing report at runtime.", false);

                    // The dialog is closed so that the designer preview can be checked again.
                    CloseRunReportDialog(runReportDialog);

                    //Grid updated values remains same under preview after editing values at runtime...
                    expectedValues = new string[] { "SimpleTextboxRule", "PagingReport", "Automated Testing", "Simple Test Flow", "AdvancedMaskedFlow", "Textbox Form", "TexboxFlow", "Simple Account Report", "ImageFlow", "Advanced Masked Form", "Image Form" };
                    // Before any refresh the preview still shows its own edit, 'Automated
                    // Testing', and not the runtime edit.
                    reportDesigner.GridView.AssertColumnValues("Entity Name", 0, expectedValues, "Fail: Correct values are not displayed under 'Entity Name' column under preview after editing a value of a cell at run time.", 5, false);

                    // Refreshing reloads the preview from the data. This drops 'Automated Testing'
                    // and picks up the runtime value 'Simple Test FlowTesting', as the expected
                    // list at 167 shows.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();

                    // Third place is back to 'Account Group Data Report' and fourth place holds
                    // the runtime edit.
                    expectedValues = new string[] { "SimpleTextboxRule", "PagingReport", "Account Group Data Report", "Simple Test FlowTesting", "AdvancedMaskedFlow", "Textbox Form", "TexboxFlow", "Simple Account Report", "ImageFlow", "Advanced Masked Form", "Image Form" };
                    // The refreshed preview must match this list.
                    reportDesigner.GridView.AssertColumnValues("Entity Name", 0, expectedValues, "Fail: Correct values are not displayed under 'Entity Name' column under preview when refreshing preview after editing a value of a cell.", 5, false);

                    // Running the report again shows whether the runtime edit was kept between
                    // runs.
                    runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expEntityName);

                    // The reopened run must still show 'Simple Test FlowTesting' in the fourth
                    // row.
                    runReportDialog.ReportViewerPart.GridView.AssertValueOfSpecificColumnOfRow("3", "Entity Name", 0, "Simple Test FlowTesting", "Fail: Not getting expected values for fourth rows first column at run time after updating its value.", false);

                    //Updating values at runtime...
                    runReportDialog.ReportViewerPart.GridView.EditColumn("3", "Entity Name", 0, false);
                    // Replace mode (true) writes the original 'Simple Test Flow' back into the
                    // data changed at 140, and selecting row "4" moves off the cell.
                    runReportDialog.ReportViewerPart.GridView.SendValueToEditedCell("3", "Entity Name", 0, "Simple Test Flow", true, false);
                    runReportDialog.ReportViewerPart.GridView.SelectRowById("4");

                    // The fourth row must again read 'Simple Test Flow'.
                    runReportDialog.ReportViewerPart.GridView.AssertValueOfSpecificColumnOfRow("3", "Entity Name", 0, "Simple Test Flow", "Fail: Not getting updated values for fourth rows first column after editing it values at runtime.", false);

                    // The dialog is closed before the preview is checked.
                    CloseRunReportDialog(runReportDialog);

                    // After this refresh the preview list matches the original runtime list from
                    // 113, confirming the data value was restored.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();

                    // This is the same list as at 113.
                    expectedValues = new string[] { "SimpleTextboxRule", "PagingReport", "Account Group Data Report", "Simple Test Flow", "AdvancedMaskedFlow", "Textbox Form", "TexboxFlow", "Simple Account Report", "ImageFlow", "Advanced Masked Form", "Image Form" };
                    // The refreshed preview must match the original values.
                    reportDesigner.GridView.AssertColumnValues("Entity Name", 0, expectedValues, "Fail: Correct values are not displayed under 'Entity Name' column under preview when refreshing preview after editing a value of a cell.", 5, false);

                    // The report-level 'Editable' editor sits in 'Grid View', so the category is
                    // expanded before the editor is looked up.
                    reportDesigner.RightSideBar.Properties.Expand(new string[] { "Grid View" });

                    // The editor is fetched again before use rather than reusing the earlier
                    // instance.
                    reportEditablePropertyEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Editable");
                    // Setting 'Editable' to false leaves the column's 'Can Edit' at true, so this
                    // step tests the report flag on its own.
                    reportEditablePropertyEditor.Value = false;

                    // The preview refreshes after the property change, and the grid is used only
                    // once the spinner is gone.
                    reportDesigner.WaitUntilSpinnerGone();

                    // The cell is clicked to try to start an edit.
                    reportDesigner.GridView.EditColumn("1", "Entity Name", 0, false);

                    // With the report flag false, the column flag alone must not allow editing in
                    // the preview.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.IsCellEditable("1", "Entity Name", 0, TimeSpan.FromSeconds(2), false, true),
                        "Fail: Second row's first column is get editable under preview when Column's 'Can Edit' property is set to true and reports 'Editable' property is set to false.");

                    // A fresh run picks up the report setting changed at 192.
                    runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, expEntityName);

                    // With the report flag false, the cell must also stay closed at runtime.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.IsCellEditable("1", "Entity Name", 0, TimeSpan.FromSeconds(2), false, true),
                        "Fail: Second row's first column is editable when Column's 'Can Edit' property is set to true and reports 'Editable' property is set to false.");
                }
                finally
                {
                    // The report is restored to the checkpoint named here, undoing the report and
                    // column property changes made by this test.
                    reportDesigner.RevertToCheckPoint("Checkpoint For Unit Test");
                }
            });
        }

        /// <summary>
        /// Checks that Auto Preview controls whether designer changes reach the preview at once or
        /// only on 'Refresh Preview'. Also checks that 'Limit Rows In Preview' caps the preview's
        /// row count, and that the preview setting is kept after saving, closing and reopening the
        /// report.
        /// </summary>
        [Test]
        public void AutoRefreshAndLimitRowsPropertiesTest()
        {
            // The whole scenario runs inside this lambda.
            WebTestRunner.RunTest((driver) =>
            {
                // Starts from the blank report, which AddDataFieldsTest also uses. Both tests
                // revert to the same checkpoint name.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();

                // The finally block reverts the report even when a check fails, which matters
                // because this test saves the report.
                try
                {
                    // The 'Faculty' data source provides the rows behind every row-count check
                    // below.
                    reportDesigner.AddDataSource("Faculty");

                    // The data source must appear in the designer before any fields are added.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"),
                        "Fail: 'Faculty' data source is not added on report designer.");

                    //Auto Preview True Check...
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AutoPreviewValue,
                        "Fail: 'Auto Preview' property is not set to True by default.");

                    // With Auto Preview on by default, adding a field must show up as a preview
                    // column without a refresh.
                    reportDesigner.AddDataFields("First Name");

                    // 'First Name' must be listed as an added data field.
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name" }, "Fail: 'First Name' data field is not added after adding it on report designer.");

                    // The new column must also appear in the preview.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name" }, "Fail: Added data field is not displayed under preview when 'Auto Preview' property is set to True.");

                    //Auto Preview False Check...
                    reportDesigner.AutoPreviewValue = false;

                    // Auto Preview must now read as false.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.AutoPreviewValue,
                        "Fail: 'Auto Preview' property is not set to False.");

                    // With Auto Preview off, the designer lists 'Last Name' while the preview
                    // keeps only 'First Name' (248) until the refresh at 250.
                    reportDesigner.AddDataFields(new string[] { "Last Name" });

                    // The designer must list both fields.
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name", "Last Name" }, "Fail: Not getting expected data fields on report designer after adding a data filed when 'Auto Preview' property is set to False.");

                    // The preview must still show only 'First Name'.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name" }, "Fail: Not getting expected data fields under preview after adding a data filed when 'Auto Preview' property is set to False.");

                    // A manual refresh brings the preview up to date, and the spinner must clear
                    // before columns are checked.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();

                    // After the refresh the preview must show both columns.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name", "Last Name" }, "Fail: Not getting expected data fields under preview after Clicking on 'Refresh Preview' button.");

                    //Limit Rows property Check...
                    reportDesigner.AutoPreviewValue = true;

                    // Auto Preview must read as true again.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AutoPreviewValue,
                        "Fail: 'Auto Preview' property is not set to True.");

                    // Limit Rows is expected to be checked by default.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.LimitRowsCheckBoxValue,
                        "Fail: 'Limit Rows In Preview property is not set to True by default.");

                    // The default limit is expected to be 50.
                    int specifiedValue = reportDesigner.LimitRowsInputValue;

                    // The limit must read 50.
                    FrameworkUnitTestAssertion.Assert(specifiedValue == 50, $"Fail: Not getting expected default values under Limit Rows' property, expected '50' but getting '{specifiedValue}'.");

                    // With a limit of 50 the preview shows all 4 Faculty rows, so the limits of 2
                    // and 3 used below are the only values that visibly cut the grid.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview, expected '4' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");

                    // With Auto Preview on, lowering the limit to 2 must trim the preview at once,
                    // with no refresh.
                    reportDesigner.LimitRowsInputValue = 2;

                    // The input is read back to confirm the value was accepted.
                    specifiedValue = reportDesigner.LimitRowsInputValue;

                    // The limit must now read 2.
                    FrameworkUnitTestAssertion.Assert(specifiedValue == 2, $"Fail: Not getting expected values under Limit Rows' property, expected '2' but getting '{specifiedValue}'.");

                    // The preview must drop to 2 rows.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview after Setting value to 'Limit Rows' property, expected '2' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");

                    // Auto Preview is turned off, so the next limit change should not reach the
                    // preview straight away.
                    reportDesigner.AutoPreviewValue = false;

                    // With Auto Preview off, raising the limit to 3 leaves the preview at 2 rows
                    // (284) until the refresh, after which it shows 3 (290).
                    reportDesigner.LimitRowsInputValue = 3;

                    // The preview must still show 2 rows.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview after Setting value to 'Limit Rows' property as 3 and 'Auto Preview' property to false, expected '2' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");

                    // The refresh applies the new limit.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();

                    // The preview must now show 3 rows.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview when refreshing preview after Setting value to 'Limit Rows' property as 3 and 'Auto Preview' property to false, expected '3' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");

                    // Saving stores Auto Preview as false, which is what makes the warning appear
                    // when the report is reopened at 307. Saving goes through the 'Save Report'
                    // registration dialog.
                    reportDesigner.Header.Save();
                    new ElementRegistrationDialog(reportDesigner, "Save Report").Save();
                    // The save must finish before the designer is closed.
                    reportDesigner.Header.WaitForSaving();
                    reportDesigner.Header.Close();
                    // The designer has to be fully closed before the home page is driven.
                    reportDesigner.WaitUntilDesignerClosed();

                    // The report is reopened from a report viewer part on the home page, found by
                    // its component id.
                    HomePage homePage = new HomePage(driver);
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid view mode lists reports as rows, so the blank report can be reached
                    // through a row action.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // The 'Edit Report' action on the 'BlankReport' row reopens the designer.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("BlankReport", "Edit Report");

                    // This constructor takes no folder or report id and works with the designer
                    // just opened by the row action.
                    reportDesigner = new ReportDesigner(driver);

                    // Because the report was saved with Auto Preview off, the reopened designer
                    // shows a warning instead of loading the preview.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsAutoPreviewWarningMessageDisplayed(),
                        "Fail: Auto Preview warning message is not displayed after editing the report when its 'Auto Preview' property is set to false.");

                    // Refreshing loads the preview, and the warning must disappear once the
                    // spinner clears.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();

                    // The warning must be gone after the refresh.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsAutoPreviewWarningMessageDisplayed(),
                        "Fail: Auto Preview warning message is still displayed after clicking on 'Refresh Preview' when its 'Auto Preview' property is set to false.");

                    // All 4 rows are expected after this refresh.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview when refreshing preview after auto preview warning message is gone, expected '4' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");

                    // Auto Preview goes back on, so the limit changes below apply without a
                    // refresh.
                    reportDesigner.AutoPreviewValue = true;
                    // The Limit Rows checkbox is cleared so that the row limit stops applying.
                    reportDesigner.LimitRowsCheckBoxValue = false;

                    // The checkbox must now read false.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.LimitRowsCheckBoxValue,
                        "Fail: 'Limit Rows In Preview property is not set to false.");

                    // With the checkbox cleared, the limit value of 2 is ignored and all 4 rows
                    // stay (327). Checking the box again at 330 applies the value and cuts the
                    // preview to 2 rows (335).
                    reportDesigner.LimitRowsInputValue = 2;

                    // The preview must still show all 4 rows.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview after Setting value to 'Limit Rows' property as 2 and 'Auto Preview' property to true and 'Limit Rows in Preview' to false, expected '4' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");

                    // Checking the box turns the row limit back on.
                    reportDesigner.LimitRowsCheckBoxValue = true;

                    // The checkbox must now read true.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.LimitRowsCheckBoxValue,
                       "Fail: 'Limit Rows In Preview property is not set to true.");

                    // The preview must now show 2 rows.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)),
                        $"Fail: Not getting expected data rows count under preview after Setting 'Limit Rows in Preview' property to true, value to 'Limit Rows' property as 2 and 'Auto Preview' property to true, expected '2' but getting '{reportDesigner.GridView.GetDataRowsCount()}'.");
                }
                finally
                {
                    // Reverting matters here because the report was saved above. Without it the
                    // next test to open BLANK_REPORT_ID would start with the Faculty source and
                    // the changed preview settings.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Checks that the same field can be added more than once, that each copy is removed or
        /// renamed separately, and that renames and deletes made in the filter layer or the sidebar
        /// reach both the field list and the preview columns.
        /// </summary>
        [Test]
        public void AddDataFieldsTest()
        {
            // The whole scenario runs inside this lambda.
            WebTestRunner.RunTest((driver) =>
            {
                // Starts from the same blank report as AutoRefreshAndLimitRowsPropertiesTest.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();

                // The finally block reverts the report whatever happens in the steps below.
                try
                {
                    // A blank report starts with exactly one view, 'Data'.
                    reportDesigner.AssertAddedViews(new string[] { "Data" }, "Fail: By default 'Data' view is not added on report designer.");

                    // The 'Faculty' data source supplies the 'Age' field used throughout this
                    // test.
                    reportDesigner.AddDataSource("Faculty");
                    // The data source must be added before fields can be picked.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"),
                        "Fail: 'Faculty' data source is not added on report designer.");

                    // Three separate 'Age' fields are added, and each becomes its own preview
                    // column.
                    reportDesigner.AddDataFields("Age", "Age", "Age");

                    // The designer must list 'Age' three times.
                    reportDesigner.AssertAddedDataFields(new string[] { "Age", "Age", "Age" }, "Fail: Correct data fields are not added when adding 'Age' data field multiple times on report designer.");

                    // The preview must show three 'Age' columns.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "Age", "Age", "Age" }, "Fail: Added data fields are not displayed under preview when adding 'Age' data field multiple times on report designer.");

                    // Removing by name takes away one copy and leaves two, as the next assertions
                    // show.
                    reportDesigner.RemoveDataField("Age");

                    // The designer must now list 'Age' twice.
                    reportDesigner.AssertAddedDataFields(new string[] { "Age", "Age" }, "Fail: Correct data fields are not displayed when removing a data field from added same data fields.");

                    // The preview must now show two 'Age' columns.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "Age", "Age" }, "Fail: Correct data fields are not displayed under preview when removing a data field from added same data fields.");

                    //Editing Title Updates Grid Preview Columns name as well on the preview...
                    reportDesigner.ClickOnFilterAction();

                    // A filter layer object is built for the layer opened by the filter action.
                    GridViewFilterLayer gridViewFilterLayer = new GridViewFilterLayer(driver);
                    // The column's edit action opens a property grid dialog titled 'Edit Age'.
                    gridViewFilterLayer.ClickOnEditColumn("Age");

                    // The dialog is found by its 'Edit Age' title.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(reportDesigner, "Edit Age", true);

                    // The dialog must offer an 'OK' button.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.HasButtonWithText("OK"),
                        "Fail: On 'Edit Age' property grid dialog not getting button with text as 'OK'.");

                    // The title is cleared before typing so that the new text replaces it rather
                    // than appending to it.
                    StringEditor stringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    stringEditor.Clear();
                    stringEditor.Text = "New Age";
                    // The property grid value is submitted first and then the filter layer is
                    // applied, which sends the rename to the designer.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // Applying the layer makes the rename take effect.
                    gridViewFilterLayer.Apply();

                    // Only one of the two copies is renamed, and it is listed first, giving 'New
                    // Age', 'Age'.
                    reportDesigner.AssertAddedDataFields(new string[] { "New Age", "Age" }, "Fail: Correct data fields are not displayed when renaming a data field.");

                    // The preview columns must show the same renamed pair.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "New Age", "Age" }, "Fail: Correct data fields are not displayed under preview when renaming a data field.");

                    //Deleting A Data Column From Runtime...
                    reportDesigner.ClickOnFilterAction();

                    // A new filter layer object is built for the layer opened again just above.
                    gridViewFilterLayer = new GridViewFilterLayer(driver);
                    // Deleting 'Age' from the layer removes the unrenamed copy, leaving only 'New
                    // Age'.
                    gridViewFilterLayer.ClickOnDeleteColumn("Age");

                    // The designer must list only 'New Age'.
                    reportDesigner.AssertAddedDataFields(new string[] { "New Age" }, "Fail: Correct data field is not displayed when deleting a data field from filter layer.");

                    // The preview must show only 'New Age'.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "New Age" }, "Fail: Correct data field is not displayed under preview when deleting a data field from filter layer.");
                    // The remaining column is addressed as 'Age' although its title reads 'New
                    // Age'. Its four values match the 4 Faculty rows seen in the other test.
                    reportDesigner.GridView.AssertColumnValues("Age", 0, new string[] { "32", "26", "32", "30" }, "Fail: Correct values are not displayed for New Age column.", 5, false);

                    // Running the report checks that the rename and delete carry over to runtime.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");

                    // Runtime must show only the 'New Age' column.
                    runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "New Age" }, "Fail: Not getting correct column names on run report dialog.");
                    // Runtime must show the same four ages as the preview.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 0, new string[] { "32", "26", "32", "30" }
                        , "Fail: Not getting correct values under 'Age' column on run report dialog.", 5, false);

                    // The dialog is closed before the designer is used again.
                    CloseRunReportDialog(runReportDialog);

                    // The field is selected again after the dialog closes so that the sidebar
                    // shows its properties.
                    reportDesigner.SelectDataField("New Age");

                    // 'New Age' must be selected.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldSelected("New Age"),
                        "Fail: 'New Age' data filed does not get selected after closing the run report dialog.");

                    //Updating added data field name...
                    stringEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Title");
                    // Here the title is edited in the sidebar, and with no submit or apply step
                    // the field list already shows 'Age' at 423.
                    stringEditor.Clear();
                    stringEditor.Text = "Age";

                    // The designer must list the field as 'Age' again.
                    reportDesigner.AssertAddedDataFields(new string[] { "Age" }, "Fail: Correct data fields are not displayed when renaming data field.");

                    // While a field is selected, its 'Name' editor must be shown in the sidebar.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Name"),
                        "Fail: 'Name' property is not displayed under the properties after selecting the added data field");

                    // Removing the last field leaves no fields, and the spinner must clear before
                    // the count is read.
                    reportDesigner.RemoveDataField("Age");
                    reportDesigner.WaitUntilSpinnerGone();

                    // The count of added fields is read after the removal.
                    int addedDataFields = reportDesigner.AddedDataFieldsCount;

                    // No data fields must remain.
                    FrameworkUnitTestAssertion.Assert(addedDataFields == 0,
                        $"Fail: Data field does not get removed after removing it, expected count as '0' but getting '{addedDataFields}'.");

                    // With the selected field gone, its 'Name' editor must disappear.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.RightSideBar.Properties.HasEditorByDataLabel("Name"),
                      "Fail: 'Name' property is displayed under the properties after deleting the selected data field.");

                    // With no field selected, the sidebar must show the report's 'Settings'
                    // category.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.RightSideBar.Properties.HasCategory("Settings"),
                        "Fail: 'Settings' category is displayed under the properties after deleting the selected data field.");
                }
                finally
                {
                    // The report is reverted to the same checkpoint as in
                    // AutoRefreshAndLimitRowsPropertiesTest, so the blank report is ready for the
                    // next run.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
    }
}
