/*
 * Page model for one date input and its container. It types and reads the raw text, parses it into
 * a DateTime with the Culture setting, and treats two dates as equal when they are at most two
 * minutes apart. It opens the calendar popup by clicking the picker icon and hands date selection
 * to a Calendar whose selectors depend on the editor flag. The editor flag also sets the
 * suggestion tooltip's selectors, and that tooltip reads the suggestion shown for typed text. The
 * tooltip and the plain CalendarControl are created on first use and cached, so set editor before
 * using either.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Globalization;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class DateControl : BasePage
    {
        private IWebElement dateControlInput;
        private IWebElement dateControlaContainer;
        private IWebElement calendar;
        private Calendar calendarControl;
        /// <summary>
        /// Switches both the calendar and the tooltip to the "dpc-" selectors; the cached tooltip
        /// keeps whatever mode was active when it was first built.
        /// </summary>
        public bool editor;
        SuggestionTooltip suggestionTooltip { get; set; }
        /// <summary>
        /// Selectors are public fields, so tests can retarget them to a different widget markup
        /// before the control is used.
        /// </summary>
        public string calendarClassSelector = "calendar";
        public string datePickerIconClassSelector = "datepicker-icon";
        public string datePickerButtonSelector = "ui-datepicker-current";

        public string Culture { get; set; } = "en-US";

        public DateControl(BasePage page, IWebElement dateControlInput, IWebElement dateControlContainer) : base(page)
        {
            this.dateControlInput = dateControlInput;
            this.dateControlaContainer = dateControlContainer;
        }

        public string Text
        {
            get
            {
                return dateControlInput.GetAttribute("value");
            }
            set
            {
                // Ctrl+A selects the current content so the typed value replaces it instead of
                // being appended.
                dateControlInput.SendKeys(Keys.Control + "a");
                dateControlInput.SendKeys(value);
            }
        }

        /// <summary>
        /// Despite the name, this waits up to five seconds until the value is no longer within two
        /// minutes of previousDT, that is, until the field has changed.
        /// </summary>
        public void IsDateTimeSameAs(DateTime previousDT)
        {
            this.WaitUntil(() => !HasDateTimeValue(previousDT), TimeSpan.FromSeconds(5));
        }

        public bool HasDateTimeValue(DateTime expectedDateTime)
        {
            DateTime modelDateTime = Value;
            return IsDateEqual(expectedDateTime, modelDateTime);
        }

        public bool HasDateTimeValueMatchWithWait(DateTime expectedDateTime)
        {
            var result = false;
            // The lambda stores each poll's outcome, so the method returns whatever the last
            // evaluation produced.
            this.WaitUntil(() => result = this.HasDateTimeValue(expectedDateTime), TimeSpan.FromSeconds(5));
            return result;
        }

        public DateTime Value
        {
            get
            {
                DateTime dateTime;
                // An empty or unparseable text leaves dateTime as DateTime.MinValue, which is what
                // the getter then returns.
                bool value = DateTime.TryParse(this.Text, new CultureInfo(Culture), DateTimeStyles.None, out dateTime);
                return dateTime;
            }
        }

        /// <summary>
        /// Compares the absolute gap, so argument order does not matter: 10:00 against 10:02 gives
        /// 2 minutes and is equal (inclusive), while 10:00 against 10:02:30 gives 2.5 and is not.
        /// </summary>
        public bool IsDateEqual(DateTime date1, DateTime date2)
        {
            TimeSpan difference = date1 - date2;
            if (difference.TotalMinutes < TimeSpan.Zero.TotalMinutes)
            {
                difference = difference.Negate();
            }
            return difference.TotalMinutes <= 2;
        }

        private Calendar IntializeCalendar(IWebElement calendar, DateTime dateTime)
        {
            Calendar calendarControl;
            // Editor calendars use the "dpc-calendar" markup; MonthSelector becomes an id selector
            // from the target month's full name formatted with the thread culture, not Culture.
            if (editor)
            {
                calendarControl = new Calendar(_driver, calendar)
                {
                    MonthCalendar = "dpc-calendar__picker-button",
                    MonthPicker = "dpc-calendar__title-month",
                    YearSelector = "dpc-calendar__title-year",
                    CurrentDaySelector = "dpc-calendar__day-button--selected",
                    SelectDaySelector = ".dpc-calendar__day-button:not(.dpc-calendar__day-button--inactive)",
                    Previous = "dpc-calendar__prev-icon",
                    Next = "dpc-calendar__next-icon",
                    MonthSelector = "#" + dateTime.ToString("MMMM"),
                    editor = true,
                };
            }
            else
            {
                calendarControl = new Calendar(_driver, calendar);
            }
            return calendarControl;
        }

        public void OpenCalendarAndSelectDate(DateTime date, bool wait = true, bool closeCalendar = true)
        {
            // The value is captured before the calendar opens so the final wait can detect that
            // the selection changed it.
            var previousDT = Value;
            var fetchedCalendar = OpenAndFetchCalendar();
            // If no calendar could be found, nothing is selected and no wait happens.
            if (fetchedCalendar != null)
            {
                var calControl = IntializeCalendar(fetchedCalendar, date);
                calControl.Value = date;

                if (closeCalendar)
                    CloseCalendar();

                if (wait)
                    IsDateTimeSameAs(previousDT);
            }
        }

        public SuggestionTooltip SuggestionTooltip
        {
            get
            {
                if (suggestionTooltip == null)
                {
                    // Editor mode points the tooltip at the "dpc-drop-down" markup; otherwise the
                    // tooltip's own default selectors apply.
                    if (editor)
                    {
                        suggestionTooltip = new SuggestionTooltip(this);
                        SuggestionTooltip.ToolTipClassSelector = "dpc-drop-down";
                        SuggestionTooltip.ToolTipTextClassSelector = "dpc-drop-down__option";
                        return suggestionTooltip;
                    }
                    suggestionTooltip = new SuggestionTooltip(this);
                }
                return suggestionTooltip;
            }
        }
        public void OpenToolTipForText(string text)
        {
            this.Text = text;
            this.WaitUntil(() => this.SuggestionTooltip.GetToolTip() != null, TimeSpan.FromSeconds(5));
        }

        public void OpenToolTip(DateTime dateTime)
        {
            // Uses Culture's general date and time pattern, so the tooltip sees text in the same
            // culture that Value parses with.
            string dt = dateTime.ToString(new CultureInfo(Culture)); 
            OpenToolTipForText(dt);
        }

        public DateTime GetSuggestedDateTime()
        {
            string suggestion = null;
            this.WaitUntil(() =>
             {
                 // Reads the second suggestion entry (index 1) and polls up to three seconds until
                 // it is non-empty.
                 suggestion = SuggestionTooltip.GetSuggestion().ElementAtOrDefault(1);
                 return !string.IsNullOrEmpty(suggestion);
             }, TimeSpan.FromSeconds(3));

            DateTime dt;
            // If no suggestion appeared, parsing null fails and DateTime.MinValue is returned.
            DateTime.TryParse(suggestion, new CultureInfo(this.Culture), DateTimeStyles.None, out dt);
            return dt;
        }

        public bool ToolTipHasSuggestion(DateTime dateTime)
        {
            return IsDateEqual(dateTime, GetSuggestedDateTime());
        }

        public void CloseCalendar()
        {
            DoSafeFromStaling(
            () =>
            {
                var icon = GetDatePickerIcon();
                if (icon != null)
                {
                    new Actions(_driver).Click(icon).Perform();
                }
            });
        }

        public bool ToolTipHasInvalidDateFormatSuggestion()
        {
            // Only the first suggestion entry is checked against the literal message.
            return SuggestionTooltip.GetSuggestion()[0] == "Invalid Date Format";
        }

        public bool HasDateWithFormat(DateTime expectedDate, string format)
        {
            // Parsing uses the exact format with the invariant culture, so "dd/MM/yyyy" text only
            // matches that layout, then the two-minute tolerance is applied.
            if (string.IsNullOrEmpty(format))
                return false;
            var value = Text;
            DateTime strDate;
            var converted = DateTime.TryParseExact(value, format,
                                       CultureInfo.InvariantCulture,
                                       DateTimeStyles.None, out strDate);
            return converted && IsDateEqual(expectedDate, strDate);
        }

        public bool IsDatePickerIconVisible()
        {
            var element = GetDatePickerIcon();
            return element?.Displayed ?? false;
        }

        public bool IsCalenderDisplayed()
        {
            bool isCalendarVisible = false;
            // The assignment inside the lambda keeps the last poll's result for the return.
            this.WaitUntil(() => isCalendarVisible = GetCalendar() != null, TimeSpan.FromSeconds(5));
            return isCalendarVisible;
        }

        public void OpenCalendar()
        {
            var icon = GetDatePickerIcon();
            icon.Click();
            this.WaitUntil(() =>
            {
                var cal = GetCalendar();
                return cal != null && cal.Displayed;
            }, TimeSpan.FromSeconds(5));
        }

        public IWebElement OpenAndFetchCalendar()
        {
            var cal = GetCalendar();
            // An already visible calendar is returned without clicking the icon, because a click
            // could close it.
            if (cal == null || !cal.Displayed)
            {
                OpenCalendar(); // initialize calendar
                // Re-queries until reading Text no longer throws a stale-element error, so the
                // returned element belongs to the freshly rendered popup.
                this.WaitUntil(() =>
                {
                    try
                    {
                        cal = GetCalendar();
                        var calText = cal?.Text;
                        return true;
                    }
                    catch (OpenQA.Selenium.StaleElementReferenceException)
                    {
                        return false;
                    }
                }, TimeSpan.FromSeconds(5));
            }
            return cal;
        }

        public IWebElement GetCalendar()
        {
            IWebElement calendar = null;
            WebTestsHelper.DoSafeFromStaling(new WebDriverWait(_driver, TimeSpan.FromSeconds(10)), () =>
            {
                // Searches the whole page, not the container, and takes the first displayed match.
                calendar = _driver.FindElements(By.ClassName(calendarClassSelector))?.FirstOrDefault(x => x.Displayed);
            });
            return calendar;
        }

        private IWebElement GetDatePickerIcon()
        {
            // Scoped to this control's container so other date controls' icons are not picked up.
            return dateControlaContainer.FindElement(By.ClassName(datePickerIconClassSelector));
        }

        public void GetCalendar(IWebElement element)
        {
            calendar = element;
        }

        public void ClickClear()
        {
            // Opens the calendar if needed and clicks the button labelled "Clear"; if none exists,
            // nothing happens.
            var x = OpenAndFetchCalendar().FindElements(By.ClassName(datePickerButtonSelector));
            var clear = x.Where(x => x.Text == "Clear").FirstOrDefault();
            if (clear != null)
                clear.Click();
        }

        /// <summary>
        /// Lazily opens the calendar and wraps it with default (non-editor) selectors; the wrapper
        /// is reused for later calls.
        /// </summary>
        Calendar CalendarControl
        {
            get
            {
                if (calendarControl == null)
                {
                    var cal = OpenAndFetchCalendar();
                    calendarControl = new Calendar(_driver, cal);
                }
                return calendarControl;
            }
        }

        public string TodayText
        {
            get
            {
                // Looks for the jQuery UI style "today" button inside the currently displayed
                // calendar.
                return GetCalendar().FindElementSafe(By.CssSelector("[data-handler='today']")).Text;
            }
        }

        public string CurrentMonth
        {
            get
            {
                return CalendarControl.CurrentMonth;
            }
        }

        /// <summary>
        /// These helpers delegate to the cached CalendarControl, so the first call opens the
        /// calendar.
        /// </summary>
        public string GetShortDayName(int dayIndex) => CalendarControl.GetShortDayName(dayIndex);

        public string GetDayTitle(int dayIndex) => CalendarControl.GetDayTitle(dayIndex);

        public string GetShortMonthName(int monthNumber) => CalendarControl.GetShortMonthName(monthNumber);

    }
}
