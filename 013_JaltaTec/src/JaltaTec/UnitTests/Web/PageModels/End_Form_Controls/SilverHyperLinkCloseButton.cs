/*
 * Models the hyperlink-style close button of a Silver end form as a page control. The constructor
 * locates the clickable element inside the control's layout element. The two alignment checks
 * measure that element against the layout and throw FrameworkAssertion on a mismatch.
 * ClickToConfirm clicks it and returns a dialog model for the confirmation that follows.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using Welnotec.Components;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using SeleniumExtras.WaitHelpers;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.End_Form_Controls
{
    public class SilverHyperLinkCloseButton : BaseActionControl
    {
        public SilverHyperLinkCloseButton(BasePage page, string componentId) : base(page, componentId)
        {
            // The search is scoped to ControlLayoutElement, so it finds only this control's link,
            // and every other member works on the element stored here.
            ActionableElement = FindElementByCss(ControlLayoutElement, ".SilverHyperlinkCloseButton", true);           
        }

        public void AssertHorizontalAlignmet(TorveNor.Design.Properties.LabelAlignment alignment)
        {
            bool isHorizontallyAligned = WebTestsHelper.IsHorizontallyAligned(ControlLayoutElement, ActionableElement, alignment);
            if (!isHorizontallyAligned)
                throw new FrameworkAssertion(" HyperlinkCloseButton is not horizontally aligned in given alignment. Expected horizontal alignment as '" + alignment.ToString() + "'");
        }
        public void AssertVerticalAlignmet(TorveNor.Design.Properties.LabelVerticalAlignment alignment)
        {
            bool isVerticallyAligned = WebTestsHelper.IsVerticallyAligned(ControlLayoutElement, ActionableElement, alignment);
            if (!isVerticallyAligned)
                throw new FrameworkAssertion(" HyperlinkCloseButton is not vertically aligned in given alignment. Expected vertical alignment as'" + alignment.ToString() + "'");
        }
        /// <summary>
        /// Method to clcik on Hyperlink close button in Silver Forms and confirm on Window.Confirmation dialog that appears
        /// </summary>
        /// <param name="yesButtonText">Yes Button text to DecWindow.Confirm</param>
        /// <param name="noButtonText">No Button text to DecWindow.Confirm</param>
        public Dialogs.ConfirmDialog ClickToConfirm(String yesButtonText = "Yes", String noButtonText = "No")
        {
            ActionableElement.Click();
            // The caller answers on the returned dialog; "Close Form" is passed as a fixed fourth
            // argument next to the two button texts.
            return new Dialogs.ButtonConfirmationDialog(this, yesButtonText, noButtonText, "Close Form");
        }
    }
}
