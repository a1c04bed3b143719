/*
 * Page model for the previous-page hyperlink button in web UI tests. Its actionable element is the
 * button tag inside the control's layout element. The public constructor eagerly caches the holder
 * and inner button elements. The two properties refresh those caches before the internal alignment
 * assertions hand them to WebTestsHelper. CSS validation, alignment checks and the semantic check
 * all start from the same layout element.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverHyperLinkPreviousButton : BaseActionControl
    {
        private IWebElement hyperLinkPreviousButtonContainer;
        private IWebElement hyperLinkPreviousButton;

        protected SilverHyperLinkPreviousButton(BasePage page) : base(page)
        {
        }

        public SilverHyperLinkPreviousButton(BasePage page, string componentId) : base(page, componentId)
        {
            // Selenium's FindElement throws when nothing matches, so the public constructor fails
            // unless the layout holds a button tag and both hyperlink-button classes.
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("button"));
            // The eager lookup uses the same class as the property's refresh lookup, so the
            // container is the holder element before and after any refresh.
            hyperLinkPreviousButtonContainer = ControlLayoutElement.FindElement(By.ClassName("hyperlink-button-holder"));
            hyperLinkPreviousButton = ControlLayoutElement.FindElement(By.ClassName("hyperlink-button"));
        }

        public IWebElement HyperLinkPreviousButtonContainer
        {
            get
            {
                // Null, stale or hidden caches are replaced. IsStale runs before Displayed because
                // Selenium throws when Displayed is read on a stale element.
                if (hyperLinkPreviousButtonContainer == null || hyperLinkPreviousButtonContainer.IsStale() || !hyperLinkPreviousButtonContainer.Displayed)
                    hyperLinkPreviousButtonContainer = ControlLayoutElement.FindElement(By.ClassName("hyperlink-button-holder"));

                return hyperLinkPreviousButtonContainer;
            }
        }

        public IWebElement HyperLinkPreviousButton
        {
            get
            {
                if (hyperLinkPreviousButton == null || hyperLinkPreviousButton.IsStale() || !hyperLinkPreviousButton.Displayed)
                    hyperLinkPreviousButton = ControlLayoutElement.FindElement(By.ClassName("hyperlink-button"));

                return hyperLinkPreviousButton;
            }
        }

        internal void AssertValidationStyle(string css, string value, string message)
        {
            base.AssertCssValue(ControlLayoutElement, css, value, message, timeout: 2, spans:true);
        }

        internal void AssertHorizontalAlignmet(TorveNor.Design.Properties.LabelAlignment alignment)
        {
            // A false result becomes a FrameworkAssertion naming the expected alignment, so
            // callers get an exception rather than a return value.
            var result = WebTestsHelper.IsHorizontallyAligned(HyperLinkPreviousButtonContainer, HyperLinkPreviousButton, alignment, timeout: 2);
            if (!result)
            {
                throw new FrameworkAssertion("Horizontal alignment is not working on SilverHyperLinkPreviousButton. Expected alignment '" + alignment.ToString() + "'");
            }
        }

        internal void AssertVerticalAlignmet(TorveNor.Design.Properties.LabelVerticalAlignment alignment)
        {
            var result = WebTestsHelper.IsVerticallyAligned(HyperLinkPreviousButtonContainer, HyperLinkPreviousButton, alignment, timeout: 2);
            if (!result)
            {
                throw new FrameworkAssertion("Vertical alignment is not working on SilverHyperLinkPreviousButton. Expected alignment '" + alignment.ToString() + "'");
            }
        }

        public bool IsSemantic()
        {
            // This uses the safe lookup, so a null result gives false where the constructor's
            // FindElement would have thrown.
            return GetButton() != null;
        }

        private IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("button"));
        }
    }

}
