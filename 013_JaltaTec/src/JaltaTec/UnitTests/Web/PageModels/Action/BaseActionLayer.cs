/*
 * Models a popup action menu for browser tests. The root element is found with the Selectors
 * query, a container inside it with MenuContainerSelector, and the displayed items in that
 * container with ActionSelector. Items are then picked by their exact visible text, and subclasses
 * retarget the class by overriding those three members. Most lookups go through GetActionDialog,
 * which first waits for the loading placeholder to clear, and many queries are repeated inside
 * WaitUntil polls so that items rendered late are still seen. Submenus and sub-category menus are
 * searched from the whole page, while favorites come from the same container as the main actions.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Action
{
    public abstract class BaseActionLayer : BaseSubPage
    {
        #region Properties and Variables

        /// <summary>
        /// Root query that Dialog passes to WaitableDriver. Subclasses override it, together with
        /// MenuContainerSelector and ActionSelector, to point the class at a different menu.
        /// </summary>
        protected virtual string Selectors
        {
            get { return ".menu-container:visible"; }
        }

        protected virtual string MenuContainerSelector
        {
            get { return ".menu-holder-base"; }
        }

        protected virtual By ActionSelector
        {
            get { return By.TagName("li"); }
        }
        
        private IWebElement dialog = null;

        /// <summary>
        /// Cached root element, looked up again when it is missing, stale or hidden so that a menu
        /// re-rendered after a reopen is picked up without rebuilding the page model.
        /// </summary>
        protected IWebElement Dialog
        {
            get
            {
                if (this.dialog == null || this.dialog.IsStale() || !this.dialog.Displayed)
                    this.dialog = this.WaitableDriver.GetElementByCssSelector(this.Selectors);

                return this.dialog;
            }
        }

        #endregion

        #region Constructor

        public BaseActionLayer(RemoteWebDriver driver) : base(driver) { }

        #endregion

        #region Action Layer General SafeChecks

        /// <summary>
        /// Polls for up to timeout seconds. result keeps the value from the last poll, so the
        /// method returns false if the root never appeared in time.
        /// </summary>
        public bool IsVisibleWithWait(int timeout = 5)
        {
            bool result = false;
            DoSafeFromStaling(() => WaitUntil(() => result = this.Dialog != null && this.Dialog.Displayed, TimeSpan.FromSeconds(timeout)));
            return result;
        }

        /// <summary>
        /// Returns true only when the lookup through Dialog yields null. The return line runs a
        /// fresh lookup after the wait instead of reusing a value from the polling.
        /// </summary>
        public bool IsActionMenuNotDisplayed(int timeout = 5)
        {
            WaitUntil(() => this.Dialog == null, TimeSpan.FromSeconds(timeout));
            return this.Dialog == null;
        }
        #endregion

        #region Action Layer Style

        /// <summary>
        /// Returns the inner menu container that every action and favorite lookup starts from. It
        /// first waits up to 5 seconds for the root to stop showing the loading placeholder, so the
        /// items found afterwards are the real ones.
        /// </summary>
        private IWebElement GetActionDialog()
        {
            IWebElement actionDialog = null;

            DoSafeFromStaling(()=>
            {
                // When no root is found, Dialog?.Text is null, which differs from the placeholder
                // text. In that case the wait ends at once instead of running the full 5 seconds.
                WaitUntil(() => Dialog?.Text != "loading actions...", TimeSpan.FromSeconds(5));

                actionDialog = FindElementByCss(this.Dialog, MenuContainerSelector);
            });

            return actionDialog;
        }

        /// <summary>
        /// Checks the CSS property on the inner container, not on the root, and only after the
        /// loading wait in GetActionDialog.
        /// </summary>
        public void AssertActionMenuStyle(string css, string cssValue, string message)
        {
            AssertCssValue(this.GetActionDialog(), css, cssValue, message);
        }

        #endregion

        #region Actions
        
        /// <summary>
        /// Only displayed matches are kept, so hidden items are neither counted nor matched by
        /// name. A new lookup runs on every call, so callers see the page as it is now.
        /// </summary>
        private IWebElement[] GetAllActions()
        {
            IWebElement[] actions = null;

            DoSafeFromStaling(() =>
            {
                actions = this.GetActionDialog().FindElementsSafe(this.ActionSelector).Where(i => i.Displayed).ToArray(); 
            });

            return actions;
        }

        public int GetActionCount()
        {
            return this.GetAllActions().Length;
        }

        /// <summary>
        /// Each poll clears and rebuilds the captured list, so on a timeout the failure message
        /// shows the last snapshot taken. The comparison is exact and ordered: expected
        /// {"Open","Delete"} against actual {"Delete","Open"} fails.
        /// </summary>
        public void AssertExpectedActions(string[] expectedActions, string failMessage, int timeOut = 2)
        {
            bool result = false;
            var actualActions = new List<string>();
            this.WaitUntil(() =>
            {
                actualActions.Clear();
                // If no items are displayed the list stays empty, so an empty expectedActions
                // array passes on the first poll.
                if (this.GetAllActions().Length > 0)
                    actualActions = this.GetAllActions().Select(t => t.Text).ToList();

                return result = actualActions.SequenceEqual(expectedActions);
            }, TimeSpan.FromSeconds(timeOut));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, Expected : {String.Join(", ", expectedActions)}, Actual : {String.Join(", ", actualActions)}");
        }

        /// <summary>
        /// Returns the first displayed item whose text equals actionName exactly, including case
        /// and spacing, or null when none matches.
        /// </summary>
        private IWebElement FindAction(string actionName)
        {
            return this.GetAllActions().FirstOrDefault(i => i.Text == actionName);
        }

        public bool HasActionPresent(string actionName, int timeout = 5)
        {
            var isActionPresent = false;
            WaitUntil(() => isActionPresent = this.FindAction(actionName) != null, TimeSpan.FromSeconds(timeout));

            return isActionPresent;
        }

        public bool IsPrimaryAction(string actionName)
        {
            bool result = false;
            WaitUntil(() => result = FindAction(actionName).FindElementSafe(By.ClassName("primary-action")) != null, TimeSpan.FromSeconds(5));
            return result;
        }

        /// <summary>
        /// Asserts the action is present, waiting up to 5 seconds, then looks the item up again
        /// before clicking it.
        /// </summary>
        public void ClickOnAction(string actionName)
        {
            FrameworkUnitTestAssertion.Assert(HasActionPresent(actionName, 5), $"Action: {actionName} is not displayed");

            this.FindAction(actionName).Click();
        }

        /// <summary>
        /// Uses the same presence check as ClickOnAction, but sends the click through
        /// WebElementHelper to the Action-text-center child instead of making a native click.
        /// </summary>
        public void ExecuteJSClickOnAction(string actionName)
        {
            FrameworkUnitTestAssertion.Assert(HasActionPresent(actionName, 5), $"Action: {actionName} is not displayed");
            WebElementHelper.ExecuteClickEvent(this.FindAction(actionName).FindElementSafe(By.ClassName("Action-text-center")), this._driver);
        }

        /// <summary>
        /// Repeats the hover on each poll until a submenu reports as displayed, for up to 15
        /// seconds. It returns this so calls can be chained, for example HoverOnAction followed by
        /// HoverOnSubAction.
        /// </summary>
        public BaseActionLayer HoverOnAction(string actionName)
        {
            this.WaitUntil(() =>
            {
                this.FindAction(actionName).Hover();
                return this.HasSubMenuDialogDisplayed();
            }, TimeSpan.FromSeconds(15));

            return this;
        }

        /// <summary>
        /// Does not wait, so the submenu must already be open, as it is after HoverOnAction.
        /// </summary>
        public BaseActionLayer HoverOnSubAction(string actionName)
        {
            this.FindSubAction(actionName).Hover();
            return this;
        }

        public void AssertActionStyle(string actionName, string css, string cssValue, string message)
        {
            AssertCssValue(this.FindAction(actionName), css, cssValue, message);
        }

        #endregion

        #region Multiple Level Action

        /// <summary>
        /// Searches the whole page, not just inside Dialog, for the active submenu. It returns
        /// whatever the last poll within 5 seconds found, which is null if nothing appeared.
        /// </summary>
        private IWebElement GetSubMenuDialog()
        {
            IWebElement subMenuDialog = null;

            this.WaitUntil(() =>
            {
                subMenuDialog = this._driver.FindElementSafe(By.CssSelector(".submenu-container .ActiveSubmenu"));
                return subMenuDialog != null;
            }, TimeSpan.FromSeconds(5));

            return subMenuDialog;
        }

        /// <summary>
        /// Each side of the &amp;&amp; calls GetSubMenuDialog, so the Displayed check runs against
        /// a second, separate lookup.
        /// </summary>
        public bool HasSubMenuDialogDisplayed()
        {
            var isDisplayed = false;

            DoSafeFromStaling(() => isDisplayed =  this.GetSubMenuDialog() != null && this.GetSubMenuDialog().Displayed);
            return isDisplayed;
        }

        private IWebElement[] GetAllSubActions()
        {
            return this.GetSubMenuDialog().FindElementsSafe(By.TagName("li")).Where(i => i.Displayed).ToArray(); ;
        }

        /// <summary>
        /// Works like AssertExpectedActions but on the submenu: an exact, ordered comparison, the
        /// last snapshot in the failure message, and a 2-second default wait.
        /// </summary>
        public void AssertExpectedSubActions(string[] expectedSubActions, string failMessage, int timeOut = 2)
        {
            bool result = false;
            var actualSubActions = new List<string>();
            this.WaitUntil(() =>
            {
                actualSubActions.Clear();
                if (this.GetAllSubActions().Length > 0)
                    actualSubActions = this.GetAllSubActions().Select(t => t.Text).ToList();

                return result = actualSubActions.SequenceEqual(expectedSubActions);
            }, TimeSpan.FromSeconds(timeOut));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, Expected : {String.Join(", ", expectedSubActions)}, Actual : {String.Join(", ", actualSubActions)}");
        }

        public int GetSubActionCount()
        {
            return this.GetAllSubActions().Length;
        }

        private IWebElement FindSubAction(string actionName)
        {
            return this.GetAllSubActions().FirstOrDefault(i => i.Text == actionName);
        }

        public bool HasSubActionPresent(string actionName)
        {
            return this.FindSubAction(actionName) != null;
        }

        public void ClickOnSubAction(string actionName)
        {
            this.FindSubAction(actionName).Click();
        }

        /// <summary>
        /// Goes through WaitableDriver with a selector limited to visible elements, whereas the
        /// submenu lookup uses the driver directly.
        /// </summary>
        private IWebElement GetSubCategoryMenuDialog()
        {
            IWebElement subCategoryMenuDialog = null;

            this.WaitUntil(() =>
            {
                subCategoryMenuDialog = this.WaitableDriver.GetElementByCssSelector(".ActiveSubCategorymenu:visible");
                return subCategoryMenuDialog != null;
            }, TimeSpan.FromSeconds(5));

            return subCategoryMenuDialog;
        }

        public bool HasSubCategoryMenuDialogDisplayed()
        {
            return this.GetSubCategoryMenuDialog() != null && this.GetSubCategoryMenuDialog().Displayed;
        }

        private IWebElement[] GetAllSubCategoryActions()
        {
            return this.GetSubCategoryMenuDialog().FindElementsSafe(By.TagName("li")).Where(i => i.Displayed).ToArray(); ;
        }

        public int GetSubCategoryActionCount()
        {
            return this.GetAllSubCategoryActions().Length;
        }

        private IWebElement FindSubCategoryAction(string actionName)
        {
            return this.GetAllSubCategoryActions().FirstOrDefault(i => i.Text == actionName);
        }

        public bool HasSubCategoryActionPresent(string actionName)
        {
            return this.FindSubCategoryAction(actionName) != null;
        }

        public void ClickOnSubCategoryAction(string actionName)
        {
            this.FindSubCategoryAction(actionName).Click();
        }

        #endregion

        #region Favorite Actions

        /// <summary>
        /// Favorites are the displayed elements with class favorite-action inside the same
        /// container as the main actions. They are matched by that class, not by ActionSelector.
        /// </summary>
        private IWebElement[] GetAllFavoriteActions()
        {
            return this.GetActionDialog().FindElementsSafe(By.ClassName("favorite-action")).Where(i => i.Displayed).ToArray();
        }

        private IWebElement FindFavoriteAction(string actionName)
        {
            return this.GetAllFavoriteActions().FirstOrDefault(i => i.Text == actionName);
        }

        /// <summary>
        /// Once a favorite is found, hasAction stays true and the wait ends. The 2-second limit is
        /// fixed.
        /// </summary>
        public bool HasFavoriteAction(string actionName)
        {
            var hasAction = false;

            this.WaitUntil(() =>
            {
                if (this.FindFavoriteAction(actionName) != null)
                {
                    hasAction = true;
                }

                return hasAction;
            }, TimeSpan.FromSeconds(2)); 

            return hasAction;
        }

        public void ClickOnFavoriteAction(string actionName)
        {
            this.FindFavoriteAction(actionName).Click();
        }

        /// <summary>
        /// isSubAction chooses whether to search the active submenu or the main list. The method
        /// hovers first and clicks the FavIcon only if it is displayed after that. If the action or
        /// the icon is missing or hidden, the call does nothing and reports nothing.
        /// </summary>
        public void AddAsFavorite(string actionName, bool isSubAction = false)
        {
            var action = isSubAction ? this.FindSubAction(actionName) : this.FindAction(actionName);
            if (action != null)
            {
                action.Hover();
                var favIcon = action.FindElementSafe(By.ClassName("FavIcon"));
                if (favIcon != null && favIcon.Displayed)
                    favIcon.Click();
            }
        }

        /// <summary>
        /// Looks for the edit icon on the li that FindParent returns for the favorite entry, not on
        /// the entry itself. As with AddAsFavorite, a missing or hidden piece makes the call do
        /// nothing.
        /// </summary>
        public void EditFavorite(string actionName)
        {
            var action = this.FindFavoriteAction(actionName);
            if (action != null)
            {
                action.Hover();
                var editIcon = action.FindParent("li")?.FindElementSafe(By.ClassName("EditIcon"));
                if (editIcon != null && editIcon.Displayed)
                    editIcon.Click();
            }
        }

        #endregion
    }
}
