/*
 * Page model for a group list field in a property grid, used by UI tests. It adds groups through
 * the "ADD NEW" button and removes one group through its remove icon. It clears all groups through
 * the "CLEAR ALL" button. It asserts the list by polling the rendered item texts. Each helper
 * searches `FieldContainer` again on every call, so no element reference is kept between calls.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class GroupPickerEditor : BaseEditor
    {
        public GroupPickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {}

        /// <summary>
        /// Picks the first config button whose text contains "ADD NEW". If no button matches, this
        /// is null and the click throws.
        /// </summary>
        IWebElement AddNew => FieldContainer.FindElements(By.ClassName("dpc-editor-config-button")).FirstOrDefault(a => a.Text.Contains("ADD NEW"));
        
        public void ClickOnAddNewButton()
        {
            AddNew.Click();
        }

        IWebElement[] GetAllGroups()
        {
            return FieldContainer.FindElementsSafe(By.ClassName("dpc-list-item")).ToArray();
        }
        
        IWebElement GetGroup(string groupName)
        {
            // The group text must match `groupName` exactly, and the first match wins; if nothing
            // matches, this returns null.
            return GetAllGroups().FirstOrDefault(i => i.Text == groupName); ;
        }

        public void AssertGroups(string[] groups, string failMessage, int timeout = 10)
        {
            bool isEqual = false;
            // `SequenceEqual` checks order as well as content, so { "A", "B" } does not match a
            // list rendered as B, A. The flag keeps the outcome of the last poll, so a timeout
            // leaves it false.
            DoSafeFromStaling(() => WaitUntil(() => isEqual = GetAllGroups().Select(i => i.Text).SequenceEqual(groups), TimeSpan.FromSeconds(timeout)));
            // The actual list is read again after the wait, so the message shows the state at the
            // time of failure.
            FrameworkUnitTestAssertion.Assert(isEqual, "Fail: " + failMessage + " expected added group as '" + string.Join(",", groups) + "' but getting '" +
                string.Join(",", GetAllGroups().Select(i => i.Text)) + "'.");
        }

        public void RemoveGroup(string groupName)
        {
            GetGroup(groupName).FindElementSafe(By.ClassName("dpc-list-item__remove")).Click();
        }

        public void ClearAll()
        {
            DoSafeFromStaling(() => FieldContainer.FindElements(By.ClassName("dpc-editor-config-button")).FirstOrDefault(a => a.Text.Contains("CLEAR ALL")).Click());
        }
    }
}
