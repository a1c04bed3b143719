/*
 * Drives the report designer in a browser through Selenium page models to check three features:
 * sub totals with their summaries and group headers, calculated columns added at design time, and
 * columns that users add while running a report. Each test runs inside WebTestRunner.RunTest,
 * which supplies the driver, and opens a ReportDesigner on a stored report. The test then chains
 * page-model calls: property grid editors and PropertyGridDialog change settings, and
 * GridViewFilterLayer handles grouping and columns. Results are asserted in the preview or in a
 * RunReportDialog. Most steps wait for the spinner before the next lookup, since the steps that
 * follow read the refreshed grid. Each test body sits in try with RevertToCheckPoint in finally,
 * so the revert runs whether or not an assertion failed.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Designer;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Builds a Faculty report with Age and Is Married fields and adds a Sum sub total on
        /// Height. It checks that total in the preview with and without grouping on Is Married,
        /// then adds an Average on Age beside it and removes it again. It then edits the remaining
        /// sub total to Minimum on Age, checks the run-time view and finally clears all sub totals.
        /// </summary>
        [Test]
        public void AddSubTotalSummaryTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The designer opens on the blank report given by the class's folder and report ID
                // fields; the object is created before try so the finally block can use it for the
                // revert.
                var reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();
                try
                {
                    //Add data sources in designer.
                    reportDesigner.AddDataSource("Faculty");

                    //Add data fields in designer tool
                    reportDesigner.AddDataFields("Age", "Is Married");

                    //Add sub total.
                    reportDesigner.ShowReportSetting();
                    // The Sub Totals editor is looked up inside the Results section of the report
                    // settings, so ShowReportSetting and the Expand call come before the lookup.
                    reportDesigner.RightSideBar.Properties.Expand(new string[] { "Results" });
                    LinkArrayEditor linkArrayEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sub Totals");
                    linkArrayEditor.Add();
                    reportDesigner.WaitForPortalSpinner();
                    // The dialog is wrapped only after the spinner wait, and is identified by its
                    // title 'Add Sub Totals'; the edit flow further down uses 'Edit Sub Totals'
                    // instead.
                    PropertyGridDialog dialog = new PropertyGridDialog(reportDesigner, "Add Sub Totals", isThemeApply: true, isNewPropertyGrid: true);

                    //Verify items under aggregation type combo box.
                    var aggregationTypeCombobox = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Aggregation type");
                    aggregationTypeCombobox.ClickOnDropDownButton();
                    // Six aggregation types are expected; Sum is chosen before the Field list is
                    // opened, so the Field count below is checked with Sum already selected.
                    aggregationTypeCombobox.AssertListItemsCount(6, "Fail: Not getting expected count of items under 'Aggregation type' list.");
                    aggregationTypeCombobox.SelectItem("Sum");

                    //Verify items under field  combo box.
                    var fieldCombobox = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldCombobox.ClickOnDropDownButton();
                    fieldCombobox.AssertListItemsCount(2, "Fail: Not getting expected count of items under 'Field' list when selected sum aggregation type.");
                    // Height is offered here although only Age and Is Married were added as data
                    // fields, so the Field list is not limited to the report's added fields.
                    fieldCombobox.SelectItem("Height");

                    //Set format and display name.
                    var formatEditor = dialog.PropertyGrid.GetEditorByDataLabel<NumberFormatEditor>("Format");
                    formatEditor.Decimal.ClickOnArrowIcon();
                    // Three decimals give the values asserted below their three-digit form, such
                    // as 19.830 and 10.770.
                    formatEditor.Decimal.SelectItem("3");
                    var displayedNameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Displayed name");
                    displayedNameEditor.Clear();
                    displayedNameEditor.Text = "Sum Of Height";
                    dialog.SubmitValueOnPropertyGrid();
                    // The displayed name, not the aggregation or field, is what appears as the
                    // item text in the Sub Totals list and as the label in the preview summary.
                    linkArrayEditor.AssertItems(new string[] { "Sum Of Height" }, "Fail: Sub total is not added.");

                    //refresh the preview and asser sub total summary under preview.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsSubTotalSummaryDisplayed, "Fail: Sub total summary is not displayed on preview after adding sub total.'");
                    // Worked numbers: the whole-report sum of Height is 19.830. After grouping on
                    // Is Married, the group headers show 10.770 and 9.060, which add up to the
                    // same 19.830. The summary line is therefore expected unchanged after
                    // grouping.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.SummaryOfSubTotal("Sum Of Height:19.830", 10),
                        "Fail: Correct sub total summary is not displayed under preview.");

                    //Apply grouping on 'Is married' column.
                    reportDesigner.ClickOnFilterAction();
                    // Grouping is set in the filter layer opened by ClickOnFilterAction; the layer
                    // object is built on the driver, not on the designer, and Apply commits the
                    // grouping.
                    new GridViewFilterLayer(driver).AddGrouping("Is Married").Apply();
                    reportDesigner.WaitUntilSpinnerGone();
                    // A group header reads as the group value, then the displayed name, a colon, a
                    // space and the value, e.g. 'False Sum Of Height: 10.770'. The preview summary
                    // has no space after the colon.
                    reportDesigner.GridView.AssertGroupingRowHeader(new string[] { "False Sum Of Height: 10.770", "True Sum Of Height: 9.060" }
                    , "Fail: Not getting expected group header under preview after applying grouping on 'Is Married' column when subTotal is added.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.SummaryOfSubTotal("Sum Of Height:19.830", 10),
                        "Fail: Correct sub total summary is not displayed under preview after applying grouping.");

                    //Add sub total.
                    linkArrayEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sub Totals");
                    linkArrayEditor.Add();
                    reportDesigner.WaitForPortalSpinner();
                    dialog = new PropertyGridDialog(reportDesigner, "Add Sub Totals", isThemeApply: true, isNewPropertyGrid: true);

                    //Select average aggregation type with age field
                    aggregationTypeCombobox = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Aggregation type");
                    aggregationTypeCombobox.ClickOnDropDownButton();
                    aggregationTypeCombobox.SelectItem("Average");
                    fieldCombobox = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldCombobox.ClickOnDropDownButton();
                    // With Average chosen, the Field list is still expected to hold two items.
                    fieldCombobox.AssertListItemsCount(2, "Fail: Not getting expected count of items under 'Field' list when selected sum aggregation type.");
                    fieldCombobox.SelectItem("Age");

                    //Set format and display name.
                    formatEditor = dialog.PropertyGrid.GetEditorByDataLabel<NumberFormatEditor>("Format");
                    formatEditor.Decimal.ClickOnArrowIcon();
                    // Six decimals, Percent format and the appended text together shape the
                    // expected strings below. Those strings call
                    // WebTestsHelper.ConverNumberToPercent with 6 as its second argument, followed
                    // by the same " As 'Percentage';" suffix.
                    formatEditor.Decimal.SelectItem("6");
                    formatEditor.Format.ClickOnArrowIcon();
                    formatEditor.Format.SelectItem("Percent");
                    formatEditor.Append = " As 'Percentage';";
                    displayedNameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Displayed name");
                    displayedNameEditor.Clear();
                    // The displayed name contains double quotes, escaped in C#. It appears with
                    // those quotes in the list items, the summary and the group headers.
                    displayedNameEditor.Text = "Average(\"Age\")";
                    dialog.SubmitValueOnPropertyGrid();
                    // The new item is listed first, ahead of Sum Of Height; this order is what
                    // makes Remove(0) further down remove the Average sub total.
                    linkArrayEditor.AssertItems(new string[] { "Average(\"Age\")", "Sum Of Height" }, "Fail: Sub total is not added.");

                    //refresh the preview and asser sub total summary under preview.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview after refreshing preview.");
                    // With two sub totals the summary joins them with a space, Sum first even
                    // though the list shows Average first. The average age over all rows is 30,
                    // passed through the same percent conversion.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.SummaryOfSubTotal($"Sum Of Height:19.830 Average(\"Age\"):{WebTestsHelper.ConverNumberToPercent(30, 6)} As 'Percentage';", 10),
                        "Fail: Correct sub total summary is not displayed under preview.");
                    // The grouping on Is Married survives the preview refresh, so two group
                    // headers are still expected. Within a header the two sub totals are joined by
                    // a comma, and the averages are 29 for False and 31 for True.
                    reportDesigner.GridView.AssertGroupingRowHeaderCount(2, "Fail: Not getting expected group header count under preview after removing a subTotal.");
                    reportDesigner.GridView.AssertGroupingRowHeader(new string[] { $"False Sum Of Height: 10.770,Average(\"Age\"): {WebTestsHelper.ConverNumberToPercent(29, 6)} As 'Percentage';", $"True Sum Of Height: 9.060,Average(\"Age\"): {WebTestsHelper.ConverNumberToPercent(31, 6)} As 'Percentage';" }
                    , "Fail: Not getting expected group header under preview after applying grouping on 'Is Married' column when subTotal is added.");

                    //Remove sub total.
                    linkArrayEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sub Totals");
                    // Index 0 is the Average sub total, by the list order asserted above, so only
                    // Sum Of Height remains; the assertions after the refresh expect the
                    // single-sub-total strings again.
                    linkArrayEditor.Remove(0);
                    linkArrayEditor.AssertItems(new string[] { "Sum Of Height" }, "Fail: Sub total is removed after clicking on its clear icon.");
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.SummaryOfSubTotal($"Sum Of Height:19.830", 10),
                        "Fail: Correct sub total summary is not displayed under preview after removing a subTotal.");
                    reportDesigner.GridView.AssertGroupingRowHeaderCount(2, "Fail: Not getting expected group header count under preview after removing a subTotal.");
                    reportDesigner.GridView.AssertGroupingRowHeader(new string[] { "False Sum Of Height: 10.770", "True Sum Of Height: 9.060" }
                    , "Fail: Not getting expected group header under preview after removing a subTotal.");

                    //Edit sub total.
                    linkArrayEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sub Totals");
                    // Edit(0) now targets Sum Of Height, the sole remaining item, and the dialog
                    // that opens is titled 'Edit Sub Totals'.
                    linkArrayEditor.Edit(0);
                    dialog = new PropertyGridDialog(reportDesigner, "Edit Sub Totals", isThemeApply: true, isNewPropertyGrid: true);
                    aggregationTypeCombobox = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Aggregation type");
                    aggregationTypeCombobox.ClickOnDropDownButton();
                    aggregationTypeCombobox.SelectItem("Minimum");
                    // Changing the aggregation type to Minimum is expected to leave the field at
                    // Height, which is asserted before the field is switched to Age.
                    FrameworkUnitTestAssertion.Assert(aggregationTypeCombobox.Text == "Minimum", $"Fail: 'Aggregation type' property does not has expected values as selected, expected 'Minimum' but getting value as '{aggregationTypeCombobox.Text}'");
                    fieldCombobox = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    FrameworkUnitTestAssertion.Assert(fieldCombobox.Text == "Height", $"Fail: 'Field' property does not has correct selected value when selecting a different aggregation type, expected 'Height' but getting value as '{fieldCombobox.Text}'");
                    fieldCombobox.ClickOnDropDownButton();
                    fieldCombobox.SelectItem("Age");
                    dialog.SubmitValueOnPropertyGrid();
                    reportDesigner.RefreshPreview();
                    // The displayed name is not edited, so the label stays 'Sum Of Height' while
                    // the value is now the minimum Age. Worked numbers: groups give 26.000 for
                    // False and 30.000 for True, and the overall value is the smaller, 26.000.
                    // Three decimals come from the format set when the sub total was added.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.SummaryOfSubTotal($"Sum Of Height:26.000", 10),
                        "Fail: Correct sub total summary is not displayed under preview after editing sub total.");
                    reportDesigner.GridView.AssertGroupingRowHeader(new string[] { "False Sum Of Height: 26.000", "True Sum Of Height: 30.000" }
                    , "Fail: Not getting expected group header under preview after editing sub total.");

                    //Execute report and verify sub total summary and group header.
                    var runReportdialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");
                    runReportdialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Age", "Is Married" }, "Fail: Not getting correct column names on run report dialog.");
                    FrameworkUnitTestAssertion.Assert(runReportdialog.ReportViewerPart.GridView.SummaryOfSubTotal($"Sum Of Height:26.000", 10),
                        "Fail: Not getting correct subtotal summary at run time.");
                    runReportdialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False Sum Of Height: 26.000", "True Sum Of Height: 30.000" }
                    , "Fail: Not getting expected group header with sub total summary at run time.");
                    // The run dialog is closed before returning to the designer's property panel.
                    CloseRunReportDialog(runReportdialog);

                    //Remove all the subtotals.
                    reportDesigner.RightSideBar.Properties.Expand(new string[] { "Results" });
                    linkArrayEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sub Totals");
                    linkArrayEditor.RemoveAllListItems();
                    // MatchItemCountWithWait(0, 5) waits for the list to empty instead of checking
                    // once. If it never reaches zero, the message reports the count read by
                    // GetItemCount.
                    FrameworkUnitTestAssertion.Assert(linkArrayEditor.MatchItemCountWithWait(0, 5), $"Fail: All sun total does not gets removed after clicking on 'Clear All' button, expected county as '0' but getting '{linkArrayEditor.GetItemCount()}'");
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    // With no sub totals left, the summary row must be gone from the preview, the
                    // inverse of the check made after the first sub total was added.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.IsSubTotalSummaryDisplayed, "Fail: Sub total summary is displayed on preview even after removing all the sub totals.'");

                }
                finally
                {
                    // Runs whether the body passed or threw, reverting to the checkpoint named
                    // 'Don't Delete This Checkpoint'.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Adds an ImageUrlInlineField calculated column to a Report Data Type report and checks
        /// its values and grouping in the preview and at run time. It then removes the column,
        /// saves, and reopens the report from the home page. Finally it adds a CombineTextFields
        /// column and checks its values.
        /// </summary>
        [Test]
        public void AddCalculatedColumnTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();
                try
                {
                    //Add data sources in designer.
                    reportDesigner.AddDataSource("Report Data Type");
                    // Both the data source and the field below are asserted right after being
                    // added, so later failures cannot come from a missing source.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Report Data Type"), "Fail: 'Report Data Type' data source is not added on report designer.");

                    //Add data fields in designer tool
                    reportDesigner.AddDataFields("Report Name");
                    reportDesigner.AssertAddedDataFields(new string[] { "Report Name" }, "Fail: 'Report Name' data field is not added after adding it on report designer.");

                    //Add calculated column
                    reportDesigner.AddCalculatedColumn("ImageUrlInlineField");
                    // A calculated column is chosen by its type name. It shows up in the data
                    // fields under a snake-case name, 'image_url_inline_field' for
                    // 'ImageUrlInlineField', as asserted below.
                    var dialog = new PropertyGridDialog(reportDesigner, "Add Calculated Column", isThemeApply: true, isNewPropertyGrid: true);
                    var editor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    editor.ClickOnDropDownButton();
                    // Thirteen items are expected in the Field list before 'Report Image Link' is
                    // picked as the column's source.
                    editor.AssertListItemsCount(13, "Fail: Not getting expected count of items under 'Field' list on 'Add Calculated Column' property grid dialog of 'ImageUrlInlineField' calculated column.");
                    editor.SelectItem("Report Image Link");
                    dialog.SubmitValueOnPropertyGrid();
                    reportDesigner.AssertAddedDataFields(new string[] { "Report Name", "image_url_inline_field" }, "Fail: 'image_url_inline_field' calculated column is not added after adding it on report designer.");
                    var columnValues = new string[] { "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcS1zj32zVI5DXYUmwC_VAIjNghXtu4VK5cDiYyOEkXg7YsKRP1p",
                    "https://encrypted-tbn0.gstatic.com/images?q=tbn:ANd9GcSrjSOls_bIiCLZ_1Ta7JfGB66D_YbcWukg5oZAZoFCgaO2brmz" };
                    // Index 1 is the column's position after Report Name at index 0. The expected
                    // values are kept in columnValues because the group headers below must equal
                    // them exactly.
                    reportDesigner.GridView.AssertColumnValues("image_url_inline_field", 1, columnValues, "Fail: Correct values are not displayed for 'image_url_inline_field' calculated column under preview.");

                    //Apply grouping on 'image_url_inline_field' calculated column
                    reportDesigner.ClickOnFilterAction();
                    new GridViewFilterLayer(driver).AddGrouping("image_url_inline_field").Apply();
                    reportDesigner.WaitUntilSpinnerGone();
                    // Grouping on the calculated column gives one header per value checked above;
                    // the headers carry no sub total text since none is defined in this report.
                    reportDesigner.GridView.AssertGroupingRowHeader(columnValues, "Fail: Not getting expected group header under preview when applying grouping on 'ImageUrlInlineField' calculated column.");

                    //Run report and assert group header with removing grouped point from its value.
                    var runReportdialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");
                    // The same values and headers are asserted at run time, so the grouping is
                    // carried into the executed report.
                    runReportdialog.ReportViewerPart.GridView.AssertColumnValues("image_url_inline_field", 1, columnValues, "Fail: Correct values are not displayed for 'image_url_inline_field' calculated column at run time.");
                    runReportdialog.ReportViewerPart.GridView.AssertGroupingRowHeader(columnValues, "Fail: Not getting expected group header when applied grouping on 'ImageUrlInlineField' calculated column.");
                    CloseRunReportDialog(runReportdialog);

                    //Remove 'image_url_inline_field' calculated column from data fields.
                    reportDesigner.RemoveDataField("image_url_inline_field");
                    reportDesigner.AssertAddedDataFields(new string[] { "Report Name" }, "Fail: Correct data fields are not displayed when removing grouped calculated column.");

                    //Save and close report designer
                    reportDesigner.Header.Close();
                    new ElementRegistrationDialog(reportDesigner, "Save Report").Save();
                    reportDesigner.WaitUntilDesignerClosed();

                    //Go to designer folder and open report in edit report designer.
                    var homePage = new HomePage(driver);
                    // The report viewer part is found on the home page by its component ID and
                    // switched to grid mode, so the report's row can be addressed by name.
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("BlankReport", "Edit Report");
                    // Built without folder and report IDs, this ReportDesigner works on the
                    // designer that the Edit Report row action opened. The variable is replaced,
                    // so the finally block reverts through the new object.
                    reportDesigner = new ReportDesigner(driver);

                    //Verify data fields and preview.
                    reportDesigner.AssertAddedDataFields(new string[] { "Report Name" }, "Fail: Correct data fields are not displayed when editing report after removing grouped calculated column.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "Report Name" }, "Fail: Correct data field is not displayed under preview when editing report after removing grouped calculated column.");

                    //Add another calculated column 'CombineTextFields'
                    reportDesigner.AddCalculatedColumn("CombineTextFields");
                    dialog = new PropertyGridDialog(reportDesigner, "Add Calculated Column", isThemeApply: true, isNewPropertyGrid: true);
                    editor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First field");
                    editor.ClickOnDropDownButton();
                    // IsListOpen(10) confirms the list actually opened before SelectItem is
                    // called; the same check guards the Second field below.
                    FrameworkUnitTestAssertion.Assert(editor.IsListOpen(10), "List does not open after clicking on combo box arrow button of 'First field'.");
                    editor.SelectItem("Report Name");
                    // Each selection is followed by a spinner wait in the dialog before the next
                    // editor is read.
                    dialog.WaitUntilSpinnerGone();
                    var editor1 = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Second field");
                    editor1.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(editor1.IsListOpen(10), "List does not open after clicking on combo box arrow button of 'Second field'.");
                    editor1.SelectItem("Report Name");
                    dialog.WaitUntilSpinnerGone();
                    // The First field editor is fetched again after each spinner wait rather than
                    // reused, and its value is asserted each time against the latest state.
                    editor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First field");
                    editor.AssertSelectedValue("Report Name", "Fail: Not getting correct text under first field after selecting 'Report Name' from the list");
                    // Typed text can extend a selected value. Worked trace: appending '123' and
                    // tabbing out gives 'Report Name123', and clearing then gives an empty string.
                    // Only after that is Entity Name chosen as the value that gets saved.
                    editor.AppendText("123");
                    editor.Tabout();
                    dialog.WaitUntilSpinnerGone();
                    editor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First field");
                    editor.AssertSelectedValue("Report Name123", "Fail: Not getting correct text under first field after appending text.");
                    editor.Clear();
                    dialog.WaitUntilSpinnerGone();
                    editor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First field");
                    editor.AssertSelectedValue(string.Empty, "Fail: Not getting correct text under first field after clearing its value");
                    dialog.WaitUntilSpinnerGone();
                    editor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First field");
                    editor.ClickOnDropDownButton();
                    editor.SelectItem("Entity Name");
                    dialog.SubmitValueOnPropertyGrid();
                    reportDesigner.WaitUntilSpinnerGone();
                    // After submitting, the data fields must list the new snake-case column
                    // 'combine_text_fields' after Report Name.
                    reportDesigner.AssertAddedDataFields(new string[] { "Report Name", "combine_text_fields" }, "Fail: 'combine_text_fields' calculated column is not added after adding it on report designer.");
                    // Index 1 again places the new column after Report Name; two row values
                    // combining the chosen fields are expected in the preview.
                    reportDesigner.GridView.AssertColumnValues("combine_text_fields", 1, new string[] { "Second Report Boolean Filter Report", "FirstReport AccountReport" }
                    , "Fail: Correct values are not displayed for 'combine_text_fields' calculated column under preview.", 10);
                }
                finally
                {
                    // Reverts through whichever ReportDesigner object is current, which after the
                    // reopen is the one created from the Edit Report action.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Turns on Can Add Columns for the ReportWithRunTimeFilter report, then adds a plain
        /// column and an edited inline calculated column at run time. It checks that these columns
        /// stay out of the design preview and persist across later runs. They must disappear once a
        /// data field is added in the designer.
        /// </summary>
        [Test]
        public void AddColumnsAtRunTimeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // REPORT_ID picks the report to open. EXPECTED_REPORT_NAME is the expected header
                // text, the name passed when running the report, and the row name used on the home
                // page.
                const string REPORT_ID = "bfb40559-b08c-11ea-abf9-0c9d9266b5e4";
                const string EXPECTED_REPORT_NAME = "ReportWithRunTimeFilter";
                var reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, REPORT_ID);
                reportDesigner.WaitForPortalSpinner();
                string reportName = reportDesigner.Header.DesignerEntityName;

                //Assert report name is displayed on header.
                FrameworkUnitTestAssertion.Assert(reportName == EXPECTED_REPORT_NAME, $"Fail: Correct report name is not displayed on designer header, expected '{EXPECTED_REPORT_NAME}' but getting '{reportName}'");
                try
                {
                    //Enable 'Can Add Columns' property from Results => Settings section.
                    reportDesigner.RightSideBar.Properties.Expand(new string[] { "Settings" });
                    // Can Add Columns is in the Settings section and offers three choices; the
                    // value read back through GetCurrentValue must be 'Yes'.
                    var editor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Can Add Columns");
                    editor.ClickOnDropDownButton();
                    editor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Can Add Columns' property list.");
                    editor.SelectItem("Yes");
                    string selectedValue = editor.GetCurrentValue();
                    FrameworkUnitTestAssertion.Assert(selectedValue == "Yes", $"Fail: 'Yes' is not selected for 'Can Add Columns' property after selecting it, Getting selected value as '{selectedValue}'.");

                    //Save and run report.
                    reportDesigner.Header.Save();
                    new ElementRegistrationDialog(reportDesigner, "Save Report").Save();
                    var runReportdialog = RunReportAndAssertGridViewLoaded(reportDesigner, EXPECTED_REPORT_NAME);

                    //Assert default column names.
                    runReportdialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents" }, "Fail: Correct column names are not displayed at run time.");

                    //Open grid filter layer add columns.
                    runReportdialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    // A fresh layer object is built each time the filter icon is clicked, and the
                    // layer is asserted as displayed before columns are added.
                    var layer = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(layer.IsFilterLayerDisplayed(), "Fail: Filter layer is not displayed when clicked on the filter icon.");
                    layer.AddColumn("Created By");
                    layer.Apply();

                    //Verify column 'Created By' is displayed and inline calculated column displayed after applying calculation from grid filter layer.
                    runReportdialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents", "Created By" }, "Fail: Correct column names are not displayed at run time when adding 'Created By' column and applying on grid filter layer.");
                    // Worked index: Entity Name 0, Entity Type Short Name 1, Search Contents 2, so
                    // Created By sits at 3. All eleven rows are expected to read SYSTEM.
                    runReportdialog.ReportViewerPart.GridView.AssertColumnValues("Created By", 3, new string[] { "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM", "SYSTEM" }, "Fail: Not getting correct values under 'Created By' column on run report dialog.");

                    //Open grid filter layer again and add inline calculated column.
                    runReportdialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    layer = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(layer.IsFilterLayerDisplayed(), "Fail: Filter layer is not displayed when clicked on the filter icon.");
                    // The reopened layer is expected to list Created By from the previous apply.
                    // Adding the inline type 'YesNoInlineField' lists it as 'yes_no_inline_field'.
                    layer.ColumnEditor.AssertHasColumns(new string[] { "Created By" });
                    layer.AddColumn("YesNoInlineField");
                    layer.ColumnEditor.AssertHasColumns(new string[] { "yes_no_inline_field" });

                    //Edit the inline calculated column.
                    layer.ColumnEditor.EditColumn("yes_no_inline_field");
                    // The edit dialog's title uses the snake-case column name. It is wrapped with
                    // reportDesigner although it was opened from the run dialog's filter layer.
                    var dialog = new PropertyGridDialog(reportDesigner, "Edit yes_no_inline_field", isThemeApply: true, isNewPropertyGrid: true);
                    var fieldEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Field");
                    fieldEditor.ClickOnDropDownButton();
                    fieldEditor.SelectItem("Deleted");
                    dialog.SubmitValueOnPropertyGrid();
                    // Submitting must close the dialog before the layer is applied.
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Edit YesNoInlineField' property grid dialog not gets closed after clicking on its Save button.");

                    //Verify columns after applying changes.
                    layer.Apply();
                    runReportdialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents", "Created By", "yes_no_inline_field" }, "Fail: Correct column names are not displayed at run time after adding 'YesNoInlineField' calculated column.");
                    runReportdialog.ReportViewerPart.GridView.AssertColumnValues("yes_no_inline_field", 4, new string[] { "No", "No", "No", "No", "No", "No", "No", "No", "No", "No", "No" }, "Fail: Not getting correct values under 'Entity Name' column on run report dialog.");

                    //Close run report dialog
                    CloseRunReportDialog(runReportdialog);

                    //Verify the report preview after executing the report.
                    reportDesigner.RefreshPreview();
                    reportDesigner.WaitUntilSpinnerGone();
                    // Back in the designer the preview shows only the three design-time columns,
                    // so columns added at run time do not change the design.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents" }, "Fail: Correct column names are not displayed under preview when added columns at run time.");

                    //Close report designer view.
                    reportDesigner.Header.Close();
                    // This close waits for the designer directly, with no 'Save Report' step; the
                    // setting change was saved before the run.
                    reportDesigner.WaitUntilDesignerClosed();

                    //Go to parent folder of test report and run report.
                    var homePage = new HomePage(driver);
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded on the grid view.");
                    // Running from the home page row opens a RunReportDialog. It is wrapped with
                    // reportDesigner and switched to grid view before its columns are read.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(EXPECTED_REPORT_NAME, "Run Report");
                    runReportdialog = new RunReportDialog(reportDesigner, EXPECTED_REPORT_NAME);
                    runReportdialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    //Assert column names again, Inline calculated column is not removed from report after executing report.
                    FrameworkUnitTestAssertion.Assert(runReportdialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Report is not loaded in grid view after running it.");
                    // Both run-time columns are present on this fresh run from the home page, so
                    // they persist with the report.
                    runReportdialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents", "Created By", "yes_no_inline_field" }, "Fail: Correct column names are not displayed at run time after adding columns at runtime.");
                    CloseRunReportDialog(runReportdialog);

                    //Edit and run report.
                    homePage.WaitUntilSpinnerGone();
                    // The home page spinner is awaited before the row action. The new
                    // ReportDesigner replaces the old one for the remaining steps and for the
                    // revert.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(EXPECTED_REPORT_NAME, "Edit Report");
                    reportDesigner = new ReportDesigner(driver);
                    runReportdialog = RunReportAndAssertGridViewLoaded(reportDesigner, EXPECTED_REPORT_NAME);

                    //Assert column names again, Inline calculated column is not removed from report after executing report.
                    runReportdialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents", "Created By", "yes_no_inline_field" }, "Fail: Correct column names are not displayed at run time after adding columns at runtime.");
                    CloseRunReportDialog(runReportdialog);

                    //Add data fields in report designer.
                    reportDesigner.AddDataFields("Hidden");

                    //Assert a newly added data field is displayed and added inline column at run time is removed.
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents", "Hidden" }, "Fail: Correct column names are not displayed under preview when added a data field.");
                    runReportdialog = RunReportAndAssertGridViewLoaded(reportDesigner, EXPECTED_REPORT_NAME);
                    // The new run shows the same four columns, so Created By and
                    // yes_no_inline_field are no longer present.
                    runReportdialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "Entity Name", "Entity Type Short Name", "Search Contents", "Hidden" }, "Fail: Correct column names are not displayed at run time when adding columns at design time, RUn time added columns does not removed.");
                }
                finally
                {
                    // Uses a different checkpoint, 'Checkpoint For Unit Test', from the two
                    // blank-report tests.
                    reportDesigner.RevertToCheckPoint("Checkpoint For Unit Test");
                }
            });
        }
    }
}
