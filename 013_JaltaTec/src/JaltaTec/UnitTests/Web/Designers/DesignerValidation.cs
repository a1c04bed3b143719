using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.Extensions;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Designers
{
    /// <summary>
    /// Wraps the help-center validation widget inside one designer's form surface, plus the issue
    /// layer it opens, which is looked up on the whole page.
    /// </summary>
    public class DesignerValidation : BaseSubPage
    {
        private IWebElement validationContainer = null;
        private readonly IWebElement formSurface = null;
        public DesignerValidation(BasePage page, IWebElement formSurface) : base(page)
        {
            this.formSurface = formSurface;
        }

        /// <summary>
        /// Get the validation container.
        /// </summary>
        private IWebElement ValidationContainer
        {
            get
            {
                // The lookup is repeated whenever the cached element has gone stale, since the
                // designer re-renders the widget; a stale reference would throw on every later
                // call.
                if (validationContainer == null || validationContainer.IsStale())
                {
                    // May store null when the widget is absent, so callers of this property must
                    // handle null.
                    validationContainer = formSurface.FindElementSafe(By.ClassName("dp-helpcenter"));
                }
                return validationContainer;
            }
        }

        /// <summary>
        /// Check whether the validation is displayed or not.
        /// </summary>
        /// <returns>True if validation icon is displayed. Otherwise returns False.</returns>
        public bool IsValidationDisplayed()
        {
            bool isDisplayed = false;
            // Polls for up to 10 seconds; returns false rather than throwing when the widget never
            // appears.
            WaitUntil(() =>
            {
                isDisplayed = ValidationContainer != null;
                return isDisplayed;
            }, TimeSpan.FromSeconds(10));
            return isDisplayed;
        }

        // Fatal validation

        /// <summary>
        /// Get the fatal validation element.
        /// </summary>
        private IWebElement FatalValidation => ValidationContainer.FindElementSafe(By.ClassName("dp-helpcenter__validations"));
        /// <summary>
        /// Check whether fatal validation icon is displayed.
        /// </summary>
        public bool HasFatalValidationAction
        {
            get
            {
                bool result = false;
                // A stale element during the read is retried by the wrapper rather than surfacing
                // as a failure.
                DoSafeFromStaling(() =>
                {
                    // Both checks are needed: the element can exist in the DOM while hidden, which
                    // counts as no fatal action.
                    result = FatalValidation != null && FatalValidation.Displayed;
                });
                return result;
            }
        }
        /// <summary>
        /// Get number of fatal validations found in designer.
        /// </summary>
        public int FatalValidationCount
        {
            get
            {
                IWebElement textElement = null;
                string count = null;
                DoSafeFromStaling(() =>
                {
                    textElement = FatalValidation.FindElementSafe(By.ClassName("dp-helpcenter__counter"));
                    count = textElement?.Text;
                });
                // A missing counter element or empty text means zero, so a designer with no fatal
                // issues reads as 0, not an error.
                if (string.IsNullOrEmpty(count))
                {
                    return 0;
                }
                // Throws a FormatException if the counter holds non-numeric text.
                return Convert.ToInt32(count);
            }
        }
        /// <summary>
        /// Check fatal validation count with given count
        /// </summary>
        /// <param name="count">Expected fatal validation Count</param>
        public void AssertFatalValidationCount(int count, string failMessage = null)
        {
            bool isMatched = false;
            // Act
            string message = failMessage ?? "Fail: Group fatal validation count does not match.";
            // Polls up to 15 seconds because the counter updates asynchronously after an edit; a
            // mismatch only fails after the wait.
            WaitUntil(() => {
                isMatched = FatalValidationCount.Equals(count);
                return isMatched;
            }, TimeSpan.FromSeconds(15));
            // Assert
            if (!isMatched) FrameworkUnitTestAssertion.AssertAlways($"{message} Expected is '{count}' and actual is '{FatalValidationCount}'.");
        }

        /// <summary>
        /// Click on fatal validation icon.
        /// </summary>
        public void ClickOnFatalValidationIcon()
        {
            DoSafeFromStaling(() =>
            {
                IWebElement validationIcon = FatalValidation.FindElementSafe(By.ClassName("dp-helpcenter__icon"));
                // No icon means nothing to open; the click is skipped silently and the following
                // layer check reports the failure.
                if (validationIcon == null)
                {
                    return;
                }

                // Clicks through the driver rather than a native click, so the icon need not be
                // unobscured.
                validationIcon.ExecuteClickEvent(_driver);
            });
        }

        /// <summary>
        /// Check whether fatal validation layer is displayed.
        /// </summary>
        /// <returns>True if fatal validation layer is displayed. Otherwise returns false.</returns>
        public bool IsFatalValidationLayerDisplayed(int timeout = 5)
        {
            var result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // The issue layer is searched on the whole page, not within this designer's
                    // surface.
                    var fatalValidation = GetValidationList()?.FindElementSafe(By.ClassName("validation-issue-fatal"));
                    // Assigns and returns in one step so the last polled state survives a timeout.
                    return result = fatalValidation != null && fatalValidation.Displayed;
                }, TimeSpan.FromSeconds(timeout));
            });

            return result;
        }

        // Assert Fatal Validations
        /// <summary>
        /// Assert whether fatal validation contains given titles.
        /// </summary>
        /// <param name="validationMessage">Pass validation titles that should contains</param>
        public void AssertHasFatalValidations(params string[] validationMessage)
        {
            // The layer must be opened first; the titles are only read from the visible issue
            // list.
            ClickOnFatalValidationIcon();
            FrameworkUnitTestAssertion.Assert(IsFatalValidationLayerDisplayed(5), "Fatal validation layer is not displayed after clicking on Fatal Validation Icon ");
            // Each expected title is matched as a substring of an item's text, not an exact match.
            FrameworkUnitTestAssertion.Assert(HasValidations(validationMessage), "Does not have expected fatal validations, expected: " + $"{String.Join(',', validationMessage)}" + " and getting: " + string.Join(',', GetAllValidations().Select(s => s.Text)));
        }

        //Warning Validation
        /// <summary>
        /// Get the warning validation element.
        /// </summary>
        private IWebElement WarningValidation => ValidationContainer.FindElementSafe(By.ClassName("dp-helpcenter__warnings"));
        /// <summary>
        /// Check whether warning validation icon is displayed.
        /// </summary>
        public bool HasWarningValidationAction => WarningValidation != null && WarningValidation.Displayed;

        /// <summary>
        /// Assert number of warning validations found in designer.
        /// </summary>
        /// <param name="count">Expected warning validation count</param>
        public void AssertWarningValidationCount(int count)
        {
            bool isMatched = false;
            int warningValidationCount = 0;

            // Act
            WaitUntil(() => {
                string warningCount = WarningValidation.FindElementSafe(By.ClassName("dp-helpcenter__counter"))?.Text;
                if (string.IsNullOrEmpty(warningCount))
                    warningValidationCount = 0;
                else
                    warningValidationCount = Convert.ToInt32(warningCount);
                // The last read count is kept outside the lambda so the failure message shows what
                // was actually seen.
                return isMatched = warningValidationCount.Equals(count);
            }, TimeSpan.FromSeconds(15));

            // Assert
            if (!isMatched) FrameworkUnitTestAssertion.AssertAlways($"Fail: Group warning validation count does not match. Expected is '{count}' and actual is '{warningValidationCount}'.");
        }

        /// <summary>
        /// Click on warning validation icon.
        /// </summary>
        public void ClickOnWarningValidationIcon()
        {
            DoSafeFromStaling(() =>
            {
                IWebElement validationIcon = WarningValidation.FindElementSafe(By.ClassName("dp-helpcenter__icon"));
                if (validationIcon == null)
                {
                    return;
                }

                validationIcon.ExecuteClickEvent(_driver);
            });
        }

        /// <summary>
        /// Check whether warning validation layer is displayed.
        /// </summary>
        /// <returns>True if warning validation layer is displayed. Otherwise returns false.</returns>
        public bool IsWarningValidationLayerDisplayed(int timeout = 5)
        {
            var result = false;
            WaitUntil(() =>
            {
                var validationWarning = GetValidationList()?.FindElementSafe(By.ClassName("validation-issue-warning"));
                // Unlike the fatal check, this wait is not wrapped against stale elements.
                return result = validationWarning != null && validationWarning.Displayed;
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        // Assert Warning Validations
        /// <summary>
        /// Assert whether warning validation contains given titles.
        /// </summary>
        /// <param name="validationMessage">Pass validation titles that should contains</param>
        public void AssertHasWarningValidations(params string[] validationMessage)
        {
            ClickOnWarningValidationIcon();
            FrameworkUnitTestAssertion.Assert(IsWarningValidationLayerDisplayed(5), "warning validation layer is not displayed after clicking on Fatal Validation Icon ");
            FrameworkUnitTestAssertion.Assert(HasValidations(validationMessage), "Does not have expected warning validations, expected: " + $"{String.Join(',', validationMessage)}" + " and getting: " + string.Join(',', GetAllValidations().Select(s => s.Text)));
        }

        //Validation Layer

        /// <summary>
        /// Get the validation list element.
        /// </summary>
        /// <returns>Return validation list element</returns>
        private IWebElement GetValidationList()
        {
            // FindElement throws when the layer is not open, so the null-conditional callers rely
            // on the exception being handled by their wait.
            return _driver.FindElement(By.ClassName("validation-layer__issues"));
        }

        /// <summary>
        /// Get the all validations element.
        /// </summary>
        /// <returns>Return all validations.</returns>
        private IWebElement[] GetAllValidations()
        {
            return GetValidationList().FindElements(By.ClassName("validation-layer-item")).ToArray();
        }

        /// <summary>
        /// Get the total number of validations'.
        /// </summary>
        /// <returns>Return number of validations.</returns>
        public int ValidationCount => GetAllValidations().Count();

        /// <summary>
        /// Assert validation count.
        /// </summary>
        /// <param name="count">Pass expected validation count</param>
        public bool IsValidationCountMatched(int count)
        {
            bool isCountMatched = false;
            // Uses the default wait timeout from the base page.
            DoSafeFromStaling(() => WaitUntil(() => isCountMatched = ValidationCount.Equals(count)));
            return isCountMatched;
        }

        /// <summary>
        /// Get the validation item.
        /// </summary>
        /// <param name="validation">Pass validation title to get validation item</param>
        /// <returns>Return validation item</returns>
        private IWebElement GetValidationItem(string validation)
        {
            // Takes the first item whose text contains the title; with overlapping titles the
            // earlier item wins.
            return GetAllValidations().FirstOrDefault(s => s.Text.Contains(validation));
        }
        /// <summary>
        /// Assert whether validation contains given titles
        /// </summary>
        /// <param name="titles">Pass validation titles</param>
        /// <returns>Return true if validation are found in list. Otherwise return false if any of them is not matched.</returns>
        public bool HasValidations(params string[] titles)
        {
            // An empty titles array returns false, because the loop never sets the result.
            bool result = false;
            foreach (var title in titles)
            {
                // Stops at the first title not found, so true means every title was present.
                result = GetValidationItem(title) != null;
                if (result == false)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the validations on control.
        /// </summary>
        /// <param name="controlName">Pass control name to get validation on it.</param>
        /// <returns>Return control validations.</returns>
        public string[] GetValidationsOnControl(string controlName)
        {
            string[] controlValidations = null;
            DoSafeFromStaling(() =>
            {
                var allValidations = GetAllValidations();
                var controlValidationItems = allValidations
                    .Where(s => s.FindElementSafe(By.ClassName("validation-issue-title")).Text.Contains(controlName)).ToArray();
                // Details come back in list order, with null for an item that has no details
                // element.
                controlValidations = controlValidationItems.Select(s => s.FindElementSafe(By.ClassName("validation-issue-details"))?.Text)
                    .ToArray();
            });

            return controlValidations;
        }

        /// <summary>
        /// Assert validations on entity.
        /// </summary>
        /// <param name="entityName">Pass the entity name to validate.</param>
        /// <param name="expectedValidations">Pass the validation are expected to find on given entity.</param>
        public void AssertValidationOnEntity(string entityName, params string[] expectedValidations)
        {
            // Arrange
            string[] stepValidations = GetValidationsOnControl(entityName);
            // Assert
            FrameworkUnitTestAssertion.Assert(stepValidations.SequenceEqual(expectedValidations), $"Fail: '{entityName}' validations does not matched. Expected are '{String.Join(",", expectedValidations)}' and actual are '{String.Join(",", stepValidations)}' ");
        }

        //Validation Actions

        /// <summary>
        /// Get all validation issue actions.
        /// </summary>
        /// <param name="validation">Pass validation title to get actions on it.</param>
        /// <returns>Return all validation issue actions.</returns>
        private IWebElement[] GetAllValidationIssueActions(string validation)
        {
            return GetValidationItem(validation).FindElementsSafe(By.CssSelector(".validation-issue-actions a")).ToArray();
        }

        /// <summary>
        /// Click on validation issue action.
        /// </summary>
        /// <param name="validation">Pass validation title that has given action</param>
        /// <param name="action">Pass action to click</param>
        public void ClickOnValidationIssueAction(string validation, string action)
        {
            // Hovers over the first action to reveal the actions; they are looked up again
            // afterwards because hovering can re-render them.
            GetAllValidationIssueActions(validation).FirstOrDefault().Hover();
            // The action text must match exactly; the first match is clicked.
            var actionElement = GetAllValidationIssueActions(validation).FirstOrDefault(i => i.Text == action);
            actionElement.Click();
        }
        /// <summary>
        /// Click on validation issue action.
        /// </summary>
        /// <param name="index">Pass the validation item index that has given action</param>
        /// <param name="action">Pass action to click</param>
        public void ClickOnValidationIssueAction(int index, string action)
        {
            // A zero-based index into the current issue list; out of range throws.
            var validation = GetAllValidations()[index];
            validation.Hover();
            var actionElement = validation.FindElementsSafe(By.CssSelector(".validation-issue-actions a")).FirstOrDefault(i => i.Text == action);
            actionElement.Click();
        }
    }
}
