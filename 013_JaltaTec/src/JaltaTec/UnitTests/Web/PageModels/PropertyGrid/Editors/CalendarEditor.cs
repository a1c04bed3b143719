/*
 * Wraps a calendar property editor in a general Calendar model, configured with this editor's CSS
 * class names for month, year, day and navigation controls. Setting a date first points the
 * calendar at the target month's element, then lets the Calendar select the date. HasDate and
 * Isloaded poll the rendered calendar until it shows the expected state.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class CalendarEditor : BaseEditor
    {
        string monthName;

        IWebElement calendarElemnet;
        public Calendar Calendar;

        public CalendarEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            calendarElemnet = FieldContainer.FindElement(By.ClassName("dpc-calendar"));
            // Most entries are class names, but SelectDaySelector carries a leading dot, so it is
            // used as a CSS selector.
            Calendar = new Calendar(_driver, calendarElemnet)
            {
                MonthCalendar = "dpc-calendar__picker-button",
                MonthPicker = "dpc-calendar__title-month",
                YearSelector = "dpc-calendar__title-year",
                CurrentDaySelector = "dpc-calendar__day-button--selected",
                SelectDaySelector = ".dpc-calendar__day-button",
                Previous = "dpc-calendar__prev-icon",
                Next = "dpc-calendar__next-icon",
                editor =true
            };
        }

        public DateTime Value
        {
            get => Calendar.Value;
            set
            {
                // "MMMM" gives the full month name in the current culture, so a date in March
                // gives the selector "#March". It is set before Value so that the calendar
                // navigates to that month.
                monthName = value.ToString("MMMM");
                Calendar.MonthSelector = "#" + monthName;
                Calendar.Value = value;
            }
        }

        public bool HasDate(DateTime expectedDate)
        {
            bool hasDate = false;
            // The expected value is cut to its date part, so a time of 14:30 is compared as
            // midnight on the same day; the check polls for up to 15 seconds.
            WaitUntil(()=> hasDate = (expectedDate = new DateTime(expectedDate.Year, expectedDate.Month, expectedDate.Day))  == Value, TimeSpan.FromSeconds(15));
            return hasDate;
        }

        public bool Isloaded()
        {
            bool isLoaded = false;
            WaitUntil(() =>
            {
                // The calendar counts as loaded once its month title is displayed, with a 5-second
                // limit.
                var element = calendarElemnet.FindElementSafe(By.ClassName("dpc-calendar__title-month"));
                return isLoaded = element != null && element.Displayed;
            }, TimeSpan.FromSeconds(5));
            return isLoaded;
        }
    }   
}
