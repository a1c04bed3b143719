/*
 * Runs browser UI tests through a Selenium remote driver against report grids whose columns are
 * calculated inline fields: a flow field, an open-URL field, a run-flow field that opens a form,
 * and a combined text field. Most tests follow the same path. They open a page in the shared
 * grid-view folder, wait for the portal spinner, find the report viewer part by component id,
 * force grid mode and assert that it loaded. They then exercise the column. Expected values are
 * read from the grid itself before anything is reordered and are sorted in memory with LINQ. Where
 * a try/finally is used, the finally block resets the report header and puts the part back in grid
 * mode even when an assertion throws.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    [TestFixture]
    internal partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that the flow inline field shows the Account Id value in each row. It then checks
        /// that grouping, sorting both ways and a text filter on that field give results derived
        /// from those same Account Id values.
        /// </summary>
        [Test]
        public void FlowInlineFieldTest()
        {
            string pageName = "FlowInlineFieldPage";
            // The component id is kept in a local because the finally block needs it again to look
            // the part up after the reset.
            string componentId = "8aff64ed-62d4-450b-ab5a-7ff2999072cc";

            // RunTest supplies the driver to the lambda, and every assertion inside runs against
            // that one browser session; video recording is turned off for this run.
            WebTestRunner.RunTest(driver =>
            {
                // The page is addressed by the shared GRID_VIEW_FOLDER_ID plus the page name, and
                // every test in this file uses the same folder.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Waits up to two seconds for the portal spinner before any component lookup, so
                // the lookups that follow run after the spinner wait.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Grid mode is set before the loaded checks, so the two assertions below test the
                // grid view rather than whatever view the part opened with.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // >>>>> Conditions for the test start from here  //

                try
                {
                    // Validate Grid Columns
                    string[] expectedColumnNames = { "Account Id", "Flow Inline Field" };
                    // The expected names are given in display order, Account Id first and then the
                    // calculated column.
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : RVSP : Grid view Column names from loaded report viewer is not matching with expected values");

                    // Validate Flow Inline Field Data
                    string columnName = "Flow Inline Field";
                    // The Account Id values are captured before any grouping, sorting or
                    // filtering, because they are the source for every later expectation in this
                    // test, and each later step reorders or reduces the grid.
                    string[] accountIdColumnValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Account Id");
                    // The calculated column must equal the Account Id column row for row. The
                    // extra argument 1 is passed the same way in every check on this column.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, 1, accountIdColumnValues),
                        "Fail: Calculated column data field - FlowInlineField not working correctly." +
                        "Value on the AccountId and flowInlineField column does not match.");

                    // Check Initial Grid Condition - No Grouping is applied By Default
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyGroupingRowPresent(),
                        "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");

                    // Validate Grouping
                    reportViewerPart.ReportViewer.GridView.AddGrouping(columnName);
                    // Grouping is expected to produce level-0 group rows whose labels match the
                    // captured Account Id values, checked with a two-second wait.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, accountIdColumnValues, TimeSpan.FromSeconds(2)),
                        $"Fail : RVSP : After grouping on '{columnName}' column, Grouping rows data not matching with expected values");

                    // Validate Sorting - Ascending
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(columnName, SortingOrder.Ascending),
                        $"Fail : RVSP : sorting order expected to be ascending on '{columnName}' column after click on sorting icon, but it is not.");

                    // Ordinal positions are not used; OrderBy applies the default culture-aware
                    // string comparer. For example, captured {"C","A","B"} becomes {"A","B","C"}.
                    // The grid's own ordering must agree with this comparison for the check to
                    // pass.
                    var accountIdColumnValuesCopy = accountIdColumnValues.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, 1, accountIdColumnValuesCopy),
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after applying ascending sort on it.");

                    // Validate Sorting - Descending
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(columnName, SortingOrder.Descending);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(columnName, SortingOrder.Descending),
                        $"Fail : RVSP : sorting order expected to be descending on '{columnName}' column after click on sorting icon, but it is not.");

                    // The same captured values in reverse order, e.g. {"C","A","B"} becomes
                    // {"C","B","A"}. OrderByDescending returns a new array and leaves
                    // accountIdColumnValues untouched, so the source can be reused below.
                    var accountIdColumnValuesCopy2 = accountIdColumnValues.OrderByDescending(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, 1, accountIdColumnValuesCopy2),
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after applying descending sort on it");

                    // Validate Sorting - Ascending
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(columnName, SortingOrder.Ascending);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(columnName, SortingOrder.Ascending),
                        $"Fail : RVSP : sorting order expected to be ascending on '{columnName}' column after click on sorting icon, but it is not.");

                    // Recomputed from the untouched source array, so it equals the array built for
                    // the first ascending check.
                    accountIdColumnValuesCopy = accountIdColumnValues.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, 1, accountIdColumnValuesCopy),
                        $"Fail : RVSP : '{columnName}' column data values not matching with expected values after applying ascending sort on it.");

                    // Validate Filtering
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                        "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    // Filtering on lower-case "admin" is expected to leave exactly the upper-case
                    // value below. The expectation therefore treats the filter match as
                    // independent of letter case.
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(columnName, "admin");
                    string[] expectedValues = { "ADMINISTRATOR ACCOUNT" };
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, 1, expectedValues),
                        $"Fail : RVSP : After filter is applied to '{columnName}' column, It's values are not matching with expected values");

                    // Reset filters
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                }
                finally
                {
                    // This cleanup runs even when an assertion in the try block throws. After the
                    // header reset, the part is looked up again by id and set to grid mode, so the
                    // page is left in the same view the test started from.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            }, recordVideo: false);
        }

        /// <summary>
        /// Checks the open-URL inline field. It checks the link text in one row, checks that
        /// clicking the link opens a window at the expected address, and checks that a filter on
        /// the field leaves no rows.
        /// </summary>
        [Test]
        public void OpenUrlInlineFieldTest()
        {
            string pageName = "OpenUrlInlineFieldPage";
            string componentId = "34c8cf05-a62e-48d6-96fb-ab5aa31dc9bd";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // >>>>> Conditions for the test start from here //

                try
                {
                    // Row "2" is passed as a string key, and the displayed text must match
                    // exactly, including case.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CalculatedColumnFieldText("2") == "Examplesoft",
                        $"Fail : Display Text of OpenUrlInLineField column does not match");

                    // Validate Url of the calculated column link on click action
                    reportViewerPart.ReportViewer.GridView.ClickOnInlineUrlField("2");
                    // The assertion uses Contains, so a URL that starts with the expected address
                    // but adds a path or query still passes.
                    NewWindowPage newWindowPage = homePage.SwitchToNextWindow();
                    string url = "https://examplesoft.example/";
                    FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Contains(url),
                        $"Fail : Clicking on the OpenUrlLinkField does not open expected url. Expected URL - '{url}', Received URL - '{newWindowPage.GetCurrentURL()}'");
                    // Switching back is required before touching the grid again, because Selenium
                    // sends driver commands to the window it is currently switched to.
                    homePage.SwitchBack();

                    // Apply filters and validate no data to show.
                    string calculatedColumn = "OpenUrlInLineField";
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                        "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    // Unlike the flow field test, filtering on "admin" here must leave no rows at
                    // all; HasNoDataWithWait is given 5 as its wait argument.
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(calculatedColumn, "admin");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5),
                        $"Fail : RVSP : After filter is applied to '{calculatedColumn}' column, It's values are not matching with expected values : Expected no data to be displayed");
                }
                finally
                {
                    // Same cleanup as the flow field test: header reset, fresh lookup of the part
                    // by id, then grid mode again.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            }, recordVideo: false);
        }

        /// <summary>
        /// Clicks the run-flow inline field in rows "0" and "3" of two report parts on one page.
        /// Each time it checks that the form dialog opened with that row's car name and price, then
        /// submits. This test has no try/finally, so no header reset happens if an assertion fails.
        /// </summary>
        [Test]
        public void RunFlowInlineFieldWithOverrideActionContext()
        {
            string pageName = "RunFlowInlineFieldWithOverrideActionContext";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Here the spinner wait is called without a timeout argument, unlike the other
                // tests in this file.
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("7239de50-a076-4ea7-926a-04bf20c610b8");
                // A second report viewer part on the same page; the later rounds repeat the same
                // checks against it.
                ReportViewerPart reportViewerPartPagination = homePage.GetComponentByID<ReportViewerPart>("75dfe31c-7d24-4614-ad02-eb525ce43a60");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPartPagination.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerPartPagination.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartPagination.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                // The row's name and price are read before the click, because they are the
                // expected contents of the form that the click opens.
                string carName = reportViewerPart.ReportViewer.GridView.GetCellValue("0", "car Name");
                string carPrice = reportViewerPart.ReportViewer.GridView.GetCellValue("0", "car Price", 1);
                // Clicking the inline field opens the form, so the FormDialog model is created
                // only after the click.
                reportViewerPart.ReportViewer.GridView.ClickOnInlineUrlField("0");
                FormDialog formDialog = new FormDialog(homePage);
                // The text boxes are looked up through the home page, while the submit button
                // below is looked up through the dialog.
                SilverTextBox txbCarName = homePage.GetComponentByID<SilverTextBox>("8990c116-a5b1-45eb-806b-7e47352f3a41");
                SilverTextBox txbCarPrice = homePage.GetComponentByID<SilverTextBox>("45a03c90-a6d6-47e3-aac9-e3fd20c60fcc");
                FrameworkUnitTestAssertion.Assert(txbCarName.Text == carName, $"Fail: Form data does not match with the report row data, Expected carName on form: '{carName}' Actual: '{txbCarName.Text}'");
                // Both fields must match exactly, so the flow has to carry the clicked row's
                // values into the form unchanged.
                FrameworkUnitTestAssertion.Assert(txbCarPrice.Text == carPrice, $"Fail: Form data does not match with the report row data, Expected carPrice on form: '{carPrice}' Actual: '{txbCarPrice.Text}'");
                SilverButton btnSubmit = formDialog.GetComponentByID<SilverButton>("a7b20f84-311e-4142-800b-0fab0cb48a43");
                btnSubmit.Click();
                // Waiting for the dialog to close comes before the next loaded checks, so the
                // report is checked after the submit has finished.
                formDialog.WaitForFormDialogClosed();

                // The first part is checked again after the submit, so the next round starts from
                // a loaded grid.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                // Second round on row "3" of the same part. The dialog and text boxes are fetched
                // again, because a fresh dialog opens for each click.
                carName = reportViewerPart.ReportViewer.GridView.GetCellValue("3", "car Name");
                carPrice = reportViewerPart.ReportViewer.GridView.GetCellValue("3", "car Price", 1);
                reportViewerPart.ReportViewer.GridView.ClickOnInlineUrlField("3");
                formDialog = new FormDialog(homePage);
                txbCarName = homePage.GetComponentByID<SilverTextBox>("8990c116-a5b1-45eb-806b-7e47352f3a41");
                txbCarPrice = homePage.GetComponentByID<SilverTextBox>("45a03c90-a6d6-47e3-aac9-e3fd20c60fcc");
                FrameworkUnitTestAssertion.Assert(txbCarName.Text == carName, $"Fail: Form data does not match with the report row data, Expected carName on form: '{carName}' Actual: '{txbCarName.Text}'");
                FrameworkUnitTestAssertion.Assert(txbCarPrice.Text == carPrice, $"Fail: Form data does not match with the report row data, Expected carPrice on form: '{carPrice}' Actual: '{txbCarPrice.Text}'");
                btnSubmit = formDialog.GetComponentByID<SilverButton>("a7b20f84-311e-4142-800b-0fab0cb48a43");
                btnSubmit.Click();
                formDialog.WaitForFormDialogClosed();

                // The remaining two rounds repeat the same steps against the second part, rows "0"
                // and then "3".
                FrameworkUnitTestAssertion.Assert(reportViewerPartPagination.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartPagination.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                carName = reportViewerPartPagination.ReportViewer.GridView.GetCellValue("0", "car Name");
                carPrice = reportViewerPartPagination.ReportViewer.GridView.GetCellValue("0", "car Price", 1);
                reportViewerPartPagination.ReportViewer.GridView.ClickOnInlineUrlField("0");
                formDialog = new FormDialog(homePage);
                txbCarName = homePage.GetComponentByID<SilverTextBox>("8990c116-a5b1-45eb-806b-7e47352f3a41");
                txbCarPrice = homePage.GetComponentByID<SilverTextBox>("45a03c90-a6d6-47e3-aac9-e3fd20c60fcc");
                FrameworkUnitTestAssertion.Assert(txbCarName.Text == carName, $"Fail: Form data does not match with the report row data, Expected carName on form: '{carName}' Actual: '{txbCarName.Text}'");
                FrameworkUnitTestAssertion.Assert(txbCarPrice.Text == carPrice, $"Fail: Form data does not match with the report row data, Expected carPrice on form: '{carPrice}' Actual: '{txbCarPrice.Text}'");
                btnSubmit = formDialog.GetComponentByID<SilverButton>("a7b20f84-311e-4142-800b-0fab0cb48a43");
                btnSubmit.Click();
                formDialog.WaitForFormDialogClosed();
                // Loaded checks on the second part between its two rounds, matching the checks
                // made on the first part after each submit.
                FrameworkUnitTestAssertion.Assert(reportViewerPartPagination.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartPagination.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                carName = reportViewerPartPagination.ReportViewer.GridView.GetCellValue("3", "car Name");
                carPrice = reportViewerPartPagination.ReportViewer.GridView.GetCellValue("3", "car Price", 1);
                reportViewerPartPagination.ReportViewer.GridView.ClickOnInlineUrlField("3");
                formDialog = new FormDialog(homePage);
                txbCarName = homePage.GetComponentByID<SilverTextBox>("8990c116-a5b1-45eb-806b-7e47352f3a41");
                txbCarPrice = homePage.GetComponentByID<SilverTextBox>("45a03c90-a6d6-47e3-aac9-e3fd20c60fcc");
                FrameworkUnitTestAssertion.Assert(txbCarName.Text == carName, $"Fail: Form data does not match with the report row data, Expected carName on form: '{carName}' Actual: '{txbCarName.Text}'");
                FrameworkUnitTestAssertion.Assert(txbCarPrice.Text == carPrice, $"Fail: Form data does not match with the report row data, Expected carPrice on form: '{carPrice}' Actual: '{txbCarPrice.Text}'");
                btnSubmit = formDialog.GetComponentByID<SilverButton>("a7b20f84-311e-4142-800b-0fab0cb48a43");
                // The last submit is not followed by a wait for the dialog to close, unlike the
                // three earlier rounds.
                btnSubmit.Click();
            }, recordVideo: false);
        }

        /// <summary>
        /// Checks that the combined text column joins the first and last name of each row and that
        /// rows "2" and "3" get the background colour. It then checks grouping, sorting both ways
        /// and filtering on that column.
        /// </summary>
        [Test]
        public void CombineTextFieldTest()
        {
            string pageName = "CombineTextFieldsPage";
            string componentId = "f728be62-33a5-414b-8f83-34261e260b69";

            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // >>>>> Conditions for the test start from here  //

                try
                {
                    // All three columns are read before any change to the grid; the extra numeric
                    // argument differs per column (none, 1, 2).
                    string[] firstNameColumnValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("First Name");
                    string[] lastNameColumnValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Last Name", 1);
                    // The combined values also serve as the source for the later sort
                    // expectations, so they must be captured while the grid is in its original
                    // order.
                    string[] combineTextFieldColumnValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Combine Text Fields", 2);
                    // IsColumnDataCombined compares the three arrays, so they must come from the
                    // same rows in the same order.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsColumnDataCombined(firstNameColumnValues, lastNameColumnValues, combineTextFieldColumnValues),
                        "Fail : Combine Text Field data does not match after combining FirstNameColumnData and LastNameColumnData");

                    // Validate Background color
                    string combineColumn = "Combine Text Fields";
                    // The failure messages call rows "2" and "3" the third and fourth rows, so
                    // these row keys count from zero. Both cells must report exactly this rgba
                    // string.
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(false, "2", combineColumn, 2,
                        "rgba(55, 255, 146, 1)", "Fail : RVSP : Background color not getting applied for data cell in third row");
                    reportViewerPart.ReportViewer.GridView.AssertCellColor(false, "3", combineColumn, 2,
                        "rgba(55, 255, 146, 1)", "Fail : RVSP : Background color not getting applied for data cell in fourth row");

                    // Check Initial Grid Condition - No Grouping is applied By Default
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyGroupingRowPresent(),
                        "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");

                    // Validate Grouping
                    reportViewerPart.ReportViewer.GridView.AddGrouping(combineColumn);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(combineColumn, SortingOrder.Ascending),
                        $"Fail : RVSP : sorting order expected to be ascending on '{combineColumn}' column after click on sorting icon, but it is not.");

                    // The first ascending check uses AssertColumnValues, while the later checks
                    // use ColumnHasExpectedValuesWithWait inside an assertion; both compare
                    // against a LINQ-sorted copy of the captured values.
                    var combineTextFieldColumnValuesCopy = combineTextFieldColumnValues.OrderBy(x => x).ToArray();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(combineColumn, 2, combineTextFieldColumnValuesCopy,
                        $"Fail : RVSP : '{combineColumn}' column data values not matching with expected values after applying ascending sort on it.");

                    // Validate Sorting - Descending
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(combineColumn, SortingOrder.Descending);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(combineColumn, SortingOrder.Descending),
                        $"Fail : RVSP : sorting order expected to be descending on '{combineColumn}' column after click on sorting icon, but it is not.");

                    // Descending copy of the captured values. For example, {"Jordan Blake","Avery
                    // Cole"} becomes {"Jordan Blake","Avery Cole"}, and {"Avery Cole","Jordan
                    // Blake"} becomes the same.
                    var combineTextFieldColumnValuesCopy2 = combineTextFieldColumnValues.OrderByDescending(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(combineColumn, 2, combineTextFieldColumnValuesCopy2),
                        $"Fail : RVSP : '{combineColumn}' column data values not matching with expected values after applying descending sort on it");


                    // Validate Sorting - Ascending
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(combineColumn, SortingOrder.Ascending);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(combineColumn, SortingOrder.Ascending),
                        $"Fail : RVSP : sorting order expected to be ascending on '{combineColumn}' column after click on sorting icon, but it is not.");

                    // Recomputed from the unchanged source array, giving the same ascending order
                    // as the first copy.
                    combineTextFieldColumnValuesCopy = combineTextFieldColumnValues.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(combineColumn, 2, combineTextFieldColumnValuesCopy),
                        $"Fail : RVSP : '{combineColumn}' column data values not matching with expected values after applying ascending sort on it.");


                    // Validate Filtering
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(),
                        "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");
                    // After filtering on "jordan", exactly two data rows are expected to remain.
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(combineColumn, "jordan");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetDataRowsCount() == 2,
                        $"Fail : RVSP : After filter is applied to '{combineColumn}' column, It's values count are not matching with expected values count : Expected 2 values");

                    // The expected values are listed in ascending order, the sort last applied to
                    // this column. They are passed with a trailing 5 as an extra argument.
                    string[] expectedValues = { "Jordan Blake", "Jordan Ellis" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(combineColumn, 2, expectedValues,
                        $"Fail : RVSP : After filter is applied to '{combineColumn}' column, It's values are not matching with expected values : Expected Jordan Ellis, Jordan Blake", 5);
                }
                finally
                {
                    // Same cleanup as the other tests: header reset, fresh lookup by component id,
                    // then grid mode again.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            }, recordVideo: false);
        }
    }
}
