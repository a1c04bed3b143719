/*
 * A text-input control that adds only its own CSS selector; both constructors pass their arguments
 * straight to the base.
 */
using System;
using OpenQA.Selenium;
namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    public class SilverTextBox : BaseTextInputControl {
        public SilverTextBox(BasePage page) : base(page) {

        }

        public SilverTextBox(BasePage page, string componentId) : base(page, componentId) {

        }

        /// <summary>
        /// Matches input elements carrying the valueHolder class.
        /// </summary>
        public override String CssSelector {
            get => "input.valueHolder";
        }
    }
}
