/*
 * Gives a double-list tile two List wrappers over the td cells under its .tileList div. The first
 * cell becomes the left list and the last cell becomes the right list. Each wrapper is cached and
 * rebuilt once its element goes stale.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using Keys = OpenQA.Selenium.Keys;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TileDoubleList : TileProvider
    {
        private IWebElement ListDiv
        {
            get => this.TilePart.FindElementSafe(By.CssSelector(".tileList div"));
        }

        private IWebElement[] Lists
        {
            get => ListDiv.FindElementsSafe(By.CssSelector("td")).ToArray();
        }

        List Left = null;
        List Right = null;

        public TileDoubleList(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(silverPart, page, tileIndex)
        {
        }

        public List LeftList
        {
            get
            {
                if (Left == null || Left.IsListStale) Left = new List(Lists.FirstOrDefault(), this);
                return Left;
            }
        }

        public List RightList
        {
            get
            {
                // With a single td cell, both lists wrap the same element; with none, null is
                // passed to List.
                if (Right == null || Right.IsListStale) Right = new List(Lists.LastOrDefault(), this);
                return Right;
            }
        }
    }
}
