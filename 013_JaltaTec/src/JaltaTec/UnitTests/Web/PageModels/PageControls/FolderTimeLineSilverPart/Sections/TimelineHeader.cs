using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart.Sections
{
    /// <summary>
    /// The header of the folder timeline: its filters, the search bar opened by the search icon,
    /// and the icon that opens the timeline's context menu.
    /// </summary>
    public class TimelineHeader : BaseSubPage
    {
        private readonly FolderTimelineSilverPart folderTimelineSilverPart;
        public TimelineHeader(FolderTimelineSilverPart folderTimelineSilverPart) : base(folderTimelineSilverPart)
        {
            this.folderTimelineSilverPart = folderTimelineSilverPart;
        }

        /// <summary>
        /// Looked up again on every access, as the timeline re-renders its header.
        /// </summary>
        private IWebElement Header => folderTimelineSilverPart.FolderTimelinePart.FindElementSafe(By.ClassName("ah_header"));
        private IWebElement Filters => Header?.FindElementSafe(By.ClassName("ah_filters"));
        private IWebElement SearchIcon => Header?.FindElementSafe(By.ClassName("ah_search_icon"));
        private IWebElement SearchInput => Header?.FindElementSafe(By.CssSelector(".ah_search input"));

        public bool IsLoaded()
        {
            bool result = false;
            WaitUntil(() => result = Header != null && Header.Displayed, TimeSpan.FromSeconds(5));
            return result;
        }

        /// <summary>
        /// Returns false after a short wait when the filters are not shown.
        /// </summary>
        public bool IsFiltersLoaded()
        {
            bool result = false;
            WaitUntil(() => result = Filters != null && Filters.Displayed, TimeSpan.FromSeconds(2));
            return result;
        }

        public void ClickOnSearchIcon()
        {
            SearchIcon.Click();
        }

        public bool IsSearchBarVisible()
        {
            bool result = false;
            WaitUntil(() => result = SearchInput != null && SearchInput.Displayed, TimeSpan.FromSeconds(5));
            return result;
        }

        /// <summary>
        /// Types the text into the search bar, which must be open (ClickOnSearchIcon), and waits
        /// for the timeline to reload.
        /// </summary>
        public void Search(string text)
        {
            SearchInput.Clear();
            SearchInput.SendKeys(text);
            folderTimelineSilverPart.WaitUntilSpinnerGone(10);
        }

        /// <summary>
        /// Moves the focus out of the search bar with the Tab key.
        /// </summary>
        public void SearchTabout()
        {
            SearchInput.SendKeys(Keys.Tab);
        }

        public void ClearSearch()
        {
            SearchInput.Clear();
            SearchInput.SendKeys(Keys.Enter);
            folderTimelineSilverPart.WaitUntilSpinnerGone(10);
        }

        /// <summary>
        /// Opens the timeline's context menu; read it with a ContextMenu page model.
        /// </summary>
        public void OpenContextMenu()
        {
            Header.FindElementSafe(By.ClassName("ah_context_menu")).Click();
        }
    }
}
