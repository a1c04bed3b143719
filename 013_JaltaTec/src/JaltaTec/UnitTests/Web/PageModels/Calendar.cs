/*
 * Reads and sets a date on a date-picker widget inside one root element by clicking through its
 * year, month and day views with Selenium. The CSS class names it looks for are kept in the public
 * string fields. When editor is true, the year and month setters work with a different picker
 * markup that uses dpc-calendar classes. Value ties the parts together: it reads Year, Month and
 * Day to build a date, and sets them in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using System.Globalization;

namespace JaltaTec.UnitTests.Web.PageModels
{
    public class Calendar : BasePage
    {
        /// <summary>
        /// When true, the Month setter clicks MonthSelector and SelectYear uses the dpc-calendar
        /// year picker, so MonthSelector must be set before setting Month in editor mode.
        /// </summary>
        public bool editor;
        protected IWebElement calendar;
        public string MonthSelector;
        public string MonthCalendar = "CalenderMonth";
        public string MonthPicker = "ui-datepicker-month";
        public string YearSelector = "ui-datepicker-year";
        public string CurrentDaySelector = "ui-datepicker-current-day";
        public string SelectDaySelector = "td:not(.ui-datepicker-other-month)";
        public string Previous = "ui-datepicker-prev";
        public string Next = "ui-datepicker-next";

        public Calendar(RemoteWebDriver driver, IWebElement calendarElement) : base(driver)
        {
            calendar = calendarElement;
        }

        /// <summary>
        /// Provides the following members:
        /// -> Set calendar to specific date
        /// -> Get date selected on calendar
        /// -> Set calendar to specific month and year
        /// -> Get month and year selected on calendar
        /// -> Set calendar to specific day
        /// -> Get day selected on calendar
        /// </summary>
        public DateTime Value
        {
            // Each part is read from the page, so new DateTime throws ArgumentOutOfRangeException
            // if the shown parts do not form a valid date.
            get => new DateTime(Year, Month, Day);
            set
            {
                //Needed to set in this order
                Year = value.Year;
                // Day is last because SelectDay only searches the day cells of the month currently
                // on screen, so the year and month must already be showing.
                Month = value.Month;
                Day = value.Day;
            }
        }
        public int Month
        {
            get
            {
                var month = 1;
                DoSafeFromStaling(() =>
                {
                    // Only the first three letters of the month label are used, so "March" becomes
                    // "Mar" and parses as month 3 under the invariant culture.
                    month = DateTime.ParseExact(GetMonth()?.Text.Substring(0, 3), "MMM", CultureInfo.InvariantCulture).Month;
                });
                return month;
            }
            set
            {
                DoSafeFromStaling(() =>
                {
                    // The month grid is opened by clicking the month label only when it is not
                    // already open.
                    var monthCalendar = calendar.FindElementSafe(By.ClassName(MonthCalendar));
                    if (monthCalendar == null)
                    {
                        GetMonth().Click();
                    }
                    if (editor)
                        calendar.FindElement(By.CssSelector(MonthSelector)).Click();
                    else
                        calendar.FindElement(By.CssSelector($"[data-month='{value}']")).Click();
                });
            }
        }
        public int Year
        {
            get
            {
                // The label must be a plain number here, and int.Parse throws on a range such as
                // "2010-2019", which is the format GetYearRange reads from the same element.
                return int.Parse(GetYear()?.Text);
            }
            set
            {
                var currentYear = int.Parse(GetYear()?.Text);
                // Returns early when the target year is already shown, so the picker is never
                // opened.
                if (value == currentYear)
                {
                    // We're already the year we would like
                    return;
                }

                SelectYear(value);
            }
        }
        public int Day
        {
            get
            {
                // Reads the highlighted day cell, and Selenium's FindElement throws if no cell is
                // highlighted.
                return int.Parse(calendar.FindElement(By.ClassName(CurrentDaySelector)).Text);
            }
            set => SelectDay(value);
        }

        protected IWebElement GetYear()
        {
            return calendar?.FindElement(By.ClassName(YearSelector));
        }

        private IWebElement GetMonth()
        {
            return calendar?.FindElement(By.ClassName(MonthPicker));
        }

        private void SelectYear(int yearToSelect)
        {
            if (editor)
            {
                bool isYearDisplayed = false;
                // The year picker is opened only if it does not appear within the short wait.
                var monthCalendar = calendar.FindElementSafeWithWait(By.ClassName("dpc-calendar__year-picker"),1);
                if (monthCalendar == null) GetYear().Click();

                do
                {
                    DoSafeFromStaling(() =>
                    {
                        var yearsList = calendar.FindElements(By.CssSelector(".dpc-calendar__picker-button"));

                        // The button text must equal the year's digits exactly.
                        var yearToPick = yearsList.FirstOrDefault(s => s.Text.Equals(yearToSelect.ToString()));
                        if (yearToPick == null)
                        {
                            var year = calendar.FindElementSafeWithWait(By.ClassName("dpc-calendar__picker-button"),10);
                            FrameworkUnitTestAssertion.AssertNotNull(year, "Calendar Year Picker is not displayed");                            
                            // The target is compared with the year on the first picker button: a
                            // smaller target pages back, otherwise it pages forward, and the loop
                            // runs again until the year's button appears and is clicked.
                            if (yearToSelect < Convert.ToInt32(year.Text)) WaitableDriver.GetElementByCssSelector(calendar, "." + Previous, false).Click();
                            else WaitableDriver.GetElementByCssSelector(calendar, "." + Next, false).Click();
                            isYearDisplayed = false;
                        }                            
                        else
                        {
                            yearToPick.Click();
                            isYearDisplayed = true;
                        }
                    });
                }
                while (!isYearDisplayed);
            }
            else
            {
                //showing year picker
                for (int i = 0; i < 2; i++)
                {
                    // Two clicks on the label move from the day view out to the view that lists a
                    // range of years.
                    GetYear().Click();
                }

                // Zero means no range has been read yet, so the first pass reads the range without
                // paging and the loop keeps going while the bounds are zero.
                int lowerYearRange = 0;
                int upperYearRange = 0;

                //navigate until the selected year is in between the available years
                do
                {
                    //navigate to the right or left side of the calendar huge year selector
                    if (lowerYearRange != 0 && upperYearRange != 0)
                    {
                        //if selected year is lower than range, display the previous huge year range
                        if (yearToSelect < lowerYearRange)
                        {
                            // For example, with 2020-2029 shown and a target of 2015, Prev is
                            // clicked and the next pass reads 2010-2019, which ends the loop.
                            ClickPrevOnCalendar();
                        }

                        //if selected year is greater than range, display the next huge year range
                        if (yearToSelect > upperYearRange)
                        {
                            ClickNextOnCalendar();
                        }
                    }

                    //get the available years per view
                    var getYearRange = GetYearRange();

                    // When the label is not a two-part range, the bounds keep their earlier
                    // values.
                    if (getYearRange.ContainsKey("lowerRange"))
                    {
                        lowerYearRange = getYearRange["lowerRange"];
                        upperYearRange = getYearRange["upperRange"];
                    }
                } while (yearToSelect < lowerYearRange || yearToSelect > upperYearRange || lowerYearRange == 0);

                //year is listed in the huge year selector

                calendar.FindElement(By.CssSelector($"[data-year='{yearToSelect}']")).Click();
            }
        }

        private void SelectDay(int date)
        {
            var days = calendar.FindElements(By.CssSelector(SelectDaySelector));
            // Days from other months are left out by SelectDaySelector, so "1" matches only the
            // shown month's first day, and when nothing matches the method does nothing.
            var element = days.FirstOrDefault(x => x.Text == date.ToString());
            if (element != null)
            {
                element.Click();
            }
        }

        private void ClickPrevOnCalendar()
        {
            calendar.FindElement(By.ClassName(Previous)).Click();
        }

        private void ClickNextOnCalendar()
        {
            calendar.FindElement(By.ClassName(Next)).Click();
        }

        private Dictionary<string, int> GetYearRange()
        {
            var yearRange = new Dictionary<string, int>();
            // A label such as "2010-2019" splits into 2010 and 2019; any other form gives an empty
            // dictionary.
            var yearText = GetYear()?.Text.Split('-');
            if (yearText.Length == 2)
            {
                yearRange.Add("lowerRange", int.Parse(yearText[0]));
                yearRange.Add("upperRange", int.Parse(yearText[1]));
            }

            return yearRange;
        }

        public void SelectInactiveDay(int date)
        {
            IWebElement dateElement = null;
            bool result = false;
            // Checks for up to five seconds for an inactive-styled day whose text matches and that
            // is clickable, and result records whether that check succeeded so the assertion can
            // report it.
            WaitUntil(() => (dateElement = calendar.FindElementsSafe(By.ClassName("dpc-calendar__day-button--inactive")).FirstOrDefault(i => i.Text == date.ToString())) != null && (result = dateElement.IsClickable()), TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(result, $"Fail: '{date}' inactive date is not present on the calendar.");
            dateElement.Click();
        }

        public string CurrentMonth
        {
            get => GetMonth().Text;
        }

        public string GetShortMonthName(int monthNumber)
        {
            // The month grid is opened to read the label and is left open afterwards.
            GetMonth().Click();
            return calendar.FindElementSafe(By.CssSelector($"[data-month='{monthNumber}']")).Text;
        }

        /// <summary>
        /// dayIndex counts from zero over the header spans, which are looked up again on each call.
        /// </summary>
        public string GetShortDayName(int dayIndex) => dayHeaders[dayIndex].Text;
        public string GetDayTitle(int dayIndex) => dayHeaders[dayIndex].GetAttribute("title"); // dayHeaders contains a span with a title

        private IWebElement[] dayHeaders => calendar.FindElementsSafe(By.CssSelector("th span")).ToArray();
    }
}
