/*
 * Page model for a refresh action inside a part layout. It gives the base action control its
 * primary and secondary button selectors and reads the control's label. The refresh element is
 * cached and found again when stale or hidden. Both alignment checks measure that element against
 * the layout element and throw FrameworkAssertion when it does not match the expected alignment.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using Welnotec.Components;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class RefreshPagePart : BasePageActionControl
    {
        /// <summary>
        /// Cache for RefreshControl; it starts null, so the first read does the lookup.
        /// </summary>
        IWebElement refreshControl = null;
        protected override string PrimaryActionTypeCssSelector => ".ActionsPrimary .dp-primary-action-button";
        protected override string SecondaryActionTypeCssSelector => ".ActionsSecondary .dp-secondary-action-button";

        public RefreshPagePart(BasePage page, string componentId) : base(page, componentId)
        {
        }

        public override string Text
        {
            get
            {
                // For a Button type the label comes from the value attribute; otherwise it is the
                // trimmed visible text. ActionControl() is called afresh on each read.
                string text = ButtonType == PageControls.ButtonType.Button ? ActionControl().GetAttribute("value") : ActionControl().Text.Trim();
                return text;
            }
        }
        IWebElement RefreshControl
        {
            get
            {
                // Found again by partial id match on "RefreshPagePart_" when the element was never
                // found, has gone stale, or is no longer displayed.
                if (refreshControl == null || refreshControl.IsStale() || !refreshControl.Displayed)
                    refreshControl = this.SilverPartLayoutElement.FindElement(By.CssSelector("[id*='RefreshPagePart_']"));
                return refreshControl;
            }
        }
        public void AssertHorizontalAlignmet(LabelAlignment alignment)
        {
            // The refresh element is measured against the whole part layout, not against its own
            // parent.
            bool actual_Value = WebTestsHelper.IsHorizontallyAligned(SilverPartLayoutElement, RefreshControl, alignment);
            if (!actual_Value)
                throw new FrameworkAssertion(" RefreshControl is not horizontally alligned in given alingment. Expected horizontal alignment as '" + alignment.ToString() + "'");
        }

        public void AssertVerticalAlignmet(LabelVerticalAlignment alignment)
        {
            bool actual_Value = WebTestsHelper.IsVerticallyAligned(SilverPartLayoutElement, RefreshControl, alignment);
            if (!actual_Value)
                throw new FrameworkAssertion(" RefreshControl is not Verticallly alligned in given alingment. Expected vertical alignment as'" + alignment.ToString() + "'");
        }
    }
}
