/*
 * Page object for a signature pad. Clicking hits its drawing canvas, and it reports whether the
 * clear or undo button can be used.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class SignaturePadSimpleControl : BaseCompositeControl
    {
        public SignaturePadSimpleControl(BasePage page, string id) : base(page, id)
        { }

        protected override string LabelClassSelector => "dp-form-composite-control__label ";

        public void Click()
        {
            IWebElement signaturePad = ControlLayoutElement.FindElementSafe(By.TagName("canvas"));
            signaturePad.Click();
        }

        private IWebElement GetButton(SignaturePadButton button)
        {
            // Any value other than Clear maps to the undo button.
            if (button == SignaturePadButton.Clear)
                return ControlLayoutElement.FindElementSafe(By.ClassName("dp-signature-pad__btn__clear"));
            else
                return ControlLayoutElement.FindElementSafe(By.ClassName("dp-signature-pad__btn__undo"));
        }

        public bool IsButtonDisplayed(SignaturePadButton signaturePadButton)
        {
            IWebElement button = GetButton(signaturePadButton);
            // A button counts as displayed only when it is found and clickable, so a hidden or
            // disabled button returns false.
            return button != null && button.IsClickable();
        }
    }
}
