using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    /// <summary>
    /// This test used to verify if run time filters implemented correctly in the Report Viewer part
    /// </summary>
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {
        /// <summary>
        /// The report list page lists the reports. InRangeRuntimeFilter runs its report from a row
        /// action on this page instead of from a page that already holds a report viewer.
        /// </summary>
        private const string LIST_PAGE = "List";

        /// <summary>
        /// Test to verify run time filter has in range restriction or not, when the report is run from the list page
        /// </summary>
        [Test]
        public void InRangeRuntimeFilter()
        {
            // The finally block resets the runtime filters inside the same browser session. It
            // runs before the session ends, so a failing assertion still leaves the shared report
            // with its default filter values for later tests.
            WebTestRunner.RunTest((driver) =>
            {
                // Step 1 : Open the home page and click on the Report Viewer Test Page
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, LIST_PAGE);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The component ID picks one report viewer on the list page. It must match the
                // part placed on that page.
                ReportViewerPart parentControl = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode must be set before the row action can be found, because
                // ExecuteActionForRow works on GridView.
                parentControl.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                homePage.WaitUntilSpinnerGone();

                string reportName = "In Range Filter Report";
                // The run dialog is found by a title equal to reportName. Renaming the report in
                // the portal breaks both this row lookup and the dialog lookup that follows.
                parentControl.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                homePage.WaitForPortalSpinner();

                // The dialog is looked up by the same title that was used for the row action.
                RunReportDialog runReportDialog = new RunReportDialog(homePage, dialogTitle: reportName);

                // Step 2 : Verify max and min row values for numeric column(Price) when report is loaded with default filter values
                homePage.WaitUntilSpinnerGone();
                // The dialog holds its own report viewer, so it needs grid mode set as well. The
                // parent part's mode does not carry over.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // These two checks run before the try block. If either fails, the finally block
                // never runs, which is correct here because no filter has been changed yet.
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                try
                {
                    // The report's default filter is From 6000 To 9000, so no Price may exceed
                    // 9000 and none may fall below 6000.
                    runReportDialog.ReportViewerPart.GridView.AssertMaxNumericValueInColumn(9000, "Price", 1, $"Fail : Report : Default filter is set to From : 6000 To :9000 values, Maximum value is exceeding the given range", 2, true);
                    runReportDialog.ReportViewerPart.GridView.AssertMinNumericValueInColumn(6000, "Price", 1, $"Fail : Report : Default filter is set to From : 6000 To :9000 values, Minimum value is exceeding the given range", 2, true);

                    // Step 3 : Update the run time filter with new from and to values
                    GridViewFilterLayer gridViewFilterLayer = runReportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    // The editors are found by their visible labels "From" and "To". Renaming a
                    // filter label in the report definition breaks these lookups.
                    var fromDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("From");
                    // Clearing first means the new number is not combined with the default value
                    // already in the editor.
                    fromDigitEditor.Clear();
                    fromDigitEditor.Text = "7000";

                    var toDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("To");
                    toDigitEditor.Clear();
                    toDigitEditor.Text = "8000";

                    // Apply reloads the report. The following steps wait for the spinner before
                    // reading rows.
                    gridViewFilterLayer.Apply();

                    // Step 4 : Verify report contains max and min row values for numeric column(Price) after applying run time filter
                    homePage.WaitUntilSpinnerGone();

                    // Note : I need to create a new run report dialog here because kendo has some issue after applying filter
                    // So I need to create a new run report dialog 
                    runReportDialog = new RunReportDialog(homePage, dialogTitle: reportName);
                    // This is a fresh dialog object, so grid mode is set again before its GridView
                    // is read.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // After narrowing the filter to 7000–8000, the largest Price must be at most
                    // 8000 and the smallest at least 7000.
                    runReportDialog.ReportViewerPart.GridView.AssertMaxNumericValueInColumn(8000, "Price", 1, $"Fail : Report : Default filter is set to From : 7000 To :8000 values, Maximum value is exceeding the given range", 2, true);
                    runReportDialog.ReportViewerPart.GridView.AssertMinNumericValueInColumn(7000, "Price", 1, $"Fail : Report : Default filter is set to From : 7000 To :8000 values, Minimum value is exceeding the given range", 2, true);
                }
                finally
                {
                    // Clean up : Reset the filter at end of the test
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    //Default Grid Mode
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Test to verify run time filter has in range restriction or not
        /// </summary>
        [Test]
        public void InRangeFilterOnPage()
        {
            // The same folder holds several pages. The page name picks the one with a report
            // viewer placed directly on it.
            string pageName = "InRangeFilterTest";
            WebTestRunner.RunTest((driver) =>
            {
                // Step 1 : Open the 'Runtime Filter' folder and the InRangeFilterTest page
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                //wait For home page  loading spinner to be gone 
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The report viewer is reached by its component ID on the page. This ID differs
                // from the one used on the list page.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("560f397e-abed-4495-a52e-17961a599c96");

                // Step 2 : Verify max and min column row values for numeric column(Price) when report is loaded with default values
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The try block starts once the viewer is in grid mode. Everything after this
                // point may change filters, so the finally block resets them.
                try
                {
                    // The page's default filter is 6000–9000, the same range as the report run
                    // from the list page.
                    reportViewerPart.ReportViewer.GridView.AssertMaxNumericValueInColumn(9000, "Price", 1, $"Fail : Report : Default filter is set to From : 6000 To :9000 values, Maximum value is exceeding the given range", 10, true);
                    reportViewerPart.ReportViewer.GridView.AssertMinNumericValueInColumn(6000, "Price", 1, $"Fail : Report : Default filter is set to From : 6000 To :9000 values, Minimum value is exceeding the given range", 10, true);

                    // Step 3 : Update the run time filter with new from and to values
                    var gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var fromDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("From");
                    fromDigitEditor.Clear();
                    fromDigitEditor.Text = "7000";

                    var toDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("To");
                    toDigitEditor.Clear();
                    toDigitEditor.Text = "8000";

                    gridViewFilterLayer.Apply();


                    // Waiting here keeps the assertions below from reading rows that were loaded
                    // before the filter was applied.
                    homePage.WaitUntilSpinnerGone();
                    // Step 4 : Verify report contains max and min row values for numeric column(Price) after applying run time filter
                    reportViewerPart.ReportViewer.GridView.AssertMaxNumericValueInColumn(8000, "Price", 1, $"Fail : Report : Default filter is set to From : 7000 To :8000 values, Maximum value is exceeding the given range", 10, true);
                    // With a 7000–8000 filter, every Price must lie between 7000 and 8000
                    // inclusive.
                    reportViewerPart.ReportViewer.GridView.AssertMinNumericValueInColumn(7000, "Price", 1, $"Fail : Report : Default filter is set to From : 7000 To :8000 values, Minimum value is exceeding the given range", 10, true);
                }
                finally
                {
                    // Clean up : Reset the filter at end of the test
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Test to verify run time filter has greater than and less than equal to filter
        /// </summary>
        [Test]
        public void NumericGreaterThanAndLessThanEqualToFilter()
        {
            // LessThanAndGreaterThanEqualToFilter uses the same page name. It reaches a different
            // report viewer on that page through another component ID.
            string pageName = "NumericFieldFilterPage";
            WebTestRunner.RunTest((driver) =>
            {
                // Step 1 : Open the 'Runtime Filter' folder and the NumericFieldFilterPage
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                //wait For home page  loading spinner to be gone 
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // This component carries the "Age Greater Than" and "Age Less Than Or Equal To"
                // filters.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("91255a67-c149-4fed-8c51-6e21817a5bed");

                // Step 2 : Verify row values for numeric column(Age) when report is loaded with default values
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                try
                {
                    // The default filter shows these five ages. The same array is reused in step
                    // 8, which selects every row.
                    string[] filteredrows = { "25", "22", "30", "30", "27" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with default values", 10, false);

                    // Step 3 : Update the run time filter with greater than and less than equal to values

                    var gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // "Greater Than" is strict and "Less Than Or Equal To" includes its bound.
                    // Steps 4 and 5 depend on this difference.
                    var greaterThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than");
                    greaterThanDigitEditor.Clear();
                    greaterThanDigitEditor.Text = "22";

                    var lessThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than Or Equal To");
                    lessThanEqualToDigitEditor.Clear();
                    lessThanEqualToDigitEditor.Text = "27";

                    // Apply is followed by a spinner wait, so the grid is read only after the
                    // reload.
                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    // Step 4 : Verify report contains filter values ( "25" , "27")
                    string[] filteredrows1 = { "25", "27" };
                    // With Age > 22 and Age <= 27, the ages 25, 22, 30, 30, 27 give 25 and 27. The
                    // value 22 drops out because the lower bound is strict, and 27 stays because
                    // the upper bound includes it.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows1, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with Greater than : 22  and Less than equal to :27 ", 10, false);

                    // Step 5 : Update the run time filter with greater than and less than equal to values and will check result
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    greaterThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than");
                    greaterThanDigitEditor.Clear();
                    greaterThanDigitEditor.Text = "25";

                    lessThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than Or Equal To");
                    lessThanEqualToDigitEditor.Clear();
                    lessThanEqualToDigitEditor.Text = "31";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    // Report contains filter values ( "30","30" , "27")
                    string[] filteredrows2 = { "30", "30", "27" };
                    // With Age > 25 and Age <= 31, the ages give 30, 30, 27. The value 25 drops
                    // out because the lower bound is strict.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows2, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with Greater than : 25  and Less than equal to :31 ", 10, false);


                    // Step 6 : Update the run time filter with greater than and less than equal to values , such that it returns no values and will check result

                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    greaterThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than");
                    greaterThanDigitEditor.Clear();
                    // Age > 0 and Age <= 10 selects none of the ages, which all lie between 22 and
                    // 30. The grid must then show its empty message.
                    greaterThanDigitEditor.Text = "0";

                    lessThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than Or Equal To");
                    lessThanEqualToDigitEditor.Clear();
                    lessThanEqualToDigitEditor.Text = "10";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();
                    // HasNoDataWithWait allows time for the "No Data to Display" message to appear
                    // after the reload.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail :RVSP: 'No Data to Display' message has to be shown after runtime filter is applied with Greater than : 0  and Less than equal to :10 ", 10);

                    // Step 7 : Update the run time filter with greater than and less than equal to values , such that it returns no values and will check result
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    greaterThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than");
                    greaterThanDigitEditor.Clear();
                    // Age > 50 and Age <= 100 lies wholly above the largest age, 30, so the result
                    // is empty again.
                    greaterThanDigitEditor.Text = "50";

                    lessThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than Or Equal To");
                    lessThanEqualToDigitEditor.Clear();
                    lessThanEqualToDigitEditor.Text = "100";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail :RVSP: 'No Data to Display' message has to be shown after runtime filter is applied with Greater than : 50  and Less than equal to :100 ", 10);

                    // Step 8 : Update the run time filter with values greater than 0  and less than equal to 50 and will check result , Result should contain all the rows

                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    greaterThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than");
                    greaterThanDigitEditor.Clear();
                    // Age > 0 and Age <= 50 covers every age from 22 to 30. All five default rows
                    // must come back.
                    greaterThanDigitEditor.Text = "0";

                    lessThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than Or Equal To");
                    lessThanEqualToDigitEditor.Clear();
                    lessThanEqualToDigitEditor.Text = "50";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    // All available age values are as follows ("25", "22", "27","30","30");
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is reset with default values", 10, false);

                }
                finally
                {
                    // Clean up : Reset the filter at end of the test
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }


        /// <summary>
        /// Test to verify less than and greater than equal to filter is implemented correctly
        /// </summary>
        [Test]
        public void LessThanAndGreaterThanEqualToFilter()
        {
            // This uses the same page as NumericGreaterThanAndLessThanEqualToFilter, but a
            // different report viewer with opposite bound types.
            string pageName = "NumericFieldFilterPage";
            WebTestRunner.RunTest((driver) =>
            {
                // Step 1 : Open the 'Runtime Filter' folder and verify that NumericFieldFilterPage is loaded
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                //wait For home page  loading spinner to be gone 
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // This component carries the "Age Less Than" and "Age Greater Than Or Equal To"
                // filters.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("50d04062-7f32-412a-ad2e-601a50f288e9");

                // Step 2 : Verify row values for numeric column(Age) when report is loaded with default values
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                try
                {
                    // The default filter shows only these three ages. The same array is reused in
                    // step 8.
                    string[] filteredrows = { "25", "22", "27" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with default values", 10, false);

                    // Step 3 : Update the run time filter with less than and greater than equal to values

                    var gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var lessThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than");
                    lessThanDigitEditor.Clear();
                    // "Less Than" is strict and "Greater Than Or Equal To" includes its bound.
                    // With < 27 and >= 20, the age 27 is excluded.
                    lessThanDigitEditor.Text = "27";

                    var greaterThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than Or Equal To");
                    greaterThanEqualToDigitEditor.Clear();
                    greaterThanEqualToDigitEditor.Text = "20";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    // Step 4 : Verify report contains filter values ( "25" , "22")
                    string[] filteredrows1 = { "25", "22" };
                    // Age < 27 and Age >= 20 leaves 25 and 22.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows1, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with Less than : 27  and Greater than equal to :20 ", 10, false);

                    // Step 5 : Update the run time filter with less than and greater equal to values and will check result
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    lessThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than");
                    lessThanDigitEditor.Clear();
                    // Age < 30 and Age >= 20 leaves 25, 22 and 27. The rows aged 30 are excluded
                    // by the strict upper bound.
                    lessThanDigitEditor.Text = "30";

                    greaterThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than Or Equal To");
                    greaterThanEqualToDigitEditor.Clear();
                    greaterThanEqualToDigitEditor.Text = "20";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    // Report contains filter values ( "25","22" , "27")
                    string[] filteredrows2 = { "25", "22", "27" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows2, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with Less than : 30  and Less than equal to :20 ", 10, false);


                    // Step 6 : Update the run time filter with less than and greater equal to values , such that it returns no values and will check result

                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    lessThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than");
                    lessThanDigitEditor.Clear();
                    // Age < 0 and Age >= 25 can never both hold, so the grid must show no rows.
                    lessThanDigitEditor.Text = "0";

                    greaterThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than Or Equal To");
                    greaterThanEqualToDigitEditor.Clear();
                    greaterThanEqualToDigitEditor.Text = "25";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail :RVSP: 'No Data to Display' message has to be shown after runtime filter is applied with Less than : 0  and Greater than equal to :25 ", 10);

                    // Step 7 : Update the run time filter with less than and greater equal to values , such that it returns no values and will check result
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    lessThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than");
                    lessThanDigitEditor.Clear();
                    // Age < 25 and Age >= 30 can never both hold either, so the result is empty.
                    lessThanDigitEditor.Text = "25";

                    greaterThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than Or Equal To");
                    greaterThanEqualToDigitEditor.Clear();
                    greaterThanEqualToDigitEditor.Text = "30";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();
                    // An empty result here shows that both bounds are applied together, not just
                    // one of them.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail :RVSP: 'No Data to Display' message has to be shown after runtime filter is applied with Less than : 25 and Greater than equal to :30 ", 10);

                    // Step 8 : Update the run time filter with lessthan 30  and greaterthequal 22 and will check result , Result should contain all the rows

                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    lessThanDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Less Than");
                    lessThanDigitEditor.Clear();
                    // Age < 30 and Age >= 22 keeps 22, 25 and 27, which is the same set as the
                    // defaults. The rows aged 30 stay out.
                    lessThanDigitEditor.Text = "30";

                    greaterThanEqualToDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Greater Than Or Equal To");
                    greaterThanEqualToDigitEditor.Clear();
                    greaterThanEqualToDigitEditor.Text = "22";

                    gridViewFilterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    // All available age values are as follows ("25", "22", "27");
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is reset with default values", 10, false);
                }
                finally
                {
                    // Clean up : Reset the filter at end of the test
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// This test is used to verify that equals to run time filter is implemented correctly or not
        /// </summary>
        [Test]
        public void EqualsToFilter()
        {
            // DoesNotEqualToFilter uses the same page. Each test reaches its own report viewer
            // through its component ID.
            string pageName = "EqualsToAndDoesNotEqualToFilterPage";
            WebTestRunner.RunTest((driver) =>
            {
                // Step 1 : Open the 'Runtime Filter' folder and verify that EqualsTo is loaded
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                //wait For home page  loading spinner to be gone 
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // This component carries the "Age Equals" filter.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("89d10236-b107-4963-bf88-596b5a0b7243");

                // Step 2 : Verify row values for numeric column(Age) when report is loaded with default values
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                try
                {
                    // With the default filter, the report shows the two rows aged 30.
                    string[] filteredrows = { "30", "30" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with default values", 5, false);

                    // Step 3 : Update the run time filter with equals to values and verify the results
                    var gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var equalDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Equals");
                    equalDigitEditor.Clear();
                    equalDigitEditor.Text = "27";
                    // No spinner wait follows Apply in this test. The assertion below relies on
                    // its own wait to see the reloaded rows.
                    gridViewFilterLayer.Apply();
                    // Age equal to 27 leaves a single row.
                    string[] filteredrows1 = { "27" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows1, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with Equals To : 27", 5, false);

                    // Step 4 : Update the run time filter again with equals to values(30) and will verify the result
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    equalDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Equals");
                    equalDigitEditor.Clear();
                    // Setting the filter to 30 gives the same rows as the defaults, so the default
                    // array is reused below.
                    equalDigitEditor.Text = "30";
                    gridViewFilterLayer.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is reset with default values", 5, false);

                    // Step 5 : Verify runtime filter applied report contains only two rows

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer which shows report with default filter values. Expected: '2' and Actual: '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");


                    // Step 6 : Verify that while clicking the on grid filter, report viewer displays the load dialog with run time filters
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The result of ClickOnGridFilter is not kept. The check uses the layer object
                    // taken in step 4 to confirm that the layer opened again.
                    FrameworkUnitTestAssertion.Assert(gridViewFilterLayer.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    // Step 7 : Verify that after clicking on the Clear on the Run time filter , report contians No Data
                    gridViewFilterLayer.ClearRunTimeFilters();
                    // The spinner wait is on the viewer part itself, not on the home page.
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No Data to Display' message is not shown after clicking on the 'Clear' on the runtime filter");

                    // Step 8 : Verify run time filter is cleared
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(gridViewFilterLayer.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");
                    var filterTest = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Equals");
                    // After Clear, the editor must read "0". That value is what makes the report
                    // empty in step 7.
                    FrameworkUnitTestAssertion.Assert(filterTest.MatchTextWithWait("0", 10), $"Fail: Text on the 'Age Equals' filter does not get match after clicking on the Clear. Expected '0' but getting '{filterTest.Text}'");

                    // Step 9 : After cicking on reset we should see two values again
                    gridViewFilterLayer.ResetRunTimeFilters();
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer after clicking on the Reset runtime filter. Expected: '2' and Actual: '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");
                }

                finally
                {
                    // Clean up : Reset the filter at end of the test
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// This test is used to verify that does not equals to run time filter is implemented correctly or not
        /// </summary>
        [Test]
        public void DoesNotEqualToFilter()
        {
            // EqualsToFilter uses the same page, but a different report viewer.
            string pageName = "EqualsToAndDoesNotEqualToFilterPage";
            WebTestRunner.RunTest((driver) =>
            {
                // Step 1 : Open the 'Runtime Filter' folder and verify that DoesNotEqualsTo is loaded
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                //wait For home page  loading spinner to be gone 
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // This component carries the "Age Does Not Equal" filter.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("dde2052a-0ae6-4142-9490-c31ea0933064");

                // Step 2 : Verify row values for numeric column(Age) when report is loaded with default values
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                try
                {
                    // With the default filter, these three ages are shown. The rows aged 30 are
                    // absent.
                    string[] filteredrows = { "25", "22", "27" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with default values", 5, false);

                    // Step 3 : Update the run time filter with does not equals to values and verify the results
                    var gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var doesNotEqualDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Does Not Equal");
                    doesNotEqualDigitEditor.Clear();
                    doesNotEqualDigitEditor.Text = "27";
                    gridViewFilterLayer.Apply();
                    // Excluding 27 leaves 25, 22, 30 and 30, so the rows aged 30 appear only once
                    // 30 is no longer excluded.
                    string[] filteredrows1 = { "25", "22", "30", "30" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows1, $"Fail :RVSP: Age Column values are not matching when runtime filter is applied with Does Not Equals To : 27", 5, false);
                    // Step 4 : Update the run time filter with does not equals to default value and will verify the result

                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    doesNotEqualDigitEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age Does Not Equal");
                    doesNotEqualDigitEditor.Clear();
                    // Excluding 30 gives 25, 22 and 27, the same set as the defaults, so the
                    // default array is reused.
                    doesNotEqualDigitEditor.Text = "30";
                    gridViewFilterLayer.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Age", 1, filteredrows, $"Fail :RVSP: Age Column values are not matching when runtime filter is reset with default values", 5, false);

                }
                finally
                {
                    // Clean up : Reset the filter at end of the test
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }

}
