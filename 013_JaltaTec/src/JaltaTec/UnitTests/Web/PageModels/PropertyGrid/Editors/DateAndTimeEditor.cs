/*
 * Models a date-and-time property editor by pairing a DateControl for the date part with a
 * TimeControl for the time slider inside the opened calendar. Initialize finds the text input and
 * points DateControl at the drop-down calendar and the date-time icon classes.
 * SelectDateTimeFromCalendar then chains date selection, time setting and closing the calendar.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.ServiceLayer.Services.Portal;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class DateAndTimeEditor : BaseEditor
    {
        private IWebElement dateTimePickerInput = null;
        public DateControl DateControl { get; set; }
        public SilverDateTimePicker DateTimeControl { get; }
        public TimeFormats TimeFormat { get; set; } = default;

        private BasePropertyGrid propertyGrid = null;

        private TimeControl timeControl;
        /// <summary>
        /// Created on first access by opening the calendar through DateControl, then cached.
        /// TimeFormat is read only at that moment, so set it before the first use.
        /// </summary>
        public TimeControl CalendarTimeSlider
        {
            get
            {
                if (timeControl == null)
                {
                    timeControl = new TimeControl(_driver, DateControl.OpenAndFetchCalendar(), TimeFormat);
                }
                return timeControl;
            }
        }
        public DateAndTimeEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
            this.propertyGrid = propertyGrid;
        }

        protected override void Initialize()
        {
            DoSafeFromStaling(() =>
            {
                dateTimePickerInput = FieldContainer.FindElement(By.ClassName("dpc-text-input"));
            });
            // DateControl is built around the input found above, so that lookup has to run first.
            DateControl = new DateControl(propertyGrid, dateTimePickerInput, FieldContainer);
            DateControl.calendarClassSelector = "dpc-drop-down";
            DateControl.datePickerIconClassSelector = "dpc-datetime-picker__date-time-icon";
            DateControl.datePickerButtonSelector = "dpc-text-button";
            DateControl.editor = true;
        }

        public bool IsLoaded()
        {
            var isLoaded = false;
            // Each poll of the 8-second wait builds its own 10-second stale-retry wait. The method
            // returns the last visibility state it observed.
            this.WaitUntil(() =>
            {
                WebTestsHelper.DoSafeFromStaling(new WebDriverWait(_driver, TimeSpan.FromSeconds(10)), () =>
                {
                    isLoaded = dateTimePickerInput != null && dateTimePickerInput.Displayed;
                });
                return isLoaded;
            }, TimeSpan.FromSeconds(8));
            return isLoaded;
        }
        public void SelectDateTimeFromCalendar(DateTime date, bool waitTillDateValueChange = true)
        {
            // The value before selection is captured so it can be passed to IsDateTimeSameAs
            // afterwards.
            var datetime = DateControl.Value;
            DateControl.OpenCalendarAndSelectDate(date, false, false);
            // Only hour, minute and second go to the slider. For 14:30:05 this is a TimeSpan of 14
            // h 30 min 5 s, and milliseconds are dropped.
            CalendarTimeSlider.SetTime(new TimeSpan(date.Hour, date.Minute, date.Second));
            DateControl.CloseCalendar();
            if (waitTillDateValueChange)
            {
                DateControl.IsDateTimeSameAs(datetime);
            }
        }
    }
}
