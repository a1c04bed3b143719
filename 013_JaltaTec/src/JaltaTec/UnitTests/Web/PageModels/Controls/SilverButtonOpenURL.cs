using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Link-button control; the clickable element is the input inside the layout.
    /// </summary>
    public class SilverButtonOpenURL : BaseActionControl
    {
        /// <summary>
        /// The protected constructor for SilverButtonOpenURL.
        /// </summary>
        /// <param name="page">BasePage</param>
        protected SilverButtonOpenURL(BasePage page) : base(page)
        {

        }

        /// <summary>
        /// Initializes a new instance of SilverButtonOpenURL with its control Id.
        /// </summary>
        /// <param name="page">Base Page</param>
        /// <param name="componentId">Id of the control on UI.</param>
        public SilverButtonOpenURL(BasePage page, string componentId) : base(page, componentId)
        {
            // Throws at construction if there is no input, while IsSemantic and GetButton use the
            // safe lookup and tolerate a missing one.
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("input"));
        }

        /// <summary>
        /// button text.
        /// </summary>
        public override string Text => ActionableElement.GetAttribute("value");

        /// <summary>
        /// Assert validation style on element.
        /// </summary>
        /// <param name="css">css property.</param>
        /// <param name="value">expected value.</param>
        /// <param name="message">assert message.</param>
        public void AssertValidationElementStyle(string css, string value, string message)
        {
            AssertCssValue(ActionableElement, css, value, message);
        }

        public bool IsSemantic()
        {
            var el = GetButton();
            return (el != null);
        }

        private IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("input"));
        }
    }
}
