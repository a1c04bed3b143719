using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// page model for PropertyGrid control.
    /// </summary>
    public class SilverPropertyGrid : BaseDataControl
    {
        public BasePropertyGrid PropertyGrid { get; private set; }
        protected override bool CanOverflow => true;

        public SilverPropertyGrid(BasePage page, string componentId) : base(page, componentId)
        {
            // The nested grid is scoped to this control's layout element, so its lookups stay
            // inside this control.
            this.PropertyGrid = new BasePropertyGrid(page, ControlLayoutElement);
        }

        /// <summary>
        /// checks if the nothing selected message is shown when there is no configured object is bind to PropertyGrid control
        /// </summary>
        /// <returns>when "Nothingselected" string is there in control</returns>
        public bool IsNothingSelectedMessageDisplayed()
        {
            IWebElement element = ControlLayoutElement.FindElementSafe(By.ClassName("no-data-silver-property-grid"));
            // The element has to exist and its text has to match exactly, including case and
            // spacing.
            return element != null && element.Text == "Nothing selected";
        }
    }
}
