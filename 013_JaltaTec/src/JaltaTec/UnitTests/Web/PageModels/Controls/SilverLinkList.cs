/*
 * Page model for a list control whose items are li elements, each holding a text span and, when
 * links are shown, an anchor. The container and item elements are cached and looked up again when
 * null or stale, and Purge clears both caches so a wait loop re-reads the DOM. The showLinks flag,
 * set fluently through ShowLinks, decides whether SelectItem clicks the anchor or the span. Style
 * assertions check only the first item, while the item class checks require every item to match.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverLinkList : BaseDataControl
    {
        /// <summary>
        /// Defaults to false, so SelectItem clicks the text span unless ShowLinks was called.
        /// </summary>
        private bool showLinks;

        protected SilverLinkList(BasePage page) : base(page)
        {
        }

        public SilverLinkList(BasePage page, string componentId) : base(page, componentId)
        {
        }

        protected override bool CanOverflow => true;

        /// <summary>
        /// Returns this so it can be chained, e.g. list.ShowLinks().SelectItem("A").
        /// </summary>
        public SilverLinkList ShowLinks(bool value = true)
        {
            this.showLinks = value;
            return this;
        }

        public bool RichTextFormatting { get; set; }
        
        private IWebElement container;
        public IWebElement Container
        {
            get
            {
                // Re-finds the container after a re-render makes the cached element stale.
                // Selenium's FindElement throws if no element has the class.
                if (container == null || container.IsStale())
                    container = ControlLayoutElement.FindElement(By.ClassName("SilverLinkList"));
                return container;
            }
        }

        public string[] Items
        {
            // Yields each item's span text in DOM order, so Items[i] and Links[i] refer to the
            // same li.
            get { return ItemElements.Select(t => GetValue(t)).ToArray(); }
        }

        private IWebElement[] itemElements;

        private IWebElement[] ItemElements
        {
            get
            {
                // A single stale item causes the whole array to be queried again, so the cached
                // array never mixes old and new elements. Every li under the layout element is
                // collected, not only those inside Container.
                if (itemElements == null || itemElements.Any(t => t.IsStale()))
                    itemElements = ControlLayoutElement.FindElements(By.TagName("li")).ToArray();
                return itemElements;
            }
        }
        
        private string GetValue(IWebElement container)
        {
            if (container != null)
                return GetTextElement(container).Text;
            return string.Empty;
        }
        
        private static IWebElement GetTextElement(IWebElement container)
        {
            return container.FindElementSafeWithWait(By.TagName("span"), 10);
        }

        public string[] Links
        {
            get { return ItemElements.Select(t => GetLinkValue(t)).ToArray(); }
        }

        private string GetLinkValue(IWebElement container)
        {
            if (container != null)
                return GetLinkElement(container).Text;
            return string.Empty;
        }

        private static IWebElement GetLinkElement(IWebElement container)
        {
            return container.FindElement(By.TagName("a"));
        }

        public void SelectItem(string itemToSelect)
        {
            // Matches on span text. If two items have the same text, the first one in DOM order is
            // selected.
            var element = ItemElements.FirstOrDefault(t => GetValue(t) == itemToSelect);
            if (showLinks)
            {
                GetLinkElement(element)?.Click();
            }
            else
            {
                GetTextElement(element)?.Click();
            }
        }

        public bool HasFatalValidation(string validationMessage)
        {
            return GetAllFatalValidations().Any(t => t == validationMessage);
        }

        public bool HasWarningValidation(string warningMessage)
        {
            return GetAllWarningValidations().Any(t => t == warningMessage);
        }

        public bool HasValidMessage(string validMessage)
        {
            return GetAllValidMessages().Any(t => t == validMessage);
        }

        public void AssertItemLabelStyle(string css, string value, string message)
        {
            // Font-family goes through HasFontFamily rather than an exact CSS value comparison.
            // Every other property is compared against the first item only.
            if(css == "font-family")
                AssertItemLabelFontFamily(GetTextElement(ItemElements[0]), value, message);
	        else
		        base.AssertCssValue( GetTextElement(ItemElements[0]), css, value, message);
        }
        
        public void AssertItemLinkStyle(string css, string value, string message)
        {
	        base.AssertCssValue(GetLinkElement(ItemElements[0]), css, value, message );
        }

        public void AssertItemStyle(string css, string value, string message)
        {
	        base.AssertCssValue(ItemElements[0], css, value, message );
        }
        public void AssertContainerStyle(string css, string value, string message)
        {
	        base.AssertCssValue(Container, css, value, message );
        }

        private void AssertItemLabelFontFamily(IWebElement element, string value, string message)
        {
            FrameworkUnitTestAssertion.Assert(HasFontFamily(element, value), $"Message:{message}, Expected Css Value '{value}'");
        }


        public bool ContainerHasClass(string className)
        {
            return Container.HasClass(className);
        }

        public bool ListItemHasClass(string className)
        {
            return ItemElements.All(t => t.HasClass(className));
        }

        public bool ItemLabelHasClass(string className)
        {
            // All returns true for an empty list, so this and the other class checks pass when
            // there are no items.
            return ItemElements.Select(t => GetTextElement(t)).All(t => t.HasClass(className));    
        }

        
        public bool ItemLinkHasClass(string className)
        {
            return ItemElements.Select(t => GetLinkElement(t)).All(t => t.HasClass(className));    
        }

        public override void SendKey(string keys)
        {
            Container.SendKeys(keys);
        }

        public bool HasItemsWithWait(string[] items)
        {
            // Purge always returns false, so a mismatch never ends the wait. It only clears the
            // caches so the next poll reads fresh elements. Example: if ["A","B"] is expected and
            // the DOM shows ["A"], the caches are cleared and re-queried until the lists match or
            // the wait ends.
            WaitUntil(() => Items.SequenceEqual(items) || Purge());
            // The comparison is order-sensitive, so ["B","A"] does not match ["A","B"].
            return Items.SequenceEqual(items);
        }

        public override bool IsActive()
        {
            return IsElementActive(Container);
        }

        /// <summary>
        /// Returns false so it can sit on the right of an || without changing the wait condition's
        /// result.
        /// </summary>
        private bool Purge()
        {
            itemElements = null;
            container = null;
            return false;
        }
    }
}
