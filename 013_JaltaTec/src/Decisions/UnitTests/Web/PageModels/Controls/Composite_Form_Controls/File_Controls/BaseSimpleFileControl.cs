/*
 * Abstract base for file button controls whose CSS selector is built from the subclass's
 * ControlName and a chosen button style.
 */
using JaltaTec.UnitTests.Web;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public abstract class BaseSimpleFileControl : BaseActionSimpleControl
    {
        string cssSelector = null;
        /// <summary>
        /// This is null until SetButtonType is called, so set the type before the element is
        /// located.
        /// </summary>
        public override string CssSelector => cssSelector;
        protected override string LabelClassSelector => "dp-form-composite-control__label";
        public BaseSimpleFileControl(BasePage page, string id) : base(page, id)
        {

        }
        public abstract string ControlName { get; }
        public void SetButtonType(ButtonType buttonType)
        {
            switch (buttonType)
            {
                case ButtonType.Button:
                    // For example, a ControlName of "upload" gives ".dp-upload-button__button". A
                    // type not listed here keeps the previous selector.
                    cssSelector = ".dp-" + ControlName + "-button__button";
                    break;
                case ButtonType.Link:
                    cssSelector = ".dp-" + ControlName + "-button__link";
                    break;
                case ButtonType.Clip:
                    cssSelector = ".dp-" + ControlName + "-button__clip";
                    break;
            }
        }
    }
}
