using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using System.Threading;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web
{
    [TestFixture]
    [FrameworkUnitTestCategory("Smoke Test", "ShowFoldersInSubfolderWebTest")]
    public class ShowFoldersInSubfolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// The setting is global, so the value found before the tests is kept so it can be put back
        /// afterward.
        /// </summary>
        private bool isShowFolderInSubFolderChecked;

        /// <summary>
        /// Start Point of Unit Tests. Add instructions to run before the start of Unit Tests in this class.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            // Base Implementation is mandatory and is responsible for Database Read/Write Portal Settings
            base.Init();

            // Get value for ShowFoldersInSubMenu
            isShowFolderInSubFolderChecked = PortalSettingsService.GetInternalPortalSettings().ShowFoldersInSubMenu;
        }

        /// <summary>
        /// Verify folders in Content Tree if Show Folders In Sub-folder Checked
        /// </summary>
        #region Test
        [Test]
        public void CheckedShowFoldersInSubfolderTest()
        {
            // Each test saves the setting before logging in, so the page loads with the chosen
            // value.
            ShowFoldersInSubfolder(true);
        }

        [Test]
        public void UncheckedShowFoldersInSubFolderTest()
        {
            ShowFoldersInSubfolder(false);
        }
        #endregion

        #region Private

        /// <summary>
        /// Restores the saved value even when a test fails, so other fixtures see the original
        /// portal setting.
        /// </summary>
        [OneTimeTearDown]
        public void TearDown()
        {
            SavePortalSettingsForShowFoldersInSubMenu(isShowFolderInSubFolderChecked);
        }

        /// <summary>
        /// Verify folders in Content Tree if Show Folders In Sub-folder Checked/Unchecked
        /// </summary>
        private void ShowFoldersInSubfolder(bool value)
        {
            SavePortalSettingsForShowFoldersInSubMenu(value);
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                FolderTreeCommandHandler folderTreeCommandHandler = new FolderTreeCommandHandler(driver);
                // Selecting the folder is what fills the breadcrumb and top menu that are searched
                // below.
                folderTreeCommandHandler.Expand("Unit Tests").Click("Unit Tests").Execute();
                // The subfolder list is read only after the loading overlay clears, otherwise it
                // may still be empty.
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                // Every subfolder under the fixed Unit Tests folder id is checked; if there are
                // none the test passes without checking anything.
                var folderElement = driver.FindElements(By.CssSelector("li[data-folder-id='43a5b706-3f49-11e4-bee1-902b3460db21'] ul p"));
                foreach (IWebElement subFolards in folderElement)
                {
                    FindSubFolder(waitableDriver, driver, subFolards.Text);
                }
            }, null, true);
        }

        /// <summary>
        /// Save Portal Settings For Show Folders In SubMenu
        /// </summary>
        /// <param name="isChecked"></param>
        private void SavePortalSettingsForShowFoldersInSubMenu(bool isChecked)
        {
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();
            portalSettings.ShowFoldersInSubMenu = isChecked;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        /// <summary>
        /// Check Whether SubFolder Inside the Top Bar Menu
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="driver"></param>
        /// <param name="folderName"></param>
        private void FindSubFolder(WebDriverWait waitableDriver, RemoteWebDriver driver, string folderName)
        {
            // parent folder breadcrumb is visible.
            IWebElement currentFolderItems = waitableDriver.GetElementByCssSelector("div.CurrentFolderItems", false);
            FrameworkUnitTestAssertion.AssertNotNull(currentFolderItems, $"Unable to find {folderName} in PageHeader in Unit Tests folder.");

            // Temporily set the timeout to 8 seconds for the situation where folder in breadcrumb is not visible.
            var previousTimeOut = waitableDriver.Timeout.TotalSeconds;
            // The short timeout limits how long an absent folder can stall before the fallback
            // paths are tried.
            waitableDriver.Timeout = TimeSpan.FromSeconds(8);
            IWebElement subFolderCrumbs = waitableDriver.UntilWithoutTimeout(d =>
            {
                var jsDriver = d as IJavaScriptExecutor;
                // The folder name is placed inside a jQuery :contains selector, so a name with a
                // double quote breaks the script, and any name holding it as a substring also
                // matches.
                return jsDriver?.ExecuteScript($"return $('div.CurrentFolderItems a:contains(\"{folderName}\"):visible')[0]") as IWebElement;
            });

            // Currently the notification bar isn't closed automatically or doesn't have selectors to be closed by selenium. 
            // This will be break as this notification bar changes.
            if (subFolderCrumbs==null)
            {
                // close notification window
                waitableDriver.UntilWithoutTimeout(d =>
                {
                    var jsDriver = d as IJavaScriptExecutor;
                    if (jsDriver != null)
                    {
                        // Polls until no close button is visible, clicking one per pass, because
                        // one notification may cover the breadcrumb.
                        var totalShownNotification = jsDriver.ExecuteScript("return $('div.NotificationClose:visible').length");

                        // if any notification is visible try closing it.
                        if (Convert.ToInt32(totalShownNotification) != 0)
                        {
                            var notificationCloseElement = waitableDriver.GetElementByCssSelector("div.NotificationClose", false);
                            notificationCloseElement.Click();
                            return null;
                        }
                        else
                        {
                            return "closed";
                        }
                    }
                    return null;
                });

                // Folders that do not fit across the breadcrumb width are moved into the More
                // menu, so that menu is searched last.
                IWebElement folderInMoreMenu = waitableDriver.GetElementByCssSelector("a.NavigationMoreButton", false);
                if (folderInMoreMenu != null)
                {
                    // more button is opened in breadcrumb besides 'MORE' text.
                    // if the category exceed the width then it will move to more menu
                    folderInMoreMenu.Click();
                    subFolderCrumbs = waitableDriver.UntilWithoutTimeout(d =>
                        {
                            var jsDriver = d as IJavaScriptExecutor;
                            return jsDriver?.ExecuteScript($"return $('#NavigationMenuContainer li a:contains(\"{folderName}\"):visible')[0]") as IWebElement;
                        });
                }
            }
            
            //Set original implicit wait time
            waitableDriver.Timeout = TimeSpan.FromSeconds(previousTimeOut);
            // The subfolder must appear in the top bar only when the setting is on.
            if (PortalSettingsService.GetInternalPortalSettings().ShowFoldersInSubMenu)
            {
                FrameworkUnitTestAssertion.AssertNotNull(subFolderCrumbs,
                 $"Unable to find {folderName} folder inside top bar menu.");
            }
            else
            {
                FrameworkUnitTestAssertion.AssertIsNull(subFolderCrumbs, $"{folderName} folder is present on top bar menu.");
            }
        }
        #endregion
    }
}
