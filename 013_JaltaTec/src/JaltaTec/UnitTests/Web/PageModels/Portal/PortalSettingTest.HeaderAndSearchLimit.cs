/*
 * Three Selenium browser tests change shared portal settings on the server and check that the open
 * portal pages show the effect in their header, search suggestions and error dialogs. Each test
 * reads the settings object from ModuleSettingsAccessor and records the values it will touch. It
 * runs its browser steps inside WebTestRunner.RunTest, changes fields on that same object and
 * calls SaveSettings. It then reloads the page and rebuilds its page models before asserting, so
 * checks run against a page loaded after the save. A finally block writes the recorded values back
 * and saves again, including when an assertion throws, so later tests start from the same
 * settings.
 */
using NUnit.Framework;
using OpenQA.Selenium.Support.PageObjects;
using System;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    [TestFixture]
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the header in both Studio Portal and User Portal across three setting states:
        /// defaults, then logo and folder name shown with About, Account and Settings hidden, then
        /// a custom logo with folder name and Logout hidden and About shown.
        /// </summary>
        [Test]
        public void PortalHeaderSettings()
        {
            // The test changes fields on this returned object and then calls SaveSettings with no
            // argument. Every later change and the restore depend on keeping this one instance.
            PortalSettings portalSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // All seven header values are snapshotted before any browser step, because the test
            // changes each of them at some point and the local restore function reads these
            // captured locals.
            byte[] orignalPortalLogo = portalSetting.Logo;
            bool originalShowLogo = portalSetting.ShowLogoInHeader;
            bool originalShowCurrentFolderName = portalSetting.ShowCurrentFolderNameInHeader;
            bool originalShowAbout = portalSetting.ShowAboutInHeader;
            bool originalShowAccount = portalSetting.ShowAccountInHeader;
            bool originalShowLogout = portalSetting.ShowLogoutInHeader;
            bool originalShowSettings = portalSetting.ShowSettingsInHeader;

            // This local function is called only from the finally block below. It restores all
            // seven fields together, so it does not matter how far the test got before it failed.
            void setSettingsToOriginalValue()
            {
                portalSetting.Logo = orignalPortalLogo;
                portalSetting.ShowLogoInHeader = originalShowLogo;
                portalSetting.ShowCurrentFolderNameInHeader = originalShowCurrentFolderName;
                portalSetting.ShowAboutInHeader = originalShowAbout;
                portalSetting.ShowAccountInHeader = originalShowAccount;
                portalSetting.ShowLogoutInHeader = originalShowLogout;
                portalSetting.ShowSettingsInHeader = originalShowSettings;
                // Without this save the restored values would exist only on the in-memory object,
                // and the server would keep the last values the test saved.
                ModuleSettingsAccessor<PortalSettings>.SaveSettings();
            }

            // The lambda receives the browser driver. Every page model below is built from it.
            WebTestRunner.RunTest((driver) =>
            {
                // The try covers every browser step, so a failed assertion still reaches the
                // restore in finally.
                try
                {
                    //Open the MyDesigns folder    
                    HomePage home = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    // The header is read only after the portal spinner is gone, so the assertions
                    // below do not inspect a half-rendered page.
                    home.WaitForPortalSpinner();

                    // Phase one checks the defaults in Studio Portal. Here the logo is matched
                    // against a relative SVG path using the one-argument HasLogoImage. Later
                    // checks use a full URL or a data URI and pass false as a second argument.
                    var expectedStudioLogo = "/Content/Images/logo/decisions-logo-studio.svg";
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogoImage(expectedStudioLogo),
                    $"Fail: Correct logo image is not displayed on Studio Portal when its 'Show Logo' setting is set to Default(i.e. false).");
                    FrameworkUnitTestAssertion.Assert(!home.TopBar.Header.IsCurrentFolderNameDisplayed,
                    $"Fail: Current folder name is displayed on Studio Portal when its 'Show Current Folder Name' setting is set to Default(i.e. false).");
                    // The account icon toggles the menu. This click opens it, and the menu model
                    // is created only after the click so it binds to the rendered menu.
                    home.TopBar.Header.ClickOnAccountIcon();

                    // A new PortalActionsMenu is created after each click that opens the menu,
                    // instead of reusing one across navigations.
                    var accountActionMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.IsVisibleWithWait(),
                    $"Fail: Portal action menu is not displayed after clicking on Studio Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("My Account"),
                    $"Fail: 'My Account' action is not present on Studio Portal's account action menu when its 'Show Account' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("About"),
                    $"Fail: 'About' action is not present on Studio Portal's account action menu when its 'Show About' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("Logout"),
                    $"Fail: 'Logout' action is not present on Studio Portal's account action menu when its 'Show Logout' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("Settings"),
                    $"Fail: 'Settings' action is not present on Studio Portal's account action menu when its 'Show Settings' setting is set to Default(i.e. true).");

                    // Switching portals reloads the page, so the spinner wait and the new HomePage
                    // must come before any header check.
                    accountActionMenu.ClickOnAction("Switch to Portal");
                    home.WaitForPortalSpinner();
                    // The previous HomePage was built for the page before the switch. Rebuilding
                    // binds the header and panel models to the page now shown.
                    home = new HomePage(driver);
                    // The title string tells the two portals apart: "DECISIONS" for User Portal
                    // here, and "DECISIONS STUDIO" after switching back.
                    home.TopBar.Header.AssertTitle("DECISIONS", "Fail: User Portal is not active after clicking on 'Switch to Portal' action", 10);

                    // With the same default settings, User Portal is expected to show a different
                    // SVG from the Studio one.
                    var expectedPortalLogo = "/Content/Images/logo/decisions-logo-portal.svg";
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogoImage(expectedPortalLogo),
                    $"Fail: Correct logo image is not displayed on User Portal when its 'Show Logo' setting is set to Default(i.e. false).");
                    FrameworkUnitTestAssertion.Assert(!home.TopBar.Header.IsCurrentFolderNameDisplayed,
                    $"Fail: Current folder name is displayed on User Portal when its 'Show Current Folder Name' setting is set to Default(i.e. false).");
                    home.TopBar.Header.ClickOnAccountIcon();

                    accountActionMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.IsVisibleWithWait(),
                    $"Fail: Portal action menu is not displayed after clicking on User Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("My Account"),
                    $"Fail: 'My Account' action is not present on User Portal's account action menu when its 'Show Account' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("About"),
                    $"Fail: 'About' action is not present on User Portal's account action menu when its 'Show About' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("Logout"),
                    $"Fail: 'Logout' action is not present on User Portal's account action menu when its 'Show Logout' setting is set to Default(i.e. true).");
                    // With default settings, User Portal is expected not to list 'Settings', while
                    // the Studio menu checked earlier is expected to list it.
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("Settings"),
                    $"Fail: 'Settings' action is present on User Portal's account action menu when its 'Show Settings' setting is set to Default(i.e. true).");

                    ////Setting changes
                    portalSetting.ShowLogoInHeader = true;
                    // Phase two turns the logo and current folder name on and hides About, Account
                    // and Settings. ShowLogoutInHeader is left unchanged, so 'Logout' is still
                    // expected in both menus in this phase.
                    portalSetting.ShowCurrentFolderNameInHeader = true;
                    portalSetting.ShowAboutInHeader = false;
                    portalSetting.ShowAccountInHeader = false;
                    portalSetting.ShowSettingsInHeader = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // The menu opened for the default checks is still open. Clicking the icon
                    // again closes it before the refresh, and the next assertion confirms it is
                    // hidden.
                    home.TopBar.Header.ClickOnAccountIcon();//close account action menu
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.IsVisibleWithWait(2),
                    $"Fail: Portal action menu is displayed after clicking on User Portal's account icon to close it.");
                    // The page is refreshed, rebuilt and waited on, so the phase-two assertions
                    // read a page loaded after the save.
                    home.RefreshBrowser();
                    home = new HomePage(driver);
                    home.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogo,
                    $"Fail: Logo is not displayed on User Portal when its 'Show Logo' setting is set to true.");
                    // Logo bytes have not been changed yet, so with ShowLogoInHeader on, the
                    // expected image is the base URL from Helpers.GetBaseUrl joined with
                    // "/images/logo.png". It replaces the two SVG paths that applied while the
                    // setting was off.
                    var expectedDefaultLogo = Helpers.GetBaseUrl() + "/images/logo.png";
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogoImage(expectedDefaultLogo, false),
                    $"Fail: Correct logo image is not displayed on User Portal when its 'Show Logo' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.IsCurrentFolderNameDisplayed,
                    $"Fail: Current folder name is not displayed on User Portal when its 'Show Current Folder Name' setting is set to true.");
                    // At this point the folder name shown is the current user's home folder label,
                    // because no folder has been opened in User Portal since the refresh.
                    home.TopBar.Header.AssertCurrertFolderName("admin@portal.example Home",
                    $"Fail: Correct Current folder name is not displayed on User Portal when its 'Show Current Folder Name' setting is set to true.");

                    // Opening Inbox from the left tree checks that the header folder name follows
                    // navigation, not just the initial page.
                    home.LeftPanel.FolderTree.Click("Inbox");
                    home = new HomePage(driver);
                    home.WaitUntilSpinnerGone(); //Portal spinner does not works after clicking on left nav links
                    FrameworkUnitTestAssertion.Assert(home.LeftPanel.FolderTree.IsFolderSelected("Inbox"),
                    $"Fail: 'Inbox' folder root node is not selected on User Portal after clicking on it.");
                    // The header label must change from the home-folder text to "Inbox" after the
                    // click.
                    home.TopBar.Header.AssertCurrertFolderName("Inbox",
                    $"Fail: Correct Current folder name is not displayed on User Portal after Navigating to inbox folder when its 'Show Current Folder Name' setting is set to true.");

                    // The menu is reopened in the new state: 'My Account' and 'About' are expected
                    // to be gone and 'Logout' kept.
                    home.TopBar.Header.ClickOnAccountIcon();
                    accountActionMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.IsVisibleWithWait(),
                    $"Fail: Portal action menu is not displayed after clicking on User Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("My Account"),
                    $"Fail: 'My Account' action is present on User Portal's account action menu when its 'Show Account' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("About"),
                    $"Fail: 'About' action is present on User Portal's account action menu when its 'Show About' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("Logout"),
                    $"Fail: 'Logout' action is not present on User Portal's account action menu when its 'Show Logout' setting is set to Default(i.e. true).");

                    // Switching to Studio checks that the phase-two settings apply to that portal
                    // too, with the same default-logo URL.
                    accountActionMenu.ClickOnAction("Switch to Studio");
                    home.WaitForPortalSpinner();
                    home = new HomePage(driver);
                    home.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: User is not navigated to Studio Portal after clicking on 'Switch to Studio' action", 10);
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogo,
                    $"Fail: Logo is not displayed on Studio Portal when its 'Show Logo' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogoImage(expectedDefaultLogo, false),
                    $"Fail: Default logo image is not displayed on Studio Portal when its 'Show Logo' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.IsCurrentFolderNameDisplayed,
                    $"Fail: Current folder name is not displayed on Studio Portal when its 'Show Current Folder Name' setting is set to true.");
                    // The folder name still reads "Inbox" right after the switch, so the last
                    // opened folder carries across portals.
                    home.TopBar.Header.AssertCurrertFolderName("Inbox",
                    $"Fail: Correct Current folder name is not displayed on Studio Portal when its 'Show Current Folder Name' setting is set to true.");

                    // Navigating to "Unit Tests" in Studio checks that the label follows
                    // navigation in this portal as well.
                    home.LeftPanel.FolderTree.Click("Unit Tests");
                    home = new HomePage(driver);
                    home.WaitUntilSpinnerGone(); //Portal spinner does not works after clicking on left nav links
                    FrameworkUnitTestAssertion.Assert(home.LeftPanel.FolderTree.IsFolderSelected("Unit Tests"),
                    $"Fail: 'Unit Tests' folder root node is not selected on Studio Portal after clicking on it.");
                    home.TopBar.Header.AssertCurrertFolderName("Unit Tests",
                    $"Fail: Correct Current folder name is not displayed on Studio Portal after Navigating to Unit Tests folder when its 'Show Current Folder Name' setting is set to true.");

                    home.TopBar.Header.ClickOnAccountIcon();
                    accountActionMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.IsVisibleWithWait(),
                    $"Fail: Portal action menu is not displayed after clicking on Studio Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("My Account"),
                    $"Fail: 'My Account' action is present on Studio Portal's account action menu when its 'Show Account' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("About"),
                    $"Fail: 'About' action is present on Studio Portal's account action menu when its 'Show About' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("Logout"),
                    $"Fail: 'Logout' action is not present on Studio Portal's account action menu when its 'Show Logout' setting is set to Default(i.e. true).");
                    // 'Settings' must also be absent in Studio now that ShowSettingsInHeader is
                    // false, unlike the default phase where Studio listed it.
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("Settings"),
                    $"Fail: 'Settings' action is present on Studio Portal's account action menu when its 'Show Settings' setting is set to false.");

                    // Loads a stored document by a fixed id as the current user. Its file bytes
                    // become the custom logo for phase three, so that document must exist on the
                    // server under test.
                    var logoDocument = DocumentService.Instance.GetDocument(UserContextHolder.GetCurrent(), "feeea8f0-ca82-11ea-ac5e-0c9d9266b5e4");
                    // The call chain reaches the raw file contents. The byte array is assigned to
                    // the Logo setting as it is.
                    var logoDocumentBytes = logoDocument.Data.GetFileData().GetFileDataContents();

                    ////Setting changes
                    portalSetting.Logo = logoDocumentBytes;
                    // Phase three sets custom logo bytes, hides the folder name and Logout, and
                    // shows About again. ShowLogoInHeader stays true and ShowAccountInHeader stays
                    // false from phase two.
                    portalSetting.ShowCurrentFolderNameInHeader = false;
                    portalSetting.ShowLogoutInHeader = false;
                    portalSetting.ShowAboutInHeader = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // The menu opened in Studio during phase two is still open and is closed here
                    // before the refresh, as in phase two.
                    home.TopBar.Header.ClickOnAccountIcon(); //close account action menu
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.IsVisibleWithWait(2),
                    $"Fail: Portal action menu is displayed after clicking on Studio Portal's account icon to close it.");
                    home.RefreshBrowser();
                    home = new HomePage(driver);
                    home.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogo,
                    $"Fail: Logo is not displayed on Studio Portal when its 'Show Logo' setting is set to true and Giving new value to 'Logo' setting.");
                    // With custom bytes the image source becomes an inline data URI. Only its
                    // leading part is passed, with the same false second argument used for the
                    // default-logo URL checks.
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogoImage("data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAASQAAABFCAYAA", false),
                    $"Fail: New given logo image is not displayed on Studio Portal.");
                    // The folder name must disappear again, even though a folder was opened during
                    // phase two.
                    FrameworkUnitTestAssertion.Assert(!home.TopBar.Header.IsCurrentFolderNameDisplayed,
                    $"Fail: Current folder name is displayed on Studio Portal when its 'Show Current Folder Name' setting is set to false).");

                    home.TopBar.Header.ClickOnAccountIcon();
                    accountActionMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.IsVisibleWithWait(),
                    $"Fail: Portal action menu is not displayed after clicking on Studio Portal's account icon.");
                    // Expected menu in phase three: no 'My Account', 'About' present again and
                    // 'Logout' now hidden.
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("My Account"),
                    $"Fail: 'My Account' action is present on Studio Portal's account action menu when its 'Show Account' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("About"),
                    $"Fail: 'About' action is not present on Studio Portal's account action menu when its 'Show About' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("Logout"),
                    $"Fail: 'Logout' action is present on Studio Portal's account action menu when its 'Show Logout' setting is set to false.");

                    // Switching back to User Portal repeats the phase-three checks, confirming the
                    // custom logo and menu changes apply to both portals.
                    accountActionMenu.ClickOnAction("Switch to Portal");
                    home.WaitForPortalSpinner();
                    home = new HomePage(driver);
                    home.TopBar.Header.AssertTitle("DECISIONS", "Fail: User Portal is not active after clicking on 'Switch to Portal' action", 10);
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogo,
                    $"Fail: Logo is not displayed on User Portal when its 'Show Logo' setting is set to true and Giving new value to 'Logo' setting.");
                    FrameworkUnitTestAssertion.Assert(home.TopBar.Header.HasLogoImage("data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAASQAAABFCAYAA", false),
                    $"Fail: New given logo image is not displayed on User Portal.");
                    FrameworkUnitTestAssertion.Assert(!home.TopBar.Header.IsCurrentFolderNameDisplayed,
                    $"Fail: Current folder name is displayed on User Portal when its 'Show Current Folder Name' setting is set to false).");

                    home.TopBar.Header.ClickOnAccountIcon();
                    accountActionMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.IsVisibleWithWait(),
                    $"Fail: Portal action menu is not displayed after clicking on User Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("My Account"),
                    $"Fail: 'My Account' action is present on User Portal's account action menu when its 'Show Account' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(accountActionMenu.HasActionPresent("About"),
                    $"Fail: 'About' action is not present on User Portal's account action menu when its 'Show About' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(!accountActionMenu.HasActionPresent("Logout"),
                    $"Fail: 'Logout' action is present on User Portal's account action menu when its 'Show Logout' setting is set to false.");
                }
                finally
                {
                    // Runs on success or failure and restores all seven header values recorded
                    // before the browser started.
                    setSettingsToOriginalValue();
                }
            });
        }

        /// <summary>
        /// Checks that the inline search suggestion list holds 15 items under the default limit,
        /// and 3 in both portals after the limit is saved as 3.
        /// </summary>
        [Test]
        public void InlineSearchResultLimit()
        {
            PortalSettings portalSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // Only this one field is changed, so only it is recorded and restored.
            int originalInlineSearchResultLimit = portalSetting.InlineSearchResultLimit;

            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The test starts in Studio Portal on the same folder view used by the header
                    // test.
                    HomePage home = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    home.WaitForPortalSpinner();

                    //Studio Portal
                    SearchBox searchBox = home.TopBar.Header.SearchBar;
                    // Submitting "Form" opens the suggestion list. The count check needs at least
                    // 15 items on the server to match this term.
                    searchBox.Text = "Form";
                    searchBox.Enter();
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen,
                        $"Fail: Suggestion list does not displayed after searching for 'Form' on the Studio portal.");
                    // The list is open before its items are loaded, so the count is read only
                    // after the loading wait.
                    searchBox.SuggestionList.WaitForSearchLoading(); //A render cycle is required to get the list items.
                    // Fifteen is the count expected when the setting holds its default.
                    searchBox.SuggestionList.AssertListItemsCount(15,
                        $"Fail: Not getting expected item count under Studio portal search suggestion list after searching for 'Form' when 'Inline Search Result Limit' setting is set to its default value(i.e. 15).");
                    // Clearing the box must close the list, so the next search opens a fresh one.
                    searchBox.Remove();
                    FrameworkUnitTestAssertion.Assert(!searchBox.SuggestionList.IsSuggestionListOpen,
                        $"Fail: Suggestion list does not closed after clearing the search box.");

                    //User Portal
                    home = WebTestsHelper.SwitchToUserPortal(home, driver);
                    searchBox = home.TopBar.Header.SearchBar;
                    searchBox.Text = "Form";
                    searchBox.Enter();
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen,
                        $"Fail: Suggestion list does not displayed after searching for 'Form' on the User portal.");
                    searchBox.SuggestionList.WaitForSearchLoading(); //A render cycle is required to get the list items.
                    searchBox.SuggestionList.AssertListItemsCount(15,
                        $"Fail: Not getting expected item count under User portal search suggestion list after searching for 'Form' when 'Inline Search Result Limit' setting is set to its default value(i.e. 15).");
                    // The limit is saved as 3 while User Portal is still open. The refresh below
                    // is what makes the next search read a page loaded after the save.
                    portalSetting.InlineSearchResultLimit = 3;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    searchBox.Remove();
                    FrameworkUnitTestAssertion.Assert(!searchBox.SuggestionList.IsSuggestionListOpen,
                        $"Fail: Suggestion list does not closed after clearing the search box.");

                    // The page is refreshed and a new HomePage is built before searching, so the
                    // search runs on a page loaded after the save.
                    home.RefreshBrowser();
                    home = new HomePage(driver);
                    home.WaitForPortalSpinner();
                    //User portal
                    searchBox = home.TopBar.Header.SearchBar;
                    // A different term, "Flow", is used here. It must match at least 3 items for
                    // the limit to be what cuts the list to 3.
                    searchBox.Text = "Flow";
                    searchBox.Enter();
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen,
                        $"Fail: Suggestion list does not displayed after searching for 'Flow' on the User portal.");
                    searchBox.SuggestionList.WaitForSearchLoading(); //A render cycle is required to get the list items.
                    searchBox.SuggestionList.AssertListItemsCount(3,
                        $"Fail: Not getting expected item count under User portal search suggestion list after searching for 'Flow' when 'Inline Search Result Limit' setting is set to 3");

                    //Studio Portal
                    home = home = WebTestsHelper.SwitchToStudioPortal(home, driver);
                    searchBox = home.TopBar.Header.SearchBar;
                    searchBox.Text = "Flow";
                    searchBox.Enter();
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen,
                        $"Fail: Suggestion list does not displayed after searching for 'Flow' on the Studio portal.");
                    searchBox.SuggestionList.WaitForSearchLoading(); //A render cycle is required to get the list items.
                    searchBox.SuggestionList.AssertListItemsCount(3,
                        $"Fail: Not getting expected item count under Studio portal search suggestion list after searching for 'Flow' when 'Inline Search Result Limit' setting is set to 3");
                }
                finally
                {
                    //Setting back to original value
                    portalSetting.InlineSearchResultLimit = originalInlineSearchResultLimit;
                    // Saves the restored limit so later tests and runs see the default again.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });

        }

        /// <summary>
        /// Checks that the 'Show Details' link on a flow run error dialog follows
        /// ShowDetailLinkOnErrorDialog, and checks the colours of the dialog's Close action when
        /// not hovered and when hovered.
        /// </summary>
        [Test]
        public void ShowExceptionDetails()
        {
            PortalSettings portalSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The original value is recorded before any browser step so the finally block can
            // write it back.
            bool originalShowDetails = portalSetting.ShowDetailLinkOnErrorDialog;

            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // Opens a fixed folder by id in list view. That folder must contain the report
                    // component that is looked up next.
                    HomePage home = new HomePage(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "List");
                    home.WaitForPortalSpinner();

                    // Finds the report viewer part by a fixed component id on that page.
                    ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid view is selected so rows can be found by name and actions run per row.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The message is built by joining pieces, giving "Fail: Report viewer with
                    // Grid view is not loaded on 'Portal settings' designer project." once ToLower
                    // runs on "Designer Project".
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                       $"Fail: Report viewer with Grid view is not loaded on " +
                       $"'Portal settings' " +
                       "Designer Project".ToLower() +
                       $".");
                    // The flow row must be present in the grid before its action can run.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FlowToGetException (Start & End Steps are not connected)", 10),
                        $"Fail: 'FlowToGetException (Start & End Steps are not connected)' " +
                        $"is not present on " +
                        $"'Portal settings' " +
                        "Designer Project".ToLower() +
                        $".");
                    // Runs the row's "Run Flow" action. The test expects this to raise a dialog
                    // titled "Flow Run Error".
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FlowToGetException (Start & End Steps are not connected)", "Run Flow");
                    home.WaitUntilSpinnerGone();

                    // The dialog model is bound by its title, so it only finds the dialog this
                    // flow run raises.
                    ErrorDialog errorDialog = new ErrorDialog(home, "Flow Run Error");
                    FrameworkUnitTestAssertion.Assert(errorDialog.HasAction("Show Details"),
                       $"Fail: 'Show Details' link is not present on flow run error dialog when 'Show Exception Details' setting is set to its default value(i.e. true).");
                    // The setting is turned off and saved while the first error dialog is still
                    // open. That dialog was rendered before the save and is closed next.
                    portalSetting.ShowDetailLinkOnErrorDialog = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    errorDialog.ClickOnAction("CLOSE");
                    // The dialog must be closed before the refresh, so the second run opens a new
                    // one.
                    FrameworkUnitTestAssertion.Assert(errorDialog.IsDialogClosed(),
                        $"Fail: After clicking on close link flow run error dialog does not gets closed.");

                    // After the refresh the old report part and dialog refer to the page before
                    // the reload, so the page, the component and grid view are rebuilt.
                    home.RefreshBrowser();
                    home = new HomePage(driver);
                    home.WaitForPortalSpinner();
                    reportViewerPart = home.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                       $"Fail: Report viewer with Grid view is not loaded on " +
                       $"'Portal settings' " +
                       "Designer Project".ToLower() +
                       $".");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FlowToGetException (Start & End Steps are not connected)", 10),
                        $"Fail: 'FlowToGetException (Start & End Steps are not connected)' " +
                        $"is not present on " +
                        $"'Portal settings' " +
                        "Designer Project".ToLower() +
                        $".");
                    // Running the same flow again raises a dialog rendered after the setting was
                    // saved as false.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FlowToGetException (Start & End Steps are not connected)", "Run Flow");
                    home.WaitUntilSpinnerGone();

                    errorDialog = new ErrorDialog(home, "Flow Run Error");
                    // With the setting off, the 'Show Details' link must be absent.
                    FrameworkUnitTestAssertion.Assert(!errorDialog.HasAction("Show Details"),
                       $"Fail: 'Show Details' link is on flow run error dialog when 'Show Exception Details' setting is set to false.");
                    // When not hovered, Close has a fully transparent white background (alpha 0)
                    // and text colour rgba(15, 98, 153, 1).
                    errorDialog.AssertCSSValueOfAction("Close", "background-color", "rgba(255, 255, 255, 0)",
                        $"Fail: not getting expected background-color for 'Close' action when it " +
                        $"does not has the focus on the error dialog.", 2);
                    errorDialog.AssertCSSValueOfAction("Close", "color", "rgba(15, 98, 153, 1)",
                        $"Fail: not getting expected background-color for 'Close' action when it " +
                        $"does not has the focus on the error dialog.", 2);
                    // Hovering swaps the two colours: the background becomes rgba(15, 98, 153, 1)
                    // and the text becomes opaque white.
                    errorDialog.HoverOnAction("Close");
                    errorDialog.AssertCSSValueOfAction("Close", "background-color", "rgba(15, 98, 153, 1)",
                        $"Fail: not getting expected background-color for 'Close' action when it " +
                        $"has the focus on the error dialog.", 2);
                    errorDialog.AssertCSSValueOfAction("Close", "color", "rgba(255, 255, 255, 1)",
                        $"Fail: not getting expected background-color for 'Close' action when it " +
                        $"has the focus on the error dialog.", 2);
                }
                finally
                {
                    //Setting back to original value
                    portalSetting.ShowDetailLinkOnErrorDialog = originalShowDetails;
                    // Runs on success or failure and saves the recorded value back to the server.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });

        }
    }
}
