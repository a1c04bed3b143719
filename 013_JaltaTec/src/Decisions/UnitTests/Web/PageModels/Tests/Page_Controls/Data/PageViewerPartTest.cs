using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using Decisions.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace Decisions.UnitTests.Web.PageModels.Tests.Page_Controls.Data {

    /// <summary>
    /// Fixture for the page viewer part. The control IDs below must match the parts saved on the
    /// test pages, or lookups fail.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class PageViewerPartTest : BaseUnitTest
    {
        #region Basic Test

        [Test]
        public void BasicTest()
        {
            // RunTest supplies one browser session to the lambda, so every step runs in order on
            // the same page state.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the test page by folder ID and page name. Both spinner waits must finish
                // before any component lookup, or the parts may not be in the DOM yet.
                HomePage homePage = new HomePage(driver, "b1173e03-29d2-11eb-9cf7-902b34b3f4ae", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();

                // Locating the control

                PageViewerPart pageViewerCustomElements = homePage.GetComponentByID<PageViewerPart>("89aae06b-3626-41fc-9b03-a1e699cebb0f");
                // Each part is configured on the page with the one property its variable name
                // refers to. Renaming a part here does not change which part is looked up; only
                // the ID does.
                PageViewerPart pageViewerIsNotInitiallyVisible = homePage.GetComponentByID<PageViewerPart>("47d5d165-b155-4274-881a-3b9a85002799");
                PageViewerPart pageViewerIsNotInitiallyEnable = homePage.GetComponentByID<PageViewerPart>("767ef9e8-f7b5-4ca8-9a51-904945e0ba45");
                PageViewerPart pageViewerAsHelpMessage = homePage.GetComponentByID<PageViewerPart>("970ca7f8-f131-406c-9f8f-b2a6f5754810");
                PageViewerPart pageViewerAsBaseContent = homePage.GetComponentByID<PageViewerPart>("b9e6c56d-9e62-4947-9e07-f43d9cb42d52");
                PageViewerPart pageViewerAsContainer = homePage.GetComponentByID<PageViewerPart>("75ad3015-1541-4c95-9283-5e4add308ede");
                PageViewerPart pageViewerAsChild = homePage.GetComponentByID<PageViewerPart>("58024f91-7a61-4eac-95b1-0131cc8afd39");
                PageViewerPart pageViewerAsChromeless = homePage.GetComponentByID<PageViewerPart>("e9da8be7-252d-436d-bde6-378ce0a41fff");
                PageViewerPart pageViewerHideTitleAsNo = homePage.GetComponentByID<PageViewerPart>("70b673de-719f-4e51-b269-c5262354ae7c");
                PageViewerPart pageViewerHideTitleAsYes = homePage.GetComponentByID<PageViewerPart>("a8dfb94b-51b1-4e6c-b867-dad32878eb73");
                PageViewerPart pageViewerSmallTitle = homePage.GetComponentByID<PageViewerPart>("cdcab5a1-8fc4-4b3c-aca2-97ca4145cd83");
                PageViewerPart pageViewerLargeTitle = homePage.GetComponentByID<PageViewerPart>("95822b69-47a6-41f5-84f3-8385e6b9bdbb");

                // Asserting Part Type

                FrameworkUnitTestAssertion.Assert(pageViewerAsBaseContent.IsLoaded, "Fail: Control with part type as BaseContent is not loaded on the page.");
                // IsLoaded is checked before the part type, so a missing control fails with its
                // own message rather than as a type mismatch.
                FrameworkUnitTestAssertion.Assert(pageViewerAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type. Expected PartType is BaseContent.");

                // Same load-then-type pattern for Container.
                FrameworkUnitTestAssertion.Assert(pageViewerAsContainer.IsLoaded, "Fail: Control with part type as Container is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(pageViewerAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type. Expected PartType is Container.");

                // Same load-then-type pattern for Child.
                FrameworkUnitTestAssertion.Assert(pageViewerAsChild.IsLoaded, "Fail: Control with part type as Child is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(pageViewerAsChild.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type. Expected PartType is Child.");

                // Same load-then-type pattern for Chromeless.
                FrameworkUnitTestAssertion.Assert(pageViewerAsChromeless.IsLoaded, "Fail: Control with part type as Chromeless is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(pageViewerAsChromeless.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type. Expected PartType is Chromeless.");

                //Property Test 

                // initially visible & initially enable
                FrameworkUnitTestAssertion.Assert(!pageViewerIsNotInitiallyVisible.IsVisible, "Fail: Control is visible, even after making its 'initially visible' property as false");
                // pageViewerCustomElements is the positive case for visibility, enabling, title
                // and custom CSS, so changing its configuration affects several checks.
                FrameworkUnitTestAssertion.Assert(pageViewerCustomElements.IsVisible, "Fail: Control is not visible, even after making its 'initially visible' property as true");

                // Pairs with the enabled check below: one part set to disabled, one left enabled.
                FrameworkUnitTestAssertion.Assert(!pageViewerIsNotInitiallyEnable.IsEnable, "Fail: flowRunSilverPartAsContainer is enable, even after making its 'initially enable' property as false");
                FrameworkUnitTestAssertion.Assert(pageViewerCustomElements.IsEnable, "Fail: Control is not enable, even after making its 'initially enable' property as true");

                // Title 
                FrameworkUnitTestAssertion.Assert(pageViewerCustomElements.Header.Title == "Custom CSS", $"Fail: Given title to the control does not match with the expected title. Expected Title is 'Custom CSS' and Actual title is {pageViewerCustomElements.Header.Title}.");

                // Hide Title Bar
                FrameworkUnitTestAssertion.Assert(pageViewerHideTitleAsYes.IsLoaded, "Fail: Control with Hide Title bar as Yes is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(!pageViewerHideTitleAsYes.Header.IsTitleBarHidden, "Fail: TitleBar on control is hidden, even after passing No to its 'Hide TitleBar' property.");

                FrameworkUnitTestAssertion.Assert(pageViewerHideTitleAsNo.IsLoaded, "Fail: Control with Hide Title bar as No is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(pageViewerHideTitleAsNo.Header.IsTitleBarHidden, "Fail: TitleBar on control is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // Use Small Title Bar 
                FrameworkUnitTestAssertion.Assert(pageViewerSmallTitle.IsLoaded, "Fail: Control with Use Small Title bar as Yes is not loaded on the page.");
                // AssertTitleBarStyle fails on its own, so there is no surrounding Assert call.
                pageViewerSmallTitle.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                FrameworkUnitTestAssertion.Assert(pageViewerLargeTitle.IsLoaded, "Fail: Control with Use Small Title bar as No is not loaded on the page.");
                pageViewerLargeTitle.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // Help Button
                FrameworkUnitTestAssertion.Assert(pageViewerAsHelpMessage.IsLoaded, "Fail: Control with Help Message is not loaded on the page.");
                // The expected text comes from the shared constant, so the page's help text must
                // stay equal to WebTestConstants.HelpMessage.
                FrameworkUnitTestAssertion.Assert(pageViewerAsHelpMessage.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{pageViewerAsHelpMessage.HelpMessage}'");

                // Custom CSS
                pageViewerCustomElements.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on the control");
                // CSS values are compared as strings, so they must match the exact text the
                // browser reports for the computed style, including spacing and the alpha part.
                pageViewerCustomElements.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                pageViewerCustomElements.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on the control");

                // Page Setting 
                homePage.TopBar.NavigationBar.ClickOnPage("PageSettingsTest");
                // After navigating, only the portal spinner is awaited before the new page's parts
                // are looked up.
                homePage.WaitForPortalSpinner();

                // These parts exist only on PageSettingsTest. References taken from the earlier
                // page are not used past this point.
                PageViewerPart pageViewerPageSettingPageName = homePage.GetComponentByID<PageViewerPart>("5a9eeae3-fea0-4b0a-bf6b-b102d1db28d9");
                PageViewerPart pageViewerPageSettingPageID = homePage.GetComponentByID<PageViewerPart>("132ca7e6-845f-4afa-9873-a0f7a97d8e1b");
                PageViewerPart pageViewerPageSettingInvalidPageName = homePage.GetComponentByID<PageViewerPart>("abb30321-8dee-4f88-8913-35f97be14dd9");

                FrameworkUnitTestAssertion.Assert(pageViewerPageSettingPageName.IsLoaded, "Fail: Control specified via page name is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(pageViewerPageSettingPageID.IsLoaded, "Fail: Control specified via page id is not loaded on the page.");

                // A page viewer with an unknown page name still loads and shows a message in place
                // of the page. Its width is expected to be exactly 1000 px.
                FrameworkUnitTestAssertion.Assert(pageViewerPageSettingInvalidPageName.IsLoaded, "Fail: Control with invalid page name is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(pageViewerPageSettingInvalidPageName.PageNotFoundMessage() == "No Page Found", $"Fail: Page not found message does not match. Expected: 'No Page Found' and Actual: '{pageViewerPageSettingInvalidPageName.PageNotFoundMessage()}'.");
                FrameworkUnitTestAssertion.Assert(pageViewerPageSettingInvalidPageName.PageNotFoundMessageWidth() == 1000, $"Fail: Page not found message width does not match. Expected: '1000px' and Actual: '{pageViewerPageSettingInvalidPageName.PageNotFoundMessageWidth()}px'.");

                // The lookup is scoped to the nested page viewer, so the report must be on the
                // page shown inside it, not on the outer page.
                var reportViewerPart = pageViewerPageSettingPageName.GetComponentByID<ReportViewerPart>("624a2be2-291c-4950-ad7b-73b62895c576");
                // Grid mode is set before the grid assertions, because GridView checks apply only
                // to that view.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail : Report data not loaded with GridView when default view is set as Grid View");
                // The search is expected to narrow the data to exactly one row. The row count is
                // polled for up to 10 seconds because results refresh after the spinner.
                reportViewerPart.ReportViewer.ReportHeader.SearchAndEnter("Jordan");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match when searching on the grid view");
                

                // The navigation control sits inside the page viewer that was configured by page
                // ID.
                var navigateToFolder = pageViewerPageSettingPageID.GetComponentByID<NavigateToFolder>("a50a4915-f949-477b-9b42-3087a5d960b3");
                // ButtonType tells the page model which rendering to expect, so it is set before
                // Click.
                navigateToFolder.ButtonType = ButtonType.Button;
                navigateToFolder.Click();
                homePage.WaitForPortalSpinner();
                // The check passes as long as the current URL carries the target folder ID after
                // navigation.
                FrameworkUnitTestAssertion.Assert(navigateToFolder.IsURLMatched(homePage.GetCurrentURL(), "841f9b2d-aab9-11e4-91af-005056c00008"), $"Fail: Navigation not done to folder when clicking on the Navigate to folder control which is within the page which is displayed within the PageViewerData. Expected URL should have folder id as: '841f9b2d-aab9-11e4-91af-005056c00008', Getting URL as '{homePage.GetCurrentURL()}'.");
            }
            );
        }
        #endregion
    }
}
