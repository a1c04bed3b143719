/*
 * Browser-driven NUnit tests check how calculated report columns show and behave in the report
 * viewer: their computed values, grouping, sorting, filtering and search, and how they render in
 * Matrix, Grid, Text, Blurb and Cells views. Each test passes a lambda to WebTestRunner.RunTest,
 * opens a portal page through HomePage, finds a ReportViewerPart by component id and switches it
 * to a view mode before asserting. Page-object calls such as DoColumnFiltering, AddGrouping or
 * SearchAndSubmit change the grid's state. The assertions that follow read that state back by
 * column name and column index. Four of the five tests wrap these steps in try/finally, so the
 * report header reset runs and Grid mode is restored even when a step throws.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    internal partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks two columns of the MatchRegexPage report against fixed per-row values. It then
        /// filters the match_regex column and checks the single value that remains.
        /// </summary>
        [Test]
        public void MatchRegexTest()
        {
            string pageName = "MatchRegexPage";
            // The component id picks out one report viewer part on the page. The finally block
            // uses the same id to fetch the part again after the reset.
            string componentId = "b8e23027-240a-4fbe-88ae-18a1d7dbdaaa";
            // RunTest takes the whole scenario as a lambda and supplies the driver that every page
            // object below is built on.
            WebTestRunner.RunTest(driver =>
                {
                    var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    // The spinner wait comes before the component lookup, so the lookup runs only
                    // after the page has settled.
                    homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    var rvPart = homepage
                        .GetComponentByID<ReportViewerPart>(componentId);
                    // Grid mode is forced before the load checks because every later call in this
                    // test goes through GridView.
                    rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // These two load checks sit outside the try block. If either one throws, the
                    // finally block below never runs and no reset takes place.
                    FrameworkUnitTestAssertion.Assert(
                        rvPart.ReportViewer.IsReportViewerPartLoaded(),
                        $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report View not loaded with Grid View");

                    try
                    {
                        // Values are read from column index 2 in row order. The leading empty
                        // string means the first row is expected to have no text in this column.
                        var matchRegexExpected = new string[]{"","Rebel 300/500","SCR 950","Z125 Pro"};
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("match regex", 2, matchRegexExpected), "Fail: match regex column does not contain expected values");

                        // The second column is read from index 3. It lists one value per row, in
                        // the same row order as the four values above.
                        var motorNameExpected = new string[]{"Ducati","Honda","Yamaha","Kawasaki"};
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("match regex1", 3, motorNameExpected), "Fail: match regex column does not contain expected values");

                        // The filter and the later value check name the column match_regex, while
                        // the first check above used the header text 'match regex'. Both pass
                        // index 2.
                        var columnName = "match_regex";
                        // Confirms that no filter is set at the start, so the one-row result after
                        // filtering can only come from the filter applied below.
                        FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                            "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");
                        // The filter text is a 5 followed by a space. Of the four expected values,
                        // only "Z125 Pro" contains that text. "Rebel 300/500" and "SCR 950" have
                        // their 5s followed by a 0, so the trailing space is what leaves a single
                        // row.
                        rvPart.ReportViewer.GridView.DoColumnFiltering(columnName, "5 ");
                        var resultAfterFiltering = new string[] { "Z125 Pro" };
                        // AssertColumnValues is called directly rather than wrapped in
                        // FrameworkUnitTestAssertion.Assert, and it carries its own failure
                        // message.
                        rvPart.ReportViewer.GridView.AssertColumnValues(columnName, 2, resultAfterFiltering,
                            "Fail : RVSP : After filter is applied to '" + columnName +
                            "' column, It's values are not matching with expected values");
                    }
                    finally
                    {
                        // Runs whether or not the try block finished. It resets the report through
                        // its header dialog before anything else touches the part.
                        rvPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        // A fresh handle is taken by id after the reset instead of reusing the one
                        // from before it. Grid mode is then set on that new handle, matching the
                        // mode the test began in.
                        rvPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                        rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    }
                });
        }

        /// <summary>
        /// Checks the percent_field values by row. It then takes the column through grouping,
        /// descending and ascending sorts, and a filter on one exact value.
        /// </summary>
        [Test]
        public void PercentFieldTest()
        {
            string pageName = "PercentFieldPage";
            string componentId = "6c566f93-0716-454f-a72a-a77473949b0f";
            WebTestRunner.RunTest(driver =>
                {
                    var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                    var rvPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                    rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.IsReportViewerPartLoaded(),
                        $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report View not loaded with Grid View");

                    try
                    {
                        string percentFieldColumnName = "percent_field";
                        var expectedMotorsNameColumnValues = new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" };

                        // Bike Name at index 0 ties each row to a name, so the percent values at
                        // index 3 pair up by position: Ducati 644.52, Honda 247.72, Yamaha 431.55,
                        // Kawasaki 148.96.
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Bike Name", 0, expectedMotorsNameColumnValues),
                            "Fail: Bike Name column does not contain expected values");

                        // Every expected value has three digits before the decimal point. Text
                        // order and numeric order are therefore the same here, and the sort checks
                        // below would not tell the two apart.
                        var expectedPercentFieldColumnValues = new string[] { "644.52", "247.72", "431.55", "148.96" };
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(percentFieldColumnName, 3, expectedPercentFieldColumnValues),
                            "Fail: Percentage Field column does not contain expected values");

                        // Asserting no grouping first means the grouping icon checked next can
                        // only come from this test's own AddGrouping call.
                        FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.CheckAnyGroupingRowPresent(),
                                "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");

                        // d. Enable Grouping on column ‘percent_field’, and verify it data values.
                        rvPart.ReportViewer.GridView.AddGrouping(percentFieldColumnName);

                        // AddGrouping on the line above is expected to also leave the column
                        // sorted ascending. The CheckSortingOrder call after this one asserts that
                        // without any explicit sort step in between.
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasGroupingByColumn(percentFieldColumnName),
                                "Fail : RVSP : After Grouping, Group icon on '" + percentFieldColumnName +
                                "' column has to be visible, But it is invisible here");
                        FrameworkUnitTestAssertion.Assert(
                            rvPart.ReportViewer.GridView.CheckSortingOrder(percentFieldColumnName, 3,
                                SortingOrder.Ascending),
                            "Fail : RVSP : sorting order expected to be ascending on '" + percentFieldColumnName + "' column after click on sorting icon, but it is not.");

                        // These are the four values from the first check, smallest first: 148.96
                        // (Kawasaki), 247.72 (Honda), 431.55 (Yamaha), 644.52 (Ducati).
                        string[] resultAfterAscendingSorting = { "148.96", "247.72", "431.55", "644.52" };
                        rvPart.ReportViewer.GridView.AssertColumnValues(percentFieldColumnName, 3, resultAfterAscendingSorting,
                            "Fail : RVSP : '" + percentFieldColumnName + "' column data values not matching with expected values after applying ascending sort on it.");

                        // Switches the grouped column to descending order. The sort icon state is
                        // checked first, then the row values.
                        rvPart.ReportViewer.GridView.DoSortingByColumn(percentFieldColumnName, SortingOrder.Descending, true);
                        FrameworkUnitTestAssertion.Assert(
                            rvPart.ReportViewer.GridView.CheckSortingOrder(percentFieldColumnName, 3,
                                SortingOrder.Descending),
                            "Fail : RVSP : sorting order expected to be descending on '" + percentFieldColumnName + "' column after click on sorting icon, but it is not.");

                        // This array is the ascending array above in reverse.
                        string[] resultAfterDescendingSorting = { "644.52", "431.55", "247.72", "148.96" };
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.
                                ColumnHasExpectedValuesWithWait(percentFieldColumnName, 3, resultAfterDescendingSorting),
                            "Fail : RVSP : '" + percentFieldColumnName + "' column data values not matching with expected values after applying descending sort on it");

                        // Sorts back to ascending and compares against the same ascending array,
                        // so the round trip ends in the order grouping produced.
                        rvPart.ReportViewer.GridView.DoSortingByColumn(percentFieldColumnName, SortingOrder.Ascending, true);
                        FrameworkUnitTestAssertion.Assert(
                            rvPart.ReportViewer.GridView.CheckSortingOrder(percentFieldColumnName, 3,
                                SortingOrder.Ascending),
                            "Fail : RVSP : sorting order expected to be ascending on '" + percentFieldColumnName + "' column after click on sorting icon, but it is not.");

                        FrameworkUnitTestAssertion.Assert(
                                rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(percentFieldColumnName, 3, resultAfterAscendingSorting),
                                "Fail : RVSP : '" + percentFieldColumnName + "' column data values not matching with expected values after applying ascending sort on it.");

                        // The filter checks start from the grouped, ascending-sorted grid, with no
                        // filter expected yet.
                        FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                            "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                        // Confirms that the column offers a filter before DoColumnFiltering is
                        // called on it.
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.IsColumnFilterable(percentFieldColumnName),
                            "Fail: RVSP : It is expected that column '" + percentFieldColumnName +"' has filtering option enabled, but here it is disabled.");

                        // Filters on the exact text of one existing value, 247.72 from the Honda
                        // row, which occurs once among the four values.
                        rvPart.ReportViewer.GridView.DoColumnFiltering(percentFieldColumnName, "247.72");
                        // The interpolated failure message calls GetDataRowsCount a second time.
                        // C# builds that string before Assert is entered, so the row count is read
                        // twice on every run, whether the check passes or not.
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.GetDataRowsCount() == 1, $"Fail : RVSP : After filter is applied to '{percentFieldColumnName}' column, Row data count does not match with expected values count. Expected '1' and Getting: '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");
                        
                    }
                    finally
                    {
                        // The cleanup matches MatchRegexTest: reset through the header dialog,
                        // fetch the part again by id, restore Grid mode.
                        rvPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        rvPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                        rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    }
                });
        }

        /// <summary>
        /// Runs the same sequence as PercentFieldTest on the get_remainder_from_fields column,
        /// whose values are whole numbers.
        /// </summary>
        [Test]
        public void GetRemainderFromFieldsTest()
        {
            string pageName = "GetRemainderFromFieldsPage";
            string componentId = "4f96a9e4-2fc3-46a9-af14-f4d2f9b4dc9a";
            WebTestRunner.RunTest(driver =>
                {
                    var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                    var rvPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                    rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.IsReportViewerPartLoaded(),
                        $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report View not loaded with Grid View");

                    try
                    {
                        string getRemainderFromFieldsColumnName = "get_remainder_from_fields";
                        var expectedMotorsNameColumnValues = new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" };
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Bike Name", 0, expectedMotorsNameColumnValues),
                            "Fail: Bike Name column does not contain expected values");

                        // These pair by row with the Bike Name values above: Ducati 898, Honda
                        // 963, Yamaha 636, Kawasaki 986.
                        var expectedGetRemainderFromFieldsColumnValues = new string[] { "898", "963", "636", "986" };
                        // The column name is passed as a literal here, the same text held in
                        // getRemainderFromFieldsColumnName.
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get_remainder_from_fields", 3, expectedGetRemainderFromFieldsColumnValues),
                            "Fail: Get Remainder From Fields column does not contain expected values");

                        FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.CheckAnyGroupingRowPresent(),
                                "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");

                        //d.Enable Grouping on column 'get_remainder_from_fields', and verify it data values.
                        rvPart.ReportViewer.GridView.AddGrouping(getRemainderFromFieldsColumnName);

                       
                        // Grouping comes from the AddGrouping call above. The ascending sort
                        // asserted next is expected to follow from it, with no sort call in
                        // between.
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasGroupingByColumn(getRemainderFromFieldsColumnName),
                                "Fail : RVSP : After Grouping, Group icon on '" + getRemainderFromFieldsColumnName +
                                "' column has to be visible, But it is invisible here");
                        FrameworkUnitTestAssertion.Assert(
                            rvPart.ReportViewer.GridView.CheckSortingOrder(getRemainderFromFieldsColumnName, 3,
                                SortingOrder.Ascending),
                            "Fail : RVSP : sorting order expected to be ascending on '" + getRemainderFromFieldsColumnName + "' column after click on sorting icon, but it is not.");

                        // The order is 636 < 898 < 963 < 986. All four values have three digits,
                        // so text and numeric ordering agree.
                        string[] resultAfterAscendingSorting = { "636", "898", "963", "986" };
                        rvPart.ReportViewer.GridView.AssertColumnValues(getRemainderFromFieldsColumnName, 3, resultAfterAscendingSorting,
                            "Fail : RVSP : '" + getRemainderFromFieldsColumnName + "' column data values not matching with expected values after applying ascending sort on it.");

                        // Switches to descending order. The sort icon is checked before the values
                        // are compared.
                        rvPart.ReportViewer.GridView.DoSortingByColumn(getRemainderFromFieldsColumnName, SortingOrder.Descending, true);
                        FrameworkUnitTestAssertion.Assert(
                            rvPart.ReportViewer.GridView.CheckSortingOrder(getRemainderFromFieldsColumnName, 3,
                                SortingOrder.Descending),
                            "Fail : RVSP : sorting order expected to be descending on '" + getRemainderFromFieldsColumnName + "' column after click on sorting icon, but it is not.");

                        // This array is the ascending array reversed.
                        string[] resultAfterDescendingSorting = { "986", "963", "898", "636" };
                       
                        // Unlike PercentFieldTest, the descending values here are checked through
                        // AssertColumnValues instead of the wrapped check.
                        rvPart.ReportViewer.GridView.AssertColumnValues(getRemainderFromFieldsColumnName, 3, resultAfterDescendingSorting,
                            "Fail : RVSP : '" + getRemainderFromFieldsColumnName + "' column data values not matching with expected values after applying descending sort on it");

                        // Sorts back to ascending. The values are then compared against the same
                        // array used before the descending step.
                        rvPart.ReportViewer.GridView.DoSortingByColumn(getRemainderFromFieldsColumnName, SortingOrder.Ascending, true);

                        FrameworkUnitTestAssertion.Assert(
                            rvPart.ReportViewer.GridView.CheckSortingOrder(getRemainderFromFieldsColumnName, 3,
                                SortingOrder.Ascending),
                            "Fail : RVSP : sorting order expected to be ascending on '" + getRemainderFromFieldsColumnName + "' column after click on sorting icon, but it is not.");

                        FrameworkUnitTestAssertion.Assert(
                                rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(getRemainderFromFieldsColumnName, 3, resultAfterAscendingSorting),
                                "Fail : RVSP : '" + getRemainderFromFieldsColumnName + "' column data values not matching with expected values after applying ascending sort on it.");

                        // Confirms that no filter exists yet on the grouped, sorted grid before
                        // filtering starts.
                        FrameworkUnitTestAssertion.Assert(!rvPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                            "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                        // 898 is the Ducati row's value and appears once among the four values, so
                        // exactly one data row is expected.
                        rvPart.ReportViewer.GridView.DoColumnFiltering(getRemainderFromFieldsColumnName, "898");
                        FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.GetDataRowsCount() == 1, $"Fail : RVSP : After filter is applied to '{getRemainderFromFieldsColumnName}' column, Row data count does not match with expected values count. Expected '1' and Getting: '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");
                        
                    }
                    finally
                    {
                        // Same reset, re-fetch and Grid mode restore as the other tests, run even
                        // when a step above throws.
                        rvPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        rvPart = homepage.GetComponentByID<ReportViewerPart>(componentId);
                        rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    }
                });
        }

        /// <summary>
        /// Runs a saved report from a list page and checks its calculated column's five values in
        /// several views. It covers Matrix, Grid (through the entity slider), Text, Blurb and
        /// Cells, switching views at run time through the report header.
        /// </summary>
        [Test]
        public void CalculatedColumnOnDifferentViewsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the page named List in a folder given by a literal id, not
                // GRID_VIEW_FOLDER_ID.
                var homepage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "List");
                homepage.WaitForPortalSpinner();
                // SetMode returns the part, so the lookup and the switch to Grid happen in one
                // chain.
                var rvPart = homepage
                    .GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                    .SetMode(ReportViewMode.Grid);
                rvPart.ReportViewer.WaitUntilSpinnerGone();

                var reportName = "CalculatedColumnWithDifferentView";
                // Finds the grid row for reportName and fires its Run Report action.
                rvPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                // RunReportDialog is built with the same report name. Every later step uses its
                // ReportViewerPart, not rvPart.
                var runReportPage = new RunReportDialog(homepage, reportName);
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.IsReportViewerPartLoaded(), "Report does not loaded");

                // There is one value per report row, in display order. The Matrix, Text, Blurb and
                // Cells checks all use this array, and the slider checks below expect its entries
                // at positions 0 and 3.
                var calculatedColumnExpectedValues = new[] { "Mona Moss", "Sam Kent", "Adam Reed", "Abel Marsh", "Adam Marsh" };
                // Matrix mode is checked first. There the calculated values are compared as the
                // horizontal dimension values.
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.MatrixView.IsViewLoaded(), "Fail: 'CalculatedColumnWithDifferentView' report with Matrix view is not loaded");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.MatrixView.HasHorizontalDimensionValuesMatched(calculatedColumnExpectedValues),"Fail: On Matrix view horizontal dimension values of calculated column 'combine-text-field' does not match with expected values.");

                //Change to grid from matrix view and Verify Calculated Column
                runReportPage.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                // Each view switch takes the same steps: LoadView through the header, a spinner
                // wait, then setting ReportViewMode to the same mode before that view's load
                // check.
                runReportPage.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Grid);
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();

                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.GridView.IsViewLoaded(), "Fail: 'CalculatedColumnWithDifferentView' report as Grid view is not loaded , after Changing mode at runtime. ");

                //Open entity slider
                runReportPage.ReportViewerPart.GridView.SelectRowByIndex(0);

                // The ReportSlider object is created after the row selection that opens the
                // slider.
                var slider = new ReportSlider(homepage);
                slider.AssertSliderDisplayed();
                // Row 0 is expected to carry the PersonInfoSecondData title and show Mona Moss,
                // the first entry of calculatedColumnExpectedValues.
                slider.EntityDetails.AssertEntityTitle("PersonInfoSecondData");
                // The Properties panel is collapsed and expanded once before its body text is
                // read, so the value is checked after a full toggle round trip.
                slider.EntityDetails.GetHeaderPanelByName("Properties")
                                        .AssertPanelLoaded()
                                        .ToggleExpandCollapse()
                                            .AssertPanelCollapsed()
                                        .ToggleExpandCollapse()
                                            .AssertPanelExpanded()
                                        .AssertBodyText("Mona Moss");
                slider.CloseSlider();

                // Row 3 matches index 3 of the expected array, Abel Marsh. Its title,
                // PersonInfoFirstData, differs from row 0's, so the rows do not all share one
                // entity title.
                runReportPage.ReportViewerPart.GridView.SelectRowByIndex(3);
                // A new ReportSlider is built for the second selection instead of reusing the one
                // that was closed.
                slider = new ReportSlider(homepage);
                slider.AssertSliderDisplayed();
                slider.EntityDetails.AssertEntityTitle("PersonInfoFirstData");
                slider.EntityDetails.GetHeaderPanelByName("Properties")
                                        .AssertBodyText("Abel Marsh");
                // CloseSlider returns an object that asserts the slider is gone, so the Text view
                // switch starts with no slider over the report.
                slider.CloseSlider()
                        .AssertSliderClosed();

                //Change to Text from grid view and Verify Calculated Column
                runReportPage.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                // Loads the Text view through the header, after the configuration icon has been
                // clicked again.
                runReportPage.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Text);
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();

                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.TextView.IsViewLoaded(), "Fail: 'CalculatedColumnWithDifferentView' report as Text view is not loaded , after Changing mode at runtime. ");
                // Text, Blurb and Cells each check the same five values and pass the same trailing
                // argument, 2.
                runReportPage.ReportViewerPart.TextView.AssertExpectedRowValues(calculatedColumnExpectedValues, "Fail: On Text view calculated column 'combine-text-field' values does not match with expected values.", 2);

                //Change to Blurb from Text view and Verify Calculated Column
                runReportPage.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                // Blurb follows the same LoadView, spinner wait, then ReportViewMode order as the
                // earlier switches.
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.BlurbView.IsViewLoaded(), "Fail: 'CalculatedColumnWithDifferentView' report as Blurb view is not loaded , after Changing mode at runtime. ");
                runReportPage.ReportViewerPart.BlurbView.AssertExpectedRowValues(calculatedColumnExpectedValues, "Fail: On Blurb view calculated column 'combine-text-field' values does not match with expected values.", 2);

                //Change to Layout Based from Blurb view and Verify Calculated Column
                runReportPage.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Cells);
                // Cells mode is checked through CellView, whose failure message calls it the
                // Layout Based view.
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Cells;
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.CellView.IsViewLoaded(), "Fail: 'CalculatedColumnWithDifferentView' report as Layout Based view is not loaded , after Changing mode at runtime. ");
                runReportPage.ReportViewerPart.CellView.AssertExpectedRowValues(calculatedColumnExpectedValues, "Fail: On Layout Based view calculated column 'combine-text-field' values does not match with expected values.", 2);
            });
        }

        /// <summary>
        /// Checks the merge_text_inline_field column's names and values. It then tests search,
        /// column filtering, sorting from the header and grouping, with a report reset between
        /// steps.
        /// </summary>
        [Test]
        public void MergeTextInlineFieldTest()
        {
            string pageName = "MergeTextInlineField";
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homepage.WaitForPortalSpinner();
                // This test passes the component id as a literal, both here and in finally.
                var rvPart = homepage.GetComponentByID<ReportViewerPart>("60d15ad0-8454-413a-87de-83a6f15527a3");
                rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The spinner wait here is on rvPart itself, after the mode change and before the
                // load checks.
                rvPart.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // a. Verify column names
                string[] expectedColumnNames = { "Last Name", "merge_text_inline_field" };
                // Exactly two columns are expected, Last Name first and the calculated column
                // second. That order is why the values below are read from index 1.
                rvPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames,
                    "Fail: Column Names does not match with the expected.", 10);

                // b. Verify column content through every level
                var calculatedColumnValues = new[] { "Mona", "Sam", "Adam", "Abel", "Adam" };
                // There are five rows, with Adam appearing twice. The duplicate matters for the
                // grouping count at the end.
                FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("merge_text_inline_field", 1, calculatedColumnValues), "Fail: 'merge_text_inline_field' column does not contain expected values");

                try
                {
                    // c. Check search content through search text area
                    rvPart.ReportViewer.ReportHeader.SearchAndSubmit("Sam");
                    // After the search is submitted, the test waits for the spinner before
                    // counting rows.
                    rvPart.ReportViewer.WaitUntilSpinnerGone();
                    // Of the five values, only the Sam row is expected to match the search text
                    // 'Sam'.
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match when searching with text 'Sam'. Expected row count: '1' and Actual row count: '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("merge_text_inline_field", 1, new[] { "Sam" }), "Fail: 'merge_text_inline_field' column does not have expected row values when searching with text 'Sam'.");

                    //Check search with non present data and check No data message :
                    rvPart.ReportViewer.ReportHeader.SearchAndSubmit("Sam123");
                    // Sam123 matches no row, so the grid's no-data state is checked instead of a
                    // row count.
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: No data Message is not displayed when search operation is performed with wrong value");

                    // ResetReport clears the search. The five-row count asserted next confirms the
                    // grid is back to its full data before filtering.
                    rvPart.ReportViewer.ReportHeader.ResetReport();
                    rvPart.ReportViewer.WaitUntilSpinnerGone();

                    // d. Check column filtering through: filter icon which is on column header
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match after clicking on the reset. Expected row count: '5' and Actual row count: '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    // Filters on Mona, a value that occurs once among the five rows, so a single
                    // row is expected.
                    rvPart.ReportViewer.GridView.DoColumnFiltering("merge_text_inline_field", "Mona");
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match when performing column filtering. Expected row count: '1' and Actual row count: '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("merge_text_inline_field", 1, new[] { "Mona" }), "Fail: 'merge_text_inline_field' column does not have expected row values when performing column filtering on column 'merge_text_inline_field' with text 'Mona'.");

                    // Resets again so the sorting step starts from all five rows rather than the
                    // filtered one.
                    rvPart.ReportViewer.ReportHeader.ResetReport();
                    rvPart.ReportViewer.WaitUntilSpinnerGone();

                    // e. check column sorting through: report setting option which is on header
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match after clicking on the reset. Expected row count: '5' and Actual row count: '{rvPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    // Sorting goes through the header's grid filter dialog. AddSorting adds a
                    // descending sort on the column, and Apply submits it.
                    rvPart.ReportViewer.ReportHeader.ClickOnGridFilter().AddSorting("merge_text_inline_field", SortingOrder.Descending).Apply();
                    // Mona, Sam, Adam, Abel, Adam in descending text order become Sam, Mona, Adam,
                    // Adam, Abel, with the two Adam rows next to each other.
                    rvPart.ReportViewer.GridView.AssertColumnValues("merge_text_inline_field", 1, new[] { "Sam", "Mona", "Adam", "Adam", "Abel" }, "Fail: 'merge_text_inline_field' column data values not matching with expected values after applying ascending sort on it.", 10);

                    rvPart.ReportViewer.ReportHeader.ResetReport();
                    rvPart.ReportViewer.WaitUntilSpinnerGone();
                    // After the reset, the original order Mona, Sam, Adam, Abel, Adam must return,
                    // showing the sort was removed and not left in place.
                    rvPart.ReportViewer.GridView.AssertColumnValues("merge_text_inline_field", 1, calculatedColumnValues, "Fail: 'merge_text_inline_field' column data values does not matched with expected values when clicked on the reset after doing sorting.", 10);

                    // f. Enable Grouping on calculated column
                    rvPart.ReportViewer.GridView.AddGrouping("merge_text_inline_field");
                    // Waits for the part's spinner after grouping before reading the sort order,
                    // which grouping is expected to set to ascending.
                    rvPart.WaitUntilSpinnerGone();

                    // This CheckSortingOrder overload takes no column index, unlike the calls in
                    // the numeric tests above.
                    FrameworkUnitTestAssertion.Assert(
                            rvPart.ReportViewer.GridView.CheckSortingOrder("merge_text_inline_field", SortingOrder.Ascending),
                            "Fail: Sorting order expected to be ascending on 'merge_text_inline_field' column after click on sorting icon, but it is not.");

                    // Five rows collapse into four level-0 groups because the two Adam rows share
                    // one. The groups follow ascending order: Abel, Adam, Mona, Sam.
                    var expectedGroupingRowsData = new[] { "Abel", "Adam", "Mona", "Sam" };
                    FrameworkUnitTestAssertion.Assert(rvPart.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedGroupingRowsData, TimeSpan.FromSeconds(10)),
                        "Fail: After grouping on 'merge_text_inline_field' column, Grouping rows data not matching with expected values");
                }
                finally
                {
                    // Runs even when a step above throws. It resets the report, fetches the part
                    // again by id and restores Grid mode.
                    rvPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    rvPart = homepage.GetComponentByID<ReportViewerPart>("60d15ad0-8454-413a-87de-83a6f15527a3");
                    rvPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
    }
}
