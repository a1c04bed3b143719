using System;
using System.Linq;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using System.Resources;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    /// <summary>
    /// Page model for a dropdown combo. It caches the text input and arrow button, and finds them
    /// again inside the control layout when they are missing or stale.
    /// </summary>
    public class SilverCombo : BaseDataControl {
        private IWebElement dropdownTextbox;
        private IWebElement arrowButton;
        /// <summary>
        /// demonstrates constructor injection of PageObjectModel
        /// </summary>
        public SilverCombo(BasePage page, string componentId) : base(page, componentId) {

        }
        /// <summary>
        /// Dropdown textbox which helps to Enter/Modify Value
        /// </summary>
        private IWebElement DropdownTextbox => dropdownTextbox != null && !dropdownTextbox.IsStale()
                ? dropdownTextbox
                : dropdownTextbox = ControlLayoutElement.FindElement(By.CssSelector(".dp-combobox input"));
        /// <summary>
        /// arrow button to open dropdown
        /// </summary>
        private IWebElement ArrowButton => arrowButton != null && !arrowButton.IsStale()
                ? arrowButton
                : arrowButton = ControlLayoutElement.FindElement(By.CssSelector(".arrow-down"));
        /// <summary>
        /// textbox value
        /// </summary>
        public string Text {
            // Reads the "value" attribute, so this returns what is typed or selected in the input
            // rather than the element's inner text.
            get { return DropdownTextbox.GetAttribute("value"); }
            // SendKeys adds to whatever the input already holds and does not clear it first.
            set { DropdownTextbox.SendKeys(value); }
        }

        public virtual SilverCombo SetFocus() {
            DropdownTextbox.Focus();
            return this;
        }

        /// <summary>
        /// Take Dropdown, search and make a selection
        /// </summary>
        /// <param name="text">visible text</param>
        public void SelectItem(string text) {
            // Items are looked up inside the popup layer, so the list has to be open before the
            // search.
            OpenLayerIfClosed();
            DoSafeFromStaling(() => {
                var item = GetListItem(text);
                // If no item appears within the 5 second wait, nothing is clicked and no error is
                // raised.
                if (item == null) return;
                item.Click();
            });
        }
        /// <summary>
        /// To search in dropdown and select item 
        /// It has single matching
        /// </summary>
        /// <param name="text">Display Text in the list</param>
        public void SearchText(string text) {
            // Typing filters the list. The first item whose text contains the typed value is
            // clicked.
            DropdownTextbox.SendKeys(text);
            var item = GetListItem(text);
            item.Click();
        }
        /// <summary>
        /// Click Arrow Down button
        /// </summary>
        public void Click() {
            ArrowButton.Click();
        }
        /// <summary>
        ///Clears DropDown Value
        /// </summary>
        public void ClearDropDownValue() {
            ControlLayoutElement.FindElement(By.ClassName("dp-delete-icon")).Click();
        }
        public override bool IsActive() {
            return IsElementActive(DropdownTextbox);
        }

        public bool HasValueWithWait(string expectedValue, TimeSpan? timeout = null) {
            var isMatched = false;
            // The assignment inside the condition keeps the last comparison, so the result is
            // returned however the wait ends.
            WaitUntil(() => isMatched = Text == expectedValue, timeout);
            return isMatched;
        }

        public void AssertContainerStyle(string css, string value, string message) {
            var comboContainer = ControlLayoutElement.FindElement(By.ClassName("silver-combo"));
            AssertCssValue(comboContainer, css, value, message);
        }

        public void AssertListStyle(string css, string value, string message) {
            AssertCssValue(OpenLayerIfClosed(), css, value, message);
        }

        public void AssertItemTextStyle(string css, string value, string message) {
            var item = OpenLayerIfClosed()?.FindElementSafe(By.CssSelector("div.dp-combobox-item span"));
            AssertCssValue(item, css, value, message);
        }

        public void AssertTextBoxStyle(string css, string value, string message) {
            AssertCssValue(DropdownTextbox, css, value, message);
        }
        public string GetTextInputAttribute(string selector) {
            return DropdownTextbox.GetAttribute(selector);
        }
        public void AssertButtonStyle(string css, string value, string message) {
            AssertCssValue(ArrowButton, css, value, message);
        }
        public bool HasFontFamily(string value) {
            return HasFontFamily(DropdownTextbox, value);
        }
        /// <summary>
        /// open dropdown if it is not open
        /// </summary>
        /// <returns>layer if open</returns>
        private IWebElement OpenLayerIfClosed() {
            // When the list is closed, this check waits up to 2 seconds before the arrow is
            // clicked.
            if (!IsListOpen())
                ArrowButton.Click();
            return GetLayer();
        }
        /// <summary>
        /// return list dropdown possible values
        /// </summary>
        /// <returns>Open value of dropdown</returns>
        private IWebElement GetLayer() {
            IWebElement layer = null;
            // The layer is searched across the whole page, not only within the control. The result
            // is null if it does not appear within 2 seconds.
            WaitUntil(() => (layer = _driver.FindElementSafe(By.ClassName("dp-popup-layer__combobox"))) != null, TimeSpan.FromSeconds(2));
            return layer;
        }
        public bool IsListOpen(int timeout = 2) {
            bool result = false;
            WaitUntil(() => result = GetLayer() != null, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Gets a total number items in the list
        /// </summary>
        public int TotalItemsInList =>
             OpenLayerIfClosed().FindElementsSafe(By.ClassName("dp-combobox-item")).ToArray().Count();
        public bool TotalItemsInListWithWait(int expecetdItemCount, TimeSpan? timeOut = null) {
            // The count is read again after the wait, so the result reflects the final state. The
            // default timeout is 3 seconds.
            WaitUntil(() => TotalItemsInList == expecetdItemCount, timeOut ?? TimeSpan.FromSeconds(3));
            return TotalItemsInList == expecetdItemCount;
        }

        /// <summary>
        /// Returns true if item is in the list
        /// </summary>
        public bool IsInList(params string[] items) {
            OpenLayerIfClosed();
            bool isItemExists = false;
            foreach (var item in items) {
                var itemText = GetListItem(item);
                if (itemText == null) return false;
                isItemExists = true;
            }
            return isItemExists;
        }

        /// <summary>
        /// Gets the raw list of items
        /// </summary>
        private List<IWebElement> GetMultiSelectItemList() {
            List<IWebElement> listItems =null;
            DoSafeFromStaling(() => { listItems = GetLayer()?.FindElementsSafe(By.ClassName("dp-combobox-item")).ToList();  });
            return listItems;
        }
        /// <summary>
        /// Gets a reference to a list item
        /// </summary>
        /// <param name="item">Item text</param>
        /// <returns></returns>
        private IWebElement GetListItem(string item) {
            IWebElement listElement = null;

            DoSafeFromStaling(() => {
                WaitUntil(() =>
                {
                    // This is a substring match on the first item in page order, so "App" matches
                    // "Apple" as well as "App".
                    listElement = GetMultiSelectItemList()?.FirstOrDefault(s => s.Text.Contains(item));
                    // A match must also be displayed. An item that is present but hidden keeps the
                    // wait polling.
                    return listElement != null && listElement.Displayed;
                }, TimeSpan.FromSeconds(5));
            });
            return listElement;
        }

        /// <summary>
        /// Tab out the field and fires the ComponentTrigger
        /// </summary>
        public override void Tabout() {
            DropdownTextbox.SendKeys(Keys.Tab);
        }
        public string SelectedItem() {
            var items = OpenLayerIfClosed()?.FindElementSafe(By.ClassName("selected-item"));
            return items.Text;
        }
    }
}
