/*
 * Drives a browser through report viewer parts whose reports use CSV or Excel custom data sources,
 * and checks what each part displays. Every test opens a named page in the
 * CSV_EXCEL_DATASOURCE_FOLDER_ID folder through HomePage, looks up report viewer parts by fixed
 * component IDs, and sets the page model's ReportViewMode before touching the GridView,
 * MatrixView, BlurbView, TextView or CellView accessors. Tests that change shared page state
 * (runtime filters, column filters, grouping) put their steps in try blocks, and the finally
 * blocks call CheckReportHeaderDialogAndReset on every part they changed. Expected values are
 * literal rows of the sample data, so editing the data files means editing these arrays too.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Covers two kinds of filtering on one page: runtime filters edited through the grid
        /// filter layer on the parent part, and column filters typed into grid column headers on
        /// the child part.
        /// </summary>
        [Test]
        public void FilteringForCustomDataSourceTest()
        {
            // WebTestRunner.RunTest supplies the driver. Every assertion inside runs against that
            // browser session.
            WebTestRunner.RunTest(driver =>
            {
                // Both parts on this page must be found and switched to Grid mode before any
                // GridView call. The load checks below then confirm that the grid, not another
                // view, was rendered.
                HomePage page = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "FilteringTestPage");
                var parentReportViewerPart = page.GetComponentByID<ReportViewerPart>("0472d531-0789-40ba-85fe-7a88442fca2b");
                parentReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                var childReportViewerPart = page.GetComponentByID<ReportViewerPart>("4f335961-cce8-4593-abb3-06c329b87222");
                childReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The failure messages name the parts reportViewerWithRunTimeFiltering and
                // reportViewerWithColumnFiltering. The parent is the first name and the child is
                // the second.
                FrameworkUnitTestAssertion.Assert(parentReportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail : Report is not Loaded on reportViewerWithRunTimeFiltering.");
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail : Report is not Loaded on reportViewerWithColumnFiltering.");

                FrameworkUnitTestAssertion.Assert(parentReportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail :Report is not Loaded in default grid view on reportViewerWithRunTimeFiltering.");
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail :Report is not Loaded in default grid view on reportViewerWithColumnFiltering.");

                // Everything from here on changes filter state kept by the page. The finally block
                // resets both parts even when an assertion throws midway.
                try
                {
                    // The parent's stored runtime filter is active at load, so only "John" is
                    // expected in FirstName before any editing.
                    parentReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[] {"John"},
                        "Fail : At default Load, FirstName Column values not matching ");

                    // Opening the filter layer returns a new layer object. The "[All Filters]"
                    // category must appear within 5 seconds before its editors are looked up.
                    var filterLayer = parentReportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(filterLayer.PropertyGrid.HasEditorByPathWithWait("[All Filters]", 5),
                        "Fail: 'All Filters' category node is not displayed on the report grid filter layer who has run time filter.");

                    // The editor is found by its data label "FirstName Contains". Clear() runs
                    // before assigning Text so the stored value is replaced rather than appended
                    // to.
                    var stringEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Contains");
                    stringEditor.Clear();
                    stringEditor.Text = "Ja";
                    // Apply() reruns the report. A Contains filter of "Ja" matches "Jane" and
                    // "James" but not "John" or "Paul", as the next assertion expects.
                    filterLayer.Apply();
                    parentReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] {"Jane", "James"},
                        "Fail : AFter run time filtering with Ja, FirstName Column values not matching ");

                    // The layer is reopened through ClickOnGridFilter instead of reusing the
                    // earlier object, because Apply closes it. Applying an empty Contains value
                    // removes the restriction, so all four first names appear.
                    filterLayer = parentReportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Contains").Clear();
                    filterLayer.Apply();
                    parentReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] {"John", "Jane","James","Paul"},
                        "Fail : AFter run time filtering with empty value, FirstName Column values not matching ");


                    // The child part starts with no column filter. This precondition keeps the row
                    // counts below valid.
                    FrameworkUnitTestAssertion.Assert(!childReportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                        "Fail : No Column Filtering is applied by default, But still it is showing some Filtering on column of reportViewerWithRunTimeSorting.");

                    // Column filters combine: LastName "Doe" leaves John and Jane, and adding Age
                    // "30" narrows that to John alone.
                    childReportViewerPart.ReportViewer.GridView.DoColumnFiltering("LastName", "Doe");
                    childReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] { "John", "Jane" },
                        "Fail : After filtering LastNAme column with value as 'Doe', FirstName Column values are not matching ");

                    childReportViewerPart.ReportViewer.GridView.DoColumnFiltering("Age", "30");
                    childReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] { "John" },
                        "Fail : After filtering LastName column with value as 'Doe' and 'Age' column with value as '30', FirstName Column values are not matching ");

                    // Both column filters are removed one by one. The row count is then polled for
                    // up to 10 seconds because the grid reloads asynchronously. The message reads
                    // the current count again so a failure shows the actual number.
                    childReportViewerPart.ReportViewer.GridView.RemoveColumnFiltering("LastName");
                    childReportViewerPart.ReportViewer.GridView.RemoveColumnFiltering("Age");

                    FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5,TimeSpan.FromSeconds(10)),
                        $"Fail : AFter removing all column filters, not getting expected number of rows expected '5' but getting '{childReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}' ");

                }
                finally
                {
                    // Each part's header dialog is checked and reset, parent first, whether or not
                    // the try block passed.
                    parentReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    childReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // After the reset the child part is fetched again by the same ID and its
                    // page-model mode is set back to Grid.
                    childReportViewerPart = page.GetComponentByID<ReportViewerPart>("4f335961-cce8-4593-abb3-06c329b87222");
                    childReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                }



            });
        }

        /// <summary>
        /// Checks three calculated columns built over the custom data source: combine_text_fields,
        /// match_regex and truncate_text_inline_field. It tests their values, filtering on a
        /// calculated column, grouping, sorting and truncation.
        /// </summary>
        [Test]
        public void CalculatedColumnForCustomDataSourceTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This page's report has a runtime filter saved with it, so only three rows show
                // at first load.
                HomePage page = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "PageWithCalculatedColumn");
                var reportViewerPart = page.GetComponentByID<ReportViewerPart>("0705ee83-a040-4cdd-91ca-6e7aa9725656");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail : Report is not Loaded on report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail :Report is not Loaded in default grid view on report viewer.");

                try
                {
                    // A row missing LastName still yields a value. The third expected combined
                    // value is just "John".
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetDataRowsCount() == 3,$"Fail: Number of rows at default load of grid wirh runtime filter applied, expected row count as : '3', but Getting : '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    var expectedValuesForCalculatedColumn = new string[] {"John Doe", "Jane Doe", "John"};
                    // Calculated columns are read with the extra trailing arguments 5 and false,
                    // unlike the plain FirstName reads in the first test.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("combine_text_fields", 7, expectedValuesForCalculatedColumn,
                        "Fail : combine_text_fields with FirstName and LastName column does not have expected value at default load of grid wirh runtime filter applied.", 5, false);

                    // The filter editor is labelled "combine_text_fields Starts With". A
                    // calculated column can therefore take a runtime filter like a source column,
                    // and "P" keeps only "Paul Walker".
                    var filterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    StringEditor stringEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Starts With");
                    stringEditor.Clear();
                    stringEditor.Text = "P";
                    filterLayer.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("combine_text_fields", 7, new[] { "Paul Walker" },
                        "Fail : AFter run time filtering with 'P', combine_text_fields Column values not matching ", 5, false);

                    filterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Starts With").Clear();
                    filterLayer.Apply();
                    // With the Starts With value cleared, all six source rows return. The last one
                    // has only "Warner", so a row lacking FirstName also combines to a single
                    // name.
                    var expectedCombineTextFieldRowValues = new string[] {"John Doe", "Jane Doe", "John", "Paul Walker", "Dino James", "Warner"};
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("combine_text_fields", 7, expectedCombineTextFieldRowValues,
                        "Fail : combine_text_fields with FirstName and LastName column does not have expected value.",5, false);

                    // match_regex gives the Email value when it matches and an empty string
                    // otherwise. Rows four and five are expected to be empty.
                    var expectedEmailColumnValues = new string[] {"john@doe.com", "jane@doe.com", "john@doe.com", "", "", "david.warner@com"};
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("match_regex", 8, expectedEmailColumnValues,
                        "Fail : After match_regex with .com in Email column does not have expected value.",5, false);

                    // Grouping is added from the grid and then confirmed in the filter layer. The
                    // second argument to HasGrouping is true here and in the later negative check.
                    reportViewerPart.ReportViewer.GridView.AddGrouping("match_regex");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("match_regex", true),
                        "Fail: After Applying grouping on match_regex column, Grouping is not present on grid filter layer");

                    string[] groupHeaderValues = {"", "david.warner@com", "jane@doe.com", "john@doe.com"};

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, groupHeaderValues, TimeSpan.FromSeconds(2)),
                        "Fail: After Applying grouping on match_regex column,group header is not matching to expected group header of match_regex.");

                    // Removing the grouping must also remove it from the filter layer. The
                    // ascending sort on match_regex is still expected afterwards.
                    reportViewerPart.ReportViewer.GridView.RemoveGrouping("match_regex");

                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().HasGrouping("match_regex", true),
                        "Fail: After grouping removed from match_regex column, Grouping is still present on grid filter layer");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder("match_regex", SortingOrder.Ascending),
                        "Fail : After Applying Ascending sorting on match_regex column. Expected sorting order as ascending, but it is not sorted in ascending order.");

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("match_regex", 8, expectedEmailColumnValues.OrderBy(i => i).ToArray(), "Fail : After Applying mapping on Email column, sorted values are not matching.");

                    // No step since the sort check resets the row order, so this expected list
                    // follows the order the grid shows after sorting by match_regex, not the order
                    // used for combine_text_fields.
                    var expectedTruncatedStrings = new string[] {"","4852", "1222", "9876", "1234", "6123" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("truncate_text_inline_field", 9, expectedTruncatedStrings,
                        "Fail : After match_regex with .com in Email column does not have expected value.",5, false);
                }
                finally
                {
                    // Resets the header dialog, then fetches the part again and sets Grid mode, as
                    // in the filtering test's cleanup.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart = page.GetComponentByID<ReportViewerPart>("0705ee83-a040-4cdd-91ca-6e7aa9725656");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }


        /// <summary>
        /// Switches one report through Grid, Matrix, Blurb, Text and Cells views at runtime and
        /// checks a sample value in each. This shows every view can render the same custom data
        /// source.
        /// </summary>
        [Test]
        public void CustomDataSourceOnDifferentViewsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The part ID matches the one in the calculated column test, but it is looked up
                // on another page, "PageWithDifferentViews".
                HomePage page = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "PageWithDifferentViews");
                var reportViewerPart = page.GetComponentByID<ReportViewerPart>("0705ee83-a040-4cdd-91ca-6e7aa9725656");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail : Report is not Loaded on report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail :Report is not Loaded in default grid view on report viewer.");

                // Six rows are expected here with no runtime filter, polled for up to 5 seconds.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(5)),
                    $"Fail: On default Grid view load not getting expected row count. Expected 6 but getting '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}' ");


                // Every view change repeats one sequence: open the configuration menu, load the
                // view, wait for the page spinner, click the configuration icon again, then set
                // the page model's ReportViewMode. Setting the mode last keeps the view accessor
                // used next from reading the previous view.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                page.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),
                    "Fail: reportViewerPart as Matrix view is not loaded , after Changing mode at runtime. ");

                // Missing first or last names appear as an "Unspecified" member in the matrix
                // dimensions. Both level-0 lists end with it after the four real names.
                var expectedVerticalDimensionValues = new string[] {"Doe", "Walker", "James", "Warner", "Unspecified"};
                var expectedHorizontalDimensionValuesAtRoot = new string[] {"John", "Jane", "Paul", "Dino", "Unspecified"};

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(expectedHorizontalDimensionValuesAtRoot,0),
                    "Fail: Expected horizontal dimension name on level 0 is not matching on reportViewerPart. ");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(expectedVerticalDimensionValues,0),
                    "Fail: Expected vertical dimension name on level 0 is not matching on reportViewerPart. ");


                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                page.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(),
                    "Fail: reportViewerPart as RichText view is not loaded , after Changing mode at runtime. ");

                // RowHasValue takes a zero-based row index, so 2 is the third row, as the failure
                // message says. The double space in the expected text is part of the literal the
                // test compares.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.RowHasValue(2,"Age of John  is 23"),
                    "Fail: Value on third row of RichTextView is not matching with expected values. ");


                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                page.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(),
                    "Fail: reportViewerPart as TextView view is not loaded , after Changing mode at runtime. ");

                // Index 3 is the fourth row of the text view, whose template renders "Paul Walker"
                // with age 1.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.RowHasValue(3,"Age of Paul Walker is 1"),
                    "Fail: Value on fourth row of TextView is not matching with expected values. ");

                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                page.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(),
                    "Fail: reportViewerPart as LayoutBased view is not loaded , after Changing mode at runtime. ");


                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.GetTextOfRowCellByIndex("5",1)== "Warner",
                    $"Fail: Text at cell at rowIndex '1' of row with id '5' is not matching, expected 'Warner', but getting '{reportViewerPart.ReportViewer.CellView.GetTextOfRowCellByIndex("5",1)}'.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.GetTextOfRowCellByIndex("0",4)== "john@doe.com",
                    $"Fail: Text at cell at rowIndex '4' of row with id '0' is not matching, expected 'john@doe.com', but getting '{reportViewerPart.ReportViewer.CellView.GetTextOfRowCellByIndex("0",4)}'.");

            });
        }



        /// <summary>
        /// Checks a three-level selection bus on an Excel-backed page. Selecting a row in the
        /// parent filters the child, and the child's result in turn filters the grandchild through
        /// a calculated column.
        /// </summary>
        [Test]
        public void SelectionBusForCustomDataSource()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage page = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "SelectionBus");
                // The portal spinner is waited out before parts are looked up. Each part then
                // waits for its own spinner before its mode is set and its grid is checked.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var parentReportViewerPart = page.GetComponentByID<ReportViewerPart>("fb9f23f2-aca8-474a-a47e-4537115fd9d2");
                parentReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                parentReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(parentReportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report Viewer not loaded with Grid View on parent report viewer.");

                FrameworkUnitTestAssertion.Assert(parentReportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail: Report viewer is not loaded of the parent report viewer.");

                var childReportViewerPart = page.GetComponentByID<ReportViewerPart>("e730c84b-1c96-4fa8-99c7-81fa821b448f");
                childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                childReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report Viewer not loaded with Grid View on child report viewer.");

                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail: Report viewer is not loaded of the child report viewer.");

                var grandChildReportViewerPart = page.GetComponentByID<ReportViewerPart>("eb09978f-ec1e-445f-b34e-e97c228235d8");
                grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                grandChildReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report Viewer not loaded with Grid View on grand child report viewer.");

                FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail: Report viewer is not loaded of the child report viewer.");


                // The parent shows all five Excel rows with four columns. "Carol" appears twice,
                // so the rows are told apart by row ID, not by name.
                FrameworkUnitTestAssertion.Assert(parentReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)),
                    "Fail: Row data count count does not match on parent report viewer when report uses custom data source using excel file");
                parentReportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new []{"FirstName", "LastName","Age","IsMarried"},"Fail: Columns value does not match for the parent report viewer", 5);
                parentReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] {"Alice","Bob","Carol","Dave","Carol" },
                    "Fail: Values of 'First Name' column does not match of the parent report.", 10);
                // With nothing selected in the parent, the child shows the no-data message, and so
                // does the grandchild, since its input comes from the child. Both are polled for
                // up to 5 seconds.
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                    "Fail: 'No Data To Display' message is expected to be displayed on child report as no row is selected on the parent report");


                FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                    "Fail: 'No Data To Display' message is expected to be displayed on grand child report as no row is selected on the parent report viewer and no data is present on the child report viewer");

                // Checking report parent report viewer selection bus functionality for the first time.
                parentReportViewerPart.ReportViewer.GridView.SelectRowById("1");
                // Selecting parent row "1" sends "Bob" over the bus. The child must settle to
                // exactly one row, and then the grandchild must too.
                childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: Selection bus not working. Data row count does not match on the child report viewer after selecting a row on the master report viewer, Expected: '1' but Getting: '{childReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                childReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] {"Bob"},
                    "Fail: 'First Name' column values are not matching with expected values on child report viewer when child report viewer gets data from master report viewer via selection bus.", 10);

                // The grandchild is checked only after the child asserts, because its filter
                // depends on the child's row that is selected by default.
                grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: Selection bus not working when using calculated column to filter report. Data row count does not match on the grand child report viewer after when child report viewer row is default selected, Expected: '1' but Getting: '{grandChildReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                grandChildReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] {"Bob"},
                    "Fail: 'First Name' column values are not matching with expected values on grand child report viewer when grand child report viewer gets data from child report viewer via selection bus where calculated column is used filter report.", 10);

                // Checking report parent report viewer selection bus functionality for the second time.
                parentReportViewerPart.ReportViewer.GridView.SelectRowById("0");
                // A second selection, row "0", must replace the first. Both child and grandchild
                // now show only "Alice", proving the bus updates rather than adding to the earlier
                // result.
                childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: Selection bus not working. Data row count does not match on the child report viewer after selecting a row on the master report viewer, Expected: '1' but Getting: '{childReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                childReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] {"Alice"},
                    "Fail: 'First Name' column values are not matching with expected values on child report viewer when child report viewer gets data from master report viewer via selection bus for the second time.", 10);

                // The same waits and counts as for the first selection apply, so a stale "Bob" row
                // would fail either the count or the value check.
                grandChildReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(grandChildReportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: Selection bus not working when using calculated column to filter report. Data row count does not match on the grand child report viewer after when child report viewer row is default selected, Expected: '1' but Getting: '{grandChildReportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                grandChildReportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new[] {"Alice"},
                    "Fail: 'First Name' column values are not matching with expected values on grand child report viewer when grand child report viewer gets data from child report viewer via selection bus for the second time where calculated column is used filter report.", 10);




            });
        }
    }
}
