/*
 * Models a folder action bar for Selenium tests by supplying the base action bar with its items.
 * It finds every element of class "dp-folder-action-bar-item" and keeps those carrying the primary
 * or secondary modifier class.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class FolderActionBar: BaseActionBar
    {
        public FolderActionBar(BasePage basePage, IWebElement actionBarElement) : base(basePage, actionBarElement)
        {
        }
        protected override IWebElement[] GetAllActionsByCategory(ActionCategory actionCategory)
        {
            // Every category other than Primary takes the else branch, so any further
            // ActionCategory value would return the secondary items.
            if (actionCategory == ActionCategory.Primary)
                return actionBar.FindElementsSafe(By.ClassName("dp-folder-action-bar-item")).Where(ele => ele.HasClass("dpc-action-bar-item--primary")).ToArray();
            else
                return actionBar.FindElementsSafe(By.ClassName("dp-folder-action-bar-item")).Where(ele => ele.HasClass("dpc-action-bar-item--secondary")).ToArray();

        }
    }
}
