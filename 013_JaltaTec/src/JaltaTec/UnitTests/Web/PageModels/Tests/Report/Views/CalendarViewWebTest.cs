/*
 * Drives the report viewer's calendar view in a browser through page-model objects and asserts
 * what it shows: view and calendar modes, month, day, week and list headers, per-date event counts
 * and text, navigation-bar moves, drill-down dialogs, working-hour settings, search, and modes
 * that must survive a refresh. Each test hands a lambda or local function to
 * WebTestRunner.RunTest, which supplies the RemoteWebDriver. Inside it, a FlowEngine flow is
 * started, a HomePage is opened by page name in the shared FOLDERID folder, and report parts are
 * fetched by component ID. Mode properties such as ReportViewMode and CalendarViewMode are set on
 * a part's page model before its view-specific members are used, and a finally block starts
 * another flow whether or not an assertion threw. Expected dates come from DateTime.Now with fixed
 * day numbers, so the checks depend on events sitting on those days of the current month.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Globalization;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using TorveNor.Design.Flow;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Common;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using CalendarType = JaltaTec.UnitTests.Web.PageModels.Report.Views.CalendarView.CalendarType;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// NUnit fixture of browser tests filed under the page-control, page-report and report-viewer
    /// categories. The tests share no instance state apart from the folder constant. Each test
    /// builds its own HomePage, looks up its own report parts and configures their models, so any
    /// single test can run alone or in any order relative to the others.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    [TestFixture]
    public class CalendarViewWebTest : BaseUnitTest
    {
        /// <summary>
        /// Folder from which every HomePage in this fixture is opened; each test combines it with a
        /// page name. If the test pages move to another folder, every test fails at page load.
        /// </summary>
        private const string FOLDERID = "36882ee5-63cb-11e8-9bfc-902b34b816c8";

        /// <summary>
        /// Walks one calendar report through month, day, list, week and back to month at runtime,
        /// and checks a second report that starts as a grid, then switches it to calendar and opens
        /// its Show More drill-down. The last block starts a sync flow and refreshes both reports
        /// to check their event counts again. Steps build on the state the previous ones leave
        /// (selected year, mode, selected list day), so reordering them changes what later
        /// assertions see.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The try/finally sits inside the lambda, so the closing flow in the finally runs
            // within the same RunTest call and driver session as the checks, even when an
            // assertion throws.
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The flow is started before the page is opened, so the reports load after it
                    // has run. The same flow ID is started again with StartSyncFlow in the block
                    // near the end, before the reports are refreshed.
                    FlowEngine.Start("ba05db8e-6988-11e8-9c00-902b34b816c8");
                    // The page is opened by name within the shared folder, and the spinner wait
                    // gives the portal up to five seconds before any component is looked up by ID.
                    HomePage page = new HomePage(driver, FOLDERID, "BasicCalendarViewTestPage");
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // Two report parts on the same page, fetched by component ID. The first is
                    // treated as a calendar report for all of the mode walkthrough. The second
                    // starts in grid view, is used for the pagination check, and is later switched
                    // to calendar and used for the Show More drill-down.
                    ReportViewerPart compWithDefaultViewAsCalendarMode = page
                        .GetComponentByID<ReportViewerPart>("5ee3bdb6-5ea0-4356-ac08-88d5222050f0");

                    ReportViewerPart compWithDefaultViewAsGrid = page
                        .GetComponentByID<ReportViewerPart>("3e42f3e1-18e4-45e5-8103-cf9827afd40e");

                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    compWithDefaultViewAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Month mode and the en-US culture are set on the first report's calendar
                    // model before any month-mode helper is called, matching the en-US CultureInfo
                    // used for the expected event text below.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.Culture = "en-US";

                    // Both views must report themselves loaded before any content is read. A
                    // report that failed to render then fails here with its own message rather
                    // than inside a later lookup.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: defaultViewAsCalendar does not loaded on the page. ");

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsGrid.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: defaultViewAsData does not loaded on the page. ");

                    // The current mode is read back twice, once for the comparison and once for
                    // the failure text, so the message shows the mode actually found.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.ReportViewMode == ReportViewMode.Calendar,
                       $"Fail: Expected default view is not loaded. Expecting default view as 'CalendarView, but getting '{compWithDefaultViewAsCalendarMode.ReportViewer.ReportViewMode}' ");

                    FrameworkUnitTestAssertion.Assert(!compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.IsSelectionIconPresent(),
                           "Fail: Selection Icon is displayed on Calendar View");

                    // Month view Mode

                    DateTime toDateOfMonthMode = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12);

                    // Day 12 exists in every month, so building this date never throws. The
                    // expected text appends the date formatted with an explicit en-US CultureInfo,
                    // so the string is the same whatever culture the test machine runs under.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(toDateOfMonthMode,
                        "Amitabh is born on" + toDateOfMonthMode.ToString(new CultureInfo("en-US")));

                    // The navigation bar must be shown on this report. The previous-year, Today
                    // and Next/Previous steps below all click on it.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.IsNavigationBarDisplayed,
                    "Fail: Navigation Bar is not displayed on defaultViewAsCalendar, Even after making 'Show Navigation Bar' as true. ");

                    // The year label is built from AddYears(-1); when the current year is N, the
                    // string passed is N-1. The spinner wait after the click lets the reload
                    // finish before IsYearSelected reads the bar.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.SetYear($"{DateTime.Now.AddYears(-1).Year}");
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    // The same AddYears(-1) year string is rebuilt for the check and for the
                    // message. It must match the label passed to SetYear.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.IsYearSelected($"{DateTime.Now.AddYears(-1).Year}"),
                        $"Fail: Previous years is not selected, even after clicking on previous year label, expected '{DateTime.Now.AddYears(-1).Year}' .");

                    // After picking last year the header is expected to read January of that year,
                    // so the expected title is "January" followed by N-1. The 10 is passed to the
                    // header check as given.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode
                        .HasCorrectMonthYearonHeaderDisplayed($"January {DateTime.Now.AddYears(-1).Year}", 10),
                        $"Fail: Correct Month and Year is not displayed on defaultViewAsCalendar report, after clicking on previous years label, expected 'January {DateTime.Now.AddYears(-1).Year}' .");

                    // Today must bring the view back from last January to the current month. The
                    // expected header uses the MMMM month name of the current thread culture plus
                    // the current year.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnTodayButtonOfNavigationBar();
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode
                        .HasCorrectMonthYearonHeaderDisplayed($"{DateTime.Now:MMMM} {DateTime.Now.Year}", 10),
                        $"Fail: Correct header for month view mode on defaultViewAsCalendar report is not displayed, even after clicking on today button, expected '{DateTime.Now:MMMM} {DateTime.Now.Year}'");

                    // Day 12 is checked again after returning to the current month, so the event
                    // text must show up again once the month has reloaded.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(toDateOfMonthMode,
                        "Amitabh is born on" + toDateOfMonthMode.ToString(new CultureInfo("en-US")));

                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.Day);

                    // Day mode

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Day),
                    "Fail: 'Day' view mode is not enabled on defaultViewAsCalendar report, after changing mode at runtime");

                    // The configuration icon is clicked again after the mode check, then the page
                    // model is moved to Day. The same click, load, check, click, set sequence is
                    // used for List and Month below, so the day-mode helpers are only used after
                    // the model switch.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Day;

                    // The day header is compared with today's day number, weekday name, month name
                    // and year, each taken from its own DateTime.Now read.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.DayMode
                        .HasCorrectHeaderDisplayed(DateTime.Now.Day, DateTime.Now.DayOfWeek.ToString(), DateTime.Now.ToString("MMMM"), DateTime.Now.Year),
                            "Fail: Correct day is not displayed on day view mode of defaultViewAsDay report, after changing mode at runtime Expected " +
                            $"{DateTime.Now.Day} {DateTime.Now.DayOfWeek}, {DateTime.Now:MMMM} {DateTime.Now.Day} {DateTime.Now.Year}");

                    // The navigation bar must still be shown after the mode change, because the
                    // Previous and Next clicks below use it.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.IsNavigationBarDisplayed,
                    "Fail: Navigation Bar is not display on day view mode of defaultViewAsDay report, after changing mode at runtime, " +
                    "Even after making 'Show Navigation Bar' as true. ");

                    // Each navigation click reloads the calendar. The spinner wait comes before
                    // the header is read, so the check sees the new day.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnPreviousButtonOfNavigationBar();
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    // In day mode, Previous moves one day back, and the expected date is
                    // recomputed with AddDays(-1), which handles month and year rollover. For
                    // example, on the 1st of a month it gives the last day of the previous month,
                    // and the header check uses that date's own month name and year.
                    toDateOfMonthMode = DateTime.Now.AddDays(-1);

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.DayMode
                        .HasCorrectHeaderDisplayed(toDateOfMonthMode.Day, toDateOfMonthMode.DayOfWeek.ToString(), toDateOfMonthMode.ToString("MMMM"), toDateOfMonthMode.Year),
                            "Fail: Correct day is not displayed on day view mode of defaultViewAsDay report, after changing the date by clicking on the previous button of navigation bar. Expected " +
                            $"{toDateOfMonthMode.Day} {toDateOfMonthMode.DayOfWeek}, {toDateOfMonthMode:MMMM} {toDateOfMonthMode.Day} {toDateOfMonthMode.Year}");


                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnNextButtonOfNavigationBar();
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.DayMode
                        .HasCorrectHeaderDisplayed(DateTime.Now.Day, DateTime.Now.DayOfWeek.ToString(), DateTime.Now.ToString("MMMM"), DateTime.Now.Year),
                            "Fail: Correct day is not displayed on day view mode of defaultViewAsDay report, after changing the date by clicking on the next button of navigation bar. Expected " +
                            $"{DateTime.Now.Day} {DateTime.Now.DayOfWeek}, {DateTime.Now:MMMM} {DateTime.Now.Day} {DateTime.Now.Year}");

                    // List Mode
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // List mode is loaded through the menu, checked as active, and then set on the
                    // model after a second icon click, the same order as for Day.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.List);

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.List),
                       "Fail: 'List' view mode is not enabled on defaultViewAsCalendar report, after changing mode at runtime");

                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.List;

                    // List mode must show six events in the month. GetTotalEventsOfMonth is called
                    // a second time only to put the actual count into the failure message.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode
                        .ReportViewer.CalendarView.ListMode.GetTotalEventsOfMonth() == 6,
                        $"Fail: Events are not displayed on defaultViewAsCalendar report, after changing mode at runtime," +
                        $"Expected TotalEvents as '6' but getting '{compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ListMode.GetTotalEventsOfMonth()} '");

                    // Right after the switch, the list label is expected on today's date, not on
                    // the day-12 date checked earlier in month mode.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView
                        .ListMode.HasCorrectLabelDisplayed(DateTime.Now),
                        $"Fail: Correct dayLabel not displayed on defaultViewAsCalendar report,after changing mode at runtime " +
                        $"Expected: {DateTime.Now.Day}{DateTime.Now.DayOfWeek}");

                    // Clicking the list entry for day 15 must move the day label to 15. Days 12
                    // and 15 exist in every month, so these dates are always valid.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ListMode.ClickOnEventOfDate(
                        new DateTime(DateTime.Now.Year, DateTime.Now.Month, 15));

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView
                        .ListMode.HasCorrectLabelDisplayed(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 15)),
                        $"Fail: Correct dayLabel not displayed on defaultViewAsCalendar report,after selecting event from list based on date " +
                        $"Expected: date as 15)");

                    // Selecting day 12 afterwards must move the label back. The Next/Previous
                    // checks below start from this selection.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ListMode.ClickOnEventOfDate(
                        new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12));

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView
                        .ListMode.HasCorrectLabelDisplayed(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12)),
                        $"Fail: Correct dayLabel not displayed on defaultViewAsCalendar report,after selecting event from list based on date " +
                        $"Expected: date as 12)");

                    // In list mode, Next steps one day from the selected day. Because day 12 was
                    // just selected, the label must show 13, not the day after today.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnNextButtonOfNavigationBar();
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView
                        .ListMode.HasCorrectLabelDisplayed(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 13)),
                        $"Fail: Correct dayLabel not displayed on defaultViewAsCalendar report,after changing the date by clicking on the next button of navigation bar, " +
                        $"Expected: date as 13)");

                    // Previous returns from 13 to 12. Both list-mode navigation checks depend on
                    // the day-12 selection made just before them.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnPreviousButtonOfNavigationBar();
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView
                        .ListMode.HasCorrectLabelDisplayed(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12)),
                        $"Fail: Correct dayLabel not displayed on defaultViewAsCalendar report,after changing the date by clicking on the previous button of navigation bar, " +
                        $"Expected: date as 12)");

                    // Week Mode

                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Week mode is only loaded and checked as the active type here. The model is
                    // not switched to Week and no week content is read in this test.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.Week);
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Week),
                    "Fail: 'Week' view mode is not enabled on defaultViewAsCalendar report, after changing mode at runtime");

                    _ = compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // The report goes back to Month with the same menu sequence, so the month-mode
                    // navigation checks below start from the current month.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.Month);
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Month),
                    "Fail: 'Month' view mode is not enabled on defaultViewAsCalendar report, after changing mode at runtime");

                    // The model must be in Month again before MonthMode is used for the
                    // Next/Previous header checks.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;

                    // Next in month mode moves forward one month, and the spinner wait comes
                    // before the header is compared.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnNextButtonOfNavigationBar();
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    // AddMonths(1) clamps the day to the length of the target month (a 31st
                    // becomes the target month's last day), which does not matter because only the
                    // month name and year go into the title. In December it gives January of the
                    // following year, so the year changes as well.
                    toDateOfMonthMode = DateTime.Now.AddMonths(1);
                    string headerTitle = $"{toDateOfMonthMode:MMMM} {toDateOfMonthMode.Year}";

                    FrameworkUnitTestAssertion.Assert(
                        compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode
                        .HasCorrectMonthYearonHeaderDisplayed(headerTitle, 10),
                        $"Fail: Correct header title is not displayed on month view mode after clicking on the next button of navigation bar, expected title as '{headerTitle}'");


                    // Previous returns from next month. The December branch below adds a label
                    // click before the current-month header is compared.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnPreviousButtonOfNavigationBar();
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    // This block is created to avoid test failure, when this test run on last month of year
                    // After clicking on 'previous' button,  page still shows label as Dec month of 'next year'
                    // We have to click on month label to refresh the page and bring back to current date
                    if (DateTime.Now.Month == 12)
                    {
                        // This runs only when the current month is 12, so the "Dec" label clicked
                        // always names the current month.
                        compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.ClickOnLabelOfNavigationBar("Dec");
                        compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();
                    }

                    // The expected title is rebuilt from DateTime.Now rather than reusing the
                    // previous value, which still holds next month.
                    headerTitle = $"{DateTime.Now:MMMM} {DateTime.Now.Year}";

                    FrameworkUnitTestAssertion.Assert(
                        compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode
                        .HasCorrectMonthYearonHeaderDisplayed(headerTitle, 10),
                        $"Fail: Correct header title is not displayed on month view mode after clicking on the previous button of navigation bar, expected title as '{headerTitle}'");


                    // Grid View Mode
                    // Verify 'pagination'
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsGrid.ReportViewer.GridView.GetDataRowsCount() == 3,
                        $"Fail: Use Paging: -Rows per Page - Expected Number of Rows on on first page of grid view of defaultViewAsData report as 3, but getting {compWithDefaultViewAsGrid.ReportViewer.GridView.GetDataRowsCount()}");



                    // Grid View Mode to Calendar Mode
		    compWithDefaultViewAsGrid.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // The grid report is switched to calendar through its header menu. The spinner
                    // wait, second icon click and model switch follow the same order as the
                    // calendar mode changes above.
                    compWithDefaultViewAsGrid.ReportViewer.ReportHeader.LoadView(ReportViewMode.Calendar);
                    compWithDefaultViewAsGrid.WaitUntilSpinnerGone();

                    compWithDefaultViewAsGrid.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    compWithDefaultViewAsGrid.ReportViewer.ReportViewMode = ReportViewMode.Calendar;

                    // The calendar view of the former grid report must load, and Month must be set
                    // on its model before its MonthMode is used.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsGrid.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: defaultViewAsData as Calendar view is not loaded , after Changing mode at runtime. ");

                    compWithDefaultViewAsGrid.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;

                    // A grid with paging showed three rows per page earlier, but once switched to
                    // calendar the pagination bar must be gone.
                    FrameworkUnitTestAssertion.Assert(!compWithDefaultViewAsGrid.ReportViewer.CalendarView.Pagination
                        .IsPaginationBarLoaded(), "Fail : Pagination Bar is loaded on calendar view,after changing made at run time from data view.");

                    FrameworkUnitTestAssertion.Assert(!compWithDefaultViewAsGrid.ReportViewer.ReportHeader.IsSelectionIconPresent(),
                       "Fail: Selection Icon is displayed on Calendar View, after Switching to Calendar View at run time");

                    // Only a substring is expected, so the text shown for today may contain other
                    // events as well.
                    string expectedTextOnDate = "First Employee named as Amitabh,";

                    // GetTextOnDate returns the text of today's cell, and Contains lets other text
                    // in the same cell pass. It is called again only to put the actual text into
                    // the message.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsGrid.
                        ReportViewer.CalendarView.MonthMode.GetTextOnDate(DateTime.Now).Contains(expectedTextOnDate),
                        $"Text is not matching on current date of defaultViewAsData report after changing mode at runtime , Expected {expectedTextOnDate} , but getting {compWithDefaultViewAsGrid.ReportViewer.CalendarView.MonthMode.GetTextOnDate(DateTime.Now)}");

                    // The former grid report must count five events in the month.
                    // AssertHasShowMoreButton then checks today's cell for a Show More button,
                    // passing the same 5.
                    int numberOfEvents = compWithDefaultViewAsGrid.ReportViewer.CalendarView.MonthMode.NumberOfEventInMonth;
                    FrameworkUnitTestAssertion.Assert(numberOfEvents == 5,
                    $"Fail: Expected Number of event in current month as '5' with 'Show More' button, but getting {numberOfEvents}");

                    compWithDefaultViewAsGrid.ReportViewer.CalendarView.MonthMode.AssertHasShowMoreButton(DateTime.Now, 5);

                    // This reads day 12 from the first report, not the former grid report. That
                    // report must show exactly one event on that day.
                    numberOfEvents = compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode
                        .GetNumberOfEventOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12));

                    FrameworkUnitTestAssertion.Assert(numberOfEvents == 1,
                        $"Number of Event is not matching on date '12' of defaultViewAsCalendar" +
                        $" when selected primary calendar provider as 'dob', Expected '1' , but getting {numberOfEvents}");

                    // Today's cell on the former grid report must hold five events, the same
                    // number as the whole month, so all of them fall on today.
                    numberOfEvents = compWithDefaultViewAsGrid.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now);

                    FrameworkUnitTestAssertion.Assert(numberOfEvents == 5,
                        $"Number of Event is not matching on current date of defaultViewAsData" +
                        $" when selected primary calendar provider as 'created_on_date', Expected '5' , but getting {numberOfEvents}");

                    // Show More for today opens a drill-down dialog. The DrillReportDialog wrapper
                    // is built only after the click, from the same page.
                    compWithDefaultViewAsGrid.ReportViewer.CalendarView.MonthMode.ClickOnShowMoreButton(DateTime.Now);
                    DrillReportDialog drillDialog = new DrillReportDialog(page);

                    // The dialog's content is read as a grid. The "Employee Name" column at index
                    // 1 must hold these three values on the first page.
                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1,
                        new string[] { "Amitabh", "Aamir", "Rajesh" },
                        "Values of 'Employee Name' column does not matched on opened drillDown by clicking on 'Show More' button");

                    // The first drill-down page must hold three rows, the same page size as the
                    // grid check on the report itself.
                    FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.GetDataRowsCount() == 3,
                   $"Fail: Use Paging: -Rows per Page - Expected Number of Rows on drillDown of defaultViewAsData as 3, but getting {drillDialog.ReportViewerPart.GridView.GetDataRowsCount()}");

                    // After jumping to the last page, the check expects page 2 to be active (the 5
                    // is passed as given), and the next three names must appear there.
                    drillDialog.ReportViewerPart.GridView.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                    drillDialog.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.Pagination.IsPageActive(2, 5),
                        $"Fail: After navigating to the last page via pagination bar 2nd page is not active.");


                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1,
                        new string[] { "Sanjeev", "Pran", "Shammi" },
                        "Values of 'Employee Name' column does not matched on the second page of opened drillDown by clicking on 'Show More' button");

                    // The dialog is closed and then checked as closed, so the save block below
                    // starts with no dialog open.
                    drillDialog.Close();

                    FrameworkUnitTestAssertion.Assert(drillDialog.IsDrillReportDialogClosed(),
                        "Drill down report dialog is still visile even after clicking on the cross icon");


                    // save testing

                    _ = FlowEngine.StartSyncFlow("ba05db8e-6988-11e8-9c00-902b34b816c8");

                    // After the sync flow started above, each report is refreshed from its own
                    // header and waited on. The first must now count 12 events in the month and
                    // the former grid report 5.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.Refresh();
                    compWithDefaultViewAsCalendarMode.ReportViewer.WaitUntilSpinnerGone();

                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(12);

                    compWithDefaultViewAsGrid.ReportViewer.ReportHeader.Refresh();
                    compWithDefaultViewAsGrid.ReportViewer.WaitUntilSpinnerGone();

                    // The former grid report is still read through CalendarView after the refresh,
                    // so its runtime switch to calendar must survive the refresh.
                    compWithDefaultViewAsGrid.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(5);

                    // Show More is opened again after the refresh. A new wrapper is built and set
                    // to Grid before the pagination text "Showing 1-3 of 12" is asserted with the
                    // 5 passed to the check.
                    compWithDefaultViewAsGrid.ReportViewer.CalendarView.MonthMode.ClickOnShowMoreButton(DateTime.Now);
                    drillDialog = new DrillReportDialog(page);

                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    drillDialog.ReportViewerPart.GridView.Pagination.AssertPaginationTextWithWait("Showing 1-3 of 12", "Fail:Expected pagination text is not showing on page 1 of pagination bar on opened drillDown by clicking on 'Show More' button", 5);
                }
                finally
                {
                    // Runs whether or not an assertion threw. Six of the eight tests start this
                    // same flow ID in their finally block.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }
            });
        }

        /// <summary>
        /// Checks two calendar reports on different tabs of one tab container, each showing only
        /// its own events. It then refreshes the page and repeats the checks on fresh lookups, and
        /// ends with drill-downs for a date with events and a date without. The body is a local
        /// function passed to RunTest instead of a lambda; the try/finally works the same way.
        /// </summary>
        [Test]
        public void CalendarOnTabContainer()
        {
            void TestCase(RemoteWebDriver driver)
            {
                try
                {
                    // The flow is run synchronously with IsDataAdding set to true before the page
                    // opens, so the events exist when the reports load. The finally block runs the
                    // same flow with false, so the two calls are meant to stay paired.
                    FlowEngine.StartSyncFlow("1318b6b7-f4b2-11e9-9c4f-e0d55e923878",
                          new TorveNor.ServiceLayer.Services.ContextData.DataPair("IsDataAdding", true));

                    // The page is opened by name in the shared folder and given five seconds for
                    // its spinner before the tab container is looked up.
                    var page = new HomePage(driver, FOLDERID, "CalendarViewOnTabContainer");
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // Report parts are looked up inside the tab container, not on the page, by
                    // component ID.
                    var silverTabCont = page.GetComponentByID<SilverTabContainer>("05284e78-8d58-4f8d-b3d6-2be930b81e02");
                    var reportViewmodeCalendarViewOnCalendarMode = silverTabCont.GetComponentByID<ReportViewerPart>("7049b3fb-cf57-49de-80da-55163ef75393");
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.Culture = "en-US";


                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: 'reportViewerOnTabA' does not loaded on the page. ");

                    // Day 12 of the current month anchors every date in this test. The tab A
                    // report must have events on days 12 and 13 and none on 14, and the tab B
                    // report the opposite.
                    var tabAReportForDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12);

                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(tabAReportForDate, "Gautam");
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(tabAReportForDate.AddDays(1), "Rahul");

                    // DateHasEvents is compared with false, so day 14 must show no events on tab
                    // A.
                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.MonthMode.DateHasEvents(tabAReportForDate.AddDays(2)) == false,
                    $"Fail: It is expected that Date: {tabAReportForDate.AddDays(2).ToShortDateString()} should not have any events scheduled");


                    // The tab B report part is fetched only after switching to Tab B. Its model is
                    // then configured the same way as tab A's.
                    silverTabCont.TabControl.SelectTab("Tab B");



                    var reportViewmodeCalendarViewOnTableMode = silverTabCont.GetComponentByID<ReportViewerPart>("813ed0fb-8b12-4a41-900d-177de00a026e");
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.Culture = "en-US";

                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: 'reportViewerOnTabB' does not loaded on the page. ");


                    // Days 12 and 13 must be empty on tab B, even though tab A shows events on
                    // them.
                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.MonthMode.DateHasEvents(tabAReportForDate) == false,
                    "Fail: It is expected that Date: " + tabAReportForDate.ToShortDateString() + " should not have any events scheduled");

                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.MonthMode.DateHasEvents(tabAReportForDate.AddDays(1)) == false,
                    "Fail: It is expected that Date: " + tabAReportForDate.AddDays(1).ToShortDateString() + " should not have any events scheduled");

                    // Day 14 on tab B must match both expected names passed to
                    // AssertDataMatchedOnDate.
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(tabAReportForDate.AddDays(2),"Ajinkya", "Suresh");

                    //Testing for user saved settings.    
                    page.TopBar.NavigationBar.RefreshPage();
                    
                    // After the page refresh, the container and both parts are fetched anew
                    // instead of reusing the earlier objects, and their models are configured
                    // again before the same checks repeat.
                    silverTabCont = page.GetComponentByID<SilverTabContainer>("05284e78-8d58-4f8d-b3d6-2be930b81e02");
                    reportViewmodeCalendarViewOnCalendarMode = silverTabCont.GetComponentByID<ReportViewerPart>("7049b3fb-cf57-49de-80da-55163ef75393");
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.Culture = "en-US";


                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: 'reportViewerOnTabA' does not loaded on the page. ");

                    // The same per-date expectations as before the refresh. The data and layout of
                    // both tabs must be unchanged after reloading.
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(tabAReportForDate, "Gautam");
                    reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(tabAReportForDate.AddDays(1), "Rahul");

                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnCalendarMode.ReportViewer.CalendarView.MonthMode.DateHasEvents(tabAReportForDate.AddDays(2)) == false,
                    $"Fail: It is expected that Date: {tabAReportForDate.AddDays(2).ToShortDateString()} should not have any events scheduled");


                    // Tab B is selected again after the refresh before its part is looked up, as
                    // in the first pass.
                    silverTabCont.TabControl.SelectTab("Tab B");


                    reportViewmodeCalendarViewOnTableMode = silverTabCont.GetComponentByID<ReportViewerPart>("813ed0fb-8b12-4a41-900d-177de00a026e");
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.Culture = "en-US";

                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: 'reportViewerOnTabB' does not loaded on the page. ");


                    // The no-event checks for days 12 and 13 on tab B are repeated on the
                    // refreshed page.
                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView
                        .MonthMode.DateHasEvents(tabAReportForDate) == false,
                    "Fail: It is expected that Date: " + tabAReportForDate.ToShortDateString() + " should not have any events scheduled");

                    FrameworkUnitTestAssertion.Assert(reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView
                        .MonthMode.DateHasEvents(tabAReportForDate.AddDays(1)) == false,
                    "Fail: It is expected that Date: " + tabAReportForDate.AddDays(1).ToShortDateString() + " should not have any events scheduled");

                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(tabAReportForDate.AddDays(2), "Ajinkya","Suresh");



                    // Opening the drill-down of day 14 on tab B gives a dialog whose "Employee
                    // Name" values are read from column index 2 here, not index 1 as in the other
                    // tests.
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(tabAReportForDate.AddDays(2));
                    DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 2, new string[] { "Suresh", "Ajinkya" }, $"Fail: Values of 'Employee Name' column does not matched on drillDown of date: {tabAReportForDate.AddDays(2)}");

                    drillReportDialog.Close();

                    // The dialog must be closed before the empty drill-down below is opened.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogClosed(),
                        "Fail: DrillDown dialog does not get closed when clicking on its cross icon.");

                    //Open a drill down which doesn't have any data.
                    var withoutDataLimitDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 11);
                    var withDataDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 16);
                    // Both bounds are midnight dates, while showingNoDataDate carries the current
                    // time. The swap therefore happens when now is after day 11 at 00:00 and
                    // before day 16 at 00:00, that is, on days 11 to 15. For example, the 13th at
                    // 10:00 swaps to day 5, while the 20th keeps today.
                    var showingNoDataDate = DateTime.Now;

                    //Take another date of this month when today has events.
                    if (withDataDate > showingNoDataDate && showingNoDataDate > withoutDataLimitDate)
                        showingNoDataDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 5);

                    // The chosen date is expected to have no events on tab B. The drill-down is
                    // opened, switched to grid, and waited on before the empty-grid check.
                    reportViewmodeCalendarViewOnTableMode.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(showingNoDataDate);
                    drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.WaitUntilSpinnerGone();

                    // HasNoDataWithWait is given 20 here; the other calls in this fixture use its
                    // default.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(20), 
                        $"Fail: Drilldown dialog of date {showingNoDataDate.ToShortDateString()} is expected to have no data");

                    // The dialog is closed without a closed-check, and the finally flow follows.
                    drillReportDialog.Close();
                }
                finally
                {
                    // Runs the setup flow again with IsDataAdding set to false, whether or not the
                    // checks passed.
                    FlowEngine.StartSyncFlow("1318b6b7-f4b2-11e9-9c4f-e0d55e923878",
                          new TorveNor.ServiceLayer.Services.ContextData.DataPair("IsDataAdding", false));
                }
            }

            // The local function is passed as the delegate, so RunTest supplies its
            // RemoteWebDriver argument.
            WebTestRunner.RunTest(TestCase);
        }

        /// <summary>
        /// Four reports on one page, each meant to open in a different calendar mode (month, day,
        /// week, list). The test checks each opens in its mode, checks month content and the
        /// drill-down, then refreshes every report and checks its mode is still active.
        /// </summary>
        [Test]
        public void CalendarDefaultViewModeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // Uses a different setup flow from BasicTest, and opens the page that holds
                    // all four modes.
                    FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3");
                    HomePage page = new HomePage(driver, FOLDERID, "CalenderWithAllMode");
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart component1 = page.GetComponentByID<ReportViewerPart>("3e42f3e1-18e4-45e5-8103-cf9827afd40e");

                    ReportViewerPart component2 = page.GetComponentByID<ReportViewerPart>("aa2cba9a-20fb-495d-a965-c33dbc1e74da");

                    ReportViewerPart component3 = page.GetComponentByID<ReportViewerPart>("87be8f06-9516-4062-9bc9-8b6f0602c289");

                    ReportViewerPart component4 = page.GetComponentByID<ReportViewerPart>("5437913c-3ea2-495f-b6c6-b5818c4dd1b2");

                    // All four models are set to Calendar and en-US before any calendar member is
                    // used. Each model is then given the calendar mode its report is expected to
                    // open in.
                    component1.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    component2.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    component3.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    component4.ReportViewer.ReportViewMode = ReportViewMode.Calendar;

                    component1.ReportViewer.CalendarView.Culture = "en-US";
                    component2.ReportViewer.CalendarView.Culture = "en-US";
                    component3.ReportViewer.CalendarView.Culture = "en-US";
                    component4.ReportViewer.CalendarView.Culture = "en-US";

                    component1.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    component2.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Day;
                    component3.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Week;
                    component4.ReportViewer.CalendarView.CalendarViewMode = CalendarType.List;

                    // All four views must load before any content check, so a report that did not
                    // render fails with its own named message.
                    FrameworkUnitTestAssertion.Assert(component1.ReportViewer.CalendarView.IsViewLoaded(),
                       "Fail: defaultViewAsMonth does not loaded on the page.");

                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail: defaultViewAsDay does not loaded on the page. ");

                    FrameworkUnitTestAssertion.Assert(component3.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail: defaultViewAsWeek does not loaded on the page. ");

                    FrameworkUnitTestAssertion.Assert(component4.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail: defaultViewAsList does not loaded on the page. ");

                    // Verify Default Month View (Month Mode)

                    int count = component1.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now);
                    FrameworkUnitTestAssertion.Assert(count == 7,
                    $"Number of Event is not matching on current date of defaultViewAsMonth when selected calendar provider as ('dob and 'created_on_date') and 'Max Number Of Events In Cell' is set to 10, Expected '7' , but getting {count}");

                    // The expected substring repeats one name and timestamp pair twice. Contains
                    // lets the rest of today's cell text surround it.
                    string expectedText = "Amitabh 1/1/1753 12:00:00 AM Amitabh 1/1/1753 12:00:00 AM";

                    string actualText = component1.ReportViewer.CalendarView.MonthMode.GetTextOnDate(DateTime.Now);
                    FrameworkUnitTestAssertion.Assert(actualText.Contains(expectedText),
                        $"Text is not matching on current date of defaultViewAsMonth report, Expected {expectedText} , but getting {actualText}");

                    // IsShowMoreButtonDisplayed is compared with false for today, with the 2
                    // passed as given.
                    FrameworkUnitTestAssertion.Assert(component1.ReportViewer.CalendarView.MonthMode
                        .IsShowMoreButtonDisplayed(DateTime.Now, 2) == false,
                        "Fail: Show More button is displayed for current date when 'Max Number Of Events In Cell' is set to 10, and has only 7 event.");

                    // The drill-down for today is read as a grid, and the "Employee Name" column
                    // at index 1 must hold these six names.
                    component1.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(DateTime.Now);

                    DrillReportDialog drillDialog = new DrillReportDialog(page);

                    drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1,
                        new string[] { "Aamir", "Amitabh", "Pran", "Rajesh", "Sanjeev", "Shammi" },
                        "Values of 'Employee Name' column does not matched on the drillDown.");

                    drillDialog.Close();

                    // The drill dialog must be gone before the mode checks that follow on the
                    // report header.
                    FrameworkUnitTestAssertion.Assert(drillDialog.IsDrillReportDialogClosed(),
                        "Drill down report dialog is still visile even after clicking on the cross icon");

                    // Besides loading, the month report's header must mark Month as the active
                    // type, and its header title must show the current month and year.
                    FrameworkUnitTestAssertion.Assert(component1.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Month),
                    "Fail: defaultViewAsMonth report is not loaded in selected default mode, selected default mode as 'Month'");

                    FrameworkUnitTestAssertion.Assert(component1.ReportViewer.CalendarView.MonthMode
                        .HasCorrectMonthYearonHeaderDisplayed($"{DateTime.Now:MMMM} {DateTime.Now.Year}", 10),
                        $"Fail: Correct header for month view mode on defaultViewAsMonth report is not displayed, expected '{DateTime.Now:MMMM} {DateTime.Now.Year}");


                    // Verify Default Day View (Day Mode)

                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Day),
                    "Fail: defaultViewAsDay report is not loaded in selected default mode, selected default mode as 'Day'");

                    // The day report must open on today, with the same header fields as the
                    // day-mode checks in BasicTest.
                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.CalendarView.DayMode
                        .HasCorrectHeaderDisplayed(DateTime.Now.Day, DateTime.Now.DayOfWeek.ToString(), DateTime.Now.ToString("MMMM"), DateTime.Now.Year),
                            "Fail: Correct day is not displayed on day view mode of defaultViewAsDay report, Expected " +
                            $"{DateTime.Now.Day} {DateTime.Now.DayOfWeek}, {DateTime.Now:MMMM} {DateTime.Now.Day} {DateTime.Now.Year}");


                    //Verify Default Week View (Week Mode)

                    FrameworkUnitTestAssertion.Assert(component3.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Week),
                    "Fail: defaultViewAsWeek report is not loaded in selected default mode, selected default mode as 'Week'");

                    // The week checks take no arguments. Both the first and last days shown and
                    // the header label must be correct for the week on screen.
                    FrameworkUnitTestAssertion.Assert(component3.ReportViewer.CalendarView.WeekMode
                        .HasCorrectDaysOnHeaderDisplayed(),
                    "Fail: starting day and last day on week mode of defaultViewAsWeek report on matched to expected.");

                    FrameworkUnitTestAssertion.Assert(component3.ReportViewer.CalendarView.WeekMode.HasCorrectLabelOnHeaderDisplayed(),
                        "Fail: on 'week' view mode of defaultViewAsWeek report, correct label on header is not displayed");

                    //Verify default view as List Mode

                    FrameworkUnitTestAssertion.Assert(component4.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.List),
                    "Fail: defaultViewAsList report is not loaded in selected default mode, selected default mode as 'List'");

                    // The list report's day label must be on today.
                    FrameworkUnitTestAssertion.Assert(component4.ReportViewer.CalendarView.ListMode
                        .HasCorrectLabelDisplayed(DateTime.Now),
                        $"Fail: Correct dayLabel not displayed on defaultViewAsList report, Expected: {DateTime.Now.Day}{DateTime.Now.DayOfWeek}");




                    // Reload Page and Verify default view

                    component1.ReportViewer.ReportHeader.Refresh();
                    // Refresh and spinner wait run per report, each before that report's mode
                    // check. The mode each report opened in must still be active after its
                    // refresh.
                    component1.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(component1.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Month),
                    "Fail: defaultViewAsMonth report is not loaded in Month view mode, after refreshing report viewer");

                    // The day report must stay in Day after its own refresh.
                    component2.ReportViewer.ReportHeader.Refresh();
                    component2.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Day),
                    "Fail: defaultViewAsDay report is not loaded in day view mode, after refreshing report viewer");

                    // The week report must stay in Week after its own refresh.
                    component3.ReportViewer.ReportHeader.Refresh();
                    component3.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(component3.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Week),
                    "Fail: defaultViewAsWeek report is not loaded in week view mode, after refreshing report viewer");

                    // The list report must stay in List after its own refresh.
                    component4.ReportViewer.ReportHeader.Refresh();
                    component4.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(component4.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.List),
                    "Fail: defaultViewAsList report is not loaded in List view mode, after refreshing report viewer");
                }
                finally
                {
                    // Runs whether or not an assertion threw, like the other tests' finally
                    // blocks.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }

            });
        }

        /// <summary>
        /// Reads the working-hour settings shown by day, week and list calendars and compares them
        /// with fixed expected values: time interval in minutes, start and end time strings, total
        /// working hours, and for week mode the working weekdays.
        /// </summary>
        [Test]
        public void ScheduleWorkingOnDifferentViewModeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                try
                {

                    // Starts the same setup flow as CalendarDefaultViewModeTest. The component IDs
                    // below also match three of that test's parts, but they belong to a different
                    // page.
                    FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3");
                    HomePage page = new HomePage(driver, FOLDERID, "ScheduleWorkingOnDifferentMode");
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart component2 = page.GetComponentByID<ReportViewerPart>("aa2cba9a-20fb-495d-a965-c33dbc1e74da");

                    ReportViewerPart component3 = page.GetComponentByID<ReportViewerPart>("87be8f06-9516-4062-9bc9-8b6f0602c289");

                    ReportViewerPart component4 = page.GetComponentByID<ReportViewerPart>("5437913c-3ea2-495f-b6c6-b5818c4dd1b2");

                    // Only calendar mode and the sub-mode are set; no culture is set here,
                    // although the start and end times below are compared as AM/PM strings.
                    component2.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    component3.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    component4.ReportViewer.ReportViewMode = ReportViewMode.Calendar;                   

                    component2.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Day;
                    component3.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Week;
                    component4.ReportViewer.CalendarView.CalendarViewMode = CalendarType.List;

                    // All three views must load before any schedule value is read.
                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail: defaultViewAsDay does not loaded on the page. ");

                    FrameworkUnitTestAssertion.Assert(component3.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail: defaultViewAsWeek does not loaded on the page. ");

                    FrameworkUnitTestAssertion.Assert(component4.ReportViewer.CalendarView.IsViewLoaded(),
                        "Fail: defaultViewAsList does not loaded on the page. ");


                    // Verify Time interval

                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.CalendarView.GetTimeIntervalInMinutes() == 180,
                        $"Fail: Time interval on ScheduleWorkingOnDay (Day View Mode) does not matched, Expected 180, but getting {component2.ReportViewer.CalendarView.GetTimeIntervalInMinutes()}");

                    // The expected intervals are 180, 150 and 120 minutes for day, week and list.
                    // Each divides its report's working span below evenly: 360/180 = 2, 900/150 =
                    // 6 and 480/120 = 4.
                    FrameworkUnitTestAssertion.Assert(component3.ReportViewer.CalendarView.GetTimeIntervalInMinutes() == 150,
                        $"Fail: Time interval on ScheduleWorkingOnWeek (Week View Mode) does not matched, Expected 60, but getting {component3.ReportViewer.CalendarView.GetTimeIntervalInMinutes()}");

                    // Each getter is called a second time only to put the actual value into the
                    // message.
                    FrameworkUnitTestAssertion.Assert(component4.ReportViewer.CalendarView.GetTimeIntervalInMinutes() == 120,
                        $"Fail: Time interval on ScheduleWorkingOnList (List View Mode) does not matched, Expected 120, but getting {component4.ReportViewer.CalendarView.GetTimeIntervalInMinutes()}");

                    // Verify Start time

                    FrameworkUnitTestAssertion.Assert(
                        component2.ReportViewer.CalendarView.GetStartTimeOfWorking() == "3:00 AM",
                        $"Fail: Starting time of work on ScheduleWorkingOnDay report is not matching with given start time, Given as '3:00 AM' but getting {component2.ReportViewer.CalendarView.GetStartTimeOfWorking()}");

                    // Start times are compared as exact strings, so the text must match in full:
                    // hour without a leading zero, ":00", a space, then AM or PM.
                    FrameworkUnitTestAssertion.Assert(
                        component3.ReportViewer.CalendarView.GetStartTimeOfWorking() == "5:00 AM",
                        $"Fail: Starting time of work on ScheduleWorkingOnWeek report is not matching with given start time, Given as '5:00 AM' but getting {component3.ReportViewer.CalendarView.GetStartTimeOfWorking()}");

                    FrameworkUnitTestAssertion.Assert(
                        component4.ReportViewer.CalendarView.GetStartTimeOfWorking() == "2:00 PM",
                        $"Fail: Starting time of work on ScheduleWorkingOnList report is not matching with given start time, Given as '2:00 PM' but getting {component4.ReportViewer.CalendarView.GetStartTimeOfWorking()}");

                    // Verify End Time
                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.CalendarView.GetEndTimeOfWorking() == "9:00 AM",
                        $"Fail: Ending time of work on ScheduleWorkingOnDay report is not matching with given end time, Given as '9.00 AM' but getting {component2.ReportViewer.CalendarView.GetEndTimeOfWorking()}");

                    // End times use the same exact-string comparison. "8:00 PM" and "10:00 PM" are
                    // twelve-hour values.
                    FrameworkUnitTestAssertion.Assert(
                        component3.ReportViewer.CalendarView.GetEndTimeOfWorking() == "8:00 PM",
                        $"Fail: Ending time of work on ScheduleWorkingOnWeek report is not matching with given end time, Given as '8:00 PM' but getting {component3.ReportViewer.CalendarView.GetEndTimeOfWorking()}");

                    FrameworkUnitTestAssertion.Assert(
                        component4.ReportViewer.CalendarView.GetEndTimeOfWorking() == "10:00 PM",
                        $"Fail: Ending time of work on ScheduleWorkingOnList report is not matching with given end time, Given as '10:00 PM' but getting {component4.ReportViewer.CalendarView.GetEndTimeOfWorking()}");

                    // Verify Total Working time

                    FrameworkUnitTestAssertion.Assert(component2.ReportViewer.CalendarView.GetTotalWorkingHours() == 6,
                        $"Fail: Total Working Time on ScheduleWorkingOnDay report is not matching with expected total working time, expected as '6' but getting {component2.ReportViewer.CalendarView.GetTotalWorkingHours()}");

                    // Each total equals end minus start: 3:00 AM to 9:00 AM is 6 hours, 5:00 AM to
                    // 8:00 PM is 15, and 2:00 PM to 10:00 PM is 8.
                    FrameworkUnitTestAssertion.Assert(
                        component3.ReportViewer.CalendarView.GetTotalWorkingHours() == 15,
                        $"Fail: Total Working Time on ScheduleWorkingOnWeek report is not matching with expected total working time, expected as '15' but getting {component3.ReportViewer.CalendarView.GetTotalWorkingHours()}");

                    FrameworkUnitTestAssertion.Assert(
                        component4.ReportViewer.CalendarView.GetTotalWorkingHours() == 8,
                        $"Fail: Total Working Time on ScheduleWorkingOnList report is not matching with expected total working time, expected as '8' but getting {component4.ReportViewer.CalendarView.GetTotalWorkingHours()}");

                    // Verify Working Days Of Week
                    var expectedWorkingDays = new[] {"Monday","Wednesday","Thursday"};
                    // SequenceEqual needs the same days in the same order, so the week view must
                    // return exactly Monday, Wednesday and Thursday, in that order, with no other
                    // days.
                    FrameworkUnitTestAssertion.Assert(
                        component3.ReportViewer.CalendarView.WeekMode.GetWorkingDays().SequenceEqual(expectedWorkingDays),
                        $"Fail: Working is not schedule on Given days on ScheduleWorkingOnWeek (Week View Mode), Given as {string.Join("  ", expectedWorkingDays)} , but getting {component3.ReportViewer.CalendarView.WeekMode.GetWorkingDays()}");
                }
                finally
                {
                    // Runs whether or not an assertion threw.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }
            });

        }

        /// <summary>
        /// Three month calendars differ only in their navigation-bar setting: bar at the bottom,
        /// bar at the top, and no bar. The test checks bar presence and position, the scrollbars,
        /// and that clicking a month label changes the month shown.
        /// </summary>
        [Test]
        public void NavigationBarTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // Starts the same setup flow as the two tests above before the navigation-bar
                    // page is opened.
                    FlowEngine.Start("4ac8991c-4f66-11e8-9c26-902b34b80ee3");
                    HomePage page = new HomePage(driver, FOLDERID, "NavigationBarTestPage");
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    ReportViewerPart reportWithNavigationBarAtBottom = page.GetComponentByID<ReportViewerPart>("5ee3bdb6-5ea0-4356-ac08-88d5222050f0");

                    ReportViewerPart reportWithNavigationBarAtTop = page.GetComponentByID<ReportViewerPart>("8be424a1-601a-41f5-aed5-a22bf87071e2");

                    ReportViewerPart reportWithoutNavigationBar = page.GetComponentByID<ReportViewerPart>("95f445d8-409c-486c-a87b-0c57f0da1f61");

                    // Every report is set to Calendar and Month before any calendar query. Culture
                    // is not set here, so the month labels clicked below must match what the page
                    // shows on its own.
                    reportWithNavigationBarAtBottom.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportWithNavigationBarAtBottom.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;

                    reportWithNavigationBarAtTop.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportWithNavigationBarAtTop.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;

                    reportWithoutNavigationBar.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    reportWithoutNavigationBar.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;

                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtBottom
                        .ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: reportWithNavigationBarAtBottom does not loaded on the page. ");

                    // Only the bottom-bar report is checked for Month as the active type; the
                    // other two are only used for the bar and scrollbar checks.
                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtBottom.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Month),
                    "Fail: reportWithNavigationBar report is not loaded in selected default mode, selected default mode as 'Month'");

                    // The top-bar report must show both scrollbars, while the bottom-bar report
                    // must show only the vertical one.
                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtTop.ReportViewer.CalendarView.IsHorizontalScrollBarDisplayed(),
                        "Fail: Horizontal scrollBar is not displayed on reportWithNavigationBarAtTop report viewer");

                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtTop.ReportViewer.CalendarView.IsVerticalScrollBarDisplayed(),
                        "Fail: Vertical scrollBar is not displayed on reportWithNavigationBarAtTop report viewer");

                    FrameworkUnitTestAssertion.Assert(!reportWithNavigationBarAtBottom.ReportViewer.CalendarView.IsHorizontalScrollBarDisplayed(),
                        "Fail: Horizontal scrollBar is displayed on reportWithNavigationBarAtBottom report viewer");

                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtBottom.ReportViewer.CalendarView.IsVerticalScrollBarDisplayed(),
                        "Fail: Vertical scrollBar is not displayed on reportWithNavigationBarAtBottom report viewer");

                    // Verify reportWithNavigationBarAtBottom
                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtBottom.ReportViewer.CalendarView.IsNavigationBarDisplayed,
                        "Fail: Navigation Bar is not displayed on reportWithNavigationBarAtBottom, Even after making 'Show Navigation Bar' as true. ");

                    // IsNavigationBarAtTop is negated here, so the bar must be shown but not at
                    // the top.
                    FrameworkUnitTestAssertion.Assert(!reportWithNavigationBarAtBottom.ReportViewer.CalendarView.IsNavigationBarAtTop,
                        "Fail: Navigation Bar is displayed on top of reportWithNavigationBarAtBottom, Even after giving navigation bar passition as 'Bottom'");

                    // Clicking the "Jun" label must bring the bottom-bar report to month 6.
                    // GetMonth is compared with Equals against the number.
                    reportWithNavigationBarAtBottom.ReportViewer.CalendarView.ClickOnLabelOfNavigationBar("Jun");

                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtBottom.ReportViewer.CalendarView.MonthMode.GetMonth().Equals(6),
                        $"Fail: expected month not displayed on reportWithNavigationBarAtBottom, after changing month from navigation bar, expected: 'June' '{reportWithNavigationBarAtBottom.ReportViewer.CalendarView.MonthMode.GetMonth()}'.");

                    // Verify reportWithNavigationBarAtTop
                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtTop.ReportViewer.CalendarView.IsNavigationBarDisplayed,
                    "Fail: Navigation Bar is displayed on reportWithNavigationBarAtTop, Even after making 'Show Navigation Bar' as true. ");

                    // The top-bar report must have its bar shown and placed at the top.
                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtTop.ReportViewer.CalendarView.IsNavigationBarAtTop,
                        "Fail: Navigation Bar is not displayed on top of reportWithNavigationBarAtTop, Even after giving navigation bar possition as 'Top'");

                    // Clicking "Jan" must set month 1 on the top-bar report. Each report's bar
                    // changes only its own calendar.
                    reportWithNavigationBarAtTop.ReportViewer.CalendarView.ClickOnLabelOfNavigationBar("Jan");

                    FrameworkUnitTestAssertion.Assert(reportWithNavigationBarAtTop.ReportViewer.CalendarView.MonthMode.GetMonth().Equals(1),
                       $"Fail: expected month not displayed on reportWithNavigationBarAtTop, after changing month from navigation bar, expected: 'January' '{reportWithNavigationBarAtTop.ReportViewer.CalendarView.MonthMode.GetMonth()}' .");

                    // Verify reportWithoutNavigationBar

                    FrameworkUnitTestAssertion.Assert(!reportWithoutNavigationBar.ReportViewer.CalendarView.IsNavigationBarDisplayed,
                        "Fail: Navigation Bar is displayed on reportWithNavigationBarA, Even after making 'Show Navigation Bar' as true. ");
                }
                finally
                {
                    // Runs whether or not an assertion threw.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }

            });
        }

        /// <summary>
        /// Opens month-mode drill-downs for days 12, 10 and 9 (the last one expected empty). It
        /// then follows a date from month to day to list and back to day, checking that the
        /// selected date carries across modes and that clicking an event title opens the matching
        /// drill-down.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    FlowEngine.Start("ba05db8e-6988-11e8-9c00-902b34b816c8");
                    HomePage page = new HomePage(driver, FOLDERID, "CalendarViewModeTest");
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // Same component ID as BasicTest's calendar report, but looked up on a
                    // different page.
                    ReportViewerPart comp12 = page.GetComponentByID<ReportViewerPart>("5ee3bdb6-5ea0-4356-ac08-88d5222050f0");
                    comp12.ReportViewer.ReportViewMode = ReportViewMode.Calendar;

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: reportWithNavigationBar does not loaded on the page. ");

                    // The spinner wait runs after the loaded-check, so the mode check and the
                    // drill-downs below start on a settled view.
                    comp12.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Month),
                        "Fail: reportWithDrillDown report is not loaded in selected default mode, selected default mode as 'Month'");

                    comp12.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;


                    // Verify DrillDown on Month mode

                    comp12.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12));
                    // A new DrillReportDialog wrapper is built after every open, and each one is
                    // set to Grid before its columns are read.
                    DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1, new string[] { "Amitabh" }, "Values of 'Employee Name' column does not matched on drillDown of currentr date");
                    drillReportDialog.Close();

                    comp12.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 10));
                    drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Day 10 is read from the "Entity Name" column at index 0, not from the
                    // "Employee Name" column used for the other dates.
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Entity Name", 0, new string[] { "Sixth Employee" }, "Values of 'Entity Name' column does not matched on drillDown of date 10");
                    drillReportDialog.Close();

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogClosed(),
                           "Drill down report dialog is still visile even after closing the dialog.");


                    // Day 9 has no events. An extra page spinner wait before the wrapper is built
                    // and a grid spinner wait before HasNoDataWithWait give the empty dialog time
                    // to render.
                    comp12.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 9));
                    page.WaitUntilSpinnerGone();
                    drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(),
                        $"Fail: 'No data to display' message is not shown on drill down dialog for the day which don't have events");

                    drillReportDialog.Close();

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogClosed(),
                           "Drill down report dialog is still visile even after closing the dialog.");

                    // Go to day mode from month mode

                    comp12.ReportViewer.CalendarView.MonthMode.ClickOnDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 15));

                    // Clicking a date in month mode must switch the report to Day on that date.
                    // The header is checked for Day before the model is set to Day.
                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.Day),
                    "Fail: 'day' view mode is not enabled on reportWithDrillDown report, after clicking on header of date 15 on month view mode.");

                    comp12.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Day;

                    comp12.ReportViewer.CalendarView.DayMode.GetDate().Equals(15);
                    // The day-mode date must be 15, the date clicked in month mode.
                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.CalendarView.DayMode.GetDate().Equals(15),
                        $"Fail: Expected date on Day view mode is not displayed after changing view mode from month mode to day mode, expected as '15', but getting '{comp12.ReportViewer.CalendarView.DayMode.GetDate()}'");

                    // Go to list mode from Day Mode
                    comp12.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // The switch to List uses the usual menu sequence, and the list label must
                    // still show day 15 carried over from day mode.
                    comp12.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.List);

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.ReportHeader
                        .IsCalendarTypeEnabled(CalendarType.List),
                       "Fail: 'List' view mode is not enabled on reportWithDrillDown report, after changing mode at runtime");

                    comp12.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    comp12.ReportViewer.CalendarView.CalendarViewMode = CalendarType.List;

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.CalendarView
                        .ListMode.HasCorrectLabelDisplayed(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 15)),
                        $"Fail: same day not displayed on list view mode of reportWithDrillDown report which we have selected in MonthView, after changing view fron day to list at runtime");

                    // After moving the list to day 12, ClickOnEventTitle(0) opens the drill-down
                    // of the first event shown, which must hold one expected name.
                    comp12.ReportViewer.CalendarView.ListMode.SetDate(12);
                    comp12.ReportViewer.CalendarView.ListMode.GetDate().Equals(12);

                    comp12.ReportViewer.CalendarView.ListMode.ClickOnEventTitle(0);

                    drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1, new string[] { "Amitabh" }, "Values of 'Employee Name' column does not matched on drillDown");
                    drillReportDialog.Close();

                    // "10" is a navigation-bar label in list mode, and clicking it must move the
                    // day label to day 10.
                    comp12.ReportViewer.CalendarView.ClickOnLabelOfNavigationBar("10");

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.CalendarView
                        .ListMode.HasCorrectLabelDisplayed(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 10)),
                        $"Fail: Correct dayLabel not displayed on reportWithDrillDown report, after selecting date from navigation bar. Expected: date as 10)");

                    // The first event title on day 10 opens a drill-down with a different single
                    // name than day 12.
                    comp12.ReportViewer.CalendarView.ListMode.ClickOnEventTitle(0);

                    drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1, new string[] { "Shammi" }, "Values of 'Employee Name' column does not matched on drillDown");
                    drillReportDialog.Close();

                    // Go to day Mode from List Mode
                    comp12.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Going back to Day must keep day 10, the date last selected in list mode.
                    comp12.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.Day);

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.ReportHeader
                       .IsCalendarTypeEnabled(CalendarType.Day),
                       "Fail: 'Day' view mode is not enabled on reportWithDrillDown report, after changing mode at runtime");

                    comp12.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    comp12.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Day;

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.CalendarView.DayMode.GetDate().Equals(10),
                        $"Fail: Expected date on Day view mode is not displayed after changing view mode at runtime, expected as '10', but getting '{comp12.ReportViewer.CalendarView.DayMode.GetDate()}'");

                    // SelectDateFromCalendar(12) picks the date inside day mode, and GetDate must
                    // then return 12.
                    comp12.ReportViewer.CalendarView.DayMode.SelectDateFromCalendar(12);

                    FrameworkUnitTestAssertion.Assert(comp12.ReportViewer.CalendarView.DayMode.GetDate().Equals(12),
                        $"Fail: Expected date on Day view mode is not displayed after selecting date from calendar, expected as '12', but getting '{comp12.ReportViewer.CalendarView.DayMode.GetDate()}'");

                    // In day mode the event title is clicked through CalendarView, not DayMode,
                    // and the drill-down must show the day-12 name.
                    comp12.ReportViewer.CalendarView.ClickOnEventTitle(0);

                    drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1, new string[] { "Amitabh" }, "Values of 'Employee Name' column does not matched on drillDown");
                    drillReportDialog.Close();

                    // The "11" label moves day mode to day 11, and its first event's drill-down
                    // must show another single name.
                    comp12.ReportViewer.CalendarView.ClickOnLabelOfNavigationBar("11");
                    comp12.ReportViewer.CalendarView.ClickOnEventTitle(0);

                    drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 1, new string[] { "Pran" }, "Values of 'Employee Name' column does not matched on drillDown");
                    drillReportDialog.Close();
                }
                finally
                {
                    // Runs whether or not an assertion threw.
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }
            });
        }

        /// <summary>
        /// Checks events placed at different times on a timeline page: per-date counts and names
        /// for days 12 to 16 in month mode, drill-downs for three of those dates, then day mode and
        /// list mode for the same dates. Unlike the other tests, the setup flow starts outside
        /// RunTest, so it runs even if the driver never starts; the finally flow still runs inside
        /// the lambda.
        /// </summary>
        [Test]
        public void CalendarTimelineTest()
        {
            // Runs before RunTest and outside the try, so a failure here skips both the browser
            // part and the finally flow.
            FlowEngine.Start("6ec4f527-b386-11e9-b1d7-e0d55e9239a6");
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    HomePage page = new HomePage(driver, FOLDERID, "PageWithCalendarTimeline");
                    // This page gets ten seconds for its spinner, twice the wait used on the other
                    // pages.
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                   
                        // The report is set to Calendar and must load before Month is set and the
                        // monthly total is asserted.
                        ReportViewerPart reportComp = page.GetComponentByID<ReportViewerPart>("1dfd9087-d448-49dc-b34f-2941898f991a");
                        reportComp.ReportViewer.ReportViewMode = ReportViewMode.Calendar;

                        FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.CalendarView.IsViewLoaded(),
                           "Fail: reportViewerPart does not loaded with default calendar view on the page. ");

                        // Verify Month mode is loaded by default.
                        reportComp.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;

                        // Assert total number of events of this month.
                        reportComp.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(9);

                        //Verify events on date 12
                        var toDateOfMonthMode = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12);

                        // Three events must sit on day 12, and the three titles below must all
                        // match there.
                        var numberOfEvents = reportComp.ReportViewer.CalendarView.MonthMode
                            .GetNumberOfEventOnDate(toDateOfMonthMode);
                        FrameworkUnitTestAssertion.Assert(numberOfEvents == 3,
                        $"Fail: Events on different Time - Number of Event is not matching on date '12', Expected '3' , but getting {numberOfEvents}");
                         reportComp.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(toDateOfMonthMode,
                        "Prithvi Shaw", "Shivam Mavi", "Shubman Gill");

                        //Verify events on date 13
                        var toDateOfMonthMode2 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 13);
                        FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.CalendarView.MonthMode
                            .GetNumberOfEventOnDate(toDateOfMonthMode2) == 3,
                            $"Fail: Events on different Time - Number of Event is not matching on date '13', Expected '3' , but getting {reportComp.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(toDateOfMonthMode2)}");
                          reportComp.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(toDateOfMonthMode2,
                        "Prithvi Shaw", "Shivam Mavi", "Riyan Parag");

                        //Verify events on date 14
                        var toDateOfMonthMode3 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 14);
                         numberOfEvents = reportComp.ReportViewer.CalendarView.MonthMode
                            .GetNumberOfEventOnDate(toDateOfMonthMode3);
                        FrameworkUnitTestAssertion.Assert(numberOfEvents == 2,
                        $" Fail: Events on different Time - Number of Event is not matching on date '14', Expected '2' , but getting {numberOfEvents}");
                          reportComp.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(toDateOfMonthMode3,
                        "Shivam Mavi", "Riyan Parag");

                        //Verify events on date 15
                        var toDateOfMonthMode4 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 15);
                        // Day 15 must hold only one event.
                        numberOfEvents = reportComp.ReportViewer.CalendarView.MonthMode
                            .GetNumberOfEventOnDate(toDateOfMonthMode4);
                        FrameworkUnitTestAssertion.Assert(numberOfEvents == 1,
                        $" Fail: Events on different Time - Number of Event is not matching on date '15', Expected '1' , but getting {numberOfEvents}");
                         reportComp.ReportViewer.CalendarView.MonthMode.AssertDataMatchedOnDate(toDateOfMonthMode4,
                        "Riyan Parag");

                        //Verify no events on date 16.
                        var toDateOfMonthMode5 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 16);
                        // Day 16 must be empty; its drill-down is checked below for the no-data
                        // message.
                        FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.CalendarView.MonthMode
                            .DateHasEvents(toDateOfMonthMode5) == false, $"Fail: It is expected that no events should be preset on date:{toDateOfMonthMode5}");

                        // Open drildown of date 12 and verify
                        reportComp.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(toDateOfMonthMode);

                        DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                        drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                        // The column header is passed as "First_ Name" at index 0. For day 12 the
                        // three first names are listed in a different order from the event titles
                        // above.
                        drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First_ Name", 0, new[] { "Prithvi", "Shubman", "Shivam" },
                            "Fail: 'First Name' column values of Drilldown report for date date:" + toDateOfMonthMode.ToShortDateString() +
                            " is not matching");
                        drillReportDialog.Close();

                        // Open drildown of date 14 and verify
                        reportComp.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(toDateOfMonthMode3);

                        drillReportDialog = new DrillReportDialog(page);
                        drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                        // The day-14 drill-down must hold two first names, matching the two events
                        // counted there in month mode.
                        drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First_ Name", 0, new[] { "Shivam", "Riyan" },
                            "Fail: 'First Name' column values of Drilldown report for date date:" + toDateOfMonthMode3.ToShortDateString() +
                            " is not matching");
                        drillReportDialog.Close();

                        // Open drildown of date 16 and verify
                        reportComp.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(toDateOfMonthMode5);

                        drillReportDialog = new DrillReportDialog(page);
                        drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                        // The day-16 drill-down must show no data, agreeing with the empty month
                        // cell.
                        FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(),
                            "Fail: Drilldown report for date date:" + toDateOfMonthMode5.ToShortDateString() + " is expaected to have no data");

                        drillReportDialog.Close();

                        // Move to Day mode from month mode and verify events on date 12,13 and 14
                        reportComp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                        // Day mode is reached through the usual menu sequence. The model is set to
                        // Day only after the second icon click.
                        reportComp.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.Day);

                        FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.ReportHeader
                           .IsCalendarTypeEnabled(CalendarType.Day),
                           "Fail: Events on different Time - 'Day' view mode is not enabled on report, after changing mode at runtime");

                        reportComp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                        reportComp.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Day;
                        // Day 12 must be selected inside day mode before counting, because the
                        // view would otherwise show whatever date was current.
                        reportComp.ReportViewer.CalendarView.DayMode.SelectDateFromCalendar(12);

                        FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.CalendarView.DayMode.GetDate().Equals(12),
                            $"Fail: Events on different Time - Expected date on Day view mode is not displayed after selecting date from calendar, expected as '12', but getting '{reportComp.ReportViewer.CalendarView.DayMode.GetDate()}'");

                        // Day mode must count three events on day 12, with the same three titles
                        // seen in month mode.
                        reportComp.ReportViewer.CalendarView.DayMode.AssertTotalNumberOfEventsOnDate(3, "Fail: Not getting expected number of events for date '12' on day view");
                        reportComp.ReportViewer.CalendarView.DayMode.AssertEventsTitle(new[] { "Prithvi Shaw", "Shivam Mavi", "Shubman Gill" }, "Fail: Not getting correct event for date '12' on day view");

                        reportComp.ReportViewer.CalendarView.DayMode.SelectDateFromCalendar(13);
                        // GetDate is stored once, so the comparison and the message use the same
                        // value.
                        var selectedDay = reportComp.ReportViewer.CalendarView.DayMode.GetDate();

                        FrameworkUnitTestAssertion.Assert(selectedDay.Equals(13),
                            $"Fail: Events on different Time - Expected date on Day view mode is not displayed after selecting date from calendar, expected as '13', but getting '{selectedDay}'");

                        // On day 13, day mode expects one event, not the three shown in month
                        // mode.
                        reportComp.ReportViewer.CalendarView.DayMode.AssertTotalNumberOfEventsOnDate(1, "Fail: Not getting expected number of events for date '13' on day view");
                        reportComp.ReportViewer.CalendarView.DayMode.AssertEventsTitle(new[] { "Riyan Parag" }, "Fail: Not getting correct event for date '13' on day view");

                        // On day 14, day mode expects zero events.
                        reportComp.ReportViewer.CalendarView.DayMode.SelectDateFromCalendar(14);
                        reportComp.ReportViewer.CalendarView.DayMode.AssertTotalNumberOfEventsOnDate(0, "Fail: Expected to have 0 number of events for date '14' on day view");

                        // Change View Mode to List
                        reportComp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                        // List mode uses the same menu sequence, and the model is switched after
                        // the second icon click.
                        reportComp.ReportViewer.ReportHeader.LoadCalenderViewMode(CalendarType.List);

                        FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.ReportHeader
                           .IsCalendarTypeEnabled(CalendarType.List),
                           "Fail: Events on different Time - 'List' view mode is not enabled on report, after changing mode at runtime");

                        reportComp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                        reportComp.ReportViewer.CalendarView.CalendarViewMode = CalendarType.List;

                        string[] expectedAppNames = new[] { "Prithvi Shaw", "Shivam Mavi", "Shubman Gill" };
                        // The names for day 12 match the three seen in month and day mode. Day 13
                        // expects the single name that day mode showed.
                        reportComp.ReportViewer.CalendarView.ListMode.AssertExpectedEventNamesByDate(toDateOfMonthMode, expectedAppNames);

                        expectedAppNames = new[] { "Riyan Parag" };
                        reportComp.ReportViewer.CalendarView.ListMode.AssertExpectedEventNamesByDate(toDateOfMonthMode2, expectedAppNames);
                }
                finally
                {
                    // This test's finally starts a flow of its own, not the one most other tests
                    // use.
                    FlowEngine.Start("a337b044-b386-11e9-b1d7-e0d55e9239a6");
                }
            });
        }

        [Test]
        public void CalendarAsDefaultViewSearchTest()
        {
            // The flow, page and report part are set up before the try, so a failure there skips
            // the finally. The finally uses the part, so it needs the lookup to have succeeded.
            WebTestRunner.RunTest((driver) =>
            {
                FlowEngine.Start("ba05db8e-6988-11e8-9c00-902b34b816c8");

                HomePage page = new HomePage(driver, FOLDERID, "CalendarAsDefaultViewTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart compWithDefaultViewAsCalendarMode = page
                    .GetComponentByID<ReportViewerPart>("6d97d131-1db6-4728-9161-5bcebc5fe6ef");
                try
                {
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.Culture = "en-US";

                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: defaultViewAsCalendar does not loaded on the page. ");

                    // ReportViewMode is read back to confirm the report is in Calendar.
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.ReportViewMode == ReportViewMode.Calendar,
                       $"Fail: Expected default view is not loaded. Expecting default view as 'CalendarView, but getting '{compWithDefaultViewAsCalendarMode.ReportViewer.ReportViewMode}' ");

                    // Six events in the month before the search. The search icon must be present
                    // in the calendar header before it is used.
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(6);
                    FrameworkUnitTestAssertion.Assert(compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.HasSearchIconPresent(),
                           "Fail : RVSP : Search Icon is not visible on Calendar View on defaultViewAsCalendar");

                    // Searching for one name and waiting for the reload must cut the month to a
                    // single event, on day 12.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.SearchAndEnter("Amitabh");
                    compWithDefaultViewAsCalendarMode.ReportViewer.WaitUntilSpinnerGone();
                    
                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(1);

                    compWithDefaultViewAsCalendarMode.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12));
                    DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                    // The drill-down of day 12 must hold only the searched name, read here from
                    // column index 0.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 0, new string[] { "Amitabh" }, "Values of 'Employee Name' column does not matched on drillDown of currentr date");
                    drillReportDialog.Close();
                    // The page spinner wait after closing comes before the closed-dialog check.
                    page.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(),
                        "Fail : DrillDialog is not closed after click on close button");

                    // Go to grid view from calendar view
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Switching to grid uses the same menu, wait, second icon click and model
                    // switch order as the other view changes. The grid that follows must still
                    // hold only the searched name.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                    compWithDefaultViewAsCalendarMode.WaitUntilSpinnerGone();

                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(
                        compWithDefaultViewAsCalendarMode.ReportViewer.GridView.IsViewLoaded(),
                                                    "Fail : Grid view is not loaded when navigate from calendar view on defaultViewAsCalendar");

                    // Block for Data consistency test.
                    compWithDefaultViewAsCalendarMode.ReportViewer.GridView.AssertColumnValues("Employee Name", 0,
                        new string[] { "Amitabh" }, "Employee Name Column values are not matching", timeOut: 0);

                    // ClearSearch runs only when every check above passed; on failure, only the
                    // finally's Reset runs.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClearSearch();
                }
                finally
                {
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                    // ClickOnConfigurationIcon returns an object whose Reset is called right after
                    // the click, after the closing flow has started.
                    compWithDefaultViewAsCalendarMode.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();
                }

            });
        }

        /// <summary>
        /// The same search check as the previous test, on a report that starts in grid and is
        /// switched to calendar through the header menu at runtime.
        /// </summary>
        [Test]
        public void SearchTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The flow, page and part lookup run before the try, as in the previous test.
                FlowEngine.Start("ba05db8e-6988-11e8-9c00-902b34b816c8");

                HomePage page = new HomePage(driver, FOLDERID, "SearchBarTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart comp = page.GetComponentByID<ReportViewerPart>("8fe38efb-daa9-4d52-bc2c-9550d69aee5b");
                try
                {

                    // The model is first set to Grid so the header menu is used from the grid
                    // view. After the page spinner wait and a second icon click, the model is
                    // moved to Calendar, Month and en-US.
                    comp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    comp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    comp.ReportViewer.ReportHeader.LoadView(ReportViewMode.Calendar);
                    page.WaitUntilSpinnerGone();

                    comp.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    comp.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    comp.ReportViewer.CalendarView.CalendarViewMode = CalendarType.Month;
                    comp.ReportViewer.CalendarView.Culture = "en-US";

                    FrameworkUnitTestAssertion.Assert(comp.ReportViewer.CalendarView.IsViewLoaded(),
                    "Fail: defaultViewAsCalendar does not loaded on the page. ");

                    FrameworkUnitTestAssertion.Assert(comp.ReportViewer.ReportViewMode == ReportViewMode.Calendar,
                       $"Fail: Expected default view is not loaded. Expecting default view as 'CalendarView, but getting '{comp.ReportViewer.ReportViewMode}' ");

                    // Six events before the search and one after it, matching the previous test's
                    // expectations.
                    comp.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(6);
                    FrameworkUnitTestAssertion.Assert(comp.ReportViewer.ReportHeader.HasSearchIconPresent(),
                           "Fail : RVSP : Search Icon is not visible on Calendar View on defaultViewAsCalendar");

                    comp.ReportViewer.ReportHeader.SearchAndEnter("Amitabh");

                    comp.ReportViewer.CalendarView.MonthMode.AssertNumberOfEventInMonth(1);

                    // The drill-down of day 12 must hold only the searched name, in column index
                    // 0.
                    comp.ReportViewer.CalendarView.MonthMode.OpenDrillDownOfDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 12));
                    DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 0, new string[] { "Amitabh" }, "Values of 'Employee Name' column does not matched on drillDown of currentr date");
                    drillReportDialog.Close();

                    // Clears the search and waits for the page spinner. This runs only if the
                    // earlier checks passed.
                    comp.ReportViewer.ReportHeader.ClearSearch();
                    page.WaitUntilSpinnerGone();
                }
                finally
                {
                    FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                    // Starts the closing flow, then calls CheckReportHeaderDialogAndReset on the
                    // report header, whether or not an assertion threw.
                    comp.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        
    }
}
