/*
 * Wraps one on-page control, found by its `data-component-id` attribute, so that tests can check
 * its state, tooltip, position and validation messages. Both the root element and the validation
 * provider are cached and rebuilt when they go stale, so every call reads the current DOM. Each
 * `...WithWait` member and property runs its check inside `WaitUntil` and stores the result in a
 * local, so the value returned is the last check made. Validation checks and assertions go to the
 * `IValidationProvider`. That provider reads through a lambda that fetches the current root
 * element.
 */
using System;
using System.Drawing;
using System.Linq;
using Keys = OpenQA.Selenium.Keys;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Validation;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    public abstract class BaseControl : BaseSubPage 
    {
        #region fields
        protected BasePage basePage;
        /// <summary>
        /// Built lazily by `Validation` and rebuilt when null or stale.
        /// </summary>
        private IValidationProvider validation = null;
        private IWebElement _controlLayoutElement;

        protected const string DISABLE_OVERLAY_CLASS = "disabled-overlay";
        protected const string ENABLE_DISABLE_HOLDER_CLASS = "enable-disable-holder";
        protected const string DISABLE_CONTROL_CLASS = "DisableControl";

        protected string componentId;
        #endregion

        #region properties

        public string Name { get; set; }
        public string DataName { get; set; }

        protected virtual IWebElement ControlLayoutElement {
            get {
                // The element is looked up again only when it has never been found or has gone
                // stale, for example after the page re-renders. A `componentId` of "abc" gives the
                // selector `[data-component-id='abc']`.
                if (_controlLayoutElement == null || _controlLayoutElement.IsStale())
                    _controlLayoutElement = basePage.GetElementByCss($"[data-component-id='{componentId}']");
                return _controlLayoutElement;
            }
        }
        public string ComponentId { get { return componentId; } }
        protected virtual bool CanOverflow { get { return false; } }

        public virtual string HelpMessage
        {
            get
            {
                // For portal "M" the constant is returned without hovering, so no tooltip is read.
                if (basePage.Portal == "M") return WebTestConstants.HelpMessage;
                string message = string.Empty;
                WaitUntil(() =>
                {
                    try
                    {
                        // Hovering makes the root element's `title` available. A stale reference
                        // is swallowed so that the next try re-fetches the element through
                        // `ControlLayoutElement`. If no title appears within 5 seconds, the empty
                        // string is returned.
                        message = ControlLayoutElement.Hover().GetAttribute("title");
                    }
                    catch (StaleElementReferenceException) { }
                    return !string.IsNullOrEmpty(message);
                }, TimeSpan.FromSeconds(5));
                return message;
            }
        }

        public bool IsSupportedOnMobile(int timeout = 5)
        {
            bool result = false;
            // The check succeeds as soon as the control's text lacks the "not supported" phrase.
            // It stays false for as long as that phrase is shown.
            WaitUntil(() => result = !ControlLayoutElement.Text.Contains("is not supported in mobile."), TimeSpan.FromSeconds(timeout));
            return result;
        }
        #endregion

        protected BaseControl(BasePage page) : base(page)
        {
            // Stored separately from the base class so that the element lookup and the portal
            // check can use `BasePage` members.
            this.basePage = page;
        }

        protected BaseControl(BasePage page, string componentId)
            : this(page)
        {
            this.componentId = componentId;
        }

        #region "Common Methods and Properties"

        public override void Tabout()
        {
            ControlLayoutElement.SendKeys(Keys.Tab);
        }

        public virtual bool IsLoaded
        {
            get
            {
                bool isLoaded = false ;
                WaitUntil(() =>
                {
                    // Any of the three conditions can fail while the page is rendering. Each read
                    // of `ControlLayoutElement` may trigger a new lookup if the cached one went
                    // stale.
                    isLoaded = ControlLayoutElement != null && !ControlLayoutElement.IsStale() && ControlLayoutElement.Displayed;
                    return isLoaded;
                }, TimeSpan.FromSeconds(10));
                return isLoaded;
            }
        }

        public virtual string GetValueViaJS()
        {
            // Returns empty by default. Controls that can read their value by script override
            // this.
            return string.Empty;
        }

        #endregion "Common Methods and Properties"

        #region Validation

        public virtual ValidationParameters InitializeValidationParam()
        {
            // The container is passed as a lambda rather than an element, so the provider always
            // resolves the current, possibly re-fetched, root element.
            return new ValidationParameters { GetValidationContainer = () => this.ControlLayoutElement, Driver = _driver, Page = this };
        }

        public IValidationProvider Validation
        {
            get {
                // A stale provider would point at a detached DOM, so a fresh one is built from
                // `InitializeValidationParam`, which subclasses may override.
                if (validation == null || validation.IsStale())
                    validation = new ValidationProvider(InitializeValidationParam());
                return validation;
            }
            set { validation = value; }
        }
        #endregion

        /// <summary>
        /// Waits for control to be enabled.
        /// </summary>
        public bool IsEnabledWithWait(TimeSpan? timeout = null)
        {
            bool isEnabled = false;
            // Returns true once the control stops reporting disabled. If that never happens before
            // the timeout, it returns false.
            WaitUntil(() => isEnabled = !IsDisabled(), timeout);
            return isEnabled;
        }

        public bool IsDisabledWithWait(TimeSpan? timeout = null)
        {
            bool isDisabled = false;
            WaitUntil(() => isDisabled = IsDisabled(), timeout);
            return isDisabled;
        }

        /// <summary>
        /// Waits until the control becomes visible.
        /// </summary>
        public bool IsVisibleWithWait(TimeSpan? timeout = null)
        {
            bool isVisible = false;
            WaitUntil(() => isVisible = IsVisible(), timeout);
            return isVisible;
        }

        /// <summary>
        /// Waits until the control becomes hidden.
        /// </summary>
        public bool IsHiddenWithWait(TimeSpan? timeout = null)
        {
            bool isHidden = false;
            // Succeeds once the root element is no longer displayed.
            WaitUntil(() => isHidden = !IsVisible(), timeout);
            return isHidden;
        }

        public virtual bool IsActive()
        {
            // The base control is never active. Subclasses that track focus or selection override
            // this.
            return false;
        }

        public virtual bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            bool isActive = false;
            WaitUntil(() => isActive = IsActive(), timeout);
            return isActive;
        }

        /// <summary>
        /// Returns if the control is marked as disabled
        /// </summary>
        public virtual bool IsDisabled()
        {
            // Controls that can overflow count as disabled only when a `DisableControl` descendant
            // exists and either a holder or an overlay descendant exists too. A `DisableControl`
            // with neither of the others gives false.
            if (CanOverflow)
            {
                var hasDisableControlClass = ControlLayoutElement.FindElementSafe(By.ClassName(DISABLE_CONTROL_CLASS)) != null;
                var hasDisableHolder = ControlLayoutElement.FindElementSafe(By.ClassName(ENABLE_DISABLE_HOLDER_CLASS)) != null ||
                                       ControlLayoutElement.FindElementSafe(By.ClassName(DISABLE_OVERLAY_CLASS)) != null;
                return hasDisableControlClass && hasDisableHolder;
            }
            // Controls that cannot overflow are disabled when the overlay class sits on the root
            // element itself.
            return ControlLayoutElement.HasClass(DISABLE_OVERLAY_CLASS);
        }
        
        public virtual bool IsVisible()
        {
            return ControlLayoutElement.Displayed;
        }

        public virtual Size Size
        {
            get { return ControlLayoutElement.Size; }
        }

        public string TopOffset
        {
            // Returns the computed CSS string as given by the browser, not a number.
            get { return ControlLayoutElement.GetCssValue("top"); }
        }

        public string LeftOffset
        {
            get { return ControlLayoutElement.GetCssValue("left"); }
        }

        public virtual bool HasValidations()
        {
            return Validation.HasValidations(10);
        }
        public virtual bool HasNoValidations()
        {
            bool result = false;
            // Keeps checking for up to 5 seconds until the provider reports no validations.
            WaitUntil(() => result = !Validation.HasValidations(), TimeSpan.FromSeconds(5));
            return result;
        }

        public void EnsureNoValidation()
        {
            // The failure message counts issues with a zero timeout, so it reports what is present
            // right now without waiting again.
            TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(WaitUntilAllValidationsGone(), $"There is {GetAllIssues(TimeSpan.FromSeconds(0)).Length} validation present on the control");
        }

        public virtual bool HasFatalValidations()
        {
            return Validation.HasFatalValidations();
        }

        public virtual bool HasWarningValidations(TimeSpan? timeout = null)
        {
            return Validation.HasWarningValidations(timeout);
        }

        public bool HasValidationWithMessage(string validationMessage, TimeSpan? timeout = null, string controlName = null)
        {
            return Validation.HasValidationWithMessage(validationMessage, timeout, controlName);
        }

        public virtual string[] GetAllFatalValidations(TimeSpan? timeout = null) 
        {
            return Validation.GetAllFatalValidations(timeout);
        }

        public virtual string[] GetAllWarningValidations(TimeSpan? timeout = null)
        {
            return Validation.GetAllWarningValidations(timeout);
        }

        public virtual string[] GetAllValidMessages(TimeSpan? timeout = null)
        {
            return Validation.GetAllValidMessages(timeout);
        }

        public bool HasValidMessage(string validMessage, TimeSpan? timeout = null, string controlName = null)
        {
            return Validation.HasValidMessage(validMessage, timeout, controlName);
        }

        public string[] GetAllIssues(TimeSpan? timeout = null)
        {
            return Validation.GetAllIssues(timeout);
        }

        public virtual IWebElement GetValidationHolder()
        {
            return Validation.GetValidationHolder();
        }

        public virtual bool HasRequiredValidation(string dataName,string controlName=null)
        {
            return Validation.HasRequiredValidation(dataName, controlName);
        }

        public void AssertHasRequiredValidation(string dataName = null)
        {
            // When no name is given, the control's own `DataName` is used.
            if (string.IsNullOrEmpty(dataName))
                dataName = DataName;
            FrameworkUnitTestAssertion.Assert(HasRequiredValidation(dataName), $"There is no required validation on {dataName}");
        }

        public void AssertHasValidationWithMessage(string validationMessage)
        {
            FrameworkUnitTestAssertion.Assert(HasValidationWithMessage(validationMessage, TimeSpan.FromSeconds(5)), $"There is no validation with message '{validationMessage}' present on the control");
        }

        public void AssertHasWarningValidationWithMessage(string validationMessage, string additionalMsg = null)
        {
            // Empty or whitespace messages are rejected with `ArgumentNullException` as well as
            // null ones.
            if (string.IsNullOrWhiteSpace(validationMessage))
                throw new ArgumentNullException("validationMessage");
            bool result = false;
            WaitUntil(() =>
            {
                // Each attempt fetches the warnings with its own 5-second wait, inside a 10-second
                // outer wait. `Contains` needs an exact string match with one of the warnings.
                result = GetAllWarningValidations(TimeSpan.FromSeconds(5)).Contains(validationMessage);
                return result;
            }, TimeSpan.FromSeconds(10));
            TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(result, $"There is no warning validation with message '{validationMessage}' present on the control. {additionalMsg}");
        }

        public void AssertHasFatalValidation()
        {
            FrameworkUnitTestAssertion.Assert(Validation.HasFatalValidations(),"No Fatal validation found on the control");
        }

        public void AssertHasWarningValidation()
        {
            FrameworkUnitTestAssertion.Assert(Validation.HasWarningValidations(TimeSpan.FromSeconds(5)),"No Warning validation found on the control");
        }

        protected virtual string GetValidationToolTipId()
        {
            return Validation.GetValidationToolTipId();
        }

        public virtual bool WaitUntilAllValidationsGone()
        {
            return Validation.WaitUntilAllValidationsGone(15);
        }
        
        public void AssertCustomValidation(ValidationOutline outline, ValidationDisplay display, string borderColor, string backgroundColor)
        {
            Validation.AssertCustomValidation(outline, display, borderColor, backgroundColor);
        }

        public bool HasEdges(int timeout = 2)
        {
            // The root element is passed along with this control, so the helper checks the element
            // as it is currently found.
            return WebTestsHelper.HasEdges(this, ControlLayoutElement, timeout);
        }
    }
}
