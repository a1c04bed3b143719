/*
 * Silver part wrapping a single dp-button inside the .open-child-tab-button container. It clicks
 * the button to open a child tab, exposes the button's trimmed text, and asserts its CSS and its
 * alignment relative to the part's layout element. Each use of ChildTabButton searches the
 * container again, so no element is held between calls.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using Welnotec.Components;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class OpenChildTabButtonPart : BaseSilverPart
    {
        #region Constructor
        protected override string MainContainerSelector => ".open-child-tab-button";
        public OpenChildTabButtonPart(BasePage page, string componentId) : base(page, componentId) { }
        #endregion
        #region Elements
        /// <summary>
        /// Queried anew on every access, so the click after the wait acts on the element present at
        /// that moment.
        /// </summary>
        IWebElement ChildTabButton => MainContainer.FindElementSafe(By.ClassName("dp-button"));

        #endregion
        #region UI Actions
        public void OpenChildTab()
        {
            // Waits for visibility before clicking, because Selenium rejects clicks on elements
            // that are not displayed.
            WaitUntil(() => ChildTabButton.Displayed);
            ChildTabButton.Click();
        }
        #endregion

        #region Asserts
        /// <summary>
        /// CSS assertions target the inner button rather than the container, overriding the base
        /// behaviour.
        /// </summary>
        public override void AssertCssStyle(string css, string cssValue, string message) =>
             AssertCssValue(ChildTabButton, css, cssValue, message);
        public string Text => ChildTabButton.Text.Trim();
        public void AssertHorizontalAlignmet(LabelAlignment alignment)
        {
            // Alignment is judged against SilverPartLayoutElement, the whole part, and not against
            // MainContainer. A mismatch throws FrameworkAssertion naming the expected alignment.
            bool isAligned = WebTestsHelper.IsHorizontallyAligned(SilverPartLayoutElement, ChildTabButton, alignment);
            if(!isAligned)
                throw new FrameworkAssertion($" Child Tab Button is not horizontally aligned as per the set value. Expected horizontal alignment as '{alignment.ToString()}'");
        }
        public void AssertVerticalAlignmet(LabelVerticalAlignment alignment)
        {
            bool isAligned = WebTestsHelper.IsVerticallyAligned(SilverPartLayoutElement, ChildTabButton, alignment);
            if (!isAligned)
            throw new FrameworkAssertion($" Child Tab Button is not Verticallly aligned as per the set value. Expected vertical alignment as'{alignment.ToString()}'");
        }
        #endregion
    }
}
