/*
 * Models a mobile time input for UI tests. Value parses the input's value as a TimeSpan and writes
 * it by script as hours and minutes, and AssertUntilValueMatch polls until the shown time matches.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Mobile
{
    public class SilverMobileTimePicker : BaseTextInputControl
    {
        private IWebElement timePickerContainer = null;
        public SilverMobileTimePicker(BasePage page, string componentId) : base(page, componentId)
        {
            timePickerContainer = FindElementByCss(ControlLayoutElement, ".silver-timepicker");
        }

        public override string CssSelector => "input[type=time]";

        public TimeSpan Value
        {
            get { return TimeSpan.Parse(TxtBox.GetAttribute("value")); }
            set { SetValue(value); }
        }

        private void SetValue(TimeSpan time)
        {
            // hh is the hours component and the colon is escaped as a literal, so 9 h 5 min gives
            // "09:05". Days are dropped: a span of 1 day 2 hours gives "02:00".
            string formattedTime = time.ToString("hh\\:mm");
            this._driver.ExecuteScript("arguments[0].value = '" + formattedTime + "'", TxtBox);
        }

        public void AssertUntilValueMatch(TimeSpan value, string errorMessage, TimeSpan? wait = null)
        {
            string actualValue = Value.ToString("hh\\:mm");
            string expectedValue = value.ToString("hh\\:mm");

            // The values are compared to the minute as strings, and actualValue is refreshed on
            // each poll so the failure message shows the last value seen.
            WaitUntil(() => (actualValue = Value.ToString("hh\\:mm")) == expectedValue, wait);

            if (actualValue != expectedValue) throw new FrameworkAssertion("Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + actualValue + "");
        }
    }
}
