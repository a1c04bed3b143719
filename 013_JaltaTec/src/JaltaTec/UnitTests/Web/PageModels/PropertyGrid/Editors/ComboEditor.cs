using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    /// <summary>
    /// Page model for a combo box property editor; all work is delegated to a CommonComboBox scoped
    /// to this field.
    /// </summary>
    public class ComboEditor : BaseEditor
    {
        CommonComboBox comboBox = null;

        public ComboEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
        }

        #region Common

        /// <summary>
        /// Rebuilt whenever the wrapped field element goes stale, so a re-rendered grid does not
        /// leave later calls holding a detached element.
        /// </summary>
        private CommonComboBox ComboBox
        {
            get
            {
                if (comboBox == null || comboBox.IsStale) comboBox = new CommonComboBox(this, FieldContainer);
                return comboBox;
            }
        }

        #endregion

        #region Text Box

        /// <summary>
        /// Get the text in the combo editor input field.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentValue()
        {
            return Text;
        }

        /// <summary>
        /// Get or Set the Text.
        /// </summary>
        public string Text
        {
            get => ComboBox.Value;
            set => ComboBox.Value = value;
        }

        /// <summary>
        /// Append given text to the existing text.
        /// </summary>
        /// <param name="text"></param>
        public void AppendText(string text)
        {
            ComboBox.AppendText(text);
        }

        /// <summary>
        /// Clear the text from the text box.
        /// </summary>
        public void ClearText()
        {
            ComboBox.Clear();
        }

        #endregion

        #region Icon Action
        /// <summary>
        /// Click on cross icon
        /// </summary>
        /// <returns></returns>
        public ComboEditor Clear()
        {
            ComboBox.ClickOnCrossIcon();
            return this;
        }

        /// <summary>
        /// Click on down arrow icon to open the list
        /// </summary>
        public ComboEditor ClickOnDropDownButton()
        {
            ComboBox.ClickOnArrowIcon();
            return this;
        }

        /// <summary>
        /// Waits up to ten seconds for the option to be present and displayed; this needs the list
        /// to be open already.
        /// </summary>
        public bool HasItem(string option)
        {
            return ComboBox.HasItem(option, 10);
        }

        /// <summary>
        /// Fails the test with a clear message before clicking, instead of letting the click hit a
        /// null item.
        /// </summary>
        public void SelectItem(string option)
        {
            FrameworkUnitTestAssertion.Assert(HasItem(option), "The given '" + option + "' list item not found.");
            ComboBox.SelectItem(option);
        }

        /// <summary>
        /// Opens the list only if it is not shown within five seconds, because clicking the arrow
        /// on an open list could close it.
        /// </summary>
        public string[] GetAllItems()
        {
            if (!ComboBox.IsListDisplayed(5)) ComboBox.ClickOnArrowIcon();
            return ComboBox.GetListItemsText();
        }

        /// <summary>
        /// Assert on the visible list items count.
        /// </summary>
        /// <param name="expectedCount"></param>
        /// <param name="failMessage"></param>
        public void AssertListItemsCount(int expectedCount, string failMessage, int timeout = 5)
        {
            int actualCount = 0;
            bool result = false;
            WaitUntil(() => result = (actualCount = ComboBox.ItemCount) == expectedCount, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected list item count as '{expectedCount}' but getting '{actualCount}'.");
        }

        /// <summary>
        /// Assert on entire list items text.
        /// </summary>
        /// <param name="items"></param>
        public void AssertListItems(params string[] items)
        {
            var result = false;
            string[] allItems = null;
            // Checks the items ignoring order. Set difference plus an equal length still passes
            // some duplicate mismatches, for example expected a,b,b and actual a,a,b.
            WaitUntil(() => result = !(allItems = GetAllItems()).Except(items).Any() && items.Length == allItems.Length, TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(result, $", Items in the list does not matched, expected list item '" + String.Join(",", items) + "' but getting '" + String.Join(",", allItems) + "'.");
        }

        /// <summary>
        /// Get if the given list item is matched with the text.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool MatchSelectedItem(string item, int timeout = 5)
        {
            return ComboBox.MatchSelectedItem(item, timeout);
        }

        /// <summary>
        /// Get if the list is open or close.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool IsListOpen(int timeout = 2)
        {
            return ComboBox.IsListDisplayed(timeout);
        }

        /// <summary>
        /// Get if the given list item is having focus.
        /// </summary>
        /// <param name="option"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool ItemHasFocus(string option, int timeout = 5)
        {
            return ComboBox.ItemHasFocus(option, timeout);
        }

        #endregion

        public void AssertSelectedValue(string text, string failMessga)
        {
            var result = false;
            var actualText = default(string);
            // Polls the input text for up to ten seconds, since the value can update after the
            // selection.
            WaitUntil(() => result = (actualText = GetCurrentValue()) == text, TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(result, failMessga + ", expected text as '" + text + "' but getting '" + actualText + "'.");
        }
    }
}
