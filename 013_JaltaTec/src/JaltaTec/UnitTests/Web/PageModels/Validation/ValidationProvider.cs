/*
 * Reads and asserts the validation state of one control on a Selenium-driven page. The control's
 * layout element is re-resolved through a delegate on every access, so a re-rendered control is
 * found again instead of a held reference being reused. Messages are gathered in three steps:
 * hover the control's validation holder, follow its aria-describedby id to the tooltip, and
 * collect the text of elements with a given class. Fatal and warning lookups fall back to a second
 * class when the first finds nothing. Most checks poll through the page's WaitUntil and keep the
 * last observed value for the result or for the assertion message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.Extenders;
using SeleniumExtras.WaitHelpers;
using SeleniumExtras.PageObjects;
using JaltaTec.UnitTests.Web.Utils;

namespace JaltaTec.UnitTests.Web.PageModels.Validation
{
    public class ValidationProvider : IValidationProvider
    {
        /// <summary>
        /// Taken from ValidationParameters.GetValidationContainer; each use of ControlLayoutElement
        /// invokes it again, so every method works on a freshly looked-up element.
        /// </summary>
        private readonly Func<IWebElement> GetControlLayoutElement;
        private IWebElement ControlLayoutElement => GetControlLayoutElement();
        /// <summary>
        /// Virtual so a derived provider can target a different container; it is only used when the
        /// layout element does not itself carry the container class.
        /// </summary>
        protected virtual string ValidationContainerCSSSelector { get => ".validation-issues-container"; }

        /// <summary>
        /// Tooltip message classes tried first by the fatal and warning lookups before they fall
        /// back to their vi-bl-* classes.
        /// </summary>
        protected string ValidationOnTooltipClassNameFatal = "dpc-validation-error__reason";
        /// <summary>
        /// Searched among the layout element's descendants by HasValidations when the layout
        /// element lacks the validation-issues class.
        /// </summary>
        protected string HasValidationClassName = "dpc-has-validation-error";
        protected string ValidationOnTooltipClassNameWarning = "dpc-validation-error__reason";

        private readonly RemoteWebDriver driver;
        private readonly BasePage page;

        /// <summary>
        /// Only stores the delegate, page and driver; Label is not read here, and no element is
        /// looked up until a method runs.
        /// </summary>
        public ValidationProvider(ValidationParameters parameters)
        {
            this.GetControlLayoutElement = parameters.GetValidationContainer;
            this.page = parameters.Page;
            this.driver = parameters.Driver;
        }

        /// <summary>
        /// Checks whatever element the delegate returns at this moment, since ControlLayoutElement
        /// re-invokes it.
        /// </summary>
        public bool IsStale()
        {
            return ControlLayoutElement.IsStale();
        }

        public void AssertBackgroundAndBorderColor(ValidationOutline outline,
            string borderColor, string backgroundColor)
        {
            // Uses the layout element directly when it already is the container, otherwise
            // searches its descendants with ValidationContainerCSSSelector.
            IWebElement container =
                ControlLayoutElement.HasClass("validation-issues-container")  ?
                ControlLayoutElement :
                ControlLayoutElement.FindElementSafe(By.CssSelector(this.ValidationContainerCSSSelector));

            // These three sides are read up front for the outlined case, where they must agree
            // with each other but differ from the bottom.
            string borderColorTop = this.driver.GetCssValue(container, "border-top-color");
            string borderColorLeft = this.driver.GetCssValue(container, "border-left-color");
            string borderColorRight = this.driver.GetCssValue(container, "border-right-color");

            // None and Off mean a uniform border, so all four sides must equal borderColor.
            if (outline == ValidationOutline.None || outline == ValidationOutline.Off)
            {
                this.page.AssertCssValue(container, "border-bottom-color", borderColor,
                    $"For the validation outline type '{outline}' border bottom color does not matched");
                this.page.AssertCssValue(container, "border-top-color", borderColor,
                    $"For the validation outline type '{outline}' border top color does not matched");
                this.page.AssertCssValue(container, "border-right-color", borderColor,
                    $"For the validation outline type '{outline}' border right color does not matched");
                this.page.AssertCssValue(container, "border-left-color", borderColor,
                    $"For the validation outline type '{outline}' border left color does not matched");
            }
            else
            {
                // With an outline only the bottom edge carries borderColor. For example, a red
                // bottom with grey top, left and right passes; a grey bottom fails the first
                // check, and a red top fails the last one.
                bool isHorizontalBordersSameColor =
                    borderColorTop == borderColorLeft && borderColorLeft == borderColorRight;

                this.page.AssertCssValue(container, "border-bottom-color", borderColor,
                    $"Border bottom color does not matched");
                FrameworkUnitTestAssertion.Assert(isHorizontalBordersSameColor,
                    $"Fail: Border Top,Right,Left color should be same");
                FrameworkUnitTestAssertion.
                    Assert(borderColorTop != borderColor, $"Fail: Value get matched, border-bottom-color should not be same");
            }

            // Background color is checked for every outline type.
            this.page.AssertCssValue(container, "background-color",
                backgroundColor, $"For the validation outline type '{outline}' background color does not matched");
        }

        public void AssertCustomValidation(ValidationOutline outline, ValidationDisplay display,
           string borderColor, string backgroundColor)
        {
            // Both checks run inside DoSafeFromStaling as one unit, with the color assertion
            // before the tooltip assertion.
            page.DoSafeFromStaling(() =>
            {
                this.AssertBackgroundAndBorderColor(outline, borderColor, backgroundColor);
                this.AssertToolTip(display);
            });
        }

        public void AssertToolTip(ValidationDisplay display)
        {
            // Waits at most two seconds for the hover tooltip, then looks for its content element.
            IWebElement toolTip = this.GetValidationContainer(TimeSpan.FromSeconds(2));
            IWebElement toolTipText = toolTip.FindElementSafe(By.CssSelector(".ui-tooltip .vi-tt-content"));

            if (display == ValidationDisplay.Icon)
            {
                // Icon mode expects the text area to collapse, so width minus left padding must be
                // 0; for example, width 24px and padding-left 24px give 0. Values are parsed as
                // whole pixels, so a reading like 24.5px makes int.Parse throw.
                int widthTemp = int.Parse(toolTipText.GetCssValue("width").Replace("px", ""));
                int paddingLeft = int.Parse(toolTipText.GetCssValue("padding-left").Replace("px", ""));
                int toolTipTextWidth = widthTemp - paddingLeft;

                FrameworkUnitTestAssertion.Assert(toolTipTextWidth == 0,
                     "fail: expected tooltiptextwidth is : 0, but actual width is:" + toolTipTextWidth);

                string backgroundImage = toolTipText.GetPseudoElementStyle("backgroundImage");
                FrameworkUnitTestAssertion.
                    Assert(!string.IsNullOrEmpty(backgroundImage) && backgroundImage != "none",
                      $"Fail : Icon style at global level does not applied. Image Background value should not be 'none' and actual is '{backgroundImage}'.");
            }
            else if (display == ValidationDisplay.Text)
            {
                // Text mode expects the pseudo-element icon to be hidden, with display none and a
                // background image of none.
                string displayValue = toolTipText.GetPseudoElementStyle("display");
                FrameworkUnitTestAssertion.
                    Assert(!string.IsNullOrEmpty(displayValue) && displayValue.Equals("none"),
                   $"Fail : Icon style at global level does not applied. Image display value should be 'none' and actual is '{displayValue}'.");

                string backgroundImage = toolTipText.GetPseudoElementStyle("backgroundImage");
                FrameworkUnitTestAssertion.
                   Assert(!string.IsNullOrEmpty(backgroundImage) && backgroundImage.Equals("none"),
                  $"Fail : Icon style at global level does not applied. Image Background value should be 'none' and actual is '{backgroundImage}'.");
            }
            else if (display == ValidationDisplay.IconAndText)
            {
                // Icon-and-text mode requires the content element itself to be visible and the
                // pseudo-element to carry a background image.
                string icon = toolTipText.GetCssValue("display");
                FrameworkUnitTestAssertion.Assert(icon != "none",
                    "fail: expected tooltiptextdisplay is not equal to : none, but actual tooltiptextdisplay is:" + icon);

                string backgroundImage = toolTipText.GetPseudoElementStyle("backgroundImage");
                FrameworkUnitTestAssertion.
                   Assert(!string.IsNullOrEmpty(backgroundImage) && backgroundImage != "none",
                  $"Fail : Icon style at global level does not applied. Image Background value should not be 'none' and actual is '{backgroundImage}'.");

            }
        }

        /// <summary>
        /// Get validation problems which are highlevel validation
        /// </summary>
        /// <returns></returns>
        public string[] GetAllFatalValidations(TimeSpan? timeout = null)
        {
            // The default of 10 seconds applies separately to each of the two lookups below.
            var validations = timeout ?? TimeSpan.FromSeconds(10);
            string[] messages = GetValidationTexts(ValidationOnTooltipClassNameFatal, validations);

            // Only an empty first result triggers the second search by vi-bl-error; a non-empty
            // one is returned as is.
            if (messages.Length < 1)
            {
                messages = GetValidationTexts("vi-bl-error", validations);
            }

            return messages;
        }

        /// <summary>
        /// Assert fatal validation count.
        /// </summary>
        /// <param name="count">No of messages to check</param>
        /// <param name="failMessage">Custom message to display incase of assertion failure.</param>
        public void AssertFatalValidationsCount(int count, string failMessage)
        {
            // Captured by the polling lambda so the assertion message reports the count from the
            // last poll, for example expected 2 but getting 1.
            int actualCount = 0;
            bool result = false;
            page.WaitUntil(() =>
            {
                // Each poll calls GetAllFatalValidations with its own 10-second default,
                // independent of the outer wait.
                actualCount = GetAllFatalValidations().Count();
                return (result = actualCount == count);
            });

            FrameworkUnitTestAssertion.Assert(result,
                $"{failMessage} expected fatal vlaidation count as '{count} but getting '{actualCount}'.");
        }

        /// <summary>
        /// Get all validations messages
        /// </summary>
        /// <param name="timeout">the wait time out</param>
        /// <returns>the validation messages</returns>
        public string[] GetAllIssues(TimeSpan? timeout = null)
        {
            // Fatal texts come first, then warnings; duplicates are kept, so a text returned by
            // both lookups appears twice.
            var validations = timeout ?? TimeSpan.FromSeconds(10);
            var errors = new List<string>();
            errors.AddRange(GetAllFatalValidations(validations));
            errors.AddRange(GetAllWarningValidations(validations));
            return errors.ToArray();
        }

        /// <summary>
        /// Get the valid message
        /// </summary>
        /// <returns></returns>
        public string[] GetAllValidMessages(TimeSpan? timeout = null)
        {
            // Valid messages get a longer default of 20 seconds and have no fallback class.
            var validations = timeout ?? TimeSpan.FromSeconds(20);
            string[] messages = GetValidationTexts("vi-bl-valid", validations);
            return messages;
        }

        /// <summary>
        /// Get Warning validations
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public string[] GetAllWarningValidations(TimeSpan? timeout = null)
        {
            var validations = timeout ?? TimeSpan.FromSeconds(10);
            string[] messages = GetValidationTexts(ValidationOnTooltipClassNameWarning, validations);

            // Same fallback as the fatal lookup, using vi-bl-warn.
            if (messages.Length < 1)
            {
                messages = GetValidationTexts("vi-bl-warn", validations);
            }

            return messages;
        }

        /// <summary>
        /// Assert warning validation count.
        /// </summary>
        /// <param name="count">No of messages to check</param>
        /// <param name="failMessage">Custom message to display incase of assertion failure.</param>
        public void AssertWarningValidationsCount(int count, string failMessage)
        {
            int actualCount = 0;
            bool result = false;

            // As in AssertFatalValidationsCount, the count from the last poll is what the
            // assertion reports.
            page.WaitUntil(() =>
            {
                actualCount = GetAllWarningValidations().Count();
                return (result = actualCount == count);
            });

            FrameworkUnitTestAssertion.Assert(result,
                $"{failMessage} expected warning validation count as '{count} but getting '{actualCount}'.");
        }

        /// <summary>
        /// Get the parent element for all validation highlight.
        /// </summary>
        /// <returns></returns>
        public IWebElement GetValidationHolder()
        {
            // Prefers the error outline, then a validation-Holder element, and finally the layout
            // element itself, so the result is non-null whenever the layout element is.
            IWebElement holder = ControlLayoutElement.FindElementSafe(By.ClassName("dpc-validation-outline--error"))
                ?? ControlLayoutElement.FindElementSafe(By.ClassName("validation-Holder"));

            if (holder == null)
            {
                holder = ControlLayoutElement;
            }

            return holder;
        }

        /// <summary>
        /// Has no fallback: it returns null when no warning outline is found, which lets
        /// GetValidationToolTipId fall through to GetValidationHolder.
        /// </summary>
        public IWebElement GetValidationHolderForWarning()
        {
            IWebElement holder = ControlLayoutElement.FindElementSafe(By.ClassName("dpc-validation-outline--warn"));
            return holder;
        }

        /// <summary>
        /// Get all validation container.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public IWebElement GetValidationContainer(TimeSpan? timeout)
        {
            // Assigned inside the poll, so the caller gets whatever the last attempt found; if the
            // wait ends without success, this may be null or an element that was not displayed.
            IWebElement toolTip = null;
            page.WaitUntil(
                () =>
                {
                    // The id is re-read on every poll because the hover creates the tooltip; an
                    // empty id means no tooltip yet, and the poll fails.
                    var tooltipId = GetValidationToolTipId();
                    if (!string.IsNullOrEmpty(tooltipId))
                    {
                        // The id is looked up across the whole document through the driver, not
                        // under the layout element.
                        try
                        {
                            //NOTE: even though we find the element by tooltipId,
                            //      a stale element exception could still happen.
                            toolTip = driver.FindElementSafe(By.Id(tooltipId));

                            // NOTE: we keep doing searches until there are no stale element
                            //       thus able to search for the .Displayed property at the very moment
                            return toolTip != null && toolTip.Displayed;
                        }
                        catch (StaleElementReferenceException)
                        {
                            // A stale tooltip counts as a failed poll, so the next attempt
                            // re-reads the id and looks the element up again.
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                },
                timeout);

            return toolTip;
        }

        /// <summary>
        /// Get validation tooltip id.
        /// </summary>
        /// <returns></returns>
        public virtual string GetValidationToolTipId()
        {
            // Moving to the body first takes the pointer off the control, so the following move
            // over the holder is a fresh hover.
            var actions = new Actions(driver);
            actions.MoveToElement(driver.FindElement(By.TagName("body")))
                .Build()
                .Perform();

            // Touches the holder so a stale one is looked up again before hovering.
            RefereshValidationHolder();
            // The warning outline takes precedence over the error holder.
            IWebElement holder = GetValidationHolderForWarning() ?? GetValidationHolder();
            actions.MoveToElement(holder)
                .Build()
                .Perform();
            // The hovered holder's aria-describedby names the tooltip's id.
            string ariaDescribedby = holder.GetAttribute("aria-describedby");

            // Falls back to the layout element when it carries validation-issues, otherwise to its
            // first validation-issues descendant; a null search result leaves the id null.
            if (string.IsNullOrEmpty(ariaDescribedby))
            {
                if (ControlLayoutElement.HasClass("validation-issues"))
                    ariaDescribedby = ControlLayoutElement.GetAttribute("aria-describedby");
                else
                    ariaDescribedby =
                        ControlLayoutElement.FindElementSafe(By.ClassName("validation-issues"))?.GetAttribute("aria-describedby");
            }

            return ariaDescribedby;
        }

        /// <summary>
        /// Get the texts of the validation messages with the given class name.
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public string[] GetValidationTexts(string className, TimeSpan? timeout)
        {
            IWebElement toolTip = null;
            List<string> tooltipText = new List<string>();
            page.WaitUntil(() =>
            {
                try
                {
                    // Clearing at the start of each poll drops texts gathered by an attempt that
                    // went stale halfway through.
                    tooltipText.Clear();
                    // This is a nested wait: each outer poll can itself wait up to timeout for the
                    // tooltip.
                    toolTip = GetValidationContainer(timeout);
                    if (toolTip != null)
                    {
                        ReadOnlyCollection<IWebElement> messageElements = toolTip.FindElements(By.ClassName(className));
                        foreach (var messageElement in messageElements)
                        {
                            tooltipText.Add(messageElement.Text);
                        }
                    }
                }
                catch (StaleElementReferenceException)
                {
                    return false;
                }

                // Success only needs a tooltip, so a tooltip without elements of className ends
                // the wait with an empty array. The fatal and warning lookups take that empty
                // array as their cue to try the fallback class.
                return toolTip != null;
            }, timeout);

            return tooltipText.ToArray();
        }

        /// <summary>
        /// Check control layout element has fatal validations.
        /// </summary>
        /// <returns></returns>
        public virtual bool HasFatalValidations()
        {
            // Checks only the layout element's own classes, not its descendants, polling for up to
            // 10 seconds.
            bool result = false;
            page.WaitUntil(() =>
            {
                return result = ControlLayoutElement.HasClass("vi-bl-error");
            }, TimeSpan.FromSeconds(10));

            return result;
        }

        public bool HasRequiredValidation(string dataName, string controlName = null)
        {
            // Builds the exact text, so dataName Email gives 'Email' must be specified with the
            // quotes; the null timeout becomes 10 seconds downstream.
            string expectedMessage = "'" + dataName + "' must be specified";
            return this.HasValidationWithMessage(expectedMessage, null, null);
        }

        /// <summary>
        /// Check whether validations are present in page or not.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool HasValidations(int timeout = 10)
        {
            // Timeout is in whole seconds. Validations count as present when the layout element
            // carries validation-issues itself or has a descendant with HasValidationClassName.
            bool hasValidation = false;
            page.WaitUntil(() =>
            {
                hasValidation = ControlLayoutElement.HasClass("validation-issues");

                if (!hasValidation)
                    hasValidation = ControlLayoutElement.FindElementSafe(By.ClassName(this.HasValidationClassName)) != null;

                return hasValidation;
            }, TimeSpan.FromSeconds(timeout));

            return hasValidation;
        }

        public bool HasValidationWithMessage(string validationMessage,
            TimeSpan? timeout = null, string controlName = null)
        {
            // Whitespace-only messages are rejected with ArgumentNullException, as are null and
            // empty ones.
            if (string.IsNullOrWhiteSpace(validationMessage))
                throw new ArgumentNullException(nameof(validationMessage));

            timeout = timeout ?? TimeSpan.FromSeconds(10);

            bool result = false;
            page.WaitUntil(() =>
            {
                // Exact, case-sensitive match against all fatal and warning texts, which each poll
                // fetches again with the same timeout.
                result = GetAllIssues(timeout).Contains(validationMessage);
                return result;
            }, timeout);

            return result;
        }

        public void EnsureHasFatalValidationWithMessage(string validationMessage)
        {
            // Matches warning texts as well, because HasValidationWithMessage searches
            // GetAllIssues; a null timeout means 10 seconds.
            FrameworkUnitTestAssertion.Assert(this.HasValidationWithMessage(validationMessage, null),
                "Validation '" + validationMessage + "' is not present");
        }

        public bool HasValidMessage(string validMessage,
            TimeSpan? timeout = null, string controlName = null)
        {
            if (string.IsNullOrWhiteSpace(validMessage))
                throw new ArgumentNullException(nameof(validMessage));

            // Relies on GetAllValidMessages' 20-second default and exact equality, with no extra
            // polling.
            return this.GetAllValidMessages().Any(t => t == validMessage);
        }

        public virtual bool HasWarningValidations(TimeSpan? timeout = null)
        {
            // True as soon as either warning class yields at least one text.
            return GetAllWarningValidations(timeout).Length > 0;
        }

        public void RefereshValidationHolder()
        {
            try
            {
                // Reading Text touches the holder, so a detached reference raises
                // StaleElementReferenceException here; the text itself is discarded.
                string test = GetValidationHolder().Text;
            }
            catch (StaleElementReferenceException)
            {
                // GetValidationHolder resolves the layout element again through the delegate, so
                // this call looks the holder up afresh; its result is not kept.
                GetValidationHolder();
            }
        }

        public bool WaitUntilAllValidationsGone(int timeout = 5)
        {
            bool hasValidation = true;
            page.WaitUntil(() =>
            {
            // A zero timeout keeps each inner lookup short so the outer poll can re-check often;
            // hasValidation becomes true once no fatal or warning texts remain.
            hasValidation = GetAllIssues(TimeSpan.FromSeconds(0)).Length == 0;
            return hasValidation;
            }, TimeSpan.FromSeconds(timeout));

            // True when all issues cleared within timeout seconds, false if the last poll still
            // found some.
            return hasValidation;
        }

    }
}
