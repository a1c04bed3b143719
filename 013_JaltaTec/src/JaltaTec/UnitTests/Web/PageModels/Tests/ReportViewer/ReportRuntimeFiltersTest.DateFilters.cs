/*
 * Browser tests check how date-based runtime filters behave on report viewer parts. Each test runs
 * inside WebTestRunner.RunTest with a driver, opens a named page from the RUNTIME_FILTER_FOLDER_ID
 * folder, looks up report viewer parts by component id and switches them to grid view. It then
 * opens the grid filter layer, changes, clears, resets or applies a filter editor, and checks row
 * counts or Employee Name and First Name values in the grid. Most tests start a flow through
 * FlowEngine before the page opens and start another in a finally block. Every finally block
 * resets the report header through CheckReportHeaderDialogAndReset, so this cleanup runs even when
 * an assertion throws.
 */
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [NUnit.Framework.TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {

        /// <summary>
        /// Two reports on one page are filtered on dates: one on a non-nullable date column with a
        /// 'Greater Than' default, and one on a nullable date-and-time column with an 'Equals'
        /// default. Clear shows no data and today's date for the non-nullable field, but 6 rows and
        /// an empty editor for the nullable one. Reset brings back 2 rows and 1 row.
        /// </summary>
        [NUnit.Framework.Test]
        public void TestClearOnNullableAndNonNullableDateTimeField()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Both parts are declared before try and start as null, so the finally block can
                // reach them to reset their headers.
                ReportViewerPart nonNullableDateTimeFieldReport = null;
                ReportViewerPart nullableDateTimeFieldReport = null;
                try
                {
                    // The flow runs synchronously with 'Check To Add' set to true before the page
                    // loads. The finally block runs the same flow id with false, so the two calls
                    // bracket the test whether it passes or fails.
                    FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd",new DataPair ("Check To Add", true));

                    // The page is looked up by folder id and name; WaitForPortalSpinner holds the
                    // test until the portal has loaded, before any component is located.
                    var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "DateTimeFilterWithDefaultFilterPage");
                    page.WaitForPortalSpinner();

                    // Grid mode is required because every check below reads rows and column values
                    // through ReportViewer.GridView.
                    nonNullableDateTimeFieldReport = page.GetComponentByID<ReportViewerPart>("b1d70471-77a3-4aa2-8155-117559f55574");
                    nonNullableDateTimeFieldReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    nullableDateTimeFieldReport = page.GetComponentByID<ReportViewerPart>("8026d947-78ff-44ae-a11a-f09c671858a6");
                    nullableDateTimeFieldReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // One wait after both mode switches lets both grids render before their row
                    // counts are read.
                    page.WaitUntilSpinnerGone();

                    // The design default, shown in the message as Date of Birth greater than 1 Jan
                    // 1993, gives 2 rows. MatchDataRowsCountWithWait polls for up to 10 seconds,
                    // and because arguments are evaluated in order, the count quoted in the
                    // message is read after that wait.
                    FrameworkUnitTestAssertion.Assert(nonNullableDateTimeFieldReport.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer which shows report with default filter values. Expected: '2' and Actual: '{nonNullableDateTimeFieldReport.ReportViewer.GridView.GetDataRowsCount()}'");

                    // The two rows left by the default filter must be Alden and Brisa in the First
                    // Name column.
                    nonNullableDateTimeFieldReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                    {
                        "Alden",
                        "Brisa"
                    }, "First Name Column values are not matching when design filter set to 'Date of Birth Greater Than' 1 Jan 1993.");

                    // The layer object returned here is the one this test uses for every later
                    // check, for the nullable report as well.
                    GridViewFilterLayer filterLayer = nonNullableDateTimeFieldReport.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");
                    // Clearing the runtime filter on the non-nullable date field is expected to
                    // leave the grid empty. The test then waits for the spinner so the check below
                    // sees the refreshed grid.
                    filterLayer.ClearRunTimeFilters();
                    nonNullableDateTimeFieldReport.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(nonNullableDateTimeFieldReport.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No Data to Display' message is not shown after clicking on the 'Clear' on the runtime filter");

                    // The layer is opened again to see what Clear left in the date editor.
                    nonNullableDateTimeFieldReport.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");
                    DateEditor editor = filterLayer.PropertyGrid.GetEditorByDataLabel<DateEditor>("Date of Birth Greater Than");
                    FrameworkUnitTestAssertion.Assert(editor.IsLoaded(), "Fail: 'Date of Birth Greater Than' DateEditor is not loaded on the filter layer");
                    // For a non-nullable column, a cleared date editor is expected to hold today's
                    // date. DateTime.Now.Date drops the time part, so only the calendar day is
                    // compared, with a wait in HasDateTimeValueMatchWithWait.
                    FrameworkUnitTestAssertion.Assert(editor.DateControl.HasDateTimeValueMatchWithWait(DateTime.Now.Date),$"Date value on 'Date of Birth Greater Than' does not match with the current date when date time column here is non nullable. Expected:'{DateTime.Now.Date}' Getting:'{editor.DateControl.Value}'");

                    // Reset, unlike Clear, is expected to restore the design default, so the count
                    // must return to 2 rows.
                    filterLayer.ResetRunTimeFilters();
                    nonNullableDateTimeFieldReport.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(nonNullableDateTimeFieldReport.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer after clicking on the Reset runtime filter. Expected: '2' and Actual: '{nonNullableDateTimeFieldReport.ReportViewer.GridView.GetDataRowsCount()}'");

                    // The nullable report has kept its own default filter the whole time. Its
                    // Equals value, shown in the message as 9/27/2002, matches one row.
                    FrameworkUnitTestAssertion.Assert(nullableDateTimeFieldReport.ReportViewer.GridView.MatchDataRowsCountWithWait(1,TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer which shows report with default filter values. Expected: '1' and Actual: '{nullableDateTimeFieldReport.ReportViewer.GridView.GetDataRowsCount()}'");

                    nullableDateTimeFieldReport.ReportViewer.GridView.AssertColumnValues("Model", 0, new string[]
                    {
                        "Su-30"
                    }, "Model Column values are not matching when design filter set to 'Introduced In Equals - Value' with '9/27/2002 12:00:00 AM'.");

                    // The filter layer is now opened from the nullable report's header, so Clear
                    // and Reset below apply to that report.
                    nullableDateTimeFieldReport.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    // Clearing the nullable field's filter is expected to show 6 rows, in contrast
                    // to the empty grid seen after clearing the non-nullable report.
                    filterLayer.ClearRunTimeFilters();
                    nullableDateTimeFieldReport.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(nullableDateTimeFieldReport.ReportViewer.GridView.MatchDataRowsCountWithWait(6,TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer when clicked on the 'Clear'. Expected: '6' and Actual: '{nullableDateTimeFieldReport.ReportViewer.GridView.GetDataRowsCount()}'");

                    nullableDateTimeFieldReport.ReportViewer.ReportHeader.ClickOnGridFilter();
                    FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    // The nullable field uses a DateAndTimeEditor instead of a DateEditor. After
                    // Clear its text must be empty rather than today's date, which is the
                    // difference this test checks for.
                    DateAndTimeEditor nullableDateEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Introduced In Equals - Value");
                    FrameworkUnitTestAssertion.Assert(nullableDateEditor.IsLoaded(), "Fail: 'Introduced In Equals - Value' DateAndTimeEditor is not loaded on the filter layer");
                    FrameworkUnitTestAssertion.Assert(nullableDateEditor.DateControl.Text == string.Empty, "Date value on 'Introduced In Equals - Value' does not match when date time column here is nullable.");

                    // Reset restores the Equals default, so the grid must drop back to the single
                    // row.
                    filterLayer.ResetRunTimeFilters();
                    nullableDateTimeFieldReport.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(nullableDateTimeFieldReport.ReportViewer.GridView.MatchDataRowsCountWithWait(1,TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match on report viewer after clicking on the Reset runtime filter. Expected: '1' and Actual: '{nullableDateTimeFieldReport.ReportViewer.GridView.GetDataRowsCount()}'");
                }
                finally
                {
                    // The flow runs again with 'Check To Add' set to false, in finally, so it runs
                    // even after a failed assertion. Then the header of each report is reset.
                    FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", false));

                    nonNullableDateTimeFieldReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    nullableDateTimeFieldReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// The report loads with no rows for its initial date value. Picking 11 Nov 1995 in the
        /// 'Date of Birth Greater Than Or Equal To' editor and applying must then show Alden and
        /// Brisa.
        /// </summary>
        [NUnit.Framework.Test]
        public void GreaterThanOrEqualToDateFilter()
        {
            String pageName = "GreaterThanAndGreaterThanEqualToDateFilterPage";

            // No flow is started here; the test only needs the page and its report.
            WebTestRunner.RunTest((driver) =>
            {
                var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                // This test waits 2 seconds for the portal spinner. The query-string tests further
                // down wait 10.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // The part is fetched before try, so the finally block has a reference to it,
                // unlike the tests that declare it as null.
                ReportViewerPart gteReport = page.GetComponentByID<ReportViewerPart>("0403276f-a6dd-4c72-b788-94efb48ea36b");
                gteReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                try
                {
                    // The first load must show 'No Data to Display', because the editor's initial
                    // date matches no record.
                    FrameworkUnitTestAssertion.Assert(gteReport.ReportViewer.GridView.HasNoDataWithWait(5), "Fail :RVSP: 'No Data to Display' message has to be shown on first time report loading as according to the set datepicker filter value there is no record present.");

                    //TC Start
                    GridViewFilterLayer filterLayer = gteReport.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The editor is found by its visible data label in the layer's property grid,
                    // so a changed label breaks the lookup.
                    DateEditor dobGreaterThanEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<DateEditor>("Date of Birth Greater Than Or Equal To");
                    dobGreaterThanEditor.DateControl.OpenCalendarAndSelectDate(new DateTime(1995, 11, 11), true,true);
                    // Apply submits the picked date. The column check that follows expects the
                    // refreshed rows.
                    filterLayer.Apply();

                    gteReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                      {
                         "Alden",
                         "Brisa"
                      }
                    , "First Name Column values are not matching when runtime filter set to : DateOfBirthGreaterThanOrEqualTo set to : 11/11/1995");

                    //TC End
                }
                finally
                {
                    // The header is reset so the date picked here does not stay on the report.
                    gteReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// The 'Dob After Days Filter - Days' count is set to 0 at first load, then 5, then 6, then
        /// cleared. Each larger count widens the set: 0 gives Aamir; 5 adds Amitabh, Rajesh,
        /// Sanjeev and Pran; 6 adds Shammi. Clearing gives Aamir again, the same as 0.
        /// </summary>
        [NUnit.Framework.Test]
        public void AfterDaysFilter()
        {
            string pageName = "AfterAndBeforeDaysFilterPage";
            WebTestRunner.RunTest((driver) =>
            {
                // This starts as null and is assigned inside try, so the finally block can reset
                // its header.
                ReportViewerPart report = null;
                try
                {
                    // This flow starts before the page opens, and its result is not read. The
                    // finally block starts a different flow id, so the pair bracket the test.
                    FlowExecutionStateInstruction result = FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3");
                    var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                    // Waits up to 2 seconds for the portal spinner before the report part is
                    // located.
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                    report = page.GetComponentByID<ReportViewerPart>("d6c018b2-baef-441e-8489-4688061e09eb");
                    report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Aamir"
                    }
                    , "'Employee Name' column values are not matching on first time report loading as initial value to runtime filter: DobAfterDaysFilter set to : 0");

                    GridViewFilterLayer filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The digits editor is found by the 'Dob After Days Filter - Days' label on
                    // the freshly opened layer.
                    DigitsEditor dobAfterDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Dob After Days Filter - Days");
                    dobAfterDaysFilter.Clear();
                    dobAfterDaysFilter.Text = "5";
                    // Apply refreshes the grid with 5 days. The five names below must then be
                    // present in the Employee Name column.
                    filterLayer.Apply();

                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                           "Amitabh",
                           "Aamir",
                         "Rajesh",
                         "Sanjeev",
                         "Pran"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: DobAfterDaysFilter set to : 5");

                    //create ref of filter layer to avoid old reference
                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The editor is fetched again from the new layer, because the previous editor
                    // belonged to the layer that was closed.
                    dobAfterDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Dob After Days Filter - Days");
                    dobAfterDaysFilter.Clear();
                    dobAfterDaysFilter.Text = "6";
                    filterLayer.Apply();

                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                           "Amitabh",
                           "Aamir",
                         "Rajesh",
                         "Sanjeev",
                         "Pran",
                         "Shammi"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: DobAfterDaysFilter set to : 6");

                    //create ref of filter layer to avoid old reference
                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    dobAfterDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Dob After Days Filter - Days");
                    // Clear with no new Text leaves the editor empty. The expected result, Aamir
                    // alone, is the same as with 0 days.
                    dobAfterDaysFilter.Clear();
                    filterLayer.Apply();

                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Aamir"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: DobAfterDaysFilter set to : 0");
                }
                finally
                {
                    // This second flow id is the counterpart of the one started at the top of try.
                    // The header reset follows it.
                    FlowExecutionStateInstruction result = FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                    report.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// This mirrors AfterDaysFilter with 'Dob Before Days Filter - Days', but here a larger
        /// count narrows the set. 0 gives five names, 3 leaves Sanjeev, Pran and Shammi, and 4
        /// leaves Pran and Shammi. Clearing gives the five names again.
        /// </summary>
        [NUnit.Framework.Test]
        public void BeforeDaysFilter()
        {
            string pageName = "AfterAndBeforeDaysFilterPage";
            WebTestRunner.RunTest((driver) =>
            {
                ReportViewerPart report = null;
                try
                {
                    // This is the same flow id as in the after-days tests, paired with the flow
                    // started in finally.
                    FlowExecutionStateInstruction result = FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3");
                    var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                    report = page.GetComponentByID<ReportViewerPart>("c4c85635-0700-4a11-a2aa-35318f1c5dad");
                    report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // This one array is used for both the first load and the cleared editor,
                    // because both states must give the same five names.
                    String[] acceptableValues = new string[]
                    {
                         "Amitabh",
                         "Rajesh",
                         "Sanjeev",
                         "Pran",
                         "Shammi"
                    };

                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, acceptableValues
                    , "Fail :'Employee Name' column values are not matching on first time report loading as initial value to runtime filter: DobBeforeDaysFilter set to : 0");

                    // This report's layer uses the before-days editor, so the label here differs
                    // from the after-days test.
                    GridViewFilterLayer filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    DigitsEditor dobBeforeDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Dob Before Days Filter - Days");
                    dobBeforeDaysFilter.Clear();
                    dobBeforeDaysFilter.Text = "3";
                    filterLayer.Apply();

                    // With 3 days, Amitabh and Rajesh drop out of the initial five.
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Sanjeev",
                         "Pran",
                         "Shammi"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: DobBeforeDaysFilter set to : 3");

                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    dobBeforeDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Dob Before Days Filter - Days");
                    dobBeforeDaysFilter.Clear();
                    dobBeforeDaysFilter.Text = "4";
                    filterLayer.Apply();

                    // With 4 days, Sanjeev also drops out.
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Pran",
                         "Shammi"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: DobBeforeDaysFilter set to : 4");

                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    dobBeforeDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Dob Before Days Filter - Days");
                    dobBeforeDaysFilter.Clear();
                    // Applying an empty editor must give the same five names as the first load.
                    filterLayer.Apply();

                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, acceptableValues
                    , "Fail :'Employee Name' column values are not matching when runtime filter: DobBeforeDaysFilter set to : 0");
                }
                finally
                {
                    // Runs the cleanup flow and resets the header, as in the after-days test.
                    FlowExecutionStateInstruction result = FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                    report.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// These are the same steps and expected names as AfterDaysFilter, but the page's report
        /// gets its data through a query string data source. The editor labels start with lowercase
        /// 'dob'. Each Apply is followed by WaitUntilSpinnerGone, and each column check passes 10
        /// as a last argument.
        /// </summary>
        [NUnit.Framework.Test]
        public void AfterDaysFilterWithQueryStringDataSource()
        {
            string pageName = "AfterAndBeforeDaysFilterWithQueryStringDataSourcePage";
            WebTestRunner.RunTest((driver) =>
            {
                ReportViewerPart report = null;
                try
                {
                    FlowExecutionStateInstruction result = FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3");
                    var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                    // This page gets a 10-second portal wait instead of 2.
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    report = page.GetComponentByID<ReportViewerPart>("59928da3-ffa5-4ac3-bbcd-bf6c888f5bd6");
                    report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Aamir"
                    }
                    , "'Employee Name' column values are not matching on first time report loading as initial value to runtime filter: DobAfterDaysFilter set to : 0", 10);

                    GridViewFilterLayer filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The label here is 'dob After Days Filter - Days', in lowercase. The lookup
                    // is by label, so the casing matters.
                    DigitsEditor dobAfterDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("dob After Days Filter - Days");
                    dobAfterDaysFilter.Clear();
                    dobAfterDaysFilter.Text = "5";
                    filterLayer.Apply();

                    // Waits for the page spinner after Apply, so the grid is read only after the
                    // refresh.
                    page.WaitUntilSpinnerGone();
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                           "Amitabh",
                           "Aamir",
                         "Rajesh",
                         "Sanjeev",
                         "Pran"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: dobAfterDaysFilter set to : 5", 10);

                    //create ref of filter layer to avoid old reference
                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The editor is fetched again from the newly opened layer before the count is
                    // set to 6.
                    dobAfterDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("dob After Days Filter - Days");
                    dobAfterDaysFilter.Clear();
                    dobAfterDaysFilter.Text = "6";
                    filterLayer.Apply();

                    page.WaitUntilSpinnerGone();
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                           "Amitabh",
                           "Aamir",
                         "Rajesh",
                         "Sanjeev",
                         "Pran",
                         "Shammi"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: dobAfterDaysFilter set to : 6", 10);

                    //create ref of filter layer to avoid old reference
                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    dobAfterDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("dob After Days Filter - Days");
                    dobAfterDaysFilter.Clear();
                    // The editor is cleared and applied empty, so Aamir alone is expected again.
                    filterLayer.Apply();

                    page.WaitUntilSpinnerGone();
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Aamir"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: dobAfterDaysFilter set to : 0", 10);
                }
                finally
                {
                    // Runs the cleanup flow, then resets the report header.
                    FlowExecutionStateInstruction result = FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                    report.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// This is the before-days test against the query string page. It has the same expected
        /// names as BeforeDaysFilter, with lowercase 'dob' labels, spinner waits after each Apply,
        /// and 10 passed to each column check.
        /// </summary>
        [NUnit.Framework.Test]
        public void BeforeDaysFilterWithQueryStringDataSource()
        {
            string pageName = "AfterAndBeforeDaysFilterWithQueryStringDataSourcePage";
            WebTestRunner.RunTest((driver) =>
            {
                ReportViewerPart report = null;
                try
                {
                    FlowExecutionStateInstruction result = FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3");
                    var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    report = page.GetComponentByID<ReportViewerPart>("51d2f891-915b-4740-a385-7ee9a9d642d1");
                    report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // These five names are expected both at first load and after the editor is
                    // cleared.
                    String[] acceptableValues = new string[]
                    {
                         "Amitabh",
                         "Rajesh",
                         "Sanjeev",
                         "Pran",
                         "Shammi"
                    };
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, acceptableValues
                    , "Fail :'Employee Name' column values are not matching on first time report loading as initial value to runtime filter: DobBeforeDaysFilter set to : 0", 10);

                    GridViewFilterLayer filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The lookup uses the lowercase 'dob Before Days Filter - Days' label of this
                    // page's filter.
                    DigitsEditor dobBeforeDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("dob Before Days Filter - Days");
                    dobBeforeDaysFilter.Clear();
                    dobBeforeDaysFilter.Text = "3";
                    filterLayer.Apply();

                    // Waits for the spinner before checking the narrowed set for 3 days.
                    page.WaitUntilSpinnerGone();
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Sanjeev",
                         "Pran",
                         "Shammi"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: dobBeforeDaysFilter set to : 3", 10);

                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    dobBeforeDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("dob Before Days Filter - Days");
                    dobBeforeDaysFilter.Clear();
                    dobBeforeDaysFilter.Text = "4";
                    filterLayer.Apply();

                    // Waits for the spinner before checking that 4 days leaves only Pran and
                    // Shammi.
                    page.WaitUntilSpinnerGone();
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[]
                    {
                         "Pran",
                         "Shammi"
                    }
                    , "'Employee Name' column values are not matching when runtime filter: dobBeforeDaysFilter set to : 4", 10);

                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    dobBeforeDaysFilter = filterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("dob Before Days Filter - Days");
                    dobBeforeDaysFilter.Clear();
                    filterLayer.Apply();

                    // Waits for the spinner after the empty Apply, then compares the grid with the
                    // first-load names.
                    page.WaitUntilSpinnerGone();
                    report.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, acceptableValues
                    , "Fail :'Employee Name' column values are not matching when runtime filter: dobBeforeDaysFilter set to : 0", 10);
                }
                finally
                {
                    // Cleanup runs the second flow and resets the header even if an assertion
                    // above has failed.
                    FlowExecutionStateInstruction result = FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                    report.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
