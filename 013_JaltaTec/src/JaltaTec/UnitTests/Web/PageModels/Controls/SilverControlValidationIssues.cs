/*
 * Reads and checks the validation messages shown by a form control. The constructor caches the
 * .validation-control holder. Error and warning messages are looked up again on each call by their
 * div classes, and the Gone checks poll until those divs disappear. Style helpers run against the
 * cached holder or against the first table cell in the layout.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;


namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverControlValidationIssues : BaseDataControl
    {
        private IWebElement validationHolder;
        public SilverControlValidationIssues(BasePage page, string componentId) : base(page, componentId)
        {
            validationHolder = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, ".validation-control");
        }

        public string Text => validationHolder.Text;

        /// <summary>
        /// The null-conditional gives null instead of text when the lookup returns no element.
        /// </summary>
        public string GetFatalErrorMessage => WaitableDriver.GetElementByCssSelector(ControlLayoutElement, "div.vi-bl-error")?.Text;
        public string GetWarningErrorMessage => WaitableDriver.GetElementByCssSelector(ControlLayoutElement, "div.vi-bl-warn")?.Text;

        public bool IsFatalValidationGone(TimeSpan? timeOut = null)
        {
            var isGone = false;
            // The lambda stores each poll result, so the method returns the result of the last
            // check WaitUntil ran. It stays false if no check found the div absent.
            WaitUntil(() => isGone = ControlLayoutElement.FindElementSafe(By.CssSelector("div.vi-bl-error")) == null, timeOut);
            return isGone;
        }

        public bool IsWarningValidationGone(TimeSpan? timeOut = null)
        {
            var isGone = false;
            WaitUntil(() => isGone = ControlLayoutElement.FindElementSafe(By.CssSelector("div.vi-bl-warn")) == null, timeOut);
            return isGone;
        }

        public void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(validationHolder, css, cssValue, message);
        }

        public bool HasFontFamily(string value)
        {
            return HasFontFamily(validationHolder, value);
        }

        public void AssertVerticalAlignmentStyle(string expectedAlignmentValue, string message)
        {
            var tableCell = ControlLayoutElement.FindElement(By.TagName("td"));
            this.AssertCssValue(tableCell, "vertical-align", expectedAlignmentValue, message);
        }

        public void AssertAlignmentStyle(string expectedAlignmentValue, string assertionMessage)
        {
            var tableCell = ControlLayoutElement.FindElement(By.TagName("td"));
            var alignValue = tableCell.GetAttribute("align");
            // Passes when the align attribute contains the expected text, ignoring case, so an
            // expected value of center matches an attribute of Center.
            FrameworkUnitTestAssertion.Assert(!(alignValue.IndexOf(expectedAlignmentValue, StringComparison.OrdinalIgnoreCase) == -1), $"{assertionMessage}. Expected: '{expectedAlignmentValue}' but Getting: '{alignValue}'");
        }
    }
}
