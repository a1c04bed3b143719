using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the control that shows every validation issue of the form: one
    /// "div.vi-bl-error" per fatal issue and one "div.vi-bl-warn" per warning, as the control
    /// validation display shows its own.
    /// </summary>
    public class SilverFormValidationIssues : BaseDataControl
    {
        public SilverFormValidationIssues(BasePage page, string componentId) : base(page, componentId)
        {
        }

        private IWebElement[] AllIssues => ControlLayoutElement.FindElementsSafe(By.CssSelector("div.vi-bl-error, div.vi-bl-warn")).ToArray();

        /// <summary>
        /// The messages of the fatal issues shown, read afresh on every access.
        /// </summary>
        public string[] GetAllErrors => ControlLayoutElement.FindElementsSafe(By.CssSelector("div.vi-bl-error")).Select(e => e.Text.Trim()).ToArray();

        /// <summary>
        /// Whether the control shows the expected number of issues, fatal and warnings, within the
        /// timeout.
        /// </summary>
        public bool VerifyAllValidationsCount(int expectedCount, TimeSpan? timeout = null)
        {
            bool result = false;
            WaitUntil(() => result = AllIssues.Length == expectedCount, timeout);
            return result;
        }

        /// <summary>
        /// Whether the fatal messages shown are the expected ones, in any order.
        /// </summary>
        public bool VerifyFatalValidationMessage(string[] expectedMessages)
        {
            string[] actual = GetAllErrors;
            return actual.Length == expectedMessages.Length && expectedMessages.All(actual.Contains);
        }
    }
}
