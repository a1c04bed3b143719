using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page model for the multi-select dropdown; element references are cached and looked up again
    /// from ControlLayoutElement whenever they go stale, so callers can keep one instance across
    /// re-renders.
    /// </summary>
    public class SilverMultiSelectDropdown : BaseDataControl
    {
        /// <summary>
        /// DropdownTextbox element of multi-select
        /// </summary>
        private IWebElement dropdownTextbox;

        
        /// <summary>
        /// ArrowButton element of multi-select
        /// </summary>
        private IWebElement arrowButton;

        /// <summary>
        /// SelectedListContainer element of multi-select
        /// </summary>
        private IWebElement selectedItemsContainer;

        /// <summary>
        /// Class name of cross icon element of multi-select
        /// </summary>
        private readonly string CROSS_ICON_CLASS = "dropDownMultiSelectItemCrossIcon";

        /// <summary>
        /// Class name of selected items element of multi-select
        /// </summary>
        private readonly string SELECTED_ITEM_CLASS = "dropDownMultiSelectItem";


        public SilverMultiSelectDropdown(BasePage page, string componentId) : base(page, componentId)
        {
        }

        protected override bool CanOverflow => true;

        private IWebElement DropdownTextbox
        {
            get
            {
                // Re-query when the cached element is missing or stale, because a re-render
                // replaces the DOM node and any call on the old reference would throw.
                if (dropdownTextbox == null || dropdownTextbox.IsStale())
                {
                    dropdownTextbox = ControlLayoutElement.FindElement(By.CssSelector("input[type=text]"));
                }
                return dropdownTextbox;
            }
        }

        private IWebElement ArrowButton
        {
            get
            {
                if (arrowButton == null || arrowButton.IsStale())
                {
                    arrowButton = ControlLayoutElement.FindElement(By.CssSelector("span.arrow-down"));
                }
                return arrowButton;
            }
        }

        private IWebElement SelectedItemsContainer
        {
            get
            {
                if (selectedItemsContainer == null || selectedItemsContainer.IsStale())
                {
                    // The container can be replaced while it is being looked up, so the lookup is
                    // retried for up to 10 seconds instead of failing on the first stale
                    // reference.
                    WebTestsHelper.DoSafeFromStaling(new WebDriverWait(_driver, TimeSpan.FromSeconds(10)), () =>
                    {
                        selectedItemsContainer = ControlLayoutElement.FindElement(By.ClassName("multiSelectDropDownSelectedListContainer"));
                    });
                }
                return selectedItemsContainer;
            }
        }

        /// <summary>
        /// Clicks on the multi-select.
        /// </summary>
        public void Click()
        {
            this.ArrowButton.Click();
        }

        /// <summary>
        /// Gets or sets text of the multi select.
        /// </summary>
        public string Text
        {
            get { return DropdownTextbox.GetAttribute("value"); }
            set { DropdownTextbox.SendKeys(value); }
        }

        /// <summary>
        /// checks if multi-select is selected
        /// </summary>
        public override bool IsActive()
        {
            return IsElementActiveWithWait(DropdownTextbox);
        }

        /// <summary>
        /// Gets list element which contains the passed item
        /// </summary>
        /// <param name="item">List item</param>
        private IWebElement SearchItemInList(string item)
        {
            // open the list if dropdown list is closed.
            if(GetPopuplayer() == null)
                WebElementHelper.ExecuteClickEvent(ArrowButton, _driver);
            // Waits up to 5 seconds for a matching displayed item; if none appears, the result can
            // be null.
            return GetListItem(item);
        }

        /// <summary>
        /// Gets multi-select list item
        /// </summary>
        private List<IWebElement> GetMultiSelectItemList()
            => GetPopuplayer()?.FindElementsSafe(By.ClassName("dp-combobox-item")).ToList();

        /// <summary>
        /// Gets multi-select list item
        /// </summary>
        private IWebElement GetListItem(string item)
        {
            IWebElement listElement = null;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Matching is by substring, so "Item 1" also matches "Item 10"; the first
                    // match in list order wins.
                    var found = GetMultiSelectItemList()?.FirstOrDefault(s => s.Text.Contains(item));
                    // An item that exists but is not yet displayed counts as not found, so the
                    // wait keeps polling.
                    listElement = found != null && found.Displayed ? found : null;
                    return listElement != null;
                }, TimeSpan.FromSeconds(5));
            });

            return listElement;
        }

        /// <summary>
        /// checks if passed items are in multi-select list
        /// </summary>
        /// <param name="items">item names</param>
        public bool IsInList(params string[] items)
        {
            // An empty items array returns false, because the flag only becomes true after at
            // least one item is found.
            bool isDisplayed = false;
            foreach (string item in items)
            {
                // Each missing item costs the full 5 second wait inside GetListItem before the
                // method returns false.
                isDisplayed = GetListItem(item) != null;
                if (!isDisplayed)
                {
                    return false;
                }
            }
            return isDisplayed;
        }

        /// <summary>
        /// Opens dropdown list if it is closed and clicks list item
        /// </summary>
        /// <param name="items">item names</param>
        public void SelectItems(params string[] items)
        {
            foreach (string item in items)
            {
                // The list is reopened for every item, because clicking an entry may close the
                // popup or re-render it.
                DoSafeFromStaling(() =>
                {
                    SearchItemInList(item)
                      .Click();
                });
            }
        }

        /// <summary>
        /// clicks on passed item of already opened dropdown list
        /// </summary>
        public void SelectItemFromTheOpenList(string item)
            => GetListItem(item)
                .Click();

        /// <summary>
        /// types text in multi-select and clicks on searched text from list.
        /// </summary>
        public void SearchText(string itemName)
        {
            DoSafeFromStaling(() =>
            {
                // The textbox is cleared first so the search text replaces any earlier filter
                // instead of being appended to it.
                DropdownTextbox.Clear();
                DropdownTextbox.SendKeys(itemName);
                var textValue = GetListItem(itemName);
                FrameworkUnitTestAssertion.AssertNotNull(textValue, $" '{itemName}' value does not displayed in popup layer when typing value in dropdown textbox");
                textValue.Click();
            });
        }

        /// <summary>
        /// gets element of multi-select dropdown list.
        /// </summary>
        /// <returns>multi-select dropdown list popup layer element</returns>
        private IWebElement GetPopuplayer()
        {
            // This is also used as a probe for whether the list is open, so a closed list costs up
            // to 2 seconds and returns null rather than throwing.
            IWebElement popuplayer = null;
            
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    popuplayer = _driver.FindElementSafe(By.ClassName("dp-popup-layer"));
                    // The popup is looked up on the whole page, not inside this control, so
                    // another open dropdown's popup would also match.
                    return popuplayer != null && popuplayer.Displayed;
                }, TimeSpan.FromSeconds(2));
            });
                      
            return popuplayer;
        }

        /// <summary>
        /// checks whether dropdown list is open or not.
        /// </summary>
        /// <param name="timeout"> number of seconds for wait.</param>
        /// <returns>True, if is visible</returns>
        public bool IsListOpen(int timeout = 10)
        {
            bool result = false;
            WaitUntil(() =>
            {
                // Each poll can itself wait up to 2 seconds, so the overall time can run past the
                // timeout by about that much.
                result = GetPopuplayer() != null;
                return result;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Gets the total number of items displayed in list. 
        /// </summary>
        public int TotalItemsInList
        {
            // GetMultiSelectItemList returns null when the popup is closed, so this throws if the
            // list is not open.
            get { return GetMultiSelectItemList().ToArray().Count(); }
        }

        /// <summary>
        /// Gets the total number of items displayed in multi-select dropdown list with wait till expected item count displayed in dropdown list
        /// </summary>
        public bool TotalItemsInListWithWait(int expecetdItemCount, int timeOut = 10)
        {
            bool result = false;
            // The assignment inside the lambda keeps the last comparison, so a timeout still
            // returns false instead of throwing.
            WaitUntil(() => result = TotalItemsInList == expecetdItemCount, TimeSpan.FromSeconds(timeOut));
            return result;
        }

        /// <summary>
        /// gets all selected items in multi-select
        /// </summary>
        /// <returns>List of selected items</returns>
        private IWebElement[] GetAllSelectedItem()
        {
            IWebElement[] allselectedItems = null;
            DoSafeFromStaling(() =>
            {
                // FindElementsSafe is used so that an empty container gives an empty array rather
                // than an exception.
                allselectedItems = SelectedItemsContainer.FindElementsSafe(By.ClassName(SELECTED_ITEM_CLASS)).ToArray();
            });
            return allselectedItems;
        }

        /// <summary>
        /// gets selected list item element in multi-select control
        /// </summary>
        /// <param name="selectedItem">selected value name</param>
        /// <returns>the first selected item element</returns>
        private IWebElement GetSelectedItem(string selectedItem)
            => this.GetAllSelectedItem().FirstOrDefault(x => x.FindElement(By.ClassName("dropDownMultiSelectItemSpan")).Text == selectedItem);

        /// <summary>
        /// hovers on selected list item
        /// </summary>
        /// <param name="selectedItem">selected value name</param>
        public void HoverOnSelectedItem(string selectedItem)
        {
            GetSelectedItem(selectedItem).Hover();
        }

        /// <summary>
        /// gets cross icon element of multi-select selected item
        /// </summary>
        /// <param name="selectedItem">selected value name</param>
        private IWebElement RemoveIcon(string selectedItem)
        {
            // The cross icon may only be rendered or shown while the item is hovered, so
            // RemoveIcon is called right after HoverOnSelectedItem.
            return GetSelectedItem(selectedItem).FindElementSafe(By.ClassName(CROSS_ICON_CLASS));
        }

        /// <summary>
        /// gets top scroll position of multi-select items container
        /// </summary>
        public int GetTopScrollPosition()
        {
            IWebElement element = ControlLayoutElement.FindElement(By.ClassName("multiSelectDropDownSelectedListContainer"));
            return element.ScrollPosition(Scrollposition.Top);            
        }

        /// <summary>
        /// Remove the items from the selected items list present in SilverMultiSelectDropdown
        /// </summary>
        /// <param name="items">Name of items that need to be removed</param>
        public void RemoveItems(params string[] items)
        {
            // A null or empty argument does nothing.
            if (items == null || items.Length == 0) return;
            
            foreach(var item in items)
            {
                IWebElement removeIcon = null;
                DoSafeFromStaling(() =>
                {
                    WaitUntil(() =>
                    {
                        // Hovering is repeated on every poll because the icon can disappear again
                        // if the item is re-rendered between polls.
                        HoverOnSelectedItem(item);
                        removeIcon = RemoveIcon(item);
                        return removeIcon != null && removeIcon.Displayed;
                    },
                    TimeSpan.FromSeconds(5));
                });
                
                // If the icon never becomes displayed within 5 seconds, removeIcon can still be
                // null or hidden here.
                removeIcon.Click();
            }
        }

        /// <summary>
        /// Checks if passed items are present in items container
        /// </summary>
        /// <param name="items">Name of items</param>
        /// <returns>True, if all the items are displayed</returns>
        public bool IsItemsSelected(params string[] items)
        {
            bool isItemSelected=false;
            // A null or empty argument counts as not selected.
            if (items == null || items.Length == 0) return isItemSelected;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // The loop stops at the first missing item, so the result is true only when
                    // every requested item is present and displayed.
                    foreach(var item in items)
                    {
                        IWebElement selectedItem = SelectedItemsContainer.FindElements(By.ClassName("dropDownMultiSelectItem"))
                                                                                   .Where(x => x.FindElement(By.ClassName("dropDownMultiSelectItemSpan")).Text == item)
                                                                                   .FirstOrDefault();
                        isItemSelected = selectedItem != null && selectedItem.Displayed;
                        if (!isItemSelected)
                            break;
                    }
                    return isItemSelected;
                },
                TimeSpan.FromSeconds(5));
            });
            return isItemSelected;
        }

        /// <summary>
        /// Gets the number of elements which are displayed in the selected item container
        /// </summary>
        public int GetSelectedItemCount() => GetAllSelectedItem().Count();

        /// <summary>
        /// Checks if the expected number of elements are displayed or not
        /// </summary>
        /// <param name="expectedValue"></param>
        public void AssertSelectedItemCount(int expectedValue, string errorMessage, TimeSpan? wait = null)
        {
            // Poll until the count matches, then check once more, so a timeout turns into an
            // assertion with the expected and actual counts.
            WaitUntil(() => GetSelectedItemCount() == expectedValue, wait);
            // The actual count in the message is read again and may differ from the value that
            // failed this check.
            if (GetSelectedItemCount() != expectedValue)
                throw new FrameworkAssertion(string.Format("Error: {0} Expected: {1} and Actual:{2}", errorMessage, expectedValue, GetSelectedItemCount()));
        }

        /// <summary>
        /// checks if passed css style is present on multi-select control
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="value">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertMultiSelectDropdownControlCss(string css, string value, string message)
        {
            IWebElement element = ControlLayoutElement.FindElement(By.ClassName("multiSelectDropDown"));
            AssertCssValue(element, css, value, message);
        }
        
        /// <summary>
        /// checks if the passed css styles are there on control in visual and customized validations 
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="value">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertValidationsStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message);
        }

       
        
        /// <summary>
        /// checks if passed css style is present on multi select control list
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="value">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertMultiSelectDropdownList(string css, string value, string message)
        {
            AssertCssValue(GetPopuplayer(), css, value, message);
        }

        /// <summary>
        /// checks if passed css style is present on multi select control list item element
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="value">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertMultiSelectDropdownListItem(string css, string value, string message)
        {
            var element = SelectedItemsContainer.FindElement(By.ClassName("dropDownMultiSelectItem"));
            AssertCssValue(element, css, value, message);
        }

        /// <summary>
        /// checks if passed css style is present on multi select control list textbox element 
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="value">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertMultiSelectDropdownTextbox(string css, string value, string message)
        {
            AssertCssValue(DropdownTextbox, css, value, message);
        }

        /// <summary>
        /// gets attribute of multi-select control textbox element
        /// </summary>
        /// <param name="selector">attribute name</param>
        /// <returns>attribute value</returns>
        public string GetTextInputAttribute(string selector)
        {
            return DropdownTextbox.GetAttribute(selector);
        }
        
        /// <summary>
        /// checks if passed css style is present multi select control arrow button
        /// </summary>
        /// <param name="css">css attribute</param>
        /// <param name="value">attribute value</param>
        /// <param name="message">error message</param>
        public void AssertMultiSelectDropdownButton(string css, string value, string message)
        {
            AssertCssValue(ArrowButton, css, value, message);
        }
        
        /// <summary>
        /// checks if passed font is the font of multi select control text
        /// </summary>
        /// <param name="value">font family name</param>
        /// <returns>true if font is same</returns>
        public bool HasFontFamily(string value)
        {
            return HasFontFamily(DropdownTextbox,  value);
        }

        /// <summary>
        /// Clicks cross icon to clear all values in debounced text box 
        /// </summary>
        public void ClearDropDownValue()
        {
            ControlLayoutElement.FindElement(By.ClassName("dp-delete-icon")).Click();
        }

        /// <summary>
        /// Checks if multi-select popup list is visible or not
        /// </summary>
        private bool IsLayerVisible() => GetPopuplayer() != null;

        /// <summary>
        /// Gets all entries of SelectedItemsContainer
        /// </summary>
        private List<IWebElement> ItemsInContainer
        {
            get { return SelectedItemsContainer.FindElements(By.ClassName("dropDownMultiSelectItem")).ToList(); }
        }

        /// <summary>
        /// Checks whether vertical scrollbar is displayed or not
        /// </summary>
        public bool IsVerticalScrollbarDisplayed()
        {
            // Estimate the full content height as the item count times the first item's height,
            // for example 6 items of 20px give 120px. This throws if there are no items.
            var entryListHeight = ItemsInContainer.Count * ItemsInContainer.First().Size.Height;
            // A scrollbar is reported only when the content is taller than the container and the
            // container's overflow is "auto".
            if (SelectedItemsContainer.Size.Height < entryListHeight && SelectedItemsContainer.GetCssValue("overflow") == "auto")
                return true;
            return false;
        }
    }
}
