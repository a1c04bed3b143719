/*
 * A Selenium UI test drives the web report designer through every property of a data field and
 * checks each effect in the designer preview, then again in the running report. It adds the
 * 'Faculty' data source and the 'First Name' and 'Age' fields, then edits one property at a time
 * through the right sidebar, waiting for the spinner before each assertion. Settings pile up on
 * the same two fields, so later expectations depend on earlier steps. A final revert in a finally
 * block restores the blank report whether the assertions pass or fail.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Exercises title, visibility, sort, group, link, alignment, format, number format, font
        /// override and specific value sort on two fields, then checks the same settings in the
        /// running report.
        /// </summary>
        [TestAttribute]
        public void DataFieldPropertiesTest()
        {
            // The runner supplies the WebDriver session; every page model below is built on that
            // driver.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the designer on the shared blank report, which the finally block later
                // restores.
                PageModels.Designer.ReportDesigner reportDesigner = new PageModels.Designer.ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                // The portal spinner must be gone before the first click, or the data source
                // action can hit a page that is still loading.
                reportDesigner.WaitForPortalSpinner();

                // Each assertion throws on failure, so the try is what lets the revert in finally
                // run after a failed step.
                try
                {
                    #region Test Data Field Properties

                    reportDesigner.AddDataSource("Faculty");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");
                    // Both fields are added at once, so the preview columns are 'First Name' at
                    // index 0 and 'Age' at index 1, matching the indexes used below.
                    reportDesigner.AddDataFields("First Name", "Age");
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name", "Age" }, "Fail: 'First Name' data field is not added after adding it on report designer.");
                    reportDesigner.GridView.AssertColumnValues("First Name", 0, new string[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: 'First Name' column does not has correct values under preview.");
                    // The right sidebar shows the selected field's properties, so selecting 'First
                    // Name' decides which field the following editors change.
                    reportDesigner.SelectDataField("First Name");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldSelected("First Name"), "Fail: 'First Name' data filed does not get selected after clicking on it.");

                    var titleEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Title");
                    // The expected names on the next lines show the text lands after the existing
                    // title, turning 'First Name' into 'First Name Edited'.
                    titleEditor.Text = " Edited";
                    // The preview rebuilds after each property change; asserting before the
                    // spinner clears would read the old grid.
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.AssertAddedDataFields(new string[] { "First Name Edited", "Age" }, "Fail: Data field's title is not updated after changing it.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name Edited", "Age" }, "Fail: Data field's title is not updated under preview after changing it.");

                    var visibleEditorForFirstName = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Visible");
                    // Hiding 'First Name' leaves only 'Age' in the preview column names.
                    visibleEditorForFirstName.Value = false;
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "Age" }, "Fail: Data field does not gets hidden from preview after passing value as false to its 'Visible' property.");
                    // Visibility is turned back on so the later preview and runtime checks can
                    // still find the 'First Name Edited' column.
                    visibleEditorForFirstName.Value = true;
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "First Name Edited", "Age" }, "Fail: Data field does not gets visible under preview after passing value as true to its 'Visible' property.");

                    FrameworkUnitTestAssertion.Assert(reportDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Sorting", 5, true), "Fail: 'Sorting' editor is not displayed under data field properties by default");
                    reportDesigner.ClickOnFilterAction();
                    FrameworkUnitTestAssertion.Assert(new GridViewFilterLayer(driver).IsColumnSortable("First Name Edited", true), "Fail: 'First Name Edited' column is not present under Sort By: on filter layer by default.");
                    // Turning 'Can Sort' off must remove both the 'Sorting' editor from the
                    // sidebar and the column from the filter layer's sort list; runtime repeats
                    // this check.
                    var canSortFirstNameEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Can Sort");
                    canSortFirstNameEditor.Value = false;
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Sorting", 5, true), "Fail: 'Sorting' editor is displayed under data field properties after passing values as false to its 'Can Sort' property.");
                    reportDesigner.ClickOnFilterAction();
                    FrameworkUnitTestAssertion.Assert(!new GridViewFilterLayer(driver).IsColumnSortable("First Name Edited", true), "Fail: 'First Name Edited' column is present under Sort By: on filter layer even after passing values as false to its 'Can Sort' property.");

                    // The filter action is clicked again before each new filter layer object is
                    // created and queried.
                    reportDesigner.ClickOnFilterAction();
                    FrameworkUnitTestAssertion.Assert(new GridViewFilterLayer(driver).IsColumnGroupable("First Name Edited", true), "Fail: 'First Name Edited' column is not present under Group By: on filter layer by default.");
                    var canGroupFirstNameEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Can Group");
                    // Like 'Can Sort', this setting stays on the field and is checked again at
                    // runtime.
                    canGroupFirstNameEditor.Value = false;
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.ClickOnFilterAction();
                    FrameworkUnitTestAssertion.Assert(!new GridViewFilterLayer(driver).IsColumnGroupable("First Name Edited", true), "Fail: 'First Name Edited' column is present under Group By: on filter layer even after passing values as false to its 'Can Group' property.");

                    // The link check runs before and after enabling 'Is Link', so the same cell
                    // must flip from plain text to a link.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.GridView.CellValueIsLink(2, "First Name", 0), "Fail: Cell values of 'First Name' column is displayed as link by default.");
                    var isLinkEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Is Link");
                    isLinkEditor.Value = true;
                    reportDesigner.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.CellValueIsLink(2, "First Name", 0), "Fail: Cell values of 'First Name' column is not displayed as link after passing values as true to its 'Is Link' property.");

                    reportDesigner.GridView.AssertColumnTextAllignment("First Name", 0, LabelAlignment.Left, "Fail: Cell values of 'First Name' column is not aligned to 'Left' by default.");
                    var alignmentEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Alignment");
                    // The drop-down is opened before its items are counted or picked, and it is
                    // opened again before each later selection.
                    alignmentEditor.ClickOnDropDownButton();
                    // Alignment offers three items; the test moves from the default Left to Right
                    // and then Center, and Center is the value expected at runtime.
                    alignmentEditor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Alignment' list of data field's property.");
                    alignmentEditor.SelectItem("Right");
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertColumnTextAllignment("First Name", 0, LabelAlignment.Right, "Fail: Cell values of 'First Name' column is not aligned to 'Right' after selecting values as Right for its 'Alignment' property.");
                    alignmentEditor.ClickOnDropDownButton();
                    alignmentEditor.SelectItem("Center");
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertColumnTextAllignment("First Name", 0, LabelAlignment.Center, "Fail: Cell values of 'First Name' column is not aligned to 'Center' after selecting values as Center for its 'Alignment' property.");

                    // Selecting 'Age' switches the sidebar to that field, so the editors fetched
                    // from here on belong to 'Age' while the 'First Name' settings stay in place.
                    reportDesigner.SelectDataField("Age");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldSelected("Age"), "Fail: 'Age' data filed does not get selected after clicking on it.");
                    // In the default 'General' format the ages show as plain integers.
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new string[] { "32", "26", "32", "30" }, "Fail: 'Age' column does not has correct values in 'General' format by default under preview.");
                    var formatEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Format");
                    formatEditor.ClickOnDropDownButton();
                    formatEditor.AssertListItemsCount(6, "Fail: Not getting expected count of items under 'Format' list of 'Age' data field's property.");
                    formatEditor.SelectItem("Currency");
                    reportDesigner.WaitUntilSpinnerGone();
                    // Currency turns 32 into "$32.00".
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new string[] { "$32.00", "$26.00", "$32.00", "$30.00" }, "Fail: 'Age' column does not has correct values in 'Currency' format after selecting values as Currency for its 'Format' property.");
                    formatEditor.ClickOnDropDownButton();
                    formatEditor.SelectItem("Percent");
                    reportDesigner.WaitUntilSpinnerGone();
                    // The percent strings come from the helper, so the test does not write the
                    // percent formatting by hand.
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new string[] { WebTestsHelper.ConverNumberToPercent(32), WebTestsHelper.ConverNumberToPercent(26), WebTestsHelper.ConverNumberToPercent(32), WebTestsHelper.ConverNumberToPercent(30) }, "Fail: 'Age' column does not has correct values in 'Percent' format after selecting values as Percent for its 'Format' property.");
                    formatEditor.ClickOnDropDownButton();
                    // Number adds two decimals, 32 becoming "32.00"; the 'Number Format' editor is
                    // fetched only after this choice.
                    formatEditor.SelectItem("Number");
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new string[] { "32.00", "26.00", "32.00", "30.00" }, "Fail: 'Age' column does not has correct values in 'Number' format after selecting values as Number for its 'Format' property.");

                    var numberFormatEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Number Format");
                    numberFormatEditor.ClickOnDropDownButton();
                    numberFormatEditor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Number Format' list of 'Age' data field's property.");
                    // 'None' drops the decimals again, back to "32".
                    numberFormatEditor.SelectItem("None");
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new string[] { "32", "26", "32", "30" }, "Fail: 'Age' column does not has correct values in none number format after selecting values as None for its 'Number Format' property.");
                    numberFormatEditor.ClickOnDropDownButton();
                    numberFormatEditor.SelectItem("Custom");
                    // The 'Decimal Digits' editor is looked up after 'Custom' is chosen.
                    var decimalDigitsEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<DigitsEditor>("Decimal Digits");
                    // The field is cleared first so that it holds only the 3 set next.
                    decimalDigitsEditor.Clear();
                    decimalDigitsEditor.ValueAsInt = 3;
                    reportDesigner.WaitUntilSpinnerGone();
                    // With three custom digits, 32 shows as "32.000"; this format stays for the
                    // rest of the test, including the sort and runtime checks.
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new string[] { "32.000", "26.000", "32.000", "30.000" }, "Fail: 'Age' column does not has correct values in 3 decimal number format after selecting values as Custom and 3 decimal for its 'Number Format' property.");

                    // Baseline cell style for 'Age' before any font override: 16px, black, weight
                    // 400, normal style.
                    Dictionary<string, string> cssAttributes = new Dictionary<string, string>() { { "font-size", "16px" }, { "color", "rgba(0, 0, 0, 1)" }, { "font-weight", "400" }, { "font-family", "Nunito" }, { "font-style", "normal" } };
                    reportDesigner.GridView.AssertColumnCellStyle("Age", 1, cssAttributes, false, 1, "by default.");
                    var overrideFontEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Override Font");
                    // 'Override Font' is switched on before the 'Font Attributes' editor is
                    // fetched.
                    overrideFontEditor.Value = true;
                    var fontAttributesEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<GridPopupEditor>("Font Attributes");
                    // Picking a value opens the 'Edit' OK dialog wrapped by the property grid
                    // dialog below.
                    fontAttributesEditor.PickValue();

                    var propertyGridDialog = new PropertyGridDialog(reportDesigner, "Edit", isOkDialog: true);
                    var comboEditorFontFamilyForEditOkDialog = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Font Family");
                    comboEditorFontFamilyForEditOkDialog.ClickOnDropDownButton();
                    // The font family list holds eleven entries.
                    comboEditorFontFamilyForEditOkDialog.AssertListItemsCount(11, "Fail: Not getting expected count of items under 'Font Family' list of 'Font Attributes' data field's property.");
                    comboEditorFontFamilyForEditOkDialog.SelectItem("Comic Sans MS");

                    var digitsEditorFontSizeForEditOkDialog = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Font Size");
                    digitsEditorFontSizeForEditOkDialog.Clear();
                    // Font size 20 becomes the "20px" font-size expected in the style check after
                    // the dialog closes.
                    digitsEditorFontSizeForEditOkDialog.ValueAsInt = 20;

                    var boolEditorBoldForEditOkDialog = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Bold");
                    // Bold, Italic and Underlined map to font-weight 700, font-style italic and
                    // text-decoration underline in the expected CSS below.
                    boolEditorBoldForEditOkDialog.Value = true;

                    var boolEditorItalicForEditOkDialog = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Italic");
                    boolEditorItalicForEditOkDialog.Value = true;

                    var boolEditorUnderlinedForEditOkDialog = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Underlined");
                    boolEditorUnderlinedForEditOkDialog.Value = true;

                    var colorEditorForEditOkDialog = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Label Color");
                    // Picking the label color opens a nested 'Pick Color' dialog on top of the
                    // 'Edit' dialog.
                    colorEditorForEditOkDialog.Pick();

                    var colorPickerDialog = new ColorPickerDialog(reportDesigner, "Pick Color");
                    // Hex #FF0000 is read back from the page as "rgba(255, 0, 0, 1)", the same
                    // color string the style check expects.
                    colorPickerDialog.PickColor("#FF0000");
                    colorPickerDialog.AssertCurrentColor("rgba(255, 0, 0, 1)");
                    colorPickerDialog.Pick();
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
                    // OK applies all the edited font values together and closes the 'Edit' dialog.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), "Fail: 'Edit' property grid dialog does not get closed after clicking on 'OK' button");

                    // The current value is read only to show in the failure message; the match
                    // itself waits through MatchValueWithWait.
                    string value = fontAttributesEditor.Value;
                    // The interpolation joins constant pieces into "Font: Comic Sans MS, 20 px",
                    // the summary text the editor should show.
                    string expectedValue = $"Font: {"Comic Sans MS"}, {"20"} {"px"}";
                    FrameworkUnitTestAssertion.Assert(fontAttributesEditor.MatchValueWithWait(expectedValue), $"Fail: Not getting correct value on 'Font Attributes', expected value as '{expectedValue}' but getting '{value}'");
                    reportDesigner.WaitUntilSpinnerGone();
                    // The dictionary is replaced with the overridden style and reused unchanged
                    // for the runtime check at the end.
                    cssAttributes = new Dictionary<string, string>() { { "font-size", "20px" }, { "color", "rgba(255, 0, 0, 1)" }, { "font-weight", "700" }, { "font-family", "Comic Sans MS" }, { "font-style", "italic" }, { "text-decoration", "underline" } };
                    reportDesigner.GridView.AssertColumnCellStyle("Age", 1, cssAttributes, false, 1, "after overriding font attribute.");

                    var StringArrayEditorSpecificValueSort = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringArrayEditor>("Specific Value Sort");
                    // Rows are ordered by the listed values: 26 first, then 32, then 30.
                    StringArrayEditorSpecificValueSort.Text = new string[] { "26", "32", "30" };
                    // The preview is refreshed outright here; the sort assertions follow it
                    // without a spinner wait.
                    reportDesigner.RefreshPreview();
                    // Tracing the sort: Martina (26) comes first, then Steve and Shane (both 32,
                    // in their original order), then Mike (30), each age shown with three
                    // decimals.
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new string[] { "26.000", "32.000", "32.000", "30.000" }, "Fail: 'Age' column values does not sorted under preview in given value sort.");
                    // The 'First Name' column moves with its rows, so the names follow the same
                    // Martina, Steve, Shane, Mike order.
                    reportDesigner.GridView.AssertColumnValues("First Name", 0, new string[] { "Martina", "Steve", "Shane", "Mike" }, "Fail: 'First Name' column does not get sorted under preview in given value sort for 'Age' column.");

                    // The runtime checks below repeat the designer-time settings, showing each one
                    // is saved with the report and not only shown in the preview.
                    var runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");
                    // 'First Name Edited' at runtime confirms the title change and that visibility
                    // was restored.
                    runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new string[] { "First Name Edited", "Age" }, "Fail: Not getting expected column names at runtime.");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Martina", "Steve", "Shane", "Mike" }, "Fail: 'First Name' column does not get sorted at runtime in given value sort for 'Age' column.");
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.IsColumnSortable("First Name Edited", -1), "Fail: 'First Name Edited' column is present under Sort By: on filter layer at runtime even after passing values as false to its 'Can Sort' property."); // Index is -1 to open filter layer
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.GridView.IsColumnGroupable("First Name Edited"), "Fail: 'First Name Edited' column is present under Group By: on filter layer at runtime even after passing values as false to its 'Can Group' property.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.CellValueIsLink(1, "First Name", 0), "Fail: Cell values of 'First Name' column is not displayed as link at runtime after passing values as true to its 'Is Link' property.");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnTextAllignment("First Name", 0, LabelAlignment.Center, "Fail: Cell values of 'First Name' column is not aligned to 'Center' at runtime after selecting values as Center for its 'Alignment' property.");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new string[] { "26.000", "32.000", "32.000", "30.000" }, "Fail: 'Age' column does not has correct values in given value sort at runtime after selecting values as Custom and 3 decimal for its 'Number Format' property.");
                    // Reuses the overridden style dictionary built after the font dialog.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnCellStyle("Age", 1, cssAttributes, false, 2, "at runtime after overriding font attribute.");

                    #endregion Test Data Field Properties
                }
                finally
                {
                    // Restores the blank report to its named checkpoint, removing the added data
                    // source and field settings so runs that open the same report start clean.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
    }
}
