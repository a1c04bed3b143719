/*
 * Page object for the day page of a report's calendar view. It moves to a day through the
 * navigation bar or the date picker, reads the shown day number and header, and checks the agenda
 * list for that day. The header check and both event assertions poll with WaitUntil and keep the
 * last value read. The assertions throw with the expected and actual values when the result is
 * still false after the wait.
 */
using System;
using OpenQA.Selenium;
using System.Globalization;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class DayView : CalendarView
    {
        private ReportViewer reportViewer;

        public DayView(ReportViewer reportViewer) : base(reportViewer)
        {
            this.reportViewer = reportViewer;
        }

        public void SetDate(int date)
        {
            // The day number is turned into text and matched against a navigation bar label, so 7
            // looks for the label "7".
            ClickOnLabelOfNavigationBar(date.ToString());
        }

        public int GetDate()
        {
            // The label must hold only a number; Convert.ToInt32 throws FormatException on other
            // text.
            return Convert.ToInt32(ReportView.FindElement(By.ClassName("wijmo-wijev-monthday-label")).Text);
        }

        public bool HasCorrectHeaderDisplayed(int date, string day, string monthName, int year)
        {
            // The date appears twice, with day and month title-cased in the current culture: date
            // 7, day "friday", month "june" and year Y give "7 Friday, June 7 Y".
            var expectedDayHeader = string.Format("{0} {1}, {2} {3} {4}", date, CultureInfo.CurrentCulture.TextInfo.ToTitleCase(day), CultureInfo.CurrentCulture.TextInfo.ToTitleCase(monthName), date, year);
            var result = false;
            WaitUntil(() => {
               // Line breaks in the header become spaces before comparing, and result holds the
               // outcome of the last poll.
               return result = ReportView.FindElement(By.ClassName("wijmo-wijev-monthday-container")).Text.Replace("\r\n", " ").Equals(expectedDayHeader);
            });
            return result;
        }

        public void SelectDateFromCalendar(int date)
        {
            // Picks the first selectable day whose text equals the number; First throws
            // InvalidOperationException if none does.
            ReportView.FindElements(By.ClassName("wijmo-wijcalendar-day-selectable")).ToArray().First(i=>i.Text.Equals(date.ToString())).Click();
        }

        /// <summary>
        /// Queried again on each access, so TotalEventsOnDate counts the list as it is at that
        /// moment.
        /// </summary>
        private IWebElement[] AllEventsOnDate => ReportView.FindElementsSafe(By.CssSelector(".wijmo-wijev-agenda-list li")).ToArray();
        public int TotalEventsOnDate => AllEventsOnDate.Length;
        public void AssertTotalNumberOfEventsOnDate(int numberOfEvents, string failMessage)
        {
            var result = false;
            // Polls for up to 10 seconds; the failure message reads the count again, so it shows
            // the count at the moment of throwing.
            WaitUntil(()=> result = TotalEventsOnDate.Equals(numberOfEvents), TimeSpan.FromSeconds(10));
            if (!result)
                throw new Exception($"{failMessage} expected '{numberOfEvents}' getting '{TotalEventsOnDate}'");
        }

        /// <summary>
        /// Titles are read again on each check of the wait, so later changes on the page are seen.
        /// </summary>
        public void AssertEventsTitle(string[] eventTitles, string failMessage)
        {
            var result = false;
            var actualeventTitles = new string[0];
            // Each poll stores its titles in actualeventTitles, so the failure message shows what
            // was last seen; the titles must match in order.
            WaitUntil(() => result = (actualeventTitles = AllEventsOnDate.Select(t => t.FindElementSafe(By.ClassName("wijmo-wijev-agenda-event-title")))
            .Select(t => t.Text).ToArray()).SequenceEqual(eventTitles), TimeSpan.FromSeconds(10));
            if (!result) throw new Exception($"{failMessage} expected '{string.Join(", ", eventTitles)}' getting '{string.Join(", ", actualeventTitles)}'");
        }
    }
}
