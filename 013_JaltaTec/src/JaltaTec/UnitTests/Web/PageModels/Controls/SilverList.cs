/*
 * Drives a list control in Selenium web UI tests. It locates the SilverLinkList element inside the
 * control's layout element and that element's item container, then finds, clicks, multi-selects,
 * counts and asserts on the li items within. Most lookups go through SilverListElement, which
 * re-finds both elements when the cached container is null or stale. GetSelectedItemInList retries
 * via WaitUntil and re-initializes after a stale reference. Selection state is read from elements
 * with class SilverLinkListSelected. The date methods parse item text with the culture named by
 * the Culture field.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using System.Collections.ObjectModel;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverList : BaseDataControl
    {
        /// <summary>
        /// Cached at construction and refreshed only by ReIntializeSilverList. Tabout, Text and
        /// IsActive use it directly without a staleness check.
        /// </summary>
        IWebElement silverList;
        IWebElement silverListContainer;

        /// <summary>
        /// Culture name passed to new CultureInfo by the date methods, so it must be set to a valid
        /// name before IsDateTimeInList or SelectDateTimeInList run.
        /// </summary>
        public string Culture;

        public SilverList(BasePage page, string componentId) : base(page, componentId)
        {
            silverList = ControlLayoutElement.FindElement(By.ClassName("SilverLinkList"));
            silverListContainer = silverList.FindElementSafe(By.ClassName("simple-list-item-container"));
        }
        protected override bool CanOverflow => true;
        /// <summary>
        /// Returns the same cached container as SilverListContainer. Both re-find the list first
        /// when the container is null or stale.
        /// </summary>
        public IWebElement SilverListElement
        {
            get
            {
                if (silverListContainer == null || silverListContainer.IsStale())
                {
                    ReIntializeSilverList();
                }

                return silverListContainer;
            }

        }

        public IWebElement SilverListContainer
        {
            get
            {
                if (silverListContainer == null || silverListContainer.IsStale())
                {
                    ReIntializeSilverList();
                }

                return silverListContainer;
            }

        }

        /// <summary>
        /// Finds the outer list before the container because the container is searched within it.
        /// </summary>
        private void ReIntializeSilverList()
        {
            silverList = ControlLayoutElement.FindElement(By.ClassName("SilverLinkList"));
            silverListContainer = silverList.FindElementSafe(By.ClassName("simple-list-item-container"));

        }
        public override void Tabout()
        {
            silverList.SendKeys(Keys.Tab);
        }

        public override bool IsActive() => IsElementActiveWithWait(silverList);

        public string Text
        {
            set
            {
                silverList.SendKeys(value);
            }

        }



        /// <summary>
        /// Matches the first li whose Text equals item exactly. itemElement keeps the result of the
        /// last attempt, which is null if no text matched.
        /// </summary>
        private IWebElement GetSelectedItemInList(string item)
        {
            IWebElement itemElement = null;

            WaitUntil(() =>
            {
                try
                {
                    ReadOnlyCollection<IWebElement> listItemElements = SilverListElement.FindElements(By.TagName("li"));
                    itemElement = listItemElements.FirstOrDefault(x => x.Text == item);
                    return itemElement != null && !itemElement.IsStale();
                }
                catch (StaleElementReferenceException)
                {
                    // Refreshes the cached elements so the next poll searches a fresh container
                    // instead of failing on the same stale one.
                    ReIntializeSilverList();
                    return false;
                }

            });

            return itemElement;
        }

        public void SelectItem(string item)
        {

            this.WaitableDriver.DoSafeFromStaling(() =>
            {
                IWebElement selectedItem = GetSelectedItemInList(item);
                selectedItem.Click();
            });
        }

        /// <summary>
        /// Plain-clicks the first item, then shift-clicks the last item so the list can select the
        /// range between them.
        /// </summary>
        public void MultiSelectItemUsingShiftKey(string firstItem, string lastItem)
        {
            WaitableDriver.DoSafeFromStaling(() =>
            {
                Actions actions = new Actions(_driver);

                SelectItem(firstItem);

                IWebElement lastItemElement = GetSelectedItemInList(lastItem);
                actions.KeyDown(Keys.LeftShift).Click(lastItemElement).KeyUp(Keys.LeftShift).Build().Perform();
            });

        }

        /// <summary>
        /// Each item is clicked through SelectItem, and Control is sent after each click. A single
        /// KeyUp after the loop releases Control.
        /// </summary>
        public void MultiSelectItemUsingControlKey(params string[] itemToSelect)
        {
            WaitableDriver.DoSafeFromStaling(() =>
            {
                Actions actions = new Actions(_driver);

                for (int i = 0; i < itemToSelect.Length; i++)
                {
                    SelectItem(itemToSelect[i]);
                    actions.KeyDown(Keys.Control).Build().Perform();
                }

                actions.KeyUp(Keys.Control).Build().Perform();
            });
        }

        /// <summary>
        /// Stops at the first item not found and returns false. True only when every item matches,
        /// and an empty argument list returns false.
        /// </summary>
        public bool IsInList(params string[] items)
        {
            bool isInList = false;
            foreach(var item in items)
            {
                IWebElement itemFound = GetSelectedItemInList(item);
                isInList = (itemFound != null) ? true : false;

                if (!isInList)
                    return isInList;
            }
            return isInList;
        }

        /// <summary>
        /// Items whose text does not parse under Culture are skipped. DateTime.Compare compares
        /// ticks, so an item that differs from expectedDate by one second does not match.
        /// </summary>
        public bool IsDateTimeInList(DateTime expectedDate)
        {
            int result;
            var itemsInList = GetListItems();
            foreach (var item in itemsInList)
            {
                bool isDateTime = DateTime.TryParse(item, new CultureInfo(Culture), DateTimeStyles.None, out DateTime dateTimeInList);
                if (isDateTime)
                {
                    result = DateTime.Compare(dateTimeInList, expectedDate);
                    if (result == 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clicks only the first item whose parsed value equals dateTime. If none matches, nothing
        /// is clicked.
        /// </summary>
        public void SelectDateTimeInList(DateTime dateTime)
        {
            foreach (IWebElement listItem in ItemsInList)
            {
                bool isDateTime = DateTime.TryParse(listItem.Text, new CultureInfo(Culture), DateTimeStyles.None, out DateTime dateTimeInList);
                if (isDateTime)
                {
                    int result = DateTime.Compare(dateTimeInList, dateTime);
                    if (result == 0)
                    {
                        listItem.Click();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Re-queries the selected elements on each pass. Returns false at the first item not among
        /// them, and also for an empty argument list.
        /// </summary>
        public bool IsItemSelected(params string[] items)
        {
            bool isItemSelected = false;
            
            foreach (var item in items)
            {
                var selectedItems = SilverListElement.FindElements(By.ClassName("SilverLinkListSelected"));
                IWebElement itemFound = selectedItems.FirstOrDefault(x => x.Text == item);

                isItemSelected = (itemFound != null) ? true : false;

                if (!isItemSelected)
                    return isItemSelected;
            }
            return isItemSelected;
        }

        /// <summary>
        /// Searches SilverListContainer inside DoSafeFromStaling so a stale reference during the
        /// lookup is handled there.
        /// </summary>
        private IWebElement[] GetAllSelectedItem()
        {
            IWebElement[] selectedItems = null;

            DoSafeFromStaling(() => {
                selectedItems = SilverListContainer.FindElementsSafe(By.ClassName("SilverLinkListSelected")).ToArray();
            });

            return selectedItems;

        }

        public string[] GetSelectedItem()
        {
            IWebElement[] selectedItems = GetAllSelectedItem();

            List<string> actualSelectedItems = new List<string>();

            foreach (IWebElement selectedItem in selectedItems)
            {
                actualSelectedItems.Add(selectedItem.Text);
            }

            return actualSelectedItems.ToArray<string>();
        }

        /// <summary>
        /// Polls IsItemSelected for up to 10 seconds and returns the result of the last poll.
        /// </summary>
        public bool IsItemSelectedWithWait(params string[] items)
        {
            bool result = false;
            WaitUntil(() => {
                result = IsItemSelected(items);
                return result;
            } ,TimeSpan.FromSeconds(10));
            return result;
        }

        /// <summary>
        /// The count is queried again after waiting, so the check reflects the list's state when
        /// the wait ends. The message uses a third query.
        /// </summary>
        public void AssertSelectedItemCount(int expectedValue, string errorMessage, TimeSpan? wait = default)
        {
            WaitUntil(() => GetAllSelectedItem().Count() == expectedValue, wait);
            if (GetAllSelectedItem().Count() != expectedValue)
                throw new FrameworkAssertion($"Error: {errorMessage} Expected: {expectedValue} and Actual:{GetAllSelectedItem().Count()}");
        }

        /// <summary>
        /// Checks only the first li in the container.
        /// </summary>
        public void AssertCssSilverListItem(string css,string value,string message)
        {
            IWebElement listItem = SilverListElement.FindElement(By.TagName("li"));
            AssertCssValue(listItem,css,value,message);
        }

        public bool AssertListItemHasFontFamily(string value)
        {
            IWebElement listItem = SilverListElement.FindElement(By.TagName("li"));
            return HasFontFamily(listItem, value);
        }

        /// <summary>
        /// Moves the pointer onto the body and repeats for up to 5 seconds until no element with
        /// class ui-tooltip is found.
        /// </summary>
        public void CloseValidationToolTip()
        {
            WaitUntil(() => {
                Actions actions = new Actions(_driver);
                actions.MoveToElement(_driver.FindElement(By.TagName("body"))).Build().Perform();
                return _driver.FindElementSafe(By.ClassName("ui-tooltip")) == null;
            }, TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Re-queries the container on every access, so each use reflects the current items.
        /// </summary>
        private List<IWebElement> ItemsInList => SilverListElement.FindElements(By.TagName("li")).ToList();

        public bool IsVerticalScrollbarDisplayed()
        {
            // Estimates full content height as item count times the first item's height and needs
            // at least one item. For example, 10 items of height 20 give 200, and a scrollbar is
            // reported when the layout is shorter than 200 and the bsub element's overflow is
            // auto.
            double notVisibleHeight = ItemsInList.Count * ItemsInList.First().Size.Height;
            if (ControlLayoutElement.Size.Height < notVisibleHeight && silverList.FindElementSafe(By.ClassName("SilverLinkList-bsub")).GetCssValue("overflow") == "auto")
                return true;
            else
                return false;
        }
        public int GetListItemCount()
        {
            return ItemsInList.Count;
        }

        public string[] GetListItems()
        {
            List<string> items = new List<string>();
            foreach (var item in ItemsInList)
            {
                // Keeps one entry per li in page order, so the array aligns with GetListItemCount.
                items.Add(item?.Text);
            }
            return items.ToArray();
        }

        /// <summary>
        /// SequenceEqual is order-sensitive, so the same items in a different order fail. The
        /// assertion uses the last list fetched within the 5-second wait.
        /// </summary>
        public void AssertItemsInList(string[] expectedItems)
        {
            string[] listItems = { };
            WaitUntil(() =>
            {
                listItems = GetListItems();
                return listItems.SequenceEqual(expectedItems);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(listItems.SequenceEqual(expectedItems),
                $"Fail: List box items not matched, Expected : {string.Join(", ", expectedItems)}, Actual : {string.Join(", ", listItems)}");
        }

        /// <summary>
        /// Polls the count for up to 5 seconds, then asserts on the last value read.
        /// </summary>
        public void AssertItemsCountInList(int expectedCount)
        {
            int count = 0;
            WaitUntil(() =>
            {
                count = GetListItemCount();
                return count.Equals(expectedCount);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(count.Equals(expectedCount), 
                $"Fail: List box items not matched, Expected : {expectedCount}, Actual : {count}");
        }
    }
}
