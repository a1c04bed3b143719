/*
 * Models a form control that has one action element, found inside the control's layout element by
 * a CSS selector that each subclass supplies. ActionElement caches that element and looks it up
 * again when it is missing or stale. Click, tab-out, focus, the active check and the text
 * assertion all act through it, so each call works on a current reference.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public abstract class BaseActionSimpleControl : BaseCompositeControl
    {
        private IWebElement actionElement;
        public BaseActionSimpleControl(BasePage page, string id) : base(page, id)
        {
        }

        /// <summary>
        /// Wrapper for action element
        /// </summary>
        protected IWebElement ActionElement
        {
            get
            {
                // A cached element is reused until it goes stale, for example after the control is
                // re-rendered; only then is it looked up again.
                if (actionElement == null || actionElement.IsStale())
                {
                    DoSafeFromStaling(() =>
                                      {
                                          actionElement = WaitableDriver.GetElementByCssSelector(this.ControlLayoutElement,
                                                                                                 this.CssSelector ?? "");
                                          // Reading Displayed touches the new element inside the
                                          // DoSafeFromStaling call, so a reference that is already
                                          // stale fails there and not later in the caller.
                                          bool isDisplayed = actionElement.Displayed;
                                      });
                }
                return actionElement;
            }
        }

        public abstract string CssSelector { get; }

        // Common/generic actions for background/action simple controls
        public void Click()
        {
            ActionElement.Click();
        }
        public override bool IsActive()
        {
            return IsElementActive(ActionElement);
        }

        public override void Tabout()
        {
            ActionElement.SendKeys(Keys.Tab);
        }

        public void SetFocus()
        {
            ActionElement.Focus();
        }

        public void AssertButtonText(string expectedValue, string errorMsg)
        {
            string actualText = null;
            bool isMatch = false;
            // The text is polled for up to 10 seconds and compared without regard to case.
            // actualText and isMatch keep the last reading, so a timeout still reports the text
            // that was last seen.
            this.WaitUntil((() =>
            {
                actualText = ActionElement.Text;
                return isMatch = actualText.Equals(expectedValue, StringComparison.OrdinalIgnoreCase);
            }), TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(isMatch, 
                                              "Fail: " + errorMsg + ". Expected: " + "'" + expectedValue + "' and Actual: " + "'" + actualText + "'");
        }
    }
}
