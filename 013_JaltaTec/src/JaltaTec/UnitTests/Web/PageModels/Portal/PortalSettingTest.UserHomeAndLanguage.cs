/*
 * Runs browser tests that change portal settings and check the effect on the home folder tree, the
 * login page options, the search bar, the window title and translated text. Each test loads the
 * settings object once and keeps its original values. It then runs its steps inside a driver
 * callback given to WebTestRunner.RunTest. Changes are made on that same object and stored with
 * the parameterless SaveSettings, and the browser is refreshed before the UI is checked against
 * them. A finally block puts the original values back and saves again, so a failed assertion does
 * not leave changed settings behind for later tests.
 */
using System;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    [TestFixture]
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that hiding the user's home folder removes it from the folder tree in both
        /// portals, and that renaming it replaces the default root node with the new name. The
        /// breadcrumb must read the same in every phase.
        /// </summary>
        [Test]
        public void UserHomeFolder()
        {
            // The settings object is fetched once, outside the driver callback. The test changes
            // it and the finally block restores it, and SaveSettings takes no argument, so every
            // save stores this same instance.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The originals are read before any change so the finally block can restore them even
            // when an assertion throws halfway through.
            bool showHomeFolder = portal.ShowHomeFolder;
            String homeFolderName = portal.MyTasksNodeName;

            // The try/finally sits inside the callback, so the restore runs whether the browser
            // steps pass or fail.
            WebTestRunner.RunTest(
                driver =>
                {
                    try
                    {
                        // The first page object is given a folder id and the later ones are not.
                        // The spinner wait comes before any folder tree query, so the tree is read
                        // only after the portal has loaded.
                        HomePage page = new HomePage(driver, "MY__DESIGNS__FOLDER__ID");
                        page.WaitForPortalSpinner();

                        // The baseline checks assume the test starts with default settings, with
                        // the home folder shown under its default name.
                        FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.HasRootNode("My Documents"),
                            "Fail: 'My Document' home folder is not present under folder tree of Studio Portal when " +
                            "'Show User's Home Folder' and 'User's Home Folder Name' settings has default values.");

                        // The switch helper returns a page object for the portal now shown, and
                        // reassigning page sends the calls that follow to that portal.
                        page = WebTestsHelper.SwitchToUserPortal(page, driver);

                        FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.HasRootNode("My Documents"),
                            "Fail: 'My Document' home folder is not present under folder tree of User Portal when " +
                            "'Show User's Home Folder' and 'User's Home Folder Name' settings has default values.");

                        // The save happens before the selection check, but nothing reloads until
                        // RefreshBrowser. The check therefore still reads the page that the portal
                        // switch loaded.
                        portal.ShowHomeFolder = false;
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                        FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsFolderSelected("My Documents"),
                            "Fail: 'My Documents' folder root node is not selected on User Portal after Switching to it.");

                        // After the refresh a new HomePage is built from the same driver and waits
                        // for the spinner again, so the tree checks run against the reloaded page.
                        page.RefreshBrowser();
                        page = new HomePage(driver);
                        page.WaitForPortalSpinner();

                        // With the folder hidden, its root node must be gone. The breadcrumb is
                        // still expected to show the same home path as in every other check.
                        FrameworkUnitTestAssertion.Assert(!page.LeftPanel.FolderTree.HasRootNode("My Documents"),
                            "Fail: 'My Document' home folder is present under folder tree of User Portal when " +
                            "'Show User's Home Folder' setting has value as false.");

                        page.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@company.example Home",
                            "Correct path is not displayed on the breadcrumb of User Portal when refreshing " +
                            "browser after setting 'Show User's Home Folder' setting as false.");

                        // Switching back confirms that the hidden state applies to the Studio
                        // portal too, not only to the portal that was refreshed.
                        page = WebTestsHelper.SwitchToStudioPortal(page, driver);

                        FrameworkUnitTestAssertion.Assert(!page.LeftPanel.FolderTree.HasRootNode("My Documents"),
                            "Fail: 'My Document' home folder is present under folder tree of Studio Portal when " +
                            "'Show User's Home Folder' setting has value as false.");

                        // Showing the folder and renaming it are set together and saved once. The
                        // breadcrumb check that follows runs before the refresh, so it still reads
                        // the page loaded by the switch.
                        portal.ShowHomeFolder = true;
                        portal.MyTasksNodeName = "Automation Testing";
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                        page.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@company.example Home",
                            "Correct path is not displayed on the breadcrumb of Studio Portal after setting " +
                            "'Show User's Home Folder' setting as false.");

                        // After reloading, the old name must be absent and the new name present
                        // and selected. This shows that renaming replaces the root node rather
                        // than adding a second one.
                        page.RefreshBrowser();
                        page = new HomePage(driver);
                        page.WaitForPortalSpinner();

                        FrameworkUnitTestAssertion.Assert(!page.LeftPanel.FolderTree.HasRootNode("My Documents"),
                            "Fail: 'My Document' home folder is present under folder tree of Studio Portal when " +
                            "'User's Home Folder Name' setting has value as 'Automation Testing'.");

                        FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.HasRootNode("Automation Testing"),
                            "Fail: Home folder with new name is not present under folder tree of Studio Portal when " +
                            "'User's Home Folder Name' setting has value as 'Automation Testing'.");

                        FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsFolderSelected("Automation Testing"),
                            "Fail: 'Automation Testing' folder root node is not selected on Studio Portal " +
                            "after refreshing browser tab.");

                        page.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@company.example Home",
                            "Correct path is not displayed on the breadcrumb of Studio Portal when refreshing browser " +
                            "after setting 'User's Home Folder Name' setting as 'Automation Testing'.");

                        // The same three checks are repeated in the User portal to show the rename
                        // applies in both portals.
                        page = WebTestsHelper.SwitchToUserPortal(page, driver);

                        FrameworkUnitTestAssertion.Assert(!page.LeftPanel.FolderTree.HasRootNode("My Documents"),
                            "Fail: 'My Document' home folder is present under folder tree of User Portal when " +
                            "'User's Home Folder Name' setting has value as 'Automation Testing'.");

                        FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.HasRootNode("Automation Testing"),
                            "Fail: Home folder with new name is not present under folder tree of User Portal when " +
                            "'User's Home Folder Name' setting has value as 'Automation Testing'.");

                        FrameworkUnitTestAssertion.Assert(page.LeftPanel.FolderTree.IsFolderSelected("Automation Testing"),
                            "Fail: 'Automation Testing' folder root node is not selected on User Portal after Switching to it.");

                        page.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@company.example Home",
                            "Correct path is not displayed on the breadcrumb of User Portal after setting 'User's Home " +
                            "Folder Name' setting as 'Automation Testing'.");
                    }
                    finally
                    {
                        // Both values are restored first and then saved with one call.
                        portal.ShowHomeFolder = showHomeFolder;
                        portal.MyTasksNodeName = homeFolderName;
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    }
                });
        }//End


        /// <summary>
        /// Checks that the two hide flags remove the Remember Me option and the Forgot Password
        /// link from the login page. The test never logs in.
        /// </summary>
        [Test]
        public void HideRememberMeAndHideForgotPasswordLink()
        {
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            bool hideRememberMe = portal.HideRememberMe;
            bool hideForgotPassword = portal.HideForgotPasswordLink;

            WebTestRunner.RunTest(
                driver =>
                {
                    try
                    {
                        // The login page object is built directly on the driver. IsPageDisplayed
                        // is checked first so the option checks do not run against a page that is
                        // not there.
                        LoginPage page = new LoginPage(driver);

                        FrameworkUnitTestAssertion.Assert(page.IsPageDisplayed(),
                            "Fail: Login page is not loaded.");

                        // The baseline expects both options to be visible while both hide flags
                        // hold their defaults.
                        FrameworkUnitTestAssertion.Assert(page.HasRememberMe,
                            "Fail: 'Remember Me' is not displayed on login page when 'Hide Remember Me On Login Page' " +
                            "setting has default value (i.e. false).");

                        FrameworkUnitTestAssertion.Assert(page.HasForgotPassword,
                            "Fail: 'Forgot Password' is not displayed on login page when 'Hide Forgot Password Link' " +
                            "setting has default value (i.e. false).");

                        // Both flags are saved before RefreshBrowser, so the reloaded login page
                        // is rendered with them. Unlike the home page tests, the same page object
                        // is kept after the refresh.
                        portal.HideRememberMe = true;
                        portal.HideForgotPasswordLink = true;
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                        page.RefreshBrowser();

                        // Confirming that the page is displayed again after the reload comes
                        // before the absence checks. Without it, those checks could pass only
                        // because the page had not loaded.
                        FrameworkUnitTestAssertion.Assert(page.IsPageDisplayed(),
                            "Fail: Login page is not loaded after refreshing browser tab.");

                        FrameworkUnitTestAssertion.Assert(!page.HasRememberMe,
                            "Fail: 'Remember Me' is displayed on login page when 'Hide Remember Me On Login Page' " +
                            "setting is set to True.");

                        FrameworkUnitTestAssertion.Assert(!page.HasForgotPassword,
                            "Fail: 'Forgot Password' is displayed on login page when 'Hide Forgot Password Link' " +
                            "setting is set to True.");
                    }
                    finally
                    {
                        // The restore covers both flags with one save, whichever assertion failed.
                        portal.HideRememberMe = hideRememberMe;
                        portal.HideForgotPasswordLink = hideForgotPassword;
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    }
                });
        }//End


        /// <summary>
        /// Checks the custom window title on the login page and on the User portal. It also checks
        /// that hiding the top bar search removes the search bar in the User portal while the
        /// Studio portal keeps it.
        /// </summary>
        [Test]
        public void HideSearchAndDefaultWebPageTitle()
        {
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            bool hideSearch = portal.HideTopBarSearch;
            String title = portal.DefaultWebPageTitle;

            WebTestRunner.RunTest(
                driver =>
                {
                    try
                    {
                        // The menu is declared here but is only assigned once the account icon has
                        // been clicked near the end.
                        PortalActionsMenu menu;
                        LoginPage login = new LoginPage(driver);

                        FrameworkUnitTestAssertion.Assert(login.IsPageDisplayed(),
                            "Fail : Login page is not displayed.");

                        // Titles are compared with exact string equality, so any difference in
                        // case or spacing fails the check.
                        String pageTitle = login.WindowTitle();

                        FrameworkUnitTestAssertion.Assert(pageTitle == "Decisions",
                            "Fail: Not getting expected web page title on the Login Page when 'Default WebPage " +
                            "Title' setting has default value (i.e. Decisions), getting title as '" + pageTitle + "'.");

                        // Logs in with fixed credentials and waits for the spinner before building
                        // the home page object.
                        login.DoLogin("admin@company.example", "admin");
                        login.WaitUntilSpinnerGone();

                        HomePage page = new HomePage(driver);

                        FrameworkUnitTestAssertion.Assert(page.TopBar.Header.SearchBar.IsDisplayed(),
                            "Fail: Search Bar is not displayed on Studio Portal when 'Hide Search' setting has " +
                            "default value (i.e. false).");

                        // The title and search bar checks that follow are made after switching to
                        // the User portal.
                        WebTestsHelper.SwitchToUserPortal(page, driver);
                        pageTitle = page.WindowTitle();

                        FrameworkUnitTestAssertion.Assert(pageTitle == "Decisions",
                            "Fail: Not getting expected web page title on User Portal when 'Default WebPage Title' " +
                            "setting has default value (i.e. Decisions), getting title as '" + pageTitle + "'.");

                        FrameworkUnitTestAssertion.Assert(page.TopBar.Header.SearchBar.IsDisplayed(),
                            "Fail: Search Bar is not displayed on User Portal when 'Hide Search' setting has " +
                            "default value (i.e. false).");

                        // Both settings are saved together. The breadcrumb check runs before the
                        // refresh, so it checks the portal switch and not the new settings.
                        portal.HideTopBarSearch = true;
                        portal.DefaultWebPageTitle = "DalroVel";
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                        page.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@company.example Home",
                            "Correct path is not displayed on the breadcrumb of User Portal after switching to it.");

                        // The title is read only after the refresh and the spinner wait, because
                        // the new value is expected only on the reloaded page.
                        page.RefreshBrowser();
                        page.WaitForPortalSpinner();
                        pageTitle = page.WindowTitle();

                        FrameworkUnitTestAssertion.Assert(pageTitle == "DalroVel",
                            "Fail: Not getting expected web page title on User Portal when 'Default WebPage Title' " +
                            "setting has value as 'DalroVel', getting title as '" + pageTitle + "'.");

                        // In the User portal the search bar must now be absent. This negative
                        // check passes an argument to IsDisplayed that the positive checks do not.
                        FrameworkUnitTestAssertion.Assert(!page.TopBar.Header.SearchBar.IsDisplayed(2),
                            "Fail: Search Bar is displayed on User Portal when 'Hide Search' setting has value " +
                            "as true.");

                        // The Studio portal is still expected to show the search bar with the hide
                        // setting on, so the setting is treated as applying to the User portal
                        // only.
                        page = page = WebTestsHelper.SwitchToStudioPortal(page, driver);

                        FrameworkUnitTestAssertion.Assert(page.TopBar.Header.SearchBar.IsDisplayed(),
                            "Fail: Search Bar is not displayed on Studio Portal when 'Hide Search' setting has value " +
                            "as true.");

                        // Logging out opens the account menu first. The actions menu object is
                        // created only after that click, then its Logout action is used.
                        page.TopBar.Header.ClickOnAccountIcon();

                        menu = new PortalActionsMenu(driver);
                        menu.ClickOnAction("Logout");

                        // The new login page object is built from the current page. The custom
                        // title must still apply after logout, without a refresh.
                        login = new LoginPage(page);

                        FrameworkUnitTestAssertion.Assert(login.IsPageDisplayed(),
                            "Fail : Login page is not displayed, after clicking on the 'Logout' action.");

                        pageTitle = login.WindowTitle();

                        FrameworkUnitTestAssertion.Assert(pageTitle == "DalroVel",
                            "Fail: Not getting expected web page title on the Login Page when 'Default WebPage " +
                            "Title' setting has value as 'DalroVel', getting title as '" + pageTitle + "'.");
                    }
                    finally
                    {
                        // Both originals go back and are saved in one call, even if logout or a
                        // title check failed.
                        portal.HideTopBarSearch = hideSearch;
                        portal.DefaultWebPageTitle = title;
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    }
                });
        }//End


        /// <summary>
        /// Runs the same form in three phases: default settings, default language set to Russian,
        /// then Translation set to No. In each phase it compares the workflow catalog title and two
        /// buttons, of which only one is expected to follow the language.
        /// </summary>
        [Test]
        public void DefaultLanguageAndTranslationTest()
        {
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The language and the translation mode are both saved here because the test changes
            // each in turn and must restore both.
            String language = portal.DefaultLanguage;
            TranslateStrings translation = portal.Translation;

            WebTestRunner.RunTest(
                driver =>
                {
                    try
                    {
                        // Opens the home page on a folder given by a fixed id. The workflow
                        // catalog title there serves as the sign of which language the portal is
                        // using.
                        HomePage page = new HomePage(driver, "ac4c8090-96d7-11e7-9c78-fcaa149e83d6");
                        page.WaitForPortalSpinner();

                        page.LeftPanel.WorkflowCatalog.AssertTitle("START WORKFLOW",
                            "When 'Default Language' setting has value as 'default value");

                        // The flow row must be listed before its Run Flow action is used. The
                        // spinner wait lets the form dialog open before it is wrapped in
                        // FormDialog.
                        FrameworkUnitTestAssertion.Assert(page.ListPageGridView.IsRowPresent(
                            "SilverButtonsDiffrerentStylesTestFlow"),
                            "Fail: 'SilverButtonsDiffrerentStylesTestFlow' entity is not present on " +
                            "'SilverButton' " + "Designer Project".ToLower() + ".");

                        page.ListPageGridView.ExecuteActionForRow("SilverButtonsDiffrerentStylesTestFlow",
                            "Run Flow");
                        page.WaitUntilSpinnerGone();

                        FormDialog dialog = new FormDialog(page);

                        // The two buttons are looked up by fixed component ids. Under the default
                        // language both are expected to read the same text, which the later phases
                        // tell apart.
                        SilverButton silverButtons = dialog.GetComponentByID<SilverButton>(
                            "beac3df4-3322-4459-80f9-d668968fa88e");

                        SilverButton nonTranslateSilverButton = dialog.GetComponentByID<SilverButton>(
                            "5b4d6b32-7f8e-4939-82e4-d02c251da2cf");

                        silverButtons.AssertUntilTextMatch("Button",
                            "Fail: Correct text is not displayed on translatedButton, when 'Default Language' " +
                            "setting has default value.");

                        nonTranslateSilverButton.AssertUntilTextMatch("Button",
                            "Fail: Correct text is not displayed on nonTranslatedButton, when 'Default Language' " +
                            "setting has default value.");

                        // The language change is saved and the open dialog is closed and checked
                        // before the refresh, so no form from the previous phase stays open.
                        portal.DefaultLanguage = "Russian";
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                        dialog.Close();

                        FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(),
                            "Fail: Form dialog does not gets closed after clicking on its cross icon.");

                        // After the refresh there are two spinner waits, one on the old page
                        // object and one on the new one, before the catalog title is read.
                        page.RefreshBrowser();
                        page.WaitForPortalSpinner();
                        page = new HomePage(driver);
                        page.WaitUntilSpinnerGone();

                        // The catalog title is now expected in a different form, which shows the
                        // default language was applied after the reload.
                        page.LeftPanel.WorkflowCatalog.AssertTitle("NACHAT' RABOTU",
                            "When 'Default Language' setting has value as 'Russian' and 'Language' setting is " +
                            "set to default value.");

                        // The flow is run again so that the buttons are read from a form rendered
                        // under the new language.
                        page.ListPageGridView.ExecuteActionForRow("SilverButtonsDiffrerentStylesTestFlow",
                            "Run Flow");
                        page.WaitUntilSpinnerGone();

                        dialog = new FormDialog(page);

                        silverButtons = dialog.GetComponentByID<SilverButton>("beac3df4-3322-4459-80f9-d668968fa88e");

                        nonTranslateSilverButton = dialog.GetComponentByID<SilverButton>(
                            "5b4d6b32-7f8e-4939-82e4-d02c251da2cf");

                        // Only the first button's expected text changes. The second still expects
                        // its default text, so translation is shown to apply to that button alone.
                        silverButtons.AssertUntilTextMatch("knopka", "Fail: Correct text is not displayed on " +
                            "translatedButton, when 'Default Language' setting has value as 'Russian' " +
                            "and 'Language' setting is set to default value.");

                        nonTranslateSilverButton.AssertUntilTextMatch("Button", "Fail: Correct text is not " +
                            "displayed on nonTranslatedButton, when 'Default Language' setting has value as " +
                            "'Russian' and 'Language' setting is set to default value.");

                        // Translation is turned off while the default language stays Russian, and
                        // the dialog is closed and checked again before the next reload.
                        portal.Translation = TranslateStrings.No;
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                        dialog.Close();

                        FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(),
                            "Fail: Form dialog does not gets closed after clicking on its cross icon.");

                        page.RefreshBrowser();
                        page.WaitForPortalSpinner();
                        page = new HomePage(driver);
                        page.WaitUntilSpinnerGone();

                        // The catalog title is expected to return to its default text, yet both
                        // buttons keep the same expected texts as in the Russian phase.
                        page.LeftPanel.WorkflowCatalog.AssertTitle("START WORKFLOW", "When 'Default Language' setting has value as 'Russian' and 'Language' setting is set to 'No'.");

                        page.ListPageGridView.ExecuteActionForRow("SilverButtonsDiffrerentStylesTestFlow", "Run Flow");
                        page.WaitUntilSpinnerGone();

                        dialog = new FormDialog(page);

                        silverButtons = dialog.GetComponentByID<SilverButton>("beac3df4-3322-4459-80f9-d668968fa88e");

                        nonTranslateSilverButton = dialog.GetComponentByID<SilverButton>("5b4d6b32-7f8e-4939-82e4-d02c251da2cf");

                        silverButtons.AssertUntilTextMatch("knopka", "Fail: Correct text is not displayed on translatedButton, when 'Default Language' setting has value as 'Russian' and 'Language' setting is set to 'No'.");

                        nonTranslateSilverButton.AssertUntilTextMatch("Button", "Fail: Correct text is not displayed on nonTranslatedButton, when 'Default Language' setting has value as 'Russian' and 'Language' setting is set to 'No'.");
                    }
                    finally
                    {
                        // Both language settings are restored and saved in one call, even if any
                        // phase failed partway.
                        portal.DefaultLanguage = language;
                        portal.Translation = translation;
                        ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    }
                });
        }//End

    }//Class End

}//Namespace End
