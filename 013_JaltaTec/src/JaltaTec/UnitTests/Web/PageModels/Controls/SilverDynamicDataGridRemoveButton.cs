using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the button that removes the selected row from a dynamic data grid: its button (or button input)
    /// inside the control layout, looked up on every read.
    /// </summary>
    public class SilverDynamicDataGridRemoveButton : BaseActionControl
    {
        public SilverDynamicDataGridRemoveButton(BasePage page, string componentId) : base(page, componentId)
        {
        }

        protected override IWebElement ActionableElement { get => ControlLayoutElement.FindElementSafe(By.CssSelector("button, input")); set { } }

        public override string Text => ActionableElement.TagName == "input" ? ActionableElement.GetAttribute("value") : ActionableElement.Text;

        /// <summary>
        /// False when the control renders no button.
        /// </summary>
        public bool IsSemantic()
        {
            return ActionableElement != null;
        }
    }
}
