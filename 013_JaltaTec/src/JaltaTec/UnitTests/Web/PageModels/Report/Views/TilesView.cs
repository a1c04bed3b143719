/*
 * Page model for a report's tile view: it collects the report-tile elements inside the visible
 * TileContent container and asserts, by zero-based index, that a tile is present and what its
 * count text and title are. Each check polls with WaitUntil and then asserts through
 * FrameworkUnitTestAssertion.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class TilesView : BaseReportView
    {
        private const string TILES_SELECTOR = "tileView";

        public TilesView(Common.ReportViewer reportViewer)
            : base(reportViewer, TILES_SELECTOR)
        {
        }

        public override bool IsViewLoaded()
        {
            bool result = false;
            // result holds the last poll's outcome, which becomes the return value.
            WaitUntil(() => result = (ReportView.Displayed && ReportView.HasClass(TILES_SELECTOR)), TimeSpan.FromSeconds(15));
            return result;
        }

        private IWebElement TilesContent => GetElementByCss(".TileContent:visible");

        /// <summary>
        /// Re-queried on each access, so indexes follow the tiles currently on the page.
        /// </summary>
        private IWebElement[] GetAllTiles => TilesContent.FindElementsSafe(By.ClassName("report-tile")).ToArray();

        public int TotalTilesCount => GetAllTiles.Count();
        public void AssertHasTile(int index, int timeout = 10)
        {
            // tile and result are set on every poll; a tile counts as found only once it exists
            // and is displayed.
            IWebElement tile = null;
            bool result = false;
            // The timeout parameter is passed on to the wait.
            WaitUntil(() => result = (tile = GetTileByIndex(index)) != null && tile.Displayed, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, string.Format("Fail: Unable to find tile by index '{0}'.", index));
        }

        private IWebElement GetTileByIndex(int index)
        {
            // ElementAtOrDefault returns null for an index below zero or past the end, which
            // AssertHasTile treats as not found.
            return GetAllTiles.ElementAtOrDefault(index);
        }
        public void ClickOnTileByIndex(int index = 0)
        {
            // Asserting first makes a missing tile fail with the index message; the tile is then
            // looked up again for the click.
            AssertHasTile(index);
            GetTileByIndex(index).Click();
        }

        public void AssertTileCountByIndex(int index, string expectedCount, string failMessage)
        {
            bool result = false;
            var actualCount = "";
            // Uses WaitUntil's default timeout and compares the TileCount text exactly as a
            // string, e.g. "12".
            WaitUntil(() => result = (actualCount = GetTileByIndex(index).FindElementSafe(By.ClassName("TileCount")).Text) == expectedCount);
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected count as '" + expectedCount + "' but getting count as '" + actualCount + "'");
        }

        //this will find tile Title and remove numers from it with regex
        public void AsssertTileTitleByIndex(int index, string title, string failMessage)
        {
            bool result = false;
            string actualTitle = "";
            // Example: tile text "Open\r\n12" becomes "Open"; digits anywhere in the title are
            // dropped too, so expected titles must be written without digits.
            WaitUntil(() => result = (actualTitle = Regex.Replace(GetTileByIndex(index).Text, @"\d", "").Replace("\r\n", "")) == title);
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected title as '" + title + "' but getting as '" + actualTitle + "'");
        }
    }
}
