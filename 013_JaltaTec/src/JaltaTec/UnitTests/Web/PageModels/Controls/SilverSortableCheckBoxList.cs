/*
 * Page model for a checkbox list whose items can be reordered, built on SilverCheckBoxList by
 * overriding the list and item selectors and the label lookups. To move an item, it first hovers
 * over the item's sortable area so the arrow control appears, waits for that arrow, then clicks
 * its up or down button. Both move methods return the same instance, so calls can be chained.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverSortableCheckBoxList : SilverCheckBoxList
    {
        /// <summary>
        /// Matches the label text span. FindElement takes the first match, so the font and label
        /// style checks look only at the first item.
        /// </summary>
        string checkBoxTextSelector = ".checkbox span";
        public SilverSortableCheckBoxList(BasePage page, string componentId) : base(page, componentId) {  }
        public SilverSortableCheckBoxList(BasePage page) : base(page) { }
        protected override bool CanOverflow
        {
            get => true;
        }
        /// <summary>
        /// The base class uses these selectors to find the list and its items.
        /// </summary>
        protected override string CheckboxListSelector {
            get
            {
                return ".silver-sortableCheckBoxList";
            }
        }
        protected override string CheckboxListItemSelector
        {
            get
            {
                return ".SortableCheckBoxMain";
            }
        }
        public override bool HasFontFamily(string value)
        {
            IWebElement checkBoxText = CheckBoxList.FindElement(By.CssSelector(checkBoxTextSelector));
            return HasFontFamily(checkBoxText, value);
        }

        public override void AssertCheckboxListItemLabelStyle(string css, string value, string message)
        {
            IWebElement item = CheckBoxList?.FindElement(By.CssSelector(checkBoxTextSelector));
            AssertCssValue(item, css, value, message, includeTolorableMargin: true);
        }
        public override void AssertCheckboxListItemStyle(string css, string value, string message)
        {
            // Styles are read from the first item container.
            IWebElement checkBoxContainer = CheckBoxList.FindElement(By.CssSelector(CheckboxListItemSelector));
            AssertCssValue(checkBoxContainer, css, value, message, includeTolorableMargin: true);
        }

        /// <summary>
        /// This method Moves the item up from current location
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public SilverSortableCheckBoxList MoveUp(string itemName)
        {
            // When no arrow is found, the click is skipped and the list is returned unchanged.
            GetArrow(itemName)?.FindElement(By.ClassName("checkboxlistupbutton")).Click();
            return this;
        }

        /// <summary>
        /// This method Moves the item down from current location
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public SilverSortableCheckBoxList MoveDown(string itemName)
        {
            GetArrow(itemName)?.FindElement(By.ClassName("checkboxlistdownbutton")).Click();
            return this;
        }

        IWebElement GetArrow(string itemName)
        {
            // A null or empty name returns null, which makes MoveUp and MoveDown do nothing.
            if (string.IsNullOrEmpty(itemName)) return null;

            IWebElement arrow = null;
            //spcecify you need locator to find sortable checkBoxItem instead boolean
            IWebElement sortableCheckboxListItemElement = GetItemByName(itemName, true);
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                WaitUntil(() =>
                {
                    // The hover is repeated on each poll so the arrow has a chance to appear. The
                    // arrow is accepted only once it is found, displayed and not stale. The wait
                    // lasts up to 15 seconds and runs inside DoSafeFromStaling.
                    sortableCheckboxListItemElement.FindElementSafe(By.ClassName("SortableCheckBox"))?.Hover();
                    arrow = sortableCheckboxListItemElement.FindElementSafe(By.ClassName("CBL-arrow"));
                    if (arrow != null && arrow.Displayed && !arrow.IsStale())
                        return true;
                    else
                        return false;
                }, timeout: TimeSpan.FromSeconds(15));
            });
            return arrow;
        }
    }
}
