using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the password box. The validation holder is found only by the componentId
    /// constructor.
    /// </summary>
    public class SilverPasswordBox : BaseTextInputControl
    {
        /// <summary>
        /// Container that displays visual validation border
        /// </summary>
        private IWebElement validationHolder;

        public SilverPasswordBox(BasePage page) : base(page)
        {
        }

        public SilverPasswordBox(BasePage page, string componentId) : base(page, componentId)
        {
            // Found once, so a re-render of the control leaves a stale reference.
            validationHolder = ControlLayoutElement.FindElement(By.ClassName("validation-Holder"));
        }

        public override string CssSelector
        {
            get { return "input.password-box"; }
        }
        
        /// <summary>
        /// checks if the passed css style is there on control in visual and customized validations
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="value">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertBorderStyle(string css, string value, string message)
        {
            AssertCssValue(validationHolder, css, value, message);
        }

        /// <summary>
        /// hovers over the SilverPasswordBox control.
        /// </summary>
        public SilverPasswordBox Hover()
        {
            ControlLayoutElement.Hover();
            // Returns this so that a hover can be chained with an assertion.
            return this;
        }
    }
}
