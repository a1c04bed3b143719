/*
 * Models an auto-exit timer panel: the constructor looks up the panel under the control layout,
 * Message reads its close message, and FormClosesTime parses the remaining time out of that
 * message. AssertFormClosesTime compares that time with an expected one within a tolerance, and
 * TurnOffAutoExit clicks the element whose id contains "chkbox".
 */
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverTimerExit : BaseActionControl
    {
        private IWebElement exitTimePanel;
        protected SilverTimerExit(BasePage page) : base(page)
        {
           
        }
        public SilverTimerExit(BasePage page, string componentId) : base(page, componentId)
        {
            exitTimePanel = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, ".timerexitview", false);
        }

        public void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(exitTimePanel, css, cssValue, message);
        }
        public void AssertCssStyleOfAbortPanel(string css, string cssValue, string message)
        {
            AssertCssValue(WaitableDriver.GetElementByCssSelector(ControlLayoutElement, "div[id*='exit']", false), css, cssValue, message);
        }
        public void TurnOffAutoExit()
        {
            var timeCheck = ControlLayoutElement.FindElement(By.CssSelector("[id*='chkbox']"));
            timeCheck.Click();
        }

        public string Message => exitTimePanel.FindElementSafe(By.ClassName("formclose-message")).Text;

        /// <summary>
        /// Everything after the first 15 characters of the message goes to TimeSpan.Parse, which
        /// throws FormatException when that remainder is not a time span.
        /// </summary>
        public TimeSpan FormClosesTime => TimeSpan.Parse(Message.Substring(15));

        public void AssertFormClosesTime(TimeSpan time, string failMessage)
        {
            var formClosesTime = FormClosesTime.TotalSeconds;
            var expectedFormClosesTime = time.TotalSeconds;
            var timeDifference = formClosesTime - expectedFormClosesTime;

            // Passes when the shown time is within 5 seconds either side of the expected one. With
            // an expected 00:01:00 (60 s), a shown 00:00:57 gives -3 and passes, while 00:00:54
            // gives -6 and fails.
            FrameworkUnitTestAssertion.Assert(timeDifference <= 5 && timeDifference >= -5, $"Fail: {failMessage}, expected '{time}' but getting '{FormClosesTime}' ");
        }
    }
}
