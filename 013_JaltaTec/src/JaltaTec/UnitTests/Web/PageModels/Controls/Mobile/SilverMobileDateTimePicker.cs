/*
 * Models a mobile datetime-local input for UI tests. Value is read by parsing the input's value
 * attribute and written by script, and a polling assertion compares values to the minute.
 */
using OpenQA.Selenium;
using System;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Mobile
{
    public class SilverMobileDateTimePicker : BaseTextInputControl
    {
        private IWebElement dateTimePickerContainer = null;
        public SilverMobileDateTimePicker(BasePage page, string componentId) : base(page, componentId)
        {
            dateTimePickerContainer = FindElementByCss(ControlLayoutElement, ".silver-datetimepicker", false);
        }

        public override string CssSelector => "input[type=datetime-local]";
        /// <summary>
        /// Unlike the date picker, this keeps the parsed time of day.
        /// </summary>
        public DateTime Value { get { return DateTime.Parse(TxtBox.GetAttribute("value")); } set { SetValue(value); } }

        protected virtual void SetValue(DateTime value)
        {
            // T is not a format specifier, so it is copied as the literal separator between date
            // and time, and seconds are dropped. The method is virtual, so a subclass can change
            // how the value is written.
            string formattedDate = value.ToString("yyyy-MM-ddTHH:mm");
            (_driver).ExecuteScript("arguments[0].value = '" + formattedDate + "'", TxtBox);
        }
        public void AssertUntilValueMatch(DateTime value, string errorMessage, TimeSpan? wait = null)
        {
            string actualValue = Value.ToString("yyyy-MM-ddTHH:mm");
            string expectedValue = value.ToString("yyyy-MM-ddTHH:mm");
            // Both sides are formatted to the minute, so values that differ only in seconds count
            // as equal. Each poll refreshes actualValue for the failure message.
            WaitUntil(() => (actualValue = Value.ToString("yyyy-MM-ddTHH:mm")) == expectedValue, wait);
            if (actualValue != expectedValue) throw new FrameworkAssertion("Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + actualValue + "");
        }
    }
}
