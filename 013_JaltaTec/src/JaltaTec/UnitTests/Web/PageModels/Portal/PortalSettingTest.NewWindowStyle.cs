/*
 * Checks that the portal's New Window Style setting controls how a folder opened in a new window
 * from a navigate button is displayed. The test reads the portal settings, then runs seven rounds
 * in one browser session: save a style, reload the home page, click the button, move to the new
 * window, and check both its 'chrome' URL parameter and whether the header, breadcrumb and left
 * panel show. The first round uses whatever value is already stored and expects it to yield 'Off'.
 * A finally block saves the captured original style again, whatever the outcome.
 */
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Each round matches one setting to one visibility pattern (header, breadcrumb, left
        /// panel): stored value giving Off is hidden/hidden/hidden, Small is shown/hidden/hidden,
        /// TopBarOnly is shown/shown/hidden, NoTopBarHasFolderTree is hidden/hidden/shown,
        /// TopBarFolderTreeCollapsed is shown/shown/hidden, None is shown/shown/shown,
        /// NoTopBarFolderTreeCollapsed is hidden/hidden/hidden.
        /// </summary>
        [Test]
        public void NewWindowStyle()
        {
            // The same settings object is changed and saved in every round and restored in the
            // finally block, so it is read once before the browser session starts.
            var portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // Captured before any change so the finally block can put back the exact value the
            // portal had.
            var style = portal.NewWindowStyle;

            // All browser steps run inside this callback with the supplied driver; the settings
            // read and the restore value sit outside it so the finally block can reach them.
            WebTestRunner.RunTest(driver =>
            {
                // The try covers every round, so an assertion failure in any of them still reaches
                // the restore in the finally block.
                try
                {
                    HomePage homePage;

                    // Opens the home page on the page identified by this fixed ID; the same button
                    // ID is looked up in every round, so that page must hold that button.
                    homePage = new HomePage(driver, "b9c80a67-ef19-11e9-9ca1-902b34b3f4ae", "Button");
                    // Waits for the portal's loading spinner so the button lookup does not run
                    // against a page still being built.
                    homePage.WaitForPortalSpinner();
                    var button = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                    // Set after every lookup, since each round works with a newly obtained button
                    // object.
                    button.ButtonType = ButtonType.Button;
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Navigate button is not loaded on the page.");
                    button.Click();

                    // The click opens the folder in a new window; the driver moves to it, and the
                    // returned page is later used to close that window.
                    var newWindowPage = button.SwitchToNextWindow();
                    // The 'chrome' query value in the new window's URL is how the chosen style
                    // reaches the page, so it is checked before the visible layout.
                    var chromeValue = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "chrome");
                    FrameworkUnitTestAssertion.Assert(chromeValue == "Off", $"Fail: 'chrome' URL parameter does not has correct value after clicking on navigate button which opens folder in new window when 'New Window Style' setting has default value, expected value as 'Off' but getting '{chromeValue}'");
                    // A new page model bound to the driver, which now points at the new window, so
                    // the layout checks below read that window and not the original.
                    homePage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is displayed on new window when 'New Window Style' setting has default value(Off).");
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is displayed on new window when 'New Window Style' setting has default value(Off).");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is displayed on new window when 'New Window Style' setting has default value(Off).");

                    // Saved before the new window is closed and the original page reloaded, so the
                    // next click picks up the new style.
                    portal.NewWindowStyle = ChromeSetting.Small;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    // Closed while the driver still points at it; the returned page from the
                    // switch is the handle used for this.
                    newWindowPage.Close();
                    // Returns the driver to the original window, leaving one window open for the
                    // next round's switch.
                    button.SwitchBack();

                    // This homePage was built for the new window, but the call runs after
                    // SwitchBack, so the reload acts on the window the driver now points at.
                    homePage.RefreshBrowser();
                    // Rebuilt after the reload, since the models and elements from before the
                    // refresh belong to the old page load.
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    // Looked up again after the reload instead of reusing the old button, which
                    // belonged to the page before the refresh.
                    button = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                    button.ButtonType = ButtonType.Button;
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Navigate button is not loaded on the page.");
                    button.Click();

                    newWindowPage = button.SwitchToNextWindow();
                    chromeValue = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "chrome");
                    // Worked example: after saving Small the URL must carry chrome=Small; any
                    // other value, including a missing parameter, fails here with the value
                    // actually found.
                    FrameworkUnitTestAssertion.Assert(chromeValue == "Small", $"Fail: 'chrome' URL parameter does not has correct value after clicking on navigate button which opens folder in new window when 'New Window Style' setting has value as 'Small' but getting value as '{chromeValue}'");
                    homePage = new HomePage(driver);
                    // In the Small style only the header shows; the breadcrumb and left panel must
                    // stay hidden.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is not displayed on new window when 'New Window Style' setting has value as 'Small'.");
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is displayed on new window when 'New Window Style' setting has value as 'Small'.");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is displayed on new window when 'New Window Style' setting has value as 'Small'.");

                    // Same save, close, switch back and reload sequence as before, now for
                    // TopBarOnly, which adds the breadcrumb to the header.
                    portal.NewWindowStyle = ChromeSetting.TopBarOnly;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    newWindowPage.Close();
                    button.SwitchBack();

                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    button = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                    button.ButtonType = ButtonType.Button;
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Navigate button is not loaded on the page.");
                    button.Click();

                    newWindowPage = button.SwitchToNextWindow();
                    chromeValue = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "chrome");
                    // The expected parameter text matches the setting name, while the message uses
                    // the spaced label 'Top Bar Only'.
                    FrameworkUnitTestAssertion.Assert(chromeValue == "TopBarOnly", $"Fail: 'chrome' URL parameter does not has correct value after clicking on navigate button which opens folder in new window when 'New Window Style' setting has value as 'Top Bar Only' but getting value as '{chromeValue}'");
                    homePage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is not displayed on new window when 'New Window Style' setting has value as 'Top Bar Only'.");
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not displayed on new window when 'New Window Style' setting has value as 'Top Bar Only'.");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is displayed on new window when 'New Window Style' setting has value as 'Top Bar Only'.");

                    // NoTopBarHasFolderTree flips the pattern: header and breadcrumb hidden, left
                    // panel shown.
                    portal.NewWindowStyle = ChromeSetting.NoTopBarHasFolderTree;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    newWindowPage.Close();
                    button.SwitchBack();

                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    button = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                    button.ButtonType = ButtonType.Button;
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Navigate button is not loaded on the page.");
                    button.Click();

                    newWindowPage = button.SwitchToNextWindow();
                    chromeValue = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "chrome");
                    // Each round checks the URL first, so a wrong style value is reported as such
                    // before any layout assertion runs.
                    FrameworkUnitTestAssertion.Assert(chromeValue == "NoTopBarHasFolderTree", $"Fail: 'chrome' URL parameter does not has correct value after clicking on navigate button which opens folder in new window when 'New Window Style' setting has value as 'No Top Bar - Has Folder Tree' but getting value as '{chromeValue}'");
                    homePage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is displayed on new window when 'New Window Style' setting has value as 'No Top Bar - Has Folder Tree'.");
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is displayed on new window when 'New Window Style' setting has value as 'No Top Bar - Has Folder Tree'.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is not displayed on new window when 'New Window Style' setting has value as 'No Top Bar - Has Folder Tree'.");

                    // With TopBarFolderTreeCollapsed the header and breadcrumb show and the left
                    // panel must report not displayed, which the message treats as collapsed.
                    portal.NewWindowStyle = ChromeSetting.TopBarFolderTreeCollapsed;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    newWindowPage.Close();
                    button.SwitchBack();

                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    button = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                    button.ButtonType = ButtonType.Button;
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Navigate button is not loaded on the page.");
                    button.Click();

                    newWindowPage = button.SwitchToNextWindow();
                    chromeValue = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "chrome");
                    FrameworkUnitTestAssertion.Assert(chromeValue == "TopBarFolderTreeCollapsed", $"Fail: 'chrome' URL parameter does not has correct value after clicking on navigate button which opens folder in new window when 'New Window Style' setting has value as 'Top Bar - Folder Tree Collapsed' but getting value as '{chromeValue}'");
                    homePage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is not displayed on new window when 'New Window Style' setting has value as 'Top Bar - Folder Tree Collapsed'.");
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not displayed on new window when 'New Window Style' setting has value as 'Top Bar - Folder Tree Collapsed'.");
                    // Collapsed is checked only as not displayed, so this round's panel check is
                    // the same as for TopBarOnly.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is not collapsed on new window when 'New Window Style' setting has value as 'Top Bar - Folder Tree Collapsed'.");

                    // None is the one style where all three parts must be displayed.
                    portal.NewWindowStyle = ChromeSetting.None;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    newWindowPage.Close();
                    button.SwitchBack();

                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    button = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                    button.ButtonType = ButtonType.Button;
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Navigate button is not loaded on the page.");
                    button.Click();

                    newWindowPage = button.SwitchToNextWindow();
                    chromeValue = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "chrome");
                    // The parameter text here is literally None, the only round where header,
                    // breadcrumb and left panel must all appear.
                    FrameworkUnitTestAssertion.Assert(chromeValue == "None", $"Fail: 'chrome' URL parameter does not has correct value after clicking on navigate button which opens folder in new window when 'New Window Style' setting has value as 'None' but getting value as '{chromeValue}'");
                    homePage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is not displayed on new window when 'New Window Style' setting has value as 'None'.");
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not displayed on new window when 'New Window Style' setting has value as 'None'.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is not displayed on new window when 'New Window Style' setting has value as 'None'.");

                    // Last round: NoTopBarFolderTreeCollapsed must hide all three parts, the same
                    // visible result as the first round's Off.
                    portal.NewWindowStyle = ChromeSetting.NoTopBarFolderTreeCollapsed;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    newWindowPage.Close();
                    button.SwitchBack();

                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    button = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                    button.ButtonType = ButtonType.Button;
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Navigate button is not loaded on the page.");
                    button.Click();

                    newWindowPage = button.SwitchToNextWindow();
                    chromeValue = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "chrome");
                    // No reload follows this round; the new window stays open when the callback
                    // ends and only the setting is restored.
                    FrameworkUnitTestAssertion.Assert(chromeValue == "NoTopBarFolderTreeCollapsed", $"Fail: 'chrome' URL parameter does not has correct value after clicking on navigate button which opens folder in new window when 'New Window Style' setting has value as 'No Top Bar - Folder Tree Collapsed' but getting value as '{chromeValue}'");
                    homePage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is displayed on new window when 'New Window Style' setting has value as 'No Top Bar - Folder Tree Collapsed'.");
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is displayed on new window when 'New Window Style' setting has value as 'No Top Bar - Folder Tree Collapsed'.");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is displayed on new window when 'New Window Style' setting has value as 'No Top Bar - Folder Tree Collapsed'.");
                }
                finally
                {
                    // Runs on success and on any failed assertion, putting back the value read
                    // before the first round.
                    portal.NewWindowStyle = style;
                    // The restored value must be saved to take effect, like each change in the
                    // rounds; without this, later tests would see the last tested style.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }
    }
}
