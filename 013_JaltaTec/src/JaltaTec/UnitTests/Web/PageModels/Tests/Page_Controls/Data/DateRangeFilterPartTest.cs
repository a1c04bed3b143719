/*
 * Drives a browser through WebTestRunner to check date range filter parts on portal pages in one
 * folder. BasicPropertyTest reads seven differently configured parts on one page and checks their
 * layout and style settings. The other tests start flows through FlowEngine, load a page and
 * switch a report viewer to grid mode. They then pick date ranges on a part, in the navigation bar
 * or in a slider, and compare grid rows or slider values with the chosen range. Flows started with
 * 'Add Or Remove' true are run again with false in finally blocks, so the removal runs whether or
 * not an assertion fails. SelectFilterOption bundles the open, select, apply and breadcrumb check
 * for the navigation bar filter.
 */
using JaltaTec.UnitTests.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Decisions.UnitTests.Web.PageModels.Common;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data
{
    /// <summary>
    /// Grouped under the 'Page Controls' category of framework unit tests.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class DateRangeFilterPartTest : BaseUnitTest
    {
        /// <summary>
        /// Every HomePage in this fixture is opened from this folder id, with the page name given
        /// separately, so all pages and component ids used below must live under this folder.
        /// </summary>
        const string FOLDER_ID = "73566ea4-08fe-11e9-b148-e0d55e9239a6";

        /// <summary>
        /// Checks that each part reflects one configured property: part type, initial visibility,
        /// initial enable state, title bar size, hidden title bar, CSS class styles and help
        /// message.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // The delegate receives the RemoteWebDriver that WebTestRunner hands in, and every
            // page object below is built on it.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, "BasicPropertyTestPage");
                // Passes a five second span to the spinner wait, so the id lookups below run after
                // the page has loaded.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Seven parts on the same page, each set up with one different property value; the
                // variable names tell which setting each one is expected to show.
                DateRangeFilterPart dateRangeFilterPartAsBaseContent = homePage.GetComponentByID<DateRangeFilterPart>("a7f3f1c1-92a4-4b70-88cc-1d4373b30c3f");
                DateRangeFilterPart dateRangeFilterPartAsContainer = homePage.GetComponentByID<DateRangeFilterPart>("d637e201-233c-4fca-b8f8-5a2d646944a0");
                DateRangeFilterPart dateRangeFilterPartInitiallyHidden = homePage.GetComponentByID<DateRangeFilterPart>("a8c57f84-a426-4530-9fbf-d11e2d2eae24");
                DateRangeFilterPart dateRangeFilterPartInitiallyDisable = homePage.GetComponentByID<DateRangeFilterPart>("74422b76-e5b0-4b97-b709-a287ae979867");
                DateRangeFilterPart dateRangeFilterPartWithChromelessType = homePage.GetComponentByID<DateRangeFilterPart>("5e94d654-afd1-4f1a-9e63-e650f5ac465f");
                DateRangeFilterPart dateRangeFilterPartWithHiddenTitleBar = homePage.GetComponentByID<DateRangeFilterPart>("5b1dc55f-079c-4d0e-b42d-084ad32997b1");
                DateRangeFilterPart dateRangeFilterPartWithCSSStyle = homePage.GetComponentByID<DateRangeFilterPart>("b975ca33-00bc-4dae-be6e-0c208bc7095b");

                // Part type checks cover four of the parts; the 'Child' type is expected on the
                // part that is also set to start disabled.
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for dateRangeFilterPartAsBaseContent");
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for dateRangeFilterPartAsContainer");
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for dateRangeFilterPartInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartWithChromelessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for dateRangeFilterPartWithChromolessType");

                // Visibility and enable state are checked in pairs, one part with the setting on
                // and one with it off, so a part that ignored the setting would fail one side of
                // the pair.
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartAsBaseContent.IsVisible, "Fail: dateRangeFilterPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!dateRangeFilterPartInitiallyHidden.IsVisible, "Fail: dateRangeFilterPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartAsContainer.IsEnable, "Fail: dateRangeFilterPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!dateRangeFilterPartInitiallyDisable.IsEnable, "Fail: dateRangeFilterPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // Title bar size is checked twice per part: once through the IsTitleBarSmall flag
                // and once through AssertTitleBarStyle, which compares against a TitleBarStyle
                // value.
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartAsBaseContent.Header.IsTitleBarSmall, "Fail: dateRangeFilterPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                dateRangeFilterPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!dateRangeFilterPartAsContainer.Header.IsTitleBarSmall, "Fail: dateRangeFilterPartAsContainer does not obey 'Use Small TitleBar' property as false");
                dateRangeFilterPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // The disabled part also serves as the case where the title bar is not hidden.
                FrameworkUnitTestAssertion.Assert(!dateRangeFilterPartInitiallyDisable.Header.IsTitleBarHidden, "Fail: TitleBar on dateRangeFilterPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on dateRangeFilterPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // Each AssertContainerStyle call names one CSS property and the exact string
                // expected for it on the part's container, so expected strings must match the form
                // the browser reports, such as rgba text for colors and a pixel unit for widths.
                dateRangeFilterPartWithCSSStyle.AssertContainerStyle("background-color", "rgba(173, 216, 230, 1)", "Fail: Given background-color via CSS class is not applied on dateRangeFilterPartWithCSSStyle's container.");
                dateRangeFilterPartWithCSSStyle.AssertContainerStyle("border-style", "solid", "Fail: Given border-style via CSS class is not applied on dateRangeFilterPartWithCSSStyle's container.");
                dateRangeFilterPartWithCSSStyle.AssertContainerStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Given border-color via CSS class is not applied on dateRangeFilterPartWithCSSStyle's container.");
                dateRangeFilterPartWithCSSStyle.AssertContainerStyle("border-width", "2px", "Fail: Given border-width via CSS class is not applied on dateRangeFilterPartWithCSSStyle's container.");
                dateRangeFilterPartWithCSSStyle.AssertContainerStyle("color", "rgba(255, 0, 0, 1)", "Fail: Given color via CSS class is not applied on dateRangeFilterPartWithCSSStyle's container.");

                // The help message is compared with ==, an exact ordinal string match, and the
                // failure text shows both the expected and the actual value.
                FrameworkUnitTestAssertion.Assert(dateRangeFilterPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on dateRangeFilterPartAsBaseContent. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + dateRangeFilterPartAsBaseContent.HelpMessage + "'");
            });
        }

        /// <summary>
        /// Checks a date range filter part and the navigation bar date range filter against the
        /// rows a report viewer shows in grid mode, covering fixed, relative and custom ranges.
        /// </summary>
        [Test]
        [SuppressMessage("Style", "IDE0007:Use implicit type", Justification = "<Pending>")]
        public void DateRangeFilterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The try/finally makes the flow start at the end run even when an assertion or
                // page lookup throws.
                try
                {
                    // Started before the page loads, so this flow is already running before the
                    // grid is first read.
                    FlowExecutionStateInstruction state = FlowEngine.Start("0160324a-08d5-11e9-b147-e0d55e9239a6");

                    HomePage homePage = new HomePage(driver, FOLDER_ID, "DateRangeFilterTestPage");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("43c07c8d-2c6c-418f-9ca0-009a52d5c63a");
                    // Grid mode is set before any GridView call, because every column and cell
                    // read below goes through the grid view.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    DateRangeFilterPart dateRangeFilterPart = homePage.GetComponentByID<DateRangeFilterPart>("c72b7a2b-6652-4737-9a4d-96385c259451");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer with data view is not loaded, by default");
                    // Column names are checked first so the 'Dob' and 'Employee Name' lookups
                    // below refer to columns that exist.
                    string[] expectedColumnNames = { "Employee Name", "City", "Dob" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: Not getting expected column names on reportViewer");

                    //Select filter with fixed date range values and assert the values from report viewer
                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastYear);
                    // Waiting for the report viewer spinner after a selection keeps the grid reads
                    // from picking up rows from the previous filter.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // A fixed last year choice is expected to show up in the control as the three
                    // option labels 'Other', 'Previous' and 'Year'.
                    dateRangeFilterPart.DateRangeControl.AssertSelectedDateRangeOptions(new string[] { "Other", "Previous", "Year" });
                    // Reads the Dob cell texts with the second argument 2; StringToDateTime turns
                    // them into DateTime values that the range assertion below can compare.
                    string[] employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    DateTime[] empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInLastYear(empDobValues);
                    // Custom range from now to two days ahead; the expected list holds two
                    // employee names, which depends on the Dob data behind this page.
                    dateRangeFilterPart.DateRangeControl.SelectCustomDateRange(DateTime.Now, DateTime.Now.AddDays(2));
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[] { "Amitabh", "Rahul" }, "Fail : Employee name value does not matched to expected valued when filtering with Custom filter.");

                    //Select filter with relative date range values and assert the values from report viewer
                    SelectFilterOption(homePage, DateRangeTypes.LastQuarter, "Last Quarter");
                    // The grid of the same report viewer is read after the navigation bar filter
                    // is set, so this checks that the report follows the top bar filter as well as
                    // the part.
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDateInLastQuarter(empDobValues);

                    // Reopening the navigation layer checks that it still shows the quarter choice
                    // as 'Other', 'Previous', 'Quarter'; Apply closes it before the next
                    // SelectFilterOption call opens it again.
                    homePage.TopBar.NavigationBar.DateRangeFilter.OpenLayer();
                    homePage.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.AssertSelectedDateRangeOptions(new string[] { "Other", "Previous", "Quarter" });
                    homePage.TopBar.NavigationBar.DateRangeFilter.Apply();

                    SelectFilterOption(homePage, DateRangeTypes.Today, "Today");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // 'Today' is expected to leave a single row, whose name is the first of the
                    // two from the custom range check.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[] { "Amitabh" }, "Fail : Employee name value does not matched to expected valued when filtering with 'Today' filter from bead crumb.");

                    // Each remaining relative range follows the same steps: set it in the
                    // navigation bar, read and parse the Dob cells, then call the matching Assert
                    // method on the part.
                    SelectFilterOption(homePage, DateRangeTypes.ThisWeek, "This Week");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInThisWeek(empDobValues);

                    SelectFilterOption(homePage, DateRangeTypes.LastWeek, "Last Week");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInLastWeek(empDobValues);

                    SelectFilterOption(homePage, DateRangeTypes.ThisMonth, "This Month");
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInThisMonth(empDobValues);

                    SelectFilterOption(homePage, DateRangeTypes.LastMonth, "Last Month");
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInLastMonth(empDobValues);

                    SelectFilterOption(homePage, DateRangeTypes.ThisQuarter, "This Quarter");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInThisQuarter(empDobValues);

                    SelectFilterOption(homePage, DateRangeTypes.ThisYear, "This Year");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInThisYear(empDobValues);

                    SelectFilterOption(homePage, DateRangeTypes.LastYear, "Last Year");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    dateRangeFilterPart.AssertDatesInLastYear(empDobValues);

                    //Select filter with custom date range values and assert the values from report viewer
                    DateTime startDate = DateTime.Now;
                    // The culture comes from the part's Culture string, so the short date strings
                    // below use that culture's pattern; for en-US the short pattern is M/d/yyyy.
                    var culture = new CultureInfo(dateRangeFilterPart.Culture);
                    var formattedStartDate = startDate.ToString(culture.DateTimeFormat.ShortDatePattern, culture);

                    DateTime endDate = DateTime.Now.AddDays(1);
                    var formattedEndDate = endDate.ToString(culture.DateTimeFormat.ShortDatePattern, culture);
                    homePage.TopBar.NavigationBar.DateRangeFilter.OpenLayer();
                    // This custom range, set through the navigation bar, covers today and
                    // tomorrow, and the same two names as the earlier part-level custom range are
                    // expected.
                    homePage.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.SelectCustomDateRange(startDate, endDate);
                    homePage.TopBar.NavigationBar.DateRangeFilter.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Employee Name", 0, new string[] { "Amitabh", "Rahul" }, "Fail : Employee name value does not matched to expected valued when filtering with Custom filter from bead crumb.");
                }
                finally
                {
                    // Runs after every outcome of the body, with a different flow id from the one
                    // started at the top.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }
            });
        }

        /// <summary>
        /// Checks month, year and week ranges on the filter part against entity names that
        /// ReportingTests computes for the current date.
        /// </summary>
        [Test]
        [SuppressMessage("Style", "IDE0007:Use implicit type", Justification = "<Pending>")]
        public void WeekAndMonthAndYearFilters()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Runs before the page loads with 'Add Or Remove' true; the same flow is run
                    // with false both further down and in the finally block.
                    FlowEngine.StartSyncFlow("299963b3-bb9e-11ea-950b-1c1b0d5450bd", new DataPair("Add Or Remove", true));
                    HomePage homePage = new HomePage(driver, FOLDER_ID, "DateRangeFilterTesting");
                    homePage.WaitForPortalSpinner();
                    // SetMode returns the part, so the lookup and the switch to grid mode happen
                    // in one expression.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("e2743400-0e84-4ddc-a912-38c9bdcb6b58").SetMode(ReportViewMode.Grid);
                    DateRangeFilterPart dateRangeFilterPart = homePage.GetComponentByID<DateRangeFilterPart>("4af8ce2e-78c6-45b3-b881-376d830b0c24");
                    // Waiting on the filter part's spinner lets the control settle before the
                    // first range is picked.
                    dateRangeFilterPart.WaitUntilSpinnerGone();
                    (string[], string[], string[], string[], string[]) tuple = ReportingTests.GenerateExpectedValuesForMonthAndYearFilters();
                    // Tuple items are unpacked in order; each array goes to one of the assertions
                    // below, so the order of the tuple decides which assertion gets which names.
                    string[] everyMonthEntityNames = tuple.Item1;
                    string[] firstHalfOfTheCurrentYearEntityNames = tuple.Item2;
                    string[] lastHalfOfTheCurrentYearEntityNames = tuple.Item3;
                    string[] thisMonthEntityNames = tuple.Item4;
                    string[] nextMonthEntityNames = tuple.Item5;

                    // Each range below is picked on the part's own control, followed by a wait on
                    // the report viewer part and an exact check of the 'Entity Name' column.
                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastMonth);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, everyMonthEntityNames, "");

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisMonth);
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Two fixed names are expected here instead of an array from the tuple.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, new string[] { "This Month 1", "This Month 2" }, "");

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.NextMonth);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, firstHalfOfTheCurrentYearEntityNames, "");


                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastYear);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, lastHalfOfTheCurrentYearEntityNames, "");

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisYear);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, nextMonthEntityNames, "");

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.NextYear);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, thisMonthEntityNames, "");

                    // The month and year flow is run with false before the week flow adds its
                    // rows, so the week assertions below run without the month and year rows.
                    FlowEngine.StartSyncFlow("299963b3-bb9e-11ea-950b-1c1b0d5450bd", new DataPair("Add Or Remove", false));

                    //Get this week, previous week and next week test values.
                    FlowEngine.StartSyncFlow("bccc179e-c7fd-11ea-950b-1c1b0d5450bd", new DataPair("Add Or Remove", true), new DataPair("First Day of Week", DateRangeHelper.ThisWeek.Item1));
                    (string[], string[], string[]) tupleValues = ReportingTests.GenerateExpectedValuesForWeeksFilter();
                    // These arrays are unpacked after the week flow has run with
                    // DateRangeHelper.ThisWeek.Item1 passed as 'First Day of Week'.
                    string[] previousWeekEntityNames = tupleValues.Item1;
                    string[] nextWeekEntityNames = tupleValues.Item2;
                    string[] thisWeekEntityNames = tupleValues.Item3;
                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastWeek);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, previousWeekEntityNames, "");

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisWeek);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, thisWeekEntityNames, "");

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.NextWeek);
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, nextWeekEntityNames, "");
                }
                finally
                {
                    // Removal with false is repeated here so the month and year rows are also
                    // cleared when an assertion above fails. When the earlier removal already ran,
                    // this call runs a second time. The week rows are removed the same way.
                    FlowEngine.StartSyncFlow("299963b3-bb9e-11ea-950b-1c1b0d5450bd", new DataPair("Add Or Remove", false));
                    // ThisWeek.Item1 is read again here rather than saved from the add, so removal
                    // gets the value current at cleanup time.
                    FlowEngine.StartSyncFlow("bccc179e-c7fd-11ea-950b-1c1b0d5450bd", new DataPair("Add Or Remove", false), new DataPair("First Day of Week", DateRangeHelper.ThisWeek.Item1));
                }
            });
        }

        /// <summary>
        /// Checks previous, current and next quarter on the filter part, using the same page and
        /// component ids as WeekAndMonthAndYearFilters.
        /// </summary>
        [Test]
        public void QuarterFilters()
        {
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    //Get Previous and next quarter test cases.
                    FlowEngine.StartSyncFlow("0ad1e9e5-6139-11eb-96e5-1c1b0d5450bd", new DataPair("Add Or Remove", true));

                    HomePage homePage = new HomePage(driver, FOLDER_ID, "DateRangeFilterTesting");

                    homePage.WaitForPortalSpinner();
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("e2743400-0e84-4ddc-a912-38c9bdcb6b58").SetMode(ReportViewMode.Grid);
                    DateRangeFilterPart dateRangeFilterPart = homePage.GetComponentByID<DateRangeFilterPart>("4af8ce2e-78c6-45b3-b881-376d830b0c24");
                    dateRangeFilterPart.WaitUntilSpinnerGone();

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.LastQuarter);
                    reportViewerPart.WaitUntilSpinnerGone();
                    string[] employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    DateTime[] empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    // The static DateRangeHelper assertions are used here in place of the part's
                    // own Assert methods used in DateRangeFilterTest.
                    DateRangeHelper.AssertDateInLastQuarter(empDobValues);

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.ThisQuarter);
                    reportViewerPart.WaitUntilSpinnerGone();
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    DateRangeHelper.AssertDatesInThisQuarter(empDobValues);

                    dateRangeFilterPart.DateRangeControl.SelectDateRange(DateRangeTypes.NextQuarter);
                    reportViewerPart.WaitUntilSpinnerGone();
                    employeeDOBValues = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Dob", 2);
                    empDobValues = dateRangeFilterPart.StringToDateTime(employeeDOBValues);
                    DateRangeHelper.AssertDateInNextQuarter(empDobValues);
                }
                finally
                {
                    // Runs the quarter flow with false whether or not the checks above passed.
                    FlowEngine.StartSyncFlow("0ad1e9e5-6139-11eb-96e5-1c1b0d5450bd", new DataPair("Add Or Remove", false));
                }
            });
        }


        /// <summary>
        /// Sets a custom range on a filter inside a slider opened by a flow run from the list page,
        /// then checks the values the slider shows after Run.
        /// </summary>
        [Test]
        public void CustomSourceDateTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();

                // Runs the 'Run Flow' action on the list row with this exact name, spelled as the
                // row is named.
                homePage.ListPageGridView.ExecuteActionForRow("DateRangeFilter_CustomeSourceDate", "Run Flow");
                var slider = new Slider(homePage);
                slider.AssertSliderDisplayed(true, "After running a flow,");

                // The DateRangeFilter is built on the slider, so it works on the filter inside
                // that slider rather than the one in the top bar.
                var dateRangeFilter = new DateRangeFilter(slider);
                dateRangeFilter.OpenLayer();
                FrameworkUnitTestAssertion.Assert(dateRangeFilter.DateRangeFilterLayer.IsDisplayed(5), "Fail: Filter layer is not displayed after clicking on date range filter open button.");

                // A span from the first to the last day of one non-leap year; counting both end
                // days gives 365, while subtracting the two dates alone gives 364.
                var expectedStartDate = new DateTime(2021, 1, 1);
                var expectedEndDate = new DateTime(2021, 12, 31);
                dateRangeFilter.DateRangeFilterLayer.SelectCustomDateRange(expectedStartDate, expectedEndDate);
                dateRangeFilter.Apply();

                // After Apply, the breadcrumb for a custom choice is expected to read 'Custom Date
                // Range'.
                FrameworkUnitTestAssertion.Assert(dateRangeFilter.IsCorrectFilterSelected("Custom Date Range", 10), "Fail: Selected filter option for date range is not displayed on breadcrumb. Expected 'Custom Date Range', Getting " + dateRangeFilter.SelectedFilter);

                slider.Run();
                homePage.WaitUntilSpinnerGone();

                // A new Slider object is built after Run so the lookups below go through the
                // slider shown after the run.
                slider = new Slider(homePage);
                slider.AssertSliderDisplayed(true, "After giving input data and clicking on 'Run' button,");
                var sliderSD = slider.GetComponentByID<SilverDatePicker>("f21eac72-2e4c-41b3-9877-bcb84398f405");
                var sliderEndDate = slider.GetComponentByID<SilverNumberBox>("bfe36d05-f455-439e-8afe-38f95f8a2a89");
                // The number box is expected to read '365', the inclusive day count of the chosen
                // range.
                sliderEndDate.AssertUntilTextMatch("365", $"Fail: Not getting expected number of days when selected custom date range with start date as '{expectedStartDate}' and end date as '{expectedEndDate}',");
                // The date picker is expected to hold the start date of the chosen range.
                FrameworkUnitTestAssertion.Assert(sliderSD.DateControl.HasDateTimeValueMatchWithWait(expectedStartDate), $"Fail: Not getting expected source date when selected custom date range with start date as '{expectedStartDate}' and end date as '{expectedEndDate}', expected '{expectedStartDate}' but getting '{sliderSD.DateControl.Value}'");
            });
        }

        /// <summary>
        /// Shared steps for the navigation bar filter: open the layer, check it is shown, pick the
        /// range type, apply, then check the breadcrumb reads selectedFilter. It waits on no report
        /// viewer, so callers add that wait themselves where they need it.
        /// </summary>
        public static void SelectFilterOption(HomePage homePage, DateRangeTypes dateRangeTypes, string selectedFilter)
        {
            homePage.TopBar.NavigationBar.DateRangeFilter.OpenLayer();
            FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.IsDisplayed(5), "Fail: Filter layer is not displayed after clicking on date range present on the navigation bar");
            homePage.TopBar.NavigationBar.DateRangeFilter.DateRangeFilterLayer.SelectDateRange(dateRangeTypes);
            homePage.TopBar.NavigationBar.DateRangeFilter.Apply();
            // The failure text appends SelectedFilter so a mismatch shows what the breadcrumb
            // actually read.
            FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.DateRangeFilter.IsCorrectFilterSelected(selectedFilter, 10), "Fail: Selected filter option for date range is not displayed on breadcrumb. Expected '" + selectedFilter + "', Getting " + homePage.TopBar.NavigationBar.DateRangeFilter.SelectedFilter);
        }
    }
}
