/*
 * Base for page controls that act through a single element. ButtonType chooses which CSS selector
 * ActionControl uses to find that element inside SilverPartLayoutElement. Text, HasImage, Click,
 * the CSS and font checks, and the centring check all work on the element that ActionControl
 * returns. Subclasses can override the selector properties to change what each type matches.
 * IsEnable reads the layout element itself, not the action element.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls
{
    public enum ButtonType
    {
        Button, 
        Link,
        Image,
        PrimaryActionButton,
        SecondaryActionButton
    }

    public abstract class BasePageActionControl : BasePageControl
    {
        protected virtual string ButtonTypeCssSelector => "input";
        protected virtual string LinkTypeCssSelector => "a";
        protected virtual string ImageTypeCssSelector => "img";
        protected virtual string PrimaryActionTypeCssSelector => ".RunSetPrimaryButton";
        protected virtual string SecondaryActionTypeCssSelector => ".RunSetSecondaryButton";

        /// <summary>
        /// Defaults to Button, so unless it is set, ActionControl looks for the element matched by
        /// ButtonTypeCssSelector (an input by default).
        /// </summary>
        public ButtonType ButtonType { get; set; } = ButtonType.Button;

        protected BasePageActionControl(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// Searches again on every call rather than caching the element, so each member works on
        /// whatever the search finds at that moment.
        /// </summary>
        protected IWebElement ActionControl()
        {
            switch (ButtonType)
            {
                case ButtonType.Button:
                    return FindElementByCss(SilverPartLayoutElement, ButtonTypeCssSelector);
                case ButtonType.Image:
                    return FindElementByCss(SilverPartLayoutElement, ImageTypeCssSelector);
                case ButtonType.Link:
                    return FindElementByCss(SilverPartLayoutElement, LinkTypeCssSelector);
                case ButtonType.PrimaryActionButton:
                    return FindElementByCss(SilverPartLayoutElement, PrimaryActionTypeCssSelector);
                // Covers SecondaryActionButton and any ButtonType value not listed above.
                default:
                    return FindElementByCss(SilverPartLayoutElement, SecondaryActionTypeCssSelector);
            }
        }


        public virtual string Text
        {
            get
            {
                // Reads the element text, falling back to the value attribute when the element
                // has no inner text (an input button), so an Image control may return null here.
                var control = ActionControl();
                var text = control.Text.Trim();
                return string.IsNullOrEmpty(text) ? control.GetAttribute("value") : text;
            }
        }

        public bool HasImage(string source)
        {
            return ActionControl().HasSource(source);
        }

        public void Click()
        {
            ActionControl().SafeClick();
        }
        public override void AssertCssStyle(string css, string cssValue, string message)
        {
            AssertCssValue(ActionControl(), css, cssValue, message);
        }
        public override bool HasFontFamily(string cssValue)
        {
            return HasFontFamily(ActionControl(), cssValue);
        }

        public override bool IsEnable
        {
            get
            {
                // The control counts as disabled only while the whole layout element carries the
                // disabled-overlay class; the action element's own state is not checked.
                return !SilverPartLayoutElement.HasClass("disabled-overlay");
            }
        }

        public void AssertImageAlignedToCenter(int negotiableValue = 2)
        {
            // negotiableValue is passed unchanged to WebTestsHelper together with the layout
            // element and the action element.
            WebTestsHelper.AssertImageAlignedToCenter(SilverPartLayoutElement, ActionControl(), negotiableValue);
        }
    }
}
