/*
 * Exposes the text of the first span inside a current-user control and checks its CSS and font
 * family. The one-argument constructor leaves the span unset, so only the componentId constructor
 * supports these members.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverCurrentUser : BaseDataControl
    {
        private IWebElement spanElement;

        public SilverCurrentUser(BasePage page) : base(page)
        {
        }

        public SilverCurrentUser(BasePage page, string componentId) : base(page, componentId)
        {
            spanElement = WaitableDriver.GetElementByCssSelector(ControlLayoutElement, "span");
        }

        public string Text
        {
            get { return spanElement.Text; }
        }

        public void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(spanElement, css, cssValue, message);
        }

        public bool HasFontFamily(string value)
        {
            return HasFontFamily(spanElement, value);
        }
    }
}
