using System;
using System.Linq;
using System.Globalization;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    /// <summary>
    /// Month layout of the calendar report; dates are located through the per-day CSS classes of
    /// the calendar cells.
    /// </summary>
    public class MonthView : CalendarView
    {
        private ReportViewer reportViewer;

        public MonthView(ReportViewer reportViewer) : base(reportViewer)
        {
            this.reportViewer = reportViewer;
        }

        /// <summary>
        /// Return month number from month name
        /// </summary>
        /// <param name="monthName">month number as string</param>
        private int GetMonthNumberFromMonthAbbreviation(string monthName)
        {
            // Uses the current culture, so the abbreviations shown in the browser must be in that
            // culture's language; a name that is not found gives IndexOf -1, so this returns 0.
            string[] monthNames = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames;
            int month = Array.IndexOf(monthNames, monthName) + 1;
            return month;
        }

        /// <summary>
        /// Returns the <see cref="IWebElement"/> of specified date on month view
        /// </summary>
        /// <param name="date">date for which <see cref="IWebElement"/> is required</param>
        private IWebElement GetDateFromCalendar(DateTime date)
        {
            // The cell class uses a zero-based month, so March 5 2021 is found as
            // wijmo-wijev-date_2021_2_5; FindElement throws if the date is not in the visible
            // month.
            return ReportView.FindElement(By.CssSelector($".wijmo-wijev-monthcellcontainer.wijmo-wijev-date_{date.Year}_{date.Month - 1}_{date.Day}"));
        }

        #region Header Portion
        /// <summary>
        /// Set month in month view using navigation bar
        /// </summary>
        /// <param name="month">month number to be selected</param>
        public void SetMonth(int month)
        {
            // month must be 1 to 12; the abbreviation must match the label text on the navigation
            // bar.
            string monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month);
            ClickOnLabelOfNavigationBar(monthName);
        }

        /// <summary>
        /// Return current selected month number (e.g. Jan /1, Dec /12)
        /// </summary>
        public int GetMonth()
        {
            var monthView = GetNavigationBar.FindElement(By.ClassName("ui-state-active")).Text;
            return GetMonthNumberFromMonthAbbreviation(monthView);
        }

        /// <summary>
        /// Set year in month view using navigation bar
        /// </summary>
        /// <param name="year">year to be selected</param>
        public void SetYear(string year)
        {
            ClickOnLabelOfNavigationBar(year);
        }

        /// <summary>
        /// Return current selected year
        /// </summary>
        public string GetYear()
        {
            return GetNavigationBar.FindElement(By.ClassName("ui-state-highlight")).Text;   
        }
        #endregion
        /// <summary>
        /// Check if passed year is selected on work area of month view
        /// </summary>
        /// <param name="year">expected selected year</param>
        public bool IsYearSelected(string year)
        {
            // After the timeout the year is read once more, so the result reflects the state at
            // that moment.
            WaitUntil(() => (GetYear()==year), TimeSpan.FromSeconds(5));
            return (GetYear()==year);
        }

        /// <summary>
        /// Keep clicking on prior year until we reach the expected year
        /// </summary>
        public void NavigateToPastYear(Int32 pastYear)
        {
            // Steps back one year at a time, since only neighbouring years may be shown on the
            // bar; with the year 2023 and pastYear 2020 it clicks 2022, 2021, 2020. A pastYear
            // later than the current year does nothing.
            Int32 year = Convert.ToInt32(GetYear());
            if (year != pastYear)
            {
                for (Int32 i = year - 1; i >= pastYear; i--)
                {
                    SetYear(i.ToString());
                    // Wait for the spinner to go before the next click or check, so the selection
                    // is checked against a loaded view.
                    WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(IsYearSelected(i.ToString()), $"Fail: {i} year is not selected after clicking on it from navigation bar.");
                }
            }
        }

        /// <summary>
        /// Simulate the selection of a particular date as per date param
        /// </summary>
        /// <param name="date">date to be selected</param>
        public void ClickOnDate(DateTime date)
        {
            GetDateFromCalendar(date).FindElement(By.ClassName("wijmo-wijev-monthcellheader")).Click();
        }

        /// <summary>
        /// Returns text displayed on a particular date in month view
        /// </summary>
        /// <param name="date">date for which text is required</param>
        public string GetTextOnDate(DateTime date)
        {
            return GetDateFromCalendar(date).Text.Replace("\r\n","");
        }

        /// <summary>
        /// Verify that the provided data matches with data shown on specified date
        /// </summary>
        /// <param name="date">date for which text is required</param>
        public void AssertDataMatchedOnDate(DateTime date, params string[] dataToMatch)
        {
            bool result = false;
            string[] eventData = null;
            WaitUntil(() => {
                var eventElements = GetDateFromCalendar(date).FindElementsSafe(By.CssSelector(".wijmo-wijev-event-title")).ToArray();
                // Line breaks inside titles are removed so multi-line titles compare as one
                // string.
                eventData = eventElements.Select(i => i.Text.Trim().Replace("\r\n", "")).ToArray();
                // The comparison depends on order: the events must appear in the same order as
                // dataToMatch.
                result = eventData.SequenceEqual(dataToMatch);
                return result;
                }, TimeSpan.FromSeconds(10)
            );
            
            if (!result)
                throw new Exception($"Fail: Data is not matching on date {date.ToString(new CultureInfo("en-US"))}" +
                    $".Expected : {string.Join(", ", dataToMatch)}, Actual : {string.Join(", ", eventData)}");
        }

        /// <summary>
        /// Opens the drill down of event present at provided date
        /// </summary>
        /// <param name="date">date on which drilldown needs to be opened</param>
        public void OpenDrillDownOfDate(DateTime date)
        {
            GetDateFromCalendar(date).FindElement(By.ClassName("wijmo-wijev-monthcell")).Click();
        }

        /// <summary>
        /// Get the count of event present at provided date
        /// </summary>
        /// <param name="date">date on which) event needs to be get counted</param>
        public int GetNumberOfEventOnDate(DateTime date)
        {
            int eventCount = 0;
            // Runs the count through the retry helper because the cells are rebuilt when the view
            // refreshes, which can make an element stale.
            DoSafeFromStaling(() => eventCount = GetDateFromCalendar(date).FindElements(By.ClassName("wijmo-wijev-appointment")).ToArray().Length);
            return eventCount;
        }

        /// <summary>
        /// Assert the number of events present at provided date
        /// </summary>
        /// <param name="date">date on which) event needs to be get counted</param>
        /// <param name="numberOfEvemt">number of events you are expecting at provided date</param>
        public bool HasNumberOfEventOnDate(DateTime date, int numberOfEvemt)
        {
            bool isMatched = false;
            // The stale-safe wrapper lets the whole wait run again if a cell goes stale while
            // polling; the wait uses its default timeout.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    isMatched = GetNumberOfEventOnDate(date).Equals(numberOfEvemt);
                    return isMatched;
                });
            });
            return isMatched;
        }

        /// <summary>
        /// Check if provided date has any event or not
        /// </summary>
        /// <param name="date">date on which event needs to checked</param>
        public bool DateHasEvents(DateTime date)
        {
            return GetNumberOfEventOnDate(date) != 0;
        }

        /// <summary>
        /// Get total number of events present in current month view
        /// </summary>
        public int NumberOfEventInMonth => ReportView.FindElements(By.CssSelector(".wijmo-wijev-monthcellcontainer .wijmo-wijev-appointment")).ToArray().Length; 

        /// <summary>
        /// Assert that total number of events in current month view view matches with provided one
        /// </summary>
        /// <param name="numberOfEvent">number of events which you are expecting in current month</param>
        public void AssertNumberOfEventInMonth(int numberOfEvent)
        {
            bool expectedEvent = false;
            WaitUntil(() => expectedEvent = NumberOfEventInMonth.Equals(numberOfEvent), TimeSpan.FromSeconds(10));
            if (!expectedEvent)
                throw new Exception($"Fail: Expected Number of event in current month as '{numberOfEvent}', but getting {NumberOfEventInMonth}");
        }

        /// <summary>
        /// Check that on header <month>Space<year> is present in current calendar view
        /// </summary>
        /// <param name="monthSpaceYear">This string should be in correct format where <montth> will be complete month name and there will space between <month> and <year></param>
        /// <param name="timeout">Maximum time in seconds to be wait for clickable</param>
        public bool HasCorrectMonthYearonHeaderDisplayed(string monthSpaceYear, int timeout = 10)
        {
            bool result = false;
            // The expected text is put into title case in the current culture, so "march 2021" is
            // compared as "March 2021".
            WaitUntil(() => result = ReportView.FindElement(By.ClassName("wijmo-wijev-header-title")).Text.Equals(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(monthSpaceYear)),
                TimeSpan.FromSeconds(timeout));
            return result;
        }
        
        /// <summary>
        /// Returns 'show more' link for events overflow on passed date
        /// </summary>
        /// <param name="date">date to be checked for 'show more' link</param>
        private IWebElement ShowMoreButton(DateTime date)
        {
            return GetDateFromCalendar(date).FindElementSafe(By.ClassName("calendar-view-show-more"));
        }

        /// <summary>
        /// Check that 'show more' link is displayed for events overflow on passed date
        /// </summary>
        /// <param name="date">date to be checked for 'show more' link</param>
        /// <param name="timeout">Maximum time in seconds to get the result</param>
        public bool IsShowMoreButtonDisplayed(DateTime date, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => {
                var showMoreBtn = ShowMoreButton(date);
                // Requires the link to be clickable, not only present, so a hidden link counts as
                // not shown.
                return result = showMoreBtn != null && showMoreBtn.IsClickable();
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Assert that 'show more' link is displayed for events overflow on passed date
        /// </summary>
        /// <param name="date">date to be checked for 'show more' link</param>
        /// <param name="timeout">Maximum time in seconds to get the result</param>
        public void AssertHasShowMoreButton(DateTime date, int timeout = 5)
        {
            FrameworkUnitTestAssertion.Assert(IsShowMoreButtonDisplayed(date, timeout),
                $"Fail: 'Show More' button for events are not displayed on date {date.Date}.");
        }

        /// <summary>
        /// Click on 'show more' link displayed on date
        /// </summary>
        /// <param name="date">date to be checked for presence and click on 'show more' link</param>
        public void ClickOnShowMoreButton(DateTime date)
        {
            // Returns null when the date has no overflow, so check IsShowMoreButtonDisplayed
            // first.
            ShowMoreButton(date).Click();
        }
    }
}
