/*
 * Page model for a canvas layout used in UI tests. The constructor finds the .dp-canvas element
 * inside the layout once, and both queries run against that stored element.
 */
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverCanvas : BaseLayout
    {
        private IWebElement canvasContainer;

        public SilverCanvas(BasePage page, string componentId) : base(page, componentId)
        {
            canvasContainer = FindElementByCss(ControlLayoutElement, ".dp-canvas", true);
        }

        public bool IsControlPresentOnCanvas(string componentId, int timeout = 5)
        {
            var result = false;
            // The lambda stores each check in result, so the method returns whatever the last
            // evaluation inside WaitUntil produced.
            WaitUntil(() => result = canvasContainer.HasChild(By.CssSelector($"[data-component-id='{componentId}']")), TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasScrollBar()
        {
            // This reads only the CSS overflow value, so it reports whether scrolling is enabled
            // by style, not whether the content actually overflows.
            var overflow = canvasContainer.GetCssValue("overflow");
            return overflow == "auto" || overflow == "scroll";
        }
    }
}
