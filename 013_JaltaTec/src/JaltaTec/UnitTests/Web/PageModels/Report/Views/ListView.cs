/*
 * Drives the list mode of a report calendar in Selenium tests. It switches days through the
 * inherited navigation bar, reads the displayed day label, counts events in the visible left pane
 * and checks event titles for a date. Dates are matched through CSS classes built as
 * year_month_day, with the month made zero-based by subtracting one. A title check runs from the
 * date's visible container, through each event element, to a list that is compared in order with
 * the expected names.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class ListView : CalendarView
    {

        ReportViewer reportViewer;
        public ListView(ReportViewer reportViewer) : base(reportViewer) {
            this.reportViewer = reportViewer;
        }

        /// <summary>
        /// Passes the day number in its text form to the inherited navigation bar click, so 5
        /// becomes "5".
        /// </summary>
        public void SetDate(int date) {
            ClickOnLabelOfNavigationBar(date.ToString());
        }

        public int GetDate()
        {
            string dayLabel = ReportView.FindElement(By.ClassName("wijmo-wijev-daylabel")).Text;
            // Takes the first run of digits from the label, so "12 Tuesday" yields 12. A label
            // with no digits gives an empty match, and Convert.ToInt32 then throws.
            return Convert.ToInt32(Regex.Match(dayLabel, @"\d+").Value);
        }

        public bool HasCorrectLabelDisplayed(DateTime date) {
            // The text must be exactly the day number, a space, and the DayOfWeek enum name, for
            // example "3 Monday".
            return ReportView.FindElement(By.ClassName("wijmo-wijev-daylabel")).Text.Equals($"{date.Day} {date.DayOfWeek}");
        }

        public int GetTotalEventsOfMonth() {
            // Only the first displayed left pane is counted, and First throws if no pane is
            // displayed.
            var eventContainer = ReportView.FindElements(By.ClassName("wijmo-wijev-leftpane")).Where(i => i.Displayed).First();
            return eventContainer.FindElements(By.ClassName("wijmo-wijev-agenda-event")).ToArray().Count();
        }

        public void ClickOnEventOfDate(DateTime date, int index=0) {
            // DateTime months run from 1 to 12 but the class names use 0 to 11, so 5 March 2021
            // targets wijmo-wijev-date_2021_2_5. The index picks among that day's events, and an
            // index that is too large throws ArgumentOutOfRangeException.
            var dateCell = ReportView.FindElements(By.CssSelector($".wijmo-wijev-list-details .wijmo-wijev-agenda-event.wijmo-wijev-date_{date.Year}_{date.Month-1}_{date.Day}"))[index];
                dateCell.Click();
        }

        public void AssertExpectedEventNamesByDate(DateTime date, string[] expectedEvents)
        {
            string[] actualEvents = BuildEventNamesListByDate(date).ToArray();
            // The comparison is ordered and exact, so the same names in a different order fail.
            if (!actualEvents.SequenceEqual(expectedEvents))
                throw new FrameworkAssertion("Fail: Expected events are not matching for date: " + date.ToShortDateString() + ",Expected values :" + string.Join(",", expectedEvents) + " Getting : " +string.Join(",", actualEvents));
        }

        private IWebElement GetEventsContainerByDate(DateTime date) {
            // Hidden containers for the same date are filtered out, so only the one on screen is
            // read.
            IWebElement[] dateEventContainers = ReportView.FindElementsSafe(By.CssSelector($".wijmo-wijev-agenda-day-container.wijmo-wijev-date_{date.Year}_{date.Month-1}_{date.Day}")).Where(element => element.Displayed).ToArray();

            
            var dateEventContainer = dateEventContainers.FirstOrDefault();

            if (dateEventContainer == null) throw new FrameworkAssertion("Fail: No event container found for date:" + date.ToShortDateString() );
            return dateEventContainer;
        }


        private string GetEventTitle(IWebElement eventElement)
        {
            return eventElement.FindElementSafe(By.ClassName("wijmo-wijev-agenda-event-title")).Text.Trim();
        }

        private List<string> BuildEventNamesListByDate(DateTime date)
        {
            var eventsInTitle = GetEventsContainerByDate(date).FindElementsSafe(By.ClassName("wijmo-wijev-agenda-event")).ToArray();
            List<string> actualEvents = new List<string>();
            foreach (var item in eventsInTitle)
            {
                actualEvents.Add(GetEventTitle(item));
            }
            return actualEvents;
        }
    }
}
