/*
 * Runs browser tests against a portal page holding run-action parts in three forms (button, image
 * and link), checking that they load, show the right text or image, open the expected dialog when
 * clicked, and reflect their configured properties. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the Selenium driver. Inside, a HomePage is built for one
 * page, the test waits for the portal spinner, then looks up each part by its component ID. In
 * BasicTest the clicks run one after another, and each dialog a click opens is closed and checked
 * closed before the next part is clicked.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Actions
{
    /// <summary>
    /// The fixture is tagged with the "Page Controls" category and declares no fields, so each test
    /// builds its own page inside its lambda and shares no state with the other.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class RunActionPartTest : BaseUnitTest
    {
        /// <summary>
        /// Covers nine parts, three of each kind. For each kind, two parts are bound to a real
        /// action and one is given a wrong sub category, action name or category; that third part
        /// is only checked for its not-found display and is never clicked.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Every page object below is built from the driver that RunTest hands to this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Both tests open pages under the same first ID but with different page names, so
                // each test works on its own set of parts.
                HomePage homePage = new HomePage(driver, "0b9bb098-15c4-11ea-97e0-902b34399dbf", "BasicTestPage");
                // The portal spinner wait comes before any lookup, so the GetComponentByID calls
                // run only after this wait returns.
                homePage.WaitForPortalSpinner();

                // RunActionButtonComponent Must Be Visible At Run Time With Text
                // Onload Spinner
                RunActionButtonPart runActioButtonAsCreateFlow = homePage.GetComponentByID<RunActionButtonPart>("eb9bb2b0-eb5e-41e4-b514-adc6fbcb8d6a");
                // IsLoaded is checked right after the lookup and before the page-wide
                // WaitUntilSpinnerGone further down, so each part must report loaded while the
                // onload spinner noted above may still be running.
                FrameworkUnitTestAssertion.Assert(runActioButtonAsCreateFlow.IsLoaded(), "Fail: runActionButtonAsCreateFlow does not load on page load");

                RunActionButtonPart runActionButtonAsSetDefaultPage = homePage.GetComponentByID<RunActionButtonPart>("24efe591-06ab-4fc2-afc1-5661325cb08c");
                FrameworkUnitTestAssertion.Assert(runActionButtonAsSetDefaultPage.IsLoaded(), "Fail: runActionButtonAsSetDefaultPage does not load on page load");

                // This button is misconfigured on purpose, yet it must still load like the others;
                // later it is checked for its no-action title instead of being clicked.
                RunActionButtonPart runActionButtonWithWrongActionSubCategory = homePage.GetComponentByID<RunActionButtonPart>("7a251593-a5ea-4a2d-a690-3309acdece81");
                FrameworkUnitTestAssertion.Assert(runActionButtonWithWrongActionSubCategory.IsLoaded(), "Fail: runActionButtonWithWrongActionSubCategory does not load on page load");

                // RunActionImagePart Must Be Visible At Run Time With Image
                // Onload Spinner
                RunActionImagePart runActionImageAsPinToTopMenu = homePage.GetComponentByID<RunActionImagePart>("083a40b4-1e33-4f27-8895-c85a24a55557");
                FrameworkUnitTestAssertion.Assert(runActionImageAsPinToTopMenu.IsLoaded(), "Fail: runActionImageAsPinToTopMenu does not load on page load");

                RunActionImagePart runActionImageAsAddPageReport = homePage.GetComponentByID<RunActionImagePart>("fe5ce5e2-7cbf-43d0-8dd1-9a8541d800e8");
                FrameworkUnitTestAssertion.Assert(runActionImageAsAddPageReport.IsLoaded(), "Fail: runActioImageAsAddPageReport does not load on page load");

                // This image part has a wrong action name and must still load normally; its
                // fallback image is checked at the end of the test.
                RunActionImagePart runActionImageWithWrongActionName = homePage.GetComponentByID<RunActionImagePart>("e1c45d3d-2612-42f2-a590-dccc9ef9baed");
                FrameworkUnitTestAssertion.Assert(runActionImageWithWrongActionName.IsLoaded(), "Fail: runActionImageWithWrongActionName does not load on page load");

                // RunActionLinkPart Must Be Visible At Run Time With Link
                // Onload Spinner
                RunActionLinkPart runActionLinkAsSetDefaultPage = homePage.GetComponentByID<RunActionLinkPart>("a19b9d80-ab7d-4b8d-b233-5e98846c9740");
                FrameworkUnitTestAssertion.Assert(runActionLinkAsSetDefaultPage.IsLoaded(), "Fail: runActionLinkAsSetDefaultPage does not load on page load");

                RunActionLinkPart runActionLinkAsMoveTo = homePage.GetComponentByID<RunActionLinkPart>("30f0ba7d-26be-4897-a44f-bd2bd5181d0b");
                FrameworkUnitTestAssertion.Assert(runActionLinkAsMoveTo.IsLoaded(), "Fail: runActionLinkAsMoveTo does not load on page load");

                // This link has a wrong action category and must still load normally; later its
                // text must read "Action Not Found".
                RunActionLinkPart runActionLinkWithWrongActionCategory = homePage.GetComponentByID<RunActionLinkPart>("22e53205-5502-41df-b2ec-d209ca6baa52");
                FrameworkUnitTestAssertion.Assert(runActionLinkWithWrongActionCategory.IsLoaded(), "Fail: runActionLinkWithWrongActionCategory does not load on page load");

                // Blocks until the page spinner clears, so the text reads and clicks below act on
                // parts that are no longer loading.
                homePage.WaitUntilSpinnerGone();

                // Button Must Execute The Action At Run Time
                string expectedText = "Execute 'Create Flow' Action As Button";
                // The expected text includes the action name, so a button bound to another action
                // fails here, before any click.
                FrameworkUnitTestAssertion.Assert(runActioButtonAsCreateFlow.Text == expectedText, $"Fail: Given Button text is not displayed on runActionButtonPart, expected '{expectedText}' but getting '{runActioButtonAsCreateFlow.Text}'");
                // The click opens a Create Flow chooser; the part's own spinner wait that follows
                // ensures the dialog is looked for only after the click has been handled.
                runActioButtonAsCreateFlow.Click();
                // Onload Spinner
                runActioButtonAsCreateFlow.WaitUntilSpinnerGone();

                // Changing The Dialog SelectionType to Create New To Execute Action, By Default Say New Page
                var newPagePopUp = new Decisions.UnitTests.Web.PageModels.Dialogs.EitherOrDialog(homePage, "Create Flow").Create<CreateEntityDialog>("Create New");
                // Choosing "Create New" yields a CreateEntityDialog, which is closed at once; the
                // test checks only that the action opens a dialog that can be dismissed, not that
                // anything is created.
                newPagePopUp.Close();
                // Confirming the close before the next click keeps one dialog on screen at a time,
                // so the next lookup by title cannot find this dialog.
                FrameworkUnitTestAssertion.Assert(newPagePopUp.IsDialogClosed(), "Fail: After clicking on cross icon \'Create Entity\' dialog doesn't get close");

                // The same Set Default Page action is also run from a link below; both routes must
                // open a dialog titled "Set Default Page".
                runActionButtonAsSetDefaultPage.Click();
                // Onload Spinner
                runActionButtonAsSetDefaultPage.WaitUntilSpinnerGone();
                // The dialog is found by its title string, so this must match the title the
                // action's dialog actually shows.
                var setDefaultPagePopUp = new PropertyGridDialog(homePage, "Set Default Page");
                setDefaultPagePopUp.Close();
                FrameworkUnitTestAssertion.Assert(setDefaultPagePopUp.IsDialogClosed(), "Fail: After clicking on cross icon 'Set Default Page' dialog doesn't get close");

                // HasNoActionTitle checks the fallback title on the button with the wrong sub
                // category; this button is never clicked.
                FrameworkUnitTestAssertion.Assert(runActionButtonWithWrongActionSubCategory.HasNoActionTitle(), "Fail: 'Action is not found' title is not present on runActionButtonPart when given action with wrong sub category.");

                // Link Must Display Action Name At Run Time
                expectedText = "Execute Set Default Page Action";
                // The link text is checked before the click; this link is the second route to the
                // Set Default Page dialog.
                FrameworkUnitTestAssertion.Assert(runActionLinkAsSetDefaultPage.Text == expectedText, $"Fail: Given link text is not displayed on runActionLinkPart, expected '{expectedText}' but getting '{runActionLinkAsSetDefaultPage.Text}'");

                // Link Must Execute The Action At Run Time
                runActionLinkAsSetDefaultPage.Click();
                // Onload Spinner
                runActionLinkAsSetDefaultPage.WaitUntilSpinnerGone();

                // A new PropertyGridDialog is built for the second Set Default Page dialog and
                // assigned to the same variable, replacing the one already closed.
                setDefaultPagePopUp = new PropertyGridDialog(homePage, "Set Default Page");
                setDefaultPagePopUp.Close();
                FrameworkUnitTestAssertion.Assert(setDefaultPagePopUp.IsDialogClosed(), "Fail: After clicking on cross icon 'Set Default Page' dialog doesn't get close");

                // The Move To link follows the same pattern: click, wait for its spinner, close
                // the dialog, then assert that it closed.
                runActionLinkAsMoveTo.Click();
                // Onload Spinner
                runActionLinkAsMoveTo.WaitUntilSpinnerGone();
                var MoveTOPagePopUp = new PropertyGridDialog(homePage, "Move To");
                MoveTOPagePopUp.Close();
                FrameworkUnitTestAssertion.Assert(MoveTOPagePopUp.IsDialogClosed(), "Fail: After clicking on cross icon 'Move To' dialog doesn't get close");

                // The fallback text is compared exactly, so case and spacing must match on the
                // link whose action category is wrong.
                expectedText = "Action Not Found";
                FrameworkUnitTestAssertion.Assert(runActionLinkWithWrongActionCategory.Text == expectedText, $"Fail: Given action not found link text is not displayed on runActionLinkPart when given wrong action category, expected '{expectedText}' but getting '{runActionLinkWithWrongActionCategory.Text}'");

                // ActionPart Must Display Action Image At Run Time
                FrameworkUnitTestAssertion.Assert(runActionImageAsPinToTopMenu.HasImage("Action/LoadImageControlImage/?id=083a40b41e334f278895c85a24a55557pin2_51_51png"), "Fail: Given image is not displayed on runActionImagePart.");
                // After HasImage has confirmed the image source, the part asserts its own centered
                // alignment rather than going through FrameworkUnitTestAssertion.
                runActionImageAsPinToTopMenu.AssertImageAlignedToCenter();

                // ActionPart Must Execute The Action At Run Time
                runActionImageAsPinToTopMenu.Click();
                // Onload Spinner
                runActionImageAsPinToTopMenu.WaitUntilSpinnerGone();
                // The pin image opens a dialog titled "Pin Folder to Menu", which differs from the
                // part's name, so this title string must follow the dialog the action shows.
                var pinFolderToMenuPopUp = new PropertyGridDialog(homePage, "Pin Folder to Menu");
                pinFolderToMenuPopUp.Close();
                FrameworkUnitTestAssertion.Assert(pinFolderToMenuPopUp.IsDialogClosed(), "Fail: After clicking on cross icon 'Pin Folder to Menu' dialog doesn't get close");

                // The second image part follows the same click, wait, close and check pattern with
                // the "Page Report" dialog.
                runActionImageAsAddPageReport.Click();
                // Onload Spinner
                runActionImageAsAddPageReport.WaitUntilSpinnerGone();
                var pageReportPopUp = new PropertyGridDialog(homePage, "Page Report");
                pageReportPopUp.Close();
                FrameworkUnitTestAssertion.Assert(pageReportPopUp.IsDialogClosed(), "Fail: After clicking on cross icon 'Page Report' dialog doesn't get close");

                // The fallback image is matched by its source path, which embeds the part's
                // component ID without hyphens: e1c45d3d-2612-42f2-a590-dccc9ef9baed appears as
                // e1c45d3d261242f2a590dccc9ef9baed. This is the last check and involves no click.
                FrameworkUnitTestAssertion.Assert(runActionImageWithWrongActionName.HasImage("Action/LoadImageControlImage/?id=e1c45d3d261242f2a590dccc9ef9baedcredit_60_60png"), "Fail: Given action not found image is not displayed on runActionImagePart when given wrong action name.");
            });
        }

        /// <summary>
        /// Checks properties set at design time on six parts: part type, help message, initial
        /// visibility and enablement, title bar size and hidden state, title, and special-character
        /// text. Nothing on this page is clicked.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "0b9bb098-15c4-11ea-97e0-902b34399dbf", "BasicPropertyTestPage");
                // Unlike BasicTest, this test passes a 10-second limit to the portal spinner wait.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10.0));

                // The six parts mix the three kinds, and some carry several checks. The disabled
                // link, for example, is also checked for part type Child, the help message, a
                // visible title bar and its text.
                RunActionButtonPart runActionPartAsBaseContent = homePage.GetComponentByID<RunActionButtonPart>("dae33bbd-2868-4465-bd95-5ca68803f0be");
                RunActionImagePart runActionPartAsContainer = homePage.GetComponentByID<RunActionImagePart>("73da9de6-e5f4-468d-ab13-4d59e0c0f5ee");
                RunActionLinkPart runActionPartInitiallyDisable = homePage.GetComponentByID<RunActionLinkPart>("b7632d62-fd54-4452-a6e9-60b4b3f1f7cc");
                // The hidden part is looked up like the others; only its IsVisible is checked, and
                // it must be false.
                RunActionButtonPart runActionPartInitiallyHidden = homePage.GetComponentByID<RunActionButtonPart>("2901d125-42ec-46e7-ba17-e0a62b42625a");
                RunActionButtonPart runActionPartWithChromolessType = homePage.GetComponentByID<RunActionButtonPart>("02b957b6-6365-4d31-b2df-89177af259c4");
                RunActionImagePart runActionPartWithHiddenTitleBar = homePage.GetComponentByID<RunActionImagePart>("d199e497-ce77-4c16-9740-6760961f7537");

                // Part Type Must Be Base Content
                FrameworkUnitTestAssertion.Assert(runActionPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for runActionPartAsBaseContent");

                // Part Type Must Be Container
                FrameworkUnitTestAssertion.Assert(runActionPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for runActionPartAsContainer");

                // Part Type Must Be Child
                FrameworkUnitTestAssertion.Assert(runActionPartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for runActionPartInitiallyDisable");

                // Part Type Must Be Chromeless
                FrameworkUnitTestAssertion.Assert(runActionPartWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for runActionPartWithChromolessType");

                // Help Message Displayed On Mouse Hover Should Be Visible
                FrameworkUnitTestAssertion.Assert(runActionPartInitiallyDisable.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on runActionPartAsBaseContent. Expected '{WebTestConstants.HelpMessage}' and actual is '{runActionPartInitiallyDisable.HelpMessage}'");

                // Comp Must Be Visible If Initial Visible Property Pass True
                FrameworkUnitTestAssertion.Assert(runActionPartAsBaseContent.IsVisible, "Fail: runActionPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");

                // Comp Must Be Hidden If Initial Visible Property Pass False
                FrameworkUnitTestAssertion.Assert(!runActionPartInitiallyHidden.IsVisible, "Fail: runActionPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                // Comp Must Be Enable If Initial Enable  Property Pass True
                FrameworkUnitTestAssertion.Assert(runActionPartAsContainer.IsEnable, "Fail: runActionPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");

                // Comp Must Be Disable If Initial Enable  Property Pass False
                FrameworkUnitTestAssertion.Assert(!runActionPartInitiallyDisable.IsEnable, "Fail: runActionPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // TitleBar Size Must Be Small If Use Small TitleBar Property Pass True
                FrameworkUnitTestAssertion.Assert(runActionPartAsBaseContent.Header.IsTitleBarSmall, "Fail: runActionPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                // Besides the IsTitleBarSmall flag, the header also asserts its style directly, so
                // both checks must agree on Small.
                runActionPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                // TitleBar Size Must Be Not Small If Use Small TitleBar Property Pass False
                FrameworkUnitTestAssertion.Assert(!runActionPartAsContainer.Header.IsTitleBarSmall, "Fail: runActionPartAsContainer does not obey 'Use Small TitleBar' property as false");
                // The same pair of checks applies to the container part, where the flag must be
                // false and the style Large.
                runActionPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // TitleBar Must Be Visible If Hides TitleBar Property Pass No
                FrameworkUnitTestAssertion.Assert(!runActionPartInitiallyDisable.Header.IsTitleBarHidden, "Fail: TitleBar on runActionPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");

                // TitleBar Must Be Hidden If Hides TitleBar Property Pass Yes
                FrameworkUnitTestAssertion.Assert(runActionPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on runActionPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // The title must match exactly, including the single quotes around Small.
                FrameworkUnitTestAssertion.Assert(runActionPartAsBaseContent.Header.Title == "RunActionButtonPart As BaseContent Type Having 'Small' Visible Title Bar", "Fail: Title on RunActionPart is not matching");

                // In this C# literal, \" is one double quote and \\ is one backslash, so the
                // rendered text holds quotes, braces, brackets, angle brackets and slashes that
                // the button must show as plain text.
                string expectedText = "Execute Action \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(runActionPartAsBaseContent.Text == expectedText, $"Fail : Given Button text special character is not displayed on runActionButtonPart, expected '{expectedText}' but getting '{runActionPartAsBaseContent.Text}'");

                // The same string is expected on the disabled link, so a part whose enabled
                // property is false must still render its full text.
                expectedText = "Execute Action \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(runActionPartInitiallyDisable.Text == expectedText, $"Fail : Given Button text special character is not displayed on runActionButtonPart, expected '{expectedText}' but getting '{runActionPartInitiallyDisable.Text}'");
            });
        }
    }
}
