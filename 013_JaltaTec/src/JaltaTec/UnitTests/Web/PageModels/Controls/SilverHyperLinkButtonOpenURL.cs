/*
 * Page model for a hyperlink button that opens a URL in web UI tests. Its actionable element is
 * the anchor inside the control's layout element. Two lazily cached properties supply the
 * container and the inner link. The alignment assertions pass that pair to WebTestsHelper and
 * throw FrameworkAssertion when the helper reports false. The visibility check reads the same
 * anchor that the constructor stores, and the semantic check looks up an anchor in the same layout
 * element.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverHyperLinkButtonOpenURL : BaseActionControl
    {
        private IWebElement hyperLinkButtonOpenURLContainer;
        private IWebElement hyperLinkButtonOpenURL;

        protected SilverHyperLinkButtonOpenURL(BasePage page) : base(page)
        {
        }

        public SilverHyperLinkButtonOpenURL(BasePage page, string componentId) : base(page, componentId)
        {
            // Selenium's FindElement throws when nothing matches, so this constructor fails for a
            // layout without an anchor. The protected constructor does not run this lookup.
            ActionableElement = ControlLayoutElement.FindElement(By.TagName("a"));
        }

        public void AssertValidationElementStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message, timeout: 2, spans: true);
        }

        public bool IsDisplayed()
        {
            return ActionableElement.Displayed;
        }

        public IWebElement HyperLinkButtonOpenURLContainer
        {
            get
            {
                // The cache is replaced when it is null, stale or hidden, so a hidden element is
                // looked up again on every access. IsStale is checked before Displayed because
                // Selenium throws when Displayed is read on a stale reference.
                if (hyperLinkButtonOpenURLContainer == null || hyperLinkButtonOpenURLContainer.IsStale() || !hyperLinkButtonOpenURLContainer.Displayed)
                    hyperLinkButtonOpenURLContainer = ControlLayoutElement.FindElement(By.ClassName("silver-hyperlink-button-open-url-container"));

                return hyperLinkButtonOpenURLContainer;
            }
        }

        public IWebElement HyperLinkButtonOpenURL
        {
            get
            {
                if (hyperLinkButtonOpenURL == null || hyperLinkButtonOpenURL.IsStale() || !hyperLinkButtonOpenURL.Displayed)
                    hyperLinkButtonOpenURL = ControlLayoutElement.FindElement(By.ClassName("silver-hyperlinkbuttonopenurl"));

                return hyperLinkButtonOpenURL;
            }
        }

        public void AssertHorizontalAlignmet(LabelAlignment alignment)
        {
            // Both properties refresh their elements before the helper compares them, with a
            // timeout of 2. A false result becomes an exception that names the expected alignment.
            var result = WebTestsHelper.IsHorizontallyAligned(HyperLinkButtonOpenURLContainer, HyperLinkButtonOpenURL, alignment, timeout: 2);
            if (!result)
            {
                throw new FrameworkAssertion("Horizontal alignment is not working on SilverHyperLinkButtonOpenURL. Expected alignment '" + alignment.ToString() + "'");
            }
        }

        public void AssertVerticalAlignmet(LabelVerticalAlignment alignment)
        {
            var result = WebTestsHelper.IsVerticallyAligned(HyperLinkButtonOpenURLContainer, HyperLinkButtonOpenURL, alignment, timeout: 2);
            if (!result)
            {
                throw new FrameworkAssertion("Vertical alignment is not working on SilverHyperLinkButtonOpenURL. Expected alignment '" + alignment.ToString() + "'");
            }
        }

        public override IWebElement GetValidationHolder()
        {
            return ControlLayoutElement.FindElement(By.TagName("a"));
        }

        public bool IsSemantic()
        {
            // A null result from FindElementSafe gives false, where the constructor's FindElement
            // would throw instead.
            return GetButton() != null;
        }

        private IWebElement GetButton()
        {
            return ControlLayoutElement.FindElementSafe(By.TagName("a"));
        }
    }
}
