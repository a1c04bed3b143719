/*
 * Reads a current-time display, parses its text as a DateTime and compares it with the local clock
 * through a DateControl built over the same element. The one-argument constructor sets neither the
 * element nor DateControl.
 */
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverCurrentTime : BaseDataControl
    {
        private IWebElement currentTimeControl;

        public SilverCurrentTime(BasePage page) : base(page)
        {
        }

        public SilverCurrentTime(BasePage page, string componentId) : base(page, componentId)
        {
            currentTimeControl = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, ".CurrentTime");
            DateControl = new DateControl(page, currentTimeControl, ControlLayoutElement);
        }

        public DateControl DateControl { get; }

        public DateTime Time
        {
            // Parses with the current culture and throws FormatException when the shown text is
            // not a date.
            get { return DateTime.Parse(currentTimeControl.Text); }
        }

        public void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(currentTimeControl, css, cssValue, message);
        }

        public bool HasFontFamily(string value)
        {
            return HasFontFamily(currentTimeControl, value);
        }

        public bool HasTime()
        {
            // The clock is read first and then the display; DateControl.IsDateEqual decides how
            // close the two must be.
            var expectedTime = DateTime.Now;
            var actualTime = Time;

            return DateControl.IsDateEqual(expectedTime, actualTime);
        }
    }
}
