/*
 * Models a mobile date input for UI tests. Value parses the input's value attribute and writes new
 * dates by script, and AssertUntilValueMatch polls until the shown date equals an expected one.
 */
using OpenQA.Selenium;
using System;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Mobile
{
    public class SilverMobileDatePicker : BaseTextInputControl
    {
        private IWebElement datePickerContainer = null;
        public SilverMobileDatePicker(BasePage page, string componentId) : base(page, componentId)
        {
            datePickerContainer = FindElementByCss(ControlLayoutElement, ".silver-datepicker");
        }

        public override string CssSelector => "input[type=date]";

        /// <summary>
        /// Only the date part of the parsed value is kept.
        /// </summary>
        public DateTime Value { get { return DateTime.Parse(TxtBox.GetAttribute("value")).Date; } set { SetValue(value); } }
        private void SetValue(DateTime value)
        {
            // Sets the DOM value property by script in the yyyy-MM-dd form a date input uses, so
            // no keystrokes are sent.
            string formattedDate = value.ToString("yyyy-MM-dd");
            (_driver).ExecuteScript("arguments[0].value = '" + formattedDate + "'", TxtBox);
        }

        public void AssertUntilValueMatch(DateTime value, string errorMessage, TimeSpan? wait = null)
        {
            // The first read gives the failure message a value; each poll then refreshes it. The
            // comparison is on formatted strings, so only the day counts.
            string actualValue = Value.ToString("yyyy-MM-dd");
            string expectedValue = value.ToString("yyyy-MM-dd");
            WaitUntil(() => (actualValue = Value.ToString("yyyy-MM-dd")) == expectedValue, wait);
            if (actualValue != expectedValue) throw new FrameworkAssertion("Error: " + errorMessage + " Expected: " + expectedValue + " and actual:" + actualValue + "");
        }
    }
}
