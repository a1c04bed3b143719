/*
 * Drives one combobox widget found inside a given holder element: it types into its input, opens
 * its popup and picks, counts or checks items. The input and arrow are found again from the holder
 * on every access, so each read reflects the current DOM. Items are picked from a popup layer that
 * is looked up across the page by selector rather than inside the holder. Setting `Text` clears
 * the input and types the value, and `SelectItem` does this before clicking the matching popup
 * item.
 */
using System;
using System.Linq;
using Keys = OpenQA.Selenium.Keys;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls {
    public class ComboBoxPageElement : BasePage 
    {
        private const string SELECTOR_DROP_DOWN_MENU = ".dp-popup-layer__combobox:visible";

        private IWebElement holder;

        /// <summary>
        /// Re-queried on every use, so a re-rendered combobox is picked up, and a missing one
        /// throws `NoSuchElementException`.
        /// </summary>
        private IWebElement ComboBox => holder.FindElement(By.ClassName("dp-combobox"));

        public IWebElement TextBox()
        {
            IWebElement input = null;
            // The lookup runs inside `DoSafeFromStaling` so that a stale combobox reference during
            // the search is handled there. `FindElementSafe` is used, so `input` can stay null.
            DoSafeFromStaling(() => { input = ComboBox.FindElementSafe(By.CssSelector("input")); });
            return input;
        }

        private IWebElement ArrowButton
        {
            get {
                try
                {
                    return ComboBox.FindElement(By.ClassName("arrow-down"));
                }
                catch (NoSuchElementException)
                {
                    // Returns null when the combobox has no arrow element.
                    return null;
                }
            }
        }

        public ComboBoxPageElement(BasePage page, IWebElement holder) : base(page)
        {
            this.holder = holder;
        }

        public void ClickOnArrowButton()
        {
            DoSafeFromStaling(() =>
            {
                ArrowButton.Click();
            });
        }
        
        public string Text
        {
            get { return TextBox().GetAttribute("value"); }
            set
            {
                // Each call to `TextBox()` finds the input again, so the clear and the typing each
                // act on the current element.
                TextBox().ClearValue();
                TextBox().SendKeys(value);
            }
        }

        public bool IsItemSelected(string itemName)
        {
            bool isItemSelected = false;
            DoSafeFromStaling(() => {
                WaitUntil(() => {
                    // Compares the input's current `value` with the expected name exactly. The
                    // wait allows up to 10 seconds for the value to settle.
                    isItemSelected = Equals(Text, itemName);
                    return isItemSelected;
                }, TimeSpan.FromSeconds(10));
            });
            return isItemSelected;
        }

        public void SelectItem(string text)
        {
            Text = text;
            // After the text is typed, waits for a popup item matching the text and clicks it. For
            // "Red" the selector is `.dp-popup-layer__combobox:visible
            // .dp-combobox-item:contains(Red)`.
            IWebElement item = WaitableDriver.UntilWithoutTimeout(webDriver => WaitableDriver.GetElementByCssSelector(GetDefaultSelectorForItem(text)));
            item.Click();
        }

        public void SelectItem(string itemCssSelector, string text)
        {
            Text = text;
            // The caller's selector is scoped under the visible popup layer. The typed text is
            // used only to fill the input, not to choose the item.
            var input = WaitableDriver.UntilWithoutTimeout(webDriver => WaitableDriver.GetElementByCssSelector(GetSelectorForItem(itemCssSelector)));
            input.Click();
        }

        private IWebElement GetItem(string text)
        {
            return WaitableDriver.GetElementByCssSelector(GetDefaultSelectorForItem(text));
        }

        public bool HasItem(string text)
        {
            try
            {
                // Only the absence of the item, signalled by `NoSuchElementException`, maps to
                // false.
                GetItem(text);
                return true;
            }
            catch (NoSuchElementException)
            {
                return false;
            }
        }

        private IWebElement GetItemFromList(string text)
        {
            // Unlike `GetItem`, this needs an exact text match and takes the first such item. It
            // returns null when none matches.
            return Getlist().FindElements(By.ClassName("dp-combobox-item")).FirstOrDefault(i => i.Text == text);
        }

        public bool HasItemInist(string text)
        {
            var item = GetItemFromList(text);
            return item != null && item.Displayed;
        }

        public void SelectItemFromOpenedList(string text)
        {
            // Does nothing when no item matches.
            GetItemFromList(text)?.Click();
        }

        public bool InputHasFocus() => IsElementActive(TextBox());

        private IWebElement Getlist()
        {
            return WaitableDriver.GetElementByCssSelector(SELECTOR_DROP_DOWN_MENU);
        }

        public void ClickOnCrossIcon()
        {
            ComboBox.FindElement(By.ClassName("dp-delete-icon")).Click();
        }

        public bool IsListOpen()
        {
            // Counts as open when the visible popup layer selector finds an element.
            return Getlist() != null;
        }

        public int TotalItemsInList()
        {
            // `FindElementsSafe` is used for the items inside the popup, so the count is taken
            // over whatever that call returns.
            return Getlist().FindElementsSafe(By.ClassName("dp-combobox-item")).ToArray().Count();
        }

        private string GetSelectorForItem(string itemCssSelector) => $"{SELECTOR_DROP_DOWN_MENU} {itemCssSelector}";

        private string GetDefaultSelectorForItem(string itemText) => $"{SELECTOR_DROP_DOWN_MENU} .dp-combobox-item:contains({itemText})";
    }
}
