/*
 * Page model for a sub data flow control rendered as an input link, whose displayed text is the
 * input's value attribute. It caches the link container and the link element, and finds each again
 * when the cached one is missing, stale or hidden. Its alignment assertions compare where the link
 * sits inside that container.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverSubDataFlowLink : BaseActionControl
    {
        IWebElement subDataFlowLinkContainer = null;
        IWebElement subDataFlowLink = null;
        protected SilverSubDataFlowLink(BasePage page) : base(page) { }

        public SilverSubDataFlowLink(BasePage page, string componentId) : base(page, componentId)
        {
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("input"));
        }

        public override string Text
        {
            // The text comes from the value attribute, because the element is an input.
            get => ActionableElement.GetAttribute("value");

        }
        public void AssertValidationElementStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message, includeTolorableMargin: true);
        }

        public IWebElement SubDataFlowLinkContainer
        {
            get
            {
                // IsStale is checked before Displayed, so short-circuiting skips reading Displayed
                // on a detached element.
                if (subDataFlowLinkContainer == null || subDataFlowLinkContainer.IsStale() || !subDataFlowLinkContainer.Displayed)
                    subDataFlowLinkContainer = ControlLayoutElement.FindElement(By.ClassName("SubDataFlowLinkContainer"));
                return subDataFlowLinkContainer;
            }
        }
        public IWebElement SubDataFlowLink
        {
            get
            {
                if (subDataFlowLink == null || subDataFlowLink.IsStale() || !subDataFlowLink.Displayed)
                    subDataFlowLink = ControlLayoutElement.FindElement(By.ClassName("SubDataFlowLink"));
                return subDataFlowLink;
            }
        }
        public void AssertHorizontalAlignmet(LabelAlignment alignment)
        {
            // Passes 2 as the last argument to the alignment helper. On failure it throws a
            // FrameworkAssertion naming the expected alignment.
            bool result = WebTestsHelper.IsHorizontallyAligned(SubDataFlowLinkContainer, SubDataFlowLink,alignment, 2);
            if (!result)
                throw new FrameworkAssertion($"Horizontal alignment is not working on SilverSubDataFlowLink. Expected alignment '{alignment.ToString()}'");
        }

        public void AssertVerticalAlignmet(LabelVerticalAlignment alignment)
        {
            bool result = WebTestsHelper.IsVerticallyAligned(SubDataFlowLinkContainer,SubDataFlowLink, alignment, 2);
            if (!result)
                throw new FrameworkAssertion($"Vertical alignment is not working on SilverSubDataFlowLink. Expected alignment '{alignment.ToString()}'");
        }

        /// <summary>
        /// True when an input exists under the layout element.
        /// </summary>
        public bool IsSemantic() => GetButton() != null;

        private IWebElement GetButton() => ControlLayoutElement.FindElementSafe(By.TagName("input"));
    }
}
