/*
 * Reads and asserts validation state on the mobile layout, where messages are collected in a
 * collapsible validation box rather than tooltips. Every text lookup goes through
 * GetValidationContainer, which expands the box by clicking its header before reading entries by
 * class name (error, warn or valid). The Has* checks poll through the page's WaitUntil and return
 * the value of the last probe. The box and header are looked up again on each access, while the
 * layout element given at construction is kept for class and colour checks. Tooltip and refresh
 * operations throw NotSupportedException.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.Utils;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Validation
{
    public class MobileValidationProvider : IValidationProvider
    {
        /// <summary>
        /// Container of the control under test, taken from the parameters; class checks, colour
        /// checks and gone-checks run against it.
        /// </summary>
        private IWebElement ControlLayoutElement;
        private RemoteWebDriver driver;
        private BasePage page;

        public MobileValidationProvider(ValidationParameters parameters)
        {
            ControlLayoutElement = parameters.ValidationContainer;
            page = parameters.Page;
            driver = parameters.Driver;
        }

        public bool IsStale()
        {
            return ControlLayoutElement.IsStale();
        }

        public void AssertBackgroundAndBorderColor(ValidationOutline outline, string borderColor,
            string backgroundColor)
        {
            // The container itself is used when it already carries the issues class. Otherwise its
            // descendant with that class is used.
            IWebElement validationIssuesNoIcon =
                ControlLayoutElement.HasClass("validation-issues-container")
                ? ControlLayoutElement
                : ControlLayoutElement.FindElementSafe(By.ClassName("validation-issues-container"));

            // This value is read from border-top-color, and the two below from the left and right
            // borders.
            string actualBottomBorderColor =
                CssHelper.GetCssValue(driver, validationIssuesNoIcon, "border-top-color");
            string actualLeftBorderColor =
                CssHelper.GetCssValue(driver, validationIssuesNoIcon, "border-left-color");
            string actualRightBorderColor =
                CssHelper.GetCssValue(driver, validationIssuesNoIcon, "border-right-color");
            
            // None and Off outlines expect all four borders in the given colour.
            if (outline == ValidationOutline.None || outline == ValidationOutline.Off)
            {
            page.AssertCssValue(validationIssuesNoIcon, "border-bottom-color", borderColor,
                $"For the validation outline type '{outline}' border bottom color does not matched");

            page.AssertCssValue(validationIssuesNoIcon, "border-top-color", borderColor,
                $"For the validation outline type '{outline}' border top color does not matched");

            page.AssertCssValue(validationIssuesNoIcon, "border-right-color", borderColor,
                $"For the validation outline type '{outline}' border right color does not matched");
            
            page.AssertCssValue(validationIssuesNoIcon, "border-left-color", borderColor,
                $"For the validation outline type '{outline}' border left color does not matched");
            }
            else
            {
            // For other outlines, only the bottom border must match borderColor, while top, left
            // and right must agree with each other and differ from it. For example, with a red
            // expected colour: red bottom and grey top, left and right pass.
            bool isBorderColorSame =
                (actualBottomBorderColor == actualLeftBorderColor &&
                 actualLeftBorderColor == actualRightBorderColor);
            
            page.AssertCssValue(validationIssuesNoIcon, "border-bottom-color", borderColor,
                "Border bottom color does not matched");
            
            FrameworkUnitTestAssertion.Assert(isBorderColorSame,
                "Fail: Border Top,Right,Left color should be same");

            FrameworkUnitTestAssertion.Assert(
                actualBottomBorderColor != borderColor,
                "Fail: Value get matched, border-bottom-color should not be same");
            }
            // The background is asserted in both branches.
            page.AssertCssValue(validationIssuesNoIcon, "background-color", backgroundColor,
                $"For the validation outline type '{outline}' background color does not matched");
        }

        public void AssertCustomValidation(ValidationOutline outline, ValidationDisplay display,
            string borderColor, string backgroundColor)
        {
            AssertBackgroundAndBorderColor(outline, borderColor, backgroundColor);
        }

        public void AssertToolTip(ValidationDisplay display)
        {
            throw new NotSupportedException();
        }

        public string[] GetAllFatalValidations(TimeSpan? timeout = null)
        {
            return GetValidationTexts("vi-bl-error");
        }

        /// <summary>
        /// Fatal entries come first, then warnings. The warning step waits up to five seconds for a
        /// warning entry before reading.
        /// </summary>
        public string[] GetAllIssues(TimeSpan? timeout = null)
        {
            var issues = new List<string>();
            issues.AddRange(GetAllFatalValidations(timeout));
            issues.AddRange(GetAllWarningValidations(timeout));
            return issues.ToArray();
        }

        public string[] GetAllValidMessages(TimeSpan? timeout = null)
        {
            return GetValidationTexts("vi-bl-valid", timeout);
        }

        public string[] GetAllWarningValidations(TimeSpan? timeout = null)
        {
            page.WaitUntil(() => GetValidationTexts("vi-bl-warn", timeout).Length != 0, TimeSpan.FromSeconds(5));
            return GetValidationTexts("vi-bl-warn", timeout);
        }

        /// <summary>
        /// If no holder element exists inside the layout element, the layout element itself is
        /// returned.
        /// </summary>
        public IWebElement GetValidationHolder()
        {
            var validationHolder = ControlLayoutElement.FindElementSafe(By.ClassName("validation-Holder"));
            if (validationHolder == null)
                validationHolder = ControlLayoutElement;
            return validationHolder;
        }
        /// <summary>
        /// These properties query the DOM on every access, so they follow a box that was
        /// re-rendered. The header is searched only inside the current box.
        /// </summary>
        private IWebElement ValidationBox => driver.FindElementSafe(By.ClassName("validation-box"));
        private IWebElement ValidationHeader => ValidationBox.FindElementSafe(By.ClassName("vb-title-heading"));

        private bool IsValidationBoxExpanded()
        {
            return ValidationBox.FindElementSafe(By.ClassName("vb-expanded")) != null;
        }

        /// <summary>
        /// Clicks the box header until the expanded class appears, then waits for the items list
        /// and returns it.
        /// </summary>
        public IWebElement GetValidationContainer(TimeSpan? timeSpan = null)
        {
            if (ValidationBox == null)
                throw new Exception("Fail: Validation box is not present on form.");

            // If a click does not expand the box within five seconds, the loop clicks again.
            while (!IsValidationBoxExpanded())
            {
                page.WaitUntil(() => ValidationBox.Displayed, TimeSpan.FromSeconds(5));
                ValidationHeader.Click();
                page.WaitUntil(() => IsValidationBoxExpanded(), TimeSpan.FromSeconds(5));
            }
            page.WaitUntil(() => ValidationBox.FindElementSafe(By.ClassName("vb-items")) != null, TimeSpan.FromSeconds(5));
            return ValidationBox.FindElementSafe(By.ClassName("vb-items"));
        }

        public string GetValidationToolTipId()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The box is expanded first. Then the method waits up to five seconds for a match of
        /// className and returns the Text of every match.
        /// </summary>
        public string[] GetValidationTexts(string className, TimeSpan? timeout = null)
        {
            IWebElement validationContainer = GetValidationContainer();
            page.WaitUntil(() =>
                validationContainer.FindElementSafe(By.ClassName(className)) != null, TimeSpan.FromSeconds(5));
            return
                validationContainer
                .FindElementsSafe(By.ClassName(className))
                .Select(i => i.Text)
                .ToArray();
        }

        /// <summary>
        /// The assignment inside the lambda keeps the outcome of the last probe. The returned value
        /// is that probe's result, not a separate check after the wait.
        /// </summary>
        public bool HasFatalValidations()
        {
            bool result = false;
            page.WaitUntil(() => result = ControlLayoutElement.HasClass("vi-bl-error"), TimeSpan.FromSeconds(5));
            return result;
        }

        /// <summary>
        /// For example, dataName "Email" and controlName "Contact" give "Contact: 'Email' must be
        /// specified". The timeout passed on is null.
        /// </summary>
        public bool HasRequiredValidation(string dataName, string controlName = null)
        {
            string fatalError = "'" + dataName + "' must be specified";
            return HasValidationWithMessage(fatalError, null, controlName);
        }

        public bool HasValidations(int timeout = 5)
        {
            bool result = false;
            page.WaitUntil(() => result = ControlLayoutElement.HasClass("validation-issues"),
                TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasValidationWithMessage(string validationMessage, TimeSpan? timeout = null,
            string controlName = null)
        {
            // The prefix is always added. With a null controlName, concatenation gives ": "
            // followed by the message, so the match only succeeds against text that starts that
            // way.
            validationMessage = controlName + ": " + validationMessage;
            bool result = false;
            page.WaitUntil(() => result = GetAllIssues(timeout).Contains(validationMessage));
            // Reading the issues expands the box. Collapsing it here leaves the form as it was
            // before the check.
            if (IsValidationBoxExpanded())
                ValidationHeader.Click();
            return result;
        }

        public bool HasValidMessage(string validMessage, TimeSpan? timeout = null, string controlName = null)
        {
            validMessage = controlName + ": " + validMessage;
            bool result = false;
            page.WaitUntil(() => result = GetAllValidMessages(timeout).Contains(validMessage));
            return result;
        }

        /// <summary>
        /// Each probe calls GetAllWarningValidations, which has its own five-second wait for a
        /// warning entry.
        /// </summary>
        public bool HasWarningValidations(TimeSpan? timeout = null)
        {
            bool result = false;
            page.WaitUntil(() => result = GetAllWarningValidations(timeout).Length != 0, TimeSpan.FromSeconds(5));
            return result;
        }

        public void RefereshValidationHolder()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The error and warn classes are searched in the layout element, not in the validation
        /// box. Both must be absent in the same probe.
        /// </summary>
        public bool WaitUntilAllValidationsGone(int timeout = 10)
        {
            bool result = false;
            page.WaitUntil(
            () => result = ControlLayoutElement.FindElementSafe(By.ClassName("vi-bl-error")) == null &&
                           ControlLayoutElement.FindElementSafe(By.ClassName("vi-bl-warn")) == null,
                TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void AssertFatalValidationsCount(int count, string failMessage)
        {
            int actualCount = 0;
            bool result = false;
            // The count is read again on every probe. actualCount keeps the last value seen, so
            // the failure message shows it.
            page.WaitUntil(() => result = (actualCount = GetAllFatalValidations().Count()) == count);
            FrameworkUnitTestAssertion.Assert(result,
                $"{failMessage} expected fatal validation count as '{count} but getting '{actualCount}'.");
        }

        public void AssertWarningValidationsCount(int count, string failMessage)
        {
            int actualCount = 0;
            bool result = false;
            page.WaitUntil(() => result = (actualCount = GetAllWarningValidations().Count()) == count);
            FrameworkUnitTestAssertion.Assert(result,
                $"{failMessage} expected warning validation count as '{count} but getting '{actualCount}'.");
        }
    }
}
