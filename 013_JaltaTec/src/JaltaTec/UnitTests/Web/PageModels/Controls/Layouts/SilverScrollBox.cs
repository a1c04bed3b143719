/*
 * Page-object for a scroll box layout: it finds the scroll box container once, then reports
 * whether a component sits inside it and whether its CSS allows scrolling.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverScrollBox : BaseLayout
    {
        private readonly IWebElement scrollboxContainer;

        public SilverScrollBox(BasePage page, string componentId) : base(page, componentId)
        {
            scrollboxContainer = FindElementByCss(ControlLayoutElement, ".dp-scrollbox", true);
        }

        #region Helpers
        public bool IsControlPresentOnScrollBox(string componentId)
        {
            return scrollboxContainer.HasChild(By.CssSelector($"[data-component-id='{componentId}']"));
        }

        public bool HasScrollBar()
        {
            // Checks only the computed overflow style, so true means scrolling is allowed, not
            // that the content actually overflows.
            var hasScrollBar = scrollboxContainer.GetCssValue("overflow");
            return hasScrollBar == "auto" || hasScrollBar == "scroll";
        }
        #endregion
    }
}
