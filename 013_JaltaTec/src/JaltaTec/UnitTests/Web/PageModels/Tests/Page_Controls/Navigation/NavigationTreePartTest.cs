/*
 * Selenium-driven UI tests that open a portal test page and check how its navigation tree parts
 * render and navigate. Each test runs inside WebTestRunner.RunTest, which passes a browser driver
 * to the lambda. The test then builds a HomePage from a folder ID and page name, and looks up each
 * part by its component ID. BasicTest is one ordered script that shares browser state: clicks
 * either move the current window to another folder or open a new window, so each step has to
 * restore the test page or parent window before the next part is looked up. BasicPropertyTest only
 * reads the page, asserting part type, help text, visibility, enablement, title bar and CSS on
 * seven differently configured parts.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Navigation
{
    /// <summary>
    /// The category groups these tests under "Page Controls", and TestFixture lets NUnit discover
    /// the class; each test launches its own page, so neither test depends on the other having run.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class NavigationTreePartTest : BaseUnitTest
    {
        /// <summary>
        /// Checks size, root nodes and the three navigation behaviours in a fixed order, because
        /// later steps assume the browser is back on the test page after each navigation.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Everything inside the lambda uses the driver supplied by the runner, so all waits,
            // clicks and window switches act on that single browser session.
            WebTestRunner.RunTest((driver) =>
            { 
                //Launching UI test page
                HomePage testPage = new HomePage(driver, "eded9c5c-061c-11ea-97dc-902b34399dbf", "SizeAndNavigationTreeSectionPropertyTestPage");
                // The page has to finish loading before GetComponentByID can find the parts, so
                // each load or navigation in this test is followed by a spinner wait with a
                // 10-second limit.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //Verifying where visual properties are applied or not on 'navigationTreeWithSizeAndNavigationMode'
                NavigationTreePart navigationTree = testPage.GetComponentByID<NavigationTreePart>("bd6208bd-875c-4216-83af-daaca6a2b822");
                // The expected height of 180 and width of 700 must match the Size settings of this
                // part on the test page; changing those settings means changing these literals and
                // their messages.
                FrameworkUnitTestAssertion.Assert(navigationTree.Size.Height  == 180, $"Fail: NavigationTreePart is not loaded in given height. Given height '180', loaded in height '{navigationTree.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(navigationTree.Size.Width == 700, $"Fail: NavigationTreePart is not loaded in given width. Given width '700', loaded in width '{navigationTree.Size.Width}'");

                // The root node must be present before it can be clicked below; the second
                // argument is passed through unchanged to HasRootNode.
                FrameworkUnitTestAssertion.Assert(navigationTree.FolderTree.HasRootNode("Unit Tests",5),"Fail: 'Unit Tests' root node is not displayed on navigation tree.");
                // With 'On Node Click' mode there should be no separate navigation button, since
                // clicking a node is itself the navigation.
                FrameworkUnitTestAssertion.Assert(!navigationTree.IsNavigationButtonDisplayed, "Fail: Navigation Button is displayed after selecting 'On Node Click' option for 'Navigation Mode' property.");

                //Clicking on 'Unit Tests' root node on 'navigationTreeWithSizeAndNavigationMode' and verifying it navigate to that folder
                navigationTree.FolderTree.Click("Unit Tests");
                // The click navigates the current window rather than opening a new one, so the
                // test waits for the spinner and then checks the breadcrumb of the same page.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The breadcrumb should show only "Unit Tests", which confirms that the click
                // opened that root folder.
                testPage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests", "Fail: Bread Crumb path is not matching, not navigated to 'Unit Tests' folder after clicking on it.");

                //Navigate back to UI test page 'SizeAndNavigationTreeSectionPropertyTestPage'
                testPage.NavigateBack();
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // After going back, the full breadcrumb path confirms the test page is loaded
                // again. This matters because the component IDs looked up next exist only on that
                // page.
                testPage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing>Page Controls>Navigation Tree Part", "Fail: Bread Crumb path is not matching, not navigated to SizeAndNavigationTreeSectionPropertyTestPage after navigating back.");


                //Verifying 'On Node Click'  navigation mode applies on 'navigationTreeWithOnNodeClickNavigationMode'
                NavigationTreePart onNodeClickModeNavigationTree = testPage.GetComponentByID<NavigationTreePart>("15490c53-d1a7-4c80-a81d-2bcce1bd403c");
                // This part, set to 'On Node Click', opens its target in a new window, which is
                // why the click is followed by a window switch instead of a spinner wait.
                FrameworkUnitTestAssertion.Assert(onNodeClickModeNavigationTree.FolderTree.HasRootNode("User Test Folder", 5), "Fail: 'User Test Folder' root node is not displayed on navigation tree.");
                onNodeClickModeNavigationTree.FolderTree.Click("User Test Folder");

                //Switching to new window of 'Star User Dashboard' page
                NewWindowPage newWindow = onNodeClickModeNavigationTree.SwitchToNextWindow();

                //Getting folder id query parameter from URL of 'Star User Dashboard' page
                string folderID = WebTestsHelper.GetUrlParameterValue(newWindow.GetCurrentURL(), "FolderId");
                // The FolderId query parameter read from the new window's URL must equal the
                // folder ID used in this literal; the message repeats the same value, so the two
                // need to change together.
                FrameworkUnitTestAssertion.Assert(folderID == "70381b25-c2cd-11e7-9c12-902b34b80ee3", $"Fail: After clicking on 'User Test Folder' not navigated on it in new window, expected folder id in URL as '70381b25-c2cd-11e7-9c12-902b34b80ee3' but getting'{folderID}'");

                //Closing new window of 'Star User Dashboard' page and switching back to parent window of 'SizeAndNavigationTreeSectionPropertyTestPage' page
                newWindow.Close();
                // Once the child window is closed, control has to return to the parent window, or
                // the spinner wait and the next lookups would run against a closed handle.
                onNodeClickModeNavigationTree.SwitchBack();
                // This uses WaitUntilSpinnerGone rather than the timed WaitForPortalSpinner used
                // elsewhere in the test.
                testPage.WaitUntilSpinnerGone();

                //Verifying 'On Button Click' navigation mode applies on 'navigationTreeWithOnButtonClickNavigationMode'
                NavigationTreePart onButtonClickModeNavigationTree = testPage.GetComponentByID<NavigationTreePart>("a350a42b-fe84-468f-a273-254012551953");
                // The arguments after "Inbox" are passed straight to IsNodeVisible; the assertion
                // only needs the node to be visible before it is selected.
                FrameworkUnitTestAssertion.Assert(onButtonClickModeNavigationTree.FolderTree.IsNodeVisible("Inbox", true, 5, false), "Fail: Unable to find Inbox on the navigation tree part");

                //Clicking on 'Inbox' root node and clicking on navigation button from 'navigationTreeWithOnButtonClickNavigationMode'
                onButtonClickModeNavigationTree.FolderTree.Click("Inbox");
                // In 'On Button Click' mode, clicking a node only selects it. The assertion checks
                // the selection through the nested NavigationTree.FolderTree, with 10 as its final
                // argument, before the button is pressed.
                onButtonClickModeNavigationTree.NavigationTree.FolderTree.AssertSelectedNode("Inbox", "Fail: 'Inbox' root node is not selected after clicking on it.", 10);
                onButtonClickModeNavigationTree.ClickOnNavigationButton();

                //Switching to new window of 'Inbox' folder and verifying it navigates to that folder
                newWindow = onNodeClickModeNavigationTree.SwitchToNextWindow();
                // The FolderId parameter is read from the new window's URL, the same way as for
                // the previous part.
                folderID = WebTestsHelper.GetUrlParameterValue(newWindow.GetCurrentURL(), "FolderId");
                // Here the expected FolderId is the literal "INBOX_FOLDER_ID" rather than a GUID,
                // so the check is an exact string comparison against that text.
                FrameworkUnitTestAssertion.Assert(folderID == "INBOX_FOLDER_ID", $"Fail: Not navigated to 'Inbox' folder when clicking on navigate button after selecting it, expected folder id in URL as 'INBOX_FOLDER_ID' but getting'{folderID}'");

                //Closing new window of 'Inbox' folder and switching back to parent window of 'SizeAndNavigationTreeSectionPropertyTestPage' page
                newWindow.Close();
                // The window switch happens before the next part lookup, so that the lookup runs
                // against the test page again.
                onNodeClickModeNavigationTree.SwitchBack();

                //Verifying 'Specify Root Folder' property applies on 'navigationTreeWithSpecifyRootFolder'
                NavigationTreePart specifyRootFolderNavigationTree = testPage.GetComponentByID<NavigationTreePart>("26a55114-803f-4acd-938f-1f5e19c4ece2");
                // The part's root folder is set to 'System' (as the assertion message says), so
                // the tree's roots should be exactly these nine child folders, listed in this
                // order.
                List<string> rootNodesName = new List<string> { "Administration", "Applications", "Designers", "Documentation", "Integrations", "Jobs and Events", "Security", "Settings", "System Data" };
                // The list is converted to an array because AssertRootNodes takes one, and the
                // final 5 is passed along unchanged.
                specifyRootFolderNavigationTree.NavigationTree.FolderTree.AssertRootNodes(rootNodesName.ToArray(), "Fail: Not getting expected root nodes, when passed 'System' to its 'Specify Root Folders' property.", 5);

                //Clicking on 'Administration' root node on 'navigationTreeWithSpecifyRootFolder' and clicking navigation button
                specifyRootFolderNavigationTree.FolderTree.Click("Administration");
                specifyRootFolderNavigationTree.NavigationTree.FolderTree.AssertSelectedNode("Administration", "Fail: 'Administration' root node is not selected after clicking on it.", 10);
                // The selection has to be confirmed before the button is checked, because this
                // part shows a navigation button and navigation only happens when that button is
                // clicked.
                FrameworkUnitTestAssertion.Assert(specifyRootFolderNavigationTree.IsNavigationButtonDisplayed, "Fail: Navigation Button is not displayed after selecting 'Show Navigation Button' option for 'Navigation Mode' property.");
                specifyRootFolderNavigationTree.ClickOnNavigationButton();
                // Unlike the earlier button click, this navigation stays in the current window, so
                // the test waits for the spinner instead of switching windows.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                //Verifying it navigates to 'Administration' folder
                testPage.TopBar.NavigationBar.AssertBreadCrumbPath("System>Administration", "Fail: Bread Crumb path is not matching, not navigated to 'Administration' folder when clicking on navigate button after selecting it.");

                //Verifying 'Administration' folder is navigated
                ReportViewerPart reportPartOfSystemFolderNavigatedFolder = testPage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Setting the view mode to Grid comes before the load check, because IsViewLoaded
                // is read from the GridView of the report viewer.
                reportPartOfSystemFolderNavigatedFolder.ReportViewer.ReportViewMode = PageModels.Report.ReportViewMode.Grid;
                // A report part that loads on the Administration page is further proof that the
                // navigation went to that folder, beyond what the breadcrumb shows.
                FrameworkUnitTestAssertion.Assert(reportPartOfSystemFolderNavigatedFolder.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report viewer of 'Administration' folder is not loaded.");
            });
        }

        /// <summary>
        /// This test changes nothing on the page: it looks up seven configured parts once and then
        /// reads their properties, so the assertions could run in any order.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // This test is self-contained: it launches its own test page in a new RunTest session
            // and does not rely on anything BasicTest left behind.
            WebTestRunner.RunTest((driver) =>
            {
                //Launching UI test page
                HomePage testPage = new HomePage(driver, "eded9c5c-061c-11ea-97dc-902b34399dbf", "BasicPropertyTestPage");
                // All seven GetComponentByID lookups below come after this wait, so the page has
                // to be fully loaded first.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                //Getting 'navigationTreeAsBaseContent'
                NavigationTreePart navigationTreeAsBaseContent = testPage.GetComponentByID<NavigationTreePart>("668b1f66-c44f-42f2-bb7c-e1e937403118");

                //Getting 'navigationTreeAsContainer'
                NavigationTreePart navigationTreeAsContainer = testPage.GetComponentByID<NavigationTreePart>("0813fc64-c3bd-4811-9703-864a74f2a329");

                //Getting 'navigationTreeInitiallyDisable'
                NavigationTreePart navigationTreeInitiallyDisable = testPage.GetComponentByID<NavigationTreePart>("d8697828-5244-4d18-8e0a-2140eac2d662");

                //Getting 'navigationTreeInitiallyHidden'
                NavigationTreePart navigationTreeInitiallyHidden = testPage.GetComponentByID<NavigationTreePart>("c4ae1b77-8c66-4e28-a8dd-4c613fd6c1f0");

                //Getting 'navigationTreeWithChromolessType'
                NavigationTreePart navigationTreeWithChromolessType = testPage.GetComponentByID<NavigationTreePart>("7433837c-dc51-4be7-8926-38bea43a67b1");

                //Getting 'navigationTreeWithSpecifyOnlyDecisionsDashboard'
                NavigationTreePart navigationTreeWithSpecifyOnlyDecisionsDashboard = testPage.GetComponentByID<NavigationTreePart>("de561bbe-7564-4c7b-abbd-54e51d5a1f31");

                //Getting 'navigationTreeWithStyle'
                NavigationTreePart navigationTreeWithStyle = testPage.GetComponentByID<NavigationTreePart>("53fa9658-fc3c-4c35-ab0a-c8b3ad40c346");

                //Verifying 'Part Type' properties value of 'navigationTreeAsBaseContent' 'navigationTreeAsContainer' 'navigationTreeInitiallyDisable' 'navigationTreeWithChromolessType'
                FrameworkUnitTestAssertion.Assert(navigationTreeAsBaseContent.IsPartTypeMatching("BaseContent"),"Fail: Part type is not matched with Expected Part type for navigationTreeAsBaseContent");
                // Each part is set up with a different Part Type, and these four checks cover
                // BaseContent, Container, Child and Chromeless, one per part.
                FrameworkUnitTestAssertion.Assert(navigationTreeAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for navigationTreeAsContainer");
                FrameworkUnitTestAssertion.Assert(navigationTreeInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for navigationTreeInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(navigationTreeWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for navigationTreeWithChromolessType");

                //Verifying 'Help Message' property value applied on 'navigationTreeInitiallyDisable' 
                FrameworkUnitTestAssertion.Assert(navigationTreeInitiallyDisable.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on navigationTreeAsBaseContent. Expected '{WebTestConstants.HelpMessage}' and actual is '{navigationTreeInitiallyDisable.HelpMessage}'");

                //Asserting Visibility of 'navigationTreeAsBaseContent' 'navigationTreeInitiallyHidden'
                FrameworkUnitTestAssertion.Assert(navigationTreeAsBaseContent.IsVisible, "Fail: navigationTreeAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                // A part that is initially hidden is still found by its ID; the test then asserts
                // IsVisible is false rather than expecting the lookup to fail.
                FrameworkUnitTestAssertion.Assert(!navigationTreeInitiallyHidden.IsVisible, "Fail: navigationTreeInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                //Asserting Enability of 'navigationTreeAsContainer' 'navigationTreeInitiallyDisable'
                FrameworkUnitTestAssertion.Assert(navigationTreeAsContainer.IsEnable, "Fail: navigationTreeAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                // The enabled and disabled parts are checked as a pair, so that a property which
                // always returns the same value would fail one of the two checks.
                FrameworkUnitTestAssertion.Assert(!navigationTreeInitiallyDisable.IsEnable, "Fail: navigationTreeInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                //verifying Property 'Use Small TitleBar' on 'navigationTreeAsBaseContent' 'navigationTreeAsContainer'
                FrameworkUnitTestAssertion.Assert(navigationTreeAsBaseContent.Header.IsTitleBarSmall, "Fail: navigationTreeAsBaseContent does not obey 'Use Small TitleBar' property as true");
                // Small title bars are checked twice, through the IsTitleBarSmall flag and through
                // AssertTitleBarStyle, so both views of the header have to agree.
                navigationTreeAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!navigationTreeAsContainer.Header.IsTitleBarSmall, "Fail: navigationTreeAsContainer does not obey 'Use Small TitleBar' property as false");
                // The container part is the opposite case: it should report a title bar that is
                // not small and has the Large style.
                navigationTreeAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                //Validating Title of 'navigationTreeWithStyle'
                FrameworkUnitTestAssertion.Assert(navigationTreeWithStyle.Header.Title == "NavigationTreePart With CSS Style", $"Fail: Title of navigation bar is not matching with expected title, expected 'NavigationTreePart With CSS Style' and actual is '{navigationTreeWithStyle.Header.Title}'. ");

                //Verifying Property 'Hide TitleBar' on 'navigationTreeInitiallyDisable' 'navigationTreeWithSpecifyOnlyDecisionsDashboard'
                FrameworkUnitTestAssertion.Assert(!navigationTreeInitiallyDisable.Header.IsTitleBarHidden, "Fail: TitleBar on navigationTreeInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                // The same pattern of a shown and a hidden case is used for 'Hide TitleBar', with
                // the disabled part keeping its bar and the dashboard-only part hiding it.
                FrameworkUnitTestAssertion.Assert(navigationTreeWithSpecifyOnlyDecisionsDashboard.Header.IsTitleBarHidden, "Fail: TitleBar on navigationTreeWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                //Verifying CSS style get applied to 'navigationTree'
                navigationTreeWithStyle.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background-color via CSS class is not applied on navigationTree.");
                // The expected values are the computed styles as the browser reports them, for
                // example colours in rgba form, so the CSS class's own spelling may differ.
                navigationTreeWithStyle.AssertCssStyle("border-style", "solid", "Fail: Given border-style via CSS class is not applied on navigationTree");
                // The expected border colour string has to match the reported value exactly.
                navigationTreeWithStyle.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Given border-color via CSS class is not applied on navigationTree");
                // The border width is compared as the string "4px", exactly as the browser returns
                // the computed value.
                navigationTreeWithStyle.AssertCssStyle("border-width", "4px", "Fail: Given border-width via CSS class is not applied on navigationTree");
            });
        }
    }
}
