using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    /// <summary>
    /// Date picker page model bound to the "input.datepicker-input" element.
    /// </summary>
    public class SilverDatePicker : CommonDatePicker {
        /// <summary>
        /// demonstrates constructor injection of PageObjectModel
        /// </summary>
        public SilverDatePicker(BasePage page) : base (page) {

        }
        /// <summary>
        /// demonstrates constructor injection of PageObjectModel
        /// </summary>
        public SilverDatePicker (BasePage page, string componentId) : base (page, componentId) {}


        /// <summary>
        /// the date input
        /// </summary>
        public override string CssSelector => "input.datepicker-input";

        /// <summary>
        /// Validate Date Format Suggestion Text
        /// </summary>
        public override bool ToolTipHasInvalidDateFormatSuggestion() {
            // Only the first suggestion line is checked, and it must equal "Invalid Date" exactly.
            return (DateControl.SuggestionTooltip.GetSuggestion()[0] == "Invalid Date");
        }

        public void AssertCalendarIconStyle(string cssProp, string value, string msg) {
            // FindElement throws if the icon container is not inside this control's layout.
            AssertStyle(cssProp, value, msg, ControlLayoutElement.FindElement(By.ClassName("datepicker-icon-container")));
        }
    }
}
