/*
 * Uses WebTestRunner to drive a browser through the App Store part and check it. BasicTest opens
 * one folder page and fetches six parts by fixed component IDs. It then checks loading, help text,
 * enabled and visible state, title bar size and visibility, and part type across those parts.
 * DetailsPage follows one user path through the App Store page: the Applications tab, an app's
 * details page and install dialog, a return to the folder, then the Modules tab with details
 * dialogs for an uninstalled and an installed module. It ends on the List page's grid. Each step
 * relies on the screen the step before it left open, so the HomePage model is rebuilt after the
 * back navigation and after moving to the List page.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data
{
    /// <summary>
    /// Files these tests under the "Page Controls" category and marks the class as an NUnit
    /// fixture; BaseUnitTest is its base.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class AppStorePartTest : BaseUnitTest
    {
        /// <summary>
        /// Folder resource ID that BasicTest opens; the "AppStorePage" page inside it holds every
        /// part that BasicTest looks up.
        /// </summary>
        private const string APPSTOREPART_FOLDER_ID = "af2896f3-0363-11e9-a38d-902b34bb47a3";

        [Test]
        public void BasicTest()
        {
            // The test body is a lambda that WebTestRunner.RunTest runs with a driver, and every
            // page model below is built from that driver.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the named page in the folder; waiting for the portal spinner comes before
                // any part lookup, so the parts are read only once loading has finished.
                HomePage page = new HomePage(driver, APPSTOREPART_FOLDER_ID, "AppStorePage");
                page.WaitForPortalSpinner();

                // Each ID picks out one instance of the part, and the checks below expect each
                // instance to show a particular property setting, such as chromeless, small title
                // bar or child part type.
                var RegularAppStorePart = page.GetComponentByID<AppStorePart>("c854e6b5-00f8-4f05-a595-6d14cb37f657");
                var ChromelessAppStorePart = page.GetComponentByID<AppStorePart>("8cf5786e-fa59-4910-b87d-d3f1776016db");
                var AppStorePartWithTitleBar = page.GetComponentByID<AppStorePart>("a026945f-d3c6-47b3-b0f3-41e784d9c7e8");
                var AppStorePartWithHideTitleBarAsTrue = page.GetComponentByID<AppStorePart>("f6c729e1-210c-44dc-b5a5-4d6af33164a8");
                var AppStorePartWithHideTitleBarAsFalse = page.GetComponentByID<AppStorePart>("25f13fb5-7d9f-4112-b9fa-6e2d316a3a27");
                var AppStorePartAsChild = page.GetComponentByID<AppStorePart>("2ac1bcb2-7fb0-4751-b544-08a0dfa73b99");

                // Asserting IsLoaded first means a later property failure points to the property
                // rather than to a part that never rendered.
                FrameworkUnitTestAssertion.Assert(RegularAppStorePart.IsLoaded, "InitiallyEnableAndVisibleAppStorePart is not loaded on page");
                FrameworkUnitTestAssertion.Assert(ChromelessAppStorePart.IsLoaded, "InitiallyEnableAndVisibleAppStorePart is not loaded on page");
                FrameworkUnitTestAssertion.Assert(AppStorePartWithTitleBar.IsLoaded, "InitiallyEnableAndVisibleAppStorePart is not loaded on page");
                FrameworkUnitTestAssertion.Assert(AppStorePartWithHideTitleBarAsFalse.IsLoaded, "InitiallyEnableAndVisibleAppStorePart is not loaded on page");
                FrameworkUnitTestAssertion.Assert(AppStorePartAsChild.IsLoaded, "InitiallyEnableAndVisibleAppStorePart is not loaded on page");

                //Help Message Assertion
                FrameworkUnitTestAssertion.Assert(RegularAppStorePart.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message on the Auto Store Part does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + RegularAppStorePart.HelpMessage + "'");


                //Part visible and enable assertion
                FrameworkUnitTestAssertion.Assert(AppStorePartWithTitleBar.IsEnable == false, "AutoStorePart is enable, even after setting 'Initially Enable' property as false");
                // Enabled state is checked both ways: the part looked up as
                // AppStorePartWithTitleBar must be disabled and the regular one enabled, so a part
                // that is always enabled or always disabled fails.
                FrameworkUnitTestAssertion.Assert(RegularAppStorePart.IsEnable == true, "AutoStorePart is not enable, even after setting 'Initially Enable' property as true");

                // Visibility is checked the same way: the part under the
                // AppStorePartWithHideTitleBarAsTrue ID must be hidden, while the regular part
                // must be visible.
                FrameworkUnitTestAssertion.Assert(AppStorePartWithHideTitleBarAsTrue.IsVisible == false, "AppStorePart is visible, even after setting 'Initially Visible' property as false");
                FrameworkUnitTestAssertion.Assert(RegularAppStorePart.IsVisible == true, "Fail: AppStorePart is not visible, even after setting 'Initially Visible' property as true");

                //Title Bar Size Assertion
                FrameworkUnitTestAssertion.Assert(AppStorePartWithTitleBar.Header.IsTitleBarSmall, "Fail: AppStorePart does not obey 'Use Small TitleBar' property as true");
                // Adds a style check to the boolean IsTitleBarSmall flag on the line above; it is
                // repeated with TitleBarStyle.Large for the regular part.
                AppStorePartWithTitleBar.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!RegularAppStorePart.Header.IsTitleBarSmall, "Fail: AppStorePart does not obey 'Use Small TitleBar' property as false");
                // A regular part is expected to have a large title bar, the opposite of the part
                // checked on the lines above.
                RegularAppStorePart.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                //Title Bar Visibility Assertion
                FrameworkUnitTestAssertion.Assert(!RegularAppStorePart.Header.IsTitleBarHidden, "Fail: TitleBar on AppStorePartWithHideTitleBarAsFalse is not visible, even after passing No to its 'Hide TitleBar' property.");
                // The title bar on the part fetched as AppStorePartWithHideTitleBarAsFalse must
                // report hidden, while the regular part's title bar must not.
                FrameworkUnitTestAssertion.Assert(AppStorePartWithHideTitleBarAsFalse.Header.IsTitleBarHidden, "Fail: TitleBar on AppStorePartWithHideTitleBarAsTrue is visible, even after passing Yes to its 'Hide TitleBar' property.");

                //Assertion of Part Type
                FrameworkUnitTestAssertion.Assert(RegularAppStorePart.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for AppStorePart");
                FrameworkUnitTestAssertion.Assert(AppStorePartWithTitleBar.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for AppStorePart");
                FrameworkUnitTestAssertion.Assert(AppStorePartAsChild.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for AppStorePart");
                FrameworkUnitTestAssertion.Assert(ChromelessAppStorePart.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for AppStorePart");
            });
        }

        [Test]
        public void DetailsPage()
        {
            // One long scenario: each block below starts from the screen the previous block left
            // open, so the blocks cannot be reordered or run alone.
            WebTestRunner.RunTest((driver) =>
            {
                // The literal folder ID and the "App Store" page name are passed as they stand to
                // open the App Store page.
                HomePage page = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "App Store");
                page.WaitForPortalSpinner();

                // Instantiating preconfigured App Store part in My Apps Folder resource
                var AppStorePart = page.GetComponentByID<AppStorePart>("a744b7cb-e040-4b9b-ad1b-226662cc3f0b");

                FrameworkUnitTestAssertion.Assert(AppStorePart.IsLoaded, "Fail: App store part is not loaded on the 'App Store' page of 'My Apps' folder");
                // Applications is expected to be the tab selected by default, before any tab is
                // switched.
                FrameworkUnitTestAssertion.Assert(AppStorePart.IsTabSelected("Applications"), "Fail: 'Applications' tab is not selected by default on the 'App Store' page of 'My Apps' folder.");

                // For each app, presence of the card is asserted before its description, so a
                // missing card fails on the clearer message.
                FrameworkUnitTestAssertion.Assert(AppStorePart.HasAppOrModule("Employee Onboarding"), "Fail: 'Employee Onboarding' app is not present on the 'App Store' page of 'My Apps' folder.");
                FrameworkUnitTestAssertion.Assert(AppStorePart.HasDescription("Employee Onboarding"), "Fail: Description is not displayed for 'Employee Onboarding' application.");

                FrameworkUnitTestAssertion.Assert(AppStorePart.HasAppOrModule("Projects"), "Fail: 'Projects' app is not present on the 'App Store' page of 'My Apps' folder.");
                FrameworkUnitTestAssertion.Assert(AppStorePart.HasDescription("Projects"), "Fail: Description is not displayed for 'Projects' application.");

                // Card sizes are compared for equality instead of against a fixed value, so the
                // check holds whatever the layout size is, provided both cards match.
                FrameworkUnitTestAssertion.Assert(AppStorePart.GetAppOrModuleSize("Projects") == AppStorePart.GetAppOrModuleSize("Employee Onboarding"), "Fail: App cards with description and empty description does not has the same size.");

                // Opening the details for an app navigates away from the folder page; the spinner
                // wait comes before the AppDetailsPage model is built on top of the current page.
                AppStorePart.Details("Employee Onboarding");

                page.WaitUntilSpinnerGone();
                var App_Details_Page = new AppDetailsPage(page);


                //Assertion of Navigation
                page.TopBar.NavigationBar.AssertBreadCrumbPath("My Apps>App Details", "Fail: After clicking on the Details button of the app, 'App Details' page is not loaded.");

                //Assertion of Title
                App_Details_Page.AssertTitle("Employee Onboarding", "Fail: Not getting correct title on the 'App Details' page for the app.");
                // The details page is checked for navigation path, title and description before
                // any of its buttons are used.
                FrameworkUnitTestAssertion.Assert(App_Details_Page.HasDescription(), "Fail: Description is not displayed on the 'App Details' page.");

                // Clicking Install opens a dialog, and the dialog model is found by its title text
                // "Install Employee Onboarding".
                App_Details_Page.Install.Click();
                var installDialog = new PropertyGridDialog(App_Details_Page, "Install Employee Onboarding");

                // Only the presence of the "New App Name" editor is checked; the dialog is closed
                // without installing anything.
                FrameworkUnitTestAssertion.Assert(installDialog.PropertyGrid.HasEditorByDataLabel("New App Name"), "Fail: 'New App Name' field is not displayed on the install app dialog.");
                installDialog.Close();
                // Closing is confirmed before going back, so the back action is not sent while the
                // dialog is still open.
                FrameworkUnitTestAssertion.Assert(installDialog.IsDialogClosed(), "Fail: Install app dialog does not get close after closing it.");

                // Back returns to the My Apps folder; the wait for the spinner keeps the next page
                // model from reading the old screen.
                App_Details_Page.Back();
                page.WaitUntilSpinnerGone();
                
                // The HomePage model is rebuilt from the driver alone, with no folder or page
                // name, so it describes whatever page is now shown.
                page = new HomePage(driver);
                //Assertion of Navigation
                page.TopBar.NavigationBar.AssertBreadCrumbPath("My Apps", "Fail: After clicking on the back button on the 'App Details' page, not navigated to the 'My Apps' Folder.");
                string activePage = page.TopBar.NavigationBar.ActivePage;
                // NavigationBar.ActivePage is compared to the upper-case form "APP STORE", not to
                // the "App Store" name used to open the page.
                FrameworkUnitTestAssertion.Assert(activePage == "APP STORE", "Fail: 'App Store' page is not loaded when clicked on the back button on the 'App Details' page, getting actual page as " + activePage);


                // Checking Modules on the module page
                page = new HomePage(driver);
                // The part is looked up again by the same ID from the new page model, not reused
                // from before the navigation.
                AppStorePart = page.GetComponentByID<AppStorePart>("a744b7cb-e040-4b9b-ad1b-226662cc3f0b");

                FrameworkUnitTestAssertion.Assert(AppStorePart.IsLoaded, "Fail: App store part is not loaded on the 'App Store' page of 'My Apps' folder");
                // After returning, the Applications tab must again be the default before the test
                // switches to Modules.
                FrameworkUnitTestAssertion.Assert(AppStorePart.IsTabSelected("Applications"), "Fail: 'Applications' tab is not selected by default on the 'App Store' page of 'My Apps' folder.");

                AppStorePart.SwitchToTab("Modules");
                // This wait goes through the static WebTestsHelper with the driver, not the page
                // model, before the selected tab is read.
                WebTestsHelper.WaitForSpinner(driver);
                FrameworkUnitTestAssertion.Assert(AppStorePart.IsTabSelected("Modules"), "Fail: 'Modules' tab is not selected after clicking on it on the 'App Store' page of 'My Apps' folder.");

                FrameworkUnitTestAssertion.Assert(AppStorePart.HasAppOrModule("AzureServices"), "Fail: 'AzureServices' module is not present on the 'App Store' page of 'My Apps' folder.");
                FrameworkUnitTestAssertion.Assert(AppStorePart.HasDescription("AzureServices"), "Fail: Description is not displayed for 'AzureServices' module.");

                FrameworkUnitTestAssertion.Assert(AppStorePart.HasAppOrModule("MongoDB"), "Fail: 'MongoDB' module is not present on the 'App Store' page of 'My Apps' folder.");
                FrameworkUnitTestAssertion.Assert(AppStorePart.HasDescription("MongoDB"), "Fail: Description is not displayed for 'MongoDB' module.");

                // The same equal-size rule used for app cards is applied to module cards.
                FrameworkUnitTestAssertion.Assert(AppStorePart.GetAppOrModuleSize("MongoDB") == AppStorePart.GetAppOrModuleSize("AzureServices"), "Fail: Module cards with description and with empty description does not has the same size.");

                // AzureServices must not be installed yet; this is the only installed check that
                // passes a second argument, 2.
                FrameworkUnitTestAssertion.Assert(!AppStorePart.IsAppOrModuleInstalled("AzureServices", 2), "Fail: 'AzureServices' module is installed by default.");
                AppStorePart.Details("AzureServices");
                // The Details call opens a dialog rather than a page, so a ModuleDetailsDialog is
                // built on the same page model and no spinner wait is needed.
                ModuleDetailsDialog Module_Details = new ModuleDetailsDialog(page, "AzureServices");
                FrameworkUnitTestAssertion.Assert(Module_Details.HasDescription(), "Fail: Description is not displayed on the Module Details dialog for 'AzureServices' module.");
                // For a module that is not installed, the Install button must be shown; the
                // UnitTests module further down is checked for the opposite.
                FrameworkUnitTestAssertion.Assert(Module_Details.IsInstallButtonDisplayed, "Fail: Install button is not displayed on the Module Details dialog on AzureServices which is not installed.");
                Module_Details.Close();
                // The dialog must close before the next module card is used, because the card is
                // clicked on the page underneath.
                FrameworkUnitTestAssertion.Assert(Module_Details.IsDialogClosed(), "Fail: Module Details dialog does not get close after closing it.");


                // UnitTests is checked for a description and for being installed; unlike the other
                // cards, its presence is not asserted on its own.
                FrameworkUnitTestAssertion.Assert(AppStorePart.HasDescription("UnitTests"), "Fail: Description is not displayed for 'UnitTests' module.");

                FrameworkUnitTestAssertion.Assert(AppStorePart.IsAppOrModuleInstalled("UnitTests"), "Fail: 'UnitTests' module is not installed.");
                AppStorePart.Details("UnitTests");
                // A new dialog model replaces the closed one, found by the title "UnitTests".
                Module_Details = new ModuleDetailsDialog(page, "UnitTests");
                FrameworkUnitTestAssertion.Assert(Module_Details.HasDescription(), "Fail: Description is not displayed on the Module Details dialog for 'UnitTests' module.");
                // For an installed module, the Install button must not be shown.
                FrameworkUnitTestAssertion.Assert(!Module_Details.IsInstallButtonDisplayed, "Fail: Install button is displayed on the Module Details dialog on UnitTests which is already installed.");
                Module_Details.Close();
                FrameworkUnitTestAssertion.Assert(Module_Details.IsDialogClosed(), "Fail: Module Details dialog does not get close after closing it.");

                // Navigates to the List page of the same folder and waits for the spinner before
                // reading the active page.
                page.TopBar.NavigationBar.ClickOnPage("List");
                page.WaitUntilSpinnerGone();

                activePage = page.TopBar.NavigationBar.ActivePage;
                // Upper-casing "List" gives "LIST", the form ActivePage is compared against, as
                // with "APP STORE" earlier.
                String page_name = "List".ToUpper();
                FrameworkUnitTestAssertion.Assert(activePage == page_name, "Fail: '"+page_name+"' page is not loaded when navigating on it, getting actual page as " + activePage);

                // The page model is rebuilt once more for the List page before its report viewer
                // part is looked up by ID.
                page = new HomePage(driver);
                var reportview = page.GetComponentByID<PageModels.Report.ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // The viewer is switched to Grid mode before GridView is read, so the row check
                // runs against the grid layout.
                reportview.ReportViewer.ReportViewMode = PageModels.Report.ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportview.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded.");
                // The "App Details" page that was opened earlier must not show up as a row in the
                // folder's list grid.
                FrameworkUnitTestAssertion.Assert(!reportview.ReportViewer.GridView.IsRowPresent("App Details"), "Fail: 'App Details' folder is displayed on list page of 'My Apps' folder.");
            });
        }
    }
}
