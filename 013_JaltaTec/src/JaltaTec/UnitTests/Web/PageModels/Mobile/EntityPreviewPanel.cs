using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    /// <summary>
    /// Page model for the mobile panel that previews the entity of a clicked report row: its
    /// title, a description opened by its description button, and the entity's actions.
    /// </summary>
    public class EntityPreviewPanel : BaseSubPage
    {
        public EntityPreviewPanel(BasePage page) : base(page)
        {
        }

        /// <summary>
        /// Looked up again on every access, as the panel is rendered anew for each entity.
        /// </summary>
        private IWebElement Panel => _driver.FindElementSafe(By.Id("entity-preview"));
        private IWebElement DescriptionButton => Panel?.FindElementSafe(By.ClassName("description-button"));
        private IWebElement EntityDescription => Panel?.FindElementSafe(By.ClassName("entity-description"));

        public bool IsDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = Panel != null && Panel.HasClass("ui-panel-open"), TimeSpan.FromSeconds(timeout));
            return result;
        }

        public string Title => Panel?.FindElementSafe(By.ClassName("ui-title"))?.Text;

        public bool HasTitleContainsText(string text, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = Title != null && Title.Contains(text), TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasDescriptionPanel(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = DescriptionButton != null && DescriptionButton.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void ClickOnDescriptionButton()
        {
            DescriptionButton.Click();
        }

        public bool IsEntityDescriptionDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = EntityDescription != null && EntityDescription.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Line breaks of the description are read as spaces.
        /// </summary>
        public bool HasEntityDescriptionContainsText(string text, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = EntityDescription != null
                && EntityDescription.Text.Replace("\r\n", " ").Replace("\n", " ").Contains(text), TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// A new wrapper is built on every access.
        /// </summary>
        public MobileActions Actions => new MobileActions(_driver, Panel);
    }
}
