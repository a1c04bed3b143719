using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    /// <summary>
    /// Page control for the service (workflow) catalog part: its items (".catalog-item", named by
    /// ".catalog-item__name"), each with a description and an action button, and the description
    /// tooltip that hovering an item of the left panel's workflow catalog shows.
    /// </summary>
    public class ServiceCatalogPart : BaseSilverPart
    {
        private readonly SuggestionTooltip suggestionTooltip;

        public ServiceCatalogPart(BasePage page, string componentId) : base(page, componentId)
        {
            suggestionTooltip = new SuggestionTooltip(page);
        }

        private IWebElement GetCatalogItem(string name)
        {
            IWebElement item = null;
            DoSafeFromStaling(() => item = SilverPartLayoutElement.FindElementsSafe(By.ClassName("catalog-item"))
                .FirstOrDefault(i => i.FindElementSafe(By.ClassName("catalog-item__name"))?.Text.Trim() == name));
            return item;
        }

        public bool HasCatalogItem(string name, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = GetCatalogItem(name) != null, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Runs the item as a click on its name does.
        /// </summary>
        public void ClickOnCatalogItem(string name)
        {
            GetCatalogItem(name).FindElementSafe(By.ClassName("catalog-item__name")).Click();
        }

        /// <summary>
        /// Opens the item's actions; read them with a ContextMenu page model.
        /// </summary>
        public void ClickOnActionButton(string name)
        {
            GetCatalogItem(name).FindElementSafe(By.ClassName("catalog-item__actions")).Click();
        }

        public bool HasItemDescription(string name, string expectedDescription, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = GetCatalogItem(name)?.FindElementSafe(By.ClassName("catalog-item__description"))?.Text == expectedDescription,
                TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasToolTipDisplayed(int timeout = 10)
        {
            bool isDisplayed = false;
            WaitUntil(() => isDisplayed = suggestionTooltip.GetUIToolTip() != null && suggestionTooltip.GetUIToolTip().Displayed, TimeSpan.FromSeconds(timeout));
            return isDisplayed;
        }

        public string GetToolTipText => suggestionTooltip.GetUIToolTip()?.Text;
    }
}
