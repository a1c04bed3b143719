/*
 * Page models for a tile whose body is a list. TileList finds the tile's list and content elements
 * and wraps them as List and Content. List reads the li items, compares them in order, and checks
 * bullet text; its first li serves as the element whose style it reports.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using JaltaTec.UnitTests.Web.Extenders;

    public class TileList : TileProvider
    {
        private IWebElement ContentElement => TilePart.FindElementSafe(By.ClassName("tileContent"));
        
        private IWebElement ListElement => TilePart.FindElementSafe(By.ClassName("tileList"));

        private List list = null;

        private Content content = null;

        public TileList(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(silverPart, page, tileIndex)
        {

        }

        public List List
        {
            get
            {
                // The List wrapper is rebuilt when its list element has gone stale, while Content
                // below is built once and then reused.
                if (list == null || list.IsListStale)
                    list = new List(ListElement, this);
                return list;
            }
        }

        public Content Content
        {
            get
            {
                if (content == null)
                    content = new Content(ContentElement, this);
                return content;
            }
        }
    }

    public class List : Style
    {
        private ReadOnlyCollection<IWebElement> TileListItems => tileList.FindElementsSafe(By.TagName("li"));

        private IWebElement tileList = null;

        /// <summary>
        /// The base Style is bound to the first li, so font and color reads through List describe
        /// the first item only.
        /// </summary>
        public List(IWebElement tileList, BasePage page) : base(tileList.FindElementSafe(By.TagName("li")), page)
        {
            this.tileList = tileList;
        }

        public bool IsListStale => tileList.IsStale();

        public bool IsBulletStyleMatched(string bulletStyle)
        {
            // Only the first item is checked, and only for containing bulletStyle in its text.
            // First throws when the list has no li items.
            var firstItem = TileListItems.First();
            return firstItem.Text.Contains(bulletStyle);
        }

        public string[] AllItems => TileListItems.Select(i => i.Text).ToArray();

        public int ItemsCount => AllItems.Count();

        public void AssertItems(string[] items, string failMessage = null)
        {
            string[] actualItems = null;
            var result = false;
            WaitUntil(() =>
            {
                actualItems = AllItems;
                // SequenceEqual requires the same items in the same order and number. actualItems
                // keeps the latest poll so the failure message shows what was last seen.
                return result = actualItems.SequenceEqual(items);
            });
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected: " + string.Join(",", items) + ", but getting: " + string.Join(",", actualItems));
        }
    }
}
