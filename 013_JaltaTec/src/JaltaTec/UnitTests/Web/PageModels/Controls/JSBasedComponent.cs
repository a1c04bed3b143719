using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Base for controls drawn by script inside a wrapper element; derived classes supply Selector
    /// for the inner control.
    /// </summary>
    public abstract class JSBasedComponent : BaseControl
    {
        private IWebElement jsControl = null;

        public virtual string JsComponentSelctor => ".js-based-component";
        public abstract By Selector { get; }
        public JSBasedComponent(BasePage page, string componentId) : base(page, componentId)
        {

        }

        /// <summary>
        /// JSBasedComponent.JsComponent
        /// Root element of the JS based component, found inside the control layout.
        /// </summary>
        private IWebElement JsComponent
        {
            get
            {
                return FindElementByCss(ControlLayoutElement, JsComponentSelctor);
            }
        }

        /// <summary>
        /// JSBasedComponent.JSControl
        /// The control itself, found by Selector. Contained in the JS component.
        /// </summary>
        protected IWebElement JSControl
        {
            get
            {
                // Find the control again when it is not set yet or has become stale
                if (jsControl == null || jsControl.IsStale())
                {
                    // Null when Selector matches nothing, and members that use JSControl then
                    // receive null.
                    jsControl = JsComponent.FindElementSafe(Selector);
                }
                return jsControl;
            }
        }

        /// <summary>
        /// JSBasedComponent.SetFocus
        /// Programmatically set focus to the control.
        /// </summary>
        public void SetFocus()
        {
            JSControl.Focus();
        }

        // A general check for this JS component to see if it is active or not
        public override bool IsActive()
        {
            // Active only when the focused element is this exact control, not one of its children.
            return _driver.SwitchTo().ActiveElement().Equals(JSControl);
        }
        public void AssertStyle(string css, string cssValue, string message)
        {
            AssertCssValue(JSControl, css, cssValue, message);
        }

        public bool HasFontFamily(string cssValue)
        {
            return HasFontFamily(JSControl, cssValue);
        }
    }
}
