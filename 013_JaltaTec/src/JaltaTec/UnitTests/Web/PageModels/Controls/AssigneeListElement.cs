/*
 * Drives an assignee list that sits under a holder element. Accounts and groups are added through
 * a combo box and located with XPath built from their visible text. Delete and restore hover an
 * item before clicking its icon, and the checks and assertions read items and deleted markers
 * straight from the DOM. Most lookups search the whole holder, while the account and group text
 * readers search only the list element.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{

    public class AssigneeListElement : BasePage
    {

        /// <summary>
        /// This is a cache for ListElement and is refreshed whenever it is null or stale.
        /// </summary>
        private IWebElement listElement;
        private IWebElement holder;

        #region locators
        public By BtnRestoreLocator => By.ClassName("dp-undo-icon");
        public By BtnDeleteLocator => By.ClassName("dp-delete-icon");
        public By ListItemLocator => By.ClassName("dp-list-item");
        #endregion

        public ComboBoxPageElement Combobox { get; }

        public AssigneeListElement(BasePage page, IWebElement holder) : base(page)
        {
            this.holder = holder;
            // The combo box receives the list element found at construction time. FindElement
            // throws here if the holder has no assignee list yet.
            this.Combobox = new ComboBoxPageElement(this, ListElement);
        }

        public IWebElement ListElement
        {
            get
            {
                if (this.listElement == null || this.listElement.IsStale())
                    this.listElement = this.holder.FindElement(By.ClassName("dp-assignee-list"));

                return this.listElement;
            }
        }

        public string GetAllItemsAsString() => string.Join("|", GetAllItems());

        public List<string> GetAllItems()
        {
            // Items are searched across the whole holder, not just the list element. The result is
            // an empty list when none exist.
            var items = this.holder.FindElements(this.ListItemLocator)
                   .Select(item => item.Text)
                   .ToList();

            return items;
        }

        public void AddAccount(string name)
        {
            // For name "Ann" the selector becomes ".dps-account:contains(Ann)". The name is
            // inserted without quoting, and the plain name is also passed to SelectItem.
            this.Combobox.SelectItem(".dps-account:contains(" + name + ")", name);
        }

        /// <summary>
        /// Adds and then asserts, returning this so calls can be chained.
        /// </summary>
        public AssigneeListElement AssertAddAccount(string name)
        {
            this.AddAccount(name);
            this.AssertHasAccount(name);
            return this;
        }

        public void AddGroup(string name)
        {
            this.Combobox.SelectItem(".dps-group:contains(" + name + ")", name);
        }

        public void DeleteAccount(string name)
        {
            var locator = this.GetAccountLocator(name);
            this.DeleteItem(locator);
        }
        public void DeleteGroup(string name)
        {
            var locator = this.GetGroupLocator(name);
            this.DeleteItem(locator);
        }

        public void RestoreAccount(string name)
        {
            var locator = this.GetAccountLocator(name);
            this.RestoreItem(locator);
        }

        public void RestoreGroup(string name)
        {
            var locator = this.GetGroupLocator(name);
            this.RestoreItem(locator);
        }

        /// <summary>
        /// The locator matches on a text substring, so "Ann" also finds an item reading "Anna".
        /// </summary>
        public bool HasAccount(string name) => this.holder.HasChild(GetAccountLocator(name));
        public string[] AllAccountAssignee()
        {
            // Accounts are read from the secondary text, while groups are read from the primary
            // text.
            return this.ListElement.FindElementsSafe(By.CssSelector(".assignee-item--account .secondary-text")).Select(i => i.Text).ToArray();
        }

        public AssigneeListElement AssertHasAccount(string name)
        {
            FrameworkUnitTestAssertion.Assert(this.HasAccount(name), $"Should has account '{name}'. All Assignees: " + GetAllItemsAsString());
            return this;
        }

        public AssigneeListElement AssertHasNotAccount(string name)
        {
            FrameworkUnitTestAssertion.Assert(!this.HasAccount(name), $"Should not has account '{name}'. All Assignees: " + GetAllItemsAsString());
            return this;
        }

        /// <summary>
        /// Selenium's FindElement throws if the account is missing entirely, so this returns false
        /// only for an item that is present but not marked deleted.
        /// </summary>
        public bool AccountIsDeleted(string name) => ElementIsDeleted(this.GetAccountLocator(name));

        public AssigneeListElement AssertAccountIsDeleted(string name)
        {
            FrameworkUnitTestAssertion.Assert(this.AccountIsDeleted(name), "Account should be deleted");
            return this;
        }

        public bool GroupIsDeleted(string name) => ElementIsDeleted(this.GetGroupLocator(name));

        public bool HasGroup(string name)
        {
            return this.holder.HasChild(GetGroupLocator(name));
        }

        public string[] AllGroupAssignee()
        {
            return this.ListElement.FindElementsSafe(By.CssSelector(".assignee-item--group .primary-text")).Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// Relies on IsElementPresent below, so an empty holder returns true without throwing.
        /// </summary>
        public bool IsEmpty()
        {
            return !this.IsElementPresent(this.ListItemLocator);
        }

        public bool AssigneeComboBoxHasFocus() => this.Combobox.InputHasFocus();

        /// <summary>
        /// Converts Selenium's NoSuchElementException into false, searching under the holder only.
        /// </summary>
        public bool IsElementPresent(By by)
        {
            try
            {
                this.holder.FindElement(by);
                return true;
            }
            catch (NoSuchElementException)
            {
                return false;
            }
        }

        private void RestoreItem(By locator)
        {
            // The item is hovered first, and the icon is then looked up inside that item, so only
            // this item's icon is clicked.
            var elementHolder = this.holder.FindElement(locator);
            elementHolder.Hover();

            var btnRestore = elementHolder.FindElement(this.BtnRestoreLocator);
            btnRestore.Click();
        }
        private void DeleteItem(By locator)
        {
            var elementHolder = this.holder.FindElement(locator);
            elementHolder.Hover();

            var btnDeleteElement = elementHolder.FindElement(this.BtnDeleteLocator);
            btnDeleteElement.Click();
        }

        private bool ElementIsDeleted(By locator)
        {
            // An item counts as deleted when it contains a descendant with class "deleted".
            return this.holder.FindElement(locator).FindElementSafe(By.ClassName("deleted")) != null;
        }

        private By GetGroupLocator(string groupText)
        {
            // The name is put straight into the XPath inside single quotes, so a name containing
            // an apostrophe makes the expression invalid. The leading .// keeps the search within
            // the holder, so another assignee list on the page does not match.
            return By.XPath($".//*[contains(@class,'dp-assignee-list')]//*[contains(@class,'assignee-item--group') and contains(., '{groupText}')]");
        }

        private By GetAccountLocator(string accountText)
        {
            // Built the same way as the group locator, with the same substring matching and
            // quoting limits.
            return By.XPath($".//*[contains(@class,'dp-assignee-list')]//*[contains(@class,'assignee-item--account') and contains(., '{accountText}')]");
        }

    }

}
