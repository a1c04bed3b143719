using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    /// <summary>
    /// Page model for the list of actions inside a mobile panel: each action is an item of the
    /// panel's list, matched by its text.
    /// </summary>
    public class MobileActions : BasePage
    {
        private IWebElement actionsContainer;
        public MobileActions(RemoteWebDriver driver, IWebElement actionsContainer) : base(driver)
        {
            this.actionsContainer = actionsContainer;
        }

        private IWebElement[] AllActions => actionsContainer.FindElementsSafe(By.CssSelector("ul li")).Where(i => i.Displayed).ToArray();

        private IWebElement GetAction(string name)
        {
            IWebElement action = null;
            this.DoSafeFromStaling(() => { action = AllActions.FirstOrDefault(i => i.Text.Trim() == name); });
            return action;
        }

        public int ActionCount => AllActions.Length;

        /// <summary>
        /// Whether the panel shows the expected number of actions within the timeout.
        /// </summary>
        public bool MatchActionCount(int expectedCount, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = ActionCount == expectedCount, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasAction(string name, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = GetAction(name) != null, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Fails with a null reference when no action has the given name (call HasAction first).
        /// </summary>
        public void ClickOnAction(string name)
        {
            GetAction(name).Click();
        }
    }
}
