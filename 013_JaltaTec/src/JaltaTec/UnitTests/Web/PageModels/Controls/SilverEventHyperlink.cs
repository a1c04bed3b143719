/*
 * Page model for an event hyperlink control. Clicking, confirming and checking alignment all
 * resolve the anchor through ActionableElement, so when the control renders no link they all
 * receive null. ClickToConfirm returns a dialog model for the confirmation that follows a click.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Design.Properties;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for a hyperlink that raises an event: its link (anchor) inside the control layout, looked up on every
    /// read.
    /// </summary>
    public class SilverEventHyperlink : BaseActionControl
    {
        public SilverEventHyperlink(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// The setter discards any value, so assigning ActionableElement has no effect. The getter
        /// queries the page on every read and can return null.
        /// </summary>
        protected override IWebElement ActionableElement { get => ControlLayoutElement.FindElementSafe(By.TagName("a")); set { } }

        public ConfirmDialog ClickToConfirm(string yesButtonText = "Yes", string noButtonText = "No")
        {
            // The dialog model is built only after the click, with this control as its owner, the
            // two button texts and a fixed "Submit Form" argument.
            Click();
            return new ButtonConfirmationDialog(this, yesButtonText, noButtonText, "Submit Form");
        }

        /// <summary>
        /// False when the control renders no link.
        /// </summary>
        public bool IsSemantic()
        {
            // Checks only whether an anchor exists, not whether it is displayed.
            return ActionableElement != null;
        }

        public void AssertHorizontalAlignmet(LabelAlignment alignment)
        {
            // Alignment is measured between the control layout and the link, with a two-second
            // timeout passed to the helper.
            FrameworkUnitTestAssertion.Assert(WebTestsHelper.IsHorizontallyAligned(ControlLayoutElement, ActionableElement, alignment, timeout: 2),
                "Horizontal alignment is not working on SilverEventHyperlink. Expected alignment '" + alignment + "'");
        }

        public void AssertVerticalAlignmet(LabelVerticalAlignment alignment)
        {
            // Same measurement as the horizontal check, done on the vertical axis.
            FrameworkUnitTestAssertion.Assert(WebTestsHelper.IsVerticallyAligned(ControlLayoutElement, ActionableElement, alignment, timeout: 2),
                "Vertical alignment is not working on SilverEventHyperlink. Expected alignment '" + alignment + "'");
        }
    }
}
