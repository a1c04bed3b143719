/*
 * Models the mobile calendar mode of a report in Selenium tests. This mode has a title bar with
 * previous and next buttons, day cells that carry event counts, and a panel listing the chosen
 * day's events. Day lookups take the day cells without an inactive marker and match a cell by its
 * number text. Each Assert method polls its condition with WaitUntil for the given seconds, keeps
 * the last result, and throws an Exception carrying the caller's message with the expected and
 * current values if the result stays false.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class MobileCalendarView : MobileBaseReportView
    {
        private const string CSS_SELECTOR = ".calander-mode";
        public MobileCalendarView(MobileReportViewer mobileReportViewer) :base(mobileReportViewer, CSS_SELECTOR)
        {
        }

        /// <summary>
        /// These elements are looked up again on every access rather than cached.
        /// </summary>
        IWebElement TitleBar => ReportView.FindElementSafe(By.ClassName("calender-title"));
        public String Title => TitleBar.Text;


        public void AssertTitle(string expectedTitle, string failMessege, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = Title.Equals(expectedTitle), TimeSpan.FromSeconds(timeout));
            // The message reads Title again, so it shows the value at throw time, which can differ
            // from the last polled value.
            if (!result) throw new Exception($"{failMessege}, Expected title as {expectedTitle} but getting {Title}");
        }

        /// <summary>
        /// The previous button is searched for inside the title bar, but the next button is
        /// searched for anywhere in the view.
        /// </summary>
        IWebElement PreviousButton => TitleBar.FindElementSafe(By.ClassName("previous-date"));
        IWebElement NextButton => ReportView.FindElementSafe(By.ClassName("next-date"));

        public void ClickOnPreviousButton()
            => PreviousButton.Click();

        public void ClickOnNextButton()
            => NextButton.Click();

        private IWebElement[] GetDates()
            => ReportView.FindElementsSafe(By.ClassName("calender-day-cell")).Where(i => !i.HasChild(By.ClassName("calender-cell-incative"))).ToArray();

        private IWebElement GetDate(int date)
            => GetDates().FirstOrDefault(i => i.FindElementSafe(By.ClassName("cal-cell")).Text.Equals(date.ToString()));

        public void SelectDate(int date)
            => GetDate(date).Click();

        public string GetActiveDate() {
            // Picks the first cell that holds an active-date element and returns that element's
            // text.
            var parent = GetDates().FirstOrDefault(i => i.FindElementSafe(By.ClassName("active-date")) != null);
            return parent.FindElementSafe(By.ClassName("active-date")).Text;
        }

        public void AssertActiveDate(int activeDate, string failMessege, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetActiveDate().Equals(activeDate.ToString()), TimeSpan.FromSeconds(timeout));
            if(!result)
                throw new Exception($"{failMessege}, Expected active date as {activeDate} but getting {GetActiveDate()}");
        }

        public int EventCountOnDate(int date)
        {
            string eventCount = GetDate(date).FindElementSafe(By.ClassName("calender-items-count")).GetAttribute("data-item-count");
            // The count is read from the data-item-count attribute, not the visible text.
            // Convert.ToInt32 turns a null attribute into 0.
            return Convert.ToInt32(eventCount);
        }
        public void AssertEventCountOnDate(int date, int count, string failMessege, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = EventCountOnDate(date).Equals(count), TimeSpan.FromSeconds(timeout));
            if (!result)
                throw new Exception($"{failMessege}, Expected event count as {count} but getting {EventCountOnDate(date)}");
        }



        private IWebElement GetEventsContainer()
            => ReportView.FindElementsSafe(By.ClassName("calender-day-report")).Where(i => i.Displayed).FirstOrDefault();

        public bool IsEventContainerDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetEventsContainer() != null, TimeSpan.FromSeconds(timeout));
            return result;
        }

        private IWebElement[] GetAllEvents()
        => GetEventsContainer().FindElementsSafe(By.CssSelector(".calender-text-report li")).Where(i => i.Displayed).ToArray();
        
        
        public void AssertCountOfEventDisplayed(int count, string failMessege, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetAllEvents().Count().Equals(count), TimeSpan.FromSeconds(timeout));
            if (!result)
                throw new Exception($"{failMessege}, Expected count event displayed as {count} but getting {GetAllEvents().Count()}");
        }

        /// <summary>
        /// Matches by substring, so the first displayed event whose text contains the given text is
        /// returned.
        /// </summary>
        private IWebElement GetEventContainingText(string text) => GetAllEvents().FirstOrDefault(i => i.Text.Contains(text));

        public bool HasEventContainingText(string text, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetEventContainingText(text) != null, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void ClickOnEventContainingText(string text)
            => GetEventContainingText(text).Click();
    }
}
