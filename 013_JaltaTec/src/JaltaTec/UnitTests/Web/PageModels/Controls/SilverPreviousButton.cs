/*
 * Models a previous-button page control, acting on a button tag inside the control's layout
 * element and reporting whether such a button exists.
 */
using OpenQA.Selenium;

using JaltaTec.UnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverPreviousButton : BaseActionControl
    {
        // Constructors
        protected SilverPreviousButton(BasePage page) : base(page) { }
        public SilverPreviousButton(BasePage page, string componentId) : base(page, componentId) { }

        // Element variables
        protected override IWebElement ActionableElement
        {
            get
            {
                // Looked up on every read, so it follows the current page.
                return this.ControlLayoutElement.FindElementSafe(By.TagName("button"));
            }
            // Assignments are discarded; only the getter decides the element.
            set { }
        }

        // Public methods
        public bool IsSemantic()
        {
            // True only when the button lookup returns non-null.
            return this.GetButton() != null;
        }

        // Private methods
        private IWebElement GetButton()
        {
            return this.ControlLayoutElement.FindElementSafe(By.TagName("button"));
        }
    }
}
