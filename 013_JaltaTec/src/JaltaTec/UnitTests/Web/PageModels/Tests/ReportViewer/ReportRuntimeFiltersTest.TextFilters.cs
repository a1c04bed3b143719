 /*
  * Drives a browser through report pages to check that runtime text filters narrow a report
  * viewer's rows and that clearing them brings the rows back. Each test builds a HomePage on the
  * driver from WebTestRunner and looks up report viewer parts by component ID. It then sets a view
  * mode and asserts the unfiltered rows. After that it repeatedly opens a filter layer or dialog,
  * sets or clears editors found by their data label, applies the change and asserts one column
  * against an expected list. Every test resets the report header in a finally block, so the reset
  * runs even when an assertion fails.
  */
 using System;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {

        /// <summary>
        /// Checks a calendar-mode viewer: 6 events in the current month before filtering, and 1
        /// after 'Employee Name Contains' is set to 'Bertram' through the edit dialog. The first
        /// flow runs before navigation, so the page loads against the table that flow prepares.
        /// </summary>
        [Test]
        public void RuntimeFilterWithCalendarAsDefaultView()
        {
            // All browser work happens inside this lambda, and the driver it receives is the one
            // every page model below is built on.
            WebTestRunner.RunTest((driver) =>
            {
                // Prepare the Data base table.
                FlowEngine.Start("ba05db8e-6988-11e8-9c00-902b34b816c8", null);

                // Navigating to the page.
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "RuntimeFilterWithDefaultViews2");

                // Waiting for the page specific spinner to hide if present (with the max time of 5 seconds).
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewerWithRuntimeFilters = homePage.GetComponentByID<ReportViewerPart>("19f0c68d-088f-4c2b-9bd1-76054dd995d1");
                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewerWithDefaultViews = homePage.GetComponentByID<ReportViewerPart>("8e53f4d4-1570-48f8-9a39-f69f438180e5");
                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewerWithDefaultViews2 = homePage.GetComponentByID<ReportViewerPart>("0dcfbf72-2af6-4ce1-844a-c34674d2782d");
                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewerWithDefaultViews3 = homePage.GetComponentByID<ReportViewerPart>("8c1683c6-2359-4180-84e8-ffda6218c7de");

                // The four viewer lookups sit above the try, so if one of them throws, neither the
                // header reset nor the second flow in finally runs.
                try
                {
                    // Setting the view mode of report viewer
                    reportViewerWithRuntimeFilters.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    // Month mode and the en-US culture are set before the load checks and the
                    // event count, because the counts of 6 and later 1 are asserted against the
                    // month grid.
                    reportViewerWithRuntimeFilters.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                    reportViewerWithRuntimeFilters.ReportViewer.CalendarView.Culture = "en-US";
                    // Load is checked in two steps: first that the viewer part exists on the page,
                    // then that its calendar view is the one showing.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRuntimeFilters.ReportViewer.IsReportViewerPartLoaded(),
                        "Fail: defaultViewAsCalendar does not loaded on the page. ");

                    // The failure message prints the current ReportViewMode, so a failed run shows
                    // which view came up instead of the calendar.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithRuntimeFilters.ReportViewer.CalendarView.IsViewLoaded(),
                        $"Fail: Expected default view is not loaded. Expecting default view as 'CalendarView, but getting '{ reportViewerWithRuntimeFilters.ReportViewer.ReportViewMode }' ");

                    // Checking the number of events in the current month.
                    reportViewerWithRuntimeFilters.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(6);


                    // Click on the Edit link.
                    reportViewerWithRuntimeFilters.ReportViewer.RuntimeFilter.ClickOnEditLink();

                    // Select the 'Employee Name Contains' combo editor and set the 'Bertram' value.
                    PropertyGridDialog filtersDialog = reportViewerWithRuntimeFilters.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    // The editor is found by its visible label inside the dialog's property grid,
                    // not by an ID, so the label text must match the report exactly.
                    ComboEditor nameContainsEditor = filtersDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Employee Name Contains");
                    nameContainsEditor.ClickOnDropDownButton().SelectItem("Bertram");
                    // The filter is submitted first; the grid-closed check and the spinner wait
                    // come before the recount so the month is read only after the report
                    // refreshes.
                    filtersDialog.SubmitValueOnPropertyGrid();
                    filtersDialog.PropertyGrid.IsPropertyGridClosed();

                    // Waiting for the spinner to get hide after filtering the report.
                    homePage.WaitUntilSpinnerGone();

                    // Checking the number of events in the current month. After applying filters.
                    reportViewerWithRuntimeFilters.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(1);
                }
                finally
                {
                    // Placed in finally, this reset runs whether or not an assertion above failed.
                    // The second flow is started only after the reset.
                    reportViewerWithRuntimeFilters.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb", null);
                }
            });
        }

        /// <summary>
        /// Checks 'Does Not Contain' on first name and 'Does Not Equal' on last name, first one at
        /// a time, then together, then both cleared.
        /// </summary>
        [Test]
        public void TextDoesNotContainsAndDoesNotEqualsFilterTest()
        {
            string pageName = "DoesNotContainAndDoesNotEqualReportFilter";

            WebTestRunner.RunTest((driver) =>
            {
                // Navigating to the page.
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                // Waiting for the page specific spinner to hide if present (with the max time of 2 seconds).
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("47841eb9-bba2-47ad-88da-5317d20f22f8");

                // Grid mode is needed so GridView can read the First Name column; this line sits
                // outside the try, so a failure here skips the reset.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                try
                {
                    // This five-row baseline is asserted before any filter and again at the end,
                    // where clearing every criterion must bring back exactly this list.
                    string[] expectedValuesBeforeRuntimeFilterIsApplied =
                    {
                        "Mahuna","Thuren","Alena","Arvid","Alena",
                    };
                    // Adding runtime with only one Text Criterion filters set as 'Does Not Contain'.
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValuesBeforeRuntimeFilterIsApplied,
                        "Fail : First Name Column values are not matching when no runtime filter is applied", 5);

                    // ClickOnGridFilter returns the layer whose property grid holds the editors.
                    // Each step sets its editors on the returned layer and calls Apply on that
                    // same layer last.
                    GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    ComboEditor firstNameDoesNotContainEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Does Not Contain");
                    // Trace for 'Does Not Contain' set to 'hu': Mahuna and Thuren both contain
                    // 'hu' and drop out, which leaves Alena, Arvid, Alena as asserted below.
                    firstNameDoesNotContainEditor.ClickOnDropDownButton().SelectItem("hu");
                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Alena", "Arvid","Alena"
                        },
                        "First Name Column values are not matching when 'First Name Does Not Contain' runtime filter  set to : 'hu'.");

                    // Adding runtime with only one Text Criterion filters set as 'Does Not Equal'.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    //Removing existing filter
                    firstNameDoesNotContainEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Does Not Contain").Clear();
                    // The first-name criterion was cleared just above, so this step tests 'Last
                    // Name Does Not Equal' set to 'Dorne' on its own. The expected list loses only
                    // its first row, Mahuna, which leaves four names.
                    ComboEditor lastNameDoesNotEqualEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Last Name Does Not Equal");
                    lastNameDoesNotEqualEditor.ClickOnDropDownButton().SelectItem("Dorne");
                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Thuren", "Alena","Arvid","Alena"
                        },
                        "First Name Column values are not matching when 'Last Name Does Not Equal' runtime filter set to : 'Dorne'.");

                    // Adding runtime with Text Criterion filters set as 'Does Not Contain' And 'Does Not Equal'.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();

                    //Removing existing filter
                    firstNameDoesNotContainEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Does Not Contain");
                    // Only the last-name editor is cleared here; both editors are then set afresh
                    // below, so the combined step writes both values itself.
                    lastNameDoesNotEqualEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Last Name Does Not Equal").Clear();

                    // Setting First name  'Does Not Contian' criterion .
                    firstNameDoesNotContainEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Does Not Contain");
                    firstNameDoesNotContainEditor.ClickOnDropDownButton().SelectItem("hu");
                    // Setting Last Name 'Does not equal' criterion .
                    lastNameDoesNotEqualEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Last Name Does Not Equal");
                    lastNameDoesNotEqualEditor.ClickOnDropDownButton().SelectItem("Dorne");

                    // Combined trace: 'hu' removes Mahuna and Thuren, and 'Dorne' would remove
                    // Mahuna again. So the same three rows remain as with the first-name filter
                    // alone.
                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Alena","Arvid","Alena"
                        },
                        "First Name Column values are not matching when ''First Name Does Not Contain'' runtime filter set to : 'hu' and 'Last Name Does Not Equal' runtime filter set to : 'Dorne'.");

                    // Removing all the Text Criteria from the First Name and Last Name.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Both editors are cleared before a single Apply. The baseline list should
                    // return, and the check after it expects the filter holder to be hidden once
                    // no runtime filter has a value.
                    firstNameDoesNotContainEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Does Not Contain").Clear();
                    lastNameDoesNotEqualEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Last Name Does Not Equal").Clear();

                    filterLayer.Apply();
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValuesBeforeRuntimeFilterIsApplied,
                        "Fail :First Name Column values are not matching when all runtime filters are removed.", 10);
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.RuntimeFilter.IsFilterHolderDisplayed() == false,
                        "Fail: Filter holder is visible even no value set for runtime filters.");
                }
                finally
                {
                    // Resets the report header whether or not an assertion in the try failed.
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Tests list filters, which take string arrays through StringArrayEditor rather than a
        /// single combo pick. It runs 'Is In List' and 'Is Not In List' alone, then together, then
        /// both cleared.
        /// </summary>
        [Test]
        public void IsInListAndNotInListFilterTest()
        {
            string pageName = "IsInListAndNotInListReportFilter";

            WebTestRunner.RunTest((driver) =>
            {
                // Navigating to the page.
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                // Waiting for the page specific spinner to hide if present (with the max time of 5 seconds).
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("33a265a4-677c-4605-8263-592aa4235f4f");

                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                try
                {
                    string[] expectedValues =
                    {
                        "Mahuna", "Thuren","Alena","Arvid","Alena"
                    };
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValues,
                        "Fail : First Name Column values are not matching when no runtime filter is applied", 5);

                    // Adding runtime filter by setting the Text 'IsInList' as 'Mahuna' & 'Thuren' from StringArrayEditor.
                    GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Setting Text to two names keeps only rows whose First Name is one of them,
                    // so the grid should show only Mahuna and Thuren.
                    StringArrayEditor firstNameIsInListEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("First Name Is In List");
                    firstNameIsInListEditor.Text = new string[] { "Mahuna", "Thuren" };
                    filterLayer.Apply();
                    // In this test every Apply is followed by a page-level spinner wait before the
                    // grid is read.
                    homePage.WaitUntilSpinnerGone();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Mahuna", "Thuren"
                        },
                        "First Name Column values are not matching when runtime filter set to : Text IsInList set to :'Mahuna' & 'Thuren'.");

                    // Removing existing First Name IsInList filter values
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The list editor is fetched again from the newly opened layer and cleared, so
                    // the next step tests 'Is Not In List' by itself.
                    firstNameIsInListEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("First Name Is In List");
                    firstNameIsInListEditor.Clear();

                    //Adding runtime filter by setting the Text 'IsNotInList' as 'Dorne' & 'Kessel'.
                    StringArrayEditor lastNameIsNotInListEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Last Name Is Not In List");
                    // Excluding last names Dorne and Kessel removes the Mahuna row and the first
                    // Alena row from the baseline, so the expected rows are Thuren, Arvid, Alena.
                    lastNameIsNotInListEditor.Text = new string[] { "Dorne", "Kessel" };
                    filterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Thuren","Arvid","Alena"
                        },
                        "First Name Column values are not matching when runtime filter set to : Text IsNotInList set to :'Dorne' & 'Kessel'.");

                    // Adding runtime filter by setting the Text 'IsInList' as 'Mahuna' & 'Thuren' and Text 'IsNotInList' as 'Dorne' & 'Kessel'.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    firstNameIsInListEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("First Name Is In List");
                    firstNameIsInListEditor.Text = new string[] { "Mahuna", "Thuren" };
                    lastNameIsNotInListEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Last Name Is Not In List");
                    // The editor is cleared before the same two names are written again, so its
                    // value comes only from this assignment.
                    lastNameIsNotInListEditor.Clear();
                    lastNameIsNotInListEditor.Text = new string[] { "Dorne", "Kessel" };
                    // Intersection trace: 'Is In List' keeps Mahuna and Thuren, and 'Is Not In
                    // List' then removes Mahuna's row, so only Thuren remains.
                    filterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Thuren"
                        },
                        "First Name Column values are not matching when runtime filter set to : Text 'IsInList' set to:'Mahuna' & 'Thuren' and Text 'IsNotInList' set to :'Dorne' & 'Kessel'.");

                    // Removing all the Text Criteria from the First Name and Last Name.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Both list editors are cleared on one layer before a single Apply, and the
                    // full baseline is expected back.
                    firstNameIsInListEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("First Name Is In List");
                    firstNameIsInListEditor.Clear();
                    lastNameIsNotInListEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Last Name Is Not In List");
                    lastNameIsNotInListEditor.Clear();

                    filterLayer.Apply();
                    homePage.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValues,
                        "Fail :First Name Column values are not matching when all runtime filters are removed.");

                }
                finally
                {
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Tests 'Starts With' and 'Ends With' on First Name with the letter 'a', alone and
        /// together. It also sets a typed two-letter prefix, then clears everything.
        /// </summary>
        [Test]
        public void StartsWithAndEndsWithFilter()
        {
            string pageName = "TextStartsWithAndEndsWithTestPage";

            WebTestRunner.RunTest((driver) =>
            {
                // Navigating to the page.
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                // Waiting for the page specific spinner to hide if present (with the max time of 5 seconds).
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("5fddff11-c637-4351-8ae6-0c7a8395f894");

                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Here the part's own spinner is awaited after the view switch, before the
                // baseline is read.
                reportViewer.WaitUntilSpinnerGone();

                try
                {
                    string[] expectedValues =
                    {
                        "Mahuna", "Thuren","Alena","Arvid","Alena"
                    };
                    // Adding runtime with only one Text Criterion filters set as 'Starts With'.
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValues,
                        "Fail : First Name Column values are not matching when no runtime filter is applied", 10);

                    GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    ComboEditor firstNameStartsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Starts With");
                    // A lowercase 'a' is expected to keep Alena, Arvid, Alena, which all begin
                    // with a capital A. So the test expects this match to ignore case.
                    firstNameStartsWithEditor.ClickOnDropDownButton().SelectItem("a");
                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Alena", "Arvid","Alena"
                        },
                        "First Name Column values are not matching when 'First Name Starts With'  runtime filter  set to : 'a'.", 10);

                    // Adding runtime with only one Text Criterion filters set as 'Ends With'.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    //Removing existing filter
                    firstNameStartsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Starts With").Clear();

                    ComboEditor firstNameEndsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Ends With");
                    // With 'Starts With' cleared, 'Ends With' set to 'a' keeps Mahuna, Alena,
                    // Alena; Thuren and Arvid end in other letters.
                    firstNameEndsWithEditor.ClickOnDropDownButton().SelectItem("a");
                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Mahuna","Alena","Alena"
                        },
                        "First Name Column values are not matching when 'First Name Ends With'  runtime filter  set to : 'a'.", 10);

                    // Adding runtime with Text Criterion filters set as 'Starts With' And 'Ends With'.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();

                    //Removing existing filter
                    firstNameStartsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Starts With");
                    // 'Starts With' is only fetched again and 'Ends With' is cleared; both are
                    // then set to 'a', and their intersection is the two Alena rows.
                    firstNameEndsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Ends With").Clear();

                    // Setting First name  'Starts With' criterion .
                    firstNameStartsWithEditor.ClickOnDropDownButton().SelectItem("a");
                    // Setting First name 'End With' criterion .
                    firstNameEndsWithEditor.ClickOnDropDownButton().SelectItem("a");

                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Alena", "Alena"
                        },
                        "First Name Column values are not matching when 'First Name Starts With' and 'First Name Ends With'  runtime filter  set to : 'a'.", 10);

                    // Removing all the Text Criteria from the First Name and Last Name.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    firstNameStartsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Starts With").Clear();
                    firstNameEndsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Ends With").Clear();

                    // After both editors are cleared, 'ma' is typed into the field instead of
                    // picked from the drop-down. Tabout then moves focus out of the field before
                    // Apply. Only Mahuna starts with 'ma'.
                    firstNameStartsWithEditor.AppendText("ma");
                    firstNameStartsWithEditor.Tabout();

                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Mahuna"
                        },
                        "First Name Column values are not matching when 'First Name Starts With' runtime filter  set to : 'ma'.", 10);

                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Clearing the one remaining criterion and applying should restore the
                    // baseline of five names.
                    firstNameStartsWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Starts With").Clear();


                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValues,
                        "Fail :First Name Column values are not matching when all runtime filters are removed.", 10);
                }
                finally
                {
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Tests 'Does Not Start With' and 'Does Not End With' on First Name, using plain
        /// StringEditor fields set through Text.
        /// </summary>
        [Test]
        public void DoesNotStartAndEndWithFilter()
        {
            string pageName = "TextDoesNotStartAndEndWithTestPage";
            WebTestRunner.RunTest((driver) =>
            {
                // Navigating to the page.
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);

                // Waiting for the page specific spinner to hide if present.
                homePage.WaitForPortalSpinner();

                // Grabbing the report viewer by its component ID.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("3c29d668-67df-4277-9764-4f9a1bbdf1b4");

                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part's spinner is awaited after switching to grid mode so the baseline
                // assertion reads the loaded rows.
                reportViewer.WaitUntilSpinnerGone();

                try
                {
                    string[] expectedValues =
                    {
                        "Mahuna", "Thuren","Alena","Arvid","Alena"
                    };
                    // Adding runtime with only one Text Criterion filters set as 'Does Not Start With'.
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValues,
                        "Fail : First Name Column values are not matching when no runtime filter is applied", 5);

                    GridViewFilterLayer filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    StringEditor firstNameDoesNotStartWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Does Not Start With");
                    // A capital 'A' removes Alena, Arvid and Alena, which leaves Mahuna and
                    // Thuren.
                    firstNameDoesNotStartWithEditor.Text = "A";

                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Mahuna", "Thuren"
                        },
                        "First Name Column values are not matching when 'First Name Does Not Start With' runtime filter  set to : 'A'.");

                    // Adding runtime with only one Text Criterion filters set as 'Does Not End With'.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    //Removing existing filter
                    firstNameDoesNotStartWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Does Not Start With");
                    // The editor is cleared so the next step tests 'Does Not End With' alone.
                    // There 'A' removes Mahuna and both Alena rows, lowercase endings included,
                    // which leaves Thuren and Arvid.
                    firstNameDoesNotStartWithEditor.Clear();

                    StringEditor firstNameDoesNotEndWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Does Not End With");
                    firstNameDoesNotEndWithEditor.Text = "A";
                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Thuren", "Arvid"
                        },
                        "First Name Column values are not matching when 'First Name Does Not End With' runtime filter  set to : 'A'.");

                    // Adding runtime with two Text Criteria filters set as 'Does Not Start With' and 'Does Not End With'.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    firstNameDoesNotStartWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Does Not Start With");
                    firstNameDoesNotStartWithEditor.Text = "A";

                    firstNameDoesNotEndWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Does Not End With");
                    // The end-with editor is cleared and set again to 'A'. Combined with 'Does Not
                    // Start With' set to 'A', only Thuren passes both exclusions.
                    firstNameDoesNotEndWithEditor.Clear();
                    firstNameDoesNotEndWithEditor.Text = "A";
                    filterLayer.Apply();


                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
                        {
                            "Thuren"
                        },
                        "First Name Column values are not matching when 'First Name Does Not Start With' runtime filter  set to : 'A' and 'First Name Does Not End With' runtime filter set to : 'A'.");

                    // Removing all the Text Criteria.
                    filterLayer = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    firstNameDoesNotStartWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Does Not Start With");
                    firstNameDoesNotStartWithEditor.Clear();
                    firstNameDoesNotEndWithEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Does Not End With");
                    firstNameDoesNotEndWithEditor.Clear();
                    // Tabout moves focus out of the last cleared field before Apply, and the full
                    // baseline is then expected.
                    firstNameDoesNotEndWithEditor.Tabout();

                    filterLayer.Apply();

                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedValues,
                        "First Name Column values are not matching when 'First Name Does Not Start With' runtime filter  set to : 'A'.");
                }
                finally
                {
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Works against a page in its own folder ID. The single-row results it expects show that
        /// '*' and '(' are matched as plain characters: '*' returns only the Asterisk row, not
        /// every row.
        /// </summary>
        [Test]
        public void FilteringWithSpecialCharacter()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage page = new HomePage(driver, "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "PageContainingReportWithSpecialCharacters");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart report = page.GetComponentByID<ReportViewerPart>("74d6ddaa-e54c-4f18-aa5a-c5680681212e");
                report.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Both the viewer part and its grid view must be loaded before any filter is set.
                FrameworkUnitTestAssertion.Assert(report.ReportViewer.IsReportViewerPartLoaded(),
                    "Report viewer with 'PageContainingReportWithSpecialCharacters' is not loaded");
                FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.IsViewLoaded(),
                    "Report viewer with 'PageContainingReportWithSpecialCharacters' not loaded with Grid View as default.");

                try
                {
                    // Filtering with special character 'Asterisk' set as criterion to the 'Character Equals' runtime filter.
                    GridViewFilterLayer filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    StringEditor stringEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Character Equals");
                    // The editor is cleared before Text is set, so the criterion holds only the
                    // new character.
                    stringEditor.Clear();
                    stringEditor.Text = "*";

                    filterLayer.Apply();
                    // The page spinner is awaited after Apply so the columns are read from the
                    // filtered result.
                    page.WaitUntilSpinnerGone();

                    // Each result is checked in two columns, the character and its name, so the
                    // match is confirmed against both.
                    report.ReportViewer.GridView.AssertColumnValues("Character", 0, new string[] {"*"},
                        "Character column values are not matching when runtime filter 'Character Equals' set to :'*'");
                    report.ReportViewer.GridView.AssertColumnValues("Char Name", 1, new string[] { "Asterisk" },
                        "Char Name column values are not matching when runtime filter 'Character Equals' set to :'*'");

                    // Filtering with special character 'Grave accent (backtick)' set as criterion to the 'Char Name Contains' runtime filter.
                    filterLayer = report.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // 'Character Equals' is cleared in the same layer before 'Char Name Contains'
                    // is set. So only the '(' criterion applies, and the one matching row is the
                    // one whose name holds the parenthesis.
                    stringEditor = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Character Equals");
                    stringEditor.Clear();

                    StringEditor stringEditorSecond = filterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Char Name Contains");
                    stringEditorSecond.Clear();
                    stringEditorSecond.Text = "(";

                    filterLayer.Apply();
                    page.WaitUntilSpinnerGone();

                    report.ReportViewer.GridView.AssertColumnValues("Character", 0, new string[] { "`" },
                        "Character column values are not matching when runtime filter 'Char Name Contains' set to :'('");
                    report.ReportViewer.GridView.AssertColumnValues("Char Name", 1, new string[] { "Grave accent (backtick)" },
                        "Char Name column values are not matching when runtime filter 'Char Name Contains' set to :'('");
                }
                finally
                {
                    // Resets the report header whether or not an assertion above failed.
                    report.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
