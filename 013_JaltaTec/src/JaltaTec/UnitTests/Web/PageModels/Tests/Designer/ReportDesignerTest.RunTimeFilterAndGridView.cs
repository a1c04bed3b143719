/*
 * Two browser-driven tests of the report designer, each run through WebTestRunner.RunTest, which
 * hands in the Selenium driver used to build page models. Both open a designer on the blank report
 * and add the Faculty data source and fields. They then change designer state (a runtime filter in
 * one, grid column order, grouping and sorting in the other) and assert the preview grid after
 * each change. Finally they run the report in a dialog and check that the same state shows there.
 * Each test wraps its steps in try/finally and reverts the report to a named checkpoint, so later
 * tests start from the same saved report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class ReportDesignerTest : BaseUnitTest
    {
        /// <summary>
        /// Builds a runtime filter on First Name and checks its default property values and each
        /// Show Picker option. It then makes the filter runtime editable, picks a value at run time
        /// and checks the result. Last, it checks that removing the filter, and removing the data
        /// source, clear what was added.
        /// </summary>
        [Test]
        public void AddRunTimeFilterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The designer page model needs the folder and report ids. WaitForPortalSpinner
                // runs before any interaction so that clicks are not sent while the portal is
                // still loading.
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();
                // The finally block must run even when an assertion throws partway through.
                // Otherwise the report is left holding fields and filters, and, after the save
                // further down, those changes stay persisted.
                try
                {
                    reportDesigner.AddDataSource("Faculty");

                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");

                    reportDesigner.AddDataFields("First Name");
                    reportDesigner.AssertAddedDataFields(new[] { "First Name" }, "Fail: 'First Name' data field is not added after adding it on report designer.");

                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when data view is selected on report designer.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new[] { "First Name" }, "Fail: 'First Name' data field is not displayed under preview.");
                    // This four-name list is the unfiltered baseline for column index 0, the only
                    // column. Later checks compare against it to tell filtered output from
                    // unfiltered output.
                    reportDesigner.GridView.AssertColumnValues("First Name", 0, new[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: 'First Name' data field does not has correct values under preview.");

                    #region Single Run Time Filter Test

                    // Add a runtime filter.
                    reportDesigner.AddFilter("First Name Contains");
                    // The filter is added under the display name "First Name Contains", which
                    // later steps rename and then look up again.
                    reportDesigner.AssertAddedFilters(new[] { "First Name Contains" }, "Fail: 'First Name Contains' filter is not added after adding it on report designer.");

                    // Update a Filter Name.
                    StringEditor filterName = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Filter Name");
                    // The assertion below expects "First Name Contains Filter" after " Filter" is
                    // assigned. So this step relies on the assignment adding to the existing
                    // default name, with the leading space supplying the separator.
                    filterName.Text = " Filter";
                    reportDesigner.AssertAddedFilters(new[] { "First Name Contains Filter" }, "Fail: Run time filter's name does not get updated after giving it new name.");

                    // Assert Default values of Show all data when filter value empty and Value.
                    BoolEditor showAllDataWhenFilterValueEmpty = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Show all data when filter value empty");
                    // The expected default is false. Together with the empty Value checked next,
                    // this makes the preview show no rows, which the wait-based check confirms.
                    FrameworkUnitTestAssertion.Assert(showAllDataWhenFilterValueEmpty.Value == false, "Fail: 'Show all data when filter value empty' property does not has value as 'False' by default.");
                    StringEditor valueEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Value");
                    FrameworkUnitTestAssertion.Assert(valueEditor.MatchTextWithWait(string.Empty), $"Fail: Value property does not has empty value by default, getting value as '{valueEditor.Text}'");
                    // An empty filter value with "show all" off matches nothing, so the preview
                    // shows its no-data message rather than all four rows.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.HasNoDataWithWait(5), "Fail: No data to display message is not displayed under preview when 'Show all data when filter value empty' property is set to false.");

                    // Show all data when filter value is empty.
                    showAllDataWhenFilterValueEmpty.Value = true;
                    // Changing the property refreshes the preview. The spinner wait keeps the next
                    // assertion from reading the grid before the reload finishes.
                    reportDesigner.WaitUntilSpinnerGone();
                    // Assert unfiltered data.
                    reportDesigner.GridView.AssertColumnValues("First Name", 0, new[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: 'First Name' data field does not has correct values under preview when 'Show all data when filter value empty' property is set to true.");

                    // Setting Value to incorrect value
                    valueEditor.Text = "abc";
                    // "abc" matches none of the four names, so the grid is empty again even though
                    // "show all" is now true. That setting only covers an empty value, and this
                    // value persists into the run-time check below.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.HasNoDataWithWait(5), "Fail: No data to display message is not displayed under preview when entering incorrect value under 'Value' property.");

                    // Assert Default values of Show Picker.
                    ComboEditor showPickerEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Show Picker");
                    // The picker's default must be "No" before the test starts cycling through the
                    // other options.
                    FrameworkUnitTestAssertion.Assert(showPickerEditor.Text == "No", $"Fail: 'Show Picker' property does not has value as 'No' by default, getting value as '{showPickerEditor.Text}'");

                    #region Assert all items under the Show Picker Combo and their relative properties

                    // The drop-down is opened before counting items, and it is opened again before
                    // each later HasItem check, because a selection is made in between.
                    showPickerEditor.ClickOnDropDownButton();
                    showPickerEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Show Picker' list");
                    FrameworkUnitTestAssertion.Assert(showPickerEditor.HasItem("SpecifiedList"), "Fail: 'SpecifiedList' is not present under 'Show Picker' list");

                    // Each picker choice reveals its own editor: SpecifiedList shows "Specified
                    // List", FromFlow shows "Flow" and DistinctList shows "Select Value". Each is
                    // checked with a wait, since the editor appears only after the selection.
                    showPickerEditor.SelectItem("SpecifiedList");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Specified List", 5, true), "Fail: 'Specified List' editor is not displayed under properties when selected 'Specified List' from 'Show Picker' list.");
                    showPickerEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(showPickerEditor.HasItem("FromFlow"), "Fail: 'FromFlow' is not present under 'Show Picker' list");
                    showPickerEditor.SelectItem("FromFlow");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Flow", 5, true), "Fail: 'Flow' editor is not displayed under properties when selected 'FromFlow' from 'Show Picker' list.");

                    showPickerEditor.ClickOnDropDownButton();
                    FrameworkUnitTestAssertion.Assert(showPickerEditor.HasItem("DistinctList"), "Fail: 'DistinctList' is not present under 'Show Picker' list");
                    showPickerEditor.SelectItem("DistinctList");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.RightSideBar.Properties.HasEditorByDataLabelWithWait("Select Value", 5, true), "Fail: 'Select Value' editor is not displayed under properties when selected 'DistinctList' from 'Show Picker' list.");

                    // DistinctList is the last choice made, so it is the picker mode in effect
                    // when the report runs.
                    ComboEditor selectValueComboEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Select Value");

                    selectValueComboEditor.ClickOnDropDownButton();
                    // The four items match the four distinct first names in the baseline list.
                    selectValueComboEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'Select Value' list of Distinct List.");

                    #endregion

                    #region Assert all items under the Run Time Behaviour Combo

                    // The expected default is "Not Runtime Editable", and the list is expected to
                    // offer three behaviours.
                    ComboEditor runTimeBehaviourEditor = reportDesigner.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Runtime Behavior");
                    FrameworkUnitTestAssertion.Assert(runTimeBehaviourEditor.Text == "Not Runtime Editable", $"Fail: 'Run Time Behaviour' property does not has value as 'Not Runtime Editable' by default, getting value as '{runTimeBehaviourEditor.Text}'");
                    runTimeBehaviourEditor.ClickOnDropDownButton();
                    runTimeBehaviourEditor.AssertListItemsCount(3, "Fail: Not getting expected count of items under 'Run Time Behaviour' list");

                    FrameworkUnitTestAssertion.Assert(runTimeBehaviourEditor.HasItem("Runtime Editable"), "Fail: 'Runtime Editable' is not present under 'Run Time Behaviour' list");
                    // "Runtime Editable" is the choice in effect when the report runs. The
                    // run-time filter layer below looks up an editor labelled with this filter's
                    // name.
                    runTimeBehaviourEditor.SelectItem("Runtime Editable");

                    #endregion

                    // The helper runs the report named "BlankReport" and returns the dialog once
                    // its grid view has loaded.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");

                    #region Assert Run Time Filter Property Update At Run Time

                    // Verify No Data Setting
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(5), "Fail: No data to display message is not displayed at run time when given wrong filter value at design time.");

                    // The filter layer labels its editor with the renamed filter, "First Name
                    // Contains Filter". Because the picker is DistinctList, the editor is a combo
                    // holding the four names.
                    GridViewFilterLayer filterLayer = runReportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    ComboEditor filterComboEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains Filter");
                    filterComboEditor.ClickOnDropDownButton();
                    filterComboEditor.AssertListItemsCount(4, "Fail: Not getting expected count of items under 'First Name Contains Filter' Distinct List at run time.");
                    // Choosing "Shane" overrides the design-time "abc" for this run only. Apply is
                    // followed by a spinner wait so the grid is refreshed before it is read.
                    filterComboEditor.SelectItem("Shane");
                    filterLayer.Apply();
                    runReportDialog.WaitUntilSpinnerGone();

                    // Only one row is expected, since "Shane" matches a single first name in the
                    // baseline.
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new[] { "Shane" }, "Fail: 'First Name' column does not has correct values when selecting 'Shane' from 'First Name Contains Filter' Distinct List.");
                    #endregion

                    // After the dialog closes, the designer preview is expected to be empty again.
                    // The run-time pick of "Shane" did not replace the design-time value "abc".
                    CloseRunReportDialog(runReportDialog);
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when closing run report dialog.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.HasNoDataWithWait(5), "Fail: No data to display message is not displayed under preview when closing run report dialog.");

                    // Remove run time filter.
                    reportDesigner.RemoveFilter("First Name Contains Filter");
                    // The count is read once so that the check and the failure message report the
                    // same value.
                    int count = reportDesigner.AddedFiltersCount;
                    FrameworkUnitTestAssertion.Assert(count == 0, $"Fail: Run time filter does not gets removed after removing it, expected count as '0' but getting '{count}'.");
                    // With the filter gone, all four baseline names are expected to return.
                    reportDesigner.GridView.AssertColumnValues("First Name", 0, new[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: 'First Name' data field does not has correct values under preview after removing run time filter.");
                    #endregion

                    #region Filter Removal test

                    // "And" and "Or" are added as filters without any condition. The report is
                    // then saved through the header and the "Save Report" dialog, and
                    // WaitForSaving keeps the next assertions from running mid-save.
                    reportDesigner.AddFilter("And");
                    reportDesigner.AddFilter("Or");
                    reportDesigner.Header.Save();
                    new Decisions.UnitTests.Web.PageModels.Dialogs.SaveDialog(reportDesigner, "Save Report").Save();
                    reportDesigner.Header.WaitForSaving();

                    reportDesigner.AssertAddedFilters(new[] { "And", "Or" }, "Fail: 'Infrastructure' filters are not added after adding it on the report designer.");

                    // The check below is negated and passes a short wait argument of 2. The
                    // expected outcome is that the source is absent, so the check does not need to
                    // poll long.
                    reportDesigner.RemoveDataSource("Faculty");
                    // Wait for short time before asserting data source removal.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsDataSourceAdded("Faculty", 2), "Fail: 'Faculty' data source doesn't get removed after removing it on report designer.");

                    // Removing the data source is expected to remove every filter, including the
                    // saved "And" and "Or", and also every data field, so both counts must be
                    // zero.
                    count = reportDesigner.AddedFiltersCount;
                    FrameworkUnitTestAssertion.Assert(count == 0, $"Fail: Filter does not gets removed after removing the data source, expected count as '0' but getting '{count}'.");

                    count = reportDesigner.AddedDataFieldsCount;
                    FrameworkUnitTestAssertion.Assert(count == 0, $"Fail: Data fields does not gets removed after removing the data source, expected count as '0' but getting '{count}'.");

                    #endregion
                }
                finally
                {
                    // The checkpoint name must match an existing checkpoint on the blank report.
                    // Every exit from the test, pass or fail, restores it.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }

        /// <summary>
        /// Checks the default "Data" view and adding and removing fields. It then uses the grid
        /// filter layer for column reordering, grouping and sorting, and checks that the resulting
        /// layout and row order also appear in the run-report dialog.
        /// </summary>
        [Test]
        public void AddGridViewTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                ReportDesigner reportDesigner = new ReportDesigner(driver, REPORT_DESIGNER_FOLDER_ID, BLANK_REPORT_ID);
                reportDesigner.WaitForPortalSpinner();
                try
                {
                    // A new blank report is expected to have exactly the "Data" view before
                    // anything is added.
                    reportDesigner.AssertAddedViews(new[] { "Data" }, "Fail: By default 'Data' view is not added on report designer.");

                    reportDesigner.AddDataSource("Faculty");

                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Faculty"), "Fail: 'Faculty' data source is not added on report designer.");

                    reportDesigner.AddDataFields(new[] { "First Name", "Age" });
                    reportDesigner.AssertAddedDataFields(new[] { "First Name", "Age" }, "Fail: Correct data fields are not added after adding it on report designer.");

                    FrameworkUnitTestAssertion.Assert(reportDesigner.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when data view is selected on report designer.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new[] { "First Name", "Age" }, "Fail: Added data fields are not displayed under preview.");
                    reportDesigner.GridView.AssertColumnValues("First Name", 0, new[] { "Steve", "Martina", "Shane", "Mike" }, "Fail: Added data fields are not displayed With correct values under preview.");

                    // Remove 'First Name' data field and add 'Height'
                    reportDesigner.RemoveDataField("First Name");
                    reportDesigner.AddDataFields(new[] { "Height" });
                    reportDesigner.AssertAddedDataFields(new[] { "Age", "Height" }, "Fail: Correct data fields are not added after removing and adding it on report designer.");
                    int count = reportDesigner.AddedDataFieldsCount;
                    // The assertion reads AddedDataFieldsCount again rather than using count, so
                    // the message shows the earlier reading.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.AddedDataFieldsCount == 2, $"Fail: Not getting expected data fields count after removing and adding data fields, expected count as '2' but getting '{count}'.");
                    reportDesigner.GridView.AssertExpectedColumnNames(new[] { "Age", "Height" }, "Fail: Correct data fields are not displayed under preview after removing and adding data fields.");
                    // Height is now column index 1. Its values are compared as the grid's strings,
                    // with nine decimal places.
                    reportDesigner.GridView.AssertColumnValues("Height", 1, new[] { "5.560000000", "5.210000000", "4.950000000", "4.110000000" }, "Fail: Added data fields are not displayed With correct values under preview.");

                    #region Filter Layer Tests

                    //Verify the Filter Count
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsFilterCountDisplayed(2), "Fail: Filter action count is displayed when no filter is applied.");
                    // The layer object is created only after the click, from the same driver, so
                    // it wraps the layer that just opened.
                    reportDesigner.ClickOnFilterAction();

                    GridViewFilterLayer filterLayer = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    #region Interchange the Last Two Columns

                    //Interchange the Last Two Columns(Age and Height)
                    filterLayer.MoveColumnRight("Age", 1);
                    reportDesigner.WaitUntilSpinnerGone();
                    reportDesigner.GridView.AssertExpectedColumnNames(new[] { "Height", "Age" }, "Fail: Column does not gets interchange under preview.");

                    //Verify Columns are under Column1, Column2
                    reportDesigner.AssertAddedDataFields(new[] { "Height", "Age" }, "Fail: Data fields does not gets interchange.");

                    //Verify the Filter Count 
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsFilterCountDisplayed(2), "Fail: Filter action count is displayed after column interchange.");

                    //Validate the Values under the Preview
                    reportDesigner.GridView.AssertColumnValues("Height", 0, new[] { "5.560000000", "5.210000000", "4.950000000", "4.110000000" }, "Fail: Correct values are not displayed for Height column after column interchange under preview.");

                    #endregion

                    #region Verify Grouping by Age

                    //Re-open the Filter and Add Grouping
                    reportDesigner.ClickOnFilterAction();
                    // A fresh layer object is built after each reopen instead of reusing the
                    // earlier instance, which wrapped a layer that has since closed.
                    filterLayer = new GridViewFilterLayer(driver);
                    // Grouping on Age is expected to bring an ascending sort on Age with it, which
                    // is checked before anything is applied.
                    filterLayer.AddGrouping("Age");

                    //Assert the Sort order
                    FrameworkUnitTestAssertion.Assert(filterLayer.CheckHasSortingOrder("Age", SortingOrder.Ascending), "Fail: After applying grouping on 'Age' column. correct sorting order is not applied on it");

                    //Close Layer
                    filterLayer.CloseLayer();

                    //Verify No Filter is applied to the grid.
                    FrameworkUnitTestAssertion.Assert(!reportDesigner.IsFilterCountDisplayed(2), "Fail: Filter action count is displayed when no filter is applied.");
                    reportDesigner.ClickOnFilterAction();

                    //Add Grouping and Apply
                    filterLayer = new GridViewFilterLayer(driver);
                    // AddGrouping returns the layer, so Apply is chained onto it, committing the
                    // grouping this time.
                    filterLayer.AddGrouping("Age").Apply();

                    reportDesigner.WaitUntilSpinnerGone();
                    // The longer wait argument of 10 gives the count badge time to appear after
                    // the regrouped preview loads.
                    FrameworkUnitTestAssertion.Assert(reportDesigner.IsFilterCountDisplayed(10), "Fail: Filter action count is not displayed after applying grouping.");

                    //Verify the Filter Count 
                    reportDesigner.AssertFilterActionCount(2, "Fail: Correct filter action count is not displayed after applying grouping on a column.");

                    //Validate the Values under the Preview
                    reportDesigner.GridView.AssertGroupingRowHeader(new[] { "26", "30", "32" }, "Fail: Not getting expected group header under preview after applying grouping on 'Age' column.");
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new[] { "26", "30", "32", "32" }, "Fail: Correct values are not displayed for Age column after applying grouping on 'Age' column.");
                    reportDesigner.GridView.AssertColumnValues("Height", 0, new[] { "5.210000000", "4.110000000", "5.560000000", "4.950000000" }, "Fail: Correct values are not displayed for Height column after applying grouping on 'Age' column.");


                    #endregion

                    #region Verify Sorting by Height

                    //Re-open the Filter and Add Sorting to "Height"
                    reportDesigner.ClickOnFilterAction();
                    filterLayer = new GridViewFilterLayer(driver);

                    // The grouping and its Age sort are removed separately before the descending
                    // sort on Height is added.
                    filterLayer.RemoveGrouping("Age");
                    filterLayer.RemoveSorting("Age");
                    filterLayer.AddSorting("Height", SortingOrder.Descending, false).Apply();
                    reportDesigner.WaitUntilSpinnerGone();

                    //Verify the Filter Count 
                    reportDesigner.AssertFilterActionCount(1, "Fail: Correct filter action count is not displayed after removing grouping and adding new column sorting.");

                    //Validate the Values under the Preview
                    reportDesigner.GridView.AssertColumnValues("Age", 1, new[] { "32", "26", "32", "30" }, "Fail: Correct values are not displayed for Age column after applying descending sorting on 'Height' column.");
                    reportDesigner.GridView.AssertColumnValues("Height", 0, new[] { "5.560000000", "5.210000000", "4.950000000", "4.110000000" }, "Fail: Correct values are not displayed for Height column after applying descending sorting on 'Height' column.");

                    #endregion


                    #region Assert that the Filters are reflected in Run Time Report Viewer

                    // The run-report dialog is expected to keep the designer's column order and
                    // descending Height sort. The dialog is not closed here, and the finally
                    // block's revert follows.
                    RunReportDialog runReportDialog = RunReportAndAssertGridViewLoaded(reportDesigner, "BlankReport");
                    runReportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(new[] { "Height", "Age" }, "Fail: Not getting correct column names on run report dialog.");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new[] { "32", "26", "32", "30" }, "Fail: Not getting correct values under 'Age' column on run report dialog.");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 0, new[] { "5.560000000", "5.210000000", "4.950000000", "4.110000000" }, "Fail: Not getting correct values under 'Height' column on run report dialog.");
                    #endregion
                    #endregion
                }
                finally
                {
                    // This revert undoes the field changes, column swap and sorting applied to the
                    // blank report, whether the test passed or failed.
                    reportDesigner.RevertToCheckPoint("Don't Delete This Checkpoint");
                }
            });
        }
    }
}
