/*
 * Page control for the Silver start-flow button. The constructor finds the button by CSS inside
 * the control's layout element, and Text is overridden to return the element's value attribute.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using SeleniumExtras.WaitHelpers;

namespace JaltaTec.UnitTests.Web.PageModels.End_Form_Controls
{
    public class SilverStartFlowButton : BaseActionControl
    {
        public SilverStartFlowButton(BasePage page, string componentId) : base(page, componentId)
        {
            // The space in the selector means the two classes sit on nested elements: a
            // .startflowbutton under .silver-start-flow-btn.
            ActionableElement = FindElementByCss(ControlLayoutElement, ".silver-start-flow-btn .startflowbutton", true);
        }

        /// <summary>
        /// Getting value attribute from control
        /// </summary>
        public override string Text => ActionableElement.GetAttribute("value");
    }
}
