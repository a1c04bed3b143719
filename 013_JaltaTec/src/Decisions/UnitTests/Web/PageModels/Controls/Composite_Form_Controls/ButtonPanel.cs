/*
 * Page model for the button panel of a composite form, which finds its buttons under the control
 * layout on every access. OK and Cancel are located by their visible text, with their position as
 * a fallback. The click and active checks all go through that same lookup.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    /// <summary>
    /// The OK / Cancel button panel of a composite form: its buttons found by their text, else by
    /// their order (OK first).
    /// </summary>
    public class ButtonPanel : BaseCompositeControl
    {
        public ButtonPanel(BasePage page, string id) : base(page, id)
        { }

        /// <summary>
        /// Every button under the control, queried afresh on each read.
        /// </summary>
        private IWebElement[] Buttons => ControlLayoutElement.FindElementsSafe(By.TagName("button")).ToArray();

        /// <summary>
        /// The text match ignores case and surrounding spaces, and only when no button matches does
        /// the lookup fall back to position. Example: buttons "Save" and "Close" make OkButton the
        /// first and CancelButton the second. If there are fewer buttons than the index, the result
        /// is null and a click throws a NullReferenceException.
        /// </summary>
        private IWebElement GetButton(string text, int index) =>
            Buttons.FirstOrDefault(b => b.Text.Trim().Equals(text, StringComparison.OrdinalIgnoreCase)) ?? Buttons.ElementAtOrDefault(index);

        private IWebElement OkButton => GetButton("OK", 0);

        private IWebElement CancelButton => GetButton("Cancel", 1);

        public void ClickOk()
        {
            OkButton.Click();
        }

        public void ClickCancel()
        {
            CancelButton.Click();
        }

        /// <summary>
        /// A click with no named target means OK.
        /// </summary>
        public void Click()
        {
            ClickOk();
        }

        public override void Tabout()
        {
            // Tab goes through the base class's SendKey rather than to a particular button.
            SendKey(Keys.Tab);
        }

        public void EnsureOkButtonIsActive()
        {
            WaitUntil(() => IsElementActive(OkButton), TimeSpan.FromSeconds(10));
            // The state is read again after the wait, so the assertion reflects the moment it
            // runs, even after a timeout.
            FrameworkUnitTestAssertion.Assert(IsElementActive(OkButton), "Fail: OK button of the button panel is not active.");
        }

        public void EnsureCancelButtonIsActive()
        {
            WaitUntil(() => IsElementActive(CancelButton), TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(IsElementActive(CancelButton), "Fail: Cancel button of the button panel is not active.");
        }
    }
}
