/*
 * Models a data repeater's add button, an input with class dataRepeaterAddButton whose caption is
 * read from its value attribute. IsSemantic reports whether any input element sits in the
 * control's layout.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.UserControls
{
    public class DataRepeaterAddButton : BaseActionControl
    {
        protected DataRepeaterAddButton(BasePage page) : base(page)
        {
        }

        /// <summary>
        /// Only this constructor sets ActionableElement, and FindElement throws when the input is
        /// missing.
        /// </summary>
        public DataRepeaterAddButton(BasePage page, string componentId) : base(page, componentId) => ActionableElement = ControlLayoutElement.FindElement(By.CssSelector("input.dataRepeaterAddButton"));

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
