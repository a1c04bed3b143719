/*
 * Page model for a collapsible header panel layout in UI tests. The constructor stores the
 * .dp-header-panel element. The header, title, body and collapse button are looked up again inside
 * it on every access, so they reflect the DOM after clicks. The Assert methods throw an Exception
 * on a mismatch, while IsCollapsed and HeaderTitleHasFontFamily return booleans.
 */
using System;
using System.Drawing;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class SilverHeaderPartContainer : BaseLayout
    {
        private IWebElement headerContainer;

        public SilverHeaderPartContainer(BasePage page, string componentId) : base(page, componentId)
        {
            headerContainer = FindElementByCss(ControlLayoutElement, ".dp-header-panel", true);
        }
        
        private IWebElement GetHeader()
        {
             return headerContainer.FindElementSafe(By.ClassName("dp-header-panel__header"));
        }
        
        /// <summary>
        /// This is a property that searches again on each read, so two reads in one method can
        /// return different elements if the DOM changes between them.
        /// </summary>
        private IWebElement HeaderTitle => GetHeader().FindElementSafe(By.ClassName("dp-header-panel__title"));

        private IWebElement GetBody()
        {
            return FindElementByCss(headerContainer, ".dp-header-panel__body", true);
        }
        
        private IWebElement GetCollapseButton()
        {
            return headerContainer.FindElementSafe(By.ClassName("dp-header-panel__collapse"));
        }

        public void ClickOnCollapseButton()
        {
            GetCollapseButton().Click();
        }        

        public bool IsCollapsed(int timeout = 5)
        {
            var result = false;
            // The panel counts as collapsed only when the body has the hidden class and is also
            // not displayed. Each check calls GetBody again.
            WaitUntil(() => result = GetBody().HasClass("hidden") && !GetBody().Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void AssertControlSize(Size controlSize)
        {
            var body = GetBody();
            // Height and width must both match exactly. The message calls the body size the
            // TabPanel's size.
            if (body.Size.Height != controlSize.Height || body.Size.Width != controlSize.Width)
                throw new Exception($"Control is not loaded in correct size, TabPanel's Size = 'Height - {body.Size.Height} and width - {body.Size.Width}, Control's Size = 'Height - {controlSize.Height} and width {controlSize.Width}");
        }

        public void AssertHeaderTitle(string title, int timeout = 5)
        {
            var result = false;
            WaitUntil(() => result = HeaderTitle.Text.Equals(title), TimeSpan.FromSeconds(timeout));
            // The failure message reads the title again, so it shows the text at the moment of
            // failure.
            if(!result)
                throw new Exception($" Header title is not matching, expected '{title}' but getting '{HeaderTitle.Text}'.");
        }

        /// <summary>
        /// Content styles are checked on the body, header styles on the header bar, and title
        /// styles on the title element.
        /// </summary>
        public void AssertContentStyle(string css, string cssValue, string message)
        {
            AssertCssValue(GetBody(), css, cssValue, message);
        }

        public void AssertHeaderStyle(string css, string cssValue, string message)
        {
            AssertCssValue(GetHeader(), css, cssValue, message);
        }

        public bool HeaderTitleHasFontFamily(string fontFamily)
        {
            return HasFontFamily(HeaderTitle, fontFamily);
        }

        public void AssertHeaderTitleStyle(string css, string cssValue, string message)
        {
            AssertCssValue(HeaderTitle, css, cssValue, message);
        }
    }
}
