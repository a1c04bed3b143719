/*
 * Drives a date-time picker on a page. It points the inherited DateControl at the date-time
 * calendar container and builds a TimeControl over the opened calendar for the time slider, then
 * uses both to select, clear and check values. The time control is cached and rebuilt when the
 * calendar is missing, stale or hidden, and selecting a value drops the cache after the calendar
 * closes. Several checks poll with WaitUntil for up to five seconds.
 */
using System;
using System.Globalization;
using TorveNor.ServiceLayer.Services.Portal;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverDateTimePicker : CommonDatePicker
    {
        /// <summary>
        /// Passed to each new TimeControl, so set it before CalendarTimeSlider is first read or
        /// rebuilt.
        /// </summary>
        public TimeFormats TimeFormat  { get; set; } = default;
        private TimeControl timeControl = null;
        private IWebElement calendar = null;

        public SilverDateTimePicker(BasePage page) : base(page) { }

        public SilverDateTimePicker(BasePage page, string componentId) : base(page, componentId)
        {
            // Makes DateControl find the popup by the date-time picker's container class.
            this.DateControl.calendarClassSelector = "datetime-picker-container";
        }

        public override string CssSelector
        {
            get { return ".silver-datetimepicker .datepicker-input"; }
        }

        public TimeControl CalendarTimeSlider
        {
            get
            {
                // Reading this property can open the calendar, because a rebuild fetches it
                // through OpenAndFetchCalendar.
                if (timeControl == null || calendar == null || calendar.IsStale() || !calendar.Displayed)
                {
                    /** /To avoid StaleReference issue, see https://github.com/SeleniumHQ/selenium/issues/7531#issuecomment-653562778
                    ** Command [x1.47]: GetTimeInputValue({"id":":x1.47","param":{"requestId":"4.2.1","window":"4.2.1::F4D159C1B44A2E404B4E0B5F3C87DFC0","element":"22f10e65-48a5-4647-a186-77f06c2122aa"}}) failed: StaleElementReferenceException - The element "22f10e65-48a5-4647-a186-77f06c2122aa" is stale: either the element is no longer attached to the DOM, it is not in the current frame context, or the document has been refreshed.
                    */
                    calendar = this.DateControl.OpenAndFetchCalendar();//This is a stale reference - must refetch
                    timeControl = new TimeControl(_driver, calendar, TimeFormat);
                }
                return timeControl;
            }
        }

        /// <summary>
        /// Also waits for the value to change by default;
        /// </summary>
        public void SelectDateTimeFromCalendar(DateTime date, bool waitTillDateValueChange = true)
        {
            // Captured before the calendar opens, so the later check compares against the value
            // from before the selection.
            var currentlySelectedValue = this.DateControl.Value;
            this.DateControl.OpenCalendarAndSelectDate(date);
            // Only hours, minutes and seconds reach the slider; the date part was already picked
            // in the calendar on the line above.
            this.CalendarTimeSlider.UpdateTime(new TimeSpan(date.Hour, date.Minute, date.Second));
            this.DateControl.CloseCalendar();
            // Cleared because the calendar is now closed; the next CalendarTimeSlider read reopens
            // it and builds a new control.
            timeControl = null;//GetFreshReference;
            if (waitTillDateValueChange)
            {
                DateControl.IsDateTimeSameAs(currentlySelectedValue);
            }
        }

        public void WaitTillDateTimeGetCleared()
        {
            WaitUntil(() => Text == string.Empty, TimeSpan.FromSeconds(5));
        }

        public void AssertSliderStyle(string cssProp, string value, string msg)
        {
            AssertStyle(cssProp, value, msg, this.DateControl.OpenAndFetchCalendar()?.FindElement(By.ClassName("vertical_slider_container")));
        }

        public void ClearUsingCalendar()
        {
            // Each poll clicks clear and closes the calendar again, retrying until Text is empty
            // or five seconds pass.
            WaitUntil(() => { this.DateControl.ClickClear(); this.DateControl.CloseCalendar(); return Text == string.Empty; }, TimeSpan.FromSeconds(5));
        }

        public bool HasAllValidationsGone
        {
            get
            {
                var hasValidation = true;
                // A zero timeout keeps each GetAllIssues call from waiting on its own, so the
                // five-second loop does the polling; the property returns the result of the last
                // poll.
                WaitUntil(() => { hasValidation = GetAllIssues(TimeSpan.FromSeconds(0)).Length == 0; return hasValidation; },
                    TimeSpan.FromSeconds(5));
                return hasValidation;
            }
        }
        public void AssertCalendarIconStyle(string cssProp, string value, string msg)
        {
            var icon = this.ControlLayoutElement.FindElement(By.ClassName("datepicker-icon-container"));
            AssertStyle(cssProp, value, msg, icon);
        }

        public void AssertLayerStyle(string cssProperty, string value, string msg)
        {
            var layer = this.DateControl.OpenAndFetchCalendar();
            AssertStyle(cssProperty, value, msg, layer);
        }

        public void IsNowButtonWorking()
        {
            CalendarTimeSlider.ClickNow();
            var timeInSlider = CalendarTimeSlider.GetTime();
            var expectedDateTimeValue = DateControl.Value;
            // For example, if the control's date part is D and the slider reads 14:05:30, this
            // value is D 14:05:30. It is compared below with D at the current clock time, and the
            // second check compares today at 14:05:30 with the current clock time.
            var expectedDateTimeControlVal = new DateTime(expectedDateTimeValue.Year, expectedDateTimeValue.Month, expectedDateTimeValue.Day, timeInSlider.Hours, timeInSlider.Minutes, timeInSlider.Seconds);
            var dateTimeNow = DateTime.Now;
            var now = new DateTime(expectedDateTimeValue.Year, expectedDateTimeValue.Month, expectedDateTimeValue.Day, dateTimeNow.Hour, dateTimeNow.Minute, dateTimeNow.Second);
            var expectedTimeSliderHeaderText = new DateTime(dateTimeNow.Year, dateTimeNow.Month, dateTimeNow.Day, timeInSlider.Hours, timeInSlider.Minutes, timeInSlider.Seconds);
            var isExpected = DateControl.IsDateEqual(now, expectedDateTimeControlVal) && DateControl.IsDateEqual(expectedTimeSliderHeaderText, dateTimeNow);
            if (!isExpected)
                //we are deliberately brute forcing the message as too many failure tests fail because of this statement and one by one assertions did not work.
                throw new FrameworkAssertion($"Now button is not working correctly. Expected DateTime: '{now}' Getting:'{expectedDateTimeControlVal}' and Expected Time slider header value: '{dateTimeNow.TimeOfDay}' Getting: '{expectedTimeSliderHeaderText.TimeOfDay}'");
        }

        public bool HasSecondsPresentInDateTime()
        {
            DateTime actual;
            // The expected input format is the culture's short date pattern and the slider's time
            // format, joined by a space.
            var inputControlFormat = $"{new CultureInfo(DateControl.Culture).DateTimeFormat.ShortDatePattern} {CalendarTimeSlider.GetTimeFormat()}";
            DateTime.TryParseExact(Text, inputControlFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out actual);
            // TryParseExact leaves MinValue when it fails, so this is true only when Text does not
            // match that format, including when Text is empty.
            return actual == DateTime.MinValue;
        }

        public bool HasNullValue()
        {
            return String.IsNullOrEmpty(Text);
        }
    }
}
