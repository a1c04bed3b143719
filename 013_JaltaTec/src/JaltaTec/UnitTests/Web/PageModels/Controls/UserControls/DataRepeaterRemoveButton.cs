/*
 * Models a data repeater's remove button, an input with class dataRepeaterRemoveButton whose
 * caption is read from its value attribute. IsSemantic reports whether any input element sits in
 * the control's layout.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.UserControls
{
    public class DataRepeaterRemoveButton : BaseActionControl
    {
        protected DataRepeaterRemoveButton(BasePage page) : base(page)
        {
        }

        /// <summary>
        /// Only this constructor sets ActionableElement, and FindElement throws when the input is
        /// missing.
        /// </summary>
        public DataRepeaterRemoveButton(BasePage page, string componentId) : base(page, componentId) => ActionableElement = ControlLayoutElement.FindElement(By.CssSelector("input.dataRepeaterRemoveButton"));

        public override string Text => ActionableElement.GetAttribute("value");

        public bool IsSemantic()
        {
            return GetButton() != null;
        }

        private IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("input"));
        }
    }
}
