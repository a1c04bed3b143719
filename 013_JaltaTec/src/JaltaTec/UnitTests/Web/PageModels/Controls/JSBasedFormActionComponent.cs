/*
 * Page-model for a component found by id whose control is matched by the button tag. Tests read
 * its text and click it through the base class's JSControl.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class JSBasedFormActionComponent: JSBasedComponent
    {
        public JSBasedFormActionComponent(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public override By Selector { get => By.TagName("button"); }

        public string Text { get {
            return JSControl.Text;
            } }

        public void Click()
        {
            JSControl.Click();
        }
    }
}
