/*
 * Page model for a form control that holds both accounts and groups. Every add, delete, restore
 * and lookup is passed on to one AssigneeListElement built on the control's layout element, so
 * this class has no locating logic of its own. Focus checks and tab-out go through that list's
 * combo box. The assert helpers put the full item list into their failure messages.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class AccountAndGroupList : BaseDataControl
    {
        public AssigneeListElement AssigneeList;
        public AccountAndGroupList(BasePage page, string componentId): base(page, componentId)
        {
            AssigneeList = new AssigneeListElement(page, this.ControlLayoutElement);
        }
        
        public void AddAccount(string name)
        {
            AssigneeList.AddAccount(name);
        }

        public void AddGroup(string name)
        {
            AssigneeList.AddGroup(name);
        }

        public void DeleteAccount(string name)
        {
            AssigneeList.DeleteAccount(name);
        }

        public void DeleteGroup(string name)
        {
            AssigneeList.DeleteGroup(name);
        }

        public void RestoreAccount(string name)
        {
            AssigneeList.RestoreAccount(name);
        }

        public void RestoreGroup(string name)
        {
            AssigneeList.RestoreGroup(name);
        }

        public bool HasAccount(string name)
        {
            return AssigneeList.HasAccount(name);
        }

        public bool HasGroup(string name)
        {
            return AssigneeList.HasGroup(name);
        }

        public override bool IsActive()
        {
            // Whether the control is active is judged by the combo box's text box, using the base
            // class's waiting variant rather than a single check.
            return IsElementActiveWithWait(this.AssigneeList.Combobox.TextBox());
        }

        public override void Tabout()
        {
            // Tab-out writes the Selenium Tab key value through the combo box's Text setter
            // instead of calling SendKeys.
            this.AssigneeList.Combobox.Text = Keys.Tab;
        }

        public IEnumerable<string> GetAllItems() => AssigneeList.GetAllItems();

        public void AssertHasAccounts(params string[] accountEmails)
        {
            // Each name is checked in turn. Each failure message carries the current items, read
            // fresh from the page, for example "Account with email 'a@x' should exist. All items:
            // b@x, Team".
            foreach (var name in accountEmails)
            {
                FrameworkUnitTestAssertion.Assert(HasAccount(name),
                    $"Account with email '{name}' should exist. All items: {string.Join(", ", GetAllItems())}");
            }
        }

        public void AssertHasGroups(params string[] groupNames)
        {
            foreach (var name in groupNames)
            {
                FrameworkUnitTestAssertion.Assert(HasGroup(name),
                    $"Group with name '{name}' should exist. All items: {string.Join(", ", GetAllItems())}");
            }
        }
    }

}
