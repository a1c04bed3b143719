/*
 * Models a date-only property editor. Initialize finds the text input and builds a DateControl
 * aimed at the calendar and date icon classes, and SelectDateFromCalendar drives that control. It
 * follows the same steps as DateAndTimeEditor but has no time slider. It also uses different
 * calendar and icon selectors and passes a different third flag when selecting.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.ServiceLayer.Services.Portal;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class DateEditor : BaseEditor
    {
        private IWebElement datePickerInput;
        public DateControl DateControl { get; set; }
        private BasePropertyGrid propertyGrid = null;

        public DateEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
            this.propertyGrid = propertyGrid;
        }

        protected override void Initialize()
        {
            DoSafeFromStaling(() =>
            {
                datePickerInput = FieldContainer.FindElement(By.ClassName("dpc-text-input"));
            });
            // Must follow the lookup above, since the control is built around datePickerInput.
            DateControl = new DateControl(propertyGrid, datePickerInput, FieldContainer);
            DateControl.calendarClassSelector = "dpc-calendar";
            DateControl.datePickerIconClassSelector = "dpc-datetime-picker__date-icon";
            DateControl.datePickerButtonSelector = "dpc-text-button";
            DateControl.editor = true;
        }

        public bool IsLoaded()
        {
            var isLoaded = false;
            // Polls for up to 8 seconds, and each poll retries stale references for up to 10
            // seconds. The last observed visibility is returned.
            this.WaitUntil(() =>
            {
                WebTestsHelper.DoSafeFromStaling(new WebDriverWait(_driver, TimeSpan.FromSeconds(10)), () =>
                {
                    isLoaded = datePickerInput != null && datePickerInput.Displayed;
                });
                return isLoaded;
            }, TimeSpan.FromSeconds(8));
            return isLoaded;
        }

        public void SelectDateFromCalendar(DateTime date, bool waitTillDateValueChange = true)
        {
            // The value before selection is kept so it can be passed to IsDateTimeSameAs once the
            // date is picked.
            var datetime = DateControl.Value;
            DateControl.OpenCalendarAndSelectDate(date, false, true);
            if (waitTillDateValueChange)
            {
                DateControl.IsDateTimeSameAs(datetime);
            }
        }
    }
}
