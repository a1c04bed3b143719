/*
 * Browser tests for runtime filters on report grid viewers: string operators that ignore case on a
 * custom data source, the effect of an empty filter value, a filter value passed in the page URL,
 * and filters on entity-backed reports. Each test runs inside WebTestRunner.RunTest with a driver.
 * It opens a HomePage in a folder, looks up ReportViewerPart components by ID and switches them to
 * grid view before checking anything. Filtering follows one cycle: ClickOnGridFilter opens a
 * GridViewFilterLayer, an editor found by its data label gets a value, Apply runs the filter, the
 * test waits for the spinner, then it checks column values or row counts. Between checks the
 * filter is reset through the header so each filter is tested against unfiltered data, and
 * try/finally blocks call CheckReportHeaderDialogAndReset even when an assertion throws.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {

        /// <summary>
        /// Checks that each string operator on the FirstName filter ignores case. The filter values
        /// use mixed or opposite case from the data, so the expected rows only come out if
        /// comparison is case-insensitive. The four unfiltered values asserted first are the
        /// baseline that every later step is measured against.
        /// </summary>
        [Test]
        public void CaseInSensitiveFilteringOnCustomDataSource() => WebTestRunner.RunTest(driver =>
        {
            // Opens the page by the shared folder constant and a page name; the viewer below is
            // found on that page by its component ID.
            HomePage page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "PageWithFilteringOnCustomDataSource");
            ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("ad79dfa0-8415-41f7-8500-0735f34e63ea");
            // Grid mode is set before the load check because every assertion in this test reads
            // the grid view.
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail :Report is not Loaded in default grid view on reportViewerPart.");
            // Baseline of four names in a fixed order; every later step expects a subset of these
            // in the same order.
            reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
            {
                "John",
                "Jane",
                "James",
                "Paul"
            }, "Fail : At default Load, FirstName Column does not has expected values.", 5, true);
            // The try block holds every filter step, so the finally block resets the header even
            // if an assertion throws partway through the sequence.
            try
            {
                // ClickOnGridFilter returns the open filter layer, and the editor lookup on the
                // next line reads from that layer's property grid.
                GridViewFilterLayer gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Does Not Equal");
                // A lowercase value against capitalised data: excluding it leaves three of four
                // rows, which only happens if Does Not Equal matched the capitalised name
                // regardless of case.
                firstNameEditor.Text = "john";
                gridViewFilter.Apply();
                // Waits for the reload started by Apply so the assertion does not read the grid as
                // it was before filtering.
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "Jane",
                    "James",
                    "Paul"
                }, "Fail : After run time filtering with FirstNameDoesNotEquals 'john', FirstName Column does not has expected values.", 5, true);

                // Reopens the layer and resets it so the next operator starts from all four rows
                // again; without this step the filters would stack and the expected subsets would
                // no longer hold.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                // The layer is fetched again after the reset instead of reusing the instance from
                // the previous step.
                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor1 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Equals");
                // A mixed-case value must still match exactly one row, the one name spelled with
                // those letters.
                firstNameEditor1.Text = "jAmEs";
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "James"
                }, "Fail : FirstName column value does not matched for the runtime filter FirstNameEquals with value as 'jAmEs'", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor2 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Contains");
                // A lowercase 'p' has to match the capital P of the only name that contains that
                // letter, giving one row.
                firstNameEditor2.Text = "p";
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "Paul"
                }, "Fail : FirstName column value does not matched for the runtime filter FirstNameContains 'p'.", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor3 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Does Not Contain");
                // An uppercase 'A' removes every name holding an a in either case. Three of the
                // four names contain one, so only one row remains.
                firstNameEditor3.Text = "A";
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "John"
                }, "Fail : FirstName column value does not matched for the runtime filter FirstNameDoesNotContain 'A'.", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor4 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Ends With");
                // An uppercase 'E' as the ending keeps only the single name that ends in e.
                firstNameEditor4.Text = "E";
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "Jane"
                }, "Fail :  FirstName column value does not matched for the runtime filter FirstNameEndsWith 'E'. ", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor5 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Does Not End With");
                // Only one name ends in n, so excluding it leaves the other three in their
                // original order.
                firstNameEditor5.Text = "n";
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "Jane",
                    "James",
                    "Paul"
                }, "Fail : FirstName column value does not matched for the runtime filter FirstNameDoesNotEndWith 'n'.", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor6 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Starts With");
                // Three names start with j or J, so a lowercase 'j' must keep all three.
                firstNameEditor6.Text = "j";
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "John",
                    "Jane",
                    "James"
                }, "Fail : FirstName column value does not matched for the runtime filter  FirstNameStartsWith 'j'.", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNameEditor7 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName Does Not Start With");
                // 'jA' is the shared two-letter start of two names; excluding those leaves the
                // other two rows.
                firstNameEditor7.Text = "jA";
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "John",
                    "Paul"
                }, "Fail : FirstName column value does not matched for the runtime filter FirstNameDoesNotStartWith 'jA'.", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                // The list operators use a StringArrayEditor, whose Text takes an array of values
                // instead of a single string.
                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNamearray1 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("FirstName Is In List");
                // 'ja' is only a prefix of one name and does not select it, while the two full
                // names given in uppercase do. The two expected rows show that list membership
                // compares whole values and ignores case.
                firstNamearray1.Text = new string[]
                {
                    "ja",
                    "PAUL",
                    "JAMES"
                };
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[]
                {
                    "James",
                    "Paul"
                }, "Fail : FirstName column value does not matched for the runtime filter with FirstNameIsInList.", 5, true);

                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();

                gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var firstNamearray2 = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("FirstName Is Not In List");
                // All four names are given in uppercase. If matching ignores case, every row is
                // excluded.
                firstNamearray2.Text = new string[]
                {
                    "JANE",
                    "PAUL",
                    "JAMES",
                    "JOHN"
                };
                gridViewFilter.Apply();
                reportViewerPart.WaitUntilSpinnerGone();

                // With every row excluded, the grid shows its empty-data message, which is checked
                // here instead of column values.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail : 'No Data To Display' message is not shown on reportViewerPart, After run time filtering with FirstNameIsNotInList.");

                // Leaves the viewer unfiltered before the finally block runs its own header reset.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                reportViewerPart.WaitUntilSpinnerGone();
            }
            finally
            {
                // Runs on success or failure, after whichever step the try block reached.
                reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
            }
        });

        /// <summary>
        /// Compares two viewers on one page whose runtime filters differ in the 'Show All Data When
        /// Filter Value Is Empty' setting. With the setting on, an empty filter shows every row.
        /// With it off, no row appears until a value is entered, and none appears again after a
        /// reset.
        /// </summary>
        [Test]
        public void DataVisibilityTestWhenFilterValueIsEmpty() => WebTestRunner.RunTest(driver =>
        {
            HomePage listPage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "NoDataWhenFilterValueIsEmpty");
            // Waits up to ten seconds for the portal spinner before any component is looked up.
            listPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

            //Report viewer for page having runtime filter with 'Show All Data When Filter Value Is Empty' set to false
            ReportViewerPart defaultReportViewer = listPage.GetComponentByID<ReportViewerPart>("a9b543ec-f6e2-478f-9720-9e74f9f129c1");
            // Each viewer is switched to grid mode and waited on before its load check.
            defaultReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            defaultReportViewer.ReportViewer.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

            //Report viewer for page having runtime filter with 'Show All Data When Filter Value Is Empty' set to true
            ReportViewerPart reportViewerToTestRuntimeFilterWhenItsEmpty = listPage.GetComponentByID<ReportViewerPart>("3aba0ad4-aa1a-4dbd-88ad-3b2ff0e5591d");
            reportViewerToTestRuntimeFilterWhenItsEmpty.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportViewerToTestRuntimeFilterWhenItsEmpty.ReportViewer.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(reportViewerToTestRuntimeFilterWhenItsEmpty.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");

            //Check if data exist when 'Show All Data When Filter Value Is Empty' is set to true
            FrameworkUnitTestAssertion.Assert(reportViewerToTestRuntimeFilterWhenItsEmpty.ReportViewer.GridView.HasNoDataWithWait(5) == false,"Fail: 'No data to display' message is shown when run time filter with 'Show All Data When Filter Value Is Empty' is set to true");
            // Expects five rows, which is all of this data when the empty filter shows everything.
            // The message reads the current count again only so that it can report it.
            FrameworkUnitTestAssertion.Assert(reportViewerToTestRuntimeFilterWhenItsEmpty.ReportViewer.GridView.MatchDataRowsCountWithWait(5,TimeSpan.FromSeconds(10)), $"Fail: All data are not shown even when run time filter with 'Show All Data When Filter Value Is Empty' is set to true. Data row count does not match. Expected: '5' and Actual: '{reportViewerToTestRuntimeFilterWhenItsEmpty.ReportViewer.GridView.GetDataRowsCount()}'.");

            //Check if no data exist when 'Show All Data When Filter Value Is Empty' is set to false
            FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.HasNoDataWithWait(5) == true, "Fail: 'No data to display' message is not shown when run time filter with 'Show All Data When Filter Value Is Empty' is set to false");
            // The same data with the setting off must give zero rows, matching the empty-data
            // message checked just above.
            FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: Data is displayed even when run time filter with 'Show All Data When Filter Value Is Empty' is set to false. Data row count does not match. Expected: '0' and Actual: '{defaultReportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");

            //Apply filter where Run-time filter has 'Show All Data When Filter Value Is Empty' is marked as false. 
            GridViewFilterLayer gridViewFilter = defaultReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
            // This viewer's label is 'First Name Equals' with a space, unlike the label in the
            // custom data source test.
            var searchTextField = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Equals");
            searchTextField.Clear();
            // With a non-empty value the empty-value setting no longer applies, and exactly one
            // row should match.
            searchTextField.Text = "Kiran";
            gridViewFilter.Apply();
            // The wait is on the inner ReportViewer, as for the other steps on this viewer.
            defaultReportViewer.ReportViewer.WaitUntilSpinnerGone();

            //Verify if data is present as per the filter
            FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match after applying filter where Run-time filter has 'Show All Data When Filter Value Is Empty' is marked as false. Expected: '1' and Actual: '{defaultReportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
            // Confirms that the single row is the requested name and not just any one row.
            defaultReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
            {
                "Kiran"
            }, "First Name Column values are not matching when runtime filter value for first name is set as 'Kiran'.");


            //Reset run time filter
            defaultReportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
            // Waits for the reload after the reset before the no-data checks below.
            defaultReportViewer.ReportViewer.WaitUntilSpinnerGone();


            //Check if no data exist when 'Show All Data When Filter Value Is Empty' is set to false and resetting runtime filter via reset link
            FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.HasNoDataWithWait(5) == true, "Fail: 'No data to display' message is not shown when resetting run time filter via Reset link when runtime filter 'Show All Data When Filter Value Is Empty' is set to false");
            // After Reset the filter value is empty again, so with the setting off the grid goes
            // back to zero rows rather than showing all data.
            FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(10)), $"Fail: Data row is present even after resetting rumtime filter via resent link when run time filter with 'Show All Data When Filter Value Is Empty' is set to false. Data row count does not match. Expected: '0' and Actual: '{defaultReportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");
        });

        /// <summary>
        /// Checks that a runtime filter value passed in the query string is applied when the page
        /// loads.
        /// </summary>
        [Test]
        public void FilterReportWithDirectURL() => WebTestRunner.RunTest(driver =>
        {
            // A normal page load comes first; the test then navigates to the full URL below within
            // the same browser session.
            HomePage page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, LIST_PAGE);
            page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
            // The query string names the filter by its data label, with spaces encoded as %20, and
            // appends .Value to set its value. The single expected row below depends on this
            // parameter.
            page.NavigateToURL(JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/StudioH/?FolderId=d14e2793-3f1a-11e8-9bd3-902b34bb47a3&pageName=TextFieldFilterPage&ForceFormat=true&Chrome=Off&First%20Name%20Equals.Value=Lalita");
            page.WaitUntilSpinnerGone();
            // The viewer is looked up after the URL page has loaded, because it belongs to that
            // page and not to the first one.
            ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("746c5c03-8c47-4904-9e51-0999b6d582d8");
            reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportViewerPart.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer part is not loaded with grid view.");
            // One row is expected: only the row that matches the value given in the URL.
            FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), "Fail: ReportViewer column row count does not match when filtering via direct URL");
            reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
            {
                "Lalita"
            }, "Reportviewer does not show expected value when filtering via direct URL");
        });

        /// <summary>
        /// Tests filters on entity-backed reports: a checklist filter, an archived toggle, text
        /// search, created-by-me, a count limit and two numeric filters applied together. Unlike
        /// the other tests it is a plain method body. It runs a synchronous flow with the flag set
        /// to true before starting the browser session, and runs the same flow with the flag false
        /// in the finally block.
        /// </summary>
        [Test]
        public void EntityFiltersTest()
        {
            // Called before RunTest, outside the browser session. The finally block calls the same
            // flow ID with the flag false.
            FlowEngine.StartSyncFlow("a9e0ae46-eb5e-11e9-9c4c-e0d55e923878",new DataPair("isDataAdding",true));
            WebTestRunner.RunTest(driver =>
            {
                // This test uses its own folder ID instead of the shared folder constant.
                HomePage page = new HomePage(driver, "707c579a-e685-11e9-9c41-e0d55e923878", "PageWithRuntimeReportEntityFilter");
                // All three viewers are fetched and set to grid mode up front. Only the last one
                // is waited on here; the others are checked for load just before their first use.
                ReportViewerPart bikeViewerPart = page.GetComponentByID<ReportViewerPart>("4e79fbb2-9a34-40a9-b2d0-2f64071466e6");
                bikeViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerPart = page.GetComponentByID<ReportViewerPart>("c42eb6d6-6f65-4d2e-91a0-6df0e0ae7745");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart noFilterViewer = page.GetComponentByID<ReportViewerPart>("1b42c8c0-2df6-46ef-b2e3-70799b07d5aa");
                noFilterViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                noFilterViewer.ReportViewer.WaitUntilSpinnerGone();
                try
                {
                    FrameworkUnitTestAssertion.Assert(noFilterViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: reportToTestNoFiltersApplied is not loaded with default grid view.");

                    // Select one of the items from the grid we're filtering
                    noFilterViewer.ReportViewer.GridView.SelectRowById("3");

                    // Check that nothing is selected at first
                    GridViewFilterLayer gridViewFilter = noFilterViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The checklist label joins the filter name and its field with ' - ', the
                    // pattern used by every entity filter label in this test.
                    CheckListEditor stateCheckboxList = gridViewFilter.PropertyGrid.GetEditorByDataLabel<CheckListEditor>("State Filter - State");
                    stateCheckboxList.HoverOnEditor();
                    // Nothing is selected before the toggle, so the filtered result depends only
                    // on the one item toggled next.
                    stateCheckboxList.AssertSelectedItemCount(0, "Fail: 0 items expected to be selected");
                    // Now select one item and then filter
                    stateCheckboxList.ToggleSelectionOfItem("Out of stock");
                    stateCheckboxList.AssertSelectedItems(new string[] { "Out of stock" }, "Selected item does not match");

                    gridViewFilter.Apply();
                    page.WaitUntilSpinnerGone();
                    // With one state selected, a single bike model should remain.
                    noFilterViewer.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, new string[]
                    {
                        "Street"
                    }, "Fail: 'Bike Model' Column values are not matching after applying 'State Filter' filter", 10);

                    // Resets this viewer before the test moves on to the bike viewer.
                    noFilterViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    noFilterViewer.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(bikeViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerPart is not loaded with default grid view.");

                    // The unfiltered list of six models for the bike viewer. The limit step later
                    // expects its first four, in this order.
                    string[] bikesNotArchived = new string[]
                    {
                        "Z125 Pro",
                        "Rebel 300/500",
                        "SCR 950",
                        "SuperSport",
                        "Street",
                        "YZF"
                    };

                    bikeViewerPart.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, bikesNotArchived, "Fail : 'Bike Model' Column values are not matching when no runtime filter is applied", 10);

                    gridViewFilter = bikeViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // A BoolEditor is set through Value, not through Text.
                    var archievedCheck = gridViewFilter.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Archived - Show archived");
                    archievedCheck.Value = true;

                    gridViewFilter.Apply();
                    page.WaitUntilSpinnerGone();

                    // Turning on archived gives a single row instead of the six shown by default.
                    bikeViewerPart.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, new string[]
                    {
                        "YZF"
                    }, "Fail: 'Bike Model' Column values are not matching after applying 'Show archived' filter", 10);

                    bikeViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    bikeViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    gridViewFilter = bikeViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    var textSearchBox = gridViewFilter.PropertyGrid.GetEditorByDataLabel<StringEditor>("Text Search - Text");
                    // Lowercase search text. The assertion expects one row, whose Bike Model
                    // differs from the text searched for.
                    textSearchBox.Text = "supersport";

                    gridViewFilter.Apply();
                    page.WaitUntilSpinnerGone();
                    bikeViewerPart.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, new string[]
                    {
                        "YZF"
                    }, "Fail: 'Bike Model' Column values are not matching after applying 'Text Search' filter", 10);

                    bikeViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    bikeViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    gridViewFilter = bikeViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    var createdByMeBox = gridViewFilter.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Created by me - Show created by me");
                    createdByMeBox.HoverOnEditor();
                    createdByMeBox.Value = true;

                    gridViewFilter.Apply();
                    page.WaitUntilSpinnerGone();
                    // Two of the six models are expected for the created-by-me filter.
                    bikeViewerPart.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, new string[]
                    {
                        "Street",
                        "YZF"
                    }, "Fail: 'Bike Model' Column values are not matching after applying 'Show created by me' filter", 10);

                    bikeViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    bikeViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    gridViewFilter = bikeViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    // The DigitsEditor is cleared before its text is set to the number of entities
                    // to keep.
                    var limitBox = gridViewFilter.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Limit to X Entities - Count");
                    limitBox.HoverOnEditor();
                    limitBox.Clear();
                    limitBox.Text = "4";

                    gridViewFilter.Apply();
                    page.WaitUntilSpinnerGone();
                    // A limit of 4 keeps the first four of the six unfiltered rows in their
                    // original order, that is, the baseline list without its last two entries.
                    bikeViewerPart.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, new string[]
                    {
                        "Z125 Pro",
                        "Rebel 300/500",
                        "SCR 950",
                        "SuperSport"
                    }, "Fail: 'Bike Model' Column values are not matching after applying 'Limit to X Entities' filter", 10);

                    // The third viewer is reset before its first filter, so it starts from a known
                    // state.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Confirms the layer opened before two editors are looked up in it.
                    FrameworkUnitTestAssertion.Assert(gridViewFilter.IsFilterLayerDisplayed(10), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    var recentCreatedBox = gridViewFilter.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Recent Created - Recent  Count");
                    // Both editors are filled before a single Apply, so the result reflects a days
                    // value of 100 and a recent count of 2 together.
                    var editedWithinDaysBox = gridViewFilter.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Edited within X days - Days");

                    editedWithinDaysBox.HoverOnEditor();
                    editedWithinDaysBox.Clear();
                    editedWithinDaysBox.Text = "100";

                    recentCreatedBox.HoverOnEditor();
                    recentCreatedBox.Clear();
                    recentCreatedBox.Text = "2";

                    gridViewFilter.Apply();
                    page.WaitUntilSpinnerGone();

                    // Two rows are expected, the same number as the recent count entered.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, new string[]
                    {
                        "Z125 Pro",
                        "Rebel 300/500"
                    }, "Fail: 'Bike Model' Column values are not matching after applying 'Recent Created - Recent  Count' filter", 10);
                }
                finally
                {
                    // The flow runs again with the flag false before the header resets, whether or
                    // not an assertion failed.
                    FlowEngine.StartSyncFlow("a9e0ae46-eb5e-11e9-9c4c-e0d55e923878",new DataPair("isDataAdding",false));
                    // Both viewers that had entity filters applied get their header dialog checked
                    // and reset.
                    bikeViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    // Waits for the reloads started by the resets before the viewer is looked up
                    // again.
                    page.WaitUntilSpinnerGone();
                    // After the resets, the bike viewer is looked up again by the same ID and put
                    // back into grid mode.
                    bikeViewerPart = page.GetComponentByID<ReportViewerPart>("4e79fbb2-9a34-40a9-b2d0-2f64071466e6");
                    bikeViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
    }
}
