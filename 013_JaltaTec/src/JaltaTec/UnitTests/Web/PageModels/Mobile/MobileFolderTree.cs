using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    /// <summary>
    /// Page model for the folder tree on the mobile left panel: folders and pages are the items
    /// of "#folder", a folder item holding its ".folder-navigate" link.
    /// </summary>
    public class MobileFolderTree : BasePage
    {
        private IWebElement folderTree;
        public MobileFolderTree(RemoteWebDriver driver) : base(driver)
        {
            folderTree = FindElementByCss("#folder", true);
        }

        private IWebElement[] Items => folderTree.FindElementsSafe(By.CssSelector("li")).ToArray();
        private IWebElement[] Folders => Items.Where(i => i.FindElementSafe(By.ClassName("folder-navigate")) != null).ToArray();
        private IWebElement[] Pages => Items.Where(i => i.FindElementSafe(By.ClassName("folder-navigate")) == null).ToArray();

        private IWebElement GetItem(Func<IWebElement[]> items, string name)
        {
            IWebElement item = null;
            // Item text is compared trimmed and exactly, as the folder tree commands do.
            this.DoSafeFromStaling(() => { item = items().FirstOrDefault(i => i.Text.Trim() == name); });
            return item;
        }

        private bool HasItem(Func<IWebElement[]> items, string name, int timeout)
        {
            bool result = false;
            WaitUntil(() => result = GetItem(items, name) != null && GetItem(items, name).Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public bool HasFolder(string name, int timeout = 5) => HasItem(() => Folders, name, timeout);

        public bool HasPage(string name, int timeout = 5) => HasItem(() => Pages, name, timeout);

        /// <summary>
        /// Clicks the folder's navigate link; fails with a null reference when no folder has the
        /// given name (call HasFolder first).
        /// </summary>
        public void OpenFolder(string name)
        {
            GetItem(() => Folders, name).FindElementSafe(By.ClassName("folder-navigate")).Click();
        }

        public void OpenPage(string name)
        {
            GetItem(() => Pages, name).Click();
        }

        /// <summary>
        /// Waits up to five seconds for the tree to show the expected number of folders.
        /// </summary>
        public void AssertFolderCount(int expectedCount, string failMessage)
        {
            int count = 0;
            WaitUntil(() => (count = Folders.Count(f => f.Displayed)) == expectedCount, TimeSpan.FromSeconds(5));
            if (count != expectedCount)
                throw new FrameworkAssertion(failMessage + " Expected " + expectedCount + " folders, but found " + count + ".");
        }
    }
}
