/*
 * Runs one browser test against a page that holds four report viewer parts, set up as unsorted,
 * ascending, descending and pre-grouped on the First Name column. Each part goes through the same
 * sequence: check its starting sort, grouping and First Name values in grid view, then apply a
 * "First Name Contains" runtime filter of Samuel from the grid filter layer. It then switches to
 * matrix view, replaces the filter with Adam through the runtime filter edit dialog, and reads the
 * first matrix cell. Finally it switches back to grid view to confirm that the filter chosen in
 * matrix view, the grouping and the sort order all carried over. The home page and the four parts
 * are created once and shared by every section, and each section leaves its part in
 * matrix-then-grid state with grouping and a filter applied. A finally block resets the header of
 * all four parts however the try block ends.
 */
using System;
using System.Linq;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using SeleniumExtras.PageObjects;

using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    /// <summary>
    /// Class for Testing Run time filters
    /// </summary>
    
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {

        /// <summary>
        /// Single test covering how runtime filters interact with sorting, grouping and switching
        /// between grid and matrix views; the four report sections run in sequence inside one
        /// browser session, so a failure in an early section stops the later ones from running.
        /// </summary>
        [Test]
        public void RunTimeFilterWithGroupingAndSorting()
        {
            // WebTestRunner.RunTest supplies the Selenium driver to the lambda, and every page
            // model below is built from that driver, so all steps share one browser session.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the page named "GroupingAndSortingRunTimeFilterPage" in the folder given
                // by RUNTIME_FILTER_FOLDER_ID; the page must contain the four components looked up
                // by ID below, or those lookups have nothing to return.
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "GroupingAndSortingRunTimeFilterPage");
                // Waits on the portal spinner with a ten-second span before any component lookup,
                // so the lookups run against a page that has finished its first load.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Each part is found by its component ID, and its ReportViewMode is set to Grid
                // before any GridView call; the same property is set again after every view switch
                // further down, so it always matches the view the test is about to query.
                ReportViewerPart reportWithNoSorting = homePage.GetComponentByID<ReportViewerPart>("00d3e010-7b44-477b-85b0-14c962bb472c");
                #region ReportViewer code
                reportWithNoSorting.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                #endregion
                // The part that starts sorted ascending on First Name; its expected values at load
                // are ascendingSortedNames.
                ReportViewerPart reportWithAscendingSort = homePage.GetComponentByID<ReportViewerPart>("6c99deb6-ce5e-4bb2-8709-b0f6c8d7362c");
                #region ReportViewer code

                reportWithAscendingSort.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                #endregion
                // The part that starts sorted descending on First Name; its expected values at
                // load are descendingSortedNames.
                ReportViewerPart reportWithDescendingSort = homePage.GetComponentByID<ReportViewerPart>("cb3cbe8b-ba2f-4c56-aca8-3d5585c6fcaa");
                #region ReportViewer code

                reportWithDescendingSort.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                #endregion
                // The part that already has grouping on First Name when the page loads; no
                // AddGrouping call is made for it later.
                ReportViewerPart reportWithGrouping = homePage.GetComponentByID<ReportViewerPart>("07959579-8821-4bc5-854f-784a338b3549");
                #region ReportViewer code

                reportWithGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                #endregion
                // One spinner wait after all four parts are set to grid mode, so the first
                // assertions read fully rendered grids rather than rows still loading.
                homePage.WaitUntilSpinnerGone();

                #region Testing Report with no sorting and No grouping

                // The try wraps every section so the finally block can reset the four report
                // headers even when an assertion throws partway through.
                try
                {
                    // Starting state of the unsorted part: the check passes SortingOrder.None for
                    // column index 0 and expects no grouping on First Name.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.None), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying grouping on it");
                    FrameworkUnitTestAssertion.Assert(!reportWithNoSorting.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is displayed on report,even when no grouping is applied. ");
                    // Names in the order the unsorted report shows them; the same five names,
                    // reordered, make up the ascending and descending lists later, and Adam
                    // appears twice, which is where the matrix count of 2 comes from.
                    string[] unsortedNames = new string[] { "Maria", "Samuel", "Adam", "Abigail", "Adam" };
                    // Compares the First Name column at index 0 against the expected array in
                    // order; the final argument is 10 here and in most calls, but 5 in the
                    // pre-grouped section.
                    reportWithNoSorting.ReportViewer.GridView.AssertColumnValues("First Name", 0, unsortedNames, "Fail:Values on 'First Name' column is not matching when no Sorting, Grouping and RunTimeFiler is applied",10);

                    // apply grouping on the report with no Sorting applied
                    #region ReportViewer code
                    reportWithNoSorting.ReportViewer.GridView.AddGrouping("First Name");
                    #endregion
                    // After AddGrouping, the grouping indicator must be on First Name.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on 'First Name' Column of report, after appying grouping on it");
                    // Grouping an unsorted column is expected to sort it ascending, so this check
                    // moves from None to Ascending; in the descending section further down,
                    // grouping is expected to keep Descending instead.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying grouping on it");

                    // Setting RunTimeFilter to 'First Name Contains'
                    #region ReportViewer code
                    GridViewFilterLayer gridFilterLayer = reportWithNoSorting.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The filter layer's property grid is searched by the data label "First Name
                    // Contains"; the same label is used in every section and in the runtime filter
                    // dialog, so renaming it on the page breaks every lookup.
                    ComboEditor firstNameContainsEditor = gridFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
                    // Picks Samuel from the drop-down; Samuel occurs once in the five names, so
                    // the filtered grid should hold exactly one row.
                    firstNameContainsEditor.ClickOnDropDownButton().SelectItem("Samuel");
                    // Apply submits the filter layer; the spinner wait that follows must come
                    // before reading the grid again.
                    gridFilterLayer.Apply();
                    #endregion
                    homePage.WaitUntilSpinnerGone();
                    // With the Samuel filter, the First Name column at index 0 must hold only
                    // "Samuel".
                    reportWithNoSorting.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Samuel" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Samuel'.",10);
                    // Grouping and ascending sort added earlier must survive the runtime filter
                    // being applied.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it");
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying runtime filter on it");

                    // Change Report view to Matrix View
                    #region ReportViewer code
                    reportWithNoSorting.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Switching views always follows the same steps: click the configuration icon,
                    // call LoadView, click the icon again, then set ReportViewMode so later calls
                    // go to the matching view object; every switch in this test repeats these four
                    // steps together.
                    reportWithNoSorting.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                    reportWithNoSorting.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithNoSorting.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    #endregion
                    // Waits for the matrix to finish loading before checking it.
                    homePage.WaitUntilSpinnerGone();
                    // Confirms the matrix view has loaded before the runtime filter bar and cells
                    // are read from it.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.MatrixView.IsViewLoaded(), "Fail: reportWithNoSorting as MatrixView is not loaded , after Changing mode at runtime. ");
                    #region Verify UI-Interactions

                    // In matrix view the runtime filter bar must be both loaded and displayed,
                    // since the next step edits the filter through its edit link.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.RuntimeFilter.IsLoaded(), "Runtime editable filters not loaded when there are runtime filters attached to the report");
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.RuntimeFilter.IsDisplayed(), "Runtime editable filters not Displayed when there are runtime filters attached to the report");

                    #region ReportViewer code
                    // The edit link opens a dialog titled "Runtime Editable Filters", which
                    // GetEditFiltersDialog looks up by that title.
                    reportWithNoSorting.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    #endregion
                    // The dialog holds its own property grid, so the editor is fetched again by
                    // the same data label instead of reusing the one from the grid filter layer.
                    PropertyGridDialog runTimeFilterLayer = reportWithNoSorting.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    firstNameContainsEditor = runTimeFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");

                    #region ReportViewer code
                    // The editor is cleared before Adam is chosen, so Samuel, set in grid view, is
                    // replaced rather than kept alongside it.
                    firstNameContainsEditor.Clear().ClickOnDropDownButton().SelectItem("Adam");
                    // SubmitValueOnPropertyGrid sends the new filter value; the spinner wait below
                    // is needed before the matrix cell is read.
                    runTimeFilterLayer.SubmitValueOnPropertyGrid();
                    #endregion
                    runTimeFilterLayer.PropertyGrid.IsPropertyGridClosed();

                    homePage.WaitUntilSpinnerGone();
                    // Cell (0, 0) must read "2": the filter now keeps only Adam, and Adam appears
                    // twice in the five names, so the count in the first cell is 2. GetCellValue
                    // is called a second time to build the failure message.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.MatrixView.GetCellValue(0, 0) == "2", "Fail: Expected All Dimension for 'Adam' as '2', but getting '" + reportWithNoSorting.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    #endregion
                    // Change Report view to Grid View
                    #region ReportViewer code
                    reportWithNoSorting.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Same four-step switch as before, this time back to grid, with ReportViewMode
                    // reset so GridView calls target the grid again.
                    reportWithNoSorting.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                    reportWithNoSorting.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithNoSorting.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    #endregion
                    // The grid must be loaded before its columns are compared.
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.IsViewLoaded(), "Fail: reportWithNoSorting as GridView is not loaded , after Changing mode at runtime. ");
                    // Assert that in Grid View the run time filter applied from Matrix are as expected
                    #region ReportViewer code

                    reportWithNoSorting.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    #endregion
                    // The Adam filter chosen in matrix view must still apply in grid view, giving
                    // two Adam rows, and the grouping and ascending sort set before the switch
                    // must still hold.
                    reportWithNoSorting.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Adam", "Adam" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Adam' from other view .",10);
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it from other view");
                    FrameworkUnitTestAssertion.Assert(reportWithNoSorting.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying runtime filter on it from other view");

                    #endregion
                    #region Testing Report with ascending order sorting

                    // Starting state of the ascending part: no grouping, First Name already
                    // ascending at load.
                    FrameworkUnitTestAssertion.Assert(!reportWithAscendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is displayed on report,even when no grouping is applied. ");
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order at report load");
                    // Ascending order of the same five names: Abigail, Adam, Adam, Maria, Samuel.
                    // The pre-grouped section reuses this array because grouping sorts its column
                    // ascending.
                    string[] ascendingSortedNames = new string[] { "Abigail", "Adam", "Adam", "Maria", "Samuel" };
                    // Checks the ascending part's First Name values at load in that order.
                    reportWithAscendingSort.ReportViewer.GridView.AssertColumnValues("First Name", 0, ascendingSortedNames, "Fail:Values on 'First Name' column is not matching when Ascending Sorting and No Grouping and No RunTimeFiler is applied",10);

                    // apply grouping on the report
                    #region ReportViewer code
                    reportWithAscendingSort.ReportViewer.GridView.AddGrouping("First Name");
                    #endregion
                    // Grouping is added on a column already sorted ascending; the sort order is
                    // checked again after the filter is applied.
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on 'First Name' Column of report, after appying grouping on it");

                    // Setting RunTimeFilter to 'First Name Contains'
                    #region ReportViewer code
                    gridFilterLayer = reportWithAscendingSort.ReportViewer.ReportHeader.ClickOnGridFilter();
                    firstNameContainsEditor = gridFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
                    firstNameContainsEditor.ClickOnDropDownButton().SelectItem("Samuel");
                    gridFilterLayer.Apply();
                    #endregion

                    // Waits for the filtered grid to render before comparing values.
                    homePage.WaitUntilSpinnerGone();
                    // One Samuel row expected, with grouping and ascending order kept.
                    reportWithAscendingSort.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Samuel" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Samuel'.",10);
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it");
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying runtime filter on it");

                    // Change Report view to Matrix View
                    #region ReportViewer code
                    reportWithAscendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Switches the ascending part to matrix view with the same configuration-icon
                    // steps.
                    reportWithAscendingSort.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                    reportWithAscendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithAscendingSort.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    #endregion
                    // The matrix must load before the runtime filter bar is checked.
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.MatrixView.IsViewLoaded(), "Fail: reportWithAscendingSort as MatrixView is not loaded , after Changing mode at runtime. ");
                    #region Verify UI-Interactions

                    // Runtime filter bar checks, as in the first section.
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.RuntimeFilter.IsLoaded(), "Runtime editable filters not loaded when there are runtime filters attached to the report");
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.RuntimeFilter.IsDisplayed(), "Runtime editable filters not Displayed when there are runtime filters attached to the report");
                    // Only this section also asserts that the edit link is visible before clicking
                    // it.
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.RuntimeFilter.IsEditLinkDisplayed(), "Fail: Edit link is not displayed on run time filter dialog.");
                    #region ReportViewer code

                    reportWithAscendingSort.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    #endregion
                    // Fetches the "Runtime Editable Filters" dialog and its First Name editor
                    // again for this part.
                    runTimeFilterLayer = reportWithAscendingSort.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    firstNameContainsEditor = runTimeFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
                    #region ReportViewer code

                    // Replaces Samuel with Adam and submits; as before, the matrix cell is read
                    // only after the spinner wait.
                    firstNameContainsEditor.Clear().ClickOnDropDownButton().SelectItem("Adam");
                    runTimeFilterLayer.SubmitValueOnPropertyGrid();
                    #endregion
                    runTimeFilterLayer.PropertyGrid.IsPropertyGridClosed();
                    homePage.WaitUntilSpinnerGone();
                    // Adam appears twice in the five names, so the first matrix cell must again
                    // read "2".
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.MatrixView.GetCellValue(0, 0) == "2", "Fail: Expected All Dimension for 'Adam' as '2', but getting '" + reportWithAscendingSort.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    #endregion
                    // Change Report view to Grid View
                    #region ReportViewer code

                    reportWithAscendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Back to grid view with the same steps.
                    reportWithAscendingSort.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                    reportWithAscendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithAscendingSort.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    #endregion
                    // The grid must be loaded before its columns are read.
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.GridView.IsViewLoaded(), "Fail: reportWithAscendingSort as GridView is not loaded , after Changing mode at runtime. ");
                    // Assert that in Grid View the run time filter applied from Matrix are as expected
                    reportWithAscendingSort.WaitUntilSpinnerGone();
                    // The Adam filter set in matrix view must carry into the grid: two Adam rows,
                    // grouping still on First Name, order still ascending.
                    reportWithAscendingSort.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Adam", "Adam" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Adam' from other view .",10);
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it from other view");
                    FrameworkUnitTestAssertion.Assert(reportWithAscendingSort.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying runtime filter on it from other view");

                    #endregion
                    #region Testing Report with descending order sorting

                    // Starting state of the descending part: no grouping, First Name descending at
                    // load.
                    FrameworkUnitTestAssertion.Assert(!reportWithDescendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is displayed on report,even when no grouping is applied. ");
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Descending), "Fail: 'First Name' Column of report is not sorted in descending order at report load");
                    // Descending order of the same five names, the reverse of
                    // ascendingSortedNames.
                    string[] descendingSortedNames = new string[] { "Samuel", "Maria", "Adam", "Adam", "Abigail" };
                    // Checks the descending part's First Name values at load in that order.
                    reportWithDescendingSort.ReportViewer.GridView.AssertColumnValues("First Name", 0, descendingSortedNames, "Fail:Values on 'First Name' column is not matching when descending Sorting and No Grouping and No RunTimeFiler is applied", 10);

                    // apply grouping on the report
                    #region ReportViewer code

                    reportWithDescendingSort.ReportViewer.GridView.AddGrouping("First Name");
                    #endregion
                    // Grouping is added to a column already sorted descending; the checks after
                    // the filter and after the view switches expect Descending, not the Ascending
                    // seen when grouping the unsorted report.
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on 'First Name' Column of report, after appying grouping on it");

                    // Setting RunTimeFilter to 'First Name Contains'
                    #region ReportViewer code
                    gridFilterLayer = reportWithDescendingSort.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Same Samuel filter steps, applied to the descending part.
                    firstNameContainsEditor = gridFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
                    firstNameContainsEditor.ClickOnDropDownButton().SelectItem("Samuel");
                    gridFilterLayer.Apply();
                    #endregion
                    // Waits for the filter to apply before the grid is read.
                    homePage.WaitUntilSpinnerGone();
                    // One Samuel row expected after the filter.
                    reportWithDescendingSort.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Samuel" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Samuel'.",10);
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it");
                    // Descending order must survive both grouping and the runtime filter.
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Descending), "Fail: 'First Name' Column of report is not sorted in Descending order, after appying runtime filter on it");

                    // Change Report view to Matrix View
                    #region ReportViewer code
                    reportWithDescendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Switches the descending part to matrix view.
                    reportWithDescendingSort.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                    reportWithDescendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithDescendingSort.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    #endregion
                    // The matrix must load before the runtime filter bar is used.
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.MatrixView.IsViewLoaded(), "Fail: reportWithDescendingSort as MatrixView is not loaded , after Changing mode at runtime. ");
                    #region Verify UI-Interactions

                    // Runtime filter bar checks, as in the earlier sections.
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.RuntimeFilter.IsLoaded(), "Runtime editable filters not loaded when there are runtime filters attached to the report");
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.RuntimeFilter.IsDisplayed(), "Runtime editable filters not Displayed when there are runtime filters attached to the report");
                    #region ReportViewer code

                    // Opens the edit dialog from the runtime filter bar.
                    reportWithDescendingSort.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    #endregion
                    // Fetches the dialog and its First Name editor again for this part.
                    runTimeFilterLayer = reportWithDescendingSort.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    firstNameContainsEditor = runTimeFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
                    #region ReportViewer code
                    // Clears the editor, opens the drop-down and picks Adam as three separate
                    // calls on the editor, the same steps the other sections make as one chain.
                    firstNameContainsEditor.Clear();
                    firstNameContainsEditor.ClickOnDropDownButton();
                    firstNameContainsEditor.SelectItem("Adam");
                    // Submits Adam as the new filter value.
                    runTimeFilterLayer.SubmitValueOnPropertyGrid();
                    #endregion
                    runTimeFilterLayer.PropertyGrid.IsPropertyGridClosed();

                    // Waits for the matrix to reload before reading the cell.
                    homePage.WaitUntilSpinnerGone();
                    // Two Adam rows in the data give "2" in the first matrix cell.
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.MatrixView.GetCellValue(0, 0) == "2", "Fail: Expected All Dimension for 'Adam' as '2', but getting '" + reportWithDescendingSort.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    #endregion
                    // Change Report view to Grid View
                    #region ReportViewer code

                    reportWithDescendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Back to grid view with the same steps.
                    reportWithDescendingSort.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                    reportWithDescendingSort.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithDescendingSort.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    #endregion
                    // Waits on the report part itself, then confirms the grid has loaded before
                    // reading it.
                    reportWithDescendingSort.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.GridView.IsViewLoaded(), "Fail: reportWithDescendingSort as GridView is not loaded , after Changing mode at runtime. ");
                    // Assert that in Grid View the run time filter applied from Matrix are as expected
                    reportWithDescendingSort.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Adam", "Adam" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Adam' from other view .",10);
                    // After returning to grid, the Adam filter and grouping must remain, and the
                    // sort order must still be Descending.
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it from other view");
                    FrameworkUnitTestAssertion.Assert(reportWithDescendingSort.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Descending), "Fail: 'First Name' Column of report is not sorted in Descending order, after appying runtime filter on it from other view");

                    #endregion
                    #region Testing Report with apply grouping on column name order

                    // The pre-grouped part must show grouping on First Name and ascending order at
                    // load, with no AddGrouping call in this test.
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on report,even when grouping is applied to 'First Name' column of report. ");
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order at report load");
                    // Its values must match ascendingSortedNames; this call passes 5 as the last
                    // argument where the others pass 10.
                    reportWithGrouping.ReportViewer.GridView.AssertColumnValues("First Name", 0, ascendingSortedNames, "Fail:Values on 'First Name' column is not matching when Grouping and No RunTimeFiler is applied", 5);

                    // Setting RunTimeFilter to 'First Name Contains'
                    #region ReportViewer code
                    gridFilterLayer = reportWithGrouping.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Same Samuel filter steps, applied to the pre-grouped part.
                    firstNameContainsEditor = gridFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
                    firstNameContainsEditor.ClickOnDropDownButton().SelectItem("Samuel");
                    gridFilterLayer.Apply();
                    #endregion
                    // Waits for the filter to apply before the grid is read.
                    homePage.WaitUntilSpinnerGone();
                    // One Samuel row expected, with grouping and ascending order kept.
                    reportWithGrouping.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Samuel" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Samuel'.",10);
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it");
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying runtime filter on it");

                    // Change Report view to Matrix View
                    #region ReportViewer code
                    reportWithGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Switches the pre-grouped part to matrix view.
                    reportWithGrouping.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                    reportWithGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithGrouping.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    #endregion

                    // The matrix must load before the runtime filter bar is used.
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.MatrixView.IsViewLoaded(), "Fail: reportWithGrouping as MatrixView is not loaded , after Changing mode at runtime. ");
                    #region Verify UI-Interactions

                    // Runtime filter bar checks, as in the earlier sections.
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.RuntimeFilter.IsLoaded(), "Runtime editable filters not loaded when there are runtime filters attached to the report");
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.RuntimeFilter.IsDisplayed(), "Runtime editable filters not Displayed when there are runtime filters attached to the report");
                    #region ReportViewer code
                    // Opens the edit dialog from the runtime filter bar.
                    reportWithGrouping.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    #endregion
                    // Fetches the dialog and its First Name editor again for this part.
                    runTimeFilterLayer = reportWithGrouping.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    firstNameContainsEditor = runTimeFilterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
                    #region ReportViewer code

                    // Replaces Samuel with Adam and submits.
                    firstNameContainsEditor.Clear().ClickOnDropDownButton().SelectItem("Adam");
                    runTimeFilterLayer.SubmitValueOnPropertyGrid();
                    #endregion
                    runTimeFilterLayer.PropertyGrid.IsPropertyGridClosed();
                    // Waits for the matrix to reload before reading the cell.
                    homePage.WaitUntilSpinnerGone();
                    // As in every section, the Adam filter yields "2" in cell (0, 0).
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.MatrixView.GetCellValue(0, 0) == "2", "Fail: Expected All Dimension for 'Adam' as '2', but getting '" + reportWithGrouping.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                    #endregion
                    // Change Report view to Grid View
                    #region ReportViewer code
                    reportWithGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Back to grid view with the same steps.
                    reportWithGrouping.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                    reportWithGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    reportWithGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    #endregion
                    // The grid must be loaded before its columns are read.
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.GridView.IsViewLoaded(), "Fail: reportWithGrouping as GridView is not loaded , after Changing mode at runtime. ");
                    // Assert that in Grid View the run time filter applied from Matrix are as expected
                    reportWithGrouping.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Adam", "Adam" }, "Fail :First Name Column values are not matching when runtime filter is set to :'Adam' from other view .",10);
                    // The filter set in matrix view, the preset grouping and the ascending order
                    // must all hold in grid view.
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.GridView.HasGroupingByColumn("First Name"), "Fail: Grouping icon is not displayed on'First Name' Column of report, after appying runtime filter on it from other view");
                    FrameworkUnitTestAssertion.Assert(reportWithGrouping.ReportViewer.GridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail: 'First Name' Column of report is not sorted in Ascending order, after appying runtime filter on it from other view");
                    #endregion
                }
                finally
                {
                    // Calls CheckReportHeaderDialogAndReset on all four parts, in order, whether
                    // the try block finished or threw; if one of these calls itself throws, the
                    // ones after it in the finally block do not run.
                    reportWithNoSorting.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportWithAscendingSort.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportWithDescendingSort.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportWithGrouping.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
