using System;
using System.Collections.Generic;
using System.Linq;
using OpenQA.Selenium;

using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls
{
    /// <summary>
    /// Controls for Primary/Secondary Actions
    /// </summary>
    public class BaseActionBar : BaseSubPage
    {
        protected IWebElement actionBar;

        public BaseActionBar(BasePage page, IWebElement actionBarElement) : base(page)
        {
            actionBar = actionBarElement;
        }

        public bool IsActionBarLoadedWithWait(int timeout = 5)
        {
            // The field is set only in the constructor, so this wait cannot change the outcome; it
            // returns at once or after the full timeout.
            WaitUntil(() => actionBar != null, TimeSpan.FromSeconds(timeout));
            return actionBar != null;
        }

        /// <summary>
        /// Verifies if Actions are completely loaded or not
        /// </summary>
        /// <param name="wait">NUllable TimeSpan</param>
        /// <returns>Boolean True/False</returns>
        public bool IsActionsLoadedWithWait( TimeSpan? wait = null)
        {
            bool isLoaded = false;
            WaitUntil(() =>
            {
                // The inner action bar element is searched for again on every poll, because it may
                // be replaced while the bar renders.
                var container = actionBar.FindElementSafe(By.ClassName("dpc-action-bar"));
                isLoaded = container != null && !container.IsStale() && container.Displayed;
                return isLoaded;
            }, wait);
            return isLoaded;
        }

        private IWebElement GeActionsContainerByCategory(ActionCategory actionCategory)
        {
            // Any category other than Primary is treated as Secondary.
            if (actionCategory == ActionCategory.Primary)
                return actionBar.FindElementSafe(By.ClassName("dpc-action-bar__primary"));
            else
                return actionBar.FindElementSafe(By.ClassName("dpc-action-bar__secondary"));
        }

        protected virtual IWebElement[] GetAllActionsByCategory(ActionCategory actionCategory)
        {
            // Returns null when the category container is missing; GetActionCountByCategory and
            // AssertActionsByCategory treat that null as no actions.
            return GeActionsContainerByCategory(actionCategory)?.FindElementsSafe(By.ClassName("dpc-action-bar-item")).ToArray();
        }

        /// <summary>
        /// Return the Actions count of selected category
        /// </summary>
        /// <param name="actionCategory">ActionCategory (Primary, Secondary)</param>
        /// <returns>Interger/count</returns>
        public int GetActionCountByCategory(ActionCategory actionCategory)
        {
            return GetAllActionsByCategory(actionCategory)?.Count() ?? 0;
        }

        /// <summary>
        /// Asserts actions by its category on their availability on ActionBar
        /// </summary>
        /// <param name="actionCategory">ActionCategory (Primary, Secondary)</param>
        /// <param name="expectedActions">string[] to check all selected expected actions</param>
        /// <param name="failMessage">failMessage for FrameworkAssertion</param>
        /// <param name="timeOut">TimeSpan timeOut for retry loop</param>
        public void AssertActionsByCategory(ActionCategory actionCategory, string[] expectedActions, string failMessage, int timeOut = 2)
        {
            List<string> primaryActionsName = new List<string>();
            // Action names are read again on each poll of the wait below, so actions that load
            // later are picked up.
            WaitUntil(() =>
            {
                var actions = GetAllActionsByCategory(actionCategory);
                primaryActionsName = actions != null && actions.Any()
                    ? actions.Select(t => t.Text.Trim()).ToList()
                    : new List<string>();

                // The comparison is ordered and case sensitive: the expected names must match the
                // displayed order exactly, after trimming.
                return primaryActionsName.SequenceEqual(expectedActions);

            }, TimeSpan.FromSeconds(timeOut));

            if (!primaryActionsName.SequenceEqual(expectedActions))
            {
                throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", expectedActions) + ", Actual : " + string.Join(", ", primaryActionsName));
            }
        }

        private IWebElement GetActionByCategory(ActionCategory actionCategory, string actionName)
        {
            IWebElement action = null;
            DoSafeFromStaling(() =>
            {
                var actions = GetAllActionsByCategory(actionCategory);
                if (actions != null && actions.Count() != 0)
                {
                    // Matching here ignores case and does not trim, unlike the ordered comparison
                    // in AssertActionsByCategory; the first match wins when names repeat.
                    action = actions.FirstOrDefault(i => i.Text.Equals(actionName, StringComparison.OrdinalIgnoreCase));
                }
            });
            return action;
        }

        /// <summary>
        /// Verifies if action is loaded or not for selected category
        /// </summary>
        /// <param name="category"> Primary or secondary</param>
        /// <param name="actionName">Name of Action to verify</param>
        /// <returns>Boolean True/False</returns>
        public bool HasActionByCategory(ActionCategory category, string actionName)
        {
            return GetActionByCategory(category, actionName) != null;
        }

        /// <summary>
        /// Verifies if action is loaded or not for selected category with wait
        /// </summary>
        /// <param name="category">Primary or Secondary</param>
        /// <param name="actionName">Name of Action to verify</param>
        /// <param name="timeout">interger value for timeout</param>
        public void EnsureActionByCategoryDisplayed(ActionCategory category, string actionName, int timeout = 10)
        {
            IWebElement action;
            bool result = false;
            // The wait runs inside the stale-safe wrapper, so a stale element during polling does
            // not abort the check; result keeps the last polled state.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    action = GetActionByCategory(category, actionName);
                    return result = action != null && action.Displayed;
                }, TimeSpan.FromSeconds(timeout));
            });

            FrameworkUnitTestAssertion.Assert(result, $"Fail: '{actionName}' action of '{category}' category is not displayed.");
        }

        /// <summary>
        /// Clicks on Action button by its category
        /// </summary>
        /// <param name="category">Primary or Secondary</param>
        /// <param name="actionName">Name of Action to interact</param>
        public void ClickOnActionByCategory(ActionCategory category, string actionName)
        {
            EnsureActionByCategoryDisplayed(category, actionName);
            // The action is looked up again after the wait, so a re-rendered button is found fresh
            // before clicking.
            GetActionByCategory(category, actionName).Click();
        }

        /// <summary>
        /// Hover Action button by its category
        /// </summary>
        /// <param name="category">Primary or Secondary</param>
        /// <param name="actionName">Name of Action to interact</param>
        public void HoverOnActionByCategory(ActionCategory category, string actionName)
        {
            EnsureActionByCategoryDisplayed(category, actionName);
            GetActionByCategory(category, actionName).Hover();
        }

        /// <summary>
        /// Clicks on action button, then reads the context menu and clicks on child item
        /// </summary>
        /// <param name="category">Primary or Secondary</param>
        /// <param name="groupName">Group/Title name of context Menu</param>
        /// <param name="actionName">Name of Action to action menu item</param>
        public void ClickOnAction(ActionCategory category, string groupName, string actionName)
        {
            // The group button opens the context menu, which must be present before the child item
            // is looked up.
            ClickOnActionByCategory(category, groupName);

            ContextMenu menu = new ContextMenu(_driver);
            menu.ClickOnAction(actionName);
        }
        
        /// <summary>
        /// Asserts action button style (color/background) for actions by its category
        /// </summary>
        /// <param name="category">Primary or Secondary</param>
        /// <param name="actionName">Name of Action to interact</param>
        /// <param name="css">name of css property</param>
        /// <param name="cssValue">expected css property value</param>
        /// <param name="message">fail custom message</param>
        public void AssertActionButtonStyleByCategory(ActionCategory category, string actionName, string css, string cssValue, string message)
        {
            // A missing action passes null into the CSS assertion.
            AssertCssValue(GetActionByCategory(category, actionName), css, cssValue, message);
        }
    }
}
