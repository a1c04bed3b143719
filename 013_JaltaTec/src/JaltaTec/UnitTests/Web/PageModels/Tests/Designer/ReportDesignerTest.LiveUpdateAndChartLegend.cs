/*
 * Runs four browser-driven NUnit tests of the report designer, each inside WebTestRunner.RunTest,
 * which hands a driver to the test body. Each test opens a designer page model for a report,
 * changes a data source, a field property or a chart setting, and checks the designer preview grid
 * or chart. Several tests then run the report and check the same data in the run report dialog.
 * Cleanup sits in finally blocks that revert a named checkpoint, start a cleanup flow or delete an
 * element registration through the ORM, so it still runs when an assertion throws. The helpers
 * CalculateLiveUpdateColumnValues, RunReportAndAssertGridViewLoaded, CloseRunReportDialog,
 * SelectChartType and CheckLegendTypeProprty are shared by several tests.
 */
using System;
using System.Drawing;

using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        // BUG: INT-3814
        [Test]
        public void ReportDataSourceFlowAsDataSourceTest()
        {
            // The whole test body is a lambda that receives the driver from WebTestRunner.RunTest,
            // and every page model below is built on that same driver.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the blank report through the shared folder and report id constants, so the
                // changes made here land on a report that other tests also open.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                // The designer is waited on before the try block, so a load failure skips the
                // checkpoint revert in the finally block.
                reportDesigner.WaitForPortalSpinner();

                // The finally block restores the blank report to its checkpoint whether or not an
                // assertion fails, undoing the data source and fields added below.
                try
                {
                    // Add data source as Data Source Flow view.
                    reportDesigner.AddDataSource("Report Data Source Flow");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Report Data Source Flow", 10), "Fail: 'Report Data Source Flow' data source is not added on report designer.");

                    // Add data field.
                    reportDesigner.AddDataFields("Char Name", "Character");
                    // Both field labels must be present after the add, in the order given to
                    // AddDataFields.
                    reportDesigner.AssertAddedDataFields(new string[] { "Char Name", "Character" }, "Fail: Correct data fields are not added after adding it on report designer.");

                    // Check the data view under preview.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when data view is selected on report designer.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new string[] { "Char Name", "Character" }, "Fail: Added data fields are not displayed under preview.");
                    // The preview column is addressed by the field name "CharName", without the
                    // space, and it is expected to hold the character names in row order, such as
                    // "Right parenthesis" for the first record.
                    reportDesigner.GridView.AssertColumnValues("CharName", 0, new string[] { "Right parenthesis", "Asterisk", "Space", "Plus" }, "Fail: Added data fields are not displayed With correct values under preview.");

                    //Run report and check values under data grid.
                    //BUG52098: Characters "space", "(" and ")" are not display properly after running a report.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");
                    // At run time the 'Character' column holds the characters themselves, so the
                    // first record that previews as "Right parenthesis" is expected here as ")".
                    // The second argument here is 1, while the preview check above passes 0.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Character", 1, new string[] { ")", "*", "Sp ace", "+" }, "Fail: Not getting correct values under 'Character' column on run report dialog.");
                }
                finally
                {
                    // Revert back to checkpoint.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Checks the duration columns of a report against values computed by a helper, in the
        /// preview and at run time, both before and after toggling 'Allow Line Breaks' on one of
        /// those columns.
        /// </summary>
        [Test]
        public void LiveUpdateColumns_AllowLineBreaksTest()
        {
            // The setup flow starts outside RunTest and outside the try block, so if it throws,
            // the removal flow in the finally block does not run.
            FlowEngine.Start("c67ef397-2ea4-11e8-9c3a-902b34b3b5cb"); // Add dummy values to LiveUpdateColumnsDS.

            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Both ids are fixed entity ids of the prepared folder and report, and the
                    // header check that follows confirms that the expected report is open.
                    ReportDesigner reportDesigner = new ReportDesigner(driver, "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "8a543010-30c1-11e8-9c3c-902b34b3b5cb");
                    reportDesigner.WaitForPortalSpinner();
                    reportDesigner.Header.AssertEntityName("LiveUpdateColumnsReport", "Fail: Correct report name is not displayed on designer header.");

                    // Check all the added data fields and their values including new live update columns under the preview.
                    string[] expectedColumnNames = new string[]
                    {
                        "Entity Name", "Dob", "Duration Of DOB", "Duration Of DOB(Auto Format)", "Duration Of DOB(Hours)", "Duration Of DOB(Minutes)", "Duration Of DOB(Days)",
                    };
                    // Each name is checked against the preview header, which confirms the live
                    // update duration columns exist before their values are compared.
                    reportDesigner.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: Not getting expected column name on the LiveUpdateColumnsReport designer.");

                    double firstRecordDiff, secondRecordDiff, firstRecordHour, secondRecordHour, firstRecordMins, secondRecordMins;
                    string firstRecordDOB, secondRecordDOB;
                    // The helper returns, for each of the two records, a day difference, hours,
                    // minutes and a DOB string through out parameters. It is called again before
                    // every row comparison below, so each check uses a fresh result from the
                    // helper rather than one computed before a property change or a report run.
                    CalculateLiveUpdateColumnValues(reportDesigner, out firstRecordDiff, out secondRecordDiff, out firstRecordHour, out secondRecordHour, out firstRecordMins, out secondRecordMins,
                        out firstRecordDOB, out secondRecordDOB);
                    // The "{0}" hole interpolates the integer 0, so each day value gets a leading
                    // zero: a difference of 5 becomes "05 days" in the 'Duration Of DOB' cell. The
                    // same string is expected in the auto format and days columns.
                    string[] rowsValues = new string[]
                    {
                        "1", "abc", firstRecordDOB, $"{0}{firstRecordDiff} days", $"{0}{firstRecordDiff} days", $"{firstRecordHour} hrs", $"{firstRecordMins} mins", $"{0}{firstRecordDiff} days"
                    };
                    // Row 0 is expected to carry the "abc" record and row 1 the "xyz" record, so
                    // the rows must come back in that order.
                    reportDesigner.GridView.AssertRowValues(0, rowsValues, "Fail: Not getting expected values under the first row.");
                    rowsValues = new string[]
                    {
                        "2", "xyz", secondRecordDOB, $"{0}{secondRecordDiff} days", $"{0}{secondRecordDiff} days", $"{secondRecordHour} hrs", $"{secondRecordMins} mins", $"{0}{secondRecordDiff} days"
                    };
                    reportDesigner.GridView.AssertRowValues(1, rowsValues, "Fail: Not getting expected values under the second row.");

                    // Check 'Allow Line Breaks' property under 'General' category.
                    reportDesigner.SelectDataField("Duration Of DOB(Auto Format)");
                    // The property panel reloads after a field is selected, and reading the editor
                    // before that finishes could find the panel of the previous selection.
                    reportDesigner.RightSideBar.WaitForLoading();
                    BoolEditor allowLineBreaksEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Allow Line Breaks");
                    // The editor is polled for up to the given wait instead of being read once,
                    // because the panel may still be filling in the value when it first appears.
                    FrameworkUnitTestAssertion.Assert(allowLineBreaksEditor.IsValueMatchedWithWait(false, 10), $"Fail: 'Allow Line Breaks' property is not set to false by default.");

                    // Set 'Allow Line Breaks' to true.
                    allowLineBreaksEditor.Value = true;
                    // Reading the value back after setting it confirms that the UI accepted the
                    // change before the preview is checked.
                    FrameworkUnitTestAssertion.Assert(allowLineBreaksEditor.IsValueMatchedWithWait(true, 10), $"Fail: 'Allow Line Breaks' property is not set to true.");

                    // Changing the property refreshes the preview, and the rows are only compared
                    // once the spinner has cleared.
                    reportDesigner.WaitUntilSpinnerGone(); // Wait till spinner is gone.

                    // Check all the added data fields and their values including new live update columns under the preview.
                    CalculateLiveUpdateColumnValues(reportDesigner, out firstRecordDiff, out secondRecordDiff, out firstRecordHour, out secondRecordHour, out firstRecordMins, out secondRecordMins,
                        out firstRecordDOB, out secondRecordDOB);
                    // The expected row strings do not change with 'Allow Line Breaks', so this
                    // checks that toggling the property leaves the cell text the same.
                    rowsValues = new string[]
                    {
                        "1", "abc", firstRecordDOB, $"{0}{firstRecordDiff} days", $"{0}{firstRecordDiff} days", $"{firstRecordHour} hrs", $"{firstRecordMins} mins", $"{0}{firstRecordDiff} days"
                    };
                    reportDesigner.GridView.AssertRowValues(0, rowsValues, "Fail: Not getting expected values under the first row after setting 'Allow Line Breaks' to true.");
                    rowsValues = new string[]
                    {
                        "2", "xyz", secondRecordDOB, $"{0}{secondRecordDiff} days", $"{0}{secondRecordDiff} days", $"{secondRecordHour} hrs", $"{secondRecordMins} mins", $"{0}{secondRecordDiff} days"
                    };
                    reportDesigner.GridView.AssertRowValues(1, rowsValues, "Fail: Not getting expected values under the second row after setting 'Allow Line Breaks' to true.");

                    // Run report, check the values and then close the run report dialog.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "LiveUpdateColumnsReport");
                    // The helper is given the designer, not the dialog, and the freshly computed
                    // values are compared against the grid inside the run report dialog.
                    CalculateLiveUpdateColumnValues(reportDesigner, out firstRecordDiff, out secondRecordDiff, out firstRecordHour, out secondRecordHour, out firstRecordMins, out secondRecordMins,
                        out firstRecordDOB, out secondRecordDOB);
                    rowsValues = new string[]
                    {
                        "1", "abc", firstRecordDOB, $"{0}{firstRecordDiff} days", $"{0}{firstRecordDiff} days", $"{firstRecordHour} hrs", $"{firstRecordMins} mins", $"{0}{firstRecordDiff} days"
                    };
                    runReportDialog.ReportViewerPart.GridView.AssertRowValues(0, rowsValues, "Fail: Not getting expected values under the first row after setting 'Allow Line Breaks' to true at run time.");
                    rowsValues = new string[]
                    {
                        "2", "xyz", secondRecordDOB, $"{0}{secondRecordDiff} days", $"{0}{secondRecordDiff} days", $"{secondRecordHour} hrs", $"{secondRecordMins} mins", $"{0}{secondRecordDiff} days"
                    };
                    runReportDialog.ReportViewerPart.GridView.AssertRowValues(1, rowsValues, "Fail: Not getting expected values under the second row after setting 'Allow Line Breaks' to true at run time.");
                    // The dialog must be closed before the property panel of the designer is used
                    // again.
                    CloseRunReportDialog(runReportDialog);

                    // Set 'Allow Line Breaks' to false.
                    allowLineBreaksEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Allow Line Breaks");
                    FrameworkUnitTestAssertion.Assert(allowLineBreaksEditor.IsValueMatchedWithWait(true, 10), $"Fail: 'Allow Line Breaks' property is not set to true."); // New value for property should be reflected.
                    allowLineBreaksEditor.Value = false;
                    FrameworkUnitTestAssertion.Assert(allowLineBreaksEditor.IsValueMatchedWithWait(false, 10), $"Fail: 'Allow Line Breaks' property is not set to false.");

                    // As after the first toggle, the preview is compared only after its refresh
                    // finishes.
                    reportDesigner.WaitUntilSpinnerGone(); // Wait till spinner is gone.

                    // Check all the added data fields and their values under the preview.
                    CalculateLiveUpdateColumnValues(reportDesigner, out firstRecordDiff, out secondRecordDiff, out firstRecordHour, out secondRecordHour, out firstRecordMins, out secondRecordMins,
                        out firstRecordDOB, out secondRecordDOB);
                    rowsValues = new string[]
                    {
                        "1", "abc", firstRecordDOB, $"{0}{firstRecordDiff} days", $"{0}{firstRecordDiff} days", $"{firstRecordHour} hrs", $"{firstRecordMins} mins", $"{0}{firstRecordDiff} days"
                    };
                    reportDesigner.GridView.AssertRowValues(0, rowsValues, "Fail: Not getting expected values under the first row after setting 'Allow Line Breaks' to false.");
                    rowsValues = new string[]
                    {
                        "2", "xyz", secondRecordDOB, $"{0}{secondRecordDiff} days", $"{0}{secondRecordDiff} days", $"{secondRecordHour} hrs", $"{secondRecordMins} mins", $"{0}{secondRecordDiff} days"
                    };
                    reportDesigner.GridView.AssertRowValues(1, rowsValues, "Fail: Not getting expected values under the second row after setting 'Allow Line Breaks' to false.");

                    // Run report and check the values.
                    runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "LiveUpdateColumnsReport");
                    CalculateLiveUpdateColumnValues(reportDesigner, out firstRecordDiff, out secondRecordDiff, out firstRecordHour, out secondRecordHour, out firstRecordMins, out secondRecordMins,
                        out firstRecordDOB, out secondRecordDOB);
                    rowsValues = new string[]
                    {
                        "1", "abc", firstRecordDOB, $"{0}{firstRecordDiff} days", $"{0}{firstRecordDiff} days", $"{firstRecordHour} hrs", $"{firstRecordMins} mins", $"{0}{firstRecordDiff} days"
                    };
                    runReportDialog.ReportViewerPart.GridView.AssertRowValues(0, rowsValues, "Fail: Not getting expected values under the first row after setting 'Allow Line Breaks' to false at run time.");
                    rowsValues = new string[]
                    {
                        "2", "xyz", secondRecordDOB, $"{0}{secondRecordDiff} days", $"{0}{secondRecordDiff} days", $"{secondRecordHour} hrs", $"{secondRecordMins} mins", $"{0}{secondRecordDiff} days"
                    };
                    runReportDialog.ReportViewerPart.GridView.AssertRowValues(1, rowsValues, "Fail: Not getting expected values under the second row after setting 'Allow Line Breaks' to false at run time.");
                }
                finally
                {
                    // The removal flow runs even when an assertion above throws, so the dummy
                    // records added by the setup flow do not carry over to later runs.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb"); // Remove dummy values from LiveUpdateColumnsDS.
                }
            });
        }

        /// <summary>
        /// Covers which legend and data button properties each chart type shows, and how the 'Show
        /// data button' and 'Legend Type' settings appear in the designer preview and in the run
        /// report dialog.
        /// </summary>
        [Test]
        public void ChartsViewShowDataAndLegendTypeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The designer is created outside the try block, so a failure while opening it
                // skips the checkpoint revert.
                ReportDesigner reportDesigner = new ReportDesigner(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "0f5432f3-8082-11ea-ab4e-0c9d9266b5e4");
                reportDesigner.WaitForPortalSpinner();
                reportDesigner.Header.AssertEntityName("ReportContainingAllChartTypes", "Fail: Correct report name is not displayed on designer header.");

                try
                {
                    // Check default Ring view.
                    reportDesigner.SelectView("Ring");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Ring"), "Fail: 'Ring' view is not selected after selecting it.");

                    reportDesigner.RightSideBar.WaitForLoading();

                    // The Ring chart must not offer either axis legend property; both checks
                    // expect the editor to be absent.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.RightSideBar.Properties.HasEditorByDataLabel("Entries Axis Legend"),
                        "Fail: 'Entries Axis Legend' property is displayed for 'Ring' chart.");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.RightSideBar.Properties.HasEditorByDataLabel("Values Axis Legend"),
                        "Fail: 'Values Axis Legend' property is displayed for 'Ring' chart.");

                    // Check 'Show data' button property and preview.
                    reportDesigner.SelectView("Pies");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsViewSelected("Pies"),
                        "Fail: 'Pies' view is not selected after selecting it.");

                    FrameworkUnitTestAssertion.Assert(reportDesigner.PieChart.IsViewLoaded(), "Fail: Pie Chart is not loaded after selecting 'Pies' view.");
                    // The preview is expected to label the Blake slice with its name and value,
                    // "Blake 2", which matches the value 2 in the legend check further down.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.PieChart.HasPieLabel("Blake 2"), "Fail: 'Blake 2' pie label is not displayed under the preview.");

                    // Note: Calendar, Pie, Ring and Horizontal Bar chart displayed on preview doesn't have 'Show data' button.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.RightSideBar.Properties.HasEditorByDataLabel("Entries Axis Legend"),
                        "Fail: 'Entries Axis Legend' property is displayed for 'Pie' chart.");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.RightSideBar.Properties.HasEditorByDataLabel("Values Axis Legend"),
                        "Fail: 'Values Axis Legend' property is displayed for 'Pie' chart.");

                    // The panel now shows the Pie chart properties, because the Pies view was
                    // selected above.
                    BoolEditor showDataButtonEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show data button");
                    FrameworkUnitTestAssertion.Assert(showDataButtonEditor.IsValueMatchedWithWait(false, 10), "Fail: 'Show Data Button' property does not set to false by default for Pie chart.");

                    showDataButtonEditor.Value = true;
                    FrameworkUnitTestAssertion.Assert(showDataButtonEditor.IsValueMatchedWithWait(true, 10), "Fail: 'Show Data Button' property is not set to true after setting it for Pie chart.");

                    reportDesigner.WaitUntilSpinnerGone(); // Wait till spinner is gone.

                    // Even with the property set to true, the preview pie is expected to have no
                    // data button, as the note above says. Only the run-time check further down
                    // expects the button.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.PieChart.IsShowDataButtonDisplayed,
                        "Fail: 'Show Data' button is displayed on under the preview for Pie chart when passed value as true to its 'Show data button' property.");

                    // Run report.
                    // BUG54874: Page does not scroll to top and then shifted to left since page menu bar.
                    reportDesigner.Header.RunReport();
                    // The dialog is constructed after the spinner clears, by wrapping the already
                    // open dialog with the designer and the report name.
                    reportDesigner.WaitUntilSpinnerGone(); // Wait till spinner is gone.

                    RunReportDialog runReportDialog = new RunReportDialog(reportDesigner, "ReportContainingAllChartTypes");
                    // The viewer must be switched to chart mode before its chart view can be read.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Charts;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.IsViewLoaded(), "Fail: Created report is not loaded in default Calendar view after running it.");

                    runReportDialog.ReportViewerPart.ChartView.Type = ChartTypes.Areas;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart view is not loaded as default chart view.");
                    // The property was set only on the Pie chart, so the Area chart at run time
                    // must still hide its data button.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.ChartView.Areas.AreaChart.IsShowDataButtonDisplayed,
                        "Fail: 'Show Data' button is displayed for Area chart also when passed value as true to 'Show data button' property of Pie chart.");

                    // The chart type is chosen through the helper and also through the Type setter
                    // before the Pies view is read.
                    SelectChartType(runReportDialog, "Pies");
                    runReportDialog.ReportViewerPart.ChartView.Type = ChartTypes.Pies;
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart is not loaded after selecting 'Pies' from chart type list.");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Pies.HasPieLabel("Blake 2"), "Fail: 'Blake 2' pie label is not displayed on the pie chart.");
                    // At run time the Pie chart must now show the data button that the preview
                    // does not show.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ChartView.Pies.PieChart.IsShowDataButtonDisplayed,
                        "Fail: 'Show Data' button is not displayed for Pie chart when passed value as true to its 'Show data button' property.");

                    CloseRunReportDialog(runReportDialog);

                    // BUG54871: Sum of all the legend under 'Legend Type' for ring, pie, column and area charts is not displayed properly.
                    // Check 'Legend Type' property and its preview for pie chart.
                    ComboEditor legendTypeEditor;
                    // The helper hands back a legend type editor, but the line after it fetches
                    // the editor again from the property grid, and that second copy is the one
                    // used below.
                    CheckLegendTypeProprty(reportDesigner, "Pies", LegendPosition.West, out legendTypeEditor, true);
                    legendTypeEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Legend Type");
                    // 'Name' is the expected default legend type, which makes the legend list the
                    // category names.
                    FrameworkUnitTestAssertion.Assert(legendTypeEditor.GetCurrentValue() == "Name", $"Fail: Not getting expected 'Legend Position' by default. Expected is 'Name' and actual is '{legendTypeEditor.GetCurrentValue()}'");

                    // West is the legend position passed to the helper for this chart, and the
                    // preview must place the legend there.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.PieChart.MatchLegendPosition(LegendPosition.West), "Fail: Legend is not displayed at west position under the preview for Pie chart, when selected legend Position as 'West'.");
                    reportDesigner.PieChart.AssertLegendText(new string[] { "Alex", "Blake", "Casey", "Drew" }, "Fail: Not getting expected legend text under the preview for Pie chart, when selected legend type as 'Name'.");

                    // Set Legend type to Value and check preview.
                    legendTypeEditor.ClickOnDropDownButton();
                    // The drop-down must offer exactly four legend types before 'Value' is picked.
                    legendTypeEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Legend Type' property list.");
                    legendTypeEditor.SelectItem("Value");
                    FrameworkUnitTestAssertion.Assert(legendTypeEditor.GetCurrentValue() == "Value", $"Fail: 'Value' is not selected as Legend Type after selecting it, getting selected legend type as '{legendTypeEditor.GetCurrentValue()}'");

                    reportDesigner.WaitUntilSpinnerGone(); // Wait till spinner is gone.
                    // With 'Value' the legend shows each slice value in the same order as the
                    // names, so Alex, Blake, Casey and Drew become 1, 2, 1 and 1.
                    reportDesigner.PieChart.AssertLegendText(new string[] { "1", "2", "1", "1" }, "Fail: Not getting expected legend text under the preview for Pie chart, when selected legend type as 'Value'.");

                    // Check 'Legend Type' property and its preview for Ring chart.
                    CheckLegendTypeProprty(reportDesigner, "Ring", LegendPosition.West, out legendTypeEditor, true);
                    // Switching to Ring refreshes the panel, so the editor is looked up again and
                    // must show the default 'Name' for this chart, regardless of the 'Value'
                    // chosen for the Pie chart.
                    legendTypeEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Legend Type");
                    FrameworkUnitTestAssertion.Assert(legendTypeEditor.GetCurrentValue() == "Name", $"Fail: Not getting expected 'Legend Position' by default. Expected is 'Name' and actual is '{legendTypeEditor.GetCurrentValue()}'");

                    // Check 'Legend Type' property and its preview for Areas chart.
                    CheckLegendTypeProprty(reportDesigner, "Areas", LegendPosition.South, out legendTypeEditor, false);

                    // Check 'Legend Type' property and its preview for Columns chart.
                    CheckLegendTypeProprty(reportDesigner, "Columns", LegendPosition.East, out legendTypeEditor, false);
                }
                finally
                {
                    // Reverting to this checkpoint undoes the data button and legend changes made
                    // to the shared chart report, even after a failed assertion.
                    reportDesigner.RevertToCheckPoint("ReportContainingAllChartTypes_Checkpoint");
                }
            });
        }

        /// <summary>
        /// Checks that a nested data structure exposes only its simple fields under Quick Add, in
        /// the blank report and in the source report created for an advanced data grid on a form.
        /// </summary>
        [Test]
        public void ReportWithNestedDataStructureTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open report designer for the BlankReport.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                // These first steps, including the added 'Member Details' source, happen outside
                // the try block, and its finally block only deletes the grid report.
                reportDesigner.WaitForPortalSpinner();

                //Add data source.
                reportDesigner.AddDataSource("Member Details");
                FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Member Details", 10),"Fail: Not getting expected data source as selected on the after adding it, expected data source as 'Member Details'.");

                // Open Quick Add card on the designer.
                reportDesigner.OpenDataFieldQuickAddPanel();

                //Check that nested data structure's fields does not display under Quick Add.
                FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldPresentUnderQuickAdd("Parent Name"),"Fail: 'Parent Name' field is not displayed under data field quick add when selected nested data structure as data source.");
                // The simple fields 'Parent Name' and 'Parent Age' must be offered, while the
                // complex 'Child Data' field must be absent.
                FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldPresentUnderQuickAdd("Parent Age"), "Fail: 'Parent Age' field is not displayed under data field quick add when selected nested data structure as data source.");
                FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataFieldPresentUnderQuickAdd("Child Data"), "Fail: 'Child Data' complex type field is displayed under data field quick add when selected nested data structure as data source.");

                try
                {
                    //Open form designer for "AdvancedDataGridReport".
                    FormDesigner formDesigner = new FormDesigner(driver, "a86011e7-82e0-11e9-9eac-902b34b80ee3", "8af296b7-1a8b-11ea-97e1-902b34399dbf","formId", "test.admin@portal.example", "<password>");
                    formDesigner.WaitForPortalSpinner();

                    //Add data grid (advanced)control on to the form.
                    SilverGrid silvergrid = formDesigner.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    // The drop point is the screen position of one cell of the existing layout
                    // grid, so the new control lands inside that grid.
                    Point destination = silvergrid.GetCellCoordinates(3, 1);
                    formDesigner.LeftSideBar.ToolBox.DragAndDrop("Data Grid (Advanced)", silvergrid, destination);
                    // The property panel must finish loading for the new control before its
                    // categories are checked.
                    formDesigner.RightSideBar.WaitForLoading();

                    // Check "Source" property cateogry on the "Data Grid" control before selecting type.
                    FrameworkUnitTestAssertion.Assert(!formDesigner.RightSideBar.Properties.HasCategory("Source", 1), "Fail: 'Source' property category is displayed for the 'Data Grid (Advanced)' control even when no Type is selected.");

                    // Select type nested data structure on Data Grid control.
                    TypePickerEditor typeEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<TypePickerEditor>("Type");
                    // Typing the name first narrows the type list, and the matching entry is then
                    // clicked in the opened list.
                    typeEditor.ComboBox.Text = "MemberDetails";
                    typeEditor.OpenList().Click("MemberDetails");

                    // Assert that the type is selected properly.
                    string expectedSelectedType = "MemberDetails   [UnitTests.UITesting.FormControls.DataRepeater.InvoiceSystem.OneToManyRelationships]";
                    FrameworkUnitTestAssertion.Assert(typeEditor.ComboBox.IsItemSelected(expectedSelectedType), $"Fail: Not getting expected type as selected for the Data Grid (Advanced) control, expected selected type as '{expectedSelectedType}' but getting '{typeEditor.ComboBox.Text}'");

                    //Edit the source report for the added type
                    SelectElementRegistrationEditor elementRegistrationEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Source Report");
                    // The Edit action on the source report opens that report in the report
                    // designer, which the next page model reads.
                    elementRegistrationEditor.ClickOnEntityAction(EntityAction.Edit);
                    // Check data fields.
                    reportDesigner = new ReportDesigner(driver);
                    reportDesigner.Header.AssertEntityName("AdvancedDataGrid Report", "Fail: 'AdvancedDataGrid Report' designer does not gets open after clicking on 'Edit AdvancedDataGrid Report' action.");

                    // Assert data source.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("MemberDetails (Data Grid)", 10), "Fail: Not getting expected data source as selected on the 'AdvancedDataGrid Report' designer, expected data source as 'MemberDetails (Data Grid'.");

                    // Check that record data fields are not added after implementing nested data structure as data source.
                    int actualAddedCount = reportDesigner.AddedDataFieldsCount;
                    // A new grid report on a nested type is expected to start with no data fields
                    // added.
                    FrameworkUnitTestAssertion.Assert(actualAddedCount == 0, $"Fail: Not getting expected added data field count on the 'AdvancedDataGrid Report' designer, expected count as '0' but getting '{actualAddedCount}'.");

                    // Check that nested data structure's fields does not display under Quick Add.
                    reportDesigner.OpenDataFieldQuickAddPanel();
                    // The same Quick Add rule is checked here as for the blank report: simple
                    // fields present and 'Child Data' absent.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldPresentUnderQuickAdd("Parent Name"), "Fail: 'Parent Name' field is not displayed under data field quick add of 'AdvancedDataGrid Report' when selected nested data structure as type for the Data Grid (Advanced) control.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataFieldPresentUnderQuickAdd("Parent Age"), "Fail: 'Parent Age' field is not displayed under data field quick add of 'AdvancedDataGrid Report' when selected nested data structure as type for the Data Grid (Advanced) control.");
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataFieldPresentUnderQuickAdd("Child Data"), "Fail: 'Child Data' complex type field is displayed under data field quick add of 'AdvancedDataGrid Report' when selected nested data structure as type for the Data Grid (Advanced) control.");
                }
                finally
                {
                    // Remove AdvancedDateDataGridReport.
                    ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                    // The grid report created by the Edit action is deleted by two conditions: the
                    // folder id equal to the form folder and the entity name matched ignoring
                    // case. This runs even when an assertion in the try block fails.
                    orm.Delete(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "a86011e7-82e0-11e9-9eac-902b34b80ee3"),
                         new FieldWhereCondition("entity_name", QueryMatchType.EqualsWithoutCase, "AdvancedDataGrid Report") });
                }
            });
        }
    }
}
