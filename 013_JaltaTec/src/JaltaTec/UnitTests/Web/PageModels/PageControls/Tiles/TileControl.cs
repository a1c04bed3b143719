/*
 * Wraps one tile of a page part and hands out a typed helper for it. SetTileType builds the helper
 * for the requested TileType from the part element and tile index given to the constructor, stores
 * it as the current provider and returns it. The typed properties return that provider cast to
 * their own type, or null when another type is current. Click and TileSize forward to the current
 * provider, so SetTileType has to be called before them.
 */
using System.Drawing;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TileControl : BasePage
    {
        private IWebElement silverPart;

        private int tileIndex = 0;

        /// <summary>
        /// Null until SetTileType runs; each later call replaces it.
        /// </summary>
        private TileProvider CurrentTileProvider = null;

        public TileControl(IWebElement silverPart, RemoteWebDriver driver, int tileIndex = 0) : base(driver)
        {
            this.silverPart = silverPart;
            this.tileIndex = tileIndex;
        }

        public TileProvider SetTileType(TileType tileType)
        {
            // A TileType value with no case here leaves the earlier provider in place, so the
            // method returns whatever was set before, or null on a first call.
            switch (tileType)
            {
                case TileType.NormalTile:
                    // Every provider receives this control as its page, so it works through the
                    // driver passed to the constructor.
                    CurrentTileProvider = new NormalTile(silverPart, this, tileIndex);
                    break;
                case TileType.TileCounter:
                    CurrentTileProvider = new TileCounter(silverPart, this, tileIndex);
                    break;
                case TileType.TileList:
                    CurrentTileProvider = new TileList(silverPart, this, tileIndex);
                    break;
                case TileType.TileDoubleList:
                    CurrentTileProvider = new TileDoubleList(silverPart, this, tileIndex);
                    break;
                case TileType.TileHTMLText:
                    CurrentTileProvider = new TileHTMLText(silverPart, this, tileIndex);
                    break;
                case TileType.TileLabel:
                    CurrentTileProvider = new TileLabel(silverPart, this, tileIndex);
                    break;
            }
            return CurrentTileProvider;
        }

        public NormalTile NormalTile
        {
            get
            {
                // The as cast yields null instead of throwing when a different tile type is
                // current.
                return CurrentTileProvider as NormalTile;
            }
        }

        public TileCounter TileCounter
        {
            get
            {
                return CurrentTileProvider as TileCounter;
            }
        }

        public TileList TileList
        {
            get
            {
                return CurrentTileProvider as TileList;
            }
        }

        public TileDoubleList TileDoubleList
        {
            get
            {
                return CurrentTileProvider as TileDoubleList;
            }
        }

        public TileHTMLText TileHTMLText
        {
            get
            {
                return CurrentTileProvider as TileHTMLText;
            }
        }

        public TileLabel TileLabel
        {
            get
            {
                return CurrentTileProvider as TileLabel;
            }
        }

        public void Click()
        {
            CurrentTileProvider.Click();
        }

        public Size TileSize
        {
            get => CurrentTileProvider.TileSize;
        }
    }
}
