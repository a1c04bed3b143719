/*
 * Models the folders bar's action strip for Selenium tests. It gives the base action bar its
 * primary or secondary buttons, each found by a button class nested under its group container.
 */
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class FoldersBar:BaseActionBar
    {
        public FoldersBar(BasePage basePage, IWebElement actionBarElement):base(basePage,actionBarElement)
        {
        }
        protected override IWebElement[] GetAllActionsByCategory(ActionCategory actionCategory)
        {
            // Any category other than Primary is read from the ActionsSecondary group.
            if (actionCategory == ActionCategory.Primary)
                return actionBar.FindElementsSafe(By.CssSelector(".ActionsPrimary .dp-primary-action-button")).ToArray();
            else
                return actionBar.FindElementsSafe(By.CssSelector(".ActionsSecondary .dp-secondary-action-button")).ToArray();

        }
    }
}
