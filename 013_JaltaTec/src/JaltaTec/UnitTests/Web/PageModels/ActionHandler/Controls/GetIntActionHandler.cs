/*
 * Drives a jQuery UI number spinner inside a dialog, reading or typing its integer value or
 * clicking its arrows; every member finds the spinner again rather than caching it.
 */
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls
{
    public class GetIntActionHandler : BaseActionHandler
    {
        public GetIntActionHandler(BasePage basePage, string dialogTitle = "Get Int Action") : base(basePage, dialogTitle) { }

        /// <summary>
        /// Points the base class's container at the spinner block.
        /// </summary>
        protected override IWebElement ActionHandlerContainer => NumberSpinnerContainer;

        private IWebElement NumberSpinnerContainer => handlerHolder.FindElementSafe(By.ClassName("int-action-handler"));

        private IWebElement Textbox => NumberSpinnerContainer.FindElementSafe(By.ClassName("ui-spinner-input"));

        public int Value
        {
            // int.Parse throws FormatException if the box is empty or non-numeric.
            get => int.Parse(Text);
            set => Text = value.ToString();
        }

        private string Text
        {
            get => Textbox.GetAttribute("value");
            set
            {
                // Clearing first makes the keys replace the old text: without it, 12 set to 5
                // would read "125".
                Textbox.Clear();
                Textbox.SendKeys(value);
            }
        }

        public void ClickOnUpArrow()
        {
            NumberSpinnerContainer.FindElement(By.CssSelector(".ui-spinner-up .ui-icon-triangle-1-n")).Click();
        }

        public void ClickOnDownArrow()
        {
            NumberSpinnerContainer.FindElement(By.CssSelector(".ui-spinner-down .ui-icon-triangle-1-s")).Click();
        }
    }
}
