using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using SeleniumExtras.WaitHelpers;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.End_Form_Controls
{
    public class SilverImageCloseButton : BaseActionControl
    {
        public SilverImageCloseButton(BasePage page, string componentId) : base(page, componentId)
        {
            // Targets the image end-form button nested inside the close-button wrapper of this
            // control.
            ActionableElement = FindElementByCss(ControlLayoutElement, ".silver-close-button .image-button-endform", true);
        }

        public void AssertImageButtonStyle(string css, string value, string message)
        {
            // The style is read from the element with class imageCloseButton inside the layout,
            // not from the clickable element.
            var labelSpan = ControlLayoutElement.FindElement(By.ClassName("imageCloseButton"));
            AssertCssValue(labelSpan, css, value, message);
        }
        /// <summary> 
        /// Method to clcik on Image close button in Silver Forms and confirm on Window.Confirmation dialog that appears
        /// </summary>
        /// <param name="yesButtonText">Yes Button text to DecWindow.Confirm</param>
        /// <param name="noButtonText">No Button text to DecWindow.Confirm</param>
        public Dialogs.ConfirmDialog ClickToConfirm(String yesButtonText = "Yes", String noButtonText = "No")
        {
            // Clicking raises a confirmation dialog which is handed back to the caller to answer.
            ActionableElement.Click();
            return new Dialogs.ButtonConfirmationDialog(this, yesButtonText, noButtonText, "Close Form");
        }

    }
}
