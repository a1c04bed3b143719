using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Masked text input model; the validation holder is captured once in the component-id
    /// constructor.
    /// </summary>
    public class SilverAdvancedMaskedTextBox : BaseTextInputControl
    {
        private IWebElement validationHolder;

        /// <summary>
        /// The default constructor for SilverAdvancedMaskedTextBox.
        /// </summary>
        /// <param name="page">BasePage</param>
        public SilverAdvancedMaskedTextBox(BasePage page) : base(page)
        {

        }

        /// <summary>
        /// Initializes a new instance of SilverAdvancedMaskedTextBox with its control Id.
        /// </summary>
        /// <param name="page">Base Page</param>
        /// <param name="componentId">Id of the control on UI.</param>
        public SilverAdvancedMaskedTextBox(BasePage page, string componentId) : base(page, componentId)
        {
            // Throws NoSuchElementException at construction if the validation holder is missing.
            // With the page-only constructor this stays null, so AssertValidationStyle fails.
            this.validationHolder = ControlLayoutElement.FindElement(By.ClassName("validation-Holder"));
        }

        public override string CssSelector => "input[type='text']";

        /// <summary>
        /// Asserte style of masked textbox container.
        /// </summary>
        /// <param name="css">css property.</param>
        /// <param name="value">value of css.</param>
        /// <param name="message">assert message.</param>
        public void AssertValidationStyle(string css, string value, string message)
        {
            AssertCssValue(validationHolder, css, value, message);
        }

        public void AssertCssStyle(string css, string cssValue, string message) {

            AssertCssValue(ControlLayoutElement.FindElement(By.ClassName("SilverMaskedTextBox")), css, cssValue, message);

        }
    }
}
