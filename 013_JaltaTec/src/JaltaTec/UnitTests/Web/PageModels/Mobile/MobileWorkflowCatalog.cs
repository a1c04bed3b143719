/*
 * Page model for the mobile workflow catalog. It finds the catalog container once, then re-reads
 * the folder list items on every lookup, so name matching, the polling in HasCatalogFolder and
 * clicks all act on current elements.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    public class MobileWorkflowCatalog : BasePage
    {
        private IWebElement workFlowCatalog;
        public MobileWorkflowCatalog(RemoteWebDriver driver) : base(driver)
        {
            workFlowCatalog = FindElementByCss("#WorkFlow-Catalog", false);
        }

        public bool IsDisplayed(int timeout = 5)
        {
            bool result = false;
            // The null check covers a catalog that was not found when the model was built.
            WaitUntil(() => result = workFlowCatalog != null && workFlowCatalog.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        private IWebElement[] CatalogFolders => workFlowCatalog.FindElementsSafe(By.CssSelector("#Service-Catalog-Folders li")).ToArray();
        private IWebElement GetCatalogFolder(String name)
        {
            IWebElement catelogFolder = null;
            // Text is compared after each "\r\n " sequence is removed, so "Sales\r\n Forms"
            // matches "SalesForms"; with no match the result stays null.
            this.DoSafeFromStaling(() => { catelogFolder = CatalogFolders.FirstOrDefault(i => i.Text.Replace("\r\n ", "") == name); });
            return catelogFolder;
        }
        public bool HasCatalogFolder(String name, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetCatalogFolder(name) != null && GetCatalogFolder(name).Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void ClickOnCatalogFolder(String name)
        {
            GetCatalogFolder(name).Click();
        }
    }
}
