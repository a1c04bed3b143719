/*
 * Browser test for the folder data text box part, run through WebTestRunner.RunTest with a
 * Selenium RemoteWebDriver. The single test opens a named page of one folder through HomePage and
 * waits for the portal spinner. It then looks up eight parts by component id and asserts on part
 * type, visibility, enabling, title bar, read-only state and help message. Next it types text with
 * special characters and reads it back, then moves focus in and out with Tab. Last, it checks that
 * no error dialog appears. Unlike the text block tests, it starts no flows and has no finally
 * cleanup.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data_Control
{
    using System;
    using JaltaTec.UnitTests.Web.PageModels.Dialogs;
    using JaltaTec.UnitTests.Web.PageModels.PageControls;
    using JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Remote;

    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class FolderDataTextBoxPartTest : BaseUnitTest
    {
        /// <summary>
        /// Folder holding the test page; a different folder from the one the text block tests open.
        /// </summary>
        private const string FOLDERID = "0030571f-aac7-11e8-b112-e0d55e9239a6";

        [Test]
        public void BasicPropertyTest()
        {
            string pageName = "BasicPropertyTestPage";
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
           {
               HomePage hPage = new HomePage(driver, FOLDERID, pageName);
               // Waits up to five seconds for the portal spinner so the lookups below find a
               // loaded page.
               hPage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
               // Several parts serve more than one check; for example, the small title bar part is
               // used for title, title bar style and text entry.
               FolderDataTextBoxPart textBoxPartAsBaseContent = hPage.GetComponentByID<FolderDataTextBoxPart>("d6f880e6-b45f-4df2-a2a4-1a1b7e5a228c");
               FolderDataTextBoxPart textBoxPartAsContainer = hPage.GetComponentByID<FolderDataTextBoxPart>("bf5d91c2-37d3-48ac-b6ca-bd9d83f7c469");
               FolderDataTextBoxPart textBoxPartAsChild = hPage.GetComponentByID<FolderDataTextBoxPart>("4b4f086f-ac66-4d1a-9470-6c9b2410efbb");
               FolderDataTextBoxPart textBoxPartAsChromeless = hPage.GetComponentByID<FolderDataTextBoxPart>("fe3ac118-0bf4-47a4-9f22-5b048e9387e5");
               FolderDataTextBoxPart textBoxPartAsHidden = hPage.GetComponentByID<FolderDataTextBoxPart>("b762eb2d-9080-409a-bec1-9b94c93679ee");
               FolderDataTextBoxPart textBoxPartWithSmallTitleBar = hPage.GetComponentByID<FolderDataTextBoxPart>("03b522c6-88d4-4984-8423-54bbe4752a22");
               FolderDataTextBoxPart textBoxPartWithLargeTitleBar = hPage.GetComponentByID<FolderDataTextBoxPart>("a99d4caa-c9fa-4db8-ab3b-6685e3fe322d");
               FolderDataTextBoxPart textBoxPartWithHiddenTitleBar = hPage.GetComponentByID<FolderDataTextBoxPart>("58f1c8f8-5932-46fa-b9e1-b4ed366358bc");
               // Part types are passed as strings, so each name must match exactly what
               // IsPartTypeMatching compares against.
               FrameworkUnitTestAssertion.Assert(textBoxPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type on FolderDataTextBoxPartAsBaseContent. ");
               FrameworkUnitTestAssertion.Assert(textBoxPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type on FolderDataTextBoxPartAsContainer. ");
               FrameworkUnitTestAssertion.Assert(textBoxPartAsChild.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type on FolderDataTextBoxPartAsChild.");
               FrameworkUnitTestAssertion.Assert(textBoxPartAsChromeless.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type on FolderDataTextBoxPartAsChromeless.");

               FrameworkUnitTestAssertion.Assert(textBoxPartAsContainer.IsVisible, "Fail: FolderDataTextBoxPartAsContainer is not visible, even after making its 'initially visible' property as true");
               FrameworkUnitTestAssertion.Assert(!textBoxPartAsHidden.IsVisible, "Fail: FolderDataTextBoxPartAsHidden is visible, even after making its 'initially visible' property as false");
               // The Child part is the one expected to be disabled, and its expected title further
               // down says the same, tying both checks to one control.
               FrameworkUnitTestAssertion.Assert(!textBoxPartAsChild.IsEnable, "Fail: FolderDataTextBoxPartAsChild is enable, even after making its 'initially enable' property as false");
               FrameworkUnitTestAssertion.Assert(textBoxPartAsChromeless.IsEnable, "Fail: FolderDataTextBoxPartAsChromeless is not enable, even after making its 'initially enable' property as true");

               FrameworkUnitTestAssertion.Assert(textBoxPartWithSmallTitleBar.Header.Title == "TextBox with small titlebar", "Fail: Title of FolderDataTextBoxPartWithSmallTitleBar is not matching to expected title, expected 'TextBox with small titlebar' and actual is '" + textBoxPartWithSmallTitleBar.Header.Title + "'. ");
               FrameworkUnitTestAssertion.Assert(textBoxPartAsChild.Header.Title == "TextBox As Child Not Enable", "Fail Title of FolderDataTextBoxPartAsChild is not matching to expexted title. expected 'TextBox As Child Not Enable' and actual is '" + textBoxPartAsChild.Header.Title + "'. ");

               // Hidden and small title bar states are each checked in both directions, with one
               // part set each way.
               FrameworkUnitTestAssertion.Assert(textBoxPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on FolderDataTextBoxPartWithHiddenTitleBar is visible, even after passing yes to its 'Hide TitleBar' property.");
               FrameworkUnitTestAssertion.Assert(!textBoxPartWithSmallTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on FolderDataTextBoxPartWithSmallTitleBar is not visible, even after passing no to its 'Hide TitleBar' property.");

               FrameworkUnitTestAssertion.Assert(!textBoxPartWithLargeTitleBar.Header.IsTitleBarSmall, "Fail: TitleBar on FolderDataTextBoxPartWithLargeTitleBar is small, even after passing no to its 'Use Small TitleBar' property.");
               FrameworkUnitTestAssertion.Assert(textBoxPartWithSmallTitleBar.Header.IsTitleBarSmall, "Fail: TitleBar on FolderDataTextBoxPartWithSmallTitleBar is not small, even after passing yes to its 'Use Small TitleBar' property.");

               // AssertTitleBarStyle checks the style again through the TitleBarStyle enum, beside
               // the IsTitleBarSmall checks above.
               textBoxPartWithSmallTitleBar.Header.AssertTitleBarStyle(TitleBarStyle.Small);
               textBoxPartWithLargeTitleBar.Header.AssertTitleBarStyle(TitleBarStyle.Large);

               // BaseContent is expected editable and Container read-only, one part for each
               // state.
               FrameworkUnitTestAssertion.Assert(!textBoxPartAsBaseContent.IsReadOnly, "Fail:FolderDataTextBoxPartAsBaseContent is not edutable, even after passing false to its 'Is Read Only' Property");
               FrameworkUnitTestAssertion.Assert(textBoxPartAsContainer.IsReadOnly, "Fail:FolderDataTextBoxPartAsContainer is editable, even after passing true to its 'Is Read Only' Property");

               FrameworkUnitTestAssertion.Assert(textBoxPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + textBoxPartAsBaseContent.HelpMessage + "'");

               // The escapes give literal double quotes and single backslashes in the value typed
               // into the box.
               string text = "Hii Hello How Are You \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
               // Setting Text enters the value into the small title bar part; the read-back below
               // must match exactly, so any character lost or changed on entry fails the test.
               textBoxPartWithSmallTitleBar.Text = text;

               FrameworkUnitTestAssertion.Assert(textBoxPartWithSmallTitleBar.Text == text, "Fail: Text with special character on FolderDataTextBoxPartWithSmallTitleBar is not matching to expected, expected " + text + ", but getting '" + textBoxPartWithSmallTitleBar.Text + "' ");

               // Focus has to be on the input before Tab can move it away, and IsActiveWithWait is
               // called after each step to read the resulting state.
               textBoxPartAsBaseContent.SetFocus();
               FrameworkUnitTestAssertion.Assert(textBoxPartAsBaseContent.IsActiveWithWait(), "Fail: Unable to set focus on the input box on the control");
               textBoxPartAsBaseContent.Tabout();
               FrameworkUnitTestAssertion.Assert(!textBoxPartAsBaseContent.IsActiveWithWait(), "Fail: Unable to focus out from the input box of the control when clicked on the Tab");
               // A null result means no error dialog is shown, so a dialog appearing after tabbing
               // out fails the test.
               ErrorDialog dialog = hPage.GetErrorDialog();
               FrameworkUnitTestAssertion.AssertIsNull(dialog, "Error dialog is displayed when tabbing out from the control");
           });
        }
    }
}
